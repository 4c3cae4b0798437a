/*
 * Listens for DLMS wrapper connections on all IPv4 addresses at the given port. Each connection
 * goes to a thread pool that builds handlers with a DLMS protocol factory. The listener is
 * registered with ServerManager before dispatching, and ConfigurableConsts.DlmsServerThreads sets
 * the pool size. The constructor installs the base class's default per-meter sync strategy.
 */
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;


namespace DALRETEC.Atomic.Servers.Servers
{
    public class HeadEndDLMSServer : IServer
    {
        private readonly int _port;

        public HeadEndDLMSServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            var tcpListener = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            ITcpProtocolFactory tcpProtocolFactory = new DLMSProtocolFactory(this);
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(ConfigurableConsts.DlmsServerThreads);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Wrapper);
        }
    }
}
