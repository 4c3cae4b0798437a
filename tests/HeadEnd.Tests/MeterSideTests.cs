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
        /// Over the DLMS wrapper, and as an HDLC meter dialling its port: the link is set up, the
        /// meter associated and registered with the master, then read.
        /// </summary>
        [Theory]
        [InlineData("ABC1000100000002", false)]
        [InlineData("ABC1000100000006", true)]
        public async Task AGetThroughTheServiceReadsTheRegisterTheMeterHolds(string name, bool hdlc)
        {
            await WithPlainMeter(name, async meter =>
            {
                Assert.True(master.Meters.ContainsKey(meter.Name));
                if (hdlc)
                    Assert.Equal(new[] { "SNRM", "AARQ", "GET 1 00002A0000FF 2", "RLRQ" }, meter.Received);
                meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(1234567));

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

                var read = result.MetersReadings[0].Readings[0];
                Assert.True(read.ValueTLV != null, string.Join("; ", (read.LatestReadingQualities ?? new List<ReadingQuality>()).Select(q => q.Comment.errorString + q.AdditionalComment)));
                Assert.Equal(Data_Formats.Data.double_long_unsigned, read.ValueTLV.Type);
                Assert.Equal(1234567u, Convert.ToUInt32(read.ValueTLV.val));
                Assert.Contains("GET 3 0100010800FF 2", meter.Received);
            }, hdlc);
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
