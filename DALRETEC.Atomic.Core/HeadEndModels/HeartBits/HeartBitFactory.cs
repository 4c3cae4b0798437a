/*
 * Chooses how heartbeat wrappers from a meter are recognised, by matching substrings of the
 * meter's logical device manufacturer code. The chosen handler is given the meter protocol it will
 * read or write through.
 */
using System; 
using DALRETEC.Atomic.Core.CosemApdus;
using Hes.Models.TransportLayers;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;

namespace DALRETEC.Atomic.Core.HeadEndModels.HeartBits
{

    public class HeartBitFactory
    {
        public virtual IHeartBit createheartBit(DlmsCosemMeter meter, IMeterProtocol meterProtocol)
        {
            // A missing meter, missing name or empty code falls back to NoHeartBit, which skips
            // nothing.
            if (meter == null || meter.LogicalDeviceName == null || meter.LogicalDeviceName.ManufacturerCode == string.Empty)
            {
                return new NoHeartBit();
            }
            else
            {
                // Checks run in order and the first hit wins, so a code containing both LYE and
                // NAR gets SelriViaHeartBit. NAR or FAR picks NariHeartBit, and EAA, like any
                // unmatched code, gets NoHeartBit.
                if (meter.LogicalDeviceName.ManufacturerCode.Contains("LYE"))
                {
                    return new SelriViaHeartBit(meterProtocol);
                }
                else if (meter.LogicalDeviceName.ManufacturerCode.Contains("NAR") || meter.LogicalDeviceName.ManufacturerCode.Contains("FAR"))
                {
                    return new NariHeartBit(meterProtocol);
                }
                else if (meter.LogicalDeviceName.ManufacturerCode.Contains("EAA"))
                {
                    return new NoHeartBit();
                }
                else if (meter.LogicalDeviceName.ManufacturerCode.Contains("PRG"))
                {
                    return new PrgHeartBit(meterProtocol);//prg sends sth like 08000000 without any meaning. so we have to skip this wrapper in order not to cause any probelms
                }
                else
                {
                    return new NoHeartBit();
                }
            }
        }
    }
}
