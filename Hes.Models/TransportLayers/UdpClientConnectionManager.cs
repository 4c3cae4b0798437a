/*
 * Exchanges meter traffic as UDP datagrams with one fixed remote endpoint. The constructor
 * connects a UdpClient to that endpoint, each send transmits the whole byte list as one datagram,
 * and each read returns one received datagram as a MemoryStream. The sync and async forms behave
 * alike. After killUdpClient closes the client, the other members can no longer use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public class UdpClientConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Connected in the constructor and set to null by killUdpClient.
        /// </summary>
        private UdpClient udpClient;
        private IPEndPoint udpClientRemoteIpEp;
        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.UdpClient;
        }


        public UdpClientConnectionManager(IPAddress ipTarget, int portTarget)
        {
            try
            {
                udpClientRemoteIpEp = new IPEndPoint(ipTarget, portTarget);
                udpClient = new UdpClient();
                // Connect fixes the default destination, which lets Send and SendAsync be called
                // without an endpoint.
                udpClient.Connect(udpClientRemoteIpEp);
            }
            catch (Exception)
            {
            }
        }

        public override void SendBytes(List<byte> bytes)
        {
            try
            {
                this.sendUdp(this.udpClient, bytes);
            }
            catch (Exception ex)
            {
                // Send failures are rethrown with the disconnect text followed directly by the
                // original message.
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        private void sendUdp(UdpClient udp, List<byte> sendBytes)
        {
            // The whole list goes out as a single datagram.
            udp.Send(sendBytes.ToArray(), sendBytes.Count);
        }
        /// <summary>
        /// Blocks until a datagram arrives and returns its bytes as one stream.
        /// </summary>
        public override MemoryStream ReadBytes(int len)
        {
            try
            {
                return this.ReadUdp(this.udpClient, this.udpClientRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private MemoryStream ReadUdp(UdpClient udp, IPEndPoint ipRemote)
        {
            // Receive fills ipRemote with the sender's endpoint; because ipRemote is a parameter,
            // the udpClientRemoteIpEp field keeps its value.
            Byte[] bytesReceived = udp.Receive(ref ipRemote);
            return new MemoryStream(bytesReceived);
        }

        public override MemoryStream ReadBytes()
        {
            try
            {
                return this.ReadUdp(this.udpClient, this.udpClientRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Releases the client through killUdpClient and returns true once that call has returned.
        /// </summary>
        public override bool killTheConnections()
        {
            try
            {
                this.killUdpClient();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool killUdpClient()
        {
            try
            {
                // The field is nulled after Close, so a second call skips this block and still
                // returns true.
                if (this.udpClient != null)
                {
                    this.udpClient.Close();
                    this.udpClient = null;

                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool isDataAvailabale()
        {
            // Available counts bytes queued for reading, so any pending datagram makes this true.
            // It needs the client, so it cannot be used after killUdpClient.
            return udpClient.Available > 0;
        }

        public override async Task SendBytesAsync(List<byte> bytes)
        {
            try
            {
                await this.sendUdpAsync(this.udpClient, bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        private async Task sendUdpAsync(UdpClient udp, List<byte> sendBytes)
        {
            await udp.SendAsync(sendBytes.ToArray(), sendBytes.Count);
        }

        public override async Task<MemoryStream> ReadBytesAsync(int len)
        {
            try
            {
                return await this.ReadUdpAsync(this.udpClient, this.udpClientRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<MemoryStream> ReadUdpAsync(UdpClient udp, IPEndPoint ipRemote)
        {
            // ReceiveAsync yields the datagram together with its sender; only the payload is kept.
            UdpReceiveResult res = await udp.ReceiveAsync();

            return new MemoryStream(res.Buffer);
        }

        public override async Task<MemoryStream> ReadBytesAsync()
        {
            try
            {
                return await this.ReadUdpAsync(this.udpClient, this.udpClientRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
