/*
 * Opens a TCP listener on _port for SOLRIFEN devices and registers it with ServerManager.
 * Connections are dispatched to handlers from SolrifenProtocolFactory under the Wrapper protocol.
 * The sync strategy is the base EveryMeterSync.
 */
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.ProtocolsFactories.TcpProtocolFactories;
namespace DALRETEC.Atomic.Servers.Servers.TcpServers
{
    /// <summary>
    /// A TCP server for SOLRIFEN devices. It shares the SolrifenServerThreads pool size with
    /// SolrifenMeterDummyServer.
    /// </summary>
    public class SolrifenMeterServer : IServer
    {
        private readonly int _port;

        public SolrifenMeterServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            // The listener is created but not started in this method.
            var tcpListener = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            ITcpProtocolFactory tcpProtocolFactory = new SolrifenProtocolFactory(this);
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(ConfigurableConsts.SolrifenServerThreads);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Wrapper);
        }
    }
}
