/*
 * Exchanges APDUs with a meter over HDLC. Each exchange makes sure the HDLC connection is
 * established, wraps the encoded APDU in an information frame, sends it through the meter's
 * protocol object, and waits for the matching reply. Disconnect and time-out failures are
 * recognised by message text, reported to the meter, and rethrown. Incoming bursts are read
 * through the same HdlcConnection.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebApiBackEnd;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols
{
    class HdlcBased : IMeterProtocol
    {
        private HdlcConnection hdlcConnection;
        public HdlcBased(DlmsCosemMeter meter)
        {
            _meter = meter;
            this.hdlcConnection = new HdlcConnection(_meter);
            ConManager = meter.ConManager;
        }

        /// <summary>
        /// Waits for a reply that matches sendingPacket, passing the meter's
        /// GettingCorrectPacketRetryCount to that wait.
        /// </summary>
        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            try
            {
                await hdlcConnection.establish();
                await SendPacketAsync(sendingPacket);
                APDU recevingApdu = await GetCorrectPacketAsync(sendingPacket, _meter.GettingCorrectPacketRetryCount);
                return recevingApdu;
            }
            catch (Exception ex)
            {

                // Checks are by substring, so one message could trigger both callbacks; the
                // original exception is rethrown after them.
                if (ex.Message.Contains("Meter has been Disconnected"))
                {
                    _meter.onDisconnect();
                }

                if (ex.Message.Contains("Time Out"))
                {
                    _meter.onTimeOut();
                }
                throw;
            }
        }

        public override async Task SendPacketAsync(APDU sendingPacket)
        {
            try
            {
                List<byte> withOutHeaderTrailers = new CommandMaker(_meter).GetByteList(sendingPacket);
                List<byte> sendingBytes = hdlcConnection.informationFrame(withOutHeaderTrailers);
                await this._meter.meterProtcol.sendBytesAsync(sendingBytes);
                // Logged only after the bytes went out, so a failed send leaves no sending log
                // here.
                logSending(sendingPacket, Utility.ConvertToHexStringWithout(sendingBytes.ToArray()));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// What one burst stands for over HDLC: the information of the meter's next frame, without
        /// its MAC and LLC headers.
        /// </summary>
        public override async Task<List<byte>> receiveByteListAsync()
        {
            return await hdlcConnection.receiveInformationAsync();
        }
    }
}
