// Stand-in for the MQTTnet client library (namespace MQTTnet.Packets): the per-topic result of a SUBACK.
using MQTTnet.Protocol;

namespace MQTTnet.Packets
{
    public class MqttSubscribeResult
    {
        public MqttSubscribeResult(MqttSubscribeReturnCode returnCode)
        {
            ReturnCode = returnCode;
        }

        public MqttSubscribeReturnCode ReturnCode { get; }
    }
}
