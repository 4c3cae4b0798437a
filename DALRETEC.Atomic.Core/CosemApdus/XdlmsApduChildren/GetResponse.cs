/*
 * Numbers the get-response variants 1 to 3: normal, data block and list.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum GetResponse
    {
        GET_RESPONSE_NORMAL = 1,
        GET_RESPONSE_WITH_DATA_BLOCK = 2,
        GET_RESPONSE_WITH_LIST = 3,
    }
}
