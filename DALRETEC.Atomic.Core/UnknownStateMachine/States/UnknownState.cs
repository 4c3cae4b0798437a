/*
 * The base for states of the machine used when a meter's protocol is not handled. processAsync
 * runs the subclass's doTheProcess, picks the next state through createNextState, and passes the
 * shared machine and asyncFlag forward. It also adds the finished state's tag to the machine's
 * trail. Any exception goes to ExceptionInState instead, and the next state is then whatever that
 * handler sets. Either way, gatherErrors hands this state's readyErrors list to the next state by
 * reference, so error entries build up along the chain in one list.
 */
using Contracts;
using Hes.Models;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.UnknownStateMachine.Components;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.States
{
    public abstract class UnknownState : BaseState
    {
        public abstract Task doTheProcess();

        public UnknownStateMachine UnknownStateMachine { get; set; }
        public UnknownState() : base()
        {
            // Each state starts with its own empty list; gatherErrors on the previous state then
            // replaces it with that state's list.
            this.readyErrors = new List<ReadingQuality>();
            // The default handler writes to a file and ends the chain; it can be swapped, for
            // example for LogToMasterUnknownState.
            this.ExceptionInState = new LogToFileUnknownState(this);
        }


        public async override Task processAsync()
        {
            try
            {
                await doTheProcess();
                // The argument is an empty string; the createNextState overrides in these states
                // ignore it.
                nextState = createNextState("");
                initializeNextState();
            }
            catch (Exception exc)
            {
                // The handler is responsible for setting nextState, since the steps after
                // doTheProcess did not run.
                this.ExceptionInState.log(exc);
            }
            // This runs after both the normal path and the exception path, so errors recorded by
            // the handler are passed on when it leaves a next state.
            gatherErrors();
        }

        protected virtual void gatherErrors()
        {
            // With no next state the list stays here, and only this state holds those errors.
            if (nextState != null)
                nextState.readyErrors = readyErrors;
        }
        public void readingsError(List<Reading> readings, ReadingQuality readingQuality)
        {
            // The entries returned by the error service are added to the shared list and not sent
            // anywhere at this point.
            readyErrors.AddRange(ErrorService.SetMeterReadingsError(readings, readingQuality));
        }

        public void readingError(Reading reading, ReadingQuality readingQuality)
        {
            readyErrors.Add(ErrorService.SetMeterReadingError(reading, readingQuality));
        }

        public virtual void initializeNextState()
        {
            // The cast needs nextState to be an UnknownState; any other BaseState would throw
            // InvalidCastException, which the catch in processAsync would then log.
            if (nextState != null)
            {
                ((UnknownState)nextState).UnknownStateMachine = this.UnknownStateMachine;
                ((UnknownState)nextState).UnknownStateMachine.debugSb.AppendLine(this.STATE_TAG);
                ((UnknownState)nextState).asyncFlag = this.asyncFlag;

            }
        }
    }
}
