/*
 * Listens for data-notification connections and dispatches them with the Wrapper protocol to a
 * pool whose size comes from ConfigurableConsts.TcpDataNotificationServerThreads. EveryEventSync
 * is its sync strategy.
 */
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.SyncingToMaster;

namespace DALRETEC.Atomic.Servers.Servers
{
    class TcpDataNotificationServer : IServer
    {
        private readonly int _port;

        public TcpDataNotificationServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }
        public override void StartListening()
        {
            // Binds the IPv6 any-address, unlike the other TCP servers here, which bind
            // IPAddress.Any for IPv4.
            var tcpListener = new TcpListener(IPAddress.IPv6Any, _port); 
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            var tcpProtocolFactory = new TcpDataNotificationProtocolFactory(this);
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(ConfigurableConsts.TcpDataNotificationServerThreads);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Wrapper);

        }
        public override DALRETEC.Atomic.Servers.SyncingToMaster.ISyncToMaster createSyncToMaster()
        {
            // Installed by the constructor; EveryEventSync is not a gather type, so assigning it
            // starts no full sync.
            return new EveryEventSync();
        }

    }
}
