/*
 * Extends the logical device name with a FAHAM device category read from its three type digits.
 * The DT setter takes the raw numeric code cast to the enum and stores the category whose range
 * contains it, because the enum members are numbered 0 to 8 and not by code.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System;

namespace DALRETEC.Atomic.Common.Specifications.FAHAM.Meter
{
    public class COSEMLogicalDeviceName_FAHAM : COSEMLogicalDeviceName
    {
        private Specs_FAHAM.DeviceType _DT; //used to define six different types of meters - T(1 byte)
        public Specs_FAHAM.DeviceType DT
        {
            get { return _DT; }
            set
            {
                // Digits 103 map to ThreePMeter and 150 to ReservedFutureUse1; codes outside 0 to
                // 255 match no branch and leave _DT at its default, NonFAHAM_Meters.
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
        public COSEMLogicalDeviceName_FAHAM(string logicalName) : base(logicalName)
        {
            // Substring(3, 3) must be three digits; non-numeric text throws from Convert.ToInt32
            // here, unlike the base class's guarded parses.
            DT = (Specs_FAHAM.DeviceType)Convert.ToInt32(logicalName.Substring(3, 3));
        }
    }
}
