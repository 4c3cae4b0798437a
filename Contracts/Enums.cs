/*
 * Groups protocol and service enums under one holder class. APDU_TAG gives a tag number for each
 * message kind in plain, globally ciphered and dedicated-ciphered forms, plus further codes. The
 * result and diagnostic enums map numeric codes to names, and the DataContract enums mark every
 * member with EnumMember. Where members take implicit values, the numbers follow declaration
 * order, so inserting or reordering a member changes what an integer cast yields.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts
{
    public class Enums
    {
        public Enums() { }
        /// <summary>
        /// Decimal tag numbers; several entries note their hex form beside them.
        /// </summary>
        public enum APDU_TAG
        {
            apdu = 0,
            initiateRequest = 1,
            initiateResponse = 8,
            confirmedServiceError = 14, //0x0E
            get_request = 192,
            set_request = 193,
            action_request = 195,
            get_response = 196,
            set_response = 197,
            action_response = 199,
            AARQ_apdu = 96,
            AARE_apdu = 97, //0x61
            RLRQ_apdu = 98, //0x62
            RLRE_apdu = 99, //0x63,
            data_notification = 15, //0x0f
            event_notification_request = 194, //0xC2
            exception_response = 216,
            InformationReport = 24, //0x18, information-report-request
            // Old HXE meters' own first-registration and repeating heart-beat frames (not DLMS tags)
            FirstRegistrationMc = 241,
            RepeatingHeartBitMC = 242,
        
            //GLOBAL_CIPHERING
            glo_initiateRequest = 33,
            /// <summary>
            /// Global-ciphered tags are the plain tags plus a fixed step: initiateRequest 1 becomes
            /// 33 and confirmedServiceError 14 becomes 46 (+32), while get_request 192 becomes 200
            /// and action_response 199 becomes 207 (+8).
            /// </summary>
            glo_initiateResponse = 40,//0x28
            glo_confirmedServiceError = 46, //0x2A
            glo_get_request = 200,
            glo_set_request = 201,
            glo_event_notification_request = 202,
            glo_action_request = 203,
            glo_get_response = 204,
            glo_set_response = 205,
            glo_action_response = 207,

            //DEDICATED_CIPHERING
            ded_initiateRequest = 65,
            /// <summary>
            /// Dedicated-ciphered tags use a larger step: initiateRequest 1 becomes 65 and
            /// confirmedServiceError 14 becomes 78 (+64), while get_request 192 becomes 208 and
            /// action_response 199 becomes 215 (+16).
            /// </summary>
            ded_initiateResponse = 72,
            ded_confirmedServiceError = 78,
            ded_get_request = 208,
            ded_set_request = 209,
            ded_event_notification_request = 210,
            ded_action_request = 211,
            ded_get_response = 212,
            ded_set_response = 213,
            ded_action_response = 215,

            general_glo_ciphering = 219,
            general_ded_ciphering = 220,
            general_ciphering = 221,

            general_signing = 223,

            general_block_transfer = 224,
            behine1 = 244,
            /// <summary>
            /// Shares 221 with general_ciphering. Both names then map to the same value, and
            /// converting 221 to a string may give either name.
            /// </summary>
            behine2 = 221,



        }

        /// <summary>
        /// Under DataContractSerializer only members carrying EnumMember are serialized, so every
        /// member of these enums carries it.
        /// </summary>
        [DataContract]
        public enum Access_Selection
        {
            [EnumMember]
            NO_ACCESS_SELECTION = 0,
            [EnumMember]
            SELECTIVE_ACCESS = 1
        }

        /// <summary>
        /// 0 means no selector, and 1 and 2 choose the range or the entry form.
        /// </summary>
        [DataContract]
        public enum Access_Selector
        {
            [EnumMember]
            NO_ACCESS_SELECTOR = 0,
            [EnumMember]
            RANGE_DESCRIPTOR = 1,
            [EnumMember]
            ENTRY_DESCRIPTOR = 2
        }

        public enum ApplicationContextNameEnum
        {
            /// <summary>
            /// Numbering starts at 1, and the next three members follow as 2, 3 and 4.
            /// </summary>
            Logical_Name_Referencing_No_Ciphering = 1,
            Short_Name_Referencing_No_Ciphering,
            Logical_Name_Referencing_With_Ciphering,
            Short_Name_Referencing_With_Ciphering

        }
        /// <summary>
        /// Explicit consecutive codes 0 to 14; the provider enum below only has 0 to 2.
        /// </summary>
        public enum AcseServiceUser
        {
            Null = 0,
            No_reason_given = 1,
            Application_context_name_not_supported = 2,
            Calling_AP_title_not_recognized = 3,
            Calling_AP_invocation_identifier_not_recognized = 4,
            Calling_AE_qualifier_not_recognized = 5,
            Calling_AE_invocation_identifier_not_recognized = 6,
            Called_AP_title_not_recognized = 7,
            Called_AP_invocation_identifier_not_recognized = 8,
            Called_AE_qualifier_not_recognized = 9,
            Called_AE_invocation_identifier_not_recognized = 10,
            Authentication_mechanism_name_not_recognised = 11,
            Authentication_mechanism_name_required = 12,
            Authentication_failure = 13,
            Authentication_required = 14
        }
        public enum AcseServiceProvider
        {
            Null = 0,
            No_reason_given = 1,
            No_common_acse_version = 2
        }
        /// <summary>
        /// Shares codes 0 to 14 and 250 with Data_Access_Result, but 15 and 16 here refer to long
        /// actions.
        /// </summary>
        public enum Action_Result
        {
            success = 0,
            hardware_fault = 1,
            temporary_failure = 2,
            read_write_denied = 3,
            object_undefined = 4,
            object_class_inconsistent = 9,
            object_unavailable = 11,
            type_unmatched = 12,
            scope_of_access_violated = 13,
            data_block_unavailable = 14,
            long_action_aborted = 15,
            no_long_action_in_progress = 16,
            other_reason = 250
        }
        /// <summary>
        /// Starts at 1, so Rejected_permanent is 2 and Rejected_transient is 3;
        /// default(AssociationResultEnum) is 0, which has no name.
        /// </summary>
        public enum AssociationResultEnum
        {
            Accepted = 1,
            Rejected_permanent,
            Rejected_transient
        }
        /// <summary>
        /// Logical-name variants take 1 to 3 and short-name variants 4 to 6, so any value above 3
        /// is a short-name one.
        /// </summary>
        public enum AuthenticationTypeEnum
        {
            NoSecurityLn = 1,
            LowLevelSecurityLn = 2,
            HighLevelSecurityLn = 3,
            NoSecuritySn = 4,
            LowLevelSecuritySn = 5,
            HighLevelSecuritySn = 6

        }
        /// <summary>
        /// Explicit values 0 to 3, each tagged with EnumMember for serialization.
        /// </summary>
        [DataContract]
        public enum ConnectedType
        {
            [EnumMember]
            SinglePhase = 0,
            [EnumMember]
            DC = 1,
            [EnumMember]
            CT = 2,
            [EnumMember]
            CTPT = 3

        }
        /// <summary>
        /// Unlike Action_Result, this enum goes up to 19, with 15 to 19 covering long get, long set
        /// and block numbering.
        /// </summary>
        public enum Data_Access_Result
        {
            success = 0,
            hardware_fault = 1,
            temporary_failure = 2,
            read_write_denied = 3,
            object_undefined = 4,
            object_class_inconsistent = 9,
            object_unavailable = 11,
            type_unmatched = 12,
            scope_of_access_violated = 13,
            data_block_unavailable = 14,
            long_get_aborted = 15,
            no_long_get_in_progress = 16,
            long_set_aborted = 17,
            no_long_set_in_progress = 18,
            data_block_number_invalid = 19,
            other_reason = 250,

        }

        /// <summary>
        /// No explicit values, so DATA is 0 and DATA_ACCESS_RESULT is 1.
        /// </summary>
        public enum Get_Data_Result
        {
            DATA,
            DATA_ACCESS_RESULT
        }

        /// <summary>
        /// Implicit values follow declaration order: Get 0, Set 1, Action 2, ClockSync 3.
        /// </summary>
        [DataContract]
        public enum MdmBasicRequestType
        {
            [EnumMember]
            Get = 0,
            [EnumMember]
            Set,
            [EnumMember]
            Action,
            [EnumMember]
            ClockSync
        }
        /// <summary>
        /// Implicit values run from 0 for the lowest level to 7 for ECDSA, so inserting a member
        /// shifts every later value.
        /// </summary>
        public enum MechanismNamesEnum
        {
            Cosem_Lowest_Level_Security_Mechanism_Name=0,
            Cosem_Low_Level_Security_Mechanism_Name,
            Cosem_High_Level_Security_Mechanism_Name,
            Cosem_High_Level_Security_Mechanism_Name_Using_MD5,
            Cosem_High_Level_Security_Mechanism_Name_Using_SHA1,
            Cosem_High_Level_Security_Mechanism_Name_Using_GMAC,
            Cosem_High_Level_Security_Mechanism_Name_Using_SHA256,
            Cosem_High_Level_Security_Mechanism_Name_Using_ECDSA,
        }
        /// <summary>
        /// Implicit values 0 and 1 in declaration order.
        /// </summary>
        public enum MeterManufacturer
        {
            Nary,
            AfzarAzma
        }
        /// <summary>
        /// NORMAL is 0 and HIGH is 1, so default(Priority) is NORMAL.
        /// </summary>
        public enum Priority
        {
            NORMAL,
            HIGH

        }
        /// <summary>
        /// Implicit values: raw_data 0, data_access_result 1.
        /// </summary>
        public enum Result
        {
            raw_data,
            data_access_result
        }
        /// <summary>
        /// Its two members share names with the AcseServiceUser and AcseServiceProvider enums and
        /// take values 1 and 2.
        /// </summary>
        public enum ResultSourceChoiceEnum
        {
            AcseServiceUser = 1,
            AcseServiceProvider = 2
        }

        /// <summary>
        /// Explicit values 0 to 3; only StartingSuccessfully is 0.
        /// </summary>
        [DataContract]
        public enum serverStartResult
        {
            [EnumMember]
            StartingSuccessfully = 0,
            [EnumMember]
            PortIsBusy = 1,
            [EnumMember]
            StartedBefore = 2,
            [EnumMember]
            MasterNotAvailable = 3
        }
    }
}
