/*
 * Receives UDP datagrams on a shared UdpClient and runs one protocol session per datagram until
 * KillListener is set. The pool dispatcher launches a fixed number of receive loops without
 * awaiting them. Each datagram gets a fresh meter whose connection manager is replaced by one
 * primed with that datagram's bytes.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.TCP;
using Hes.Models;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.Dispatchers
{
    class UdpPoolDispatcher: IUdpDispatcher
    {
        private int _ThreadPoolNumber;
        public UdpPoolDispatcher(int ThreadPoolNumber)
        {
            _ThreadPoolNumber = ThreadPoolNumber;
        }
        public async Task startDispatching(UdpClient udpClient, IProtocolFactory protoFactory, int port)
        {
            // All loops share one UdpClient and one factory, and they are not awaited, so this
            // returns once they are launched.
            for (int i = 0; i < _ThreadPoolNumber; i++)
            {
                UdpDispatchLoop dl = new UdpDispatchLoop(udpClient, protoFactory, port);

                dl.rundispatcherAsync();
            }
        }
    }

    class UdpDispatchLoop
    {
        private UdpClient udpClient;
        private IProtocolFactory protoFactory;
        private int port;

        public UdpDispatchLoop(UdpClient udpClient, IProtocolFactory protoFactory, int port)
        {
            this.udpClient = udpClient;
            this.protoFactory = protoFactory;
            this.port = port;
        }

        public async Task rundispatcherAsync()
        {
            // An exception in one pass is dropped, and the loop goes back to waiting for the next
            // datagram.
            while (!ServerManager.Instance.KillListener)
            {
                try
                {
                    var remoteIPEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);

                    var result = await udpClient.ReceiveAsync();
                    Byte[] byteBuffer = result.Buffer;
                    
                    // The meter reads the datagram already received, not the shared socket.
                    var meter = new MeterFactory().createMeter(udpClient, "FID2");
                    // The meter comes from MeterFactory directly rather than from the protocol
                    // factory's CreateMeter, which throws for the UDP factory. Only CreateProtocol
                    // is used from the factory.
                    meter.meterProtcol.ConManager = new Hes.Models.TransportLayers.DummyConnectionManager(byteBuffer.ToList());
                    var protocol = protoFactory.CreateProtocol(meter);
                    if (!ServerManager.Instance.KillListener)
                    {
                        await protocol.handleclient();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
