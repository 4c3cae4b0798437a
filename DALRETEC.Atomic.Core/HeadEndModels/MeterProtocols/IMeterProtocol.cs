using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models.TransportLayers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols
{
    /// <summary>
    /// Application layer of one meter: frames APDUs onto the meter's connection and reads them
    /// back. The send and send-and-receive steps depend on the framing; the byte-level reads,
    /// response matching and hex logging are shared by every framing.
    /// </summary>
    public abstract class IMeterProtocol
    {
        protected DlmsCosemMeter _meter;
        private bool logsMuted = false;

        /// <summary>
        /// Copied from the meter when the protocol is built; it may be replaced afterwards, for
        /// example by a connection that replays bytes already received.
        /// </summary>
        public IConnectionManager ConManager { get; set; }

        #region packets
        public abstract Task<APDU> SendAndReceivePacketAsync(APDU sendingPacket);

        /// <summary>
        /// Blocks on the async exchange. GetResult is used instead of Result so the original
        /// exception, whose message callers test, is thrown rather than an AggregateException.
        /// </summary>
        public virtual APDU SendAndReceivePacket(APDU sendingPacket)
        {
            return SendAndReceivePacketAsync(sendingPacket).GetAwaiter().GetResult();
        }

        public abstract Task SendPacketAsync(APDU sendingPacket);

        /// <summary>
        /// Without framing, one burst of received bytes is taken as one APDU.
        /// </summary>
        public virtual async Task<APDU> GetPacketAsync()
        {
            List<byte> bytes = await receiveByteListAsync();
            logReceiving(string.Empty, Utility.ConvertToHexStringWithout(bytes.ToArray()));
            return await new CommandReader(new MemoryStream(bytes.ToArray())).read_APDU(_meter);
        }
        public virtual APDU GetPacket()
        {
            List<byte> bytes = receiveByteList();
            logReceiving(string.Empty, Utility.ConvertToHexStringWithout(bytes.ToArray()));
            return new CommandReader(new MemoryStream(bytes.ToArray())).read_APDU(_meter).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads one packet that must be of the named type. It is parsed by that type's own
        /// reader, so a block transfer is returned as it is instead of starting a new transfer.
        /// </summary>
        public virtual async Task<APDU> GetSpecificTypePacketAsync(string packetType)
        {
            List<byte> bytes = await receiveByteListAsync();
            logReceiving(string.Empty, Utility.ConvertToHexStringWithout(bytes.ToArray()));
            return readSpecificTypePacket(packetType, bytes);
        }
        protected virtual APDU readSpecificTypePacket(string packetType, List<byte> bytes)
        {
            switch (packetType)
            {
                case "GENERAL_BLOCK_TRANSFER":
                    return new CommandReader(new MemoryStream(bytes.ToArray())).readGeneralBlockTransfer();
                default:
                    throw new Exception("Unknown packet type " + packetType);
            }
        }

        /// <summary>
        /// Reads packets until one answers sendingPacket, at most retryCount reads and always at
        /// least one. Packets the meter lists in skippingApdus are passed over; any other packet
        /// answers when it is of the same kind (get, set, action, association...) and carries the
        /// same invoke id. Checking the invoke id also frees it in the meter's manager. An
        /// exception response makes the meter drop its association, which throws.
        /// </summary>
        public virtual async Task<APDU> GetCorrectPacketAsync(APDU sendingPacket, int retryCount)
        {
            int tries = 0;
            do
            {
                APDU receivedPacket = await GetPacketAsync();
                if (receivedPacket is ExceptionResponse)
                {
                    await _meter.ExceptionResponseReceived(sendingPacket);
                }
                if (isCorrectPacket(sendingPacket, receivedPacket))
                {
                    return receivedPacket;
                }
            }
            while (++tries < retryCount);
            throw new Exception("Correct Packet Not Received");
        }
        public virtual APDU GetCorrectPacket(APDU sendingPacket, int retryCount)
        {
            int tries = 0;
            do
            {
                APDU receivedPacket = GetPacket();
                if (receivedPacket is ExceptionResponse)
                {
                    _meter.ExceptionResponseReceived(sendingPacket).GetAwaiter().GetResult();
                }
                if (isCorrectPacket(sendingPacket, receivedPacket))
                {
                    return receivedPacket;
                }
            }
            while (++tries < retryCount);
            throw new Exception("Correct Packet Not Received");
        }
        protected virtual bool isCorrectPacket(APDU sendingPacket, APDU receivedPacket)
        {
            if (receivedPacket == null || _meter.skippingApdus().Contains(receivedPacket.apduTAG))
            {
                return false;
            }
            // The invoke id is checked first so that a late answer to another request still frees
            // its id.
            bool sameInvokeId = _meter.invokeIdManager != null
                ? _meter.invokeIdManager.CheckInvokeID(sendingPacket, receivedPacket)
                : InvokeIdManager.getInvokeID(sendingPacket) == InvokeIdManager.getInvokeID(receivedPacket);
            return sameInvokeId && APDU.getType(sendingPacket) == APDU.getType(receivedPacket);
        }
        #endregion

        #region bytes
        public virtual async Task sendBytesAsync(List<byte> bytes)
        {
            await ConManager.SendBytesAsync(bytes);
        }
        public virtual void sendBytes(List<byte> bytes)
        {
            ConManager.SendBytes(bytes);
        }

        /// <summary>
        /// Reads exactly len bytes.
        /// </summary>
        public virtual async Task<MemoryStream> ReadBytesAsync(int len)
        {
            return await ConManager.ReadBytesAsync(len);
        }

        /// <summary>
        /// The streams returned are rewound, whatever the connection left.
        /// </summary>
        public virtual async Task<MemoryStream> receiveStreamAsync(int len)
        {
            MemoryStream stream = await ReadBytesAsync(len);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        /// <summary>
        /// Reads whatever arrives in one burst.
        /// </summary>
        public virtual async Task<MemoryStream> receiveStreamAsync()
        {
            MemoryStream stream = await ConManager.ReadBytesAsync();
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        public virtual MemoryStream receiveStream(int len)
        {
            MemoryStream stream = ConManager.ReadBytes(len);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        public virtual MemoryStream receiveStream()
        {
            MemoryStream stream = ConManager.ReadBytes();
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
        public virtual async Task<List<byte>> receiveByteListAsync(int len)
        {
            return (await receiveStreamAsync(len)).ToArray().ToList();
        }
        public virtual async Task<List<byte>> receiveByteListAsync()
        {
            return (await receiveStreamAsync()).ToArray().ToList();
        }
        public virtual List<byte> receiveByteList(int len)
        {
            return receiveStream(len).ToArray().ToList();
        }
        public virtual List<byte> receiveByteList()
        {
            return receiveStream().ToArray().ToList();
        }
        public virtual async Task<byte[]> receiveByteArrayAsync(int len)
        {
            return (await receiveStreamAsync(len)).ToArray();
        }

        /// <summary>
        /// Hex of what the connection had received when its last read failed; empty otherwise.
        /// </summary>
        public virtual string errorReceivedBytesString()
        {
            return ConManager.errorReceivedBytesString();
        }
        #endregion

        #region logs
        /// <summary>
        /// Frames go to the meter hex log only while hex logging is enabled and this protocol is
        /// not muted.
        /// </summary>
        public virtual void logSending(APDU sendingPacket, string hex)
        {
            if (logsMuted || !ConfigurableConsts.HexLogEnabled) return;
            DB_Logger.AddToMeterHexLog(CommandMaker.toMeterHex(sendingPacket, hex, true, meterName(), ConManager.meterAddress()));
        }
        /// <summary>
        /// hexWrapper is the framing read before the packet and may be empty; a frame with no
        /// packet is logged as a control PDU.
        /// </summary>
        public virtual void logReceiving(string hexWrapper, string hexPacket = "")
        {
            if (logsMuted || !ConfigurableConsts.HexLogEnabled) return;
            DB_Logger.AddToMeterHexLog(CommandHex.toMeterHex(hexWrapper, hexPacket, false, meterName(), ConManager.meterAddress()));
        }
        private string meterName()
        {
            return _meter == null || _meter.LogicalDeviceName == null ? null : _meter.LogicalDeviceName.DeviceName;
        }
        public virtual void muteLogs()
        {
            logsMuted = true;
        }
        public virtual void unMuteLogs()
        {
            logsMuted = false;
        }
        #endregion
    }
}
