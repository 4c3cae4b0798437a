using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcLibs;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers;
using Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc
{
    /*     
       This is HDLC Layer2 Connection
       It follows the Client/Slave token-passing protocol
   
       Procedure (first, SNRM & UA):SNRM->UA(protocol parameters will negotiate here)
       client send SNRM report(application layer's max length & window & others)
       server reply UA
   
       Procedure (second, AARQ & AARE): AARQ-> AARE(we need a association before apdu)
       client send AARQ apdu
       server reply AARE apdu
   
       Procedure (third, GetRequestNormal & GetResponseNormal):GetRequestNormal->GetResponseNormal
       ......
     */

    public class HdlcConnection
    {
        private bool isEstablished;
        public HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Snrm snrm { get; set; }
        public HdlcCommands.HdlcCommandChilren.UnnumberedFormatCommandsChildren.Ua ua { get; set; }

        private DlmsCosemMeter _meter;

        public HdlcConnection(DlmsCosemMeter meter)
        {
            _meter = meter;
            isEstablished = false;
            snrm = new Snrm(128, 128, 1, 1);
        }

        /// <summary>
        /// Runs the link setup only when isEstablished is false; any failure is rethrown to the
        /// caller.
        /// </summary>
        public async Task<bool> establish()
        {
            try
            {
                if (isEstablished == false)
                {
                    await hardCoded();
                }
                // Returns true on every path that does not throw, including when the exchange was
                // skipped.
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Link setup: SNRM, then the meter's UA. The association and the reads that follow are the
        /// caller's own APDUs, sent in information frames.
        /// </summary>
        private async Task hardCoded()
        {
            try
            {
                ByteBuffer buffer = new ByteBuffer();

                // 160 is 0xA0, the frame format high byte. The second byte is a length that is
                // filled in at the end.
                buffer.pushUInt8(160, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0, ByteBuffer.BeginEnd.end);
                // Address bytes are pushed as fixed hex.
                buffer.pushBytes(Utility.FillBytesByHexString("00209095"), ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x21, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(Utility.FillBytesByHexString("93"), ByteBuffer.BeginEnd.end);
                // The length byte counts the frame without the 0x7E flags and includes the two
                // checksum bytes not yet added. Example: 8 bytes so far plus 2 gives 10.
                buffer.setUInt8(1, (byte)(buffer.bytes.Count + 2));

                // The checksum covers everything pushed so far, so it must be computed after the
                // length byte is patched and before the flags are added.
                ushort fcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count);

                buffer.pushUInt16(fcs, ByteBuffer.BeginEnd.end);
                // Flags go on last so neither the length nor the checksum counts them.
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.Begin);
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.end);

                string s1 = Utility.ConvertToHexStringWithout(buffer.bytes.ToArray());

                await _meter.meterProtcol.sendBytesAsync(buffer.bytes);

                // the meter's UA
                await receiveFrameAsync();
                sendSequence = receiveSequence = 0;
                isEstablished = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads 3 bytes, the opening flag plus the two format/length bytes. The length counts from
        /// the format byte, and two of those bytes are already read, yet the closing flag is still
        /// outstanding. So reading length - 1 more bytes gets the rest of the frame including that
        /// flag. Example: length 0x1F reads 30 more bytes.
        /// </summary>
        private async Task<List<byte>> receiveFrameAsync()
        {
            byte[] header = (await _meter.meterProtcol.receiveStreamAsync(3)).ToArray();
            var frame = new List<byte>(header);
            frame.AddRange((await _meter.meterProtcol.receiveStreamAsync(((header[1] & 0x07) << 8 | header[2]) - 1)).ToArray());
            return frame;
        }

        private int sendSequence;
        private int receiveSequence;

        /// <summary>
        /// An information frame laid out as the public association request below: the LLC header
        /// and the pdu behind the header checksum. Its control byte holds the receive sequence
        /// number, the poll bit and the send sequence number (RRR P SSS 0).
        /// </summary>
        public List<byte> informationFrame(List<byte> pdu)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt16(0xA000, ByteBuffer.BeginEnd.end);
            buffer.pushBytes(Utility.FillBytesByHexString("00209095"), ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(0x21, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8((byte)(receiveSequence << 5 | 0x10 | sendSequence << 1), ByteBuffer.BeginEnd.end);
            sendSequence = (sendSequence + 1) % 8;
            buffer.pushUInt16(0x0000, ByteBuffer.BeginEnd.end);
            buffer.pushBytes(Llc.addHeaderTrailers(pdu), ByteBuffer.BeginEnd.end);
            // the 11-bit length behind the frame type, checksums included
            buffer.setUInt16(0, (ushort)(0xA000 | buffer.bytes.Count + 2));
            buffer.setUInt16(8, FCS16.CountFCS16(buffer.bytes.ToArray(), 0, 8));
            buffer.pushUInt16(FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count), ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.Begin);
            buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }

        /// <summary>
        /// The information of the meter's next frame without its MAC and LLC headers. After the
        /// flag and the format come the two addresses, each ending on a byte with bit 0 set, then
        /// the control byte and the header checksum; the FCS and the closing flag follow the
        /// information. An information frame moves the receive sequence number on.
        /// </summary>
        public async Task<List<byte>> receiveInformationAsync()
        {
            List<byte> frame = await receiveFrameAsync();
            int control = 3;
            for (int addresses = 0; addresses < 2; control++)
                if ((frame[control] & 1) == 1) addresses++;
            if ((frame[control] & 1) == 0)
                receiveSequence = ((frame[control] >> 1) + 1) & 0x07;
            return Llc.removeHeaderTrailers(frame.GetRange(control + 3, frame.Count - control - 6));
        }

        /// <summary>
        /// Sends the public association request inside an information frame and reads one reply
        /// frame.
        /// </summary>
        private async Task sendAARqPublicHardCode()
        {
            try
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.pushUInt8(160, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(Utility.FillBytesByHexString("00209095"), ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x21, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x10, ByteBuffer.BeginEnd.end);
                // Two placeholder bytes at offsets 8-9 hold the header checksum, which is written
                // after the length is known.
                buffer.pushUInt16(0x0000, ByteBuffer.BeginEnd.end);  
                // The LLC bytes E6 E6 00 come before the association APDU.
                buffer.pushUInt16(0xE6E6, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x00, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(Utility.FillBytesByHexString("601DA109060760857405080102BE10040E01000000065F1F04001C032004B0"), ByteBuffer.BeginEnd.end);
                // The length covers the whole frame including the final checksum, so it is set
                // before either checksum is computed.
                buffer.setUInt8(1, (byte)(buffer.bytes.Count + 2));

                // The header checksum covers only bytes 0-7, from the format byte through the
                // control byte. It must run after the length is patched because the length byte is
                // part of it.
                ushort hcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, 8);

                buffer.setUInt16(8, hcs);

                // The frame checksum covers the header checksum as well, so it must be computed
                // after setUInt16 at offset 8.
                ushort fcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count);

                buffer.pushUInt16(fcs, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.Begin);
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.end);


                string s1 = Utility.ConvertToHexStringWithout(buffer.bytes.ToArray());

                await _meter.meterProtcol.sendBytesAsync(buffer.bytes);

                var streamHeader = await _meter.meterProtcol.receiveStreamAsync(3);
                byte len = streamHeader.ToArray()[2];
                var streamPayload = await _meter.meterProtcol.receiveStreamAsync(len - 1);
                var x1 = new List<byte>();
                x1.AddRange(streamHeader.ToArray());
                x1.AddRange(streamPayload.ToArray());

                string s2 = Utility.ConvertToHexStringWithout(x1.ToArray());

            }
            catch (Exception ex)
            {

                throw;
            }
        }


        /// <summary>
        /// The clock read request is sent as one fixed, already flagged frame. Its length and
        /// checksums are not computed here.
        /// </summary>
        private async Task sendReadReqForClock()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushBytes(Contracts.Utility.FillBytesByHexString("7EA01121413261EEE6E6000501024F08CEDA7E"), ByteBuffer.BeginEnd.end);

            await _meter.meterProtcol.sendBytesAsync(buffer.bytes);

            // The reply is read with the same 3-byte header plus len - 1 scheme as the other
            // exchanges.
            var streamHeader = await _meter.meterProtcol.receiveStreamAsync(3);
            byte len = streamHeader.ToArray()[2];
            var streamPayload = await _meter.meterProtcol.receiveStreamAsync(len - 1);
            var x1 = new List<byte>();
            x1.AddRange(streamHeader.ToArray());
            x1.AddRange(streamPayload.ToArray());

            string s2 = Utility.ConvertToHexStringWithout(x1.ToArray());
        }


        /// <summary>
        /// Same layout as the public association request, but with control byte 0x41 and a
        /// different association APDU.
        /// </summary>
        private async Task sendAARqHardCode()
        {
            try
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.pushUInt8(160, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(Utility.FillBytesByHexString("00209095"), ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x41, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x10, ByteBuffer.BeginEnd.end);
                buffer.pushUInt16(0x0000, ByteBuffer.BeginEnd.end);
                buffer.pushUInt16(0xE6E6, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x00, ByteBuffer.BeginEnd.end);
                buffer.pushBytes(Utility.FillBytesByHexString("6036a1090607608574050801028a0207808b0760857405080201ac0a80083030303030303030be10040e01000000065f1f0400180000ffff"), ByteBuffer.BeginEnd.end);
                buffer.setUInt8(1, (byte)(buffer.bytes.Count + 2));

                ushort hcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, 8);

                buffer.setUInt16(8, hcs);

                ushort fcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count);

                buffer.pushUInt16(fcs, ByteBuffer.BeginEnd.end);
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.Begin);
                buffer.pushUInt8(0x7e, ByteBuffer.BeginEnd.end);


                string s1 = Utility.ConvertToHexStringWithout(buffer.bytes.ToArray());

                await _meter.meterProtcol.sendBytesAsync(buffer.bytes);

                var streamHeader = await _meter.meterProtcol.receiveStreamAsync(3);
                byte len = streamHeader.ToArray()[2];
                var streamPayload = await _meter.meterProtcol.receiveStreamAsync(len - 1);
                var x1 = new List<byte>();
                x1.AddRange(streamHeader.ToArray());
                x1.AddRange(streamPayload.ToArray());

                string s2 = Utility.ConvertToHexStringWithout(x1.ToArray());


            }
            catch (Exception ex)
            {

                throw;
            }
        }




        /// <summary>
        /// Always returns true and performs no exchange.
        /// </summary>
        public bool disconnect()
        {
            try
            {
                if (isEstablished == true)
                {
                    isEstablished = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true without sending anything.
        /// </summary>
        public bool sendSnrm()
        {
            try
            {

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
