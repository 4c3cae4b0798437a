/*
 * Encodes and decodes a week profile table as a TLV array, one element per week. The per-week
 * layout comes from an IWeekProfile that the constructor picks once from the meter's name. An
 * instance therefore belongs to one meter, and the same choice governs both toTLV and fillByTlv.
 */
using System;
using Contracts;
using DALRETEC.Atomic.Tariff.Models.WeekProfileTableComponents;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class WeekProfileTableManipulations
    {
        /// <summary>
        /// Chosen in the constructor and never replaced, so every call on this instance uses the
        /// same week layout.
        /// </summary>
        IWeekProfile weekProfile;
        public WeekProfileTableManipulations(Meter meter)
        {
            weekProfile = createWeekProfile(meter);
        }

        private IWeekProfile createWeekProfile(Meter meter)
        {
            IWeekProfile profile;
            // The match is case-sensitive: a name containing TFC or PRG gets SaturdayFirstDayWeek,
            // and any other name gets MondayFirstDayWeek. A null Name throws.
            if (meter.Name.Contains("TFC") || meter.Name.Contains("PRG"))
            {
                profile = new SaturdayFirstDayWeek();
            }
            else
            {
                profile = new MondayFirstDayWeek();
            }
            return profile;
        }
        public TLV toTLV(WeekProfileTable w)
        {
            TLV[] weekP = new TLV[w.weeks.Count];
            for (int i = 0; i < w.weeks.Count; i++)
            {
                weekP[i] = weekProfile.toTLV(w.weeks[i]);
            }
            // The array length is the week count, and weeks keep their list order.
            return new TLV(Data_Formats.Data.array, (uint)w.weeks.Count, weekP);
        }
        public WeekProfileTable fillByTlv(TLV tlv)
        {
            try
            {
                WeekProfileTable w = new WeekProfileTable();
                // A non-array val leaves s null, so the foreach below throws and the catch
                // rethrows.
                TLV[] s = tlv.val   as TLV[];
                foreach(TLV sEl in s)
                {
                    w.weeks.Add(weekProfile.fillByTlv(sEl));
                }
                return w;
            }
            catch(Exception )
            {
                throw;
            }
        }
    }
}
