/*
 * Numbers the set-request variants 1 to 5, covering normal, list and first-block or later-block
 * forms.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum SetRequest
    {
        SET_REQUEST_NORMAL = 1,
        SET_REQUEST_WITH_FIRST_DATABLOCK = 2,
        SET_REQUEST_WITH_DATABLOCK = 3,
        SET_REQUEST_WITH_LIST = 4,
        SET_REQUEST_WITH_LIST_AND_FIRST_DATABLOCK = 5,
    }
}
