/*
 * Normal get response that holds the invoke id and the result code, with the invoke-id field at
 * offset 10. Get_Response_Normal___Data and Get_Response_Normal___Data_Access_Result extend it
 * with either data or an access error.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;
namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_Normal : Get_Response
    {
        public InvokeID_and_priority invokeID_and_priority;
        public Get_Data_Result result;

        // Response Normal attributes
        // APDU Constants for Get_Response_Normal ( getResponseStatus is in Get_Response)
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;

        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_Normal;
            }
        }
    }
}
