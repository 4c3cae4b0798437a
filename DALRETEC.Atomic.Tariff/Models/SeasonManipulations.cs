/*
 * Converts one season between its model and a three-element TLV structure of profile name, start
 * time and week name. Both names are written as ASCII octet strings. On reading, both names arrive
 * as hex strings and are turned back into ASCII text.
 */
using System;
using Contracts;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class SeasonManipulations
    {
        public static TLV toTLV(Season s)
        {
            TLV tlvSeasonProfileName = new TLV(Data_Formats.Data.octet_string, (uint)s.season_profile_name.Length,
                s.season_profile_name, TLV.ReadingType_HE_MDM.Ascii);
            // The start time encodes itself, just as a day action's start time does.
            TLV tlvSeasonStart = s.season_start.toTLV();
            TLV tlvWeekName = new TLV(Data_Formats.Data.octet_string, (uint)s.week_name.Length, s.week_name, TLV.ReadingType_HE_MDM.Ascii);
            TLV tRetVal = new TLV(Data_Formats.Data.structure, 3, new TLV[] { tlvSeasonProfileName, tlvSeasonStart, tlvWeekName });
            return tRetVal;
        }
        public static Season fillByTlv(TLV tlv)
        {
            try
            {
                Season s = new Season();
                TlvStruct tlvSt = tlv.val as TlvStruct;
                s.season_profile_name = Utility.ConvertHexStrToAsciiStr(tlvSt.tlvs[0].val as string);
                // The start time takes the raw string value, with no hex conversion.
                s.season_start.valForMdm = (tlvSt.tlvs[1].val) as string;
                s.week_name =  Utility.ConvertHexStrToAsciiStr(tlvSt.tlvs[2].val as string); 
                return s;
            }
            catch(Exception ex)
            {
                // Any failure becomes a plain Exception carrying this fixed prefix plus the
                // original message, with no inner exception attached.
                throw new Exception("Speical day Entry Problem " + ex.Message);
            }
        }
    }
}
