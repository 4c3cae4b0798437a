/*
 * Action response that asks for the next parameter block. It holds the invoke id and the block
 * number, with the invoke-id field at offset 10 and one byte wide.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Response_Next_Pblock : Action_Response
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Response_Next_Pblock;
            }
        }
        public InvokeID_and_priority invokeID_and_priority;
        public uint block_number;

        // APDU Constants for Action_Response_Next_Pblock
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;
    }
}
