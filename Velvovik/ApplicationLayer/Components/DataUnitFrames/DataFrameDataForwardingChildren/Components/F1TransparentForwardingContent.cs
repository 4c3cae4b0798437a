/*
 * Builds and parses the inner frame carried inside an F1 transparent forward. toByteList writes a
 * request made of fixed framing bytes, the identification length and bytes, a byte-sum checksum
 * and an end byte; DataBytes is not written. FillByBytes reads the reply form: it skips the fixed
 * prefix and tests the control byte for an abnormal answer. On a normal answer it splits the
 * length-counted body into four identification bytes and data.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Velvovik.DataLink;
using Mbus.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvovik.ApplicationLayer.Components.DataUnitFrames.DataFrameDataForwardingChildren.Components
{
    public class F1TransparentForwardingContent
    {
        #region FieldMembers
        public List<byte> DataBytes { get; set; }



        public List<byte> dataIdentification { get; set; }
        public SlaveResponse slaveResponse { get; set; }
        public enum SlaveResponse
        {
            SlaveCorrectAnswer = 0,
            SlaveAbnormalResponse = 1
        }
        #endregion

        #region ComputedMembers
        public string dataIdentificationStr
        {
            get
            {
                return Utility.ConvertToHexStringWithout(dataIdentification.ToArray());
            }
        }

        #endregion

        #region Functions

        public static F1TransparentForwardingContent FillByBytes(List<byte> bytes)
        {
            var subM = new F1TransparentForwardingContent();
            var buffer = new ByteBuffer(bytes);
            buffer.popUInt8();
            buffer.popBytes(6);
            buffer.popUInt8();


            var cw = buffer.popUInt8();
            // Bit 6 of the control byte, as Utility.TestBit reports it, selects an abnormal
            // answer. The rest of an abnormal reply is discarded, and DataBytes and
            // dataIdentification stay null.
            subM.slaveResponse = (SlaveResponse)(Utility.TestBit(cw, 6) ? 1 : 0);
            if(subM.slaveResponse == SlaveResponse.SlaveCorrectAnswer)
            {
                var len = buffer.popUInt8();
                var dataIdentification = buffer.popBytes(4);
                // The length byte includes the four identification bytes, so a length of 8 yields
                // 4 identification bytes and 4 data bytes.
                var dataBytes = buffer.popBytes(len - 4);
                // The two bytes after the data are popped without being checked.
                buffer.popUInt8();
                buffer.popUInt8();
                subM.DataBytes = dataBytes;
                subM.dataIdentification = dataIdentification;
            }
            else
            {
                buffer.popBytes(buffer.length);
            }

            if(buffer.length > 0)
            {
                throw new Exception("buffer length dor data problem");
            }
            return subM;
        }
        #endregion

        #region FrameFormat
        public virtual List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushUInt8(0x68, ByteBuffer.BeginEnd.end);
            buffer.pushBytes(new List<byte>(new byte[] { 0x11, 0x11, 0x11, 0x11, 0x11, 0x11 }), ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(0x68, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(0x11, ByteBuffer.BeginEnd.end);
            buffer.pushUInt8((byte)dataIdentification.Count, ByteBuffer.BeginEnd.end);
            buffer.pushBytes(dataIdentification, ByteBuffer.BeginEnd.end);
            // The checksum is the byte sum, modulo 256, of everything pushed so far, including the
            // leading 0x68.
            buffer.pushUInt8(DataLinkFrameFormat.calculateChecksum(buffer), ByteBuffer.BeginEnd.end);
            buffer.pushUInt8(0x16, ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }

        #endregion
    }
}
