/*
 * Sets up a listener the same way as the DLMS server, but with an HDLC protocol factory and a
 * fixed pool of dispatcher threads. It keeps the base default sync strategy, which the constructor
 * installs before StartListening can accept a connection.
 */
using System.Net;
using System.Net.Sockets;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;

namespace DALRETEC.Atomic.Servers.Servers
{
    /// <summary>
    /// Listens for HDLC devices on _port over IPv4 and tags every connection with
    /// ApplicationProtocol.Hdlc, not Wrapper.
    /// </summary>
    public class HeadEndHDLCServer : IServer
    {
        private readonly int _port;

        public HeadEndHDLCServer(int p)
        {
            _port = p;
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            var tcpListener = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener);
            ITcpProtocolFactory tcpProtocolFactory = new HDLCProtocolFactory(this);
            // The pool size is fixed at 2 rather than read from ConfigurableConsts, as the DLMS
            // server does.
            ITcpDispatcher tcpDispatcher = new TcpPoolDispatcher(2);
            tcpDispatcher.startDispatching(tcpListener, tcpProtocolFactory, _port, Contracts.ApplicationProtocol.Hdlc);
        }
    }
}
