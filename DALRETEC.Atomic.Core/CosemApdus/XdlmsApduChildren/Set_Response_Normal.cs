/*
 * Normal set response carrying an invoke id and a single data access result, with the invoke id
 * constant at offset 10.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response_Normal : Set_Response
    {
        public const uint index_InvokeID_and_priority = 10; public const uint sizeOF_InvokeID_and_priority = 1;
        public InvokeID_and_priority invokeID_and_priority;
        public Data_Access_Result result;
        public override TAG tag => TAG.Set_Response_Normal;
    }
}
