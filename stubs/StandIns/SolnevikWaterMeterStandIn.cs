// Stand-in for a SOLNEVIK water meter behind its VELVOVIK link: dials the head-end's water meter listener, logs in and answers each transparent forwarding (F1) with the DL/T 645 read reply for the data identification asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer;
using Velvovik.DataLink;
using static Velvovik.ApplicationLayer.ApplicationLayerFrame;

namespace StandIns
{
    /// <summary>
    /// A water meter that logs in (link interface detection, F1) with its address and answers each
    /// transparent forwarding with a DL/T 645 read reply: the value it holds for the data
    /// identification asked, or an abnormal reply (no data requested) for one it does not hold.
    /// </summary>
    public class SolnevikWaterMeterStandIn : IDisposable
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private readonly TcpClient client = new TcpClient();

        public string Address { get; }

        public SolnevikWaterMeterStandIn(string address)
        {
            Address = address;
        }

        /// <summary>
        /// Holds the value read for a data identification ("02F00100"), as hex digits, most
        /// significant first ("012345").
        /// </summary>
        public void Hold(string dataIdentification, string value)
        {
            lock (values)
            {
                values[dataIdentification.ToUpperInvariant()] = value;
            }
        }

        private static void Log(string text)
        {
            Program.Log("water meter", text);
        }

        /// <summary>
        /// Dials the head-end, logs in and waits for the confirmation, then answers in the background
        /// until the connection closes.
        /// </summary>
        public void Connect(IPEndPoint headEnd)
        {
            client.Connect(headEnd);
            var stream = client.GetStream();
            // data unit identification P0 F1
            Send(stream, 0xC9, Afn.LinkInterfaceDetection, 0x70, new byte[] { 0x00, 0x00, 0x01, 0x00 });
            var reader = new BinaryReader(stream);
            Read(reader);
            Log(Address + " logged in to " + headEnd);
            Task.Run(() => Serve(stream, reader));
        }

        private void Serve(NetworkStream stream, BinaryReader reader)
        {
            try
            {
                while (true)
                {
                    // header (6), control, address (5), afn, sequence, data unit identification (4),
                    // then port, control word, two time-outs, K (low byte first) and K bytes forwarded
                    var request = Read(reader);
                    if (request[12] != (byte)Afn.DataForwarding)
                        continue;
                    var reply = Answer(request.Skip(24).Take(request[22] | request[23] << 8).ToArray());
                    // one wake-up byte ahead of the 645 frame, counted in K
                    int k = reply.Length + 1;
                    Send(stream, 0x88, Afn.DataForwarding, request[13], new byte[] { 0x00, 0x00, 0x01, 0x00, request[18], (byte)k, (byte)(k >> 8), 0xFE }.Concat(reply));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Log(Address + " connection closed");
            }
        }

        /// <summary>
        /// The 645 reply to a 645 read (68 address 68 11 04 identification CS 16): the control with the
        /// slave bit set, and the abnormal bit too when nothing is held; data bytes low byte first,
        /// each plus 33.
        /// </summary>
        private byte[] Answer(byte[] read)
        {
            var identification = read.Skip(10).Take(4).ToArray();
            var name = string.Concat(identification.Reverse().Select(b => ((byte)(b - 0x33)).ToString("X2")));
            string value;
            lock (values)
            {
                values.TryGetValue(name, out value);
            }
            Log(Address + " got read " + name + (value == null ? ", holds nothing" : ", answers " + value));
            // the error word of an abnormal reply: no data requested
            var data = value == null
                ? new byte[] { 0x02 + 0x33 }
                : identification.Concat(Enumerable.Reverse(Utility.FillBytesByHexString(value)).Select(b => (byte)(b + 0x33))).ToArray();
            var frame = new ByteBuffer(read.Take(8).Concat(new[] { (byte)(read[8] | (value == null ? 0xC0 : 0x80)), (byte)data.Length }).Concat(data).ToList());
            frame.pushUInt8(DataLinkFrameFormat.calculateChecksum(frame), ByteBuffer.BeginEnd.end);
            frame.pushUInt8(0x16, ByteBuffer.BeginEnd.end);
            return frame.bytes.ToArray();
        }

        private static byte[] Read(BinaryReader reader)
        {
            var header = reader.ReadBytes(6);
            if (header.Length < 6)
                throw new IOException("closed");
            return header.Concat(reader.ReadBytes(DataLinkFrameFormat.extractLength(header.Skip(3).ToList()) + 2)).ToArray();
        }

        private void Send(NetworkStream stream, byte control, Afn afn, byte sequence, IEnumerable<byte> data)
        {
            var frame = new DataLinkFrameFormat
            {
                controlDomain = control,
                address = Address,
                applicationLayer = new Frame { afn = afn, frameSequenceField = sequence, data = data.ToList() },
            }.toByteList().ToArray();
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// An application layer frame of afn, sequence and the bytes given.
        /// </summary>
        private class Frame : ApplicationLayerFrame
        {
            public List<byte> data;

            public override List<byte> toByteList()
            {
                return base.toByteList().Concat(data).ToList();
            }
        }

        /// <summary>
        /// "water-meter ADDRESS PORT [IDENTIFICATION=VALUE ...]": a water meter dials the head-end on
        /// this machine and answers until killed.
        /// </summary>
        public static void Run(string[] args)
        {
            var meter = new SolnevikWaterMeterStandIn(args[1]);
            foreach (var held in args.Skip(3).Select(a => a.Split('=')))
                meter.Hold(held[0], held[1]);
            meter.Connect(new IPEndPoint(IPAddress.Loopback, int.Parse(args[2])));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
