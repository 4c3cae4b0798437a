/*
 * Last-data-block set response for a list request: an invoke id, one data access result per
 * element, the block number and an element count. The constructor starts result empty, so entries
 * can be added without a null check.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response_Last_Datablock_With_List : Set_Response
    {
        public const uint index_InvokeID_and_priority = 10; public const uint sizeOF_InvokeID_and_priority = 1;
        public InvokeID_and_priority invokeID_and_priority;
        public List<Data_Access_Result> result;
        public UInt32 block_number;
        public UInt32 elementsCount;
        public Set_Response_Last_Datablock_With_List()
        {
            result = new List<Data_Access_Result>();
        }
        public override TAG tag => TAG.Set_Response_Last_Datablock_With_List;
    }
}
