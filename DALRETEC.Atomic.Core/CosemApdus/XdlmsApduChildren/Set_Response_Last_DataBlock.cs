/*
 * Set response for the last data block: an invoke id, one data access result and the block number,
 * with the invoke id at offset 10.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;
using System;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response_Last_DataBlock : Set_Response
    {
        public const uint index_InvokeID_and_priority = 10; public const uint sizeOF_InvokeID_and_priority = 1;
        public InvokeID_and_priority invokeID_and_priority;
        public Data_Access_Result result;
        public UInt32 block_number;
        public override TAG tag => TAG.Set_Response_Last_Datablock;
    }
}
