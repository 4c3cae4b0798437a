/*
 * Serializable start-up settings: a logger IP, a MAX_RETRY_MASTER_HES count, and MQTT settings
 * covering the on/off switch, server, port and the mqttBeltemexClient name.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class HeInitializationValues
    {
        [DataMember]
        public string loggerIp { get; set; }

        [DataMember]
        public int MAX_RETRY_MASTER_HES { get; set; }

        [DataMember]
        public bool mqttEnabled { get; set; }

        [DataMember]
        public string mqttServer { get; set; }

        [DataMember]
        public int mqttServerPort { get; set; }

        [DataMember]
        public string mqttBeltemexClient { get; set; }

    }
}
