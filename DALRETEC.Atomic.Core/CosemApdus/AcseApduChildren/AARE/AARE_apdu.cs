/*
 * Holds the parts of an association response as settable properties, with no encoding or parsing
 * logic of its own. Only tag is fixed, and it reports the AARE kind.
 */
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE
{
    public class AARE_apdu : ACSE_APDU
    {
        public override TAG tag
        {
            get { return TAG.AARE_apdu; }
        }

        /// <summary>
        /// AareTag and Lenght are stored exactly as assigned, and nothing here checks them against
        /// the other fields.
        /// </summary>
        public byte AareTag { get; set; }
        public byte Lenght { get; set; }

        public ApplicationContextName ApplicationContextName { get; set; }
        public AssociationResult AssociationResult { get; set; }
        public ResultSourceDiagnostic ResultSourceDiagnostic { get; set; }
        public MechanismName MechanismName { get; set; }
        public AuthenticationValue AuthenticationValue { get; set; }
        public UserInformationAARE UserInformation { get; set; }
        public List<byte> RespondingApTitle { get; set; }
    }
}
