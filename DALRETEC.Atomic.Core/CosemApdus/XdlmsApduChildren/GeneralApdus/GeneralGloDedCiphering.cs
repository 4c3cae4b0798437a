/*
 * Holds a ciphered APDU as the sender's system title plus its already-ciphered bytes, and reports
 * the general-glo-ciphering tag for both tag kinds; nothing here encodes or decodes.
 */
using static Contracts.Enums;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.GeneralApdus
{
    /// <summary>
    /// General global or dedicated ciphering wrapper: sender system title plus already-ciphered
    /// content.
    /// </summary>
    public class GeneralGloDedCiphering : XDLMS_APDU
    {

        public SystemTitle systemTitle { get; set; }
        public List<byte> cipheredContent { get; set; }

        public override TAG tag => TAG.general_glo_ciphering;

        public override APDU_TAG apduTAG => APDU_TAG.general_glo_ciphering;

        public GeneralGloDedCiphering()
        {
        }

        /// <summary>
        /// Stores the given references as they are; the list is not copied, so later changes by the
        /// caller show in cipheredContent.
        /// </summary>
        public GeneralGloDedCiphering(SystemTitle systemTitle,List<byte> cipheredContent)
        {
            this.systemTitle = systemTitle;
            this.cipheredContent = cipheredContent;
        }
    }
}
