/*
 * Encodes a pushed meter event set as a three-field structure TLV: meter serial number, logically
 * converted register code, and an array TLV of every event's own encoding.
 */
namespace Mqtt.Models.BaseDataChidren.SolrifenPushChildren
{
    using Contracts;
    using DALRETEC.Atomic.Common;
    using Mqtt.Models.Components;
    using System.Linq;

    public class SolrifenPushedEvent : SolrifenPushed
    {
        public Event[] Event { get; set; }
        public override TLV toTlv()
        {
            var meterSerialNoTlv = new TLV(Data_Formats.Data.octet_string, (uint)meterSerialNo.Length, meterSerialNo);
            var registerCodeTlv = new TLV(Data_Formats.Data.octet_string, (uint)CosemModel.ObisToLogical(RegisterCode).Length, CosemModel.ObisToLogical(RegisterCode));
            // Each event is encoded by its own toTlv and kept in the original order; an empty
            // Event array gives a zero-length array.
            TLV[] events = new TLV[Event.Count()];
            for(int i = 0; i < Event.Count(); i++)
            {
                events[i] = Event[i].toTlv();
            }
            // The array TLV's length is the number of encoded events, not a byte count.
            TLV EventTlv = new TLV(Data_Formats.Data.array, (uint)events.Length, events);
            return new TLV(Data_Formats.Data.structure, 3, new TlvStruct(3)
            {
                tlvs = new TLV[] { meterSerialNoTlv, registerCodeTlv, EventTlv }
            });
        }
    }
}
