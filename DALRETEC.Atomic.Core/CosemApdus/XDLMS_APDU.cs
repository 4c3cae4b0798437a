/*
 * Tags xDLMS packets as APDU and places their one-byte type field at offset 8, directly after the
 * wrapper.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus
{
    public class XDLMS_APDU : APDU
    {
        public const uint index_Xlms_apdu_enum = Wrapper.index + Wrapper.sizeOF;
        public const uint sizeOF_Xlms_apdu_enum = 1;
        public XDLMS_APDU()
            : base()
        { }

        public override TAG tag { get { return TAG.APDU; } }
    }
}
