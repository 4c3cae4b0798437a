/*
 * Subclass of ISyncToMaster that adds and overrides nothing, so it behaves as the base class.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.SyncingToMaster
{
    public class GatherManyEventsAndSync : ISyncToMaster
    {
    }
}
