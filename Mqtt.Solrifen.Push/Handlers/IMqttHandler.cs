using System.Threading.Tasks;

namespace Mqtt.Solrifen.Push.Handlers
{
    /// <summary>
    /// an interface for implementing mqtt handler functionality, each message has one handler that messaeg with parented topic will
    /// passed to handler with the <see cref="process"></see> message
    /// </summary>
    public interface IMqttHandler
    {
        /// <summary>
        /// Called with the raw broker message; the receiver does not await the returned Task.
        /// </summary>
        Task process(MQTTnet.MqttApplicationMessage mqttApplicationMessage);
    }
}
