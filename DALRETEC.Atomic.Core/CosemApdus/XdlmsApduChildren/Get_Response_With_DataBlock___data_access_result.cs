/*
 * Block-transfer get response whose block holds a data-access-result code instead of raw data.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class Get_Response_With_DataBlock___data_access_result : Get_Response_With_Datablock
    {
        public Data_Access_Result data_access_result;

        public override TAG tag
        {
            get
            {
                return TAG.Get_Response_With_DataBlock___data_access_result;
            }
        }
    }
}
