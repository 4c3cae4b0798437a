using Mqtt.Client;
using MQTTnet;
using MQTTnet.Client;
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solrifen.Core
{
    /// <summary>
    /// Holds where the MQTT broker is (set at start-up from the master's init values) and the one
    /// client that publishes on-demand requests to Solrifen meters and hands their answers back.
    /// The push side (MqttEngine) keeps its own client.
    /// </summary>
    public class SolrifenMqttServer : IBeltemexReceiver
    {
        private SolrifenMqttServer() { }
        public static SolrifenMqttServer Instance = new SolrifenMqttServer();

        public string mqttServer { get; set; }
        public int mqttServerPort { get; set; }

        private IBeltemexMqttClient mqttClient;
        private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// One lock per response topic: an answer carries no reliable request id, so only one
        /// request may wait on a topic at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> topicLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> waitingResponses = new ConcurrentDictionary<string, TaskCompletionSource<string>>();

        /// <summary>
        /// Publishes payload on meterName/requestTopic and returns the first payload that arrives on
        /// meterName/responseTopic, or null when none comes within timeOut (waiting for an earlier
        /// request on the same topic counts against it). Broker errors are thrown.
        /// </summary>
        public async Task<string> sendAndReceiveAsync(string meterName, string requestTopic, string responseTopic, string payload, TimeSpan timeOut)
        {
            if (timeOut <= TimeSpan.Zero)
                return null;
            string responseKey = meterName + "/" + responseTopic;
            SemaphoreSlim topicLock = topicLocks.GetOrAdd(responseKey, key => new SemaphoreSlim(1, 1));
            using (var expiry = new CancellationTokenSource(timeOut))
            {
                try
                {
                    await topicLock.WaitAsync(expiry.Token);
                }
                catch (OperationCanceledException)
                {
                    return null;
                }
                try
                {
                    IBeltemexMqttClient client = await connectedClientAsync();
                    var response = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                    waitingResponses[responseKey] = response;
                    await client.subscribeAsync(meterName, responseTopic);
                    await client.publishAsync(meterName, requestTopic, payload);
                    Task expired = Task.Delay(Timeout.Infinite, expiry.Token);
                    if (await Task.WhenAny(response.Task, expired) != response.Task)
                        return null;
                    return await response.Task;
                }
                finally
                {
                    waitingResponses.TryRemove(responseKey, out _);
                    topicLock.Release();
                }
            }
        }

        /// <summary>
        /// Connects on first use and again after the connection was lost.
        /// </summary>
        private async Task<IBeltemexMqttClient> connectedClientAsync()
        {
            await connectLock.WaitAsync();
            try
            {
                if (mqttClient == null || !mqttClient.mqttClient.IsConnected)
                {
                    IBeltemexMqttClient client = new BeltemexMqttClient();
                    client.BeltemexReceiver = this;
                    await client.connectAsync(mqttServer, mqttServerPort, "OnDemands For Beltemex", true);
                    mqttClient = client;
                }
                return mqttClient;
            }
            finally
            {
                connectLock.Release();
            }
        }

        public void receive(object obj, MqttApplicationMessageReceivedEventArgs args)
        {
            TaskCompletionSource<string> response;
            if (waitingResponses.TryGetValue(args.ApplicationMessage.Topic, out response))
                response.TrySetResult(Encoding.UTF8.GetString(args.ApplicationMessage.Payload));
        }

        public void onDisconnected(object obj, MqttClientDisconnectedEventArgs args)
        {
            // Nothing to do: the next request sees the client is not connected and reconnects.
        }
    }
}
