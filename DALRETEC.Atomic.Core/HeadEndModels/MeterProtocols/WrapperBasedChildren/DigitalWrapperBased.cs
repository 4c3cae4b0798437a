/*
 * Adapts a DLMS/COSEM meter to the wrapper-based protocol by sending both the async and the
 * blocking wrapper read through DigitalMeterWrapper.readWrapperAsync with this instance.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.DigitalMetersPackets;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren
{
    public class DigitalWrapperBased : WrapperBased
    {
        public DigitalWrapperBased(DlmsCosemMeter meter) : base(meter) { }

        public override async Task<Tuple<Wrapper, string>> readWrapperAsync()
        {
            return await DigitalMeterWrapper.readWrapperAsync(this);
        }
        public override Tuple<Wrapper, string> readWrapper()
        {
            // Blocks the calling thread until the async read finishes, and any failure surfaces
            // wrapped in an AggregateException.
            return DigitalMeterWrapper.readWrapperAsync(this).Result;

        }
    }
}
