/*
 * Models the eight-byte header in front of each packet: version, source port, destination port and
 * length, each a 16-bit value. toByteList writes them big-endian, and readWrapperAsync reads the
 * same eight bytes back. The reader returns the parsed header together with the buffer's string
 * form of the raw bytes. The constants index and sizeOF give the header's offset 0 and size 8 to
 * the APDU classes.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus
{
    public class Wrapper
    {
        public enum ClientSide
        {
            No_station = 0x00,
            Client_Management_Process = 0x01,
            Public_Client = 0x10,
            Pre_Established_Client = 0x66,
            Reading_Client = 2 // customized for not a general cosem addressing
        }
        public enum ServerSide
        {
            No_station = 0x00,
            Management_Logical_Device = 0x01,
            All_station_Broadcast = 0x7F
        }
        public ushort version;
        public ushort source_wPort;
        public ushort destination_wPort;
        public ushort length;

        public Wrapper(ushort ver, ushort sPort, ushort dPort, ushort len)
        {
            version = ver;
            source_wPort = sPort;
            destination_wPort = dPort;
            length = len;
        }
        /// <summary>
        /// Leaves length at 0; toByteList fills it in from its argument.
        /// </summary>
        public Wrapper(ushort ver, ushort sPort, ushort dPort)
        {
            version = ver;
            source_wPort = sPort;
            destination_wPort = dPort;
        }
        public const uint index = 0;

        public const uint sizeOF = sizeof(UInt16) * 4;
        /// <summary>
        /// Overwrites length with len before writing, so the header reports the payload size the
        /// caller passes in.
        /// </summary>
        public virtual List<byte> toByteList(UInt16 len)
        {
            length = len;
            List<byte> result = new List<byte>();
            byte[] byver = BitConverter.GetBytes(version);
            byte[] bySrcPort = BitConverter.GetBytes(source_wPort);
            byte[] bytes = BitConverter.GetBytes(destination_wPort);
            byte[] bylen = BitConverter.GetBytes(length);
            // Swapping each BitConverter pair gives big-endian order on a little-endian host:
            // version 1, ports 0x10 and 1, and length 31 become 00 01 00 10 00 01 00 1F.
            result.InsertRange(0, new byte[] { byver[1], byver[0], bySrcPort[1], bySrcPort[0], bytes[1], bytes[0], bylen[1], bylen[0] });
            return result;
        }
        internal static async Task<Tuple<Wrapper, string>> readWrapperAsync(HeadEndModels.MeterProtocols.WrapperBased wrapperBased)
        {
            ByteBuffer bytes = new ByteBuffer(await wrapperBased.receiveByteArrayAsync(sizeof(ushort) * 4));
            string retString = bytes.ToString();
            ushort ver = bytes.popUInt16();
            UInt16 sPort = bytes.popUInt16();
            UInt16 dPort = bytes.popUInt16();
            UInt16 len = bytes.popUInt16();
            return new Tuple<Wrapper, string>(new Wrapper(ver, sPort, dPort, len), retString);

        }
    }
}
