/*
 * Common base for get responses: it fixes the APDU tag to get_response and records that the
 * one-byte response-status field sits at offset 9, for offset-based parsing.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response : XDLMS_APDU
    {

        // Response Normal attributes
        public const uint index_getResponseStatus = 9;
        public const uint sizeOF_getResponseStatus = 1;


        // base class for all getResponse TAGs
        public override TAG tag
        {
            get
            {
                return TAG.Get_Response;
            }
        }

        public override APDU_TAG apduTAG
        {
            get
            {
                return APDU_TAG.get_response;
            }
        }
    }
}
