/*
 * Extends the system title with an IDIS device category taken from the type byte at index 3. The
 * T1b setter maps the raw value onto one of seven range categories.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common.Specifications.IDIS.Meter
{
    public class SystemTitle_IDIS:SystemTitle
    {

        private Specs_IDIS.DeviceType _T1b; //used to define six different types of meters - T(1 byte)
        public Specs_IDIS.DeviceType T1b 
        { 
            get { return _T1b; }
            set
            {
                // Because the constructor passes a byte, each value lands in exactly one branch:
                // the 0 to 98 range, one of 99 to 103 individually, or the 104 to 255 range.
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

        public SystemTitle_IDIS(List<byte> systemTitleBytes) : base(systemTitleBytes)
        {
            // Runs after the base constructor, so the bytes have already passed its hex parsing
            // before index 3 is read.
            T1b = (Specs_IDIS.DeviceType)systemTitleBytes[3];
        }
    }
}
