/*
 * Wraps Monitor on a caller-supplied object as an ILockingClass. enter records in lockTaken
 * whether the lock was acquired, and exit releases only when that flag is set and then clears it,
 * so an exit without a matching enter does nothing. enterAsync always throws
 * NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Common.LockingClasses
{
    public class MonitorSyncLockingClass : ILockingClass
    {
        private readonly object lockObject;
        public bool lockTaken { get; set; }

        public MonitorSyncLockingClass(object lockObject)
        {
            this.lockObject = lockObject;
            lockTaken = false;
        }

        public void enter()
        {
            bool taken = false;
            Monitor.Enter(lockObject, ref taken);
            lockTaken = taken;
        }

        public void exit()
        {
            if (lockTaken)
            {
                Monitor.Exit(lockObject);
                lockTaken = false;
            }
        }
        public Task enterAsync()
        {
            throw new NotSupportedException();
        }
    }
}
