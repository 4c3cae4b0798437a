/*
 * Wraps initiate request bytes in two nested tag-length headers to form the AARQ user information
 * field.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class UserInformationAARQ
    {
        public InitiateRequest InitiateRequest { get; set; }

        public UserInformationAARQ(InitiateRequest initiateRequest)
        {
            InitiateRequest = initiateRequest;
        }

        /// <summary>
        /// Encodes the stored InitiateRequest on each call; a 14-byte request gives outer length
        /// 16, inner length 14 and 18 bytes in total.
        /// </summary>
        public List<byte> ToByteList()
        {
            var initiateBytes = InitiateRequest.toByteList();
            var lst = new List<byte>()
            {
                0xBE,
                (byte)(initiateBytes.Count() + 2),
                0x04,
                (byte)initiateBytes.Count()
            };
            lst.AddRange(initiateBytes);
            return lst;
        }

        /// <summary>
        /// Applies the same wrapping to bytes the caller has already encoded, without reading the
        /// stored InitiateRequest; counts above 253 make the outer length byte wrap.
        /// </summary>
        public List<byte> ToByteList(List<byte> initiateReqbytes)
        {
            var lst = new List<byte>()
            {
                0xBE,
                (byte)(initiateReqbytes.Count() + 2),
                0x04,
                (byte)initiateReqbytes.Count()
            };
            lst.AddRange(initiateReqbytes);
            return lst;
        }
    }
}
