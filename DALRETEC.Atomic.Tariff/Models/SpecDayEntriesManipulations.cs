/*
 * Converts the special day entries to and from a TLV array with one element per entry.
 * SpecDayEntryManipulations handles each element, and list order is kept in both directions.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class SpecDayEntriesManipulations
    {
        public static TLV toTLV(SpecDayEntries s)
        {
            TLV[] sa = new TLV[s.specialDayEntries.Count];
            for (int i = 0; i < s.specialDayEntries.Count; i++)
            {
                sa[i] = SpecDayEntryManipulations.toTLV(s.specialDayEntries[i]);
            }
            // The array length is the entry count, so an empty list gives a zero-length array.
            return new TLV(Data_Formats.Data.array, (uint)s.specialDayEntries.Count, sa);
        }
        public static SpecDayEntries fillByTlv(TLV tlv)
        {
            try
            {
                SpecDayEntries s = new SpecDayEntries();
                // If val is not a TLV array the as-cast yields null, foreach throws, and the catch
                // passes the exception on unchanged.
                foreach (TLV SpEle in tlv.val as TLV[] )
                {
                    s.specialDayEntries.Add(SpecDayEntryManipulations.fillByTlv(SpEle));
                }
                return s;
            }
            catch(Exception )
            {
                throw;
            }
        }
    }
}
