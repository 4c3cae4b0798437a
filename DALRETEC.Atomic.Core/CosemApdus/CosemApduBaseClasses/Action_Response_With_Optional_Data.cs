/*
 * Plain holder for an action response: its result, optional return parameters, a TLV of data and a
 * data access result.
 */
using Contracts;
using static Contracts.Enums;
using ParsersAndDecoders;

namespace DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses
{
    public class Action_Response_With_Optional_Data
    {
        public Action_Result result { get; set; }
        public Get_Data_Result return_parameters { get; set; }
        public TLV DataTlv { get; set; }
        public Data_Access_Result DataAccessResult { get; set; }
    }

}
