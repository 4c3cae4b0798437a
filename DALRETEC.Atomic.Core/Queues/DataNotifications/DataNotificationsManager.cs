/*
 * Declares a public class with no members, so it holds no state and does nothing when created.
 */
using Contracts;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.Queues.DataNotifications
{
    public class DataNotificationsManager
    {
    }
}
