/*
 * Extends the system title with a FAHAM device category taken from its type byte. As in the
 * logical-name variant, the DT setter expects the raw byte value cast to the enum and maps it onto
 * a range category, since the members are numbered 0 to 8.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common.Specifications.FAHAM.Meter
{
    public class SystemTitle_FAHAM : SystemTitle
    {
        private Specs_FAHAM.DeviceType _DT; //used to define six different types of meters - T(1 byte)
        public Specs_FAHAM.DeviceType DT
        {
            get { return _DT; }
            set
            {
                // A byte holds only 0 to 255, so every value coming from the constructor matches
                // exactly one branch; 99 gives DataConcentrator and 201 gives HeadendSystem.
                if (value >= (Specs_FAHAM.DeviceType)(byte)0 && value <= (Specs_FAHAM.DeviceType)(byte)98)
                {
                    _DT = Specs_FAHAM.DeviceType.NonFAHAM_Meters;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)99)
                {
                    _DT = Specs_FAHAM.DeviceType.DataConcentrator;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)100)
                {
                    _DT = Specs_FAHAM.DeviceType.SinglePhaseMeter;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)101)
                {
                    _DT = Specs_FAHAM.DeviceType.Reserved1;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)102)
                {
                    _DT = Specs_FAHAM.DeviceType.Reserved2;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)103)
                {
                    _DT = Specs_FAHAM.DeviceType.ThreePMeter;
                }
                if (value >= (Specs_FAHAM.DeviceType)(byte)104 && value <= (Specs_FAHAM.DeviceType)(byte)200)
                {
                    _DT = Specs_FAHAM.DeviceType.ReservedFutureUse1;
                }
                if (value == (Specs_FAHAM.DeviceType)(byte)201)
                {
                    _DT = Specs_FAHAM.DeviceType.HeadendSystem;
                }
                if (value >= (Specs_FAHAM.DeviceType)(byte)202 && value <= (Specs_FAHAM.DeviceType)(byte)255)
                {
                    _DT = Specs_FAHAM.DeviceType.ReservedFutureUse2;
                }
            }
        }

        public SystemTitle_FAHAM(List<byte> systemTitleBytes) : base(systemTitleBytes)
        {
            // Index 3 is the byte after the three manufacturer characters, the same byte that the
            // base toCOSEMLogicalDeviceName prints as three decimal digits.
            DT = (Specs_FAHAM.DeviceType)systemTitleBytes[3];
        }
    }
}
