/*
 * Numbers the action-request variants from 1 to 6, covering a normal request, a list, and
 * block-transfer forms.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum ActionRequest
    {
        ACTION_REQUEST_NORMAL = 1,
        ACTION_REQUEST_NEXT_PBLOCK = 2,
        ACTION_REQUEST_WITH_LIST = 3,
        ACTION_REQUEST_WITH_FIRST_PBLOCK = 4,
        ACTION_REQUEST_WITH_LIST_AND_FIRST_PBLOCK = 5,
        ACTION_REQUEST_WITH_PBLOCK = 6,
    }
}
