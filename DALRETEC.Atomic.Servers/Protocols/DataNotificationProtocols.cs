/*
 * Serves a meter that pushes DLMS/COSEM data notifications over one connection. handleclient
 * builds a per-connection processor through the virtual factory
 * createDataNotificationPerConnection, then awaits its process call with the server and the meter.
 * Any exception from creating or running it is logged, and the meter protocol's connections are
 * then killed. The UDP subclass changes only the factory, so a datagram gets a processor meant for
 * a single notification.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Servers;
using DALRETEC.Atomic.Servers.Servers;
using Hes.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Contracts;
using System.Net.Sockets;
using DALRETEC.Atomic.Servers.DataNotificationsPerConnection;
using DALRETEC.Atomic.Servers.Protocols;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class TcpDataNotificationProtocol : IProtocol
    {
        /// <summary>
        /// Set by the constructor's explicit cast, so a meter of any other type makes construction
        /// throw InvalidCastException.
        /// </summary>
        public DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeter MeterParent;
        /// <summary>
        /// Replaced by a new processor on every handleclient call, so it holds the processor of the
        /// latest connection handled.
        /// </summary>
        public IDataNotificationPerConnection dataNotificationPerConnection { get; set; }
        public TcpDataNotificationProtocol(IServer server, BaseMeter meterParent)
        {
            MeterParent = (Core.HeadEndModels.Meter.DlmsCosemMeter)meterParent;
            this.server = server;
        }

        public override async Task handleclient()
        {
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + "  For TCP Data Notification " + System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                // Subclasses choose the processor here, while the rest of handleclient and its
                // error handling stay shared.
                dataNotificationPerConnection = createDataNotificationPerConnection();
                await dataNotificationPerConnection.process(server, MeterParent);
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + "  For Data Notification " + System.Threading.Thread.CurrentThread.Name + " Exited Successfully");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " Data Notification UnsuccessFully Exit and Connection released because of " + ex.Message);
                // The notifying meter is held in no connected list, so its own connection is closed
                // here; a datagram's is the datagram read, not the listener.
                MeterParent.meterProtcol.ConManager.killTheConnections();
            }
        }

        /// <summary>
        /// By default a single TCP connection may carry many notifications, so the processor keeps
        /// reading until the connection's traffic ends.
        /// </summary>
        public virtual IDataNotificationPerConnection createDataNotificationPerConnection()
        {
            return new ManyDataNotificationsInOneConnection();
        }
    }

    /// <summary>
    /// Handles one datagram as the TCP protocol handles a connection; a datagram carries one
    /// notification.
    /// </summary>
    public class UdpDataNotificationProtocol : TcpDataNotificationProtocol
    {
        public UdpDataNotificationProtocol(IServer server, BaseMeter meterParent) : base(server, meterParent)
        {
        }

        public override IDataNotificationPerConnection createDataNotificationPerConnection()
        {
            return new OneDataNotificationsInOneConnection();
        }
    }
}
