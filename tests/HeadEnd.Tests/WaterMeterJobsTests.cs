using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.WinService;
using Hes.Models;
using StandIns;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static Contracts.ServiceEnums;

namespace HeadEnd.Tests
{
    /// <summary>
    /// On-demand reads of a SOLNEVIK water meter stand-in logged in on the running head-end's water
    /// meter listener: the DL/T 645 replies it forwards come back as the readings' values.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class WaterMeterJobsTests
    {
        /// <summary>
        /// The fixture is taken only so that xUnit starts the shared head-end before these tests
        /// run; nothing is kept.
        /// </summary>
        public WaterMeterJobsTests(RunningHeadEnd headEnd)
        {
        }

        static async Task<List<Reading>> Read(SolnevikWaterMeterStandIn meter, params string[] identifications)
        {
            meter.Connect(new IPEndPoint(IPAddress.Loopback, new Consts().getSolnevikWaterMeterServerListeningports()[0]));
            // Without this wait the request could arrive before the meter is listed. WaitFor gives
            // up after 300 tries 100 ms apart, about 30 seconds, and the assertion then fails.
            Assert.NotNull(WaitFor(() => ConnectedMeters.getByName(meter.Address)));
            var input = new HeadEndServiceParameter
            {
                RequestType = RequestTypeEnum.InternalSync,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings
                    {
                        Meter = new Meter { Name = meter.Address, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Solnevik } },
                        Readings = identifications.Select(i => new Reading { capture_Definition = new Capture_Definition { logical_name = i } }).ToList(),
                        ServerInTheMiddleInfos = new List<ServerInTheMiddleInfo>(),
                    },
                },
            };
            // The request names a single meter, so only the first entry's readings are returned.
            return (await new AtomicService().GetMetersReadings(input, Pass)).MetersReadings[0].Readings;
        }

        [Fact]
        public async Task AGetThroughTheServiceReadsTheValuesTheWaterMeterHolds()
        {
            using (var meter = new SolnevikWaterMeterStandIn("1122334401"))
            {
                meter.Hold("02F00100", "012345");
                meter.Hold("00000101", "00098765");
                meter.Hold("04000101", "24031505");

                var read = await Read(meter, "02F00100", "00000101", "04000101");

                // The held "012345" is expected back as "12.345", while the next value is expected
                // unchanged.
                Assert.Equal("<Simple Type=\"octet_string\"><Val>12.345</Val></Simple>", read[0].Value);
                Assert.Equal("<Simple Type=\"octet_string\"><Val>00098765</Val></Simple>", read[1].Value);
                // date and week, YYMMDDWW
                Assert.Equal("<Simple Type=\"octet_string\"><Val>2024/03/15</Val></Simple>", read[2].Value);
            }
        }

        [Fact]
        public async Task AnAbnormalReplyOfTheWaterMeterIsTheSolnevikAbnormalResponseError()
        {
            using (var meter = new SolnevikWaterMeterStandIn("1122334402"))
            {
                // Nothing is held for this meter, and the reading is expected to end with the
                // abnormal-response error rather than a value.
                var read = await Read(meter, "00000101");

                Assert.Equal(Errors.SOLNEVIK_ABNORMAL_RESPONSE.errorNumber, read[0].LatestReadingQualities.Last().Comment.errorNumber);
            }
        }
    }
}
