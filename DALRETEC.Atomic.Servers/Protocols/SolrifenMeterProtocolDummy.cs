/*
 * Receives the first bytes from a meter on a TCP connection, as the sibling meter handler does.
 * Here a failure is only logged, and neither onDisconnect nor Dispose is called on the meter.
 */
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class SolrifenMeterProtocolDummy : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public SolrifenMeterProtocolDummy(Servers.IServer server, BaseMeter meterParent)
        {
            // Throws InvalidCastException if the meter passed in is not a DlmsCosemMeter.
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

            }

        }

    }
}
