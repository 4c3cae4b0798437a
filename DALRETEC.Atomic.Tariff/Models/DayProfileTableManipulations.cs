/*
 * Converts the whole day profile table to and from a TLV array with one element per day profile.
 * DayProfileManipulations handles each element.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class DayProfileTableManipulations
    {
        public static TLV toTLV(DayProfileTable d)
        {
            TLV[] dayProfilesTLV = new TLV[d.dayProfiles.Count];
            for (int i = 0; i < d.dayProfiles.Count; i++)
            {
                dayProfilesTLV[i] = DayProfileManipulations.toTLV(d.dayProfiles[i]);
            }
            // The array length is the profile count, and list order is kept.
            return new TLV(Data_Formats.Data.array, (uint)d.dayProfiles.Count, dayProfilesTLV);
        }
        public static DayProfileTable fillByTlv(TLV tlv)
        {
            try
            {
                DayProfileTable d = new DayProfileTable();
                // A val that is not a TLV array becomes null through the as-cast, so foreach
                // throws and the catch rethrows.
                foreach(TLV DayEle in tlv.val as TLV[])
                {
                    d.dayProfiles.Add(DayProfileManipulations.fillByTlv(DayEle));
                }
                return d;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
