/*
 * Configures every meter in a ConfigDeviceInput by choosing a manager from the application
 * protocol of the meter's active connection interface and running its deviceConfig. SyncConfig
 * gives each meter a result entry holding its tracking code and the input's request id, runs the
 * meters in parallel tasks, and returns the entries once all tasks end. AsyncConfig starts the
 * same work with no result entries and does not wait for it.
 */
using System;
using Contracts;
using System.Threading.Tasks;
using Hes.Models.ConfigDevices;
using System.Collections.Generic;
using System.Linq;
using Solrifen.onDemand;

namespace DALRETEC.Atomic.ConfigDevices
{
    public class ConfigDeviceServices
    {
        private ConfigDeviceInput configDeviceInput;

        public ConfigDeviceServices(ConfigDeviceInput configDeviceInput)
        {
            this.configDeviceInput = configDeviceInput;
        }

        public async Task AsyncConfig()
        {
            // Each task is started but never stored or awaited, so this method finishes once the
            // tasks are queued and their exceptions are not observed here.
            foreach (Meter m in configDeviceInput.meters)
            {
                Task.Run(async () =>
                {
                    await createConfigDeviceManager(m, null).deviceConfig();
                });
            }
        }

        public async Task<List<ConfigDeviceResultDetail>> SyncConfig()
        {
            var res = new Dictionary<Meter, ConfigDeviceResultDetail>();
            foreach (var meter in configDeviceInput.meters)
            {
                // Entries are created before any task starts, so the tasks only read the
                // dictionary; a meter listed twice makes Add throw.
                res.Add(meter, new ConfigDeviceResultDetail()
                {
                    MeterTrackingCode=meter.MeterTrackingCode,
                    RequestId=configDeviceInput.guidInput,
                });
            }
            List<Task> tasks = new List<Task>();
            foreach (Meter m in configDeviceInput.meters)
            {
                tasks.Add(Task.Run(async () =>
                {
                    // A meter whose protocol gets no manager keeps an entry with only its tracking
                    // code and request id.
                    IConfigDeviceManager manager = createConfigDeviceManager(m, res[m]);
                    if (manager != null)
                        await manager.deviceConfig();
                }));
            }
            await Task.WhenAll(tasks);
            return res.Values.ToList();
        }

        public virtual IConfigDeviceManager createConfigDeviceManager(Meter meter, ConfigDeviceResultDetail configDeviceResultDetail)
        {
            ApplicationProtocol applicationProtocol = meter.getActiveConnectionInteface().ApplicationProtocol;
            switch (applicationProtocol)
            {
                // None and PLC give no manager; only SOLRIFEN gets one, carrying the shared result
                // entry.
                case ApplicationProtocol.NotDetermined:
                    return null;
                case ApplicationProtocol.PLC:
                    return null;
                case ApplicationProtocol.Solrifen:
                    IConfigDeviceManager solrifenConfigDeviceManager = new SolrifenConfigDeviceManager(configDeviceInput, meter);
                    solrifenConfigDeviceManager.ConfigDeviceResultDetail = configDeviceResultDetail;
                    return solrifenConfigDeviceManager;
                default:
                    // Inside SyncConfig this exception comes back out of Task.WhenAll.
                    throw new Exception("Unknown Application Protocol");
            }
        }
    }
}
