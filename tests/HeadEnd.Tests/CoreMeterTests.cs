/*
 * Tests drive the DLMS engine through a real loopback socket, with the test itself playing the
 * meter. MeterLine accepts a connection as the head-end would and hands the accepted socket to a
 * meter object. The test then reads each wrapped frame the engine writes and writes back a wrapped
 * answer. The order matters: association comes first, and a request must be read before it is
 * answered, because the answer echoes the invoke id found in that request. The last test uses no
 * socket at all; it runs a reading through BasicServices for a meter that never connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcLibs;
using DALRETEC.Atomic.Core.Services;
using Xunit;
using static Contracts.Enums;
using static Contracts.ServiceEnums;
using static HeadEnd.Tests.FoundationTests;

namespace HeadEnd.Tests
{
    /// <summary>
    /// The DLMS engine (DALRETEC.Atomic.Core) talking to a meter: the TCP wrapper, general block transfer, the HDLC
    /// check sequence, and a reading request run through the state machine.
    /// </summary>
    public class CoreMeterTests
    {
        static string HexOf(IEnumerable<byte> bytes) => bytes.ToArray().ConvertToHexStringWithout();

        /// <summary>
        /// A meter accepted on a loopback listener, as the head-end accepts one, with the test
        /// playing the meter on the other end of the socket.
        /// </summary>
        class MeterLine : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system pick a free port, which the constructor reads back
            /// from LocalEndpoint.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly TcpClient far = new TcpClient();
            public readonly DlmsCosemMeter Meter;
            public NetworkStream Stream => far.GetStream();

            public MeterLine(Func<Socket, DlmsCosemMeter> accept = null)
            {
                listener.Start();
                far.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                // A read waiting for a frame the engine never sends fails after five seconds
                // instead of hanging the test run.
                far.ReceiveTimeout = 5000;
                // The connection is already queued by Connect, so AcceptSocket returns at once;
                // without a factory, a plain DlmsCosemMeter is built.
                Meter = (accept ?? (socket => new DlmsCosemMeter(socket)))(listener.AcceptSocket());
            }

            /// <summary>
            /// Reads one wrapped frame the head-end sent: the 8-byte header, then its payload.
            /// </summary>
            public (byte[] header, byte[] apdu) ReadFrame()
            {
                var header = Read(8);
                // Header bytes 6 and 7 hold the payload length, high byte first; a header ending
                // 000D is followed by 13 bytes.
                return (header, Read(header[6] * 256 + header[7]));
            }

            byte[] Read(int len)
            {
                var bytes = new byte[len];
                // Read can return fewer bytes than asked, so the loop continues until len bytes
                // arrive, and a zero return means the engine closed the socket.
                for (int got = 0, n; got < len; got += n)
                    if ((n = Stream.Read(bytes, got, len - got)) == 0)
                        throw new System.IO.EndOfStreamException();
                return bytes;
            }

            /// <summary>
            /// Sends one payload from the meter behind the wrapper the meter answers with.
            /// </summary>
            public void Answer(string apduHex)
            {
                var apdu = Hex(apduHex);
                // The header mirrors the request's: version 0001, source wPort 0001, destination
                // wPort 0010, then the length as four hex digits (a 9-byte payload gives 0009).
                var frame = Hex("000100010010" + apdu.Length.ToString("X4")).Concat(apdu).ToArray();
                Stream.Write(frame, 0, frame.Length);
            }

            /// <summary>
            /// The public association the meter makes before reading, answered with an accepting AARE.
            /// </summary>
            public async Task Associate()
            {
                // Starting without awaiting lets the AARQ go out, so the test can read it and
                // answer before the association completes.
                var association = Meter.NoSecurityLnAssociationAsync();
                ReadFrame();
                // The result field A2 03 02 01 00 means accepted; the rejected case further down
                // carries 01 there instead.
                Answer("6129A109060760857405080101A203020100A305A103020100BE10040E0800065F1F040000181F04000007");
                await association;
            }

            /// <summary>
            /// The descriptor names class 3 (register), OBIS 1.0.1.8.0.255, attribute 2 (its
            /// value), and the invoke id is taken from the meter's own manager.
            /// </summary>
            public Get_Request_Normal GetRequest() => new Get_Request_Normal(
                new InvokeID_and_priority((byte)Meter.invokeIdManager.Next(false), Service_class.CONFIRMED, Priority.HIGH),
                new Cosem_Attribute_Descriptor(3, "0100010800FF", 2), null, null);

            public void Dispose()
            {
                // The engine's connections are closed first, then the test's end of the socket,
                // then the listener.
                Meter.ConManager.killTheConnections();
                far.Close();
                listener.Stop();
            }
        }

        [Fact]
        public async Task GetGoesOutWrappedAndTheWrappedAnswerComesBackAsApdu()
        {
            using (var line = new MeterLine())
            {
                await line.Associate();
                var get = line.GetRequest();
                var answer = line.Meter.meterProtcol.SendAndReceivePacketAsync(get);

                var (header, apdu) = line.ReadFrame();
                // version 1, public client wPort 16, management logical device wPort 1, APDU length
                Assert.Equal("000100100001000D", HexOf(header));
                Assert.Equal(HexOf(get.toByteList()), HexOf(apdu));

                // C4 01 is a normal get-response, followed by the invoke id copied from request
                // byte 2, 00 for data, and tag 06 (double-long-unsigned) with value 0x457, which
                // is 1111.
                line.Answer("C401" + apdu[2].ToString("X2") + "000600000457");
                var response = (Get_Response_Normal___Data)await answer;
                Assert.Equal(Data_Formats.Data.double_long_unsigned, response.tlv.Type);
                Assert.Equal(1111u, Convert.ToUInt32(response.tlv.val));
            }
        }

        [Fact]
        public async Task GeneralBlockTransferBlocksJoinIntoTheAnswer()
        {
            using (var line = new MeterLine())
            {
                await line.Associate();
                var answer = line.Meter.meterProtcol.SendAndReceivePacketAsync(line.GetRequest());
                var (_, apdu) = line.ReadFrame();

                // block 1 streaming and not last, block 2 last: the GET response split 4 + 5 bytes
                line.Answer("E04100010000" + "04" + "C401" + apdu[2].ToString("X2") + "00");
                line.Answer("E08100020000" + "05" + "0600000457");
                var response = (Get_Response_Normal___Data)await answer;
                Assert.Equal(1111u, Convert.ToUInt32(response.tlv.val));
            }
        }

        [Fact]
        public void Fcs16OfKnownHdlcFrames()
        {
            // SNRM A0 07 03 21 93 carries FCS 0F 01, written high byte first as the frame builder does
            var snrm = new ByteBuffer(Utility.FillBytesByHexString("A007032193"));
            // Five bytes give FCS 0x0F01, which is appended after them.
            snrm.pushUInt16(FCS16.CountFCS16(snrm.bytes.ToArray(), 0, 5), ByteBuffer.BeginEnd.end);
            Assert.Equal("A0070321930F01", HexOf(snrm.bytes));

            // 7E A0 11 21 41 32 | HCS 61 EE | E6 E6 00 05 01 02 4F 08 | FCS CE DA 7E
            var frame = Hex("A011214132" + "61EE" + "E6E6000501024F08" + "CEDA");
            // The HCS covers the 5 header bytes after the flag, and the FCS covers those 5, plus
            // the 2 HCS bytes, plus the 8 information bytes: 15 in all.
            Assert.Equal(0x61EE, FCS16.CountFCS16(frame, 0, 5));
            Assert.Equal(0xCEDA, FCS16.CountFCS16(frame, 0, 15));
        }

        [Fact]
        public async Task ACipheredOldHxeMeterWhosePublicAssociationIsRejectedStaysCiphered()
        {
            // The factory builds the meter type named by the string, and that type is an
            // OldHxeMeter, which the cast relies on.
            using (var line = new MeterLine(socket => new MeterFactory().createMeter(socket, "OLDHXE")))
            {
                var meter = (OldHxeMeter)line.Meter;
                meter.meterExtractedSerial = "HXE100000042";
                await meter.GetMrid();
                // These settings are made after GetMrid and just before the association that uses
                // them.
                meter.meterInfo.LlsPassword = Utility.FillBytesbyAsciiString("00000000");
                meter.meterInfo.CipheringEnabled = true;

                var association = meter.MakeLlsOrHlsAssociationAsync();
                line.ReadFrame();
                // the public association is rejected (permanent)
                line.Answer("6129A109060760857405080101A203020101A305A103020100BE10040E0800065F1F040000181F04000007");

                // Rejection must leave ciphering enabled rather than switch the meter to plain
                // traffic.
                Assert.NotEqual(AssociationResult.MeterAssociationResult.Accepted, (await association).result);
                Assert.True(meter.meterInfo.CipheringEnabled);
            }
        }

        [Fact]
        public async Task GetForAMeterNotConnectedEndsWithTheDisconnectedError()
        {
            var reading = new Reading { capture_Definition = new Capture_Definition { class_id = 3, logical_name = "0100010800FF", attributeOrMethod_index = 2 } };
            var input = new HeadEndServiceParameter
            {
                RequestType = RequestTypeEnum.InternalSync,
                MetersReadings = new List<AmeterReadings>
                {
                    new AmeterReadings
                    {
                        Meter = new Meter { Name = "M1", meterConnectionInterface = new MeterConnectionInterface { ApplicationProtocol = ApplicationProtocol.Dlms } },
                        Readings = new List<Reading> { reading },
                    },
                },
            };

            // No socket exists for M1, so the call completes normally and records the failure as a
            // quality comment on the reading.
            var result = await BasicServices.GetMetersReadings(input);

            Assert.Equal(ResponseTypeEnum.SyncCompleteParameter, result.ResponseType);
            Assert.Contains(result.MetersReadings[0].Readings[0].LatestReadingQualities,
                q => q.Comment == Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG);
        }
    }
}
