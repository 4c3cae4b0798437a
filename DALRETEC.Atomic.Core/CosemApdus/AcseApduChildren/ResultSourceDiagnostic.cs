/*
 * Turns the two bytes of an association response's result-source diagnostic into enum properties.
 * The source byte decides whether the reason belongs to the ACSE service user or to the ACSE
 * service provider. The reason byte is then mapped only into that source's property. All decoding
 * happens in the constructor, and the properties just hold the result.
 */
using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    /// <summary>
    /// Decodes the result-source diagnostic of an association response. The first byte picks the
    /// source, and the second byte picks the reason within that source.
    /// </summary>
    public class ResultSourceDiagnostic
    {
        /// <summary>
        /// At most one of the two reason properties is filled, and the other keeps its default, so
        /// callers should read ResultSourceChoiceEnum before deciding which reason applies. For
        /// example, bytes 0xa1 and 0x0d give AcseServiceUser with Authentication_failure, and
        /// AcseServiceProvider stays at its default.
        /// </summary>
        public ResultSourceDiagnostic(byte resultSourceChoiceEnum, byte acseService)
        {
            // Any other source tag leaves all three properties at their defaults.
            switch (resultSourceChoiceEnum)
            {
                // Reason codes here map one to one onto the user enum in numeric order, from 0x00
                // Null through 0x0e Authentication_required.
                case 0xa1:
                    ResultSourceChoiceEnum = ResultSourceChoiceEnum.AcseServiceUser;
                    // Codes above 0x0e set nothing and leave AcseServiceUser at its default.
                    switch (acseService)
                    {
                        case 0x00:
                            AcseServiceUser = AcseServiceUser.Null;
                            break;
                        case 0x01:
                            AcseServiceUser = AcseServiceUser.No_reason_given;
                            break;
                        case 0x02:
                            AcseServiceUser = AcseServiceUser.Application_context_name_not_supported;
                            break;
                        case 0x03:
                            AcseServiceUser = AcseServiceUser.Calling_AP_title_not_recognized;
                            break;
                        case 0x04:
                            AcseServiceUser = AcseServiceUser.Calling_AP_invocation_identifier_not_recognized;
                            break;
                        case 0x05:
                            AcseServiceUser = AcseServiceUser.Calling_AE_qualifier_not_recognized;
                            break;
                        case 0x06:
                            AcseServiceUser = AcseServiceUser.Calling_AE_invocation_identifier_not_recognized;
                            break;
                        case 0x07:
                            AcseServiceUser = AcseServiceUser.Called_AP_title_not_recognized;
                            break;
                        case 0x08:
                            AcseServiceUser = AcseServiceUser.Called_AP_invocation_identifier_not_recognized;
                            break;
                        case 0x09:
                            AcseServiceUser = AcseServiceUser.Called_AE_qualifier_not_recognized;
                            break;
                        case 0x0a:
                            AcseServiceUser = AcseServiceUser.Called_AE_invocation_identifier_not_recognized;
                            break;
                        case 0x0b:
                            AcseServiceUser = AcseServiceUser.Authentication_mechanism_name_not_recognised;
                            break;
                        case 0x0c:
                            AcseServiceUser = AcseServiceUser.Authentication_mechanism_name_required;
                            break;
                        case 0x0d:
                            AcseServiceUser = AcseServiceUser.Authentication_failure;
                            break;
                        case 0x0e:
                            AcseServiceUser = AcseServiceUser.Authentication_required;
                            break;
                    }
                    break;
                // Under this source, reason 0x02 gives No_common_acse_version. The same code under
                // 0xa1 gives Application_context_name_not_supported, which is why the source byte
                // is checked first.
                case 0xa2:
                    ResultSourceChoiceEnum = ResultSourceChoiceEnum.AcseServiceProvider;
                    // Only codes 0 to 2 are mapped. Anything higher leaves AcseServiceProvider at
                    // its default.
                    switch (acseService)
                    {
                        case 0x00:
                            AcseServiceProvider = AcseServiceProvider.Null;
                            break;
                        case 0x01:
                            AcseServiceProvider = AcseServiceProvider.No_reason_given;
                            break;
                        case 0x02:
                            AcseServiceProvider = AcseServiceProvider.No_common_acse_version;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// The public setters let these values be overwritten after decoding, so they match the
        /// constructor's input only until a caller changes them.
        /// </summary>
        public ResultSourceChoiceEnum ResultSourceChoiceEnum { get; set; }
        /// <summary>
        /// This is meaningful only when ResultSourceChoiceEnum is AcseServiceUser.
        /// </summary>
        public AcseServiceUser AcseServiceUser { get; set; }
        /// <summary>
        /// This is meaningful only when ResultSourceChoiceEnum is AcseServiceProvider.
        /// </summary>
        public AcseServiceProvider AcseServiceProvider { get; set; }
    }
}
