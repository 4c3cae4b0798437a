using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{   
    //An APDU here is a complete serializable set of fields which form a PDU such as Get_Request_Normal. This is an APDU transmitted independent of any session or association
    public class Get_Response_With_Datablock : Get_Response
    {
        public DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority;
        public DataBlock_G result;

        // Response Normal attributes
        // APDU Constants for Get_Response_With_Datablock ( getResponseStatus is in Get_Response)
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;

        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_With_Datablock;
            }
        }
    }
}
