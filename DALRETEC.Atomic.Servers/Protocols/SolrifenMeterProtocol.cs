/*
 * Receives the first bytes a meter sends on a TCP connection; a failure while receiving is logged
 * and releases the connection with onDisconnect. The class also has a meter chooser. It replaces
 * the connected meter with a new TFC or BSC meter when the parent's device name contains that
 * marker, and otherwise returns the parent.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class SolrifenMeterProtocol : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public SolrifenMeterProtocol(Servers.IServer server, BaseMeter meterParent)
        {
            MeterParent = (DlmsCosemMeter)meterParent;
            this.server = server;

        }

        public override async Task handleclient()
        {
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                List<byte> stream =await MeterParent.receiveBytes();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " UnsuccessFully Exit and Connection released because of " + ex.Message);
                MeterParent.onDisconnect();
            }
        }
        /// <summary>
        /// "TFC" is tested first, so a name containing both markers gets a TFC meter. The match
        /// uses MeterParent.LogicalDeviceName, while the new meter is named from the argument. The
        /// cast to TcpListenerConnectionManager throws InvalidCastException when the meter's
        /// connection manager is of another type.
        /// </summary>
        protected virtual DlmsCosemMeter getFid2OrAnotherMeterIfNeeded(COSEMLogicalDeviceName logicalDevName)
        {
            if (MeterParent.LogicalDeviceName.DeviceName.Contains("TFC"))
            {
                var tfc = new MeterFactory().createMeter(((Hes.Models.TransportLayers.TcpListenerConnectionManager)MeterParent.ConManager).listenerSocket, "TFC", Contracts.ApplicationProtocol.Wrapper);
                tfc.assignMeterName(logicalDevName.DeviceName);
                return tfc;
            }
            else if (MeterParent.LogicalDeviceName.DeviceName.Contains("BSC"))
            {
                var d = new MeterFactory().createMeter(((Hes.Models.TransportLayers.TcpListenerConnectionManager)MeterParent.ConManager).listenerSocket, "BSC", Contracts.ApplicationProtocol.Wrapper);
                d.assignMeterName(logicalDevName.DeviceName);
                return d;
            }
            else
            {
                return MeterParent;
            }
        }
    }
}
