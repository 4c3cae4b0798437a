/*
 * Represents one meter on an accepted socket and runs the frame exchange with it. Incoming frames
 * are read in two steps: a fixed six-byte header, then the rest, sized from the length inside that
 * header. Any link interface detection frame is confirmed as soon as it arrives. A request is sent
 * as a data forwarding frame addressed by the logical device name. Packets are then read until a
 * data forwarding answer with the matching data identification arrives, resending when none comes.
 * All bytes pass through SolnevikConnectionManager, whose failures reach the disposing
 * disconnection mechanism.
 */
using Solnevik.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Hes.Models;
using System.Threading;
using Contracts;
using System.Threading.Tasks;
using System.Net.Sockets;
using DALRETEC.Atomic.Common.LockingClasses;
using Velvovik.ApplicationLayer.ApplicationLayerFrameChildren;
using Hes.Models.MeterDisconnectionMechanisms;
using Hes.Models.TransportLayers;
using Dlt645;
using Velvovik.DataLink;
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren.Components;
using static Velvovik.ApplicationLayer.ApplicationLayerFrame;

namespace Solnevik.Core
{
    /// <summary>
    /// A meter reached over an accepted TCP socket. All frame traffic goes through
    /// SolnevikConnectionManager so that transport failures reach the disconnection mechanism.
    /// </summary>
    public class SolnevikMeter : BaseMeter
    {
        public const int DATA_IDENTIFICATION_LENGTH = 4;
        protected DataLinkFrameBuilder dataLinkFrameBuilder;
        protected IDisconnectionMechanism DisconnectionMechanism;
        protected SolnevikConnectionManager SolnevikConnectionManager;


        public const int RETRY_ON_SEND = 5;
        public const int RETRY_DATA_LINK_INTERFACE_DETECTION = 2;
        /// <summary>
        /// One permit per meter instance, so state machines that take this meter's lock run their
        /// exchanges one at a time.
        /// </summary>
        protected readonly SemaphoreSlim _mutex = new SemaphoreSlim(1);
        public SolnevikMeter(Socket metersocket)
        {
            ConManager = new TcpListenerConnectionManager(metersocket, readTimeOut);
            SolnevikConnectionManager = new SolnevikConnectionManager(this);
            // The password form is set to Ascii for this meter type.
            meterInfo = new MeterInformationManager() { asciiOrHexLls = MeterInformationManager.AsciiOrHexLls.Ascii };
            dataLinkFrameBuilder = new DataLinkFrameBuilder();
            DisconnectionMechanism = new DisposingMechanism(this);
            isItaRegisterableMeter = true;
        }
        public override Tuple<bool, ILockingClass> checkWhetherMeterNeedToBeLocked()
        {
            // Always asks for the lock; each call wraps the same semaphore in a new locking class.
            return new Tuple<bool, ILockingClass>(true, new SemaphoreSlimLockingClass(_mutex));
        }
        public async Task<DataLinkFrameFormat> getPacket()
        {
            ByteBuffer byteBuffer = new ByteBuffer();
            int len = await readTillLength(byteBuffer);
            await readRemainingData(byteBuffer, len);

            DataLinkFrameFormat DLMSFrameFormat = DataLinkFrameFormat.fillByBytes(byteBuffer.bytes);
            // Link interface detection frames are answered here with bit 4 of the frame sequence
            // field cleared, and they are still returned to the caller.
            if (DLMSFrameFormat.applicationLayer.afn == Afn.LinkInterfaceDetection)
            {
                await sendConfirmPacket(DLMSFrameFormat.address, Utility.ClearBit(DLMSFrameFormat.applicationLayer.frameSequenceField, 4));
            }
            return DLMSFrameFormat;
        }

