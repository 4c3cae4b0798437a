/*
 * Serializable per-meter result record that pairs a Guid with a success flag, info text and the
 * state of its hand-over to MDM.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class AmeterKeysResultDetail
    {
        [DataMember]
        public Meter meter { get; set; }
        [DataMember]
        public Guid guidMeterKeys { get; set; }
        [DataMember]
        public string info { get; set; }
        [DataMember]
        public bool success { get; set; }
        [DataMember]
        public DateTime? ResponseToMdmDateTime { get; set; } //ResponseToMdmDateTime, datetime when this result is ready to be send MDM
        [DataMember]
        public bool readyForMdm { get; set; }
        /// <summary>
        /// Starts with an empty Meter and readyForMdm false; guidMeterKeys stays Guid.Empty and
        /// ResponseToMdmDateTime stays null until assigned.
        /// </summary>
        public AmeterKeysResultDetail() {
            meter = new Meter();
            readyForMdm = false;
        }
    }
}
