using Contracts;
using Contracts.SmsServicesContracts;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Servers.MdmService
{
    /// <summary>
    /// MDM Communication Interface
    /// </summary>
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "MdmService.IMdmService")]
    public interface IMdmService
    {
        /// <summary>
        /// Create readings on the master database.
        /// </summary>
        /// <param name="param">Contains the readings.</param>        
        /// <param name="push">A value that indicates whether we are pushing readings immediately.</param>
        /// <returns>A value indicating whether this call was successful</returns>
        [OperationContract(Action = "http://tempuri.org/IMdmService/RegisterReadyReadings", ReplyAction = "http://tempuri.org/IMdmService/RegisterReadyReadingsResponse")]
        bool RegisterReadyReadings(List<Reading> param, bool push);

        [OperationContract(Action = "http://tempuri.org/IMdmService/RegisterReadyReadings", ReplyAction = "http://tempuri.org/IMdmService/RegisterReadyReadingsResponse")]
        Task<bool> RegisterReadyReadingsAsync(List<Reading> param, bool push);

        [OperationContract(Action = "http://tempuri.org/IMdmService/asyncPartialResponseErrors", ReplyAction = "http://tempuri.org/IMdmService/asyncPartialResponseErrorsResponse")]
        bool asyncPartialResponseErrors(List<ReadingQuality> readingQualities);

        [OperationContract(Action = "http://tempuri.org/IMdmService/asyncPartialResponseErrors", ReplyAction = "http://tempuri.org/IMdmService/asyncPartialResponseErrorsResponse")]
        Task<bool> asyncPartialResponseErrorsAsync(List<ReadingQuality> readingQualities);

        /// <summary>
        /// Persist a tariff and its extra details for a specific meter or meters to the 
        /// master.
        /// </summary>
        /// <param name="tarrifResult">Contains the tariff details.</param>
        /// <returns>A value indicating whether this call was successful</returns>
        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistTarrif", ReplyAction = "http://tempuri.org/IMdmService/PersistTarrifResponse")]
        bool PersistTarrif(List<TariffResultDetail> tarrifResult);

        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistTarrif", ReplyAction = "http://tempuri.org/IMdmService/PersistTarrifResponse")]
        Task<bool> PersistTarrifAsync(List<TariffResultDetail> tarrifResult);

        /// <summary>
        /// Persist the outcomes of a firmware upgrade attempt
        /// </summary>
        /// <param name="imageTransferResultDetailList">Contains the result of the firmware upgrade including a list of affected meters</param>
        /// <returns>A value indicating whether this call was successful</returns>
        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistFirmwareUpgrade", ReplyAction = "http://tempuri.org/IMdmService/PersistFirmwareUpgradeResponse")]
        bool PersistFirmwareUpgrade(List<ImageTransferResultDetail> imageTransferResultDetailList);

        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistFirmwareUpgrade", ReplyAction = "http://tempuri.org/IMdmService/PersistFirmwareUpgradeResponse")]
        Task<bool> PersistFirmwareUpgradeAsync(List<ImageTransferResultDetail> imageTransferResultDetailList);

        /// <summary>
        /// Persist the outcomes of a connect or disconnect on a meter
        /// </summary>
        /// <param name="connectDisconnectResult">Contains the result of the connect or disconnect operation on a meter</param>
        /// <returns>A value indicating whether this call was successful</returns>
        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistConnectDisconnect", ReplyAction = "http://tempuri.org/IMdmService/PersistConnectDisconnectResponse")]
        bool PersistConnectDisconnect(List<ConnectDisconnectResultDetail> connectDisconnectResult);

        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistConnectDisconnect", ReplyAction = "http://tempuri.org/IMdmService/PersistConnectDisconnectResponse")]
        Task<bool> PersistConnectDisconnectAsync(List<ConnectDisconnectResultDetail> connectDisconnectResult);

        /// <summary>
        /// Sends images to Master Data Server
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistFirmwareHex", ReplyAction = "http://tempuri.org/IMdmService/PersistFirmwareHexResponse")]
        bool PersistFirmwareHex(List<HeadEndHexOutput> headEndHexs);

        [OperationContract(Action = "http://tempuri.org/IMdmService/PersistFirmwareHex", ReplyAction = "http://tempuri.org/IMdmService/PersistFirmwareHexResponse")]
        Task<bool> PersistFirmwareHexAsync(List<HeadEndHexOutput> headEndHexs);

        /// <summary>
        /// Get the list of sms service providers (e.g. Africa Talking, Infobip) from the  MDM
        /// </summary>
        /// <returns>A list of SmsServiceProvider</returns>
        [OperationContract(Action = "http://tempuri.org/IMdmService/GetListOfSmsProvider", ReplyAction = "http://tempuri.org/IMdmService/GetListOfSmsProviderResponse")]
        List<SmsServiceProvider> GetListOfSmsProvider();

        [OperationContract(Action = "http://tempuri.org/IMdmService/GetListOfSmsProvider", ReplyAction = "http://tempuri.org/IMdmService/GetListOfSmsProviderResponse")]
        Task<List<SmsServiceProvider>> GetListOfSmsProviderAsync();

        /// <summary>
        /// Sends meter events to master
        /// </summary>
        /// <param name="atomicIpAddress">Server ip</param>
        /// <param name="atomicPort">Server port</param>
        /// <param name="meterEvents">meterEvents. Sends all meter events that were received. Master only processes parsers it has the parsers for</param>
        [OperationContract(Action = "http://tempuri.org/IMdmService/NewEvent", ReplyAction = "http://tempuri.org/IMdmService/NewEventResponse")]
        void NewEvent(string atomicIpAddress, string atomicPort, List<MeterEvent> meterEvents);

        [OperationContract(Action = "http://tempuri.org/IMdmService/NewEvent", ReplyAction = "http://tempuri.org/IMdmService/NewEventResponse")]
        Task NewEventAsync(string atomicIpAddress, string atomicPort, List<MeterEvent> meterEvents);

        /// <summary>
        /// Sends daily metrics from atomic to the master controllers
        /// </summary>
        /// <param name="sendDailyMetrics">Daily metrics</param>
        [OperationContract(Action = "http://tempuri.org/IMdmService/GasDailyMetrics", ReplyAction = "http://tempuri.org/IMdmService/GasDailyMetricsResponse")]
        void GasDailyMetrics(SendDailyMetrics sendDailyMetrics);

        [OperationContract(Action = "http://tempuri.org/IMdmService/GasDailyMetrics", ReplyAction = "http://tempuri.org/IMdmService/GasDailyMetricsResponse")]
        Task GasDailyMetricsAsync(SendDailyMetrics sendDailyMetrics);
    }
}
