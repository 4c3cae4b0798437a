namespace DALRETEC.Atomic.Common.Specifications.IDIS
{
    /// <summary>
    /// Meter type codes carried in the fourth byte of an IDIS system title.
    /// </summary>
    public class Specs_IDIS
    {
        /// <summary>
        /// Members are numbered 0 to 6 by position, not by the byte ranges in the comments, so
        /// casting a raw code gives a different member.
        /// </summary>
        public enum DeviceType{
            reservedNonIDIS_Meters, 					//0-98 	reserved (all other meters that don't apply to IDIS 1 or 2)
            reservedSystemTitleForDC, 					//99 		Reserved: system title for IDIS DC
            IDIS_Package1PLC_SinglePhaseMeter , 		//100 	IDIS Package 1: (PLC) single-phase meter
            IDIS_Package1PLC_PolyPhaseMeter, 			//101 	IDIS Package 1: (PLC) poly-phase meter
            IDIS_Package2IP_SinglePhaseMeter, 			//102 	IDIS Package 2: (IP) single-phase meter
            IDIS_Package2IP_PolyphaseMeter,             //103 	IDIS Package2: (IP) poly-phase meter
            reservedFutureUse			              //104-255 	Reserved for future use
        }    
    }
}
