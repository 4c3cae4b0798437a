/*
 * Defines one asynchronous sync step that receives a meter, its id, registration time and event
 * strings.
 */
using Hes.Models;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.SyncingToMaster.EveryMeterSyncComposites
{
    public interface ISingleSync
    {
        Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime, string eventMeter, string eventData);
    }
}
