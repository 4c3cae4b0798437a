/*
 * Abstracts a lock with a blocking enter, an exit and an awaitable enter.
 */
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Common.LockingClasses
{
    public interface ILockingClass
    {
        void enter();
        void exit();
        Task enterAsync();
    }
}
