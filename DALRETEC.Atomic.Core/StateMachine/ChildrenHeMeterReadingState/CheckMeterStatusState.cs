/*
 * Asks the data concentrator whether a meter behind it is online, then moves on to association or
 * to error reporting. The async and sync versions share the same logic: an association already
 * kept open skips the query; a failed query either hands the request back to the master or is
 * rethrown; the returned status then picks the next state.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using System;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using DALRETEC.Atomic.RF;
using Hes.Models;
using Hes.Models.TransportLayers;
using static DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets.LyDc12DirectToMeterWrapper;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    public class CheckMeterStatusState : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "CheckMeterStatusState"; }
        }
        public CheckMeterStatusState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent)
            : base(hemeterReadings, meterParent) { }
        protected override async Task stateProcessAsync()
        {
            // When a previous association is kept open (both Aarq and Aare exist and dontRelease
            // is set), no status query is sent and the flow goes straight to association.
            if (meterParent.Aarq != null && meterParent.Aare != null && meterParent.dontRelease)
            {
                nextState = new MakingAssociationState(hemeterReadings, meterParent);
                return;
            }
            LyDc12CheckStatusReqApdu stat;
            try
            {
                // The response is cast directly, so a reply of a different packet type throws
                // InvalidCastException. That exception is caught by the handler below like any
                // send failure.
                stat = (LyDc12CheckStatusReqApdu)await meterParent.SendAndReceivePacketAsync(new LyDc12CheckStatusReqApdu());
            }
            catch (Exception e)
            {
                // Only asynchronous runs of registerable meters are returned to the master, with
                // the exception message kept in the reason. Any other failure is rethrown with
                // `throw;`, which keeps the original stack trace.
                if (asyncFlag && meterParent.isItaRegisterableMeter)
                {
                    nextState = new RegisterAgainToMaster(hemeterReadings)
                    {
                        reasonOfReturningToMaster = new ReadingQuality(Errors.CHECK_METER_STATUS_IN_DC, e.Message,
                        Contracts.SystemIdentifierCode.MeterIsDisconnectedErrorId)
                    };
                }
                else
                    throw;
                // Returning here keeps the status check below from reading a response that was
                // never received.
                return;
            }

            // Status 0 records the offline error on every reading and goes to error reporting.
            // Status 1 goes to association. Any other value throws.
            if (stat.lyDc12DirectToMeterWrapper.status == 0)
            {
                readingsError(hemeterReadings.ameterReadings.Readings,
                 new ReadingQuality(Errors.METER_IS_OFFLINE_NOW_IN_DATACONCENTRATOR_ERROR, Contracts.SystemIdentifierCode.MeterIsDisconnectedErrorId));
                nextState = new AllErrorServiceReportState(hemeterReadings);

            }
            else if (stat.lyDc12DirectToMeterWrapper.status == 1)
            {
                nextState = new MakingAssociationState(hemeterReadings, meterParent);

            }
            else
            {
                throw new Exception("meter Status is unknown");
            }
        }

        /// <summary>
        /// Synchronous mirror of stateProcessAsync; a change to either version needs the same
        /// change in the other.
        /// </summary>
        protected override void stateProcess()
        {
            if (meterParent.Aarq != null && meterParent.Aare != null && meterParent.dontRelease)
            {
                nextState = new MakingAssociationState(hemeterReadings, meterParent);
                return;
            }
            LyDc12CheckStatusReqApdu stat = null;
            try
            {
                stat = (LyDc12CheckStatusReqApdu)meterParent.SendAndReceivePacket(new LyDc12CheckStatusReqApdu());
            }
            catch (Exception e)
            {
                if (asyncFlag && meterParent.isItaRegisterableMeter)
                {
                    nextState = new RegisterAgainToMaster(hemeterReadings)
                    {
                        reasonOfReturningToMaster = new ReadingQuality(Errors.CHECK_METER_STATUS_IN_DC, e.Message,
                        Contracts.SystemIdentifierCode.MeterIsDisconnectedErrorId)
                    };
                }
                else
                    throw;
                return;
            }

            if (stat.lyDc12DirectToMeterWrapper.status == 0)
            {
                readingsError(hemeterReadings.ameterReadings.Readings,
                 new ReadingQuality(Errors.METER_IS_OFFLINE_NOW_IN_DATACONCENTRATOR_ERROR, Contracts.SystemIdentifierCode.MeterIsDisconnectedErrorId));
                nextState = new AllErrorServiceReportState(hemeterReadings);

            }
            else if (stat.lyDc12DirectToMeterWrapper.status == 1)
            {
                nextState = new MakingAssociationState(hemeterReadings, meterParent);

            }
            else
            {
                throw new Exception("meter Status is unknown");
            }


        }
    }
}
