/*
 * Wraps one UdpClient as an IConnectionManager that talks to whichever peer sent the latest
 * datagram. Each read, sync or async, stores the sender in udpListenerRemoteIpEp. A send on an
 * unconnected socket then goes to that stored endpoint, which is IPAddress.Any with port 0 until
 * the first read. killTheConnections closes the socket and drops the reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    /// <summary>
    /// UDP listener bound to a local port that receives from any sender. It never calls Connect.
    /// </summary>
    public class UdpListenerConnectionManager : IConnectionManager
    {
        private UdpClient udpListener;
        /// <summary>
        /// Starts as Any:0 and is overwritten by every receive; the sync and async paths read and
        /// write this same field.
        /// </summary>
        private IPEndPoint udpListenerRemoteIpEp;
        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.UdpListener;
        }

        /// <summary>
        /// If binding the port fails, for example because it is already in use, the error is
        /// swallowed and udpListener stays null.
        /// </summary>
        public UdpListenerConnectionManager(int portServer)
        {
            try
            {
                this.udpListenerRemoteIpEp = new IPEndPoint(IPAddress.Any, 0);
                udpListener = new UdpClient(portServer);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes an existing socket. Closing this manager closes that shared socket too.
        /// </summary>
        public UdpListenerConnectionManager(UdpClient udpListener)
        {
            try
            {
                this.udpListenerRemoteIpEp = new IPEndPoint(IPAddress.Any, 0);
                // The endpoint starts again at Any:0 whatever the given socket has received
                // before.
                this.udpListener = udpListener;
            }
            catch (Exception)
            {
            }
        }

        public override void SendBytes(List<byte> bytes)
        {
            try
            {
                this.sendUdp(this.udpListener, bytes);
            }
            catch (Exception ex)
            {
                // Any send failure is rethrown as a plain Exception; only the original message
                // text, added straight after the fixed text, is kept.
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        /// <summary>
        /// Send without an endpoint needs a connected UdpClient. This client is never connected
        /// here, so replies go to the last sender unless the socket passed in is already connected.
        /// </summary>
        private void sendUdp(UdpClient udp, List<byte> sendBytes)
        {
            // A connected UdpClient does not accept the Send overload that takes an endpoint, so
            // the branch picks the overload that fits the socket's state.
            if (udp.Client.Connected)
                udp.Send(sendBytes.ToArray(), sendBytes.Count);
            else
                udp.Send(sendBytes.ToArray(), sendBytes.Count, this.udpListenerRemoteIpEp);
        }
        /// <summary>
        /// len is ignored. Each call returns one whole datagram from any sender.
        /// </summary>
        public override MemoryStream ReadBytes(int len)
        {
            try
            {
                return this.ReadUdp(this.udpListener, this.udpListenerRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private MemoryStream ReadUdp(UdpClient udp, IPEndPoint ipRemote)
        {
            // Blocks until a datagram arrives; the ref argument is replaced with the sender's
            // address and port.
            Byte[] bytesReceived = udp.Receive(ref ipRemote);
            // Storing the sender here is what lets the next send reply to it.
            this.udpListenerRemoteIpEp = ipRemote;
            return new MemoryStream(bytesReceived);
        }

        public override MemoryStream ReadBytes()
        {
            try
            {
                return this.ReadUdp(this.udpListener, this.udpListenerRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool killTheConnections()
        {
            try
            {
                this.killUdpListener();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool killUdpListener()
        {
            try
            {
                if (this.udpListener != null)
                {
                    this.udpListener.Close();
                    // With the field null, a second kill skips the Close and still returns true.
                    this.udpListener = null;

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
            // Available counts bytes already queued on the socket, so true means the next receive
            // has a datagram waiting.
            return udpListener.Available > 0;
        }
        public override async Task SendBytesAsync(List<byte> bytes)
        {
            try
            {
                await this.sendUdpAsync(this.udpListener, bytes);
            }
            catch (Exception ex)
            {
                throw new Exception("Meter has been Disconnected While Sending Bytes" + ex.Message);
            }
        }

        private async Task sendUdpAsync(UdpClient udp, List<byte> sendBytes)
        {
            // Same connected or unconnected choice as sendUdp, using the awaitable overloads.
            if (udp.Client.Connected)
                await udp.SendAsync(sendBytes.ToArray(), sendBytes.Count);
            else
                await udp.SendAsync(sendBytes.ToArray(), sendBytes.Count, this.udpListenerRemoteIpEp);
        }

        /// <summary>
        /// As with the sync ReadBytes, len has no effect; the whole next datagram is returned.
        /// </summary>
        public override async Task<MemoryStream> ReadBytesAsync(int len)
        {
            try
            {
                return await this.ReadUdpAsync(this.udpListener, this.udpListenerRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override async Task<MemoryStream> ReadBytesAsync()
        {
            try
            {
                return await this.ReadUdpAsync(this.udpListener, this.udpListenerRemoteIpEp);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<MemoryStream> ReadUdpAsync(UdpClient udp, IPEndPoint ipRemote)
        {
            // ReceiveAsync takes no endpoint argument; the sender comes back in RemoteEndPoint
            // instead.
            UdpReceiveResult res = await udp.ReceiveAsync();
            // Does the same job as the ref update in ReadUdp, so later sends go to this sender.
            this.udpListenerRemoteIpEp = res.RemoteEndPoint;

            return new MemoryStream(res.Buffer);
        }

        
    }
}
