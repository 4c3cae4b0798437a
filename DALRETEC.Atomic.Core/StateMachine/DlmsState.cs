/*
 * Base for the DLMS meter states: each derived state does its work in stateProcessAsync and sets
 * nextState, and the machine then moves to that state. processAsync and process wrap that work so
 * that any exception is logged through a LogToMasterDlmsState rather than thrown. Either way, the
 * reading errors collected in readyErrors are passed on to the chosen next state. As a result, one
 * error list is shared along the whole chain of states.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    public abstract class DlmsState : BaseState
    {
        public enum stateResult
        {
            Success, Failure, Unknown
        }

        /// <summary>
        /// The running machine shared by every state in a conversation; states read the request,
        /// the readings and the meter requests through it.
        /// </summary>
        public DlmsStateMachine hemeterReadings { get; set; }

        protected abstract Task stateProcessAsync();

        public DlmsState()
        {
        }

        public DlmsState(DlmsStateMachine hemeterReadings)
        {
            this.hemeterReadings = hemeterReadings;
            // STATE_TAG is read from the derived override, so each state built this way adds its
            // tag to the machine's debug text in creation order.
            this.hemeterReadings.debugSb.AppendLine(STATE_TAG);
            // Both InternalAsync and ExternalAsync count as async. This flag picks the retry and
            // return-to-master paths in the derived states.
            this.asyncFlag = hemeterReadings.RequestType == Contracts.ServiceEnums.RequestTypeEnum.InternalAsync || hemeterReadings.RequestType == Contracts.ServiceEnums.RequestTypeEnum.ExternalAsync;
            // Starts empty, but gatherErrors on the previous state replaces it with that state's
            // list, so errors pile up across states.
            this.readyErrors = new List<ReadingQuality>();
            this.ExceptionInState = new LogToMasterDlmsState(this);
        }

        public override async Task processAsync()
        {
            try
            {
                await stateProcessAsync();
            }
            catch (Exception e)
            {
                // The exception is not rethrown; nextState keeps whatever value the state had set
                // before the failure.
                ExceptionInState.log(e);
            }

            // Runs after a caught exception as well, so errors recorded before the failure still
            // reach the next state.
            gatherErrors();
        }

        public override void process()
        {
            try
            {
                stateProcess();
            }
            catch (Exception e)
            {
                this.ExceptionInState.log(e);
            }
            gatherErrors();
        }

        protected virtual void gatherErrors()
        {
            // With no next state, the collected errors stay on this state only.
            if (nextState != null)
                nextState.readyErrors = this.readyErrors;
        }

        public void readingsError(List<Reading> readings, ReadingQuality readingQuality)
        {
            readyErrors.AddRange(ErrorService.SetMeterReadingsError(readings, readingQuality));
        }

        public void readingError(Reading reading, ReadingQuality readingQuality)
        {
            readyErrors.Add(ErrorService.SetMeterReadingError(reading, readingQuality));
        }

        protected virtual void stateProcess()
        {
            // Blocks on the async body; a failure surfaces as an AggregateException, which process
            // still catches and logs.
            stateProcessAsync().Wait();
        }

    }
}
