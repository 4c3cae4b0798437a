using Contracts;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.HeartBits;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols
{
    /// <summary>
    /// Carries APDUs over the DLMS TCP wrapper: every packet is preceded by the meter's wrapper
    /// header (version, source wPort, destination wPort, payload length).
    /// </summary>
    public class WrapperBased : IMeterProtocol
    {
        public WrapperBased(DlmsCosemMeter meter)
        {
            _meter = meter;
            ConManager = meter.ConManager;
        }

        public override async Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket)
        {
            try
            {
                await SendPacketAsync(sendingPacket);
                return await GetCorrectPacketAsync(sendingPacket, _meter.GettingCorrectPacketRetryCount);
            }
            catch (Exception ex)
            {
                onCommunicationProblem(ex);
                throw;
            }
        }
        public override APDU SendAndReceivePacket(APDU sendingPacket)
        {
            try
            {
                SendPacket(sendingPacket);
                return GetCorrectPacket(sendingPacket, _meter.GettingCorrectPacketRetryCount);
            }
            catch (Exception ex)
            {
                onCommunicationProblem(ex);
                throw;
            }
        }
        /// <summary>
        /// Matched on message text, as the connections word them; the exception is rethrown by
        /// the caller either way.
        /// </summary>
        private void onCommunicationProblem(Exception ex)
        {
            if (ex.Message.Contains("Meter has been Disconnected"))
            {
                _meter.onDisconnect();
            }
            if (ex.Message.Contains("Time Out"))
            {
                _meter.onTimeOut();
            }
        }

        public override async Task SendPacketAsync(APDU sendingPacket)
        {
            List<byte> sendingBytes = framed(sendingPacket, out string hex);
            await sendBytesAsync(sendingBytes);
            logSending(sendingPacket, hex);
        }
        public virtual void SendPacket(APDU sendingPacket)
        {
            List<byte> sendingBytes = framed(sendingPacket, out string hex);
            sendBytes(sendingBytes);
            logSending(sendingPacket, hex);
        }
        /// <summary>
        /// The meter's wrapper header followed by the packet's bytes; hex has the same layout as
        /// received frames are logged in: wrapper | packet.
        /// </summary>
        private List<byte> framed(APDU sendingPacket, out string hex)
        {
            List<byte> apduBytes = new CommandMaker(_meter).GetByteList(sendingPacket);
            List<byte> wrapperBytes = _meter.Wrapper.toByteList((ushort)apduBytes.Count);
            hex = Utility.ConvertToHexStringWithout(wrapperBytes.ToArray()) + " | " + Utility.ConvertToHexStringWithout(apduBytes.ToArray());
            List<byte> sendingBytes = new List<byte>(wrapperBytes);
            sendingBytes.AddRange(apduBytes);
            return sendingBytes;
        }

        #region wrapper
        /// <summary>
        /// Reads one wrapper header and returns it with its hex for the log.
        /// </summary>
        public virtual async Task<Tuple<Wrapper, string>> readWrapperAsync()
        {
            return await Wrapper.readWrapperAsync(this);
        }
        public virtual Tuple<Wrapper, string> readWrapper()
        {
            return Wrapper.readWrapperAsync(this).GetAwaiter().GetResult();
        }

        /// <summary>
        /// A wrapper with no payload carries no APDU. Children that give such a wrapper a meaning
        /// return the packet it stands for; null means it is passed over and the next wrapper is
        /// read.
        /// </summary>
        protected virtual APDU onControlWrapper(Wrapper wrapper)
        {
            return null;
        }

        /// <summary>
        /// Reads wrappers until one carries a payload or stands for a packet. Heartbeats of the
        /// meter's vendor are recognised on the header and consumed here, so they never reach the
        /// APDU reader. Returns either the payload or the packet a control wrapper stands for.
        /// </summary>
        private async Task<Tuple<List<byte>, APDU>> receiveWrappedAsync()
        {
            while (true)
            {
                Tuple<Wrapper, string> wrapper = await readWrapperAsync();
                IHeartBit heartBit = new HeartBitFactory().createheartBit(_meter, this);
                if (await heartBit.recognizeAndSkip(wrapper.Item1, ConManager))
                {
                    continue;
                }
                if (wrapper.Item1.length == 0)
                {
                    logReceiving(wrapper.Item2);
                    APDU controlPacket = onControlWrapper(wrapper.Item1);
                    if (controlPacket != null)
                    {
                        return new Tuple<List<byte>, APDU>(null, controlPacket);
                    }
                    continue;
                }
                List<byte> payload = await receiveByteListAsync(wrapper.Item1.length);
                logReceiving(wrapper.Item2, Utility.ConvertToHexStringWithout(payload.ToArray()));
                return new Tuple<List<byte>, APDU>(payload, null);
            }
        }
        private Tuple<List<byte>, APDU> receiveWrapped()
        {
            while (true)
            {
                Tuple<Wrapper, string> wrapper = readWrapper();
                IHeartBit heartBit = new HeartBitFactory().createheartBit(_meter, this);
                if (heartBit.recognizeAndSkip(wrapper.Item1, ConManager).GetAwaiter().GetResult())
                {
                    continue;
                }
                if (wrapper.Item1.length == 0)
                {
                    logReceiving(wrapper.Item2);
                    APDU controlPacket = onControlWrapper(wrapper.Item1);
                    if (controlPacket != null)
                    {
                        return new Tuple<List<byte>, APDU>(null, controlPacket);
                    }
                    continue;
                }
                List<byte> payload = receiveByteList(wrapper.Item1.length);
                logReceiving(wrapper.Item2, Utility.ConvertToHexStringWithout(payload.ToArray()));
                return new Tuple<List<byte>, APDU>(payload, null);
            }
        }
        #endregion

        #region receiving
        /// <summary>
        /// Every packet is returned, notifications included; picking the answer to a request is
        /// left to GetCorrectPacket.
        /// </summary>
        public override async Task<APDU> GetPacketAsync()
        {
            var received = await receiveWrappedAsync();
            if (received.Item2 != null)
            {
                return received.Item2;
            }
            return await new CommandReader(new MemoryStream(received.Item1.ToArray())).read_APDU(_meter);
        }
        public override APDU GetPacket()
        {
            var received = receiveWrapped();
            if (received.Item2 != null)
            {
                return received.Item2;
            }
            return new CommandReader(new MemoryStream(received.Item1.ToArray())).read_APDU(_meter).GetAwaiter().GetResult();
        }

        public override async Task<APDU> GetSpecificTypePacketAsync(string packetType)
        {
            var received = await receiveWrappedAsync();
            if (received.Item2 != null)
            {
                throw new Exception("Control wrapper received instead of " + packetType);
            }
            return readSpecificTypePacket(packetType, received.Item1);
        }
        #endregion
    }
}
