// Stand-in for a DLMS meter on TCP: dials the head-end, answers AARQ (LLS or HLS), GET, SET and ACTION (normal and with list) and RLRQ, plain or glo-ciphered, behind the DLMS wrapper from a value table, and pushes data notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Contracts;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace StandIns
{
    /// <summary>
    /// A meter that connects to a head-end listener and answers what it receives: an AARQ with an
    /// accepting AARE, a GET with the value it holds for the requested class, OBIS and attribute,
    /// a SET by holding the value, an ACTION with success, an RLRQ with an RLRE. Its logical device
    /// name (class 1, 0.0.42.0.0.255, attribute 2) and its invocation counter (class 1,
    /// 0.0.43.1.0.255, attribute 2) are held from the start.
    /// An AARQ with the HLS mechanism MD5 (3) or GMAC (5) gets the meter's challenge, and the
    /// head-end's reply_to_HLS_authentication (class 15, method 1) is checked against it. In the
    /// ciphered context the initiate request and every GET, SET and ACTION come glo-ciphered with the
    /// keys of standins.json (AES-GCM, IV of the sender's system title and invocation counter) and are
    /// answered ciphered the same way, the counter counting up per ciphered answer.
    /// </summary>
    public class DlmsMeterStandIn : IDisposable
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();
        private readonly List<TcpClient> connections = new List<TcpClient>();

        public string Name { get; }

        /// <summary>
        /// What the meter received, one line per APDU: "AARQ", "RLRQ", "GET class obis attribute",
        /// "SET class obis attribute", "ACTION class obis method parameter-hex"; a request with a
        /// list adds "GET with list of count" (SET, ACTION), then a line for each item.
        /// </summary>
        public List<string> Received { get; } = new List<string>();

        /// <summary>
        /// Called with each line added to Received, before the meter answers it, so what the meter
        /// holds can follow what it was sent (e.g. the blocks an image transfer marks received).
        /// </summary>
        public Action<string> OnReceived { get; set; }

        /// <summary>
        /// The keys the meter ciphers and authenticates with; at first those standins.json gives the master.
        /// </summary>
        public MeterInformation Keys { get; set; }

        // the association in progress: the client's system title and challenge, the HLS mechanism, this meter's challenge
        private byte[] clientTitle;
        private byte[] clientChallenge;
        private byte[] challenge;
        private int mechanism;

        private static readonly StandInSettings Settings = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json"));

        public DlmsMeterStandIn(string name)
        {
            Name = name;
            Keys = Settings.KeysOf(name);
            Hold(1, "00002A0000FF", 2, OctetString(Encoding.ASCII.GetBytes(name)));
            Hold(1, "00002B0100FF", 2, DoubleLongUnsigned(0));
        }

        /// <summary>
        /// The meter's system title, from its name: three manufacturer letters, the type number, then the
        /// function type in the high nibble over the 28-bit serial.
        /// </summary>
        public byte[] SystemTitle
        {
            get
            {
                uint serial = uint.Parse(Name.Substring(8)) | uint.Parse(Name.Substring(6, 2)) << 28;
                // a name without a type number (LYECIR...) gives type 0: the head-end takes such a title from the AARE
                byte.TryParse(Name.Substring(3, 3), out var type);
                return Encoding.ASCII.GetBytes(Name.Substring(0, 3)).Concat(new[] { type }).Concat(Big(serial)).ToArray();
            }
        }

        private static byte[] Big(uint value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static string Key(int classId, string obis, int attribute)
        {
            return classId + " " + obis.ToUpperInvariant() + " " + attribute;
        }

        /// <summary>
        /// Holds the A-XDR encoded value a GET of that attribute is answered with.
        /// </summary>
        public void Hold(int classId, string obis, int attribute, byte[] data)
        {
            Hold(Key(classId, obis, attribute), data);
        }

        private void Hold(string key, byte[] data)
        {
            lock (sync)
            {
                values[key] = data;
            }
        }

        /// <summary>
        /// The A-XDR encoded value held for that attribute, or null.
        /// </summary>
        public byte[] Value(int classId, string obis, int attribute)
        {
            return Value(Key(classId, obis, attribute));
        }

        private byte[] Value(string key)
        {
            byte[] data;
            lock (sync)
            {
                values.TryGetValue(key, out data);
            }
            return data;
        }

        public static byte[] OctetString(byte[] bytes)
        {
            return new byte[] { 0x09, (byte)bytes.Length }.Concat(bytes).ToArray();
        }

        public static byte[] DoubleLongUnsigned(uint value)
        {
            return new byte[] { 0x06 }.Concat(Big(value)).ToArray();
        }

        private static byte[] Hex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// A-XDR length, and the index of what follows it.
        /// </summary>
        private static int Length(byte[] bytes, ref int index)
        {
            int length = bytes[index++];
            if (length < 0x80)
                return length;
            int count = length & 0x7F;
            length = 0;
            while (count-- > 0)
                length = length * 256 + bytes[index++];
            return length;
        }

        /// <summary>
        /// An A-XDR length (or count): one byte below 0x80, else 0x82 and two bytes.
        /// </summary>
        private static byte[] AxdrLength(int length)
        {
            return length < 0x80 ? new[] { (byte)length } : new byte[] { 0x82, (byte)(length >> 8), (byte)length };
        }

        private static byte[] WithLength(byte tag, byte[] content)
        {
            return new[] { tag }.Concat(AxdrLength(content.Length)).Concat(content).ToArray();
        }

        /// <summary>
        /// AES-GCM with a 12-byte tag: the ciphered text and tag, or (decrypting) the plain text;
        /// a wrong tag throws.
        /// </summary>
        private static byte[] Gcm(bool encrypt, byte[] key, byte[] iv, byte[] aad, byte[] input)
        {
            var gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(encrypt, new AeadParameters(new KeyParameter(key), 96, iv, aad));
            var output = new byte[gcm.GetOutputSize(input.Length)];
            gcm.DoFinal(output, gcm.ProcessBytes(input, 0, input.Length, output, 0));
            return output;
        }

        /// <summary>
        /// The security control byte's key set picks the unicast or broadcast key.
        /// </summary>
        private byte[] EncryptionKey(byte sc)
        {
            return Hex((sc & 0x40) == 0 ? Keys.GlobalUnicastEncryptionKey : Keys.GlobalBroadcastEncryptionKey);
        }

        /// <summary>
        /// A glo-ciphered APDU (tag, length, security control, invocation counter, ciphered text and tag)
        /// from the client, deciphered; the security control byte comes back in sc.
        /// </summary>
        private byte[] Decipher(byte[] apdu, out byte sc)
        {
            int index = 1;
            int length = Length(apdu, ref index);
            sc = apdu[index];
            var iv = clientTitle.Concat(apdu.Skip(index + 1).Take(4)).ToArray();
            return Gcm(false, EncryptionKey(sc), iv, new[] { sc }.Concat(Hex(Keys.Authenticationkey)).ToArray(), apdu.Skip(index + 5).Take(length - 5).ToArray());
        }

        /// <summary>
        /// The plain APDU ciphered under the given tag with the meter's next invocation counter.
        /// </summary>
        private byte[] Cipher(byte tag, byte sc, byte[] plain)
        {
            var ic = Big(NextInvocationCounter());
            var ciphered = Gcm(true, EncryptionKey(sc), SystemTitle.Concat(ic).ToArray(), new[] { sc }.Concat(Hex(Keys.Authenticationkey)).ToArray(), plain);
            return WithLength(tag, new[] { sc }.Concat(ic).Concat(ciphered).ToArray());
        }

        private uint NextInvocationCounter()
        {
            lock (sync)
            {
                var ic = Value(1, "00002B0100FF", 2);
                uint next = (uint)(ic[1] << 24 | ic[2] << 16 | ic[3] << 8 | ic[4]) + 1;
                Hold(1, "00002B0100FF", 2, DoubleLongUnsigned(next));
                return next;
            }
        }

        /// <summary>
        /// The HLS answer to a challenge: MD5 over the challenge and the password (mechanism 3), or
        /// security control, invocation counter and GMAC over security control, authentication key and
        /// challenge (mechanism 5), with the IV of the given system title and counter.
        /// </summary>
        private byte[] HlsAnswer(byte[] toAnswer, byte[] title, byte[] ic)
        {
            if (mechanism == 3)
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return md5.ComputeHash(toAnswer.Concat(Encoding.ASCII.GetBytes(Keys.LlsPassword)).ToArray());
            var sc = new byte[] { 0x10 };
            var gmac = Gcm(true, Hex(Keys.GlobalUnicastEncryptionKey), title.Concat(ic).ToArray(), sc.Concat(Hex(Keys.Authenticationkey)).Concat(toAnswer).ToArray(), new byte[0]);
            return sc.Concat(ic).Concat(gmac).ToArray();
        }

        private static void Log(string text)
        {
            Program.Log("meter", text);
        }

        private TcpClient Open(IPEndPoint headEnd)
        {
            var client = new TcpClient(headEnd.AddressFamily);
            client.Connect(headEnd);
            lock (sync)
            {
                connections.Add(client);
            }
            return client;
        }

        /// <summary>
        /// Dials the head-end's DLMS listener and answers its requests until the connection closes.
        /// </summary>
        public void Connect(IPEndPoint headEnd)
        {
            var stream = Open(headEnd).GetStream();
            var first = DialIn();
            stream.Write(first, 0, first.Length);
            Log(Name + " connected to " + headEnd);
            Task.Run(() => Serve(stream));
        }

        /// <summary>
        /// What the device sends first on dialling in, before it answers: nothing for a meter that waits to be asked.
        /// </summary>
        protected virtual byte[] DialIn()
        {
            return new byte[0];
        }

        private void Serve(NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    var header = Read(stream, 8);
                    var frame = Reply(header, Read(stream, header[6] * 256 + header[7]));
                    if (frame != null)
                        stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Log(Name + " connection closed");
            }
        }

        /// <summary>
        /// The frame answering a received one (its wrapper header and what follows), or null.
        /// </summary>
        protected virtual byte[] Reply(byte[] header, byte[] apdu)
        {
            var answer = Answer(apdu);
            // the answer goes back from the wPort the request was sent to
            return answer == null ? null : Wrap(header[4] * 256 + header[5], header[2] * 256 + header[3], answer);
        }

        private static byte[] Read(NetworkStream stream, int len)
        {
            var bytes = new byte[len];
            for (int got = 0, n; got < len; got += n)
                if ((n = stream.Read(bytes, got, len - got)) == 0)
                    throw new IOException("closed");
            return bytes;
        }

        private static byte[] Wrap(int source, int destination, byte[] apdu)
        {
            return new byte[] { 0x00, 0x01, (byte)(source >> 8), (byte)source, (byte)(destination >> 8), (byte)destination, (byte)(apdu.Length >> 8), (byte)apdu.Length }.Concat(apdu).ToArray();
        }

        /// <summary>
        /// Dials the head-end's HDLC listener and answers as an HDLC server: an SNRM or a DISC with a
        /// UA, an I-frame with the answer to the APDU behind its LLC header, in an I-frame back.
        /// </summary>
        public void ConnectHdlc(IPEndPoint headEnd)
        {
            var stream = Open(headEnd).GetStream();
            Log(Name + " connected over HDLC to " + headEnd);
            Task.Run(() => ServeHdlc(stream));
        }

        /// <summary>
        /// A frame whose HCS or FCS, LLC header or sequence numbers are wrong is recorded and not
        /// answered. The answer goes from the address the frame was sent to back to the one it came
        /// from; an I-frame back acknowledges the one answered (N(R)) and counts the meter's own (N(S)).
        /// </summary>
        private void ServeHdlc(NetworkStream stream)
        {
            int sent = 0, received = 0;
            try
            {
                while (true)
                {
                    var head = Read(stream, 3);
                    var rest = Read(stream, ((head[1] & 7) << 8 | head[2]) - 1);
                    // format, length, addresses, control, [HCS, information,] FCS: no flags
                    var frame = head.Skip(1).Concat(rest.Take(rest.Length - 1)).ToArray();
                    int source = 2, control;
                    while ((frame[source++] & 1) == 0) { }
                    for (control = source; (frame[control++] & 1) == 0;) { }
                    var information = frame.Skip(control + 3).Take(frame.Length - control - 5).ToArray();
                    byte c = frame[control];
                    if (!Checks(frame, frame.Length - 2) || information.Length > 0 && !Checks(frame, control + 1))
                        Record("bad check sequence");
                    else if ((c & 0xEF) == 0x83 || (c & 0xEF) == 0x43)
                    {
                        Record((c & 0xEF) == 0x83 ? "SNRM" : "DISC");
                        sent = received = 0;
                        Write(stream, HdlcFrame(frame.Skip(source).Take(control - source), frame.Skip(2).Take(source - 2), 0x73, new byte[0]));
                    }
                    else if ((c & 1) == 0 && (c >> 1 & 7) == received && c >> 5 == sent && information.Take(3).SequenceEqual(new byte[] { 0xE6, 0xE6, 0x00 }))
                    {
                        received = (received + 1) % 8;
                        var answer = Answer(information.Skip(3).ToArray());
                        if (answer == null)
                            continue;
                        Write(stream, HdlcFrame(frame.Skip(source).Take(control - source), frame.Skip(2).Take(source - 2), (byte)(received << 5 | 0x10 | sent << 1),
                            new byte[] { 0xE6, 0xE7, 0x00 }.Concat(answer).ToArray()));
                        sent = (sent + 1) % 8;
                    }
                    else
                        Record("unanswered frame " + c.ToString("X2"));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Log(Name + " connection closed");
            }
        }

        private static void Write(NetworkStream stream, byte[] frame)
        {
            stream.Write(frame, 0, frame.Length);
        }

        private static bool Checks(byte[] frame, int count)
        {
            return Fcs(frame, count).SequenceEqual(frame.Skip(count).Take(2));
        }

        /// <summary>
        /// The HDLC frame check sequence (CRC-16/X.25) of the first count bytes, low byte first as
        /// it goes on the line.
        /// </summary>
        private static byte[] Fcs(byte[] bytes, int count)
        {
            int fcs = 0xFFFF;
            foreach (int b in bytes.Take(count))
                for (int bit = 0, v = b; bit < 8; bit++, v >>= 1)
                    fcs = ((fcs ^ v) & 1) == 1 ? fcs >> 1 ^ 0x8408 : fcs >> 1;
            return new[] { (byte)~fcs, (byte)(~fcs >> 8) };
        }

        /// <summary>
        /// A frame between flags: format type 3 with the 11-bit length, the addresses, the control
        /// byte, then, when there is information, the HCS and the information; the FCS last.
        /// </summary>
        private static byte[] HdlcFrame(IEnumerable<byte> destination, IEnumerable<byte> source, byte control, byte[] information)
        {
            var header = new byte[] { 0xA0, 0x00 }.Concat(destination).Concat(source).Concat(new[] { control }).ToArray();
            int length = header.Length + 2 + (information.Length > 0 ? 2 + information.Length : 0);
            header[0] |= (byte)(length >> 8);
            header[1] = (byte)length;
            var frame = information.Length > 0 ? header.Concat(Fcs(header, header.Length)).Concat(information).ToArray() : header;
            return new byte[] { 0x7E }.Concat(frame).Concat(Fcs(frame, frame.Length)).Concat(new byte[] { 0x7E }).ToArray();
        }

        private void Record(string text)
        {
            lock (sync)
            {
                Received.Add(text);
            }
            Log(Name + " got " + text);
            OnReceived?.Invoke(text);
        }

        /// <summary>
        /// The answer to one wrapped frame (as the RF server passes it on), wrapped back from the
        /// wPort it was sent to, or null.
        /// </summary>
        public byte[] AnswerFrame(byte[] frame)
        {
            var answer = Answer(frame.Skip(8).ToArray());
            return answer == null ? null : Wrap(frame[4] * 256 + frame[5], frame[2] * 256 + frame[3], answer);
        }

        /// <summary>
        /// The answer to one APDU by its tag, or null for an APDU the meter does not answer.
        /// </summary>
        internal byte[] Answer(byte[] apdu)
        {
            switch (apdu[0])
            {
                case 0x60:
                    Record("AARQ");
                    return Aare(apdu);
                case 0x62:
                    Record("RLRQ");
                    // reason normal
                    return new byte[] { 0x63, 0x03, 0x80, 0x01, 0x00 };
                case 0xC0:
                    return GetResponse(apdu);
                case 0xC1:
                    return SetResponse(apdu);
                case 0xC3:
                    return ActionResponse(apdu);
                case 0xC8:
                case 0xC9:
                case 0xCB:
                    byte sc;
                    byte[] plain;
                    try
                    {
                        plain = Decipher(apdu, out sc);
                    }
                    catch (Org.BouncyCastle.Crypto.InvalidCipherTextException)
                    {
                        Record("undecipherable " + apdu[0].ToString("X2"));
                        // exception-response: service not allowed, deciphering error
                        return new byte[] { 0xD8, 0x01, 0x05 };
                    }
                    // glo-get, -set and -action responses are tagged four above their requests
                    return Cipher((byte)(apdu[0] + 4), sc, Answer(plain));
                default:
                    Record("unanswered " + apdu[0].ToString("X2"));
                    return null;
            }
        }

        /// <summary>
        /// Accepts with the application context the AARQ asked for, and an initiate response
        /// granting GET, SET and ACTION, each also with a list (multiple references), with a
        /// 1024-byte PDU. For HLS the AARE carries the meter's system title and challenge and asks
        /// for authentication; in the ciphered context the initiate response goes glo-ciphered, and
        /// an initiate request that cannot be deciphered gets a permanent rejection.
        /// </summary>
        private byte[] Aare(byte[] aarq)
        {
            var context = new byte[0];
            var userInformation = new byte[0];
            mechanism = 0;
            challenge = null;
            for (int i = 2; i < aarq.Length; i += 2 + aarq[i + 1])
            {
                var content = aarq.Skip(i + 2).Take(aarq[i + 1]).ToArray();
                switch (aarq[i])
                {
                    case 0xA1:
                        context = aarq.Skip(i).Take(2 + aarq[i + 1]).ToArray();
                        break;
                    case 0x8B:
                        mechanism = content.Last();
                        break;
                    case 0xA6:
                        clientTitle = content.Skip(2).ToArray();
                        break;
                    case 0xAC:
                        clientChallenge = content.Skip(2).ToArray();
                        break;
                    case 0xBE:
                        userInformation = content.Skip(2).ToArray();
                        break;
                }
            }
            byte result = 0, diagnostic = 0;
            byte sc = 0;
            var initiateResponse = new byte[] { 0x08, 0x00, 0x06, 0x5F, 0x1F, 0x04, 0x00, 0x00, 0x1A, 0x1F, 0x04, 0x00, 0x00, 0x07 };
            if (userInformation.Length > 0 && userInformation[0] == 0x21)
            {
                try
                {
                    Decipher(userInformation, out sc);
                }
                catch (Org.BouncyCastle.Crypto.InvalidCipherTextException)
                {
                    // rejected-permanent, no reason given; confirmed-service-error: initiate error, other
                    result = 1;
                    diagnostic = 1;
                    sc = 0;
                    initiateResponse = new byte[] { 0x0E, 0x01, 0x06, 0x00 };
                }
            }
            // the meter's system title, with which a ciphered answer is deciphered
            var title = sc != 0 || mechanism > 2 && result == 0 ? new byte[] { 0xA4, 0x0A, 0x04, 0x08 }.Concat(SystemTitle).ToArray() : new byte[0];
            if (mechanism > 2 && result == 0)
            {
                challenge = new byte[16];
                new Random().NextBytes(challenge);
                // authentication-required, the meter's requirements, mechanism and challenge
                diagnostic = 0x0E;
                title = title
                    .Concat(new byte[] { 0x88, 0x02, 0x07, 0x80, 0x89, 0x07, 0x60, 0x85, 0x74, 0x05, 0x08, 0x02, (byte)mechanism })
                    .Concat(new byte[] { 0xAA, 0x12, 0x80, 0x10 }).Concat(challenge).ToArray();
            }
            if (sc != 0)
                initiateResponse = Cipher(0x28, sc, initiateResponse);
            var body = context
                .Concat(new byte[] { 0xA2, 0x03, 0x02, 0x01, result })
                .Concat(new byte[] { 0xA3, 0x05, 0xA1, 0x03, 0x02, 0x01, diagnostic })
                .Concat(title)
                .Concat(WithLength(0xBE, WithLength(0x04, initiateResponse)))
                .ToArray();
            return new byte[] { 0x61, (byte)body.Length }.Concat(body).ToArray();
        }

        /// <summary>
        /// The descriptors of a GET, SET or ACTION request from index on, as "class OBIS
        /// attribute-or-method": one in the normal form, a count and that many in the with-list
        /// form. An attribute's access selection (absent, or a selector and its parameter) is
        /// passed over; index ends after the last descriptor.
        /// </summary>
        private static List<string> Descriptors(byte[] request, ref int index, bool list, bool withSelection)
        {
            int count = list ? Length(request, ref index) : 1;
            var keys = new List<string>();
            for (int i = 0; i < count; i++)
            {
                keys.Add(Key(request[index] * 256 + request[index + 1], string.Concat(request.Skip(index + 2).Take(6).Select(b => b.ToString("X2"))), request[index + 8]));
                index += 9;
                if (withSelection)
                    index = request[index] == 0x01 ? DataEnd(request, index + 2) : index + 1;
            }
            return keys;
        }

        /// <summary>
        /// The A-XDR data from index on, one item each, as many as the A-XDR count before them gives.
        /// </summary>
        private static List<byte[]> DataList(byte[] request, int index)
        {
            var list = new List<byte[]>();
            for (int count = Length(request, ref index), end; count > 0; count--, index = end)
                list.Add(request.Skip(index).Take((end = DataEnd(request, index)) - index).ToArray());
            return list;
        }

        // the sizes of the A-XDR data types of fixed size, by tag
        private static readonly Dictionary<byte, int> FixedSizes = new Dictionary<byte, int>
        {
            { 0x00, 0 }, { 0x03, 1 }, { 0x05, 4 }, { 0x06, 4 }, { 0x0D, 1 }, { 0x0F, 1 }, { 0x10, 2 }, { 0x11, 1 }, { 0x12, 2 },
            { 0x14, 8 }, { 0x15, 8 }, { 0x16, 1 }, { 0x17, 4 }, { 0x18, 8 }, { 0x19, 12 }, { 0x1A, 5 }, { 0x1B, 4 },
        };

        /// <summary>
        /// The index after the A-XDR data that starts at index: an array or structure after its
        /// elements, a bit-string after its bits, a string after its bytes.
        /// </summary>
        private static int DataEnd(byte[] bytes, int index)
        {
            byte tag = bytes[index++];
            switch (tag)
            {
                case 0x01:
                case 0x02:
                    for (int count = Length(bytes, ref index); count > 0; count--)
                        index = DataEnd(bytes, index);
                    return index;
                case 0x04:
                    int bits = Length(bytes, ref index);
                    return index + (bits + 7) / 8;
                case 0x09:
                case 0x0A:
                case 0x0C:
                    int length = Length(bytes, ref index);
                    return index + length;
                default:
                    return index + FixedSizes[tag];
            }
        }

        /// <summary>
        /// The response to a normal or with-list request: the response tag, the form, the request's
        /// invoke-id, then the single result, or a count and the results in order.
        /// </summary>
        private static byte[] Response(byte tag, byte form, byte[] request, bool list, List<byte[]> results)
        {
            var head = new byte[] { tag, form, request[2] };
            if (!list)
                return head.Concat(results[0]).ToArray();
            return head.Concat(AxdrLength(results.Count)).Concat(results.SelectMany(r => r)).ToArray();
        }

        /// <summary>
        /// GET-request-normal (C0 01 invoke-id, an attribute descriptor and its access selection) or
        /// -with-list (C0 03 invoke-id, a count and that many). Each is answered with the held value,
        /// or data-access-result object-undefined.
        /// </summary>
        private byte[] GetResponse(byte[] request)
        {
            int index = 3;
            bool list = request[1] == 0x03;
            var keys = Descriptors(request, ref index, list, true);
            if (list)
                Record("GET with list of " + keys.Count);
            var results = keys.Select(key =>
            {
                Record("GET " + key);
                var data = Value(key);
                return data == null ? new byte[] { 0x01, 0x04 } : new byte[] { 0x00 }.Concat(data).ToArray();
            }).ToList();
            return Response(0xC4, request[1], request, list, results);
        }

        /// <summary>
        /// SET-request-normal (C1 01 invoke-id, an attribute descriptor, its access selection, the
        /// data) or -with-list (C1 04 invoke-id, a count and that many descriptors, a count and that
        /// many data). Holds each data and answers success for each, with-list as C5 05.
        /// </summary>
        private byte[] SetResponse(byte[] request)
        {
            int index = 3;
            bool list = request[1] == 0x04;
            var keys = Descriptors(request, ref index, list, true);
            if (list)
                Record("SET with list of " + keys.Count);
            var data = list ? DataList(request, index) : new List<byte[]> { request.Skip(index).ToArray() };
            for (int i = 0; i < keys.Count; i++)
            {
                Record("SET " + keys[i]);
                Hold(keys[i], data[i]);
            }
            return Response(0xC5, (byte)(list ? 0x05 : 0x01), request, list, keys.Select(k => new byte[] { 0x00 }).ToList());
        }

        /// <summary>
        /// ACTION-request-normal (C3 01 invoke-id, a method descriptor, then 00 or 01 and the
        /// parameter) or -with-list (C3 03 invoke-id, a count and that many descriptors, a count and
        /// that many parameters). Answers success without return parameters for each.
        /// </summary>
        private byte[] ActionResponse(byte[] request)
        {
            if (request[1] == 0x01 && request[3] * 256 + request[4] == 15 && request[11] == 1 && challenge != null)
                return ReplyToHls(request);
            int index = 3;
            bool list = request[1] == 0x03;
            var keys = Descriptors(request, ref index, list, false);
            if (list)
                Record("ACTION with list of " + keys.Count);
            var parameters = list ? DataList(request, index) : new List<byte[]> { request.Skip(index + 1).ToArray() };
            for (int i = 0; i < keys.Count; i++)
                Record("ACTION " + keys[i] + " " + string.Concat(parameters[i].Select(b => b.ToString("X2"))));
            return Response(0xC7, request[1], request, list, keys.Select(k => new byte[] { 0x00, 0x00 }).ToList());
        }

        /// <summary>
        /// reply_to_HLS_authentication, its parameter an octet-string f(StoC): when it answers the
        /// meter's challenge, success with f(CtoS); else other-reason.
        /// </summary>
        private byte[] ReplyToHls(byte[] request)
        {
            var fStoC = request.Skip(15).ToArray();
            bool authenticated = fStoC.SequenceEqual(HlsAnswer(challenge, clientTitle, fStoC.Skip(1).Take(4).ToArray()));
            Record("HLS " + (authenticated ? "authenticated" : "refused"));
            if (!authenticated)
                return new byte[] { 0xC7, 0x01, request[2], 0xFA, 0x00 };
            var fCtoS = HlsAnswer(clientChallenge, SystemTitle, Big(NextInvocationCounter()));
            return new byte[] { 0xC7, 0x01, request[2], 0x00, 0x01, 0x00 }.Concat(OctetString(fCtoS)).ToArray();
        }

        /// <summary>
        /// Dials the head-end's data-notification listener (or sends it one datagram) and pushes one
        /// DATA-NOTIFICATION with the current time and the structure { logical device name, push
        /// object, value }.
        /// </summary>
        public void SendDataNotification(IPEndPoint headEnd, string pushObis, byte[] value, bool datagram = false)
        {
            var now = DateTime.Now;
            var time = new byte[] { 0x0C, (byte)(now.Year >> 8), (byte)now.Year, (byte)now.Month, (byte)now.Day, (byte)(now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek),
                (byte)now.Hour, (byte)now.Minute, (byte)now.Second, 0x00, 0x80, 0x00, 0x00 };
            var pushObject = Enumerable.Range(0, 6).Select(i => Convert.ToByte(pushObis.Substring(i * 2, 2), 16)).ToArray();
            var apdu = new byte[] { 0x0F, 0x00, 0x00, 0x00, 0x01 }
                .Concat(time)
                .Concat(new byte[] { 0x02, 0x03 })
                .Concat(OctetString(Encoding.ASCII.GetBytes(Name)))
                .Concat(OctetString(pushObject))
                .Concat(value)
                .ToArray();
            // from the management logical device to the pre-established client
            var frame = Wrap(0x0001, 0x0066, apdu);
            if (datagram)
                using (var udp = new UdpClient(headEnd.AddressFamily))
                    udp.Send(frame, frame.Length, headEnd);
            else
                Open(headEnd).GetStream().Write(frame, 0, frame.Length);
            Log(Name + " pushed " + pushObis + " to " + headEnd);
        }

        public void Dispose()
        {
            lock (sync)
            {
                foreach (var connection in connections)
                    connection.Close();
            }
        }
    }
}
