/*
 * Non-standard APDU carrying a serial string and a GPRS signal strength, known by its
 * RepeatingHeartBitMC tag.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus
{
    public class OldHxeRepeatingHeartBitApdu : APDU
    {
        public string serial { get; set; } 
        public int gprsSignalStrength { get; set; }

        public override APDU_TAG apduTAG => APDU_TAG.RepeatingHeartBitMC;

    }

   
}
