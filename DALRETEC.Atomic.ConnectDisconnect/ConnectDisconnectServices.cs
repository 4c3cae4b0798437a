using Contracts;
using DALRETEC.Atomic.ConnectDisconnect.ConDisconManager;
using Hes.Models.ConnectDisconnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect
{
    /// <summary>
    /// Entry point for connect/disconnect requests. The TFC and non-TFC paths each store their
    /// input on this instance, and the factory methods read it from there, so one instance should
    /// serve one request at a time.
    /// </summary>
    public class ConnectDisconnectServices
    {
        public ConnectDisconnectInput connectDisconnectInput { get; set; }
        public TfcConnectDisconnectInput tfcConnectDisconnectInput { get; set; }

        /// <summary>
        /// Fire-and-forget: every meter is started on its own task and none is awaited, so this
        /// returns before any meter is done and results reach the caller only through the async
        /// logger.
        /// </summary>
        public async Task MetersAsyncConnectDisconnect(ConnectDisconnectInput connectDisconnectInput)
        {
            this.connectDisconnectInput = connectDisconnectInput;
            foreach (var meterActivationInfo in connectDisconnectInput.meterActivationInfos)
            {
                Task.Run(async () => // -> task run placed here, to operate Async for each Meter!
                {
                    await createMeterConnectDisconnectManager(meterActivationInfo, null)
                    .MeterConnectDisconnect();
                });
            }
        }

        public async Task<List<ConnectDisconnectResultDetail>> MetersSyncConnectDisconnect(ConnectDisconnectInput connectDisconnectInput)
        {

            this.connectDisconnectInput = connectDisconnectInput;

            // Keyed by Meter, so the same meter object listed twice makes Add throw before any
            // work starts.
            var res = new Dictionary<Meter, ConnectDisconnectResultDetail>();

            foreach (var meterActivationInfo in connectDisconnectInput.meterActivationInfos)
                res.Add(meterActivationInfo.meter, new ConnectDisconnectResultDetail //define some prpoerties meter, and return setup resault
                {
                    MeterTrackingCode = meterActivationInfo.meter.MeterTrackingCode,
                    RequestId = connectDisconnectInput.guidImageTransferInput
                });

            // Every result detail exists before any task starts, so the tasks only look entries up
            // and never add to the dictionary while others read it.
            var tasks = new List<Task>(); //Conver To Task
            foreach (var meterActivationInfo in connectDisconnectInput.meterActivationInfos)
            {
                Task tree = Task.Run(async () =>
                {
                    await createMeterConnectDisconnectManager(meterActivationInfo, res[meterActivationInfo.meter])
                   .MeterConnectDisconnect();
                });
                tasks.Add(tree); // -> this operation will place in parent thread and is not async, thread will wait for child thread that complete, and then complete match operation
            }

            // Returns only after every meter task ends. If a task throws, WhenAll rethrows and the
            // results gathered so far are not returned.
            await Task.WhenAll(tasks);

            return res.Values.ToList();

        }

        /// <summary>
        /// TFC fire-and-forget variant. The list of meters comes from the caller rather than from
        /// the input, and nothing is awaited.
        /// </summary>
        public async Task MetersAsyncConnectDisconnect(TfcConnectDisconnectInput tfcConnectDisconnectInput , List<Meter> meters)
        {
            this.tfcConnectDisconnectInput = tfcConnectDisconnectInput;
            foreach (var m in meters)
            {
                Task.Run(async () => // -> task run placed here, to operate Async for each Meter!
                {
                    await createMeterConnectDisconnectManager(m, null)
                    .MeterConnectDisconnect();
                });
            }
        }

        public async Task<List<ConnectDisconnectResultDetail>> MetersSyncConnectDisconnect(TfcConnectDisconnectInput tfcConnectDisconnectInput , List<Meter> meters)
        {

            this.tfcConnectDisconnectInput = tfcConnectDisconnectInput;

            // Same pattern as the non-TFC sync path: one result per meter, all filled in by the
            // per-meter managers through the sync logger.
            var res = new Dictionary<Meter, ConnectDisconnectResultDetail>();

            foreach (var m in meters)
                res.Add(m, new ConnectDisconnectResultDetail //define some prpoerties meter, and return setup resault
                {
                    MeterTrackingCode = m.MeterTrackingCode,
                    RequestId = tfcConnectDisconnectInput.RequestId
                });

            var tasks = new List<Task>(); //Conver To Task
            foreach (var m in meters)
            {
                Task tree = Task.Run(async () =>
                {
                    await createMeterConnectDisconnectManager(m, res[m])
                   .MeterConnectDisconnect();
                });
                tasks.Add(tree); // -> this operation will place in parent thread and is not async, thread will wait for child thread that complete, and then complete match operation
            }

            await Task.WhenAll(tasks);

            return res.Values.ToList();

        }

        /// <summary>
        /// Chooses the manager by the meter's active application protocol. DLMS over TCP/UDP/IP and plain DLMS share the
        /// DLMS manager, and any other protocol throws, which faults that meter's task.
        /// </summary>
        public virtual IMeterConnectDisconnectManager createMeterConnectDisconnectManager(MeterActivationInfo meterActivationInfo , ConnectDisconnectResultDetail connectDisconnectResultDetail)
        {
            var applicationProtocol = meterActivationInfo.meter.getActiveConnectionInteface().ApplicationProtocol;
            switch (applicationProtocol)
            {
                case ApplicationProtocol.DlmsOverTcpUdpIp:
                case ApplicationProtocol.Dlms:
                    return new DlmsConnectDisconnectManager(connectDisconnectInput, meterActivationInfo)
                    {
                        connectDisconnectResultDetail = connectDisconnectResultDetail
                    };
                case ApplicationProtocol.Solrifen:
                    return new Solrifen.onDemand.SolrifenConnectDisconnectManager(connectDisconnectInput, meterActivationInfo)
                    {
                        connectDisconnectResultDetail = connectDisconnectResultDetail
                    };
                default:
                    throw new Exception("Unknown Application Protocol");
            }
        }

        /// <summary>
        /// The TFC path always uses the DLMS TFC manager whatever the protocol. Result detail is
        /// null on the async path.
        /// </summary>
        public virtual IMeterConnectDisconnectManager createMeterConnectDisconnectManager(Meter meter , ConnectDisconnectResultDetail connectDisconnectResultDetail)
        {
            return new TfcDlmsMeterConnectDisconnectManager(tfcConnectDisconnectInput, meter)
            {
                connectDisconnectResultDetail = connectDisconnectResultDetail
            };
        }


    }
}
