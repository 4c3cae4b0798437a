/*
 * Normal get response that holds a data_access_result code in place of returned data.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_Normal___Data_Access_Result : Get_Response_Normal
    {

        public Data_Access_Result data_access_result;
        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_Normal___Data_Access_Result;
            }
        }
    }
}
