/*
 * Decodes the server's initiate response into the negotiated protocol version, conformance,
 * maximum receive PDU size, quality of service and VAA name. FillByBytes reads fixed offsets, and
 * every field after the QoS flag moves one place later when the flag is set.
 */
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using System.Collections.Generic;
using System.Linq;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class InitiateResponse : XDLMS_APDU
    {
        public sbyte NegotiatedQualityOfService { get; set; }
        public byte NegotiatedDlmsVersionNumber { get; set; }
        public Conformance NegotiatedConformance { get; set; }
        public ushort ServerMaxReceivePduSize { get; set; }
        public ObjectName VaaName { get; set; }

        public override TAG tag
        {
            get
            {
                return TAG.InitiateResponse;
            }
        }
        public override APDU_TAG apduTAG
        {
            get
            {
                return  APDU_TAG.initiateResponse;
            }
        }

        public InitiateResponse()
        {
            NegotiatedConformance = new Conformance();
            VaaName = new ObjectName();
        }

        /// <summary>
        /// Reads fixed offsets: bytes[1] QoS presence flag (QoS value in [2] when set), [2] version, [7..9] conformance, [10..11] big-endian
        /// max PDU size, then VAA name from [12]; offsets after the flag shift by one when QoS is present.
        /// </summary>
        public static InitiateResponse FillByBytes(List<byte> bytes)
        {
            InitiateResponse init = new InitiateResponse();
            //negotiatedQuailtyOfService
            int offset = 0;
            // Any non-zero flag counts as present. When the flag is zero,
            // NegotiatedQualityOfService stays 0.
            if (bytes[1] != 0x00)
            {
                init.NegotiatedQualityOfService = (sbyte)bytes[2];
                offset = 1;
                
            }

            init.NegotiatedDlmsVersionNumber = bytes[2 + offset];
            init.NegotiatedConformance = Conformance.FillByBytes(bytes.GetRange(7 + offset, 3));

            // The two-byte size arrives big-endian and is reversed for BitConverter on a
            // little-endian machine. For example, bytes 04 00 become the array 00 04, which reads
            // as 1024.
            var valueBytes = bytes.GetRange(10 + offset, 2);
            valueBytes.Reverse();
            init.ServerMaxReceivePduSize = System.BitConverter.ToUInt16(valueBytes.ToArray(), 0);
            // The VAA name takes every byte from 12 + offset to the end. Shorter input makes
            // GetRange throw.
            init.VaaName = ObjectName.FillByBytes(bytes.GetRange(12 + offset, bytes.Count - 12 - offset));

            return init;
        }
    }
}
