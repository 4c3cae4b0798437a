/*
 * Data-block set response holding an invoke id and a block number, with the invoke id placed at
 * offset 10, one past the status byte.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using System;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response_Datablock : Set_Response
    {
        public const uint index_InvokeID_and_priority = 10; public const uint sizeOF_InvokeID_and_priority = 1;
        public InvokeID_and_priority invokeID_and_priority;
        public UInt32 block_number;
        public override TAG tag => TAG.Set_Response_Datablock;

    }
}
