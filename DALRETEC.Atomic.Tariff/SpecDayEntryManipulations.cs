/*
 * Converts a special-day entry to and from its TLV form: a three-element structure holding the
 * index as long_unsigned, the date's own TLV and the day id as unsigned. fillByTlv expects the
 * elements in that same order.
 */
using Contracts;
using System;

namespace DALRETEC.Atomic.Tariff
{
    public class SpecDayEntryManipulations
    {
        public static TLV toTLV(SpecDayEntry s)
        {

            TLV indexTLV = new TLV(Data_Formats.Data.long_unsigned, 2, s.index);

            TLV datetimeTLV = s.specialday_date.toTLV();

            TLV DayIdTLV = new TLV(Data_Formats.Data.unsigned, 1, s.day_id);

            TLV SpecialDayEntryTlv = new TLV(Data_Formats.Data.structure, 3, new TLV[] {
                indexTLV,
                datetimeTLV ,
                DayIdTLV
            });

            return SpecialDayEntryTlv;

           
        }
        public static SpecDayEntry fillByTlv(TLV tlv)
        {
            try
            {


                SpecDayEntry res = new SpecDayEntry();
                TlvStruct Speicaldaystructure = (TlvStruct)tlv.val;
                res.index = Convert.ToUInt16(Speicaldaystructure.tlvs[0].val);
                // The date element is taken as a string into valForMdm and is not parsed back
                // through a TLV.
                res.specialday_date.valForMdm = (string)Speicaldaystructure.tlvs[1].val;
                res.day_id = Convert.ToByte(Speicaldaystructure.tlvs[2].val);

                return res;
            }
            catch (Exception ex) {
                // Any cast, index or conversion failure is rethrown as a plain Exception that
                // carries only the original message, without the inner exception.
                throw new Exception("Speical day Entry Problem " + ex.Message);
            }
            
        }
    }
}
