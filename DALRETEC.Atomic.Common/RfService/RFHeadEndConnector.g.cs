namespace DALRETEC.Atomic.Common.RfService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RfService.IHeadEndService")]
    public interface IHeadEndService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/SendRequest", ReplyAction="http://tempuri.org/IHeadEndService/SendRequestResponse")]
        bool SendRequest(string Packet, string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/SendRequest", ReplyAction="http://tempuri.org/IHeadEndService/SendRequestResponse")]
        System.Threading.Tasks.Task<bool> SendRequestAsync(string Packet, string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RecieveResponses", ReplyAction="http://tempuri.org/IHeadEndService/RecieveResponsesResponse")]
        DALRETEC.Atomic.Common.RfService.RfRequest RecieveResponses(int len, string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RecieveResponses", ReplyAction="http://tempuri.org/IHeadEndService/RecieveResponsesResponse")]
        System.Threading.Tasks.Task<DALRETEC.Atomic.Common.RfService.RfRequest> RecieveResponsesAsync(int len, string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RecieveResponsesWithoutLen", ReplyAction="http://tempuri.org/IHeadEndService/RecieveResponsesWithoutLenResponse")]
        DALRETEC.Atomic.Common.RfService.RfRequest RecieveResponsesWithoutLen(string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RecieveResponsesWithoutLen", ReplyAction="http://tempuri.org/IHeadEndService/RecieveResponsesWithoutLenResponse")]
        System.Threading.Tasks.Task<DALRETEC.Atomic.Common.RfService.RfRequest> RecieveResponsesWithoutLenAsync(string deviceAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/StartListenForRF", ReplyAction="http://tempuri.org/IHeadEndService/StartListenForRFResponse")]
        bool StartListenForRF();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/StartListenForRF", ReplyAction="http://tempuri.org/IHeadEndService/StartListenForRFResponse")]
        System.Threading.Tasks.Task<bool> StartListenForRFAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/KickListeners", ReplyAction="http://tempuri.org/IHeadEndService/KickListenersResponse")]
        int KickListeners();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/KickListeners", ReplyAction="http://tempuri.org/IHeadEndService/KickListenersResponse")]
        System.Threading.Tasks.Task<int> KickListenersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/UnregisterOrResetMeters", ReplyAction="http://tempuri.org/IHeadEndService/UnregisterOrResetMetersResponse")]
        string UnregisterOrResetMeters(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/UnregisterOrResetMeters", ReplyAction="http://tempuri.org/IHeadEndService/UnregisterOrResetMetersResponse")]
        System.Threading.Tasks.Task<string> UnregisterOrResetMetersAsync(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RegisterMeter", ReplyAction="http://tempuri.org/IHeadEndService/RegisterMeterResponse")]
        string RegisterMeter(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> rfFrequencyTag_Id, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RegisterMeter", ReplyAction="http://tempuri.org/IHeadEndService/RegisterMeterResponse")]
        System.Threading.Tasks.Task<string> RegisterMeterAsync(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> rfFrequencyTag_Id, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError, bool aliveMeter, int interval);

        [System.ServiceModel.OperationContractAttribute(Action = "http://tempuri.org/IHeadEndService/RefrshAllConfig", ReplyAction = "http://tempuri.org/IHeadEndService/RefrshAllConfigResponse")]
        void RefrshAllConfig();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/RefrshAllConfig", ReplyAction="http://tempuri.org/IHeadEndService/RefrshAllConfigResponse")]
        System.Threading.Tasks.Task RefrshAllConfigAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FrimwareUpgrade", ReplyAction="http://tempuri.org/IHeadEndService/FrimwareUpgradeResponse")]
        string FrimwareUpgrade(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FrimwareUpgrade", ReplyAction="http://tempuri.org/IHeadEndService/FrimwareUpgradeResponse")]
        System.Threading.Tasks.Task<string> FrimwareUpgradeAsync(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/UnregisterAllMeterAndKickListeners", ReplyAction="http://tempuri.org/IHeadEndService/UnregisterAllMeterAndKickListenersResponse")]
        string UnregisterAllMeterAndKickListeners(int unregisterTime, byte sendByte);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/UnregisterAllMeterAndKickListeners", ReplyAction="http://tempuri.org/IHeadEndService/UnregisterAllMeterAndKickListenersResponse")]
        System.Threading.Tasks.Task<string> UnregisterAllMeterAndKickListenersAsync(int unregisterTime, byte sendByte);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FrimwareUpgradeModule", ReplyAction="http://tempuri.org/IHeadEndService/FrimwareUpgradeModuleResponse")]
        string FrimwareUpgradeModule(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FrimwareUpgradeModule", ReplyAction="http://tempuri.org/IHeadEndService/FrimwareUpgradeModuleResponse")]
        System.Threading.Tasks.Task<string> FrimwareUpgradeModuleAsync(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/ChangeFbBlockSize", ReplyAction="http://tempuri.org/IHeadEndService/ChangeFbBlockSizeResponse")]
        string ChangeFbBlockSize(int blockSize, string sf);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/ChangeFbBlockSize", ReplyAction="http://tempuri.org/IHeadEndService/ChangeFbBlockSizeResponse")]
        System.Threading.Tasks.Task<string> ChangeFbBlockSizeAsync(int blockSize, string sf);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/SaveRegisterConfig", ReplyAction="http://tempuri.org/IHeadEndService/SaveRegisterConfigResponse")]
        string SaveRegisterConfig(System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/SaveRegisterConfig", ReplyAction="http://tempuri.org/IHeadEndService/SaveRegisterConfigResponse")]
        System.Threading.Tasks.Task<string> SaveRegisterConfigAsync(System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/GetFirmwareUpgradeModukeLog", ReplyAction="http://tempuri.org/IHeadEndService/GetFirmwareUpgradeModukeLogResponse")]
        string GetFirmwareUpgradeModukeLog();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/GetFirmwareUpgradeModukeLog", ReplyAction="http://tempuri.org/IHeadEndService/GetFirmwareUpgradeModukeLogResponse")]
        System.Threading.Tasks.Task<string> GetFirmwareUpgradeModukeLogAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/ClearFirmwareUpgradeModuleLog", ReplyAction="http://tempuri.org/IHeadEndService/ClearFirmwareUpgradeModuleLogResponse")]
        string ClearFirmwareUpgradeModuleLog();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/ClearFirmwareUpgradeModuleLog", ReplyAction="http://tempuri.org/IHeadEndService/ClearFirmwareUpgradeModuleLogResponse")]
        System.Threading.Tasks.Task<string> ClearFirmwareUpgradeModuleLogAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FinishReadProcess", ReplyAction="http://tempuri.org/IHeadEndService/FinishReadProcessResponse")]
        void FinishReadProcess(string logicalDeviceNameAscii);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IHeadEndService/FinishReadProcess", ReplyAction="http://tempuri.org/IHeadEndService/FinishReadProcessResponse")]
        System.Threading.Tasks.Task FinishReadProcessAsync(string logicalDeviceNameAscii);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/DistributionHead_v2")]
    public enum branch_group {
        
        DLMS,
        
        RmsLogger,
        
        TfcPlus,
        
        DlmsTfc,
    }
}
