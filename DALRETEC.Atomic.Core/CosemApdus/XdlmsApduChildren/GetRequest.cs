/*
 * Numbers the get-request variants 1 to 3: normal, next block and list.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum GetRequest
    {
        GET_REQUEST_NORMAL = 1,
        GET_REQUEST_NEXT = 2,
        GET_REQUEST_WITH_LIST = 3,
    }
}
