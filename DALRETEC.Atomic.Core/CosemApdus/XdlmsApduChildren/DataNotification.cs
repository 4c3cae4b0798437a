/*
 * Data-notification APDU that holds a long invoke id, a timestamp kept as a string, and the
 * notification body.
 */
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;


namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    public class DataNotification : XDLMS_APDU
    {
        public override TAG tag
        {
            get
            {
                return TAG.Data_Notification;
            }
        }
        public override Contracts.Enums.APDU_TAG apduTAG
        {
            get
            {
                return Contracts.Enums.APDU_TAG.data_notification;
            }
        }

        public Long_InvokeID_and_Priority long_InvokeID_and_Priority { get; set; }
        public string dateTime { get; set; }
        public NotificationBody notificationBody { get; set; }

        /// <summary>
        /// All three properties start non-null, with dateTime set to an empty string, so callers
        /// can read them before any decoding fills them.
        /// </summary>
        public DataNotification()
        {
            long_InvokeID_and_Priority = new Long_InvokeID_and_Priority();
            dateTime = string.Empty;
            notificationBody = new NotificationBody();
        }

    }
}
