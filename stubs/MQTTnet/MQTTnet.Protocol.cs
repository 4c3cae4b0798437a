// Stand-in for the MQTTnet client library (namespace MQTTnet.Protocol): MQTT 3.1.1 QoS levels and SUBACK return codes.
namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel : byte
    {
        AtMostOnce = 0,
        AtLeastOnce = 1
    }

    /// <summary>
    /// The SUBACK byte for one topic filter: the granted QoS, or Failure.
    /// </summary>
    public enum MqttSubscribeReturnCode : byte
    {
        GrantedQoS0 = 0x00,
        GrantedQoS1 = 0x01,
        GrantedQoS2 = 0x02,
        Failure = 0x80
    }
}
