/*
 * Picks the HLS strategy for a meter from its logical device name's manufacturer code. Substrings
 * are tested in order, so the first matching branch wins.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms
{
    public class HlsMechanismFactory
    {
        public virtual IHlsMechanism createAuthenticatioMechanism(DlmsCosemMeter meter)
        {
            if (meter.LogicalDeviceName.ManufacturerCode.Contains("HXE") || meter.LogicalDeviceName.ManufacturerCode.Contains("BSC") || meter.LogicalDeviceName.ManufacturerCode.Contains("SAA") || meter.LogicalDeviceName.ManufacturerCode.Contains("FAR") || meter.LogicalDeviceName.ManufacturerCode.Contains("EAA"))
            {
                
                return new HlsGmac(meter);
            }
            else if (meter.LogicalDeviceName.ManufacturerCode.Contains("SOLRIFEN"))
            {
                return new HlsAes(meter);
            }
            else
            {
                // Any code matching neither list, including an empty one, gets HlsMd5.
                return new HlsMd5(meter);
            }
        }
    }
}
