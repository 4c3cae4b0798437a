using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.WinService;
using Hes.Models;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using StandIns;
using Xunit;
using static HeadEnd.Tests.RunningHeadEnd;
using static Contracts.ServiceEnums;
using static DALRETEC.Atomic.Common.Consts;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The feature jobs of the running head-end against a meter stand-in on the DLMS listener:
    /// tariff setup and calendar read, connect/disconnect, image transfer and key transfer.
    /// </summary>
    [Collection(RunningHeadEnd.Collection)]
    public class FeatureJobsTests
    {
        readonly MasterServiceStandIn master;

        public FeatureJobsTests(RunningHeadEnd headEnd)
        {
            master = headEnd.Master;
        }

        /// <summary>
        /// Tracking code 7 is what the tariff test expects back in its result detail. The DLMS
        /// application protocol is what the jobs act on; ClockSync swaps it for DLMS_3099 on its
        /// own copy.
        /// </summary>
        static Meter DlmsMeter(DlmsMeterStandIn meter)
        {
            return new Meter { Name = meter.Name, MeterTrackingCode = 7, calendar = CalendarType.Gregorian, meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Dlms } };
        }

        static string Hex(byte[] data)
        {
            return data == null ? null : string.Concat(data.Select(b => b.ToString("X2")));
        }

        static byte[] Bytes(string hex)
        {
            // Reads the string two characters at a time in base 16, so "0AFF" gives { 10, 255 }; a
            // trailing odd character is dropped by the integer division.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        // one season S1 from 2030-01-01 running week W1, every weekday day 1
        static readonly List<SeasonDTO> Seasons = new List<SeasonDTO> { new SeasonDTO { Name = "S1", WeekCode = "W1", StartDateTime = "Year=2030;Month=1;DayOfMonth=1;Hour=0;Minute=0;Second=0" } };
        /// <summary>
        /// Every weekday of W1 runs day 1, which is the only day code that Days builds.
        /// </summary>
        static readonly List<WeekDTO> Weeks = new List<WeekDTO> { new WeekDTO { WeekCode = "W1", SatDayCode = 1, SunDayCode = 1, MonDayCode = 1, TueDayCode = 1, WedDayCode = 1, ThuDayCode = 1, FriDayCode = 1 } };
        const string SeasonsAxdr = "0101020309025331090C07EE0101FF000000008000FF09025731";
        /// <summary>
        /// Expected A-XDR of Weeks, used the same two ways as SeasonsAxdr.
        /// </summary>
        const string WeeksAxdr = "01010208090257311101110111011101110111011101";
        // special day 1: date --.12.25, day 2
        const string SpecialDaysAxdr = "010102031200010905FFFF0C19FF1102";
        // day 1: 06:00 script 1, 22:00 script 2 of the tariffication script table 0.0.10.0.100.255
        const string DaysAxdr = "01010202110101020203090406000000090600000A0064FF1200010203090416000000090600000A0064FF120002";
        // scripts 1 and 2 write active mask 01 and 02 into register activation 0.0.14.0.1.255 attribute 4
        const string ScriptsAxdr = "01020202120001010102051601120006090600000E0001FF0F040901010202120002010102051601120006090600000E0001FF0F04090102";

        /// <summary>
        /// Day 1 switching the energy rate to 01 and then to 02 at the given times.
        /// </summary>
        static List<DayDTO> Days(string first, string second)
        {
            // The two switches become two entries of day 1, and from them the two scripts that
            // ScriptsAxdr expects.
            return new List<DayDTO>
            {
                new DayDTO
                {
                    // Must match the day code the weeks refer to, or the week table would point at
                    // a missing day.
                    DayCode = 1,
                    RegistersSwitchs = new List<RegistersSwitchDTO>
                    {
                        new RegistersSwitchDTO { Time = first, registerRateCodes = new List<RegisterRateCode> { new RegisterRateCode { registerId = 1, RateCode = "01" } } },
                        new RegistersSwitchDTO { Time = second, registerRateCodes = new List<RegisterRateCode> { new RegisterRateCode { registerId = 1, RateCode = "02" } } },
                    },
                },
            };
        }

        /// <summary>
        /// Calendar CAL1 with special day 1, season S1, week W1 and day 1, activated at 2030-01-01.
        /// </summary>
        static TariffParameter Tariff(DlmsMeterStandIn meter)
        {
            // Sync, so TariffSetup answers with the per-meter details instead of reporting them to
            // the master later.
            return new TariffParameter
            {
                Meters = new List<Meter> { DlmsMeter(meter) },
                RequestId = Guid.NewGuid(),
                CalendarName = "CAL1",
                SpecialDays = new List<SpecialDayDTO> { new SpecialDayDTO { AffectedDate = "Year=FF;Month=12;DayOfMonth=25;DayOfWeek=FF", DayCode = 2 } },
                Seasons = Seasons,
                Weeks = Weeks,
                Days = Days("06:00:00", "22:00:00"),
                ActivationTime = "Year=2030;Month=1;DayOfMonth=1;Hour=0;Minute=0;Second=0",
                syncAsync = MdmRequestSyncAsyncType.Sync,
            };
        }

        [Fact]
        public async Task ATariffSetupWritesThePassiveCalendarIntoTheMeter()
        {
            await WithMeter("ABC1000100000021", async meter =>
            {
                // With a single meter in the request, exactly one result detail is expected.
                var result = await new AtomicService().TariffSetup(Tariff(meter), Pass);

                var detail = result.TariffResultDetails.Single();
                Assert.True(detail.IsSuccessful, detail.Message?.errorString);
                Assert.Equal(7, detail.MeterTrackingCode);
                // Fixes both the set and the order of writes: special days, then passive calendar
                // attributes 6 to 9, then the script table, and the activation time (attribute 10)
                // last. Since ACTION lines are included in the filter and none is listed, the
                // setup sends no method call.
                Assert.Equal(new[] { "SET 11 00000B0001FF 2", "SET 20 00000D0000FF 6", "SET 20 00000D0000FF 7", "SET 20 00000D0000FF 8", "SET 20 00000D0000FF 9", "SET 9 00000A0164FF 2", "SET 20 00000D0000FF 10" },
                    meter.Received.Where(r => r.StartsWith("SET") || r.StartsWith("ACTION")));
                Assert.Equal(SpecialDaysAxdr, Hex(meter.Value(11, "00000B0001FF", 2)));
                Assert.Equal("090443414C31", Hex(meter.Value(20, "00000D0000FF", 6)));
                Assert.Equal(SeasonsAxdr, Hex(meter.Value(20, "00000D0000FF", 7)));
                Assert.Equal(WeeksAxdr, Hex(meter.Value(20, "00000D0000FF", 8)));
                Assert.Equal(DaysAxdr, Hex(meter.Value(20, "00000D0000FF", 9)));
                Assert.Equal(ScriptsAxdr, Hex(meter.Value(9, "00000A0164FF", 2)));
                Assert.Equal("090C07EE0101FF000000008000FF", Hex(meter.Value(20, "00000D0000FF", 10)));
            });
            // eight rate codes in a day: no tariff script takes the relay's connect or disconnect
            // identifier; wildcards may be given as 0x-prefixed hex
            await WithMeter("ABC1000100000041", async meter =>
            {
                // Same calendar, changed so the special day carries 0x-prefixed wildcards and day
                // 1 carries eight rate switches.
                var tariff = Tariff(meter);
                tariff.SpecialDays[0].AffectedDate = "Year=0xFFFF;Month=12;DayOfMonth=0xFE;DayOfWeek=0xFF";
                // Switches at 01:00 to 08:00 with rate codes "01" to "08"; for i = 3 the switch is
                // Time "03:00:00" with RateCode "03". The "0" prefix only fits single digits,
                // which holds for 1 to 8.
                tariff.Days[0].RegistersSwitchs = Enumerable.Range(1, 8).Select(i => new RegistersSwitchDTO { Time = $"0{i}:00:00", registerRateCodes = new List<RegisterRateCode> { new RegisterRateCode { registerId = 1, RateCode = $"0{i}" } } }).ToList();

                Assert.True((await new AtomicService().TariffSetup(tariff, Pass)).TariffResultDetails.Single().IsSuccessful);
                // The disconnect control's logical name must not appear anywhere in the script
                // table that was written.
                Assert.DoesNotContain("000060030AFF", Hex(meter.Value(9, "00000A0164FF", 2)));
                // Same as SpecialDaysAxdr except the day-of-month byte, which carries the given
                // 0xFE instead of 25 (0x19); the 0xFFFF year keeps the same FFFF bytes.
                Assert.Equal("010102031200010905FFFF0CFEFF1102", Hex(meter.Value(11, "00000B0001FF", 2)));
            });
            // an async setup the meter's script table cannot take (more rate codes in a day than script
            // identifiers) reaches the master as a failed result
            await WithMeter("ABC1000100000036", async meter =>
            {
                var tariff = Tariff(meter);
                // Async, so the awaited call does not carry the outcome; it has to be found among
                // the master's responses.
                tariff.syncAsync = MdmRequestSyncAsyncType.Async;
                // Thirty-two switches at 00:01 to 00:32 with rate codes as two hex digits, so i =
                // 32 gives "20"; this is more than the script table can hold.
                tariff.Days[0].RegistersSwitchs = Enumerable.Range(1, 32).Select(i => new RegistersSwitchDTO { Time = $"00:{i:00}:00", registerRateCodes = new List<RegisterRateCode> { new RegisterRateCode { registerId = 1, RateCode = i.ToString("X2") } } }).ToList();

                await new AtomicService().TariffSetup(tariff, Pass);

                // Matching on this request's RequestId ignores responses left by other tests;
                // ToArray takes a copy of the list before filtering.
                var failed = WaitFor(() => master.Responses.ToArray().OfType<TariffResultDetail>().FirstOrDefault(d => d.RequestId == tariff.RequestId));
                Assert.NotNull(failed);
                Assert.False(failed.IsSuccessful);
            });
            // procedure 1.3 on an EAA meter: a relay DISCONNECT in a tariff switch writes the control state disconnected (0)
            await WithMeter("EAA1000100000035", async meter =>
            {
                var tariff = Tariff(meter);
                // The relay switch below is only expected to become a script entry under procedure
                // version 1.3 on this EAA meter.
                tariff.ProcedureVersion = "1.3";
                // Adds relay register 3 with DISCONNECT to the second switch (22:00), alongside
                // its rate change.
                tariff.Days[0].RegistersSwitchs[1].registerRateCodes.Add(new RegisterRateCode { registerId = 3, RateCode = "DISCONNECT" });

                Assert.True((await new AtomicService().TariffSetup(tariff, Pass)).TariffResultDetails.Single().IsSuccessful);
                // disconnect control 0.0.96.3.10.255 attribute 3, enum 0
                Assert.Contains("1200460906000060030AFF0F031600", Hex(meter.Value(9, "00000A0164FF", 2)));
            });
        }

        [Fact]
        public async Task ReadCalenderReadsTheMetersActiveCalendar()
        {
            await WithMeter("ABC1000100000022", async meter =>
            {
                // Preloads the active objects: special days attribute 2, calendar attributes 2 to
                // 5, and script table 00000A0064FF. The passive setup writes 00000A0164FF instead.
                meter.Hold(11, "00000B0000FF", 2, Bytes(SpecialDaysAxdr));
                meter.Hold(20, "00000D0000FF", 2, Bytes("090443414C31"));
                meter.Hold(20, "00000D0000FF", 3, Bytes(SeasonsAxdr));
                // week W1: Monday day 1 ... Sunday day 7
                meter.Hold(20, "00000D0000FF", 4, Bytes("01010208090257311101110211031104110511061107"));
                meter.Hold(20, "00000D0000FF", 5, Bytes(DaysAxdr));
                meter.Hold(9, "00000A0064FF", 2, Bytes(ScriptsAxdr));

                // Reads the active calendar, so the held attributes above are the ones expected to
                // be requested.
                var outputs = await new AtomicService().ReadCalender(MeterTariffOutput.ActiveOrPassive.Active, new List<Meter> { DlmsMeter(meter) }, Pass);

                var output = outputs.Single();
                // One list request of six, then the same six attributes as single GETs in the same
                // order; class 1 reads are left out of the check.
                Assert.Equal(new[] { "GET with list of 6", "GET 11 00000B0000FF 2", "GET 20 00000D0000FF 2", "GET 20 00000D0000FF 3", "GET 20 00000D0000FF 4", "GET 20 00000D0000FF 5", "GET 9 00000A0064FF 2" },
                    meter.Received.Where(r => r.StartsWith("GET") && !r.StartsWith("GET 1 ")));
                var special = output.SpecialDays.specDayEntries.specialDayEntries.Single();
                // Index 1 and day 2 are the one entry encoded in SpecialDaysAxdr.
                Assert.Equal(new[] { 1, 2 }, new[] { (int)special.index, special.day_id });
                Assert.Equal("CAL1", output.calender.Calendar.name);
                var season = output.SeasonsTable.seasonProfile.seasons.Single();
                Assert.Equal(new[] { "S1", "W1" }, new[] { season.season_profile_name, season.week_name });
                var week = output.WeeksTable.weekProfileTable.weeks.Single();
                Assert.Equal("W1", week.week_profile_name);
                // Day ids 1 to 7 in Monday-to-Sunday order, from the week held at attribute 4
                // rather than the all-ones Weeks fixture.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, new[] { week.monday, week.tuesday, week.wednesday, week.thursday, week.friday, week.saturday, week.sunday });
                var day = output.DaysTable.dayProfileTable.dayProfiles.Single();
                Assert.Equal(1, day.day_id);
                // Script selectors 1 and 2 are the 06:00 and 22:00 actions of DaysAxdr.
                Assert.Equal(new ushort[] { 1, 2 }, day.day_schedule.Select(a => a.script_selector));
                // ScriptsAxdr holds two scripts, so two entries are expected.
                Assert.Equal(2, output.scriptTableAndTariffNames.scripts.Count);
            });
        }

        [Fact]
        public async Task APassiveReadCalenderReadsTheScriptsATariffSetupWrote()
        {
            await WithMeter("ABC1000100000032", async meter =>
            {
                // The setup must succeed first; the passive read then sees what it wrote.
                Assert.True((await new AtomicService().TariffSetup(Tariff(meter), Pass)).TariffResultDetails.Single().IsSuccessful);

                var output = (await new AtomicService().ReadCalender(MeterTariffOutput.ActiveOrPassive.Passive, new List<Meter> { DlmsMeter(meter) }, Pass)).Single();

                // A passive read asks for the passive script table, the one TariffSetup wrote, not
                // the active one.
                Assert.Contains("GET 9 00000A0164FF 2", meter.Received);
                // Identifiers 1 and 2 are the two scripts written from the two rate switches.
                Assert.Equal(new ushort[] { 1, 2 }, output.scriptTableAndTariffNames.scripts.Select(s => s.script_identifier));
            });
        }

        [Fact]
        public async Task ConnectDisconnectSwitchesTheMeterAtOnceOrByTheTfcCalendar()
        {
            await WithMeter("ABC1000100000023", async meter =>
            {
                var disconnect = new ConnectDisconnectInput
                {
                    connectOrDisconnect = ConnectDisconnectInput.ConnectDisconnect.Disconnect,
                    meterActivationInfos = new List<MeterActivationInfo> { new MeterActivationInfo { meter = DlmsMeter(meter), immediately = true } },
                    syncAsync = MdmRequestSyncAsyncType.Sync,
                };

                // Immediate disconnect: expected as a single method call on the disconnect
                // control, with no calendar writes.
                var result = await new AtomicService().ConnectDisconnect(disconnect, Pass);

                var detail = result.ConnectDisconnectResultDetails.Single();
                Assert.True(detail.IsSuccessful, detail.Message);
                // Each detail carries the RequestId of the result it belongs to.
                Assert.Equal(result.RequestId, detail.RequestId);
                // disconnect control 0.0.96.3.10.255, remote_disconnect with integer 0
                Assert.Contains("ACTION 70 000060030AFF 1 0F00", meter.Received);

                // Not immediate, so the switch is scheduled through calendar 00000D0001FF instead
                // of being acted on at once.
                var tfc = new TfcConnectDisconnectInput
                {
                    meters = new List<Meter> { DlmsMeter(meter) },
                    Seasons = Seasons,
                    Weeks = Weeks,
                    Days = Days("08:00:00", "20:00:00"),
                    imediately = false,
                    syncAsync = MdmRequestSyncAsyncType.Sync,
                };

                var scheduled = await new AtomicService().TFCMetersConnectDisconnect(tfc, Pass);

                var tfcDetail = scheduled.ConnectDisconnectResultDetails.Single();
                Assert.True(tfcDetail.IsSuccessful, tfcDetail.Message);
                // Exactly three writes, in order: season, week and day tables at attributes 3 to
                // 5. No special days and no calendar name are written.
                Assert.Equal(new[] { "SET 20 00000D0001FF 3", "SET 20 00000D0001FF 4", "SET 20 00000D0001FF 5" }, meter.Received.Where(r => r.StartsWith("SET")));
                Assert.Equal(SeasonsAxdr, Hex(meter.Value(20, "00000D0001FF", 3)));
                Assert.Equal(WeeksAxdr, Hex(meter.Value(20, "00000D0001FF", 4)));
                // day 1: 08:00 script 1, 20:00 script 2 of the disconnector script table 0.64.10.0.106.255
                Assert.Equal("01010202110101020203090408000000090600400A006AFF1200010203090414000000090600400A006AFF120002", Hex(meter.Value(20, "00000D0001FF", 5)));
            });
        }

        [Fact]
        public async Task AnImageTransferInitiatesSendsTheBlocksVerifiesAndActivates()
        {
            // Logical name of the image transfer object (class 18) that every request below
            // addresses.
            const string Image = "00002C0000FF";
            // Forty bytes 0 to 39; at 16 bytes a block this makes blocks of 16, 16 and 8 bytes.
            var image = Enumerable.Range(0, 40).Select(i => (byte)i).ToList();
            // Each call makes a new guidImageTransferInput, so the two scenarios' responses at the
            // master are told apart.
            Func<DlmsMeterStandIn, ImageTransferInput> Input = meter => new ImageTransferInput
            {
                firmware = new Firmware { imageIdentifier = "4657303031", imageBytes = image },
                meterActivationInfos = new List<MeterActivationInfo> { new MeterActivationInfo { meter = DlmsMeter(meter), immediately = true } },
                guidImageTransferInput = Guid.NewGuid(),
            };
            await WithMeter("ABC1000100000024", async meter =>
            {
                // image_block_transfer parameter: structure { block number double-long-unsigned, block octet-string }
                Func<string, string> parameter = line => line.Split(' ')[4];
                // Skips "020206" (structure of two, double-long-unsigned tag) and reads the next 8
                // hex characters; "0202060000000209..." gives block 2.
                Func<string, int> blockNumber = line => Convert.ToInt32(parameter(line).Substring(6, 8), 16);
                // 16-byte blocks: three, none received yet; each block transfer marks its bit in the status
                meter.Hold(18, Image, 2, DlmsMeterStandIn.DoubleLongUnsigned(16));
                // Shared by the handler below; it grows by one bit per block sent.
                byte status = 0;
                meter.Hold(18, Image, 3, new byte[] { 0x04, 0x03, status });
                // Keeps the transferred-blocks status attribute in step with the transfer, so the
                // head-end's check sees each block as received.
                meter.OnReceived = line =>
                {
                    if (line.StartsWith("ACTION 18 " + Image + " 2 "))
                        meter.Hold(18, Image, 3, new byte[] { 0x04, 0x03, status |= (byte)(0x80 >> blockNumber(line)) });
                };
                var input = Input(meter);

                // Returns before the transfer is done; only the start is in this result.
                var result = await new AtomicService().ImageTransfer(input, Pass);

                Assert.Equal(input.guidImageTransferInput, result.guidParent);
                Assert.Equal(meter.Name, result.imageTransferResultDetails.Single().meter.Name);
                // the transfer goes on after the answer; its steps reach the master
                var finished = WaitFor(() => master.Responses.ToArray().OfType<ImageTransferResultDetail>().FirstOrDefault(d => d.parentGuid == input.guidImageTransferInput && d.TotallyFinished));
                Assert.NotNull(finished);
                // A transfer that finished still has to report success in its single progressive
                // result.
                Assert.True(finished.progressiveResults.Single().success, finished.progressiveResults.Single().info);
                var sent = meter.Received.Where(r => r.StartsWith("SET") || r.StartsWith("ACTION")).ToList();
                // image_transfer_enabled true, then image_transfer_initiate { identifier "FW001", size 40 }
                Assert.Equal("SET 18 " + Image + " 5", sent[0]);
                Assert.Equal("ACTION 18 " + Image + " 1 0202090546573030310600000028", sent[1]);
                // Entries 2 to 4 of the write and action list are the three block transfers.
                var blocks = sent.Skip(2).Take(3).ToList();
                Assert.Equal(new[] { 0, 1, 2 }, blocks.Select(blockNumber));
                // Skips the 14 header characters plus the octet-string tag and one length byte;
                // the joined payloads must equal the whole image, so the last block carries its 8
                // bytes unpadded.
                Assert.Equal(Hex(image.ToArray()), string.Concat(blocks.Select(b => parameter(b).Substring(18))));
                // then image_verify and image_activate
                Assert.Equal(new[] { "ACTION 18 " + Image + " 3 0F00", "ACTION 18 " + Image + " 4 0F00" }, sent.Skip(5));
            });
            // a meter that never reports its blocks received: the checks end and the transfer ends failed
            await WithMeter("ABC1000100000034", async meter =>
            {
                // Same size, but the status stays 0x00 because no handler updates it.
                meter.Hold(18, Image, 2, DlmsMeterStandIn.DoubleLongUnsigned(16));
                meter.Hold(18, Image, 3, new byte[] { 0x04, 0x03, 0x00 });
                var input = Input(meter);

                await new AtomicService().ImageTransfer(input, Pass);

                var finished = WaitFor(() => master.Responses.ToArray().OfType<ImageTransferResultDetail>().FirstOrDefault(d => d.parentGuid == input.guidImageTransferInput && d.TotallyFinished));
                Assert.NotNull(finished);
                // The transfer ends as a failure rather than hanging.
                Assert.False(finished.progressiveResults.Single().success);
                // Verification is never requested when the blocks are not reported received.
                Assert.DoesNotContain("ACTION 18 " + Image + " 3 0F00", meter.Received);
            });
        }

        [Fact]
        public async Task AKeyTransferSendsTheKeyWrappedUnderTheMasterKey()
        {
            await WithMeter("ABC1000100000025", async meter =>
            {
                var kek = StandInSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standins.json")).MeterKeys["default"].MasterKey;
                const string NewKey = "00112233445566778899AABBCCDDEEFF";
                var input = new KeyTransferInput
                {
                    guidParent = Guid.NewGuid(),
                    syncAsync = MdmRequestSyncAsyncType.Sync,
                    metersKeys = new List<AMeterKeys>
                    {
                        new AMeterKeys
                        {
                            meter = DlmsMeter(meter),
                            Kek = new Key { key_id = Key.Key_id.MasterKey_KEK, value = kek },
                            keys = new List<Key> { new Key { key_id = Key.Key_id.GlobalUnicastEncryptionKey, value = NewKey } },
                        },
                    },
                };

                var result = await new AtomicService().KeyTransfer(input, Pass);

                var detail = result.keyTransferResultDetails.Single();
                Assert.True(detail.IsSuccessful, detail.Message);
                // security setup 0.0.43.0.0.255 global_key_transfer: array of { key id enum 0 (global unicast), wrapped key octet-string(24) }
                var transfer = meter.Received.Single(r => r.StartsWith("ACTION 64 00002B0000FF 2 ")).Split(' ')[4];
                // The first 16 hex characters (8 bytes) are the array, structure, enum and
                // octet-string headers, so Substring(16) below is the 24-byte wrapped key.
                Assert.StartsWith("0101020216000918", transfer);
                var unwrap = new AesWrapEngine();
                // false puts the AES key-wrap engine in unwrap mode; Unwrap throws if the
                // integrity check of the wrapped data fails.
                unwrap.Init(false, new KeyParameter(Bytes(kek)));
                var wrapped = Bytes(transfer.Substring(16));
                // A 16-byte key wrapped under the KEK grows to 24 bytes and unwraps to exactly
                // NewKey.
                Assert.Equal(NewKey, Hex(unwrap.Unwrap(wrapped, 0, wrapped.Length)));
                // the head-end now ciphers for this meter with the new key
                Assert.Equal(NewKey, Hex(ConnectedMeters.getByName(meter.Name).meterInfo.EK_GlobalUnicast.encryptionKey.ToArray()));
            });
        }

        [Fact]
        public async Task AClockSyncSetsTheMetersClockToNowInItsCalendar()
        {
            await WithMeter("ABC1000100000026", async meter =>
            {
                // Clock object class 8, attribute 2 (time), as the reading ClockSync writes.
                var clock = new Reading { capture_Definition = new Capture_Definition { class_id = 8, logical_name = "0000010000FF", attributeOrMethod_index = 2 } };
                var dlms3099 = DlmsMeter(meter);
                dlms3099.meterConnectionInterface.ApplicationProtocol = ApplicationProtocol.DLMS_3099;
                var input = new HeadEndServiceParameter
                {
                    RequestType = RequestTypeEnum.InternalSync,
                    MetersReadings = new List<AmeterReadings>
                    {
                        new AmeterReadings { Meter = dlms3099, Readings = new List<Reading> { clock }, ServerInTheMiddleInfos = new List<ServerInTheMiddleInfo>() },
                    },
                };

                await new AtomicService().ClockSync(input, Pass);

                Assert.Contains("SET 8 0000010000FF 2", meter.Received);
                var now = DateTime.Now;
                // an octet-string date-time: year (high byte first), month, day of today
                Assert.Equal("090C" + now.Year.ToString("X4") + now.Month.ToString("X2") + now.Day.ToString("X2"), Hex(meter.Value(8, "0000010000FF", 2)).Substring(0, 12));

                // a meter sent with no readings gets the one reading the sync writes, as with none given
                input.MetersReadings[0].Readings = new List<Reading>();
                var answer = await new AtomicService().ClockSync(input, Pass);
                // The answer lists the single clock reading even though none was sent in the
                // request.
                Assert.Single(answer.MetersReadings[0].Readings);
            });
        }

        [Fact]
        public async Task SetServerIpWritesTheAutoConnectDestinationOfEachConnectedMeter()
        {
            await WithMeter("ABC1000100000027", first => WithMeter("ABC1000100000028", async second =>
            {
                var absent = new Meter { Name = "ABC1000100000029", MeterTrackingCode = 9, meterConnectionInterface = DlmsMeter(first).meterConnectionInterface };
                var input = new IpPortInput { meters = new List<Meter> { DlmsMeter(first), DlmsMeter(second), absent }, Ip = "10.1.2.3", Port = "4059", syncAsync = MdmRequestSyncAsyncType.Sync };

                var result = await new AtomicService().SetServerIpHexMeterDevices(input, Pass);

                Assert.All(result.IpPortResultDetails, d => Assert.Equal(result.RequestId, d.RequestId));
                // Details come back in input order: the two connected meters succeed and the
                // absent one fails.
                Assert.Equal(new[] { true, true, false }, result.IpPortResultDetails.Select(d => d.IsSuccessful));
                Assert.Equal(9, result.IpPortResultDetails[2].MeterTrackingCode);
                // auto connect 0.0.2.1.0.255 destination_list: array of one octet-string "10.1.2.3:4059"
                foreach (var meter in new[] { first, second })
                    Assert.Equal("0101090D31302E312E322E333A34303539", Hex(meter.Value(29, "0000020100FF", 6)));
            }));
        }
    }
}
