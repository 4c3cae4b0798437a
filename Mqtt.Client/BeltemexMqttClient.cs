/*
 * Builds an MQTTnet client and drives it: connectAsync opens a TCP session, subscribeAsync and
 * publishAsync prefix topics with the meter name, and disconnectAsync closes the session. All of
 * them use the mqttClient field that the base constructor fills, so connect first.
 */
using System;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Protocol;
using MQTTnet.Packets;

namespace Mqtt.Client
{
    public class BeltemexMqttClient : IBeltemexMqttClient
    {

        /// <summary>
        /// The base constructor calls this before this class's own constructor body runs, so it
        /// must not rely on instance state.
        /// </summary>
        public override IMqttClient createMqttClient()
        {
            var factory = new MqttFactory();
            return factory.CreateMqttClient();
        }
        public override async Task connectAsync(string server, int? portNum, string clientId, bool cleanSession)
        {
            var options = new MqttClientOptionsBuilder()
                .WithTcpServer(server, portNum)
                .WithClientId(clientId)
                .WithCleanSession(cleanSession)
                .WithKeepAlivePeriod(new TimeSpan(0))
                .Build();

            var res = await mqttClient.ConnectAsync(options);
            // This is set before the connection check, so the id is stored even when the exception
            // below is thrown.
            this.clinetId = clientId;
            if (!mqttClient.IsConnected)
            {
                throw new Exception("Mqtt Server Or PortNumber is not correct or maybe is busy by another process or permision problems");
            }
        }

        public override async Task subscribeAsync(string metername, string topic)
        {
            // For example, meter m1 with an empty topic subscribes to m1/#, both empty gives #,
            // and topic t gives m1/t.
            if (topic == String.Empty)
            {
                if (metername == String.Empty)
                    topic = "#";
                else
                    topic = metername + "/#";
            }
            else
            {
                topic = metername + "/" + topic;
            }

            var result = await mqttClient.SubscribeAsync(topic, MqttQualityOfServiceLevel.AtLeastOnce);
            // Only one filter is sent, so only the first result is checked.
            if (result[0].ReturnCode == MqttSubscribeReturnCode.Failure)
            {
                throw new Exception("Beltemex cannot subscribe to the server");
            }
        }

        public override async Task disconnectAsync()
        {
            await mqttClient.DisconnectAsync();
        }

        public override async Task publishAsync(string metername, string topic, string payload)
        {
            // Empty parts get no special handling here, so meter m1 with an empty topic publishes
            // to m1/.
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(metername + "/" + topic)
                .WithPayload(payload)
                .WithAtLeastOnceQoS()
                .Build();

            await mqttClient.PublishAsync(message);
        }

    }
}
