/*
 * A fixed table of COSEM attribute descriptors that the rest of the code uses to address meter
 * objects. Each entry is built from a class id, a logical name written as twelve hex digits (six
 * bytes), and an index within that object. Every field is static, so all callers share the same
 * descriptor instance for each entry. Several entries name the same object and differ only in the
 * index, and some pairs differ only in one byte of the logical name.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;

namespace DALRETEC.Atomic.Core
{
    public class MeterObjectsInformation
    {
        /// <summary>
        /// All members are static, so an instance of this class carries no state.
        /// </summary>
        public MeterObjectsInformation()
        {
        }

        /// <summary>
        /// The hex strings mix upper and lower case letters (for example ff and FF); read as hex
        /// bytes they are the same value.
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_METER_ID = new Cosem_Attribute_Descriptor(1, "00002A0000FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_CLOCK = new Cosem_Attribute_Descriptor(8, "0000010000ff", 2);
        public static Cosem_Attribute_Descriptor COSEM_METER_GPS_SIGNAL_STRENGTH = new Cosem_Attribute_Descriptor(1, "0004600C05FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_METER_SERIAL = new Cosem_Attribute_Descriptor(1, "0000600100FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_BLOCK_SIZE = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 2);
        /// <summary>
        /// The image entries share one class id and logical name; only the last argument tells them
        /// apart.
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_TRANSFERRED_BLOCKS_STATUS = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 3);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_FIRST_NOT_TRANSFERRED_BLOCK_NUMBER = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 4);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_TRANSFER_ENABLED = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 5);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_TRANSFER_STATUS = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 6);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_TO_ACTIVATE_INFO = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 7);
        /// <summary>
        /// These four entries repeat values already used above: index 1 to 4 on the same object, so
        /// COSEM_IMAGE_BLOCK_TRANSFER is built from exactly the same three values as
        /// COSEM_IMAGE_BLOCK_SIZE. The descriptor alone does not tell them apart; what the caller
        /// does with it decides.
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_TRANSFER_INITIATE = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 1);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_BLOCK_TRANSFER = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_VERIFY = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 3);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_ACTIVATE = new Cosem_Attribute_Descriptor(18, "00002C0000FF", 4);
        /// <summary>
        /// The active calendar group uses indexes 2 to 5 on one object, and the passive group below
        /// uses 6 to 9 on the same object, in the same order.
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_CALENDAR_NAME_ACTIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_SEASON_PROFILE_ACTIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 3);
        public static Cosem_Attribute_Descriptor COSEM_WEEK_PROFILE_TABLE_ACTIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 4);
        public static Cosem_Attribute_Descriptor COSEM_DAY_PROFILE_TABLE_ACTIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 5);

        public static Cosem_Attribute_Descriptor COSEM_CALENDAR_NAME_PASSIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 6);
        public static Cosem_Attribute_Descriptor COSEM_SEASON_PROFILE_PASSIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 7);
        public static Cosem_Attribute_Descriptor COSEM_WEEK_PROFILE_TABLE_PASSIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 8);
        public static Cosem_Attribute_Descriptor COSEM_DAY_PROFILE_TABLE_PASSIVE = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 9);

        /// <summary>
        /// The Selri entries use a logical name that differs from the calendar entries above only
        /// in the fifth byte (01 instead of 00), so they address a second instance with the same
        /// index layout.
        /// </summary>
        public static Cosem_Attribute_Descriptor SelriViaCOSEM_CONDISCON_SEASON = new Cosem_Attribute_Descriptor(20, "00000D0001FF", 3);
        public static Cosem_Attribute_Descriptor SelriViaCOSEM_CONDISCON_WEEK = new Cosem_Attribute_Descriptor(20, "00000D0001FF", 4);
        public static Cosem_Attribute_Descriptor SelriViaCOSEM_CONDISCON_DAY = new Cosem_Attribute_Descriptor(20, "00000D0001FF", 5);

        /// <summary>
        /// Index 10 and index 1 address the same object as the passive calendar entries, so they
        /// must stay in step with that logical name.
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_ACTIVATE_PASSIVE_CALENDAR_TIME = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 10);
        public static Cosem_Attribute_Descriptor COSEM_ACTIVATE_PASSIVE_CALENDAR = new Cosem_Attribute_Descriptor(20, "00000D0000FF", 1);

        public static Cosem_Attribute_Descriptor SelriViaCOSEM_CONDISCON_ACTIVATE = new Cosem_Attribute_Descriptor(20, "00000D0001FF", 1);

        /// <summary>
        /// The passive and active tariff script tables differ only in the fifth byte of the logical
        /// name (64 here, 64 versus 66 for the Selri variant).
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS = new Cosem_Attribute_Descriptor(9, "00000a0164ff", 2);
        public static Cosem_Attribute_Descriptor SelriViaCOSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS = new Cosem_Attribute_Descriptor(9, "00000A0066FF", 2);
        public static Cosem_Attribute_Descriptor SelriViaCOSEM_DISCONNECTOR_SCRIPT_TABLE = new Cosem_Attribute_Descriptor(9, "00400A006AFF", 2);
        public static Cosem_Attribute_Descriptor COSEM_IMAGE_ACTIVATION_SCRIPTS = new Cosem_Attribute_Descriptor(9, "00000A006BFF", 2);

        public static Cosem_Attribute_Descriptor COSEM_TARIFFICATION_SCRIPT_TABLE_ACTIVE_SCRIPTS = new Cosem_Attribute_Descriptor(9, "00000a0064ff", 2);
        /// <summary>
        /// The passive and active special days entries differ only in the fifth byte of the logical
        /// name (01 versus 00).
        /// </summary>
        public static Cosem_Attribute_Descriptor COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES = new Cosem_Attribute_Descriptor(11, "00000B0001FF", 2);
        public static Cosem_Attribute_Descriptor COSEM_ACTIVE_SPEICAL_DAYS_TABLE_ENTRIES = new Cosem_Attribute_Descriptor(11, "00000B0000FF", 2);


        /// <summary>
        /// The two frame counter entries differ only in the sixth byte (00 versus 01) and both use
        /// index 2.
        /// </summary>
        public static Cosem_Attribute_Descriptor IDIS_Security_FRAME_COUNTER_UNICAST_KEY = new Cosem_Attribute_Descriptor(1, "00002B0100FF", 2);
        public static Cosem_Attribute_Descriptor IDIS_Security_FRAME_COUNTER_BROADCAST_KEY = new Cosem_Attribute_Descriptor(1, "00002B0101FF", 2);
        public static Cosem_Attribute_Descriptor SECURITY_SETUP_KEY_TRANSFER = new Cosem_Attribute_Descriptor(64, "00002B0000FF", 2);

        /// <summary>
        /// The two scheduler objects differ in the fifth byte of the logical name (02 versus 01),
        /// and index 4 is used for the execution time on both.
        /// </summary>
        public static Cosem_Attribute_Descriptor IMAGE_TRANSFER_ACTIVATION_SCHEDULER_EXECUTION_TIME = new Cosem_Attribute_Descriptor(22, "00000F0002FF", 4);

        public static Cosem_Attribute_Descriptor DISCONNECT_CONTROL_SCHEDULER_EXECUTED_SCRIPT = new Cosem_Attribute_Descriptor(22, "00000f0001ff", 2);
        public static Cosem_Attribute_Descriptor DISCONNECT_CONTROL_SCHEDULER_EXECUTION_TIME = new Cosem_Attribute_Descriptor(22, "00000f0001ff", 4);
        /// <summary>
        /// A single entry with index 6 on its own class id.
        /// </summary>
        public static Cosem_Attribute_Descriptor AUTO_CONNECT_DestinationList = new Cosem_Attribute_Descriptor(29, "0000020100ff", 6);




    }
}
