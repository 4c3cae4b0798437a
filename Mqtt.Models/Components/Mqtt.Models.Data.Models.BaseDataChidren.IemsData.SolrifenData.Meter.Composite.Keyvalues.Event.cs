/*
 * Event turns its register values into one TLV structure whose children are each value's toTlv
 * result, in order. SolrifenPulledEvent collects these structures into an array.
 */
using Contracts;
using static Contracts.Data_Formats;
using Newtonsoft.Json;
using System.Linq;

namespace Mqtt.Models.Components
{
    public class Event : BaseData
    {
        public RegisterValue [] registerValues
        { get; set; }

        public override TLV toTlv()
        {
            TLV [] TLVArray = new TLV [registerValues.Count()];
            for (int i = 0 ; i < registerValues.Count() ; i++)
            {
                TLVArray [i] = registerValues [i].toTlv();

            }
            TLV FTlv = new TLV(Contracts.Data_Formats.Data.structure , (uint)(TLVArray.Count()) , new TlvStruct(TLVArray.Count()) { tlvs = TLVArray });
            return (FTlv);

        }
    }

}
