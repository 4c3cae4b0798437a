/*
 * Base for every listener: each subclass binds a socket in StartListening and provides a sync
 * strategy that its handlers report meters through. Assigning syncToMaster can start a full sync
 * when the strategy gathers many meters or events, and the synAllToMaster flag guards that step.
 * The two sync overloads handle errors differently: the DateTime overload logs failures to a file
 * and returns normally, while the string overload lets them propagate.
 */
using System.Threading.Tasks;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Servers.SyncingToMaster;
using Hes.Models;
using System;
using System.Collections.Generic;
using DALRETEC.Atomic.Servers.SyncingToMaster.GatherManyMetersComposites;

namespace DALRETEC.Atomic.Servers.Servers
{
    public abstract class IServer
    {
        private ISyncToMaster _syncToMaster;

        public abstract void StartListening();

        public ServerTempMeters serverMeters { get; set; }
        public ISyncToMaster syncToMaster
        {
            get => _syncToMaster;
            set
            {
                _syncToMaster = value;
                // The type match is exact, so a subclass of either gather type does not start a
                // full sync. The call is not awaited, so the setter returns while the full sync is
                // still running. Assigning null stores it and then throws NullReferenceException
                // at GetType.
                if ((value.GetType() == typeof(GatherManyEventsAndSync) || value.GetType() == typeof(GatherManyMetersAndSync)) && !synAllToMaster)
                {
                    syncAllToMaster();
                }
            }
        }

        public virtual ISyncToMaster createSyncToMaster()
        {
            // Neither EveryMeterSync nor its composite is a gather type, so assigning this default
            // never starts a full sync.
            return new EveryMeterSync(new SyncingToMaster.EveryMeterSyncComposites.SingleSyncAndUpdateSameTime());
        }

        public bool synAllToMaster { get; set; }
        /// <summary>
        /// The flag is set before syncAll runs, so a later assignment of syncToMaster does not
        /// start a second full sync; a failed full sync clears it again.
        /// </summary>
        public async Task syncAllToMaster()
        {
            synAllToMaster = true;
            try
            {
                await syncToMaster.syncAll();
            }
            catch
            {
                synAllToMaster = false;
                throw;
            }
        }
        /// <summary>
        /// Passes straight through without touching synAllToMaster or catching errors, so any
        /// failure reaches the caller.
        /// </summary>
        public async Task syncAllToMaster<T>(List<T> meters, DateTime dt, string eventMeter, string eventData) where T : BaseMeter
        {
            await syncToMaster.syncAll(meters, dt, eventMeter, eventData);
        }

        public async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime, string eventMeter, string eventData)
        {
            try
            {
                await syncToMaster.sync(meter, meterId, registeredDateTime, eventMeter, eventData);
            }
            catch (System.Exception e)
            {
                // A sync failure is written, with the meter id and the full exception text, to a
                // DebugFileLogger whose logFilePath is "KeyProblem". It is not rethrown.
                var dfl = new DebugFileLogger {logFilePath = "KeyProblem" };
                dfl.writeEntry(meterId +" " +e.ToString());
            }
        }
        public async Task sync(BaseMeter meter, string meterId, string registeredDateTime, string eventMeter, string eventData)
        {
            // Passes an empty string as a sixth argument; exceptions are not caught here.
            await syncToMaster.sync(meter, meterId, registeredDateTime, eventMeter, eventData, "");
        }

    }
}
