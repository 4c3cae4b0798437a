/*
 * Action response that returns its data as a parameter block. It holds the invoke id and a
 * DataBlock_SA, with the invoke-id field at offset 10 and one byte wide.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Response_With_Pblock : Action_Response
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Response_With_Pblock;
            }
        }
        public InvokeID_and_priority invokeID_and_priority;
        public DataBlock_SA pblock;


        // APDU Constants for Action_Response_With_Pblock
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;
    }
}
