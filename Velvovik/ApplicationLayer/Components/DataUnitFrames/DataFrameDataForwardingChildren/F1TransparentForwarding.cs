/*
 * F1 transparent forwarding payload of a data-forwarding frame.
 * createF1TransparentForwardingRequest fills a request with a fixed port, control word and two
 * timeout bytes around an inner content frame. toByteList writes those four bytes, then a two-byte
 * content length K, then the content. fillByBytes reads a reply laid out differently: port, K, one
 * further byte, then the inner content, which F1TransparentForwardingContent parses.
 */
using DALRETEC.Atomic.Common;
using Mbus.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Velvovik.DataLink;
using Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren.Components;

namespace Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren
{
    public class F1TransparentForwarding : DataFrameDataForwarding
    {
        public byte terminalCommunicationPortNumber { get; set; }
        public byte transparentForwardingCommunicationControlWord { get; set; }

        public byte transparentForwardingReceiveWaitMessageTimeoutTime { get; set; }
        public byte transparentForwardingReceiveWaitByteTimeout { get; set; }
        public MbusUint16 TransparentForwardingOfContentBytesK { get; set; }
        public F1TransparentForwardingContent transparentForwardingOfContent { get; set; }

        public override List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt8(terminalCommunicationPortNumber, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(transparentForwardingCommunicationControlWord, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(transparentForwardingReceiveWaitMessageTimeoutTime, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(transparentForwardingReceiveWaitByteTimeout, ByteBuffer.BeginEnd.end);
            var transparentForwardingOfContentBytes = transparentForwardingOfContent.toByteList();
            // K is recomputed from the content on every call, so toByteList also overwrites this
            // property. A count above 65535 would be truncated by the ushort cast.
            TransparentForwardingOfContentBytesK = new MbusUint16((ushort)transparentForwardingOfContentBytes.Count);
            buffer.pushBytes(TransparentForwardingOfContentBytesK.toByteList(), ByteBuffer.BeginEnd.end);
            buffer.pushBytes(transparentForwardingOfContentBytes, ByteBuffer.BeginEnd.end);

            return buffer.bytes;

        }

        
        /// <summary>
        /// Reads through its own buffer over the caller's list. The control word and timeout
        /// properties are not read here and keep their defaults.
        /// </summary>
        internal static DataFrameDataForwarding fillByBytes(List<byte> bytes)
        {
            var buffer = new ByteBuffer(bytes);
            var subM = new F1TransparentForwarding();
            subM.terminalCommunicationPortNumber = buffer.popUInt8();
            subM.TransparentForwardingOfContentBytesK = MbusUint16.fillByBytes(buffer.popBytes(2));
            // K covers this byte plus the content, so for a K of 20 the content gets the next 19
            // bytes.
            var f1 = buffer.popUInt8();
            subM.transparentForwardingOfContent = F1TransparentForwardingContent.FillByBytes(buffer.popBytes(subM.TransparentForwardingOfContentBytesK.value - 1 ));

            return subM;
        }
        public static F1TransparentForwarding createF1TransparentForwardingRequest(List<byte> dataIdentification)
        {

            var transparentForwardingOfContent = new F1TransparentForwardingContent()
            {
                DataBytes = null,
                dataIdentification = dataIdentification,
            };
            var subM = new F1TransparentForwarding();
            subM.terminalCommunicationPortNumber = 0x1F;
            subM.transparentForwardingCommunicationControlWord = 0x6B;
            subM.transparentForwardingReceiveWaitMessageTimeoutTime = 0xE4;
            subM.transparentForwardingReceiveWaitByteTimeout = 0xC8;
            subM.transparentForwardingOfContent = transparentForwardingOfContent;
            return subM;        
        }
    }
}
