/*
 * Adapts a caller-supplied SemaphoreSlim to ILockingClass, where enter and enterAsync wait on it.
 * Unlike the Monitor wrapper, exit releases on every call, so each exit must pair with one
 * completed enter.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Common.LockingClasses
{
    public class SemaphoreSlimLockingClass : ILockingClass
    {
        private readonly SemaphoreSlim _mutex;

        public SemaphoreSlimLockingClass(SemaphoreSlim mutex)
        {
            _mutex = mutex;
        }

        public void enter()
        {
            _mutex.Wait();
        }

        public void exit()
        {
            _mutex.Release();
        }

        public async Task enterAsync()
        {
            await _mutex.WaitAsync();
        }
    }
}
