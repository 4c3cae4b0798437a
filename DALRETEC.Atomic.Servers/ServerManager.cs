/*
 * Starts the head-end's network servers and watches the meter sockets they produce. RunListeners
 * creates one IServer per configured TCP or UDP port, appends it to servers, and launches its
 * StartListening on a thread-pool task without awaiting it. PollSockets runs as a long loop that
 * periodically finds directly attached DLMS meters whose listener socket has closed and calls
 * their onDisconnect. Kick sets KillListener, which ends that loop, clears the connected meters,
 * and stops the tracked listeners and clients; ReEnable then resets the lists and the flag before
 * the servers are started again. IsPortBusy and IsRFPortBusy report whether configured ports
 * already have an active listener on this machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Hes.Models;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Servers.Servers;
using DALRETEC.Atomic.Servers.Servers.TcpServers;
using DALRETEC.Atomic.Servers.TCP;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models.TransportLayers;
namespace DALRETEC.Atomic.Servers
{
    public class ServerManager
    {
        /// <summary>
        /// Stopped by Kick and replaced with an empty list by ReEnable.
        /// </summary>
        public List<TcpListener> TcpListeners = new List<TcpListener>();
        /// <summary>
        /// Closed by Kick and replaced with an empty list by ReEnable.
        /// </summary>
        public List<UdpClient> UdpClients = new List<UdpClient>();
        /// <summary>
        /// Every server started by runTcpListeners and runUdpListeners is appended here; ReEnable
        /// swaps in a new list rather than emptying this one.
        /// </summary>
        public List<IServer> servers = new List<IServer>();
        /// <summary>
        /// Set by Kick and cleared by ReEnable; PollSockets stops looping once it reads true, and
        /// EveryMeterSync.syncAll passes it to ConnectedMeters.UpdateTheConnectedMeters.
        /// </summary>
        public bool KillListener;
        /// <summary>
        /// TCP servers are launched before UDP ones; both methods return as soon as the tasks are
        /// queued, so the servers may not be listening yet when this returns.
        /// </summary>
        public void RunListeners()
        {
            runTcpListeners();
            runUdpListeners();
        }
        public void runUdpListeners()
        {

            IServer udp;

            Consts consts = new Consts();
            // UDP Data Notification (CoAP) Listen ports
            foreach (Consts.CoapUdpListening coapListeningPort in Enum.GetValues(typeof(Consts.CoapUdpListening)))
            {
                // Each CoapUdpListening enum value, cast to int, is used as the port number, so
                // each value in that enum yields one server.
                udp = new UdpDataNotificationServer((int)coapListeningPort);
                this.servers.Add(udp);
                // The task returned by StartNew is not kept, so an exception thrown inside
                // StartListening never reaches this method.
                Task.Factory.StartNew(udp.StartListening);
            }
        }
        public void runTcpListeners()
        {
            IServer server;
            var consts = new Common.Consts();
            // Ports come from Consts lists for some server kinds and from enum values for others;
            // an empty list simply starts no server of that kind.
            List<int> headEndPorts = consts.getHeadEndListenDLMSPorts();
            foreach (var hedPort in headEndPorts)
            {
                server = new HeadEndDLMSServer(hedPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // DLMSSelriVia
            List<int> DLMSSelriViaPorts = consts.getHeadEndListenDLMSSelriViaPorts();
            foreach (var hedPort in DLMSSelriViaPorts)
            {
                server = new HeadEndDlmsSelriViaServer(hedPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // HeadEndDLMSServerSoldaRo
            List<int> headEndBehindSazanPorts = consts.getHeadEndListenDLMSSoldaRoPorts();
            foreach (var hedPort in headEndBehindSazanPorts)
            {
                server = new HeadEndDLMSServerSoldaRo(hedPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // HDLC
            foreach (Consts.HeadEndListenHDLCPorts hdlcPort in Enum.GetValues(typeof(Consts.HeadEndListenHDLCPorts)))
            {
                server = new HeadEndHDLCServer((int)hdlcPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // SolnevikWaterServer
            List<int> solnevikWaterPorts = consts.getSolnevikWaterMeterServerListeningports();
            foreach (var hedPort in solnevikWaterPorts)
            {
                server = new SolnevikWaterMeterServer(hedPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }
            // SOLRIFENServer
            List<int> solrifenMeterPorts = consts.getSolrifenMeterServerListeningports();
            foreach (var hedPort in solrifenMeterPorts)
            {
                server = new SolrifenMeterServer(hedPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // SolrifenDummy Meter Handler and Server
            int dummyMeterServerPort = 3015;
            // The dummy SOLRIFEN server always listens on the fixed port 3015, outside the Consts port
            // lists, so IsPortBusy never checks it.
            server = new SolrifenMeterDummyServer(dummyMeterServerPort);
            this.servers.Add(server);
            Task.Factory.StartNew(server.StartListening);

            // TCP Data Notification Listen ports
            foreach (Consts.DataNotificationListenPorts dataNotificationPort in Enum.GetValues(typeof(Consts.DataNotificationListenPorts)))
            {
                server = new TcpDataNotificationServer((int)dataNotificationPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }

            // SOLRIFEN 3-Phase Data Notofication Listen Ports
            foreach (Consts.Solrifen3PhaseDataNotificationListenPorts dataNotificationPort in Enum.GetValues(typeof(Consts.Solrifen3PhaseDataNotificationListenPorts)))
            {
                server = new Solrifen3PhaseDataNotificationServer((int)dataNotificationPort);
                this.servers.Add(server);
                Task.Factory.StartNew(server.StartListening);
            }
        }
        public void RunRFListener()
        {
        }
        public async Task PollSockets()
        {
            // Waits 40000 ms (40 seconds) before the first pass, then repeats with
            // ConfigurableConsts.PollingTime between passes until KillListener is true.
            await Task.Delay(40000);
            while (!this.KillListener)
            {
                try
                {
                    var connectedMeters = ConnectedMeters.Instance.getMeters();
                    // Walks from the last index down, so if onDisconnect removes the current meter
                    // from this same list, the entries at lower indices still to be visited do not
                    // shift.
                    for (var i = connectedMeters.Count() - 1; i >= 0; i--)
                    {

                        // Null entries are logged to a debug file and skipped, not removed.
                        if (connectedMeters[i] == null)
                        {
                            var jp = string.Format(" We have a null meter in {0}th iteration of pollsocket of count ={1}", i, connectedMeters.Count());
                            DebugFileLogger dfl = new DebugFileLogger();
                            dfl.logFilePath = "null in connectedMeters PollSockets";
                            dfl.writeEntry(jp);
                            continue;
                        }
                        // Only meters on a listener socket are polled; RF meters and others have
                        // no socket to check.
                        if ((connectedMeters[i].ConManager as TcpListenerConnectionManager)?.listenerSocket != null)
                        {
                            // Only DlmsCosemMeter or its subclasses are checked, and of those only
                            // meters whose parentDc is null. For example, such a meter whose peer
                            // closed the socket polls readable with 0 bytes available, so
                            // IsConnected returns false and onDisconnect is called.
                            if (connectedMeters[i].GetType().IsSubclassOf(typeof(DlmsCosemMeter)) || connectedMeters[i].GetType() == typeof(DlmsCosemMeter))
                                if (((DlmsCosemMeter)connectedMeters[i]).parentDc == null)
                                    if (!((TcpListenerConnectionManager)connectedMeters[i].ConManager).listenerSocket.IsConnected())
                                    {
                                        connectedMeters[i].onDisconnect();
                                    }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // The messages of the first two inner-exception levels are added to the log
                    // line; each is empty when that level is absent.
                    var innerExceptionMSg1 = ex.InnerException == null ? string.Empty : ex.InnerException.Message;
                    var innerExceptionMSg2 = ex.InnerException == null ? string.Empty : ex.InnerException.InnerException == null ? string.Empty : ex.InnerException.InnerException.Message;
                    var jp = " Exception in pollsockets " + ex.Message + "---" + innerExceptionMSg1 + "---" + innerExceptionMSg2 + "Stack Trace: " + ex.StackTrace;
                    DebugFileLogger dfl = new DebugFileLogger();
                    dfl.logFilePath = "PollSockets";
                    dfl.writeEntry(jp);
                }

                // Also reached after an exception, so a failing pass does not end the loop; a Kick
                // takes effect at the next KillListener check after this delay.
                await Task.Delay(ConfigurableConsts.PollingTime);
            }
        }

        /// <summary>
        /// The flag is set first so PollSockets stops on its next check; then all connected meters
        /// are removed, the tracked TCP listeners are stopped and the UDP clients closed.
        /// </summary>
        public void Kick()
        {
            this.KillListener = true;
            ConnectedMeters.RemoveAllMeters();
            foreach (var tcpListener in this.TcpListeners)
            {
                tcpListener.Stop();
            }

            foreach (var udpClient in this.UdpClients)
            {
                udpClient.Close();
            }
        }

        /// <summary>
        /// Shared instance whose KillListener EveryMeterSync.syncAll reads.
        /// </summary>
        public static ServerManager Instance = new ServerManager();

        /// <summary>
        /// Returns true at the first configured port that already has an active listener, checking
        /// the TCP groups in the order below and then UDP; it returns false only when none matches.
        /// For example, if a port from getHeadEndListenDLMSPorts is in use, it returns true without
        /// querying UDP listeners at all.
        /// </summary>
        public bool IsPortBusy()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();

            var tcpConnInfoArray = properties.GetActiveTcpListeners();


            var consts = new Consts();

            var listenHDLCPorts = consts.getHeadEndListenDLMSPorts();
            if (listenHDLCPorts.Any(port => tcpConnInfoArray.Any(p => p.Port == port)))
            {
                return true;
            }
            // DLMSSelriVia
            List<int> DLMSSelriViaPorts = consts.getHeadEndListenDLMSSelriViaPorts();
            if (DLMSSelriViaPorts.Any(port => tcpConnInfoArray.Any(p => p.Port == port)))
            {
                return true;
            }
            // HeadEndDLMSServerSoldaRo
            List<int> headEndBehindSazanPorts = consts.getHeadEndListenDLMSSoldaRoPorts();
            if (headEndBehindSazanPorts.Any(port => tcpConnInfoArray.Any(p => p.Port == port)))
            {
                return true;
            };
            // HDLC
            foreach (var port in Enum.GetValues(typeof(Consts.HeadEndListenHDLCPorts)))
            {
                if (tcpConnInfoArray.Any(p => p.Port == (int)port))
                {
                    return true;
                }
            }

            //TCP Data Notofication
            foreach (Consts.DataNotificationListenPorts dataNotificationPort in Enum.GetValues(typeof(Consts.DataNotificationListenPorts)))
            {
                if (tcpConnInfoArray.Any(p => p.Port == (int)dataNotificationPort))
                {
                    return true;
                }
            }

            // UDP
            var udpConnInfoArray = properties.GetActiveUdpListeners();

            // UDP Data Notification Listen Ports
            foreach (Consts.DataNotificationListenPorts dataNotificationPort in Enum.GetValues(typeof(Consts.DataNotificationListenPorts)))
            {
                if (udpConnInfoArray.Any(p => p.Port == (int)dataNotificationPort))
                {
                    return true;
                }
            }

            // CoAP UDP Listening ports
            foreach (Consts.CoapUdpListening coapListeningPort in Enum.GetValues(typeof(Consts.CoapUdpListening)))
            {
                if (udpConnInfoArray.Any(p => p.Port == (int)coapListeningPort))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks only active UDP listeners against the RFListenPorts enum values, returning true
        /// on the first match.
        /// </summary>
        public bool IsRFPortBusy()
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            var udpConnInfoArray = properties.GetActiveUdpListeners();

            foreach (Consts.RFListenPorts port in Enum.GetValues(typeof(Consts.RFListenPorts)))
            {
                if (udpConnInfoArray.Any(p => p.Port == (int)port))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives fresh empty lists and clears KillListener so RunListeners and PollSockets can run
        /// again after Kick; the old lists are dropped rather than emptied, so any holder of them
        /// keeps the old contents.
        /// </summary>
        public void ReEnable()
        {
            this.TcpListeners = new List<TcpListener>();
            this.UdpClients = new List<UdpClient>();
            this.servers = new List<IServer>();
            this.KillListener = false;
        }

    }
}
