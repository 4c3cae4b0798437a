/*
 * Routes each received MQTT message to a handler chosen by the second segment of its topic.
 * receive asks getMqtthandler for the handler and passes it the message. Handlers are created on
 * first use and reused for later messages with the same segment. Exceptions raised while finding
 * or starting a handler are caught in receive and dropped. onDisconnected writes a log entry when
 * the connection goes down.
 */
using DALRETEC.Atomic.Common;
using Mqtt.Client;
using Mqtt.Solrifen.Push.Handlers;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Server;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mqtt.Solrifen.Push
{
    /// <summary>
    /// Will Receive <see cref="MqttApplicationMessage"></see>s and will  pass it to specific handler class
    /// </summary>
    public class PushedReceiver : IBeltemexReceiver
    {
        /// <summary>
        /// Caches one handler per topic segment, filled lazily by getMqtthandler.
        /// </summary>
        private Dictionary<string, IMqttHandler> topicHandlers = new Dictionary<string, IMqttHandler>();

        /// <summary>
        /// it's called from server with <see cref="IMqttClient"></see>.BeltemexReceiver property set as second parameter
        /// <para>the second parameter is <see cref="MqttApplicationMessageReceivedEventArgs"></see> which contains the actual
        /// message</para>
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        public void receive(object obj, MqttApplicationMessageReceivedEventArgs args)
        {
            try
            {
                IMqttHandler handler = getMqtthandler(args.ApplicationMessage);
                // A null handler means the topic segment is not one of the known ones, so the
                // message is ignored.
                if (handler != null)
                {
                    handler.process(args.ApplicationMessage);
                }
            }
            catch (Exception)
            {
            }
        }

        private IMqttHandler getMqtthandler(MqttApplicationMessage mqttApplicationMessage)
        {
            // Topics without a slash have no second segment, so they are rejected before the
            // split.
            if (!mqttApplicationMessage.Topic.Contains("/"))
                throw new Exception("Unknown Topic");
            // For the topic "meter1/data" this yields "data"; for "a/b/c" it yields "b".
            string handlerPortion = mqttApplicationMessage.Topic.Split(new string[] { "/" }, StringSplitOptions.None)[1];
            if (!topicHandlers.ContainsKey(handlerPortion))
            {

                switch (handlerPortion)
                {


                    case "health_status":
                        topicHandlers.Add(handlerPortion, new HealthStatusHandler());
                        break;

                    case "data":
                        topicHandlers.Add(handlerPortion, new BaseDataHandler());
                        break;

                    case "shadow_update_init":
                        topicHandlers.Add(handlerPortion, new ShadowUpdateInitHandler());
                        break;
                    // Unknown segments are never cached, so each such message goes through this
                    // switch again.
                    default:
                        return null;

                }
            }
            return topicHandlers[handlerPortion];
        }

        public void onDisconnected(object obj, MqttClientDisconnectedEventArgs args)
        {
            DALRETEC.Atomic.Common.Logger.DebugFileLogger df = new DALRETEC.Atomic.Common.Logger.DebugFileLogger();
            df.logFilePath = "MqttServerDown";
            df.writeEntry("\r\n  Server Down ");
        }
    }
}
