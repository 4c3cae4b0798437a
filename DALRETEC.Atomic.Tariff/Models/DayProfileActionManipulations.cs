/*
 * Converts one day-schedule action between its model and a three-element TLV structure. toTLV
 * writes the start time, the script logical name and the script selector in that order. fillByTlv
 * reads them back by the same positions, so the two methods must change together.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class DayProfileActionManipulations
    {
        public static TLV toTLV(DayProfileAction d)
        {
            TLV tScriptLogicalName = new TLV(Data_Formats.Data.octet_string, (uint)d.script_logical_name.Length, d.script_logical_name);
            // Length 2 fits the 16-bit value that fillByTlv reads back with Convert.ToUInt16.
            TLV tScriptSelector = new TLV(Data_Formats.Data.long_unsigned, 2, d.script_selector);
            TLV tRetVal = new TLV(Data_Formats.Data.structure, 3, new TLV[] { d.start_time.toTLV(), tScriptLogicalName, tScriptSelector });
            return tRetVal;
        }
        internal static DayProfileAction fillByTlv(TLV tt)
        {
            try
            {
                DayProfileAction d = new DayProfileAction();
                TlvStruct TlvSt = (TlvStruct)((TLV)tt).val;
                d.start_time.valForMdm= (string)(TlvSt.tlvs[0].val);
                // The logical name is taken as the raw string, without the hex-to-ASCII step used
                // for season names.
                d.script_logical_name = (string)(TlvSt.tlvs[1].val);
                d.script_selector = Convert.ToUInt16(TlvSt.tlvs[2].val);
                return d;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
