/*
 * Extends the logical device name with an IDIS device category read from its three type digits.
 * The T1b setter maps the raw code, cast to the enum, onto one of seven range categories, since
 * the members are numbered 0 to 6 and not by code.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System;

namespace DALRETEC.Atomic.Common.Specifications.IDIS.Meter
{
    public class COSEMLogicalDeviceName_IDIS : COSEMLogicalDeviceName
    {
        private Specs_IDIS.DeviceType _T1b; //used to define six different types of meters - T(1 byte)
        public Specs_IDIS.DeviceType T1b
        {
            get { return _T1b; }
            set
            {
                // Digits 102 give IDIS_Package2IP_SinglePhaseMeter and 050 gives
                // reservedNonIDIS_Meters; codes above 255 match nothing and leave the default,
                // reservedNonIDIS_Meters.
                if (value >= (Specs_IDIS.DeviceType)(byte)0 && value <= (Specs_IDIS.DeviceType)(byte)98)
                {
                    _T1b = Specs_IDIS.DeviceType.reservedNonIDIS_Meters;
                }
                if (value == (Specs_IDIS.DeviceType)(byte)99)
                {
                    _T1b = Specs_IDIS.DeviceType.reservedSystemTitleForDC;
                }
                if (value == (Specs_IDIS.DeviceType)(byte)100)
                {
                    _T1b = Specs_IDIS.DeviceType.IDIS_Package1PLC_SinglePhaseMeter;
                }
                if (value == (Specs_IDIS.DeviceType)(byte)101)
                {
                    _T1b = Specs_IDIS.DeviceType.IDIS_Package1PLC_PolyPhaseMeter;
                }
                if (value == (Specs_IDIS.DeviceType)(byte)102)
                {
                    _T1b = Specs_IDIS.DeviceType.IDIS_Package2IP_SinglePhaseMeter;
                }
                if (value == (Specs_IDIS.DeviceType)(byte)103)
                {
                    _T1b = Specs_IDIS.DeviceType.IDIS_Package2IP_PolyphaseMeter;
                }
                if (value >= (Specs_IDIS.DeviceType)(byte)104 && value <= (Specs_IDIS.DeviceType)(byte)255)
                {
                    _T1b = Specs_IDIS.DeviceType.reservedFutureUse;
                }
            }
        }

        public COSEMLogicalDeviceName_IDIS(string logicalName) : base(logicalName)
        {
            // A non-numeric type field throws here, even though the base constructor tolerates a
            // bad serial or function field.
            T1b = (Specs_IDIS.DeviceType)Convert.ToInt32(logicalName.Substring(3, 3));
        }
    }
}
