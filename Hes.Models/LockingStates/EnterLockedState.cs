/*
 * Decorator state that acquires a lock, records it on the parent meter, and then runs a wrapped
 * state. It pairs with ExitLockedState, which clears and releases the lock. nextState and
 * STATE_TAG pass through to the wrapped state, so a chain treats the wrapper as that state.
 */
using Contracts;
using DALRETEC.Atomic.Common.LockingClasses;
using System;
using System.Threading.Tasks;

namespace Hes.Models.LockingStates
{
    public class EnterLockedState : BaseState
    {
        public BaseState heState { get; set; }
        public ILockingClass lockingClass { get; set; }
        public BaseMeter meterParent { get; set; }
        public EnterLockedState(BaseState heState, BaseMeter meterParent, ILockingClass lockingClass)
        {
            this.heState = heState;
            this.lockingClass = lockingClass;
            this.meterParent = meterParent;
        }

        public override async Task processAsync()
        {
            try
            {
                // The lock is entered first; if enterAsync throws, the meter's lockingClass is not
                // set and the wrapped state does not run.
                await lockingClass.enterAsync();
                // Assigned only after the lock is held, and before the wrapped state runs.
                this.meterParent.lockingClass = lockingClass;
                await heState.processAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void process()
        {
            try
            {
                lockingClass.enter();
                this.meterParent.lockingClass = lockingClass;

                heState.process();
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override BaseState nextState
        {
            get
            {
                return this.heState.nextState;
            }
            set
            {
                this.heState.nextState = value;
            }
        }
        /// <summary>
        /// Example: a wrapped tag "Read" becomes "EnterLockedState Read".
        /// </summary>
        public override string STATE_TAG
        {
            get
            {
                return "EnterLockedState " + this.heState.STATE_TAG;
            }
        }
    }
}
