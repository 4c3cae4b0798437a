using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.WinService;
using StandIns;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static Contracts.ServiceEnums;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The on-demand jobs of the running head-end against a SOLRIFEN DCU stand-in on the broker.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class SolrifenJobsTests
    {
        /// <summary>
        /// The DCU is always first in the meter list, with tracking code 9 and the Solrifen
        /// protocol. Any extra meters are appended after it.
        /// </summary>
        static async Task<ConfigDeviceResultDetail> ConfigDevices(string configStr, params Meter[] others)
        {
            var values = HeadEndServer.Instance.heInitializationValues;
            var dcu = new SolrifenDcuStandIn { Name = "SOLR0003" };
            await dcu.Start(values.mqttServer, values.mqttServerPort);
            try
            {
                var input = new ConfigDeviceInput
                {
                    meters = new List<Meter> { new Meter { Name = dcu.Name, MeterTrackingCode = 9, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Solrifen } } }.Concat(others).ToList(),
                    configStr = configStr,
                    syncAsync = MdmRequestSyncAsyncType.Sync,
                };
                // Single throws unless exactly one detail carries tracking code 9. So a duplicate
                // or missing result fails the test here.
                return (await new AtomicService().ConfigDevices(input, Pass)).ConfigDeviceResultDetails.Single(d => d.MeterTrackingCode == 9);
            }
            finally
            {
                await dcu.Stop();
            }
        }

        [Fact]
        public async Task ConfigDevicesOfASolrifenDcuSucceedsWhenItConfiguresTheDevicesSent()
        {
            // a PLC meter sent alongside has no config manager and leaves the others' results alone
            var plc = new Meter { Name = "PLC0000000000001", MeterTrackingCode = 10, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.PLC } };
            var detail = await ConfigDevices("{\"rf_dlms\":[{\"physical_id\":\"M1\"},{\"physical_id\":\"M2\"}]}", plc);

            Assert.True(detail.IsSuccessful, detail.Message);
            Assert.Equal(9, detail.MeterTrackingCode);
        }

        [Fact]
        public async Task ConfigDevicesOfASolrifenDcuFailsWhenItsDevicesDifferFromThoseSent()
        {
            // the DCU configures no device without a physical id
            var detail = await ConfigDevices("{\"rf_dlms\":[{\"physical_id\":\"M1\"},{\"physical_id\":\"\"}]}");

            Assert.False(detail.IsSuccessful);
            // The failure reason reported for the unconfigured device is expected inside the
            // message text.
            Assert.Contains("other_reason", detail.Message);
        }
    }
}
