/*
 * List set response carrying an invoke id, a list of data access results and an element count. The
 * constructor creates the list empty, and elementsCount is set separately from it.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;
using System.Collections.Generic;
using System;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Set_Response_With_List : Set_Response
    {
        public const uint index_InvokeID_and_priority = 10; public const uint sizeOF_InvokeID_and_priority = 1;
        public InvokeID_and_priority invokeID_and_priority;
        public List<Data_Access_Result> result;
        public UInt32 elementsCount;
        public Set_Response_With_List()
        {
            result = new List<Data_Access_Result>();
        }
        public override TAG tag => TAG.Set_Response_With_List;
    }
}
