/*
 * Passes meter data to the master service. sync delegates a single meter to the injected
 * SingleSync, while syncAll registers a batch of meters and stores the keys the master returns on
 * each matching meter. Both turn any failure into a plain Exception carrying only the prefixed
 * message.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.SyncingToMaster
{
    public class EveryMeterSync : ISyncToMaster
    {
        public EveryMeterSyncComposites.ISingleSync SingleSync { get; set; }

        public EveryMeterSync(EveryMeterSyncComposites.ISingleSync SingleSync)
        {
            this.SingleSync = SingleSync;
        }
        public override async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime, string eventMeter, string eventData)
        {
            try
            {
                await this.SingleSync.sync(meter, meterId, registeredDateTime, eventMeter, eventData);

            }
            catch (Exception ex)
            {
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }

        public override async Task syncAll<T>(List<T> metersToSync, DateTime registeredDateTime, string eventMeter, string eventData)
        {
            try
            {
                // The eventData value DO_NOT_ADD skips updating the connected-meter list; the
                // master is still asked for information.
                if (eventData != "DO_NOT_ADD")
                    ConnectedMeters.UpdateTheConnectedMeters<T>(metersToSync, ServerManager.Instance.KillListener);
                var meterAssociations = new List<NewMeterAssociation>();
                foreach (T meter in metersToSync)
                {
                    // Each T must be a BaseMeter whose ConManager is a
                    // TcpListenerConnectionManager; otherwise the cast throws and the whole batch
                    // fails.
                    meterAssociations.Add(new NewMeterAssociation()
                    {
                        meterIpAddress = ((TcpListenerConnectionManager)((BaseMeter)meter).ConManager).MeterIpTCPListener,
                        meterName = ((BaseMeter)meter).LogicalDeviceName.DeviceName,
                        registeredDateTime = registeredDateTime
                    });
                }
                List<MeterInformationManager> meterInformations = await MeterInformationManager.NewMetersAssociation(IpManipulations.Instance.FirstIpAddress,
                    meterAssociations);
                foreach (var meterInformation in meterInformations)
                {
                    // Returned entries are matched by logical device name to the first meter with
                    // that name; an entry with no match is ignored, and a meter with no entry
                    // keeps its informationGotFromMaster value.
                    var meterFound = metersToSync.FirstOrDefault(m => ((BaseMeter)m).LogicalDeviceName.DeviceName == meterInformation.meterInformation.CosemLogicalDeviceName);
                    if (meterFound != null)
                    {
                        MeterInformationManager.SetMeterKeys(((BaseMeter)meterFound).meterInfo, meterInformation.meterInformation);
                        ((BaseMeter)meterFound).meterInfo.informationGotFromMaster = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The new Exception keeps only the message text, not the original exception as
                // InnerException or its stack trace.
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
    }
}
