// Stand-in for a SOLRIFEN DCU reached over MQTT: answers the head-end's on-demand requests (meterName/request topic) on their "_response" topics from what it receives, and sends its health status.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Mqtt.Client;
using Mqtt.Models.BaseDataChidren;
using MQTTnet;
using MQTTnet.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    /// <summary>
    /// A DCU on the broker, for the meters of any name. A shadow update is answered with the devices
    /// it configured: the requested ones that have a physical id. connstat_cloud is answered with the
    /// state it was asked to set, a time update with success, and a query with the answer held for the
    /// MAC id and query in Meters, or an error when it holds none.
    /// </summary>
    public class SolrifenDcuStandIn : IBeltemexReceiver
    {
        private static readonly string[] RequestTopics = { "shadow_update_cloud", "connstat_cloud", "on_demand_time_update", "on_demand_ip_query", "on_demand_bill_query", "on_demand_lsp_query", "on_demand_dp_query", "on_demand_event_query" };
        private readonly IBeltemexMqttClient client = new BeltemexMqttClient();
        private Timer heartbeat;

        /// <summary>
        /// Its serial number: the ClientID of its health status and the dcuSerialNo of its answers.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// By MAC id, by query topic: the answer held (meterSerialNo, RegisterCode and registerValues,
        /// or Event for the event query).
        /// </summary>
        public Dictionary<string, Dictionary<string, JObject>> Meters { get; set; } = new Dictionary<string, Dictionary<string, JObject>>();

        /// <summary>
        /// Connects, subscribes to the request topics of every meter name and sends its health status
        /// now and every minute, as the DCU does while it runs.
        /// </summary>
        public async Task Start(string server, int port)
        {
            client.BeltemexReceiver = this;
            await client.connectAsync(server, port, "SOLRIFEN DCU " + Name, true);
            foreach (var topic in RequestTopics)
                await client.subscribeAsync("+", topic);
            heartbeat = new Timer(_ => client.publishAsync(Name, "health_status", HealthStatusJson(Name)), null, 0, 60000);
        }

        public async Task Stop()
        {
            heartbeat.Dispose();
            await client.disconnectAsync();
        }

        /// <summary>
        /// A health status with every field set, as HealthStatus requires; TimeStamp in Unix seconds.
        /// </summary>
        public static string HealthStatusJson(string clientId)
        {
            return JsonConvert.SerializeObject(typeof(HealthStatus).GetProperties().Where(p => p.PropertyType == typeof(string)).ToDictionary(
                p => p.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? p.Name,
                p => p.Name == "ClientID" ? clientId : p.Name == "TimeStamp" ? DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() : "OK"));
        }

        public void receive(object obj, MqttApplicationMessageReceivedEventArgs args)
        {
            string[] topic = args.ApplicationMessage.Topic.Split('/');
            string request = Encoding.UTF8.GetString(args.ApplicationMessage.Payload);
            try
            {
                string answer = Answer(topic[1], JObject.Parse(request)).ToString(Formatting.None);
                Program.Log("SOLRIFEN DCU", args.ApplicationMessage.Topic + " " + request + " -> " + answer);
                // Not awaited: its acknowledgement arrives on the loop that is running this call.
                client.publishAsync(topic[0], topic[1] + "_response", answer);
            }
            catch (Exception e)
            {
                Program.Log("SOLRIFEN DCU", args.ApplicationMessage.Topic + " " + request + " not answered: " + e.Message);
            }
        }

        private JObject Answer(string topic, JObject request)
        {
            if (topic == "shadow_update_cloud")
                return new JObject { ["devices"] = new JObject { ["rf_dlms"] = new JArray(request["rf_dlms"].Where(d => !string.IsNullOrEmpty((string)d["physical_id"]))) } };
            var meter = request["rf_dlms"];
            string macId = (string)meter["MacId"], reqId = (string)meter["Reqid"];
            if (topic == "connstat_cloud")
                return new JObject { ["rf_dlms"] = new JArray(new JObject { ["MacId"] = macId, ["Status"] = meter["Status"], ["Reqid"] = reqId }) };
            if (topic == "on_demand_time_update")
                return new JObject { ["MacId"] = macId, ["ReqId"] = reqId, ["registerValues"] = new JArray(new JObject { ["successCode"] = "1", ["successMessage"] = "time set to " + meter["Status"] }) };

            Dictionary<string, JObject> queries;
            JObject held = null;
            bool holds = Meters.TryGetValue(macId, out queries) && queries.TryGetValue(topic, out held);
            var answer = holds ? (JObject)held.DeepClone()
                : new JObject { ["error"] = new JArray(new JObject { ["errorCode"] = "1", ["errorMessage"] = "no " + topic + " answer for MAC id " + macId, ["errorSource"] = Name }) };
            answer["dcuSerialNo"] = Name;
            answer["MacId"] = macId;
            answer["ReqId"] = reqId;
            return answer;
        }

        public void onDisconnected(object obj, MqttClientDisconnectedEventArgs args)
        {
            Program.Log("SOLRIFEN DCU", Name + " lost the broker");
        }
    }
}
