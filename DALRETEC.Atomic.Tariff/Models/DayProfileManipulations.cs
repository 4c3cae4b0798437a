/*
 * Converts a day profile to and from a two-element TLV structure: a one-byte unsigned day id, then
 * an array holding one action structure per schedule entry. DayProfileActionManipulations builds
 * and parses each of those action structures.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class DayProfileManipulations
    {
        public static TLV toTLV(DayProfile d)
        {
            TLV tDayId = new TLV(Data_Formats.Data.unsigned, 1, d.day_id);
            // Schedule order is kept, so entry i becomes array element i; an empty schedule yields
            // an array of length zero.
            TLV[] tlvactions = new TLV[d.day_schedule.Count];
            for (int i = 0; i < d.day_schedule.Count; i++)
            {
                tlvactions[i] = DayProfileActionManipulations.toTLV(d.day_schedule[i]);
            }
            // For structure and array the length argument is the element count, here 2 members and
            // one element per action.
            TLV tDayProfile = new TLV(Data_Formats.Data.structure, 2, new TLV[] {
                    tDayId,
                    new TLV(Data_Formats.Data.array, (uint)d.day_schedule.Count, tlvactions) });
            return tDayProfile;
        }
        public static DayProfile fillByTlv(TLV tlv)
        {
           
            try
            {
                DayProfile d = new DayProfile();
                TlvStruct obj = ((TLV)tlv).val as TlvStruct;
                d.day_id = (byte)Convert.ToByte(obj.tlvs[0].val);
                // If the second member is not a TLV array, the as-cast gives null and foreach
                // throws, which the catch rethrows unchanged.
                foreach (TLV actEle in obj.tlvs[1].val as TLV[])
                {
                    d.day_schedule.Add(DayProfileActionManipulations.fillByTlv(actEle));
                }
                return d;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
