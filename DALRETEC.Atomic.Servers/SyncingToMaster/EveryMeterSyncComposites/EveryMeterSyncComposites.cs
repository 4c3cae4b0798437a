/*
 * Two per-meter strategies that report one newly connected meter to the master and store the keys
 * it returns. Both open a MasterServices client, call NewMeterAssociationAsync with the head-end
 * and meter addresses from the meter's TcpListenerConnectionManager, set informationGotFromMaster
 * and pass the reply to SetMeterKeys. They differ only in whether the meter joins the connected
 * meters before or after the master answers. Any failure is rethrown as a plain Exception that
 * keeps only the message.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;
using DALRETEC.Atomic.Servers.SyncingToMaster.GatherManyMetersComposites;

namespace DALRETEC.Atomic.Servers.SyncingToMaster.EveryMeterSyncComposites
{
    #region [Base Interface]
    #endregion
    #region [Implementations]
    internal class SingleSyncAndUpdateSameTime : ISingleSync
    {
        public async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime,string eventMeter, string eventData)
        {
            try
            {
                MasterServices service = new MasterServices();
                service.Open();
                // The request is started but not awaited yet, so the connected-meter update below
                // runs while it is in flight.
                var meterinformationAsync = service.MasterService.NewMeterAssociationAsync((meter.ConManager as Hes.Models.TransportLayers.TcpListenerConnectionManager).headEndIpTcpListener, meter.LogicalDeviceName.DeviceName, (meter.ConManager as Hes.Models.TransportLayers.TcpListenerConnectionManager).MeterIpTCPListener, registeredDateTime);
                // The value DO_NOT_ADD skips only this registration; the master call and key
                // setting still run.
                if(eventData != "DO_NOT_ADD")
                    Hes.Models.ConnectedMeters.UpdateTheConnectedMeters(meter, ServerManager.Instance.KillListener);
                var meterinformation = await meterinformationAsync;
                // The flag is set before Close and SetMeterKeys, so it stays true even if either
                // of them throws.
                meter.meterInfo.informationGotFromMaster = true;
                service.Close();
                Hes.Models.MeterInformationManager.SetMeterKeys(meter.meterInfo, meterinformation);
            }
            catch (Exception ex)
            {
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
    }
    internal class SingleSyncThenUpdate : ISingleSync
    {
        public async Task sync(BaseMeter meter, string meterId, DateTime registeredDateTime,string eventMeter, string eventData)
        {
            try
            {
                MasterServices service = new MasterServices();
                service.Open();
                // If ConManager is not a TcpListenerConnectionManager the cast gives null and the
                // property access throws, which the catch wraps.
                var meterinformation = await service.MasterService.NewMeterAssociationAsync((meter.ConManager as Hes.Models.TransportLayers.TcpListenerConnectionManager).headEndIpTcpListener, meter.LogicalDeviceName.DeviceName, (meter.ConManager as Hes.Models.TransportLayers.TcpListenerConnectionManager).MeterIpTCPListener, registeredDateTime);
                service.Close();
                // Runs only after the master replied, so a failed call leaves the meter out of the
                // connected meters.
                if(eventData != "DO_NOT_ADD")
                    Hes.Models.ConnectedMeters.UpdateTheConnectedMeters(meter, ServerManager.Instance.KillListener);
                meter.meterInfo.informationGotFromMaster = true;
                Hes.Models.MeterInformationManager.SetMeterKeys(meter.meterInfo, meterinformation);

            }
            catch (Exception ex)
            {
                throw new Exception("Master Getting Information Problem " + ex.Message);
            }
        }
    }

    #endregion
}
