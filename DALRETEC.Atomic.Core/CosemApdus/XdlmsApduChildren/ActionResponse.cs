/*
 * Numbers the four action-response variants from 1, covering normal, block and list forms.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;


namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public enum ActionResponse
    {
        ACTION_RESPONSE_NORMAL = 1,
        ACTION_RESPONSE_WITH_PBLOCK = 2,
        ACTION_RESPONSE_WITH_LIST = 3,
        ACTION_RESPONSE_NEXT_PBLOCK = 4,
    }
}
