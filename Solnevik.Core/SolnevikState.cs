/*
 * Base for every state of this protocol's request run. processAsync runs the state's work, asks
 * the state for its successor, copies the machine, meter and async flag onto that successor, and
 * hands on the error list. If an exception is thrown, it is logged and the successor is neither
 * chosen nor prepared; the errors are still handed on if a next state is set. Errors pile up in
 * readyErrors through readingsError and readingError. One helper factory wraps a successor to take
 * the meter lock and records that lock on the machine. The other wraps a successor to release the
 * lock when the machine holds one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Hes.Models;

namespace Solnevik.Core
{
    public abstract class SolnevikState : BaseState
    {
        public abstract Task doTheProcess();

        public SolnevikStateMachine solnevikStateMachine { get; set; }

        /// <summary>
        /// Each state receives the meter from its predecessor in initializeNextState.
        /// </summary>
        public SolnevikMeter solnevikMeter = null;
        public SolnevikState()
        {
            this.readyErrors = new List<Contracts.ReadingQuality>();
            // Default exception logger; several states replace it with a file logger in their
            // constructors.
            ExceptionInState = new Logger.LogToMasterSolnevikState(this);
        }
        public override async Task processAsync()
        {
            try
            {
                await doTheProcess();
                // An empty string is passed; the overrides in these states decide from their own
                // fields and flags.
                this.nextState = createNextState("");
                this.initializeNextState();
            }
            catch (Exception e)
            {
                ExceptionInState.log(e);
            }
            gatherErrors();
        }
        protected virtual void gatherErrors()
        {
            // Hands on the same list object, so the successor keeps adding to it. When there is no
            // next state, the errors stay here.
            if (nextState != null) nextState.readyErrors = this.readyErrors;
        }


        public void readingsError(List<Contracts.Reading> readings, Contracts.ReadingQuality readingQuality)
        {
            // Adds every entry the error service returns for the given readings.
            readyErrors.AddRange(DALRETEC.Atomic.Common.ErrorService.SetMeterReadingsError(readings, readingQuality));
        }
        public void readingError(Contracts.Reading reading, Contracts.ReadingQuality readingQuality)
        {
            readyErrors.Add(DALRETEC.Atomic.Common.ErrorService.SetMeterReadingError(reading, readingQuality));
        }

        /// <summary>
        /// Copies the machine, meter and async flag onto the successor, or onto the state wrapped
        /// by a lock state. The successor must be a SolnevikState or a wrapper around one, or the
        /// cast throws.
        /// </summary>
        public virtual void initializeNextState()
        {
            if (this.nextState != null)
            {
                // Exact type checks. A lock wrapper carries the real successor in heState, and
                // that inner state gets the context instead of the wrapper. Each step appends the
                // current state's tag to debugSb, so it lists the states in the order they ran.
                if (this.nextState.GetType() == typeof(Hes.Models.LockingStates.EnterLockedState))
                {
                    ((SolnevikState)((Hes.Models.LockingStates.EnterLockedState)this.nextState).heState).solnevikStateMachine = this.solnevikStateMachine;
                    ((SolnevikState)((Hes.Models.LockingStates.EnterLockedState)this.nextState).heState).solnevikMeter = this.solnevikMeter;
                    ((SolnevikState)((Hes.Models.LockingStates.EnterLockedState)this.nextState).heState).solnevikStateMachine.debugSb.AppendLine(STATE_TAG);
                    ((SolnevikState)((Hes.Models.LockingStates.EnterLockedState)this.nextState).heState).asyncFlag = this.asyncFlag;
                }
                else if (this.nextState.GetType() == typeof(Hes.Models.LockingStates.ExitLockedState))
                {
                    ((SolnevikState)((Hes.Models.LockingStates.ExitLockedState)this.nextState).heState).solnevikStateMachine = this.solnevikStateMachine;
                    ((SolnevikState)((Hes.Models.LockingStates.ExitLockedState)this.nextState).heState).solnevikMeter = this.solnevikMeter;
                    ((SolnevikState)((Hes.Models.LockingStates.ExitLockedState)this.nextState).heState).solnevikStateMachine.debugSb.AppendLine(STATE_TAG);
                    ((SolnevikState)((Hes.Models.LockingStates.ExitLockedState)this.nextState).heState).asyncFlag = this.asyncFlag;
                }
                else
                {
                    ((SolnevikState)this.nextState).solnevikStateMachine = this.solnevikStateMachine;
                    ((SolnevikState)this.nextState).solnevikMeter = this.solnevikMeter;
                    ((SolnevikState)this.nextState).solnevikStateMachine.debugSb.AppendLine(STATE_TAG);
                    ((SolnevikState)this.nextState).asyncFlag = this.asyncFlag;
                }
            }
        }
        protected Hes.Models.BaseState createUnLockedOrOrdinaryState(SolnevikState heState)
        {
            // lockingClass is set by createNextLockedOrOrdinaryState; when it is present, the
            // successor runs only after the lock is released.
            if (solnevikStateMachine.lockingClass != null)
            {
                Hes.Models.BaseState retState = new Hes.Models.LockingStates.ExitLockedState(heState, this.solnevikMeter, solnevikStateMachine.lockingClass);
                return retState;
            }
            return heState;
        }

        protected Hes.Models.BaseState createNextLockedOrOrdinaryState(SolnevikState heState)
        {
            Tuple<bool, DALRETEC.Atomic.Common.LockingClasses.ILockingClass> tmp = solnevikMeter.checkWhetherMeterNeedToBeLocked();
            if (tmp.Item1)
            {
                // Stored on the machine so that a later createUnLockedOrOrdinaryState, even in
                // another state, can release the same lock.
                solnevikStateMachine.lockingClass = tmp.Item2;
                Hes.Models.BaseState retState = new Hes.Models.LockingStates.EnterLockedState(heState, this.solnevikMeter, solnevikStateMachine.lockingClass);
                return retState;
            }
            return heState;
        }

    }
}
