/*
 * Common base for action responses: it fixes the APDU tag to action_response and records that the
 * one-byte response-status field sits at offset 9, for subclasses that parse by offset.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Response : XDLMS_APDU
    {
        //Action-Response-Status as defined in the GreenBook
        public const uint index_actionResponseStatus = 9;
        public const uint sizeOF_actionResponseStatus = 1;

        // base class for all actionResponse TAGs
        public override TAG tag
        {
            get
            {
                return TAG.Action_Response;
            }
        }

        public override APDU_TAG apduTAG
        {
            get
            {
                return APDU_TAG.action_response;
            }
        }
    }
}
