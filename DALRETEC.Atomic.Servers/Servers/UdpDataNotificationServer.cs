/*
 * Binds a UDP socket to the given port and adds it to ServerManager's UDP list. It then hands the
 * socket to a dispatcher pool of two threads, which builds handlers from a UDP data-notification
 * protocol factory. The constructor installs the sync strategy before listening starts.
 */
using System.Net.Sockets;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.SyncingToMaster;

namespace DALRETEC.Atomic.Servers.Servers
{
    /// <summary>
    /// A UDP data-notification server.
    /// </summary>
    class UdpDataNotificationServer : IServer
    {
        private readonly int _port;

        public UdpDataNotificationServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            
            // The UdpClient(int) constructor binds to the local port at once and throws
            // SocketException if the port cannot be bound.
            var udpListener = new UdpClient(_port);
            ServerManager.Instance.UdpClients.Add(udpListener);
            IProtocolFactory protocolFactory = new UdpDataNotificationProtocolFactory(this);
            IUdpDispatcher udpDispatcher = new UdpPoolDispatcher(2);
            // Unlike the TCP servers, this dispatcher receives no ApplicationProtocol argument.
            udpDispatcher.startDispatching(udpListener, protocolFactory, _port);

        }
        /// <summary>
        /// Reports each notification as an event through EveryEventSync, as the TCP server does.
        /// </summary>
        public override ISyncToMaster createSyncToMaster()
        {
            return new EveryEventSync();
        }
    }
}
