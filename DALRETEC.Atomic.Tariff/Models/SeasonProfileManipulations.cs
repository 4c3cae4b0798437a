/*
 * Converts a season profile to and from a TLV array with one season structure per entry.
 * SeasonManipulations handles each element, and list order is kept.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class SeasonProfileManipulations
    {
        public static TLV toTLV(SeasonProfile sp)
        {
            TLV[] sa = new TLV[sp.seasons.Count];
            for (int i = 0; i < sp.seasons.Count; i++)
            {
                sa[i] = SeasonManipulations.toTLV(sp.seasons[i]);
            }
            // An empty seasons list produces an array of length zero.
            return new TLV(Data_Formats.Data.array, (uint)sp.seasons.Count, sa);
        }
        public static SeasonProfile fillByTlv(TLV tlv)
        {
            try
            {
                SeasonProfile sp = new SeasonProfile();
                // A non-array val becomes null through the as-cast and makes foreach throw; the
                // catch rethrows it.
                foreach(TLV SpEle in tlv.val  as TLV[] )
                {
                    sp.seasons.Add(SeasonManipulations.fillByTlv(SpEle));
                }
                return sp;
            }
            catch(Exception )
            {
                throw;
            }
        }
    }
}
