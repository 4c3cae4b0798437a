/*
 * Opens a TCP listener on _port on all IPv4 interfaces and registers it with ServerManager.
 * Accepted connections go to a TcpPoolDispatcher that builds handlers with
 * SolrifenProtocolDummyFactory under the Wrapper protocol. The base createSyncToMaster is not
 * overridden, so syncing uses EveryMeterSync.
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
    /// Same as SolrifenMeterServer except that it uses SolrifenProtocolDummyFactory. Both read their thread
    /// count from SolrifenServerThreads.
    /// </summary>
    public class SolrifenMeterDummyServer : IServer
    {
        private readonly int _port;

        public SolrifenMeterDummyServer(int p)
        {
            _port = p;
            // EveryMeterSync is neither gathering type, so this assignment starts no full sync.
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            var tcpListener = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            ITcpProtocolFactory tcpProtocolFactory = new SolrifenProtocolDummyFactory(this);
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(ConfigurableConsts.SolrifenServerThreads);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Wrapper);
        }
    }
}
