/*
 * Exercises the feature libraries up to the point where a meter would answer: the tariff cast and
 * its A-XDR tables, connect/disconnect against a meter that is not connected, image blocking with
 * its CRC, key wrapping into key-transfer data, and clock-sync values. Helpers build a minimal
 * Meter (server-role transport, a chosen protocol and calendar) and a fixed TariffParameter, and
 * turn any TLV into A-XDR hex, so each expectation is a hex string. Clock-sync results are read
 * back from the input object, because sync fills in each meter's readings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Contracts;
using Contracts.ProtocolsModels.TransportLayers;
using DALRETEC.Atomic.ClockSync;
using DALRETEC.Atomic.ConnectDisconnect;
using DALRETEC.Atomic.ImageTransfer;
using DALRETEC.Atomic.ImageTransfer.CRC;
using DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger;
using DALRETEC.Atomic.KeyManagement.Phases;
using DALRETEC.Atomic.KeyManagement.Services;
using DALRETEC.Atomic.Tariff.Factory;
using DALRETEC.Atomic.Tariff.Models;
using ParsersAndDecoders;
using Xunit;
using static Contracts.ServiceEnums;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The feature parts as far as they go before a meter answers: the tariff calendar,
    /// connect/disconnect, image blocks, key transfer and clock sync (DALRETEC.Atomic.Tariff, ConnectDisconnect,
    /// ImageTransfer, KeyManagement and ClockSync).
    /// </summary>
    public class FeatureTests
    {
        /// <summary>
        /// Serialises through DataTypesToDATA, so each expected string includes the type tag and
        /// length bytes of every element.
        /// </summary>
        static string Axdr(TLV tlv) => new DataFormatsByteManipulations().DataTypesToDATA(tlv).ToArray().ConvertToHexStringWithout();

        /// <summary>
        /// The calendar defaults to Gregorian; only the clock-sync test passes Jalali.
        /// </summary>
        static Meter MeterOf(string name, ApplicationProtocol protocol, CalendarType calendar = CalendarType.Gregorian) => new Meter
        {
            Name = name,
            calendar = calendar,
            meterConnectionInterface = new MeterConnectionInterface
            {
                ApplicationProtocol = protocol,
                transportLayer = new BaseTransportLayer { BeltemexClientServerRole = ServerOrClient.Server },
            },
        };

        /// <summary>
        /// Each switch changes register id 1 to the given rate code at the given time.
        /// </summary>
        static RegistersSwitchDTO Switch(string time, string rateCode) => new RegistersSwitchDTO
        {
            Time = time,
            registerRateCodes = new List<RegisterRateCode> { new RegisterRateCode { registerId = 1, RateCode = rateCode } },
        };

        static MeterTariffParameter Cast(Meter meter, TariffParameter tariff)
        {
            // The script table manager and the caster are made by the same factory from the same
            // meter.
            var factory = new TariffComponentsFactory();
            return factory.createCastTarrifParameter(meter, factory.createScriptTableManager(meter)).Cast(tariff);
        }

        /// <summary>
        /// DayCode 1 and 2 refer to the two Days entries: weekdays use day 1, while Saturday,
        /// Sunday and the special day use day 2.
        /// </summary>
        static TariffParameter Tariff() => new TariffParameter
        {
            CalendarName = "CAL1",
            SpecialDays = new List<SpecialDayDTO> { new SpecialDayDTO { AffectedDate = "year=2024;month=3;dayOfMonth=20", DayCode = 2 } },
            Seasons = new List<SeasonDTO> { new SeasonDTO { Name = "S1", WeekCode = "W1", StartDateTime = "yearStatus=NOTSPECIFIED;month=3;dayOfMonth=21;hour=0;minute=0;second=0" } },
            Weeks = new List<WeekDTO> { new WeekDTO { WeekCode = "W1", MonDayCode = 1, TueDayCode = 1, WedDayCode = 1, ThuDayCode = 1, FriDayCode = 1, SatDayCode = 2, SunDayCode = 2 } },
            Days = new List<DayDTO>
            {
                // given out of time order: T2 is seen first, so it gets script 1 and T1 script 2
                new DayDTO { DayCode = 1, RegistersSwitchs = new List<RegistersSwitchDTO> { Switch("12:30", "T2"), Switch("00:00", "T1") } },
                new DayDTO { DayCode = 2, RegistersSwitchs = new List<RegistersSwitchDTO> { Switch("00:00", "T2") } },
            },
        };

        [Fact]
        public void TariffCastGivesTheMetersWeekSeasonAndDayProfileTables()
        {
            var meter = MeterOf("ABC0000012345678", ApplicationProtocol.DlmsOverTcpUdpIp);
            var m = Cast(meter, Tariff());

            // week name, then the day ids Monday first: Mon-Fri day 1, Sat and Sun day 2
            Assert.Equal("0101" + "0208" + "09025731" + "1101110111011101110111021102",
                Axdr(new WeekProfileTableManipulations(meter).toTLV(m.WeekProfileTable)));

            // name, start date-time (any year, 21 March 00:00:00, deviation and status not specified), week name
            Assert.Equal("0101" + "0203" + "09025331" + "090CFFFF0315FF000000008000FF" + "09025731",
                Axdr(SeasonProfileManipulations.toTLV(m.SeasonProfile)));

            // each day's actions sorted by time: start time, the tariff script table 0.0.10.0.100.255, selector
            const string script = "090600000A0064FF";
            // Worked through: day 1 holds 00:00 to T1 (selector 2) and then 12:30 to T2 (selector
            // 1); day 2 holds only 00:00 to T2 (selector 1), so both days agree that T2 is
            // selector 1.
            Assert.Equal("0102" +
                "0202" + "1101" + "0102" + "0203" + "090400000000" + script + "120002" + "0203" + "09040C1E0000" + script + "120001" +
                "0202" + "1102" + "0101" + "0203" + "090400000000" + script + "120001",
                Axdr(DayProfileTableManipulations.toTLV(m.DayProfileTable)));
        }

        [Fact]
        public void TariffSpecialDayKeepsItsDate()
        {
            var meter = MeterOf("ABC0000012345678", ApplicationProtocol.DlmsOverTcpUdpIp);
            // A fresh cast from a new meter, so this test does not depend on the table test's
            // state.
            var m = Cast(meter, Tariff());

            // index 1, the date 2024-03-20 with the day of week not specified, day id 2
            Assert.Equal("0101" + "0203" + "120001" + "090507E80314FF" + "1102",
                Axdr(SpecDayEntriesManipulations.toTLV(m.SpecDayEntries)));
        }

        [Fact]
        public async Task ImmediateDisconnectActsAndAScheduledOneWritesTheExecutedScriptFirst()
        {
            // the meter is not connected, so each path reports the first step it tried and stops there
            async Task<ConnectDisconnectResultDetail> Disconnect(bool immediately)
            {
                // One meter info with one activation time, so the result list has exactly one
                // entry.
                var input = new ConnectDisconnectInput
                {
                    connectOrDisconnect = ConnectDisconnectInput.ConnectDisconnect.Disconnect,
                    syncAsync = MdmRequestSyncAsyncType.Sync,
                    meterActivationInfos = new List<MeterActivationInfo>
                    {
                        new MeterActivationInfo
                        {
                            meter = MeterOf("CDM0000012345678", ApplicationProtocol.DlmsOverTcpUdpIp),
                            immediately = immediately,
                            activationTimes = new List<string> { "year=2030;month=1;dayOfMonth=1;hour=1;minute=0;second=0" },
                        },
                    },
                };
                // Single throws if the service returns anything but one result per meter info.
                return (await new ConnectDisconnectServices().MetersSyncConnectDisconnect(input)).Single();
            }

            var now = await Disconnect(true);
            Assert.False(now.IsSuccessful);
            // TrimEnd makes the comparison ignore trailing whitespace in the message.
            Assert.Equal("Connect/Disconnect , Meter Is Disconnected", now.Message.TrimEnd());

            var scheduled = await Disconnect(false);
            Assert.False(scheduled.IsSuccessful);
            // The scheduled path names the executed-scripts step, showing that it is tried before
            // the disconnect itself.
            Assert.Equal("Connect/Disconnect setting Executed Scripts , Meter Is Disconnected", scheduled.Message.TrimEnd());
        }

        [Fact]
        public void ImageSplitsIntoBlocksWithAShortLastOne()
        {
            // Byte i holds i modulo 256, so the order is checkable across block boundaries.
            var bytes = Enumerable.Range(0, 1000).Select(i => (byte)i).ToList();
            // With a block size of 460, 1000 bytes split into 460 + 460 + 80, numbered from 0.
            var blocks = new Image(bytes, "FW1").makeImageBlocks(460);

            Assert.Equal(new[] { 460, 460, 80 }, blocks.Select(b => b.bytes.Count));
            Assert.Equal(new[] { 0, 1, 2 }, blocks.Select(b => b.ImageBlockNumber));
            // Concatenating the blocks must give back the image, so no byte is lost, duplicated or
            // reordered.
            Assert.Equal(bytes, blocks.SelectMany(b => b.bytes));
            // 920 bytes, exactly two full blocks, must give no empty third block.
            Assert.Equal(2, new Image(bytes.Take(920).ToList(), "FW1").makeImageBlocks(460).Count);

            // CRC-32 check value
            Assert.Equal(0xCBF43926u, CrcManager.make(Utility.FillBytesbyAsciiString("123456789")));
        }

        [Fact]
        public async Task KeysAreWrappedUnderTheKekAndHandedOnAsKeyTransferData()
        {
            // RFC 3394 4.1: a 128-bit key wrapped under a 128-bit KEK
            var keys = new AMeterKeys
            {
                Kek = new Key { key_id = Key.Key_id.MasterKey_KEK, value = "00CF3BA3E3CC6CC2887CA4115725F521" },
                keys = new List<Key> { new Key { key_id = Key.Key_id.GlobalUnicastEncryptionKey, value = "00112233445566778899AABBCCDDEEFF" } },
            };
            // createS0 builds the first phase; doAndNext runs it and sets nextState, which the
            // cast below requires to be the key-transfer step.
            var wrap = new SecuritySetup(new SyncKeyTransferResultLogger(new KeyTransferResultDetail())).createS0(keys);
            await wrap.doAndNext();

            // The wrapped key is 24 bytes, the 16-byte key plus the 8 bytes that key wrapping
            // adds.
            var transfer = ((Step3_KeyTransfer)wrap.nextState).KeyTransferDatas.Single();
            // key_id enum 0, then the wrapped key as a 24-byte octet string
            Assert.Equal("0202" + "1600" + "0918" + "1FA68B0A8112B447AEF34BD8FB5A7B829D3E862371D2CFE5", Axdr(transfer.toTLV()));
        }

        [Fact]
        public async Task ClockSyncWritesNowInTheMetersCalendar()
        {
            // Two meters on different protocols and calendars show that the date follows each
            // meter's calendar.
            var input = new HeadEndServiceParameter
            {
                RequestType = RequestTypeEnum.InternalSync,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings { Meter = MeterOf("CLK0000000000001", ApplicationProtocol.DLMS_3099) },
                    new AmeterReadings { Meter = MeterOf("CLK0000000000002", ApplicationProtocol.DLMS_4055, CalendarType.Jalali) },
                },
            };
            // sync fills Readings[0].Value of each meter with the XML of the value it would write.
            await new ClockSyncServices().sync(input);

            // the value each meter's set request carries: an octet-string date-time of now
            byte[] DateTimeSent(int meter) => TlvAxdr.TLV_toDATA(XmlParserToTlv.FillTLVsByXmlString(input.MetersReadings[meter].Readings[0].Value).Single()).ToArray();
            var gregorian = DateTimeSent(0);
            var jalali = DateTimeSent(1);
            var now = DateTime.Now;
            var persian = new PersianCalendar();

            // Only tag, length, year, month and day are compared, leaving out the time, which
            // moves; for example 2024 gives year bytes 0x07 and 0xE8.
            Assert.Equal(new byte[] { 0x09, 0x0C, (byte)(now.Year >> 8), (byte)now.Year, (byte)now.Month, (byte)now.Day }, gregorian.Take(6));
            int year = persian.GetYear(now);
            // The Jalali year, month and day come from PersianCalendar and use the same byte
            // layout as the Gregorian date.
            Assert.Equal(new byte[] { 0x09, 0x0C, (byte)(year >> 8), (byte)year, (byte)persian.GetMonth(now), (byte)persian.GetDayOfMonth(now) }, jalali.Take(6));
        }
    }
}
