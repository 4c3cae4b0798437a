/*
 * Base for set requests: it fixes the APDU tag to set_request, holds the status and invoke id, and
 * sets the status field size to one byte.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Request : XDLMS_APDU
    {
        public SetRequest setRequestStatus;
        public DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority;

        public const int SET_REQUEST_STATUS_SIZE = 1;

        public override Contracts.Enums.APDU_TAG apduTAG
        {
            get
            {
                return APDU_TAG.set_request;
            }
        }
    }
}
