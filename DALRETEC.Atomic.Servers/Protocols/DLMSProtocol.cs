/*
 * Accepts a TCP meter connection, learns its logical device name over a public association, and
 * reports a meter through the server's sync path. handleclient opens a no-security association,
 * reads the name with GetMrid, releases the association, then calls server.sync with the meter
 * that getFid2OrAnotherMeterIfNeeded picks. That method builds a new meter of another type on the
 * same listener socket when the parent's device name contains one of six markers; otherwise it
 * returns the parent itself. Any exception before the sync is logged and ends in onDisconnect on
 * the parent.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using static Contracts.Enums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class DLMSProtocol : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public DLMSProtocol(Servers.IServer server, BaseMeter meterParent)
        {
            // Throws InvalidCastException when the meter passed in is not a DlmsCosemMeter.
            MeterParent = (DlmsCosemMeter) meterParent;
            this.server = server;
        }

        /// <summary>
        ///     For TCP
        /// </summary>
        public override async Task handleclient()
        {
            // The log prefix is the thread id in hex with at least two digits, followed by the
            // thread name; id 26, for example, prints as "1a".
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                            System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                // Any result other than Accepted stops the flow before a name is read; the throw
                // lands in the catch below, which releases the connection.
                if ((await MeterParent.AssociationAsync(AuthenticationTypeEnum.NoSecurityLn)).result !=
                    AssociationResult.MeterAssociationResult.Accepted)
                    throw new Exception("Public Association Failed.....");
                
                var logicalDevName = await MeterParent.GetMrid();
                
                // A failed release is only logged, and the flow still goes on to the sync.
                var release = await MeterParent.ReleaseAssociationAsync();
                if (!release)
                {
                    Debug.WriteLine($"$$$$ {MeterParent.LogicalDeviceName.DeviceName} release Failed");
                }

                // This DateTime overload of server.sync logs and swallows its own failures, so
                // they never reach the catch below and never cause a disconnect.
                await server.sync(getFid2OrAnotherMeterIfNeeded(logicalDevName),
                    logicalDevName.DeviceName, DateTime.Now, string.Empty, string.Empty);

                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                                System.Threading.Thread.CurrentThread.Name + " Exited Successfully");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                                System.Threading.Thread.CurrentThread.Name +
                                " UnsuccessFully Exit and Connection released because of " +
                                ex.Message);
                MeterParent.onDisconnect();
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins, so a name containing both "TFC" and
        /// "BSC" gets a TFC meter. The test reads MeterParent.LogicalDeviceName, while the new
        /// meter is named from the argument. Each branch casts ConManager to
        /// TcpListenerConnectionManager, which throws InvalidCastException for any other manager
        /// type, and builds the new meter on that listener socket with the Wrapper protocol.
        /// </summary>
        protected virtual DlmsCosemMeter getFid2OrAnotherMeterIfNeeded(COSEMLogicalDeviceName logicalDevName)
        {
            if (MeterParent.LogicalDeviceName.DeviceName.Contains("TFC"))
            {
                var tfc = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "TFC", Contracts.ApplicationProtocol.Wrapper);
                tfc.assignMeterName(logicalDevName.DeviceName);
                return tfc;
            }

            if (MeterParent.LogicalDeviceName.DeviceName.Contains("EAA"))
            {
                var tfc = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "EAA", Contracts.ApplicationProtocol.Wrapper);
                tfc.assignMeterName(logicalDevName.DeviceName);
                return tfc;
            }

            if (MeterParent.LogicalDeviceName.DeviceName.Contains("BSC"))
            {
                var d = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "BSC", Contracts.ApplicationProtocol.Wrapper);
                d.assignMeterName(logicalDevName.DeviceName);
                return d;
            }

            if (MeterParent.LogicalDeviceName.DeviceName.Contains("PRG"))
            {
                var d = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "PRG", Contracts.ApplicationProtocol.Wrapper);
                d.assignMeterName(logicalDevName.DeviceName);
                return d;
            }

            if (MeterParent.LogicalDeviceName.DeviceName.Contains("SAA"))
            {
                var d = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "SAA", Contracts.ApplicationProtocol.Wrapper);
                d.assignMeterName(logicalDevName.DeviceName);
                return d;
            }

            if (MeterParent.LogicalDeviceName.DeviceName.Contains("HXE"))
            {
                // Here the type string differs from the marker: a name containing "HXE" creates a
                // "FID2HXE" meter.
                var p = new MeterFactory().createMeter(
                    ((Hes.Models.TransportLayers.TcpListenerConnectionManager) MeterParent.ConManager)
                    .listenerSocket, "FID2HXE",
                    Contracts.ApplicationProtocol.Wrapper);
                p.assignMeterName(logicalDevName.DeviceName);
                return p;
            }

            // No marker matched, so the connected meter itself is synced.
            return MeterParent;
        }
    }
}
