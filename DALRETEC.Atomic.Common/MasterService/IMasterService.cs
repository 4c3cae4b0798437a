namespace DALRETEC.Atomic.Common.MasterService
{
    using System;
    using System.ServiceModel;
    using Contracts;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MasterService.IMasterService")]
    public interface IMasterService
    {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/AsyncPartialResponse")]
        void AsyncPartialResponse(System.Collections.Generic.List<Reading> readings);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/AsyncPartialResponse")]
        System.Threading.Tasks.Task AsyncPartialResponseAsync(System.Collections.Generic.List<Reading> readings);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewMeterAssociation", ReplyAction="http://tempuri.org/IMasterService/NewMeterAssociationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/NewMeterAssociationMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        Contracts.MeterInformation NewMeterAssociation(string atomicIpAddress, string meterName, string meterIpAddress, System.DateTime registerDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewMeterAssociation", ReplyAction="http://tempuri.org/IMasterService/NewMeterAssociationResponse")]
        System.Threading.Tasks.Task<Contracts.MeterInformation> NewMeterAssociationAsync(string atomicIpAddress, string meterName, string meterIpAddress, System.DateTime registerDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewEvent", ReplyAction="http://tempuri.org/IMasterService/NewEventResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/NewEventMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        void NewEvent(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewEvent", ReplyAction="http://tempuri.org/IMasterService/NewEventResponse")]
        System.Threading.Tasks.Task NewEventAsync(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewMetersAssociation", ReplyAction="http://tempuri.org/IMasterService/NewMetersAssociationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/NewMetersAssociationMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        System.Collections.Generic.List<Contracts.MeterInformation> NewMetersAssociation(string atomicIpAddress, System.Collections.Generic.List<Contracts.NewMeterAssociation> meterAssociations);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/NewMetersAssociation", ReplyAction="http://tempuri.org/IMasterService/NewMetersAssociationResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<Contracts.MeterInformation>> NewMetersAssociationAsync(string atomicIpAddress, System.Collections.Generic.List<Contracts.NewMeterAssociation> meterAssociations);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/newServerRegistration", ReplyAction="http://tempuri.org/IMasterService/newServerRegistrationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/newServerRegistrationMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        void newServerRegistration(string serverIp, string role);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/newServerRegistration", ReplyAction="http://tempuri.org/IMasterService/newServerRegistrationResponse")]
        System.Threading.Tasks.Task newServerRegistrationAsync(string serverIp, string role);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/CreateErrorLog", ReplyAction="http://tempuri.org/IMasterService/CreateErrorLogResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/CreateErrorLogMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        void CreateErrorLog(string message, string stackTrace);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/CreateErrorLog", ReplyAction="http://tempuri.org/IMasterService/CreateErrorLogResponse")]
        System.Threading.Tasks.Task CreateErrorLogAsync(string message, string stackTrace);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetAtomicHeadEnds", ReplyAction="http://tempuri.org/IMasterService/GetAtomicHeadEndsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/GetAtomicHeadEndsMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        System.Collections.Generic.List<string> GetAtomicHeadEnds();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetAtomicHeadEnds", ReplyAction="http://tempuri.org/IMasterService/GetAtomicHeadEndsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetAtomicHeadEndsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/InsertMeterInformation", ReplyAction="http://tempuri.org/IMasterService/InsertMeterInformationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/InsertMeterInformationMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        void InsertMeterInformation(Contracts.MeterInformation meterInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/InsertMeterInformation", ReplyAction="http://tempuri.org/IMasterService/InsertMeterInformationResponse")]
        System.Threading.Tasks.Task InsertMeterInformationAsync(Contracts.MeterInformation meterInfo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetMeterKey", ReplyAction="http://tempuri.org/IMasterService/GetMeterKeyResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/GetMeterKeyMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        Contracts.MeterInformation GetMeterKey(string meterName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetMeterKey", ReplyAction="http://tempuri.org/IMasterService/GetMeterKeyResponse")]
        System.Threading.Tasks.Task<Contracts.MeterInformation> GetMeterKeyAsync(string meterName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/TariffResponse")]
        void TariffResponse(System.Collections.Generic.List<Contracts.TariffResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/TariffResponse")]
        System.Threading.Tasks.Task TariffResponseAsync(System.Collections.Generic.List<Contracts.TariffResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/ImageTransferResponse")]
        void ImageTransferResponse(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/ImageTransferResponse")]
        System.Threading.Tasks.Task ImageTransferResponseAsync(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/ConnectDisconnectResponse")]
        void ConnectDisconnectResponse(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/ConnectDisconnectResponse")]
        System.Threading.Tasks.Task ConnectDisconnectResponseAsync(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/KeyTransferResponse")]
        void KeyTransferResponse(System.Collections.Generic.List<Contracts.KeyTransferResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/KeyTransferResponse")]
        System.Threading.Tasks.Task KeyTransferResponseAsync(System.Collections.Generic.List<Contracts.KeyTransferResultDetail> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/HeadEndHexResponse")]
        void HeadEndHexResponse(System.Collections.Generic.List<Contracts.HeadEndHexOutput> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/HeadEndHexResponse")]
        System.Threading.Tasks.Task HeadEndHexResponseAsync(System.Collections.Generic.List<Contracts.HeadEndHexOutput> results);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterEventLog")]
        void RegisterEventLog(System.Collections.Generic.List<Contracts.AtomicEventLog> atomicEventLogs);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterEventLog")]
        System.Threading.Tasks.Task RegisterEventLogAsync(System.Collections.Generic.List<Contracts.AtomicEventLog> atomicEventLogs);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetHeInitializationValues", ReplyAction="http://tempuri.org/IMasterService/GetHeInitializationValuesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(Contracts.MasterFault), Action="http://tempuri.org/IMasterService/GetHeInitializationValuesMasterFaultFault", Name="MasterFault", Namespace="http://schemas.datacontract.org/2004/07/Contracts")]
        Contracts.HeInitializationValues GetHeInitializationValues();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/GetHeInitializationValues", ReplyAction="http://tempuri.org/IMasterService/GetHeInitializationValuesResponse")]
        System.Threading.Tasks.Task<Contracts.HeInitializationValues> GetHeInitializationValuesAsync();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterGetServiceObserver")]
        void RegisterGetServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterGetServiceObserver")]
        System.Threading.Tasks.Task RegisterGetServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterSetServiceObserver")]
        void RegisterSetServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterSetServiceObserver")]
        System.Threading.Tasks.Task RegisterSetServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterActionServiceObserver")]
        void RegisterActionServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/IMasterService/RegisterActionServiceObserver")]
        System.Threading.Tasks.Task RegisterActionServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/asyncPartialResponseErrors", ReplyAction="http://tempuri.org/IMasterService/asyncPartialResponseErrorsResponse")]
        bool asyncPartialResponseErrors(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMasterService/asyncPartialResponseErrors", ReplyAction="http://tempuri.org/IMasterService/asyncPartialResponseErrorsResponse")]
        System.Threading.Tasks.Task<bool> asyncPartialResponseErrorsAsync(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities);
    }
}
