/*
 * Declares the two WCF service contracts that the head end exposes. IHeForRfService takes pushed
 * data strings and registrations, each keyed by a logical device name and a time, and it lists the
 * connected meters. ISecureAtomicService carries the meter operations: reads, writes, actions,
 * clock sync, firmware image transfer, tariffs, connect/disconnect, key transfer, calendar reads,
 * raw hex exchange and device configuration. Every ISecureAtomicService operation takes a pass
 * string next to its input. Most request-reply operations declare AtomicFault, so an
 * implementation can raise a typed FaultException<AtomicFault> that clients catch by type.
 */
using DALRETEC.Atomic.Common.RfService;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
namespace DALRETEC.Atomic.Common.ServiceContracts
{
    [ServiceContract]
    public interface IHeForRfService
    {
        /// <summary>
        /// Returns a bare Task but is not one-way, so the caller still waits for the reply, and it
        /// sees completion or a fault.
        /// </summary>
        [OperationContract]
        Task pushData(string data, string LogicalDeviceName, DateTime RfServerReceivedDateTime);
        [OperationContract]
        Task registeration(string LogicalDeviceName, DateTime datetime);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        string[] ListOfConnectedMeters(string headEndIp, string pass);
    }

    [ServiceContract]
    public interface ISecureAtomicService
    {
        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.HeadEndServiceParameter> GetMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.HeadEndServiceParameter> SetMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.HeadEndServiceParameter> ActionMetersReadings(Contracts.HeadEndServiceParameter inputParam, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.HeadEndServiceParameter> ClockSync(Contracts.HeadEndServiceParameter inputPram, string pass);


        /// <summary>
        /// IsOneWay means the client call returns once the message is sent. No result or fault ever
        /// comes back, so a failure inside StartListen is invisible to the caller. WCF requires
        /// one-way operations to return void.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StartListen(string pass);


        [OperationContract]
        bool notifyBeltemex(string eventOccured, string data, string pass);

        /// <summary>
        /// One-way like StartListen, so the caller cannot learn whether kicking the listeners
        /// succeeded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void KickListeners(string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        int HeadEndNumberOfThreads(string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.ImageTransferResults> ImageTransfer(Contracts.ImageTransferInput imageTransferInput, string pass);


        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.ImageTransferResults> SendImageBlocks(Contracts.ImageTransferInput imageTransferInput, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.ImageTransferResults> ActivateImage(Contracts.ImageTransferInput imageTransferInput, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.TariffResult> TariffSetup(Contracts.TariffParameter tariffParameter, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.ConnectDisconnectResult> ConnectDisconnect(Contracts.ConnectDisconnectInput ConnectDisconnectInput, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.ConnectDisconnectResult> TFCMetersConnectDisconnect(Contracts.TfcConnectDisconnectInput tfcConnectDisconnectInput, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<Contracts.KeyTransferResult> KeyTransfer(Contracts.KeyTransferInput keyTransferInput, string pass);
        /// <summary>
        /// Has no input besides pass and returns no data, so only completion or an AtomicFault
        /// reaches the caller.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task KeyTransfer2(string pass);

        /// <summary>
        /// The ActiveOrPassive value chooses which calendar is read for the given meters.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<List<Contracts.MeterTariffOutput>> ReadCalender(Contracts.MeterTariffOutput.ActiveOrPassive activeOrPassive, List<Contracts.Meter> meters, string pass);

        [OperationContract]
        [FaultContract(typeof(Contracts.AtomicFault))]
        Task<List<Contracts.HeadEndHexOutput>> SendReceiveHex(Contracts.HeadEndHexInput headEndHexInput, string pass);

        /// <summary>
        /// No FaultContract is declared here, in notifyBeltemex, ConfigDevices or
        /// SetServerIpHexMeterDevices. Clients therefore cannot catch errors from these as
        /// FaultException&lt;AtomicFault&gt;.
        /// </summary>
        [OperationContract]

        bool setConfigValues(List<Contracts.ConfigKeyValue> input, string pass);

        [OperationContract]
        Task<Contracts.ConfigDeviceResults> ConfigDevices(Contracts.ConfigDeviceInput configDeviceInput, string pass);

        [OperationContract]
        Task<Contracts.IpPortResults> SetServerIpHexMeterDevices(Contracts.IpPortInput ipPortInput, string pass);
    }
}
