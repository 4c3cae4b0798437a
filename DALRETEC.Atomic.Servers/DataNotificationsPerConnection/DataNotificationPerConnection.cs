/*
 * Turns meter pushes into XML and passes each to server.sync with the device name, timestamp and
 * push object. Two handlers read decoded DataNotification packets: one reads a single packet and
 * one loops while data remains. A subclass instead reads raw bytes and parses a delimited hex text
 * into the same TLV layout. It then overwrites the meter's logical device name, sends a text
 * acknowledgement and logs before syncing.
 */
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers.Servers;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.DataNotificationsPerConnection
{
    public class SolrifenDataNotificationInOneConnection : OneDataNotificationsInOneConnection
    {
        public override async Task process(IServer server, DlmsCosemMeter MeterParent)
        {
            try
            {
                var receivedPayload = await MeterParent.receiveBytes();
                string result = Contracts.Utility.ConvertToHexStringWithout(receivedPayload.ToArray());
                // Parsing must come first because it replaces LogicalDeviceName, so the reply, the
                // log and the sync below all use the name parsed from the push.
                var q = toTlvString(result, MeterParent);
                await MeterParent.sendBytes(Contracts.Utility.FillBytesbyAsciiString("Push Received-" + MeterParent.LogicalDeviceName.DeviceName));

                var dfl = new DebugFileLogger();
                dfl.logFilePath = "SolrifenThreePhasePushes";
                dfl.writeEntry("Meter: " + MeterParent.LogicalDeviceName.DeviceName + " DateTime: " + q.date + " Data: " + q.data);

                await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName, q.date, q.pushObject, q.data);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds a 14-element structure, wraps it in a one-element array and places that third in
        /// a {id, push object, data} structure. That is the layout whose element 1 the other
        /// handlers read as the push object. Fewer than 14 segments, or a segment without "28",
        /// throws IndexOutOfRangeException, which is rethrown.
        /// </summary>
        public PushObjectDateMeter toTlvString(string result, DlmsCosemMeter MeterParent)
        {
            try
            {
                string[] ss = result.Split(new[] { "290D0A" }, StringSplitOptions.None);
                Contracts.TLV stru = new Contracts.TLV(Contracts.Data_Formats.Data.structure, 14, new Contracts.TlvStruct(14) { tlvs = new Contracts.TLV[14] });
                Contracts.TLV id = null;
                string date = string.Empty;
                for (int i = 0; i < 14; i++)
                {
                    // The value is the text after the first "28" up to the next one, then cut at
                    // the first "202A". TLV lengths below count hex characters, which is twice the
                    // decoded byte count.
                    var s = ss[i].Split(new[] { "28" }, StringSplitOptions.None);
                    var s1 = s[1].Split(new[] { "202A" }, StringSplitOptions.None);
                    ((Contracts.TlvStruct)stru.val).tlvs[i] = new Contracts.TLV(Contracts.Data_Formats.Data.octet_string, (uint)s1[0].Length, Contracts.Utility.ConvertHexStrToAsciiStr(s1[0]));
                    // Element 0 is stored twice: decoded to ASCII in the structure and as hex text
                    // in id, which becomes the outer structure's first item.
                    if (i == 0)
                        id = new Contracts.TLV(Contracts.Data_Formats.Data.octet_string, (uint)s1[0].Length, s1[0]);
                    if (i == 1)
                    {
                        var s2 = ((Contracts.TlvStruct)stru.val).tlvs[i].val.ToString();
                        // ParseExact throws FormatException unless element 1 matches dd/MM/yyyy
                        // HH:mm:ss exactly. The result is re-rendered in the current culture's
                        // default format and used as both shortValue and the returned date.
                        date = DateTime.ParseExact(s2, "dd/MM/yyyy HH:mm:ss", null).ToString();
                        ((Contracts.TlvStruct)stru.val).tlvs[i].shortValue = date;
                    }
                }
                Contracts.TLV arrayOfStucts = new Contracts.TLV(Contracts.Data_Formats.Data.array, 1, new[] { stru });
                String pushObject = "0002190900ff";
                // The meter's logical device name becomes the ASCII text of element 0, and process
                // then uses it for the reply, the log and the sync.
                MeterParent.LogicalDeviceName = new Common.Specifications.Base.Meter.COSEMLogicalDeviceName(((Contracts.TlvStruct)stru.val).tlvs[0].val.ToString());
                Contracts.TLV pushObjectTlv = new Contracts.TLV(Contracts.Data_Formats.Data.octet_string, (uint)pushObject.Length, pushObject);
                Contracts.TLV dataValue = arrayOfStucts;
                Contracts.TLV p = new Contracts.TLV(Contracts.Data_Formats.Data.structure, 3, new Contracts.TlvStruct(3) { tlvs = new[] { id, pushObjectTlv, dataValue } });
                ParsersAndDecoders.TlvToXml ttx = new ParsersAndDecoders.TlvToXml();
                ttx.MakeDataXml(p);
                string ma = ttx.genreate();
                return new PushObjectDateMeter() { meter = MeterParent.LogicalDeviceName.DeviceName, date = date, pushObject = pushObject, data = ma };
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Result of the parse: the meter name, the re-formatted date, the push object code and the
        /// generated XML.
        /// </summary>
        public class PushObjectDateMeter
        {
            public string pushObject { get; set; }
            public string date { get; set; }
            public string meter { get; set; }
            public string data { get; set; }
        }
    }
    /// <summary>
    /// Loops until GetPacket returns null or the connection manager reports no more data, and syncs
    /// each notification without logging it.
    /// </summary>
    public class ManyDataNotificationsInOneConnection : IDataNotificationPerConnection
    {
        public async Task process(IServer server, DlmsCosemMeter MeterParent)
        {
            APDU recevingApdu;
            do
            {
                recevingApdu = await MeterParent.GetPacket();
                if (recevingApdu == null)
                    break;
                ParsersAndDecoders.TlvToXml tlvToXml = new ParsersAndDecoders.TlvToXml();
                // This is a direct cast, so an APDU that is not a DataNotification throws
                // InvalidCastException and ends the loop.
                var dataNotification = (DataNotification)recevingApdu;
                tlvToXml.MakeDataXml(dataNotification.notificationBody.dataValue);
                string data = tlvToXml.genreate();
                // Element 1 of the body's top-level structure is the push object, and
                // dataValue.val must be a TlvStruct for this cast to succeed.
                string pushObject = ((Contracts.TlvStruct)(dataNotification.notificationBody.dataValue.val)).tlvs[1].val.ToString();
                await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName, dataNotification.dateTime, pushObject, data);
            } while (recevingApdu != null && MeterParent.ConManager.isDataAvailabale());


        }

    }
    public class OneDataNotificationsInOneConnection : IDataNotificationPerConnection
    {
        /// <summary>
        /// Reads exactly one packet, logs it to the Pushes file and then syncs. It is virtual so a
        /// subclass can replace the whole flow, as the raw-byte handler does.
        /// </summary>
        public virtual async Task process(IServer server, DlmsCosemMeter MeterParent)
        {

            APDU recevingApdu = await MeterParent.GetPacket();
            ParsersAndDecoders.TlvToXml tlvToXml = new ParsersAndDecoders.TlvToXml();
            var dataNotification = (DataNotification)recevingApdu;
            tlvToXml.MakeDataXml(dataNotification.notificationBody.dataValue);
            string data = tlvToXml.genreate();
            string pushObject = ((Contracts.TlvStruct)(dataNotification.notificationBody.dataValue.val)).tlvs[1].val.ToString();

            var dfl = new DebugFileLogger();
            dfl.logFilePath = "Pushes";
            dfl.writeEntry("Meter: " + MeterParent.LogicalDeviceName.DeviceName + " DateTime: " + dataNotification.dateTime + " Data: " + data);

            await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName, dataNotification.dateTime, pushObject, data);
        }


    }

    /// <summary>
    /// Per-connection push handler that reads from the meter and reports each push through
    /// server.sync.
    /// </summary>
    public interface IDataNotificationPerConnection
    {
        Task process(IServer server, DlmsCosemMeter MeterParent);
    }
}
