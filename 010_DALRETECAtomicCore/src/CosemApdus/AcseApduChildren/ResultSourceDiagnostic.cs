using static Contracts.Enums;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    /// <summary>
    /// Decodes the result-source diagnostic of an association response. The first byte picks the
    /// source, and the second byte picks the reason within that source.
    /// </summary>
    public class ResultSourceDiagnostic
    {
        public ResultSourceDiagnostic(byte resultSourceChoiceEnum, byte acseService)
        {
            // Any other source tag leaves all three properties at their defaults.
            switch (resultSourceChoiceEnum)
            {
                case 0xa1:
                    ResultSourceChoiceEnum = ResultSourceChoiceEnum.acse_service_user;
                    // Codes above 0x0e set nothing and leave AcseServiceUser at its default.
                    switch (acseService)
                    {
                        case 0x00:
                            AcseServiceUser = AcseServiceUser.null_;
                            break;
                        case 0x01:
                            AcseServiceUser = AcseServiceUser.no_reason_given;
                            break;
                        case 0x02:
                            AcseServiceUser = AcseServiceUser.application_context_name_not_supported;
                            break;
                        case 0x03:
                            AcseServiceUser = AcseServiceUser.calling_AP_title_not_recognized;
                            break;
                        case 0x04:
                            AcseServiceUser = AcseServiceUser.calling_AP_invocation_identifier_not_recognized;
                            break;
                        case 0x05:
                            AcseServiceUser = AcseServiceUser.calling_AE_qualifier_not_recognized;
                            break;
                        case 0x06:
                            AcseServiceUser = AcseServiceUser.calling_AE_invocation_identifier_not_recognized;
                            break;
                        case 0x07:
                            AcseServiceUser = AcseServiceUser.called_AP_title_not_recognized;
                            break;
                        case 0x08:
                            AcseServiceUser = AcseServiceUser.called_AP_invocation_identifier_not_recognized;
                            break;
                        case 0x09:
                            AcseServiceUser = AcseServiceUser.called_AE_qualifier_not_recognized;
                            break;
                        case 0x0a:
                            AcseServiceUser = AcseServiceUser.called_AE_invocation_identifier_not_recognized;
                            break;
                        case 0x0b:
                            AcseServiceUser = AcseServiceUser.authentication_mechanism_name_not_recognized;
                            break;
                        case 0x0c:
                            AcseServiceUser = AcseServiceUser.authentication_mechanism_name_required;
                            break;
                        case 0x0d:
                            AcseServiceUser = AcseServiceUser.authentication_failure;
                            break;
                        case 0x0e:
                            AcseServiceUser = AcseServiceUser.authentication_required;
                            break;
                    }
                    break;
                case 0xa2:
                    // Only codes 0 to 2 are mapped. Anything higher leaves AcseServiceProvider at
                    // its default.
                    switch (acseService)
                    {
                        case 0x00:
                            AcseServiceProvider = AcseServiceProvider.null_;
                            break;
                        case 0x01:
                            AcseServiceProvider = AcseServiceProvider.no_reason_given;
                            break;
                        case 0x02:
                            AcseServiceProvider = AcseServiceProvider.no_common_acse_version;
                            break;
                    }
                    break;
            }
        }

        public ResultSourceChoiceEnum ResultSourceChoiceEnum { get; set; }
        public AcseServiceUser AcseServiceUser { get; set; }
        public AcseServiceProvider AcseServiceProvider { get; set; }
    }
}
