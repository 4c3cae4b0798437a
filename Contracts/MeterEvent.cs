/*
 * Data contract for an event reported by a meter. It holds the meter's name and unique address,
 * the transport the event came over, the receive time as a string, the event text and the meter
 * data.
 */
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class MeterEvent {

        [DataContract]
        public enum TransportServiceType {
            [EnumMember]
            TCP,
            [EnumMember]
            UDP,
            [EnumMember]
            FTP,
            [EnumMember]
            SMTP,
            [EnumMember]
            SMS,
            [EnumMember]
            HDLC,
            [EnumMember]
            MBus,
            [EnumMember]
            ZigBee,
            [EnumMember]
            RF = 200,
            [EnumMember]
            MQTT = 201
        }

        [DataMember]
        public string meterName { get; set; }

        [DataMember]
        public string meterUniqueAddress { get; set; }
        
        [DataMember]
        public TransportServiceType transportServiceType { get; set; }

        [DataMember]
        public string receivedDataTime { get; set; }

        [DataMember]
        public string eventOfMeter { get; set; }

        [DataMember]
        public string meterData { get; set; }

	}

}
