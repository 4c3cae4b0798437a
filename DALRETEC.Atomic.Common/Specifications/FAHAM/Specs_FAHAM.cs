using System;

namespace DALRETEC.Atomic.Common.Specifications.FAHAM
{
    /// <summary>
    /// Meter type codes for the national metering profile, carried like the IDIS type byte.
    /// </summary>
    public class Specs_FAHAM
    {
        /// <summary>
        /// Members are numbered 0 to 8 by position, not by the byte ranges in the comments.
        /// </summary>
        public enum DeviceType{
            NonFAHAM_Meters, 				        //0-98 	Non-FAHAM meters
            DataConcentrator, 				        //99 	Data concentrator
            SinglePhaseMeter , 				        //100 	Single-Phase meter
            Reserved1, 						        //101 	Reserved
            Reserved2, 					            //102 	Reserved
            ThreePMeter, 			                //103 	3-Phase meter
            ReservedFutureUse1,		                //104-200 	Reserved for future use
            HeadendSystem,		                    //201 	Headend System; Or AMI server
            ReservedFutureUse2                      //202-255 	Reserved for future use
        }   
    }
}
