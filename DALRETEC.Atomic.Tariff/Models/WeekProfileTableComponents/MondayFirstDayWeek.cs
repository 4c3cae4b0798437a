/*
 * Converts a WeekProfile to and from an eight-element TLV structure. The structure holds the name
 * as an ASCII octet string followed by one unsigned byte per day, from Monday to Sunday. fillByTlv
 * reads back the same positions that toTLV writes, so the two stay inverse only while both keep
 * this order.
 */
using System;
using Contracts;
using static Contracts.Data_Formats;
using static Contracts.TLV;

namespace DALRETEC.Atomic.Tariff.Models.WeekProfileTableComponents
{
    public class MondayFirstDayWeek : IWeekProfile
    {
        public Contracts.TLV toTLV(WeekProfile w)
        {
            // The length is the name's character count, and a null name throws here.
            var weekProfileName = new TLV(Data.octet_string, (uint)w.week_profile_name.Length, w.week_profile_name, ReadingType_HE_MDM.Ascii);
            var monday = new TLV(Data.unsigned, 1, w.monday);
            var tuesday = new TLV(Data.unsigned, 1, w.tuesday);
            var wednesday = new TLV(Data.unsigned, 1, w.wednesday);
            var thursday = new TLV(Data.unsigned, 1, w.thursday);
            var friday = new TLV(Data.unsigned, 1, w.friday);
            var saturday = new TLV(Data.unsigned, 1, w.saturday);
            var sunday = new TLV(Data.unsigned, 1, w.sunday);

            // The count of 8 must match the array. Reordering the array changes which day each
            // slot means to the reader.
            var week_profile_data = new TLV(Data.structure, 8, new TLV[] { weekProfileName, monday, tuesday, wednesday, thursday, friday, saturday, sunday });
            return week_profile_data;
        }

        public Contracts.WeekProfile fillByTlv(TLV tlv)
        {
            try
            {
                Contracts.WeekProfile wp = new Contracts.WeekProfile();
                // The cast throws if val is not a TlvStruct, and fewer than eight entries cause an
                // index exception below.
                TlvStruct tlvStruct = (TlvStruct)tlv.val;

                // The name comes back as a hex string and is converted to ASCII, unlike toTLV,
                // which passes the plain text.
                wp.week_profile_name = Contracts.Utility.ConvertHexStrToAsciiStr((string)tlvStruct.tlvs[0].val);
                // Convert.ToByte throws OverflowException for values outside 0 to 255.
                wp.monday = Convert.ToByte(tlvStruct.tlvs[1].val);
                wp.tuesday = Convert.ToByte(tlvStruct.tlvs[2].val);
                wp.wednesday = Convert.ToByte(tlvStruct.tlvs[3].val);
                wp.thursday = Convert.ToByte(tlvStruct.tlvs[4].val);
                wp.friday = Convert.ToByte(tlvStruct.tlvs[5].val);
                wp.saturday = Convert.ToByte(tlvStruct.tlvs[6].val);
                wp.sunday = Convert.ToByte(tlvStruct.tlvs[7].val);
                return wp;
            }
            catch (Exception e)
            {
                // Rethrows unchanged, so callers see the original exception and stack.
                throw ;
            }
        }
    }
}
