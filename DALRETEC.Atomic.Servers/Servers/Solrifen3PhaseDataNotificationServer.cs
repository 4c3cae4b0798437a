/*
 * Listens on all IPv4 addresses for three-phase data-notification connections. It dispatches them
 * with the Wrapper protocol to a pool whose size comes from
 * ConfigurableConsts.TcpDataNotificationServerThreads, and builds handlers with the matching
 * protocol factory. It overrides the sync strategy with EveryEventSync, which the constructor
 * installs; that is not a gather type, so assigning it starts no full sync.
 */
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.SyncingToMaster;

namespace DALRETEC.Atomic.Servers.Servers
{
    class Solrifen3PhaseDataNotificationServer : IServer
    {
        private readonly int _port;

        public Solrifen3PhaseDataNotificationServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }
        public override void StartListening()
        {
            var tcpListener = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            var tcpProtocolFactory = new Solrifen3PhaseDataNotificationFactory(this);
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(ConfigurableConsts.TcpDataNotificationServerThreads);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Wrapper);

        }
        public override DALRETEC.Atomic.Servers.SyncingToMaster.ISyncToMaster createSyncToMaster()
        {
            return new EveryEventSync();
        }

    }
}
