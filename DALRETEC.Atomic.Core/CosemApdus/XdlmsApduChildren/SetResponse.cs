/*
 * Numbers the set-response variants 1 to 5, covering normal, list and data-block acknowledgement
 * forms.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum SetResponse
    {
        SET_RESPONSE_NORMAL = 1,
        SET_RESPONSE_DATABLOCK = 2,
        SET_RESPONSE_LAST_DATABLOCK = 3,
        SET_RESPONSE_LAST_DATABLOCK_WITH_LIST = 4,
        SET_RESPONSE_WITH_LIST = 5,
    }
}
