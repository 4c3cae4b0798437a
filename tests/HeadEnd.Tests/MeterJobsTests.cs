using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LoggerService;
using DALRETEC.Atomic.WinService;
using Hes.Models;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using StandIns;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static Contracts.ServiceEnums;
using static DALRETEC.Atomic.Common.Consts;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The meter jobs of the running head-end against a meter stand-in on the DLMS listener: SET and
    /// ACTION through the service (sync, and async with the result on RabbitMQ), raw hex to the meter
    /// and back, and the meter hex reaching the logger service.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class MeterJobsTests
    {
        /// <summary>
        /// The shared RunningHeadEnd fixture is accepted but not kept; the tests reach the head-end
        /// through statically imported helpers and fresh AtomicService instances.
        /// </summary>
        public MeterJobsTests(RunningHeadEnd headEnd)
        {
        }

        /// <summary>
        /// Builds a request for one meter holding one reading; tests that need several readings
        /// append them to MetersReadings[0].Readings afterwards.
        /// </summary>
        static HeadEndServiceParameter Request(DlmsMeterStandIn meter, RequestTypeEnum requestType, ushort classId, string obis, sbyte index, string value)
        {
            return new HeadEndServiceParameter
            {
                RequestType = requestType,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings
                    {
                        Meter = DlmsMeter(meter),
                        Readings = new List<Reading> { Reading(classId, obis, index, value) },
                        ServerInTheMiddleInfos = new List<ServerInTheMiddleInfo>(),
                    },
                },
            };
        }

        static Reading Reading(ushort classId, string obis, sbyte index, string value)
        {
            // Value carries the typed XML data for SET and ACTION; a GET passes null.
            return new Reading { capture_Definition = new Capture_Definition { class_id = classId, logical_name = obis, attributeOrMethod_index = index }, Value = value };
        }

        static Meter DlmsMeter(DlmsMeterStandIn meter)
        {
            // Only the name and the DLMS protocol are filled in; the async ACTION test nulls
            // meterConnectionInterface to make the meter unreachable.
            return new Meter { Name = meter.Name, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Dlms } };
        }

        [Fact]
        public async Task ASetThroughTheServiceWritesTheValueIntoTheMeter()
        {
            await WithMeter("ABC1000100000011", async meter =>
            {
                var input = Request(meter, RequestTypeEnum.InternalSync, 3, "0100010800FF", 2, "<Simple Type=\"double_long_unsigned\"><Val>7654321</Val></Simple>");

                var result = await new AtomicService().SetMetersReadings(input, Pass);

                var written = result.MetersReadings[0].Readings[0];
                Assert.Equal(DlmsMeterStandIn.DoubleLongUnsigned(7654321), meter.Value(3, "0100010800FF", 2));
                // The null-conditional makes a missing quality list yield null, so the assertion
                // fails instead of throwing.
                Assert.Equal("success", written.LatestReadingQualities?.Last().Comment.errorString, StringComparer.OrdinalIgnoreCase);
            });
            // function type 12: its system title nibble is the hex letter C
            await WithMeter("ABC1001200000017", async meter =>
            {
                var result = await new AtomicService().SetMetersReadings(Request(meter, RequestTypeEnum.InternalSync, 3, "0100010800FF", 2, "<Simple Type=\"double_long_unsigned\"><Val>17</Val></Simple>"), Pass);

                Assert.Equal("success", result.MetersReadings[0].Readings[0].LatestReadingQualities?.Last().Comment.errorString, StringComparer.OrdinalIgnoreCase);
            });
        }

        /// <summary>
        /// An EAA meter takes several values in one SET with list, each answered on its own; a value
        /// that does not parse is reported and left out of the list, the others still paired with
        /// their attributes.
        /// </summary>
        [Fact]
        public async Task SeveralValuesSetOnAnEaaMeterGoAsOneListAndEachGetsItsOwnResult()
        {
            await WithMeter("EAA0000000000016", async meter =>
            {
                var input = Request(meter, RequestTypeEnum.InternalSync, 3, "0100010800FF", 2, "<Simple Type=\"double_long_unsigned\"><Val>99</Val></Simple>");
                // A Simple of type unknown cannot be parsed, so of the three readings only two
                // reach the meter, giving the SET with list of 2.
                input.MetersReadings[0].Readings.Add(Reading(1, "0000600200FF", 2, "<Simple Type=\"unknown\"></Simple>"));
                input.MetersReadings[0].Readings.Add(Reading(1, "0000600100FF", 2, "<Simple Type=\"octet_string\"><Val>41424344</Val></Simple>"));

                var result = await new AtomicService().SetMetersReadings(input, Pass);

                // Qualities keep the order of the readings, so position 1 is the unparsed value
                // and positions 0 and 2 are written ones.
                var qualities = result.MetersReadings[0].Readings.Select(r => r.LatestReadingQualities?.Last().Comment.errorString.ToLowerInvariant());
                Assert.Contains("SET with list of 2", meter.Received);
                Assert.Equal(new[] { "success", Errors.MDM_VALUES_OR_STRUCTURES_ERROR.errorString.ToLowerInvariant(), "success" }, qualities);
                Assert.Equal(DlmsMeterStandIn.DoubleLongUnsigned(99), meter.Value(3, "0100010800FF", 2));
                Assert.Equal(DlmsMeterStandIn.OctetString(Encoding.ASCII.GetBytes("ABCD")), meter.Value(1, "0000600100FF", 2));
                // The unparsed value was never sent, so the meter holds nothing at that attribute.
                Assert.Null(meter.Value(1, "0000600200FF", 2));
            });
        }

        [Fact]
        public async Task AnActionThroughTheServiceReachesTheMeterAndSucceeds()
        {
            await WithMeter("ABC1000100000012", async meter =>
            {
                // disconnect control, remote_disconnect with integer 0
                var input = Request(meter, RequestTypeEnum.InternalSync, 70, "0000600300FF", 1, "<Simple Type=\"integer\"><Val>0</Val></Simple>");

                var result = await new AtomicService().ActionMetersReadings(input, Pass);

                var done = result.MetersReadings[0].Readings[0];
                Assert.Contains("ACTION 70 0000600300FF 1 0F00", meter.Received);
                Assert.Equal("success", done.LatestReadingQualities?.Last().Comment.errorString, StringComparer.OrdinalIgnoreCase);
            });
        }

        [Fact]
        public async Task AnAsyncActionIsAcknowledgedAtOnceAndItsResultReachesRabbitMq()
        {
            await WithMeter("ABC1000100000013", async meter =>
            {
                // Same ACTION as the sync test but with method index 2, so its record in Received
                // can be told apart.
                var input = Request(meter, RequestTypeEnum.InternalAsync, 70, "0000600300FF", 2, "<Simple Type=\"integer\"><Val>0</Val></Simple>");

                var ack = await new AtomicService().ActionMetersReadings(input, Pass);

                // The acknowledgement comes back before the meter is reached; the real outcome is
                // fetched by ReadingId.
                Assert.Equal(ResponseTypeEnum.AsyncAcknoledge, ack.ResponseType);
                // both async kinds of a DLMS meter are published by SendBackExternalAsyncsResults
                var sent = AsyncResult(ack.MetersReadings[0].Readings[0].ReadingId);

                Assert.NotNull(sent);
                Assert.Contains("ACTION 70 0000600300FF 2 0F00", meter.Received);
                Assert.Equal("success", (string)sent["LatestReadingQualities"].Last["Comment"]["errorString"], StringComparer.OrdinalIgnoreCase);

                // the meter sent without its connection interface: no machine can start, the reading is still answered
                var unreachable = Request(meter, RequestTypeEnum.InternalAsync, 70, "0000600300FF", 2, "<Simple Type=\"integer\"><Val>0</Val></Simple>");
                // With no connection interface the meter cannot be reached, yet a result is still
                // published, and its error names the meter.
                unreachable.MetersReadings[0].Meter.meterConnectionInterface = null;

                var failed = AsyncResult((await new AtomicService().ActionMetersReadings(unreachable, Pass)).MetersReadings[0].Readings[0].ReadingId);

                // If no message was found, failed is null and the null passed to Contains fails
                // the test.
                Assert.Contains("MeterConnectionInterface for Meter = ABC1000100000013", (string)failed?["LatestReadingQualities"].Last["Comment"]["errorString"]);
            });
        }

        /// <summary>
        /// Connects to a local broker with the guest account and reads ASYNC_BASIC_RESPONSES with
        /// auto-acknowledge. Each message taken is removed from the queue, including those for
        /// other readings.
        /// </summary>
        static JToken AsyncResult(long id)
        {
            var factory = new ConnectionFactory { HostName = "localhost", UserName = "guest", Password = "guest" };
            using (var connection = factory.CreateConnection())
            using (var channel = connection.CreateModel())
            {
                return WaitFor(() =>
                {
                    BasicGetResult message;
                    // Drains the queue message by message; each body is a JSON array of readings.
                    while ((message = channel.BasicGet("ASYNC_BASIC_RESPONSES", true)) != null)
                    {
                        var reading = JArray.Parse(Encoding.UTF8.GetString(message.Body.ToArray())).FirstOrDefault(r => (long)r["ReadingId"] == id);
                        if (reading != null)
                            return reading;
                    }
                    // Returned when the queue empties without a match, so WaitFor is handed null
                    // for a result not yet published.
                    return null;
                });
            }
        }

        [Fact]
        public async Task HexSentThroughTheServiceReachesTheMeterAndItsAnswerComesBack()
        {
            await WithMeter("ABC1000100000014", async meter =>
            {
                // The register is loaded before the raw GET so the meter has a value to answer
                // with.
                meter.Hold(3, "0100010800FF", 2, DlmsMeterStandIn.DoubleLongUnsigned(1234567));
                // wrapper 0001, client wPort 0001, logical device 0001, then GET-request-normal
                var input = new HeadEndHexInput
                {
                    RequestType = RequestTypeEnum.InternalSync,
                    headEndHexes = new List<HeadEndHex> { new HeadEndHex { meter = DlmsMeter(meter), sendOrReceive = HeadEndHex.SendOrReceive.ReceiveAfterSend, sendBytesString = "000100010001000DC001C100030100010800FF0200" } },
                };

                // One hex input gives one output, so Single also checks that no extra output
                // appears.
                var output = (await new AtomicService().SendReceiveHex(input, Pass)).Single();

                // On failure the message lists every error string the service reported.
                Assert.True(output.totalSuccess, string.Join("; ", (output.readingQualities ?? new List<ReadingQuality>()).Select(q => q.Comment?.errorString)));
                Assert.Contains("GET 3 0100010800FF 2", meter.Received);
                // The whole answer, wrapper header included, must come back byte for byte.
                Assert.Equal("0001000100010009C401C100060012D687", output.receiveBytesString);
            });
        }

        [Fact]
        public async Task TheHexOfAMeterExchangeReachesTheLoggerService()
        {
            var logger = new LoggerServiceStandIn();
            var host = new ServiceHost(logger);
            host.AddServiceEndpoint(typeof(ILoggerService), new NetTcpBinding(SecurityMode.None), StandIns.Program.LoggerAddress);
            host.Open();
            try
            {
                // what the logger says when it comes up: the engine starts again if it gave up while no logger answered
                Assert.True(new AtomicService().notifyBeltemex(FEP2BELTEMEX.eFep2BeltemexCommands.LOGGER_IS_UP, "127.0.0.1", Pass));
                await WithMeter("ABC1000100000015", async meter =>
                {
                    // read the logical device name through the service: the meter answers glo-ciphered
                    await new AtomicService().GetMetersReadings(Request(meter, RequestTypeEnum.InternalSync, 1, "00002A0000FF", 2, null), Pass);

                    // MeterHexes is copied with ToList before searching; only a meter-to-head-end
                    // glo_get_response under this meter's name counts.
                    var logged = WaitFor(() => logger.MeterHexes.ToList().FirstOrDefault(h => !h.ClientToServer && h.CosemLogicalDeviceName == meter.Name && h.ApduType == "glo_get_response"));

                    Assert.NotNull(logged);
                });
            }
            finally
            {
                // Closing in finally frees the endpoint even when an assertion fails.
                host.Close();
            }
        }
    }
}
