/*
 * Decorator state that runs a wrapped state and then gives up the lock by clearing the parent
 * meter's lockingClass and calling exit. It exposes the wrapped state's nextState and STATE_TAG as
 * its own.
 */
using Contracts;
using DALRETEC.Atomic.Common.LockingClasses;
using System;
using System.Threading.Tasks;

namespace Hes.Models.LockingStates
{
    public class ExitLockedState : BaseState
    {
        public BaseState heState { get; set; }
        public ILockingClass lockingClass { get; set; }
        public BaseMeter meterParent { get; set; }
        public ExitLockedState(BaseState heState, BaseMeter meterParent, ILockingClass lockingClass)
        {
            this.heState = heState;
            this.lockingClass = lockingClass;
            this.meterParent = meterParent;
        }

        public override async Task processAsync()
        {
            // The wrapped state runs first; clearing the meter's lock reference and exiting follow
            // only after it completes.
            await heState.processAsync();
            // meterParent may be null, and the lock is still exited in that case.
            if (meterParent != null)
                meterParent.lockingClass = null;
            lockingClass.exit();
        }
        public override void process()
        {
            heState.process();
            if (meterParent != null)
                meterParent.lockingClass = null;
            lockingClass.exit();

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
        public override string STATE_TAG
        {
            get
            {
                // Example: a wrapped tag "Read" yields "Read ExitLockedState".
                return this.heState.STATE_TAG + " ExitLockedState";
            }
        }
    }
}
