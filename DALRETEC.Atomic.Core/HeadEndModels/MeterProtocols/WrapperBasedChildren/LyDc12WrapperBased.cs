/*
 * Data-concentrator reading goes through LyDc12DirectToMeterWrapper.readWrapperAsync in both
 * overrides, and the blocking one waits on the same task. A read failure whose text marks a
 * wrapper problem lets the meter react through onWrapperProblem. The exception then continues to
 * the caller unchanged.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren
{
    /// <summary>
    /// Wrapper reader for data-concentrator links. Control wrappers are answered with a
    /// status-check request.
    /// </summary>
    public class LyDc12WrapperBased : WrapperBased
    {
        public LyDc12WrapperBased(DlmsCosemMeter meter) : base(meter) { }
        protected override APDU onControlWrapper(Wrapper wrapper)
        {
            // The cast requires a LyDc12DirectToMeterWrapper, and any other Wrapper type throws
            // InvalidCastException here.
            return new LyDc12CheckStatusReqApdu() { lyDc12DirectToMeterWrapper = (LyDc12DirectToMeterWrapper)wrapper };
        }
        public override async Task<Tuple<Wrapper, string>> readWrapperAsync()
        {
            try
            {
                return await LyDc12DirectToMeterWrapper.readWrapperAsync(this);
            }
            catch (Exception ex)
            {
                // Only failures whose message contains this text notify the meter. Every exception
                // is rethrown either way.
                if (ex.Message.Contains("Reading wrapper Problem"))
                {
                    _meter.onWrapperProblem();

                }

                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }
        public override Tuple<Wrapper, string> readWrapper()
        {
            try
            {
                // Waiting on .Result blocks the caller's thread, and a failure arrives as an
                // AggregateException.
                return LyDc12DirectToMeterWrapper.readWrapperAsync(this).Result;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Reading wrapper Problem"))
                {
                    _meter.onWrapperProblem();

                }

                throw;
            }

        }

    }
}
