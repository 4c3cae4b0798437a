/*
 * Models a confirmed-service error APDU and decodes it from bytes. FillByBytes treats byte 0 as
 * the tag and byte 1 as the service that failed. Everything from byte 2 onward goes to
 * ServiceError for decoding.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class ConfirmedServiceError : XDLMS_APDU
    {
        public override TAG tag
        {
            get
            {
                return TAG.ConfirmedServiceError;
            }
        }
        public override Contracts.Enums.APDU_TAG apduTAG
        {
            get
            {
                return Contracts.Enums.APDU_TAG.confirmedServiceError;
            }
        }

        /// <summary>
        /// Each value equals the byte on the wire. A byte outside this set still casts without
        /// error and gives an unnamed enum value.
        /// </summary>
        public enum ConfirmedServiceErrorEnum
        {
            initiateError = 0x01,
            getStatus = 0x02,
            getNameList = 0x03,
            getVariableAttribute = 0x04,
            read = 0x05,
            write = 0x06,
            getDataSetAttribute = 0x07,
            getTIAttribute = 0x08,
            changeScope = 0x09,
            start = 0x0a,
            stop = 0x0b,
            resume = 0x0c,
            makeUsable = 0x0d,
            initiateLoad = 0x0e,
            loadSegment = 0x0f,
            terminateLoad = 0x10,
            initiateUpLoad = 0x11,
            upLoadSegment = 0x12,
            terminateUpLoad = 0x13
        };

        public ServiceError serviceError { get; set; }

        public ConfirmedServiceErrorEnum confirmedServiceErrorEnum { get; set; }

        public ConfirmedServiceError()
        {
            serviceError = new ServiceError();
        }

        /// <summary>
        /// Needs at least two bytes, or the indexing throws; with exactly two, ServiceError gets an
        /// empty list. Example: if byte 1 is 0x06, the failed service is write.
        /// </summary>
        public static ConfirmedServiceError FillByBytes(List<byte> bytes)
        {
            ConfirmedServiceError confSerr = new ConfirmedServiceError();
            confSerr.confirmedServiceErrorEnum = (ConfirmedServiceErrorEnum)bytes[1];
            confSerr.serviceError = ServiceError.FillByBytes(bytes.GetRange(2, bytes.Count - 2));
            return confSerr;
        }
    }
}
