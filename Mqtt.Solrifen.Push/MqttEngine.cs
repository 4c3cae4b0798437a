using Mqtt.Client;
using System;
using System.Threading.Tasks;

namespace Mqtt.Solrifen.Push
{
    /// <summary>
    /// a singleton class used to start server <see cref="start"></see> instead of calling it from outside
    /// </summary>
    public class MqttEngine
    {
        private MqttEngine() { }
        /// <summary>
        /// Created once when the type is loaded; the private constructor keeps callers on this
        /// shared instance.
        /// </summary>
        public static MqttEngine Instance = new MqttEngine();


        /// <summary>
        /// first parameter represnts server ip and second one represnts its port number
        /// <para>this call will connect to sever and subscribe to two topic namely base data and health status</para>
        /// </summary>
        /// <param name="server"></param>
        /// <param name="portNumber"></param>
        /// <returns></returns>
        public async Task start(string server, int portNumber)
        {

            IBeltemexMqttClient mqttClient = new BeltemexMqttClient();
            // Connecting starts before the receiver is assigned, so the receiver is set while the
            // connection may still be in progress.
            Task connectionTask = mqttClient.connectAsync(server, portNumber, "Pushes For Beltemex", false);
            mqttClient.BeltemexReceiver = new PushedReceiver();
            await connectionTask;
            // Only "data" and "health_status" are subscribed here, so the shadow_update_init
            // handler gets messages only if that topic is subscribed elsewhere.
            await mqttClient.subscribeAsync("+", "data");
            await mqttClient.subscribeAsync("+", "health_status");
        }
    }
}
