/*
 * Serves a data-notification connection by creating a processor for that connection and handing it
 * the server and the meter; the processor then does the reading and syncing. The processor is kept
 * in a public property, so outside code can reach it during and after processing. Any failure is
 * logged and the meter is disposed.
 */
using DALRETEC.Atomic.Servers.Servers;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Hes.Models;
using DALRETEC.Atomic.Servers.DataNotificationsPerConnection;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;

namespace DALRETEC.Atomic.Servers.Protocols
{
    /// <summary>
    /// Handler for SOLRIFEN data notifications. The notification logic is delegated to a per-connection
    /// processor.
    /// </summary>
    public class Solrifen3PhaseDataNotificationProtocol : IProtocol
    {
        public DlmsCosemMeter MeterParent;
        public IDataNotificationPerConnection dataNotificationPerConnection { get; set; }

        public Solrifen3PhaseDataNotificationProtocol(Servers.IServer server, BaseMeter meterParent) {
            MeterParent = (DlmsCosemMeter)meterParent;
            this.server = server;
        }

        public override async Task handleclient()
        {
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + "  For TCP Data Notification " + System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                // A new processor is created for each connection.
                // createDataNotificationPerConnection is not virtual, so changing the processor
                // type means editing that method.
                dataNotificationPerConnection = createDataNotificationPerConnection();
                await dataNotificationPerConnection.process(server, MeterParent);
                
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + "  For Data Notification " + System.Threading.Thread.CurrentThread.Name + " Exited Successfully");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " Data Notification UnsuccessFully Exit and Connection released because of " + ex.Message);
                // Here the handler calls Dispose, where the other handlers call onDisconnect.
                MeterParent.Dispose();
            }
        }

        public IDataNotificationPerConnection createDataNotificationPerConnection()
        {
            return new SolrifenDataNotificationInOneConnection();
        }
    }
}
