/*
 * Event-notification request APDU with only its tags. It adds no fields or serialization, and it
 * is internal to the assembly.
 */
namespace DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren
{
    class EventNotificationRequest : XDLMS_APDU
    {
        public override TAG tag
        {
            get
            {
                return TAG.EventNotificationRequest;
            }
        }
        public override Contracts.Enums.APDU_TAG apduTAG
        {
            get
            {
                return Contracts.Enums.APDU_TAG.event_notification_request;
            }
        }
    }
}
