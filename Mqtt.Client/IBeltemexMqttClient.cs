/*
 * Declares the receiver callbacks and an abstract client base whose constructor creates the
 * MQTTnet client through createMqttClient. Assigning BeltemexReceiver wires that receiver to the
 * client's message and disconnect events.
 */
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Protocol;
using MQTTnet.Packets;

namespace Mqtt.Client
{
    public interface IBeltemexReceiver
    {
        void receive(object obj, MqttApplicationMessageReceivedEventArgs args);

        void onDisconnected(object obj, MqttClientDisconnectedEventArgs args);
    }

    public abstract class IBeltemexMqttClient
    {
        public IMqttClient mqttClient;
        
        /// <summary>
        /// This backing field stays null until BeltemexReceiver is assigned.
        /// </summary>
        private IBeltemexReceiver _BeltemexReceiver;

        public IBeltemexReceiver BeltemexReceiver
        {
            get
            {
                return (_BeltemexReceiver);
            }
            set
            {
                _BeltemexReceiver = value;
                // Each assignment adds the new receiver's handlers to the client events.
                setRecevingClass();
            }
        }
        
        /// <summary>
        /// Holds NAN until connectAsync stores the id it connected with.
        /// </summary>
        public string clinetId = "NAN";

        public abstract IMqttClient createMqttClient();
        public IBeltemexMqttClient()
        {
            this.mqttClient = createMqttClient();
        }

        public abstract Task connectAsync(string server, int? portNum, string clientId, bool cleanSession);

        public abstract Task subscribeAsync(string metername, string topic);

        public abstract Task disconnectAsync();

        public abstract Task publishAsync(string metername, string topic, string payload);

        public void setRecevingClass()
        {
            // Uses the client built in the constructor.
            this.mqttClient.ApplicationMessageReceived += _BeltemexReceiver.receive;
            this.mqttClient.Disconnected += _BeltemexReceiver.onDisconnected;
        }
    }
}
