/*
 * Waits for a heartbeat packet that identifies an old meter, copies its serial into the parent,
 * runs the handshake and syncs the meter. Up to four packets are read, and any packet that is not
 * a heartbeat is dropped. If none of the four is a heartbeat, an exception is thrown, logged, and
 * followed by onDisconnect.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.NonStandardApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.Protocols
{
    public class DLMSProtocolSoldaRo : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public DLMSProtocolSoldaRo(Servers.IServer server, BaseMeter meterParent)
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
                APDU apdu;
                // For example, if the heartbeat arrives as the third packet, the first two are
                // discarded and the handshake starts right after it. Four non-heartbeat packets in
                // a row fall through to the throw.
                for (var i = 0; i < 4; i++)
                {
                    apdu = await MeterParent.GetPacket();
                    var t = apdu.GetType();
                    // The parent is cast to OldHxeMeter, which throws InvalidCastException for any
                    // other meter; the serial is stored before firstHandShake is called.
                    if (t == typeof(OldHxeRepeatingHeartBitApdu))
                    {
                        ((OldHxeMeter) MeterParent).meterExtractedSerial =
                            ((OldHxeRepeatingHeartBitApdu) apdu).serial;

                        await MeterParent.firstHandShake();
                        await server.sync(MeterParent, MeterParent.LogicalDeviceName.DeviceName,
                            DateTime.Now, string.Empty, string.Empty);
                        Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                                        System.Threading.Thread.CurrentThread.Name +
                                        " Exited Successfully");
                        // Returning here skips the "not recognized" throw below.
                        return;
                    }
                }

                throw new Exception("HXEmeter is not recognized");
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
