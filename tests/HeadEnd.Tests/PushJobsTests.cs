using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.WinService;
using Hes.Models;
using Mqtt.Client;
using Mqtt.Models.BaseDataChidren;
using Newtonsoft.Json;
using StandIns;
using Velvovik.ApplicationLayer;
using Velvovik.DataLink;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static DALRETEC.Atomic.Common.Consts;

namespace HeadEnd.Tests
{
    /// <summary>
    /// What devices push to the running head-end: SOLRIFEN 3-phase text pushes, VELVOVIK water meter
    /// logins, SOLRIFEN MQTT pushes and the RF server's calls; and the service's notices and settings.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class PushJobsTests
    {
        readonly MasterServiceStandIn master;

        public PushJobsTests(RunningHeadEnd headEnd)
        {
            master = headEnd.Master;
        }

        MeterEvent EventOf(string meterName, int tries = 100)
        {
            return WaitFor(() => master.Events.ToArray().FirstOrDefault(e => e.meterName == meterName), tries);
        }

        static byte[] Read(NetworkStream stream, int len)
        {
            var bytes = new byte[len];
            for (int got = 0, n; got < len; got += n)
                if ((n = stream.Read(bytes, got, len - got)) == 0)
                    throw new IOException("closed");
            return bytes;
        }

        [Fact]
        public void ASolrifenThreePhasePushIsAnsweredAndReachesTheMasterAsAnEvent()
        {
            const string name = "SRF3000000000001";
            // 14 "obis(value *unit)" lines: the meter's name, the reading time, then 12 registers
            var lines = new[] { "0.0.96.1.0.255(" + name, "0.9.1(15/01/2024 10:20:30" }
                .Concat(Enumerable.Range(1, 12).Select(i => "1.8." + i + "(" + i.ToString("00") + "0123.4 *kWh"));
            var push = Encoding.ASCII.GetBytes(string.Concat(lines.Select(l => l + ")\r\n")));
            using (var meter = new TcpClient())
            {
                meter.Connect(IPAddress.Loopback, (int)Solrifen3PhaseDataNotificationListenPorts.PortSolrifen);
                var stream = meter.GetStream();
                stream.ReadTimeout = 10000;
                stream.Write(push, 0, push.Length);

                var answer = "Push Received-" + name;
                Assert.Equal(answer, Encoding.ASCII.GetString(Read(stream, answer.Length)));
                var pushed = EventOf(name);
                Assert.NotNull(pushed);
                Assert.Equal("0002190900ff", pushed.eventOfMeter);
                Assert.Contains("120123.4", pushed.meterData);
            }
        }

        /// <summary>
        /// A water meter dials the VELVOVIK listener and sends its login (link interface detection,
        /// F1); returns the connection once the head-end has confirmed it.
        /// </summary>
        static TcpClient WaterMeterLogin(string address, out DataLinkFrameFormat confirmation)
        {
            var a = Utility.FillBytesByHexString(address);
            // control, address with its byte pairs swapped, afn, sequence, DA1 DA2 DT1 DT2
            var user = new List<byte> { 0xC9, a[1], a[0], a[3], a[2], a[4], 0x02, 0x70, 0x00, 0x00, 0x01, 0x00 };
            int length = user.Count << 2 | 2;
            var frame = new byte[] { 0x68, (byte)length, (byte)(length >> 8), (byte)length, (byte)(length >> 8), 0x68 }
                .Concat(user).Concat(new[] { (byte)user.Sum(b => b), (byte)0x16 }).ToArray();

            var meter = new TcpClient();
            meter.Connect(IPAddress.Loopback, new Consts().getSolnevikWaterMeterServerListeningports()[0]);
            var stream = meter.GetStream();
            stream.ReadTimeout = 10000;
            stream.Write(frame, 0, frame.Length);
            var header = Read(stream, 6);
            confirmation = DataLinkFrameFormat.fillByBytes(header.Concat(Read(stream, DataLinkFrameFormat.extractLength(header.Skip(3).ToList()) + 2)).ToList());
            return meter;
        }

        [Fact]
        public void AWaterMeterLoggingInIsConfirmedAndRegisteredWithTheMaster()
        {
            const string address = "1234567890";
            DataLinkFrameFormat confirmation;
            using (WaterMeterLogin(address, out confirmation))
            {
                Assert.Equal(address, confirmation.address);
                Assert.Equal(ApplicationLayerFrame.Afn.Confirmation_denied, confirmation.applicationLayer.afn);
                Assert.Equal(0x60, confirmation.applicationLayer.frameSequenceField);

                Assert.NotNull(WaitFor(() => master.Meters.ContainsKey(address) ? ConnectedMeters.getByName(address) : null));
            }
        }

        /// <summary>
        /// A SOLRIFEN DCU publishes on mac/topic until the head-end's client, which may still be
        /// subscribing, passes the push on to the master; returns the master's event.
        /// </summary>
        async Task<MeterEvent> Pushed(string mac, string topic, string payload, string meterName)
        {
            var values = HeadEndServer.Instance.heInitializationValues;
            var dcu = new BeltemexMqttClient();
            await dcu.connectAsync(values.mqttServer, values.mqttServerPort, "dcu-" + Guid.NewGuid().ToString("N"), true);
            try
            {
                for (int i = 0; i < 15; i++)
                {
                    await dcu.publishAsync(mac, topic, payload);
                    var pushed = EventOf(meterName, 10);
                    if (pushed != null)
                        return pushed;
                }
                return null;
            }
            finally
            {
                await dcu.disconnectAsync();
            }
        }

        [Fact]
        public async Task SolrifenMqttDataAndHealthStatusPushesReachTheMasterAsEvents()
        {
            var data = JsonConvert.SerializeObject(new
            {
                dcuSerialNo = "DCU0000000000001", meterSerialNo = "SRF4000000000001", MacId = "A1B2C3D4", type = "push", RegisterCode = "1.0.1.8.0.255",
                registerValues = new[] { new { formattedRegisterObisCode = "1.0.1.8.0.255", formattedValue = "1234.5", attributeId = 2 } },
            });

            var pushedData = await Pushed("A1B2C3D4", "data", data, "SRF4000000000001");
            var pushedHealth = await Pushed("A1B2C3D4", "health_status", SolrifenDcuStandIn.HealthStatusJson("SRF4000000000002"), "SRF4000000000002");

            Assert.NotNull(pushedData);
            Assert.Equal(MeterEvent.TransportServiceType.MQTT, pushedData.transportServiceType);
            Assert.Equal("0100010800FF", pushedData.eventOfMeter);
            Assert.Contains("1234.5", pushedData.meterData);
            Assert.NotNull(pushedHealth);
            Assert.Equal(MeterEvent.TransportServiceType.MQTT, pushedHealth.transportServiceType);
            Assert.Equal("020200000063", pushedHealth.eventOfMeter);
        }

        [Fact]
        public async Task TheRfServiceRegistersAndPassesOnPushesOfRfMetersAndListsTheTcpMetersOfAListener()
        {
            const string name = "RFM1000100000004";
            var rf = new HeForRfService();

            await rf.registeration(name, new DateTime(2024, 1, 15, 10, 20, 30));
            Assert.True(master.Meters.ContainsKey(name));

            // a wrapped DATA-NOTIFICATION { name, push object, value } as the RF server passes it on
            var apdu = new byte[] { 0x0F, 0x00, 0x00, 0x00, 0x01, 0x0C, 0x07, 0xE8, 0x01, 0x0F, 0x01, 0x0A, 0x14, 0x1E, 0x00, 0x80, 0x00, 0x00, 0x02, 0x03 }
                .Concat(DlmsMeterStandIn.OctetString(Encoding.ASCII.GetBytes(name)))
                .Concat(DlmsMeterStandIn.OctetString(Utility.FillBytesByHexString("0000190900FF").ToArray()))
                .Concat(DlmsMeterStandIn.DoubleLongUnsigned(42)).ToArray();
            var frame = new byte[] { 0x00, 0x01, 0x00, 0x01, 0x00, 0x66, 0x00, (byte)apdu.Length }.Concat(apdu).ToArray();
            await rf.pushData(frame.ConvertToHexStringWithout(), name, DateTime.Now);
            var pushed = EventOf(name);
            Assert.NotNull(pushed);
            Assert.Equal(MeterEvent.TransportServiceType.RF, pushed.transportServiceType);
            Assert.Equal("0000190900ff", pushed.eventOfMeter);
            Assert.Contains("42", pushed.meterData);

            DataLinkFrameFormat confirmation;
            using (WaterMeterLogin("1234567891", out confirmation))
            {
                Assert.Contains("1234567891", WaitFor(() => rf.ListOfConnectedMeters("127.0.0.1", Pass) is var names && names.Contains("1234567891") ? names : null));
                Assert.Null(rf.ListOfConnectedMeters("127.0.0.1", "wrong"));
            }
        }

        /// <summary>
        /// KickListeners and StartListen are left out: on the running head-end StartListen returns at
        /// once (its start chain has already ended), so nothing would open the listeners again.
        /// </summary>
        [Fact]
        public async Task NoticesFromTheMasterAndNewSettingsTakeEffect()
        {
            var service = new AtomicService();

            // the master is up: values fetched again and the head-end registered again
            var values = HeadEndServer.Instance.heInitializationValues;
            master.HeadEnds.Clear();
            Assert.True(service.notifyBeltemex(FEP2BELTEMEX.eFep2BeltemexCommands.MASTER_IS_UP, "", Pass));
            Assert.NotSame(values, HeadEndServer.Instance.heInitializationValues);
            Assert.NotEmpty(master.HeadEnds);

            // the logger is up: an engine that had given up starts again at the address given
            MeterHexLogEngine.Instance.loggerIsNotAccessible = true;
            Assert.True(service.notifyBeltemex(FEP2BELTEMEX.eFep2BeltemexCommands.LOGGER_IS_UP, "localhost", Pass));
            Assert.False(MeterHexLogEngine.Instance.loggerIsNotAccessible);
            Assert.Equal("localhost", MeterHexLogEngine.Instance.ip);

            // the MQTT server is up: the head-end's client, pushed off the broker by a client with
            // its id, connects again and pushes reach the master
            var taker = new BeltemexMqttClient();
            await taker.connectAsync(values.mqttServer, values.mqttServerPort, "Pushes For Beltemex", true);
            await taker.disconnectAsync();
            Assert.True(service.notifyBeltemex(FEP2BELTEMEX.eFep2BeltemexCommands.MQTT_SERVER_IS_UP, "", Pass));
            Assert.NotNull(await Pushed("A1B2C3D4", "health_status", SolrifenDcuStandIn.HealthStatusJson("SRF4000000000003"), "SRF4000000000003"));

            // new settings are saved to the service's config file (Mono's RefreshSection does not
            // reload appSettings, so there ConfigurableConsts keeps its values until a restart)
            try
            {
                Assert.True(service.setConfigValues(new List<ConfigKeyValue> { new ConfigKeyValue { key = "NoInvokeIdTry", val = "7" } }, Pass));
                Assert.Equal("7", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["NoInvokeIdTry"].Value);
            }
            finally
            {
                service.setConfigValues(new List<ConfigKeyValue> { new ConfigKeyValue { key = "NoInvokeIdTry", val = "3" } }, Pass);
            }
        }
    }
}
