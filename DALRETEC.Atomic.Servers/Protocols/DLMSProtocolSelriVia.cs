/*
 * Starts a TCP session by reading the first 20 bytes and passing them to firstHandShake, which
 * returns the meter to register. That may be the parent or a data concentrator. When ciphering is
 * enabled, the parent is first given those bytes, reads its name and is synced with "DO_NOT_ADD"
 * as event data before the handshake. The handshake result is then synced, and for a concentrator
 * all of its meters are synced in one batch. Failures are logged and end in onDisconnect.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class DLMSProtocolSelriVia : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public DLMSProtocolSelriVia(Servers.IServer server, BaseMeter meterParent)
        {
            MeterParent = (DlmsCosemMeter) meterParent;
            this.server = server;
        }
      
        /// <summary>
        ///     For TCP
        /// </summary>
        public override async Task handleclient()
        {
            Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                            System.Threading.Thread.CurrentThread.Name + " Started");
            try
            {
                // The bytes are read once, and the same buffer feeds both the ciphering path and
                // the handshake.
                var stream = await MeterParent.meterProtcol.ReadBytesAsync(20);
                DlmsCosemMeter meterOrDc = MeterParent;
                // This branch casts the parent to LyeMeter, which throws InvalidCastException for
                // any other meter type; the byte buffer is filled before GetMrid and the handshake
                // run.
                if (ConfigurableConsts.CipheringEnabled)
                {
                    ((LyeMeter) MeterParent).byteBuffer = new ByteBuffer(stream.ToArray().ToList());
                    await MeterParent.GetMrid();
                    await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName, DateTime.Now,
                        string.Empty, "DO_NOT_ADD");
                    meterOrDc = await MeterParent.firstHandShake(stream);
                }
                else
                {
                    meterOrDc = await MeterParent.firstHandShake(stream);
                }

                await server.sync(meterOrDc, meterOrDc.LogicalDeviceName.DeviceName, DateTime.Now, string.Empty,
                    string.Empty);
                // IsSubclassOf is false for an object whose type is exactly
                // DlmsCosemDataConcentrator, so only derived concentrator types reach the batch
                // sync.
                if (meterOrDc.GetType().IsSubclassOf(typeof(DlmsCosemDataConcentrator)))
                {
                    // This overload has no try/catch, so a failure in the batch sync reaches the
                    // catch below and disconnects the parent, unlike the single sync above.
                    await server.syncAllToMaster(((DlmsCosemDataConcentrator) meterOrDc).meters, DateTime.Now,
                        string.Empty, string.Empty);
                    foreach (var meter in ((DlmsCosemDataConcentrator) meterOrDc).meters)
                        Debug.WriteLine(meter.LogicalDeviceName.DeviceName + " Added");
                }

                Debug.WriteLine(meterOrDc.LogicalDeviceName.DeviceName + " Added");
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
    }
}
