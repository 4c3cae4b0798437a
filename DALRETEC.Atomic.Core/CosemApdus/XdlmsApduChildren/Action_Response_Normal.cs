/*
 * Normal action response that holds the invoke id and a single result.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Action_Response_Normal : Action_Response
    {
        public override TAG tag
        {
            get
            {
                return TAG.Action_Response_Normal;
            }
        }
        public InvokeID_and_priority invokeID_and_priority;
        public Action_Response_With_Optional_Data single_response;


        // Response Normal attributes
        // APDU Constants for Action_Response_Normal
        public const uint index_InvokeID_and_priority = 10;
        public const uint sizeOF_InvokeID_and_priority = 1;

        /// <summary>
        /// single_response is created up front so callers can fill it without a null check.
        /// invokeID_and_priority stays null until something assigns it.
        /// </summary>
        public Action_Response_Normal()
        {
            single_response = new Action_Response_With_Optional_Data();
        }

    }
}
