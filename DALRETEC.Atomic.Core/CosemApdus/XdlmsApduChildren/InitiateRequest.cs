using System;
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using Contracts;
using static Contracts.Enums;
using ParsersAndDecoders;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    /// <summary>
    /// xDLMS initiate request proposing version, conformance and receive PDU size when an
    /// association starts.
    /// </summary>
    public class InitiateRequest : XDLMS_APDU
    {
        public List<byte> DedicatedKey;
        
        public InitiateRequest() { }
        public override APDU_TAG apduTAG
        {
            get
            {
                return APDU_TAG.initiateRequest;
            }
        }
        public override TAG tag
        {
            get
            {
                return TAG.InitiateRequest;
            }
        }
        /// <summary>
        /// this constructior used to generate InitiateRequest to be sent to the meter 
        /// </summary>
        /// <param name="dedicatedKey"></param>
        /// <param name="responseAllowed"></param>
        /// <param name="proposedQualityOfService"></param>
        /// <param name="proposedDLMS_VersionNum"></param>
        /// <param name="proposedConformance"></param>
        /// <param name="clientMaxReceivePduSize"></param>
        public InitiateRequest(byte proposedDLMS_VersionNum, Conformance proposedConformance, UInt16 clientMaxReceivePduSize, List<byte> dedicatedKey = null, bool responseAllowed = false, Nullable<sbyte> proposedQualityOfService = null)
        {
            ProtocolVersion = proposedDLMS_VersionNum;
            Conformance = proposedConformance;
            ClientMaxReceivePduSize = clientMaxReceivePduSize;
            DedicatedKey = dedicatedKey;
            this.responseAllowed = responseAllowed;
            ProposedQualityOfService = proposedQualityOfService;
        }

        public byte ProtocolVersion { get; set; }
        public Conformance Conformance { get; set; }
        public UInt16 ClientMaxReceivePduSize { get; set; }
        public Nullable<sbyte> ProposedQualityOfService { get; set; }
        public bool responseAllowed { get; set; }


        /// <summary>
        /// Order: tag, dedicated key, response-allowed, quality of service, version, conformance
        /// header and bits, then max PDU size.
        /// </summary>
        public override List<byte> toByteList()
        {
            List<byte> s = new List<byte>();
            s.Add((byte)apduTAG);
            // With no key this is one 0x00 byte meaning absent; otherwise 0x01, a one-byte length,
            // then the key.
            s.AddRange(DedicatedToByteList(DedicatedKey));

            // response TLV
            if (!responseAllowed)
                s.Add(0x00);// response Allowed default value TRUE (1)
            else
                s.AddRange(new byte[] { 0x01, 0xFF });

            //optional proposed quality of service : quality of service is defined in part 1 but for this edition 1 is to be used.
            if (!ProposedQualityOfService.HasValue)
                s.Add(0x00);
            else
                s.AddRange(new byte[] { 0x01, (byte)ProposedQualityOfService });

            s.Add(ProtocolVersion);
            // TAG " 0x5F1F0400" followed by lenngh 0x04 followed by the value which is 4 bytes
            s.AddRange(new List<byte>(new byte[]
            {
                0x5F,0x1F,0x04,0x00
            }));
            s.AddRange(Conformance.ToByteList());

            var v = BitConverter.GetBytes(ClientMaxReceivePduSize);
            // Reversed to put the size big-endian on little-endian hardware; for example 1024 is
            // sent as 04 00.
            s.AddRange(v.Reverse());
            return s;

        }
        public List<byte> DedicatedToByteList(List<byte> _key)
        {
            if (_key == null || !_key.Any())
                return new List<byte> { 0x00 };
            # region MyRegion
            List<byte> s = new List<byte>();
            s.Add(0x01);
            // The length is cast to a byte, so a key longer than 255 bytes would wrap to a wrong
            // length.
            s.Add((byte)_key.Count);
            s.AddRange(_key);
            return s;
            #endregion
        }
    }


}
