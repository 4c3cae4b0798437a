/*
 * Base for set responses: supplies the set_response APDU tag and the status-byte offset and size
 * constants that subclasses share.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response : XDLMS_APDU
    {
        public const uint index_setResponseStatus = 9; public const uint sizeOF_setResponseStatus = 1;
        public override TAG tag => TAG.Set_Response;
        public override APDU_TAG apduTAG => APDU_TAG.set_response;
    }
}
