/*
 * Opens a RabbitMQ connection and channel as soon as an instance is built, declares a durable
 * fanout exchange plus two durable queues (the queue name and the name with ".temp"), and binds
 * both to the exchange. Send turns any object into UTF-8 JSON and publishes it to that exchange.
 * Broker blocked and unblocked events flip a shared flag that makes Send wait before publishing.
 * When publishing fails, Send logs the failure, waits 30 seconds and calls itself again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.RabbitMq;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace RabbitMq.Sender
{
    public class RabbitSender: IRabbitSender
    {
        public  readonly string HostName;
        public readonly string UserName;
        public readonly string Password;
        public string QueueName { get; set; }
        /// <summary>
        /// Read by InitialConnection when declaring and binding, and by Send when publishing, so
        /// changing it after construction makes Send publish to an exchange this instance never
        /// declared.
        /// </summary>
        public string Exchange { get; set; } = "ex.fanout";

        /// <summary>
        /// Created in InitialConnection and used by every Send; after the constructor returns
        /// without throwing it is set.
        /// </summary>
        private IModel model;
        
        public static IDictionary<string, List<RabbitSender>> Senders = new Dictionary<string, List<RabbitSender>>();

        public static List<RabbitSender> AsyncResponseSenders = new List<RabbitSender>();
        public static List<RabbitSender> CommunicationSenders = new List<RabbitSender>();

        public const string ASYNC_BASIC_RESPONSES = "ASYNC_BASIC_RESPONSES";
        public const string SERVERS_COMMUNICATION = "SERVERS_COMMUNICATION";

        /// <summary>
        /// Set by the broker's blocked notification and cleared by the unblocked one; Send polls
        /// it.
        /// </summary>
        private bool slowDown = false;

        public RabbitSender(string hostName, string username, string password, string queue)
        {
            this.HostName = hostName;
            this.UserName = username;
            this.Password = password;
            this.QueueName = queue;
            // Connecting here means an unreachable broker makes the constructor throw, since
            // InitialConnection rethrows after logging.
            InitialConnection();
        }

        public void InitialConnection()
        {
            try
            {
                var factory = new ConnectionFactory
                {
                    HostName = this.HostName,
                    UserName = this.UserName,
                    Password = this.Password,
                    RequestedHeartbeat = TimeSpan.FromSeconds(ConfigurableConsts.RabbitRequestHeartbitTime)
                };

                var conn = factory.CreateConnection();
               
                conn.ConnectionUnblocked +=  Connection_ConnectionUnblocked;
                conn.ConnectionBlocked += Connection_ConnectionBlocked;

                this.model = conn.CreateModel();

                // Arguments are durable true, exclusive false, autoDelete false.
                model.QueueDeclare(QueueName, true, false, false, null);
                model.ExchangeDeclare(Exchange, "fanout", true, false, null);

                model.QueueDeclare(QueueName+".temp", true, false, false, null);
  

                model.QueueBind(QueueName, Exchange, "", null);
                // Bound to the same fanout exchange, the ".temp" queue gets a copy of every
                // message the main queue gets.
                model.QueueBind(QueueName+ ".temp", Exchange, "", null);
            }
            catch (Exception e)
            {
                DebugFileLogger dfl = new DebugFileLogger();
                dfl.logFilePath = "Rabbit InitialProblem";
                dfl.writeEntry(e.Message);
                throw;
            }
        }

        private void Connection_ConnectionBlocked(object sender, ConnectionBlockedEventArgs e)
        {
            DebugFileLogger dfl = new DebugFileLogger();
            dfl.logFilePath = "Rabbit Connection Blocked";
            dfl.writeEntry(e.Reason);
            slowDown = true;
        }

        private void Connection_ConnectionUnblocked(object sender, EventArgs e)
        {
            DebugFileLogger dfl = new DebugFileLogger();
            dfl.logFilePath = "Rabbit Connection UnBlocked";
            dfl.writeEntry("");
            slowDown = false;
        }

        public async Task Send(object data)
        {
            try
            {
                string json = JsonConvert.SerializeObject(data);
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                // Checked every 30 seconds while the broker reports the connection as blocked.
                while(slowDown)
                {
                   await Task.Delay(30000);
                }
                // A fanout exchange ignores the routing key, so QueueName here does not limit
                // which bound queues receive the message.
                this.model.BasicPublish(this.Exchange, this.QueueName, null, bytes);
            }
            catch (Exception ex)
            {
                DebugFileLogger dfl = new DebugFileLogger();
                dfl.logFilePath = "Rabbit sendProblem";
                var readings = data as List<Reading>;
                // Prefixes the first reading's id only when data is a non-empty List<Reading>.
                dfl.writeEntry((readings != null && readings.Count > 0 ? readings[0].ReadingId + "" : "") + ex.Message);
                await Task.Delay(30000);
                try
                {
                    await Send(data);
                }
                catch
                {
                    // A failure in the nested retry surfaces as this first exception.
                    throw ex;
                }
            }
        }
    }
}
