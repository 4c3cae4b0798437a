using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.BusinessLogic.Server;
using DALRETEC.Atomic.Common;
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

        /// <summary>
        /// A GET of the meter's active energy register (3, 1.0.1.8.0.255, 2) through the service.
        /// </summary>
        static async Task<Reading> ReadEnergy(DlmsMeterStandIn meter)
        {
            var reading = new Reading { capture_Definition = new Capture_Definition { class_id = 3, logical_name = "0100010800FF", attributeOrMethod_index = 2 } };
            var input = new HeadEndServiceParameter
            {
                RequestType = RequestTypeEnum.InternalSync,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings
                    {
                        Meter = new Meter { Name = meter.Name, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Dlms } },
                        Readings = new List<Reading> { reading },
                        ServerInTheMiddleInfos = new List<ServerInTheMiddleInfo>(),
                    },
                },
            };
            var result = await new AtomicService().GetMetersReadings(input, Pass);
            return result.MetersReadings[0].Readings[0];
        }

        static string Qualities(Reading read)
        {
            return string.Join("; ", (read.LatestReadingQualities ?? new List<ReadingQuality>()).Select(q => q.Comment.errorString + q.AdditionalComment));
        }

        [Fact]
        public async Task AGetThroughTheServiceReadsTheRegisterTheMeterHolds()
        {
            await WithMeter("ABC1000100000002", async meter =>
            {
                meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(1234567));

                var read = await ReadEnergy(meter);

                Assert.True(read.ValueTLV != null, Qualities(read));
                Assert.Equal(Data_Formats.Data.double_long_unsigned, read.ValueTLV.Type);
                Assert.Equal(1234567u, Convert.ToUInt32(read.ValueTLV.val));
                // associated at HIGHLEVEL (MD5 for this maker), the GET glo-ciphered
                Assert.Contains("HLS authenticated", meter.Received);
                Assert.Contains("GET 3 0100010800FF 2", meter.Received);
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

        [Fact]
        public void ADataNotificationOnTheNotificationPortReachesTheMasterAsAnEvent()
        {
            using (var meter = new DlmsMeterStandIn("ABC1000100000003"))
            {
                meter.SendDataNotification(new IPEndPoint(IPAddress.IPv6Loopback, (int)DataNotificationListenPorts.PortTFC), "0000190900FF", DlmsMeterStandIn.DoubleLongUnsigned(42));

                var pushed = WaitFor(() => master.Events.ToArray().FirstOrDefault(e => e.meterName == meter.Name));

                Assert.NotNull(pushed);
                Assert.Equal("0000190900ff", pushed.eventOfMeter);
                Assert.Contains("42", pushed.meterData);
            }
        }
    }
}
