/*
 * Holds a release response's reason and user information, and exposes as constants the tag bytes a
 * release response uses.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE
{
    public class RLRE_apdu : ACSE_APDU
    {
        public const byte TAG_RLRE_APDU = 0x63;
        public const byte TAG_REASON_FIELD = 0x80;
        public const byte TAG_USER_INFORMATION = 0xBE;

        /// <summary>
        /// Numbers not listed here still cast to this enum without error.
        /// </summary>
        public enum ReleaseResponseReason
        {
            normal = 0,
            notFinished = 1,
            userDefined = 30
        }

        public override TAG tag
        {
            get { return TAG.RLRE_apdu; }
        }

        public ReleaseResponseReason releaseResponseReason { get; set; }

        public UserInformationAARE userInformation { get; set; }
    }
}
