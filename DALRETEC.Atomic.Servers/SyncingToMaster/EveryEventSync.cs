/*
 * Reports one meter event to the master service: it wraps the arguments in a single MeterEvent,
 * sends a one-item list with this server's first IP address through a MasterServices client, and
 * closes the client after the call.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.SyncingToMaster
{
    public class EveryEventSync : ISyncToMaster
    {
        public override async Task sync(BaseMeter meter, string meterId, string registeredDateTime, string eventMeter, string eventData, string additonal = "")
        {
            try
            {
                var ip = IpManipulations.Instance.FirstIpAddress;

                List<Contracts.MeterEvent> meterEvents = new List<MeterEvent>();
                var meterEvent = new Contracts.MeterEvent()
                {
                    meterName = meterId,
                    receivedDataTime = registeredDateTime,
                    eventOfMeter = eventMeter,
                    meterData = eventData
                };
                if (additonal != "")
                {
                    // Enum.Parse needs additonal to name a TransportServiceType member exactly;
                    // otherwise it throws, and the catch rethrows that exception unchanged.
                    meterEvent.transportServiceType = (Contracts.MeterEvent.TransportServiceType)Enum.Parse(typeof(Contracts.MeterEvent.TransportServiceType), additonal);
                }

                meterEvents.Add(meterEvent);

                MasterServices service = new MasterServices();
                service.Open();
                await service.MasterService.NewEventAsync(ip, String.Empty, meterEvents);
                // Only reached when NewEventAsync completes without throwing.
                service.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
