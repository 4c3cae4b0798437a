/*
 * Base for get requests: it fixes the APDU tag to get_request and holds the request status and
 * invoke id that subclasses set and serialize.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Request : XDLMS_APDU
    {
        public GetRequest getRequestStatus;
        public DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority;
        public override Contracts.Enums.APDU_TAG apduTAG
        {
            get
            {
                return APDU_TAG.get_request;
            }
        }
    }
}
