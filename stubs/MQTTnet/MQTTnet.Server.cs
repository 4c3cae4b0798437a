// Stand-in for the MQTTnet client library (namespace MQTTnet.Server): callers only import this namespace; no broker is provided.
namespace MQTTnet.Server
{
    /// <summary>
    /// Present only so that "using MQTTnet.Server;" compiles.
    /// </summary>
    internal static class MqttServerNamespace
    {
    }
}
