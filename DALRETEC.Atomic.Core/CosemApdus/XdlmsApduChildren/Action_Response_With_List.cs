/*
 * Action response that carries one result per requested method. list_of_responses starts empty and
 * is filled by whatever code decodes the response.
 */
using System.Collections.Generic;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Response_With_List : Action_Response
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Response_With_List;
            }
        }
        public InvokeID_and_priority invokeID_and_priority;
        public List<Action_Response_With_Optional_Data> list_of_responses;
        /// <summary>
        /// elementsCount is a separate field. Nothing here ties it to list_of_responses.Count, so
        /// the two can differ.
        /// </summary>
        public uint elementsCount;

        // Response With List attributes
        // APDU Constants for Action_Response_With_List
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;

        public Action_Response_With_List()
        {
            list_of_responses = new List<Action_Response_With_Optional_Data>();
        }
    
    }
}
