/*
 * Non-standard APDU with no fields, known only by its FirstRegistrationMc tag.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus
{
    public class OldHxeFirstRegisterationApdu : APDU
    {
        public override APDU_TAG apduTAG => APDU_TAG.FirstRegistrationMc;
    }
}
