// Stand-ins for devices that announce themselves on dialling in, then answer as the DLMS meter stand-in does: a LYE data concentrator with meters behind it (LYE listener) and an old HXE meter sending its heartbeat (HXE listener).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandIns
{
    /// <summary>
    /// A LYE data concentrator: dials in with its login frame, names itself (SAP 1) and the meters
    /// behind it (SAP 2 on) in its SAP assignment list (class 17, 0.0.41.0.0.255, attribute 2), and
    /// on the one connection answers as itself, or as the meter a transparent frame names.
    /// </summary>
    public class LyeConcentratorStandIn : DlmsMeterStandIn
    {
        public List<DlmsMeterStandIn> Meters { get; }

        public LyeConcentratorStandIn(string name, params string[] meters) : base(name)
        {
            Meters = meters.Select(meter => new DlmsMeterStandIn(meter)).ToList();
            var elements = new[] { name }.Concat(meters)
                .SelectMany((device, i) => new byte[] { 0x02, 0x02, 0x12, 0x00, (byte)(i + 1) }.Concat(OctetString(Encoding.ASCII.GetBytes(device))));
            Hold(17, "0000290000FF", 2, new byte[] { 0x01, (byte)(meters.Length + 1) }.Concat(elements).ToArray());
        }

        /// <summary>
        /// The login frame (68 L L 68, control C9, then the user data and its checksum): the area
        /// code its name begins with (LYECIR015000: 16 09, LYECIR947800: 00 78), its address the
        /// number its name ends with, low byte first, then link check, login.
        /// </summary>
        protected override byte[] DialIn()
        {
            var area = Name.StartsWith("LYECIR9478") ? new byte[] { 0x00, 0x78 } : new byte[] { 0x16, 0x09 };
            ushort address = ushort.Parse(Name.Substring(12));
            var data = new byte[] { 0xC9 }.Concat(area).Concat(new[] { (byte)address, (byte)(address >> 8), (byte)0x00, (byte)0x02, (byte)0x70, (byte)0x00, (byte)0x00, (byte)0x01, (byte)0x00 }).ToArray();
            return new byte[] { 0x68, 0x32, 0x00, 0x32, 0x00, 0x68 }.Concat(data).Concat(new[] { (byte)data.Sum(b => b), (byte)0x16 }).ToArray();
        }

        /// <summary>
        /// A transparent frame (version 3A00; channel, concentrator or meter, the meter's name, then
        /// a status byte, or the meter frame: its length, 00, destination, source, status and the
        /// APDU) is answered for the named meter: online (1) if it is behind the concentrator, or
        /// the meter's answer in a meter frame from its source back to the client. Other frames
        /// the concentrator answers itself.
        /// </summary>
        protected override byte[] Reply(byte[] header, byte[] body)
        {
            if (header[0] != 0x3A)
                return base.Reply(header, body);
            int named = 3 + body[2];
            var meter = Meters.FirstOrDefault(m => m.Name == Encoding.ASCII.GetString(body, 3, body[2]));
            var answer = body.Length == named + 1 ? new[] { (byte)(meter == null ? 0 : 1) } : meter.Answer(body.Skip(named + 5).ToArray());
            if (answer == null)
                return null;
            if (body.Length > named + 1)
                answer = new byte[] { (byte)(answer.Length + 4), 0x00, body[named + 3], body[named + 2], 0x00 }.Concat(answer).ToArray();
            var content = body.Take(named).Concat(answer).ToArray();
            return new byte[] { 0x3A, 0x00, header[4], header[5], header[2], header[3], (byte)(content.Length >> 8), (byte)content.Length }.Concat(content).ToArray();
        }
    }

    /// <summary>
    /// An old HXE meter: its name is its 12-character serial, which it sends first in its
    /// repeating heartbeat (F2, five bytes, the serial) behind the wrapper.
    /// </summary>
    public class OldHxeMeterStandIn : DlmsMeterStandIn
    {
        public OldHxeMeterStandIn(string name) : base(name)
        {
        }

        protected override byte[] DialIn()
        {
            var heartbeat = new byte[] { 0xF2, 0x00, 0x00, 0x00, 0x00, 0x00 }.Concat(Encoding.ASCII.GetBytes(Name)).ToArray();
            return new byte[] { 0x00, 0x01, 0x00, 0x01, 0x00, 0x01, 0x00, (byte)heartbeat.Length }.Concat(heartbeat).ToArray();
        }
    }
}
