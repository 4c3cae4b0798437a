using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.RfService;
using IMasterService = DALRETEC.Atomic.Common.MasterService.IMasterService;
using DALRETEC.Atomic.WinService;
using Hes.Models;
using StandIns;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static Contracts.ServiceEnums;
using static DALRETEC.Atomic.Common.Consts;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The meter side of the running head-end: a meter stand-in dials the DLMS listener and is
    /// registered with the master, is read through the service, and pushes a data notification.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class MeterSideTests
    {
        readonly MasterServiceStandIn master;

        public MeterSideTests(RunningHeadEnd headEnd)
        {
            master = headEnd.Master;
        }

        [Fact]
        public void AMeterDiallingTheListenerIsAssociatedReadAndRegisteredWithTheMaster()
        {
            using (var meter = new DlmsMeterStandIn("ABC1000100000001"))
            {
                var held = Connected(meter);

                Assert.NotNull(held);
                Assert.Equal(meter.Name, held.LogicalDeviceName.DeviceName);
                Assert.True(master.Meters.ContainsKey(meter.Name));
                Assert.Equal(new[] { "AARQ", "GET 1 00002A0000FF 2", "RLRQ" }, meter.Received);
            }
        }

        static readonly Capture_Definition Energy = new Capture_Definition { class_id = 3, logical_name = "0100010800FF", attributeOrMethod_index = 2 };

        /// <summary>
        /// A GET of the meter's active energy register (3, 1.0.1.8.0.255, 2) through the service.
        /// </summary>
        static async Task<Reading> ReadEnergy(DlmsMeterStandIn meter)
        {
            return (await Read(meter.Name, ApplicationProtocol.Dlms, Energy))[0];
        }

        /// <summary>
        /// GETs of the attributes through the service, from the meter spoken to with the protocol.
        /// </summary>
        static async Task<List<Reading>> Read(string name, ApplicationProtocol protocol, params Capture_Definition[] attributes)
        {
            var input = new HeadEndServiceParameter
            {
                RequestType = RequestTypeEnum.InternalSync,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings
                    {
                        Meter = new Meter { Name = name, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = protocol } },
                        Readings = attributes.Select(a => new Reading { capture_Definition = a }).ToList(),
                        ServerInTheMiddleInfos = new List<ServerInTheMiddleInfo>(),
                    },
                },
            };
            var result = await new AtomicService().GetMetersReadings(input, Pass);
            return result.MetersReadings[0].Readings;
        }

        static string Qualities(Reading read)
        {
            return string.Join("; ", (read.LatestReadingQualities ?? new List<ReadingQuality>()).Select(q => q.Comment.errorString + q.AdditionalComment));
        }

        /// <summary>
        /// Over the DLMS wrapper, and as an HDLC meter dialling its port: the link is set up, the
        /// meter associated and registered with the master, then read.
        /// </summary>
        [Theory]
        [InlineData("ABC1000100000002", false)]
        [InlineData("ABC1000100000006", true)]
        public async Task AGetThroughTheServiceReadsTheRegisterTheMeterHolds(string name, bool hdlc)
        {
            await WithMeter(name, async meter =>
            {
                Assert.True(master.Meters.ContainsKey(meter.Name));
                if (hdlc)
                    Assert.Equal(new[] { "SNRM", "AARQ", "GET 1 00002A0000FF 2", "RLRQ" }, meter.Received);
                meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(1234567));

                var read = await ReadEnergy(meter);

                Assert.True(read.ValueTLV != null, Qualities(read));
                Assert.Equal(Data_Formats.Data.double_long_unsigned, read.ValueTLV.Type);
                Assert.Equal(1234567u, Convert.ToUInt32(read.ValueTLV.val));
                // associated at HIGHLEVEL (MD5 for this maker), the GET glo-ciphered
                Assert.Contains("HLS authenticated", meter.Received);
                Assert.Contains("GET 3 0100010800FF 2", meter.Received);
            }, hdlc);
        }

        /// <summary>
        /// A meter granting multiple references is read in one GET with list: each register gets its
        /// own result, the value held or the meter's access result.
        /// </summary>
        [Fact]
        public async Task AGetOfSeveralRegistersGoesAsOneListAndEachGetsItsOwnResult()
        {
            await WithMeter("ABC1000100000008", async meter =>
            {
                meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(1234567));
                meter.Hold(1, "0000600100FF", 2, DlmsMeterStandIn.OctetString(Encoding.ASCII.GetBytes("12")));

                var reads = await Read(meter.Name, ApplicationProtocol.Dlms, Energy,
                    new Capture_Definition { class_id = 1, logical_name = "0000600100FF", attributeOrMethod_index = 2 },
                    new Capture_Definition { class_id = 3, logical_name = "0100020800FF", attributeOrMethod_index = 2 });

                Assert.Contains("GET with list of 3", meter.Received);
                Assert.Equal(1234567u, Convert.ToUInt32(reads[0].ValueTLV.val));
                Assert.Equal(Data_Formats.Data.octet_string, reads[1].ValueTLV.Type);
                Assert.Null(reads[2].ValueTLV);
                Assert.Contains("object_undefined", Qualities(reads[2]));
            });
        }

        [Fact]
        public async Task MeterKindsPickedByNameAreAssociatedAndRead()
        {
            foreach (var name in new[] { "EAA1000100000021", "BSC1000100000022", "PRG1000100000023", "SAA1000100000024", "HXE1000100000025" })
                await WithMeter(name, async meter =>
                {
                    meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(4321));

                    var read = await ReadEnergy(meter);

                    Assert.True(read.ValueTLV != null, name + ": " + Qualities(read));
                    Assert.Equal(4321u, Convert.ToUInt32(read.ValueTLV.val));
                });
        }

        /// <summary>
        /// Dials the device into the listener on the port, waits until the head-end holds the meter
        /// (itself or one behind it), and reads the meter's energy register through the service.
        /// </summary>
        static async Task DialsInAndIsRead(DlmsMeterStandIn device, int port, DlmsMeterStandIn meter, uint energy)
        {
            meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(energy));

            Assert.NotNull(Connected(device, port, meter.Name));
            var read = await ReadEnergy(meter);

            Assert.True(read.ValueTLV != null, Qualities(read));
            Assert.Equal(energy, Convert.ToUInt32(read.ValueTLV.val));
            Assert.Contains("HLS authenticated", meter.Received);
        }

        [Fact]
        public async Task AConcentratorDiallingTheLyeListenerIsRegisteredWithItsMetersAndAMeterBehindItIsRead()
        {
            using (var concentrator = new LyeConcentratorStandIn("LYECIR0150000345", "LYE0040775004401", "LYE0040775004402"))
            {
                await DialsInAndIsRead(concentrator, new Consts().getHeadEndListenDLMSSelriViaPorts()[0], concentrator.Meters[1], 7654321);

                Assert.True(new[] { concentrator.Name, concentrator.Meters[0].Name, concentrator.Meters[1].Name }.All(master.Meters.ContainsKey));
            }
        }

        [Fact]
        public async Task AnOldHxeMeterSendingItsHeartbeatToTheHxeListenerIsRegisteredAndRead()
        {
            using (var meter = new OldHxeMeterStandIn("HXE100000041"))
            {
                await DialsInAndIsRead(meter, new Consts().getHeadEndListenDLMSSoldaRoPorts()[0], meter, 5678);

                Assert.True(master.Meters.ContainsKey(meter.Name));
            }
        }

        [Fact]
        public async Task AMeterWithAnotherKeyEndsInTheAssociationError()
        {
            await WithMeter("ABC1000100000031", async meter =>
            {
                meter.Keys = new MeterInformation { GlobalUnicastEncryptionKey = meter.Keys.GlobalUnicastEncryptionKey, Authenticationkey = "00112233445566778899AABBCCDDEEFF", LlsPassword = meter.Keys.LlsPassword };

                var read = await ReadEnergy(meter);

                Assert.Null(read.ValueTLV);
                Assert.Contains("Association Rejected By The Meter", Qualities(read));
            });
        }

        /// <summary>
        /// An RF meter registered through the RF side is read through the RF server stand-in, the
        /// meter behind it answering (HIGHLEVEL, ciphered): the logical device name it holds comes
        /// back, a register it does not hold with its data-access error.
        /// </summary>
        [Fact]
        public async Task AnRfMeterIsReadThroughTheRfServer()
        {
            const string name = "RFM1000100000041";
            var rf = new RfServiceStandIn(master);
            var host = new ServiceHost(rf);
            host.AddServiceEndpoint(typeof(IHeadEndService), new BasicHttpBinding(), StandIns.Program.RfAddress);
            host.Open();
            try
            {
                await new HeForRfService().registeration(name, DateTime.Now);

                var reads = await Read(name, ApplicationProtocol.RF, new Capture_Definition { class_id = 1, logical_name = "00002A0000FF", attributeOrMethod_index = 2 }, Energy);

                Assert.True(reads[0].ValueTLV != null, Qualities(reads[0]));
                Assert.Equal(Encoding.ASCII.GetBytes(name).ConvertToHexStringWithout(), (string)reads[0].ValueTLV.val, StringComparer.OrdinalIgnoreCase);
                Assert.Null(reads[1].ValueTLV);
                Assert.Equal("object_undefined", Qualities(reads[1]));
                Assert.Contains("HLS authenticated", rf.Meters.Values.Single().Received);
            }
            finally
            {
                host.Close();
            }
        }

        /// <summary>
        /// On the TCP notification port, and as one datagram on the UDP one.
        /// </summary>
        [Theory]
        [InlineData("ABC1000100000003", false)]
        [InlineData("ABC1000100000005", true)]
        public void ADataNotificationOnTheNotificationPortReachesTheMasterAsAnEvent(string name, bool datagram)
        {
            using (var meter = new DlmsMeterStandIn(name))
            {
                var port = datagram ? new IPEndPoint(IPAddress.Loopback, (int)CoapUdpListening.CoapUdpPort) : new IPEndPoint(IPAddress.IPv6Loopback, (int)DataNotificationListenPorts.PortTFC);
                meter.SendDataNotification(port, "0000190900FF", DlmsMeterStandIn.DoubleLongUnsigned(42), datagram);

                var pushed = WaitFor(() => master.Events.ToArray().FirstOrDefault(e => e.meterName == meter.Name));

                Assert.NotNull(pushed);
                Assert.Equal("0000190900ff", pushed.eventOfMeter);
                Assert.Contains("42", pushed.meterData);
            }
            if (datagram)
                return;
            // a frame that is no notification fails the connection, and the head-end closes it
            using (var client = new TcpClient(AddressFamily.InterNetworkV6))
            {
                client.Connect(IPAddress.IPv6Loopback, (int)DataNotificationListenPorts.PortTFC);
                client.ReceiveTimeout = 10000;
                // a get-response (double-long-unsigned 42) in the wrapper
                var frame = FoundationTests.Hex("0001000100660009" + "C401C100060000002A");
                client.GetStream().Write(frame, 0, frame.Length);
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
            }
        }
    }

    [Collection(RunningHeadEnd.PollingCollection)]
    public class SocketPollingTests
    {
        /// <summary>
        /// The poller's first pass comes 40 s after the start and one each POLLING_TIME after that
        /// (lowered here so a pass is never far off); this collection waits for it beside the others.
        /// </summary>
        [Fact]
        public void AMeterThatDisconnectsIsPolledAwayFromTheConnectedMeters()
        {
            ConfigurableConsts.PollingTime = 1000;
            var rf = new HeForRfService();
            using (var meter = new DlmsMeterStandIn("ABC1000100000007"))
                Assert.NotNull(Connected(meter));
            Assert.NotNull(WaitFor(() => rf.ListOfConnectedMeters("127.0.0.1", Pass).Contains("ABC1000100000007") ? null : "gone", 500));
        }
    }
}
