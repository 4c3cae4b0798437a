/*
 * Collects meter registrations in a shared ServerTempMeters queue and sends them to the master in
 * one batch per timed cycle. sync only enqueues; syncAll runs syncAllCycle forever, logging cycle
 * errors and sleeping between cycles. A cycle snapshots the queue and flags each meter as
 * syncToMaster if it could be described, or streamClosedSomeWhere if not. It then makes one master
 * call, matches replies to meters by position and registers them as connected. Last, under the
 * queue lock, it drops both flagged groups from the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Servers.SyncingToMaster.GatherManyMetersComposites;
using Hes.Models;
using Hes.Models.TransportLayers;

namespace DALRETEC.Atomic.Servers.SyncingToMaster
{
    public class GatherManyMetersAndSync : ISyncToMaster
    {
        #region ===[Properties]===

        /// <summary>
        /// The queue that sync fills and syncAllCycle drains; changes to its list lock its
        /// locktemporaryMeters object.
        /// </summary>
        public ServerTempMeters tempServerMeters { get; set; }
        public string thisIp { get; set; }

        #endregion
        #region ===[Constructors And InItializers]===
        public GatherManyMetersAndSync(ServerTempMeters tempServerMeters)
        {
            this.tempServerMeters = tempServerMeters;
            // The head-end address sent with every batch is read once, here.
            thisIp = IpManipulations.Instance.FirstIpAddress;
        }
        #endregion
        /// <summary>
        /// Some mechanism to gather all the MESTERS refuse ip addresses and names 
        /// </summary>
        #region ===[Syncing]===
        public override async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime, string eventMeter, string eventData)
        {
            // meterId, eventMeter and eventData are ignored, and with no await the method finishes
            // at once.
            tempServerMeters.addToTemporaryMeters(meter, registeredDateTime);
        }

        public override async Task syncAll()
        {
            try
            {
                // The loop never ends on its own; a failed cycle is logged and the next one still
                // runs after the delay.
                while (true)
                {
                    try
                    {
                        await syncAllCycle();
                    }
                    catch (Exception ex)
                    {
                        var l = new DebugFileLogger();
                        l.writeEntry("Master syncing problem " + ex.Message + tempServerMeters.temporaryMeters.Count + " Not synced to Master");
                    }
                    // The setting is in seconds: a value of 30 gives a 30000 ms pause.
                    var timerTask = Task.Delay(ConfigurableConsts.SleepSyncHEAndMasterMeters * 1000);
                    await timerTask;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private async Task syncAllCycle()
        {
            try
            {
                // An empty queue skips the master call and all later steps.
                if (tempServerMeters.temporaryMeters.Count == 0)
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" tempServerMeters.temporaryMeters.Count " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
            }
            // Replies are matched to syncedMeters by index, so this request must keep the queue
            // order that syncedMeters is later selected in.
            List<NewMeterAssociation> meterAssociations = new List<NewMeterAssociation>(); // Meter IPs selected
            try
            {
                int i = 0;
                // Looping over a copy keeps concurrent additions from breaking the loop; meters
                // added after the copy are not flagged and wait for the next cycle.
                foreach (var tempMeter in tempServerMeters.temporaryMeters.ToList()) // we don't lock here to avoid a dead lock
                {
                    i++;
                    try
                    {
                        meterAssociations.Add(new NewMeterAssociation
                        {
                            meterIpAddress = (tempMeter.meterParent.ConManager as TcpListenerConnectionManager).MeterIpTCPListener,
                            meterName = tempMeter.meterParent.LogicalDeviceName.DeviceName,
                            registeredDateTime = tempMeter.registeredDateTime
                        });
                        // A meter is flagged only after its entry is in the request.
                        tempMeter.syncToMaster = true;
                    }
                    catch (Exception ex2)
                    {
                        // A meter whose cast, connection manager or name fails is not sent and is
                        // marked for the removal step at the end.
                        tempMeter.streamClosedSomeWhere = true;
                        var l = new DebugFileLogger();
                        l.writeEntry(" in the loop  Exception Message: " + ex2.Message + " StackTrace: " + ex2.StackTrace + " iteration " + i.ToString() + tempMeter.meterParent.LogicalDeviceName.DeviceName + " Not synced to Master");
                    }
                }
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" first foreach " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
            }
            List<ServerTempMeter> syncedMeters = new List<ServerTempMeter>();
            List<ServerTempMeter> closedSomeWhereMeters = new List<ServerTempMeter>();
            try
            {
                lock (this.tempServerMeters.locktemporaryMeters)
                {
                    // Both selections are made under the same lock, so they see the same contents
                    // of the list.
                    syncedMeters = (from m in this.tempServerMeters.temporaryMeters where m.syncToMaster == true select m).ToList();
                    closedSomeWhereMeters = (from m in this.tempServerMeters.temporaryMeters where m.streamClosedSomeWhere == true select m).ToList();
                }
                if (syncedMeters.Count == 0)
                {
                    // If nothing is flagged, for example because every entry failed, the cycle
                    // ends before the removal step, so closed meters stay queued until a later
                    // cycle gets that far.
                    return;
                }
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" syncedMeters " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
            }
            List<MeterInformationManager> meterInformations = new List<MeterInformationManager>();
            try
            {
                // On failure the cycle returns with the flags left set, so the same meters are
                // sent again next cycle.
                meterInformations = await MeterInformationManager.NewMetersAssociation(thisIp, meterAssociations);
            }
            catch (Exception ex2)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" Info : calling master " + ex2.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced now maybe later");
                return;
            }
            try
            {
                // On a count mismatch the method returns before key assignment, so the flagged
                // meters stay queued and are sent again next cycle.
                if (meterInformations.Count != syncedMeters.Count)
                {
                    throw new Exception("The number of synced meters is different from number of informations");
                }
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry("Master given information problem " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
                return;
            }
            try
            {
                // Reply i is taken to describe syncedMeters[i]; with three synced meters, index 2
                // is handled first and index 0 last.
                for (int i = syncedMeters.Count - 1; i > -1; i--)
                {
                    try
                    {
                        // A failure here is logged for that meter only and the loop goes on; the
                        // meter still counts as synced and leaves the queue.
                        MeterInformationManager.SetMeterKeys(syncedMeters[i].meterParent.meterInfo, meterInformations[i].meterInformation);
                    }
                    catch (Exception ex)
                    {
                        DebugFileLogger l = new DebugFileLogger();
                        // Meters without keys are logged to their own file instead of the default
                        // one.
                        l.logFilePath = "UnknownMetersNoKeys";
                        l.writeEntry(" Setting meter Keys " + ex.Message + syncedMeters[i].meterParent.LogicalDeviceName.DeviceName + " keys are null  <<<But>>> synced to Master");
                    }
                }
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" Setting meter Keys " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
            }
            try
            {
                // Every synced meter goes to the connected set in one call, including any whose
                // keys could not be set.
                ConnectedMeters.UpdateTheConnectedMeters(syncedMeters.Select(m => m.meterParent).ToList(), ServerManager.Instance.KillListener);
            }
            catch (Exception ex)
            {
                var l = new DebugFileLogger();
                l.writeEntry(" UpdateTheConnectedMeters " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
            }
            lock (this.tempServerMeters.locktemporaryMeters)
            {
                try
                {
                    // The list is rebuilt instead of edited in place; Except drops only the listed
                    // entries, so those queued since the snapshot stay, and any copy of the old
                    // list reference no longer follows the queue.
                    this.tempServerMeters.temporaryMeters = this.tempServerMeters.temporaryMeters.Except(syncedMeters.Union(closedSomeWhereMeters)).ToList();
                }
                catch (Exception ex)
                {
                    var l = new DebugFileLogger();
                    l.writeEntry("removing the synced meters " + ex.Message + tempServerMeters.temporaryMeters.Count.ToString() + " Not synced to Master");
                }
            }
        }
        #endregion
    }
}
