/*
 * Listens for TCP connections on every local IPv4 address at the given port and hands each
 * accepted connection to a thread-pool dispatcher, which builds the SoldaRo DLMS protocol handler
 * through a factory that holds this server.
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
    public class HeadEndDLMSServerSoldaRo : IServer
    {
        private readonly int _port;
        public HeadEndDLMSServerSoldaRo(int p)
        {
            _port = p;
            // This class does not override createSyncToMaster, so the inherited strategy is used.
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            TcpListener tcpListener2 = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener2);
            ITcpProtocolFactory protocolFactory = new DLMSProtocoSoldaroFactory(this);
            // The pool size comes from configuration, not from the constructor.
            ITcpDispatcher dispatcher = new TcpPoolDispatcher(DALRETEC.Atomic.Common.ConfigurableConsts.CustomSoldaRoServerThreads);
            dispatcher.startDispatching(tcpListener2, protocolFactory, _port, ApplicationProtocol.Solnevik);
        }
    }
}
