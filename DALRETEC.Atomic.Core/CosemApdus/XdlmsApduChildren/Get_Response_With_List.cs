/*
 * Get response that answers a list request, with one result per requested attribute.
 */
using System.Collections.Generic;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static Contracts.Enums;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.HeadEndClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_With_List : Get_Response
    {
        public DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.InvokeID_and_priority invokeID_and_priority;
        public uint elementsCount;
        public List<Get_Data_Result> results;
        public List<DataTLV> dataTlvs;
        public List<Data_Access_Result> data_access_results;


        // APDU Constants for Get_Response_With_List ( getResponseStatus is in Get_Response)
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;

        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_With_List;
            }
        }

        /// <summary>
        /// All three lists start empty so decoders can append to them directly. They are separate
        /// lists, and nothing here keeps their order or counts in step with each other or with
        /// elementsCount.
        /// </summary>
        public Get_Response_With_List()
        {
            results = new List<Get_Data_Result>();
            dataTlvs = new List<DataTLV>();
            data_access_results = new List<Data_Access_Result>();
        }
    }
}
