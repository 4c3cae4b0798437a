/*
 * Listens for Solnevik water meter TCP connections on every local IPv4 address at the given port,
 * adds the listener to the shared ServerManager list, and lets a thread-pool dispatcher, sized
 * from configuration, build a handler for each connection through the protocol factory.
 */
using System.Net;
using System.Net.Sockets;
using Contracts;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.ProtocolsFactories.TcpProtocolFactories;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Servers.Servers
{
    public class SolnevikWaterMeterServer : IServer
    {
        private readonly int _port;
        public SolnevikWaterMeterServer(int p)
        {
            _port = p;
            // The inherited createSyncToMaster picks the sync strategy, since this class has no
            // override.
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            TcpListener tcpListener2 = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener2);
            ITcpProtocolFactory protocolFactory = new SolnevikWaterMeterProtocolFactory(this);
            ITcpDispatcher dispatcher = new TcpPoolDispatcher(DALRETEC.Atomic.Common.ConfigurableConsts.SolnevikServerThreads);
            dispatcher.startDispatching(tcpListener2, protocolFactory, _port,ApplicationProtocol.Solnevik);
        }
    }
}
