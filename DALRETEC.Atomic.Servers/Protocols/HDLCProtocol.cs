using System;
using System.Diagnostics;
using System.Threading.Tasks;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.Protocols
{
    /// <summary>
    /// HDLC identification sequence: association, MRID read, release, sync. Unlike DLMSProtocol,
    /// the result of the release is ignored.
    /// </summary>
    public class HDLCProtocol : IProtocol
    {
        public DlmsCosemMeter MeterParent;

        public HDLCProtocol(Servers.IServer server, BaseMeter meterParent)
        {
            // A non-null meterParent that is not a DlmsCosemMeter makes this cast throw, so the
            // factory must supply a DLMS/COSEM meter.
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
             

                // A result other than Accepted throws, so no MRID read or sync is attempted.
                if ((await MeterParent.AssociationAsync(AuthenticationTypeEnum.NoSecurityLn)).result !=
                    AssociationResult.MeterAssociationResult.Accepted)
                    throw new Exception("Public Association Failed.....");
                var logicalDevName = await MeterParent.GetMrid();
                // The sync runs whether or not the release succeeds.
                await MeterParent.ReleaseAssociationAsync();
                // MeterParent is synced as it is, with no choice of meter type by name. The
                // DateTime overload swallows sync failures, so the success line is still logged
                // after one.
                await server.sync(MeterParent, logicalDevName.DeviceName, DateTime.Now, string.Empty, string.Empty);
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                                System.Threading.Thread.CurrentThread.Name + " Exited Successfully");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(AppDomain.GetCurrentThreadId().ToString("x2") + " " +
                                System.Threading.Thread.CurrentThread.Name +
                                " UnsuccessFully Exit and Connection released because of " +
                                ex.Message);
                // onDisconnect runs only on failure. After a successful run the connection is left
                // open.
                MeterParent.onDisconnect();
            }
        }
    }
}