        public async Task sendConfirmPacket(string address, byte frameSequence)
        {
            DataLinkFrameFormat toBeSendFrame = dataLinkFrameBuilder.createConfirmationDenial(address, frameSequence);
            List<byte> bytes = toBeSendFrame.toByteList();
            await SolnevikConnectionManager.SendBytes(bytes);
        }
        public async Task sendDataForwardingPacket(SolnevikUriReading uriReading)
        {
            DataLinkFrameFormat toBeSendFrame = dataLinkFrameBuilder.createDataForwarding(LogicalDeviceName.DeviceName,
                uriReading.DataIdentificationBytes, meterInfo.LlsPassword);
            List<byte> bytes = toBeSendFrame.toByteList();
            await SolnevikConnectionManager.SendBytes(bytes);
        }
        async Task<int> readTillLength(ByteBuffer byteBuffer)
        {
            byte[] header = (await SolnevikConnectionManager.ReadBytes(6)).ToArray();
            // The length sits in header bytes 3 and 4. Example: if it gives 12, then 14 more bytes
            // are read, making a 20-byte frame.
            int len = DataLinkFrameFormat.extractLength(new List<byte> { header[3], header[4] });
            byteBuffer.pushBytes(header.ToList(), ByteBuffer.BeginEnd.Begin);
            return len + 2;
        }
        async Task readRemainingData(ByteBuffer byteBuffer, int len)
        {
            byte[] remainingData = (await SolnevikConnectionManager.ReadBytes(len)).ToArray();
            byteBuffer.pushBytes(remainingData.ToList(), ByteBuffer.BeginEnd.end);
        }

        public override async Task<DALRETEC.Atomic.Common.Specifications.Base.Meter.COSEMLogicalDeviceName> GetMrid()
        {
            DataLinkFrameFormat HDLCFrameFormat = await getPacket();
            // The meter's identity is taken from the address of the first frame it sends.
            LogicalDeviceName = new DALRETEC.Atomic.Common.Specifications.Base.Meter.COSEMLogicalDeviceName(HDLCFrameFormat.address);
            return LogicalDeviceName;
        }
        public virtual byte MaxRetryCountAsync
        {
            get
            {
                return ConfigurableConsts.MaxRetryCountAsync;
            }
        }
        public async Task<DataForwarding> sendAndReceiveDataForwardingPacket(SolnevikUriReading toSendReading)
        {
            // The counter starts at -1, so the first send makes it 0. The outer loop sends for
            // counts 0 through 5, which is at most six sends, and returns null if the sixth send
            // also gets no answer.
            int tryOnSend = -1;
            string requestIdentifier = Utility.ConvertToHexStringWithout(toSendReading.DataIdentificationBytes.ToArray());
            string responseIdentifier = string.Empty;
            DataForwarding response;
            do
            {
                tryOnSend += 1;
                await sendDataForwardingPacket(toSendReading);
                do
                {
                    response = await getDataForwardingPacket(toSendReading);
                    // A response for a different identification is dropped and another packet is
                    // read without resending. On the last send, the first response is kept
                    // whatever its identification.
                    if (response != null)
                    {
                        var content = ((F1TransparentForwarding)response.dataFrameDataForwarding).transparentForwardingOfContent;
                        // An abnormal response carries no data identification; it answers this request.
                        responseIdentifier = content.slaveResponse == F1TransparentForwardingContent.SlaveResponse.SlaveAbnormalResponse ? requestIdentifier : content.dataIdentificationStr;
                    }
                }
                while ((response != null) && tryOnSend < RETRY_ON_SEND && responseIdentifier != requestIdentifier);
            }
            while (response == null && tryOnSend < RETRY_ON_SEND);
            return response;
        }
        async Task<DataForwarding> getDataForwardingPacket(SolnevikUriReading toSendReading)
        {
            // Reads at most three packets and stops early at the first data forwarding frame. It
            // returns null when none of them is one, which makes the caller resend.
            int tryOnLinkInterfaceDetection = -1;
            DataLinkFrameFormat packet;
            do
            {
                tryOnLinkInterfaceDetection += 1;
                packet = await getPacket();
            } while ((packet.applicationLayer.afn != Afn.DataForwarding)
            && (tryOnLinkInterfaceDetection < RETRY_DATA_LINK_INTERFACE_DETECTION));

            if (packet.applicationLayer.afn == Afn.DataForwarding)
            {
                return (DataForwarding)packet.applicationLayer;
            }
            else
            {
                return null;
            }
        }
        public override void onDisconnect()
        {
            DisconnectionMechanism.onDisconnect();
        }
        public override void onTimeOut()
        {
            DisconnectionMechanism.onTimeOut();
        }
        public override void Dispose()
        {
            // Closes the socket connection when one exists.
            if (ConManager != null)
            {
                ConManager.killTheConnections();
            }
        }
    }
}
