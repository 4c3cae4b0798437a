/*
 * Handles the same eight-element TLV week profile as MondayFirstDayWeek, but the day slots start
 * on Saturday and run through Friday after the ASCII name. Writing and reading use matching slot
 * positions, so a profile encoded here must be decoded by this class too. Decoding with the
 * Monday-first class would shift every day.
 */
using Contracts;
using static Contracts.Data_Formats;
using System;
using static Contracts.TLV;

namespace DALRETEC.Atomic.Tariff.Models.WeekProfileTableComponents
{
    public class SaturdayFirstDayWeek : IWeekProfile
    {
        public Contracts.TLV toTLV(WeekProfile w)
        {
            var weekProfileName = new TLV(Data.octet_string, (uint)w.week_profile_name.Length, w.week_profile_name, ReadingType_HE_MDM.Ascii);
            var saturday = new TLV(Data.unsigned, 1, w.saturday);
            var sunday = new TLV(Data.unsigned, 1, w.sunday);
            var monday = new TLV(Data.unsigned, 1, w.monday);
            var tuesday = new TLV(Data.unsigned, 1, w.tuesday);
            var wednesday = new TLV(Data.unsigned, 1, w.wednesday);
            var thursday = new TLV(Data.unsigned, 1, w.thursday);
            var friday = new TLV(Data.unsigned, 1, w.friday);

            // Slot 1 is Saturday. The declared count of 8 covers the name plus seven days.
            var week_profile_data = new TLV(Data.structure, 8, new TLV[] { weekProfileName, saturday, sunday, monday, tuesday, wednesday, thursday, friday });
            return week_profile_data;
        }

        public Contracts.WeekProfile fillByTlv(TLV tlv)
        {
            try
            {
                Contracts.WeekProfile wp = new Contracts.WeekProfile();
                // A non-TlvStruct value throws InvalidCastException, and a structure shorter than
                // eight entries throws on indexing.
                TlvStruct tlvStruct = (TlvStruct)tlv.val;

                // Entry 0 is expected as a hex string, which is turned back into ASCII text.
                wp.week_profile_name = Contracts.Utility.ConvertHexStrToAsciiStr((string)tlvStruct.tlvs[0].val);
                // Each day id must fit in a byte, or Convert.ToByte throws.
                wp.saturday = Convert.ToByte(tlvStruct.tlvs[1].val);
                wp.sunday = Convert.ToByte(tlvStruct.tlvs[2].val);
                wp.monday = Convert.ToByte(tlvStruct.tlvs[3].val);
                wp.tuesday = Convert.ToByte(tlvStruct.tlvs[4].val);
                wp.wednesday = Convert.ToByte(tlvStruct.tlvs[5].val);
                wp.thursday = Convert.ToByte(tlvStruct.tlvs[6].val);
                wp.friday = Convert.ToByte(tlvStruct.tlvs[7].val);
                return wp;
            }
            catch (Exception e)
            {
                // The exception propagates untouched.
                throw;
            }
        }
    }
}
