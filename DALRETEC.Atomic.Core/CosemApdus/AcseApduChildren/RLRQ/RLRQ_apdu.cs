/*
 * Encodes a release request as a 0x62 tag, a length, a three-byte reason field and, optionally,
 * the association user information. Both encoders build the reason and the user information in
 * separate buffers, so their byte counts are known when the length is written. The two encoders
 * differ only in whether the user information encodes itself or wraps initiate bytes supplied by
 * the caller.
 */
using System;
using System.Collections.Generic;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRQ
{
    public class RLRQ_apdu : ACSE_APDU
    {
        /// <summary>
        /// Values are written as the reason byte, so they must stay within one byte.
        /// </summary>
        public enum ReleaseRequestReason
        {
            normal = 0,
            urgent = 1,
            userDefined = 30
        }

        /// <summary>
        /// The constructor sets this to normal, so a request built without changing it asks for a
        /// normal release.
        /// </summary>
        public ReleaseRequestReason releaseRequestReason { get; set; }

        /// <summary>
        /// This is null by default, and then the parameterless encoder emits only the tag, the
        /// length and the reason.
        /// </summary>
        public UserInformationAARQ userInformation { get; set; }

        public override TAG tag
        {
            get { return TAG.RLRQ_apdu; }
        }

        public RLRQ_apdu()
        {
            releaseRequestReason = ReleaseRequestReason.normal;
        }

        /// <summary>
        /// The length counts the reason field plus the optional user information. With no user
        /// information it is 3.
        /// </summary>
        public override List<byte> toByteList()
        {
            ByteBuffer bb = new ByteBuffer();

            bb.pushUInt8(0x62, ByteBuffer.BeginEnd.end);
            
            // The reason field is built apart from bb so that its byte count, 3 here, can feed the
            // length.
            ByteBuffer bb1 = new ByteBuffer();
            bb1.pushUInt8(0x80, ByteBuffer.BeginEnd.end);
            bb1.pushUInt8(0x01, ByteBuffer.BeginEnd.end);
            bb1.pushEnum(releaseRequestReason, ByteBuffer.BeginEnd.end);
            bb.pushBytes(bb1.bytes, ByteBuffer.BeginEnd.end);

            ByteBuffer bb2 = new ByteBuffer();

            // This one check controls both whether the user information is emitted and whether it
            // is counted. When it is skipped, bb2 stays empty and adds nothing to the length.
            if (userInformation != null)
            {
                bb2.pushBytes(userInformation.ToByteList(), ByteBuffer.BeginEnd.end);
                bb.pushBytes(bb2.bytes, ByteBuffer.BeginEnd.end);
            }

            // Convert.ToByte throws an OverflowException when the combined count is above 255, so
            // oversized user information fails here instead of producing a wrapped length.
            bb.pushUInt8(0x01, Convert.ToByte(bb1.bytes.Count+bb2.bytes.Count));
            return bb.bytes;
        }
        /// <summary>
        /// A non-null initiateReqBytes needs userInformation to be set as well, because it supplies
        /// the wrapper.
        /// </summary>
        public virtual List<byte> toByteList(List<byte> initiateReqBytes)
        {
            ByteBuffer bb = new ByteBuffer();

            bb.pushUInt8(0x62, ByteBuffer.BeginEnd.end);
            
            ByteBuffer bb1 = new ByteBuffer();
            bb1.pushUInt8(0x80, ByteBuffer.BeginEnd.end);
            bb1.pushUInt8(0x01, ByteBuffer.BeginEnd.end);
            bb1.pushEnum(releaseRequestReason, ByteBuffer.BeginEnd.end);
            bb.pushBytes(bb1.bytes, ByteBuffer.BeginEnd.end);

            ByteBuffer bb2 = new ByteBuffer();

            // The test here is on initiateReqBytes, not userInformation, so a null argument drops
            // the user information even when that property is set.
            if (initiateReqBytes != null)
            {
                bb2.pushBytes(userInformation.ToByteList(initiateReqBytes), ByteBuffer.BeginEnd.end);
                bb.pushBytes(bb2.bytes, ByteBuffer.BeginEnd.end);
            }

            bb.pushUInt8(0x01, Convert.ToByte(bb1.bytes.Count+bb2.bytes.Count));
            return bb.bytes;
        }
    }
}
