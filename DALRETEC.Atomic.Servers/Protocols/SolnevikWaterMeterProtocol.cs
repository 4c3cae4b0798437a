/*
 * Handles a TCP water-meter connection by reading the meter's identity with GetMrid and then
 * syncing it through the server under its device name. A failure during the read is logged and
 * releases the connection with onDisconnect.
 */
using Hes.Models;
using Solnevik.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class SolnevikWaterMeterProtocol : IProtocol
    {
        public SolnevikMeter MeterParent;
        private List<byte> addressBytes;

        public SolnevikWaterMeterProtocol(Servers.IServer server, BaseMeter meterParent)
        {
            // Throws InvalidCastException when the meter passed in is not of the expected
            // water-meter type.
            MeterParent = (SolnevikMeter)meterParent;
            this.server = server;

        }

        /// <summary>
        /// For TCP
        /// </summary>
        public override async Task handleclient()
        {
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                await MeterParent.GetMrid();
                // This DateTime overload of sync catches and logs its own errors, so only a
                // GetMrid failure reaches the catch below.
                await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName, DateTime.Now, string.Empty, string.Empty);
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " Exited Successfully");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " + System.Threading.Thread.CurrentThread.Name + " UnsuccessFully Exit and Connection released because of " + ex.Message);
                MeterParent.onDisconnect();
            }
        }
    }
}
