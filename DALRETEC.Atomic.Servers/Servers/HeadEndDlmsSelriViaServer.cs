/*
 * Runs the SelriVia DLMS head end: it listens on every local IPv4 address at the given port, adds
 * the listener to the shared ServerManager list, and dispatches connections to a sized thread
 * pool. It also replaces the master-sync strategy with one that reports each meter to the master
 * on its own.
 */
using System.Net;
using System.Net.Sockets;
using Contracts;
using DALRETEC.Atomic.Servers.Dispatchers;
using DALRETEC.Atomic.Servers.ProtocolsFactories;
using DALRETEC.Atomic.Servers.ProtocolsFactories.TcpProtocolFactories;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Servers.SyncingToMaster;
using DALRETEC.Atomic.Servers.SyncingToMaster.EveryMeterSyncComposites;

namespace DALRETEC.Atomic.Servers.Servers
{
    public class HeadEndDlmsSelriViaServer : IServer
    {
        private readonly int _port;
        public HeadEndDlmsSelriViaServer(int p)
        {
            _port = p;
            // Virtual dispatch reaches the override below, so each instance gets its own
            // EveryMeterSync.
            syncToMaster = createSyncToMaster();
        }

        public override void StartListening()
        {
            TcpListener tcpListener2 = new TcpListener(IPAddress.Any, _port);
            ServerManager.Instance.TcpListeners.Add(tcpListener2);
            ITcpProtocolFactory protocolFactory = new DLMSProtocolSelriViaFactory(this);
            ITcpDispatcher dispatcher = new TcpPoolDispatcher(DALRETEC.Atomic.Common.ConfigurableConsts.CustomSelriViaServerThreads);
            dispatcher.startDispatching(tcpListener2, protocolFactory, _port, ApplicationProtocol.Solnevik);
        }
        public override ISyncToMaster createSyncToMaster()
        {
            // With SingleSyncThenUpdate the master reply arrives before the meter joins the
            // connected meters.
            return new EveryMeterSync(new SingleSyncThenUpdate());

        }
    }
}
