// Stand-in for the MQTTnet client library (namespace MQTTnet.Client): an MQTT 3.1.1 client over plain TCP.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Client
{
    public interface IMqttClient
    {
        bool IsConnected { get; }

        /// <summary>
        /// Raised on the receive loop for each PUBLISH from the broker; a QoS 1 message is
        /// acknowledged after the handlers return.
        /// </summary>
        event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        /// <summary>
        /// Raised once whenever an established connection ends, by DisconnectAsync or by the
        /// broker or network.
        /// </summary>
        event EventHandler<MqttClientDisconnectedEventArgs> Disconnected;

        Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options);

        Task DisconnectAsync();

        Task PublishAsync(MqttApplicationMessage applicationMessage);

        Task<IList<MqttSubscribeResult>> SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel);
    }

    /// <summary>
    /// These args carry nothing in this stub; MQTTnet's own disconnected args report the reason,
    /// the exception and whether the client was connected.
    /// </summary>
    public class MqttClientDisconnectedEventArgs : EventArgs
    {
    }

    public class MqttClientConnectResult
    {
        public MqttClientConnectResult(bool isSessionPresent)
        {
            IsSessionPresent = isSessionPresent;
        }

        public bool IsSessionPresent { get; }
    }

    public class MqttClientOptions
    {
        public string Server { get; set; }

        /// <summary>
        /// Null means the MQTT default port 1883.
        /// </summary>
        public int? Port { get; set; }

        public string ClientId { get; set; } = Guid.NewGuid().ToString("N");

        public bool CleanSession { get; set; } = true;

        /// <summary>
        /// Zero turns keep-alive off: no PINGREQ is sent and the broker does not time the client out.
        /// </summary>
        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);
    }

    public class MqttClientOptionsBuilder
    {
        private readonly MqttClientOptions _options = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int? port = null)
        {
            _options.Server = server;
            _options.Port = port;
            return this;
        }

        public MqttClientOptionsBuilder WithClientId(string clientId)
        {
            _options.ClientId = clientId;
            return this;
        }

        public MqttClientOptionsBuilder WithCleanSession(bool cleanSession = true)
        {
            _options.CleanSession = cleanSession;
            return this;
        }

        public MqttClientOptionsBuilder WithKeepAlivePeriod(TimeSpan keepAlivePeriod)
        {
            _options.KeepAlivePeriod = keepAlivePeriod;
            return this;
        }

        public MqttClientOptions Build()
        {
            return _options;
        }
    }

    internal class MqttClient : IMqttClient
    {
        private const int DefaultPort = 1883;
        private const byte Connect = 0x10, Publish = 0x30, PubAck = 0x40, Subscribe = 0x82, PingReq = 0xC0, Disconnect = 0xE0;

        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<ushort, TaskCompletionSource<byte[]>> _awaitingAck = new ConcurrentDictionary<ushort, TaskCompletionSource<byte[]>>();
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private TaskCompletionSource<byte[]> _connAck;
        private CancellationTokenSource _keepAlive;
        private Task _readLoop;
        private int _lastPacketId;
        private volatile bool _isConnected;

        public bool IsConnected => _isConnected;

        public event EventHandler<MqttApplicationMessageReceivedEventArgs> ApplicationMessageReceived;

        public event EventHandler<MqttClientDisconnectedEventArgs> Disconnected;

        /// <summary>
        /// Opens the TCP connection, sends CONNECT and waits for CONNACK; throws if the broker
        /// refuses or closes the connection.
        /// </summary>
        public async Task<MqttClientConnectResult> ConnectAsync(MqttClientOptions options)
        {
            _tcpClient = new TcpClient();
            await _tcpClient.ConnectAsync(options.Server, options.Port ?? DefaultPort);
            _stream = _tcpClient.GetStream();
            _connAck = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            _keepAlive = new CancellationTokenSource();
            _readLoop = Task.Run(() => ReadLoopAsync(_tcpClient, _stream));

            ushort keepAliveSeconds = (ushort)options.KeepAlivePeriod.TotalSeconds;
            // The CONNECT carries only the client id, the clean-session flag and the keep-alive
            // period. There is no user name, password or will, and the socket is plain TCP with no
            // TLS, all of which MQTTnet's options can add.
            var body = new MemoryStream();
            WriteString(body, "MQTT");
            body.WriteByte(4); // protocol level of MQTT 3.1.1
            body.WriteByte(options.CleanSession ? (byte)0x02 : (byte)0x00);
            WriteUInt16(body, keepAliveSeconds);
            WriteString(body, options.ClientId);
            await SendAsync(Connect, body.ToArray());

            // The wait for CONNACK has no time limit here, while MQTTnet bounds it with the
            // timeout in its options. A refusal throws IOException in this stub, where MQTTnet
            // throws MqttConnectingFailedException.
            byte[] connAck = await _connAck.Task;
            if (connAck[1] != 0)
            {
                _tcpClient.Close();
                throw new IOException("The MQTT broker refused the connection with return code " + connAck[1]);
            }
            if (keepAliveSeconds > 0)
            {
                _ = PingAsync(TimeSpan.FromSeconds(keepAliveSeconds), _keepAlive.Token);
            }
            return new MqttClientConnectResult((connAck[0] & 0x01) != 0);
        }

        public async Task DisconnectAsync()
        {
            if (_tcpClient == null)
            {
                return;
            }
            try
            {
                if (_isConnected)
                {
                    await SendAsync(Disconnect, new byte[0]);
                }
            }
            catch (IOException)
            {
                // The broker closes on DISCONNECT, and the receive loop may close the socket before
                // the write completes.
            }
            finally
            {
                _tcpClient.Close();
                await _readLoop;
            }
        }

        /// <summary>
        /// A QoS 1 message completes when its PUBACK arrives; a QoS 0 one when it is written.
        /// </summary>
        public async Task PublishAsync(MqttApplicationMessage applicationMessage)
        {
            EnsureConnected();
            var body = new MemoryStream();
            WriteString(body, applicationMessage.Topic);
            byte header = Publish;
            Task<byte[]> pubAck = null;
            // Any level other than AtLeastOnce goes out as QoS 0. MQTTnet also supports QoS 2
            // (ExactlyOnce), which this stub's enum does not have.
            if (applicationMessage.QualityOfServiceLevel == MqttQualityOfServiceLevel.AtLeastOnce)
            {
                header |= 0x02;
                ushort packetId = NextPacketId();
                pubAck = AwaitAck(packetId);
                WriteUInt16(body, packetId);
            }
            byte[] payload = applicationMessage.Payload ?? new byte[0];
            body.Write(payload, 0, payload.Length);
            await SendAsync(header, body.ToArray());
            if (pubAck != null)
            {
                await pubAck;
            }
        }

        /// <summary>
        /// Subscribes one topic filter and returns the SUBACK result for it.
        /// </summary>
        public async Task<IList<MqttSubscribeResult>> SubscribeAsync(string topic, MqttQualityOfServiceLevel qualityOfServiceLevel)
        {
            EnsureConnected();
            ushort packetId = NextPacketId();
            var body = new MemoryStream();
            WriteUInt16(body, packetId);
            WriteString(body, topic);
            body.WriteByte((byte)qualityOfServiceLevel);
            Task<byte[]> subAck = AwaitAck(packetId);
            await SendAsync(Subscribe, body.ToArray());

            byte[] ack = await subAck;
            var results = new List<MqttSubscribeResult>();
            for (int i = 2; i < ack.Length; i++)
            {
                results.Add(new MqttSubscribeResult((MqttSubscribeReturnCode)ack[i]));
            }
            return results;
        }

        private void EnsureConnected()
        {
            if (!_isConnected)
            {
                throw new InvalidOperationException("The MQTT client is not connected");
            }
        }

        private ushort NextPacketId()
        {
            return (ushort)((uint)Interlocked.Increment(ref _lastPacketId) % 65535 + 1);
        }

        private Task<byte[]> AwaitAck(ushort packetId)
        {
            var ack = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            _awaitingAck[packetId] = ack;
            return ack.Task;
        }

        /// <summary>
        /// Sends PINGREQ every period, whether or not other packets were sent, and never checks for
        /// a PINGRESP, so a broker that stops answering pings does not end the connection.
        /// MQTTnet's keep-alive waits for the PINGRESP and disconnects when it does not arrive.
        /// </summary>
        private async Task PingAsync(TimeSpan period, CancellationToken token)
        {
            try
            {
                while (true)
                {
                    await Task.Delay(period, token);
                    await SendAsync(PingReq, new byte[0]);
                }
            }
            catch (Exception)
            {
                // Cancelled or the connection is gone; the receive loop reports the disconnect.
            }
        }

        /// <summary>
        /// Reads packets until the connection ends, then fails whatever still waits for an
        /// acknowledgement and raises Disconnected if the connection had been accepted.
        /// </summary>
        private async Task ReadLoopAsync(TcpClient tcpClient, NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    byte header = (await ReadExactAsync(stream, 1))[0];
                    int length = 0;
                    int shift = 0;
                    byte digit;
                    do
                    {
                        digit = (await ReadExactAsync(stream, 1))[0];
                        length |= (digit & 0x7F) << shift;
                        shift += 7;
                    }
                    while ((digit & 0x80) != 0);
                    byte[] body = await ReadExactAsync(stream, length);

                    switch (header >> 4)
                    {
                        case 2: // CONNACK
                            _isConnected = body[1] == 0;
                            _connAck.TrySetResult(body);
                            break;
                        case 3: // PUBLISH
                            await ReceivePublishAsync(header, body);
                            break;
                        case 4: // PUBACK
                        case 9: // SUBACK
                            if (_awaitingAck.TryRemove(ReadUInt16(body, 0), out TaskCompletionSource<byte[]> ack))
                            {
                                ack.TrySetResult(body);
                            }
                            break;
                        // PINGRESP needs no action.
                    }
                }
            }
            catch (Exception)
            {
                // End of stream, a closed socket or a malformed packet all end the connection.
            }

            _keepAlive.Cancel();
            tcpClient.Close();
            bool wasConnected = _isConnected;
            _isConnected = false;
            var closed = new IOException("The MQTT connection is closed");
            _connAck.TrySetException(closed);
            foreach (ushort packetId in _awaitingAck.Keys)
            {
                if (_awaitingAck.TryRemove(packetId, out TaskCompletionSource<byte[]> pending))
                {
                    pending.TrySetException(closed);
                }
            }
            // A connect that fails before CONNACK accepts it raises no Disconnected here.
            // MQTTnet's client raises its disconnected event for failed connects as well, with
            // ClientWasConnected false.
            if (wasConnected)
            {
                Disconnected?.Invoke(this, new MqttClientDisconnectedEventArgs());
            }
        }

        private async Task ReceivePublishAsync(byte header, byte[] body)
        {
            int qos = (header >> 1) & 0x03;
            int topicLength = ReadUInt16(body, 0);
            string topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int offset = 2 + topicLength;
            ushort packetId = 0;
            if (qos > 0)
            {
                packetId = ReadUInt16(body, offset);
                offset += 2;
            }
            byte[] payload = new byte[body.Length - offset];
            Buffer.BlockCopy(body, offset, payload, 0, payload.Length);

            var message = new MqttApplicationMessage { Topic = topic, Payload = payload, QualityOfServiceLevel = (MqttQualityOfServiceLevel)qos };
            ApplicationMessageReceived?.Invoke(this, new MqttApplicationMessageReceivedEventArgs(message));
            if (qos == 1)
            {
                await SendAsync(PubAck, new[] { (byte)(packetId >> 8), (byte)packetId });
            }
        }

        /// <summary>
        /// Writes one packet: the fixed header byte, the remaining length and the body.
        /// </summary>
        private async Task SendAsync(byte header, byte[] body)
        {
            var packet = new MemoryStream();
            packet.WriteByte(header);
            int length = body.Length;
            do
            {
                byte digit = (byte)(length & 0x7F);
                length >>= 7;
                packet.WriteByte(length > 0 ? (byte)(digit | 0x80) : digit);
            }
            while (length > 0);
            packet.Write(body, 0, body.Length);

            await _sendLock.WaitAsync();
            try
            {
                await _stream.WriteAsync(packet.GetBuffer(), 0, (int)packet.Length);
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private static async Task<byte[]> ReadExactAsync(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await stream.ReadAsync(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        private static ushort ReadUInt16(byte[] buffer, int offset)
        {
            return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
        }

        private static void WriteUInt16(Stream stream, ushort value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static void WriteString(Stream stream, string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteUInt16(stream, (ushort)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
