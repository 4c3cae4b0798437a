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
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.datacontract.org/2004/07/DistributionHead_v2")]
    public partial class RfRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool byPassBufferField;
        
        private branch_group heCommunicationTypeField;
        
        private bool hLeField;
        
        private bool ignoreParsingHeFrameField;
        
        private bool isAddToLogField;
        
        private bool isAddtoRfLogDbfield;
        
        private bool isNeedToReconnectField;
        
        private bool isSendBillingAlertField;
        
        private bool isStartBroadcastField;
        
        private bool isTFCPlusMeterField;
        
        private bool keepAliveField;
        
        private bool kickListenerField;
        
        private int lenOfReadBufferField;
        
        private bool needToReCalcMeterTimeReadField;
        
        private bool needToSynchronizeMeterTimeField;
        
        private bool onlyReadFromMeterField;
        
        private string oprationTypeField;
        
        private System.Collections.Generic.List<string> packetToWriteListField;
        
        private int sheetNumberField;
        
        private int timeOutMsField;
        
        private string meterSeriNumberField;

        private string deviceAddressField;

        private bool needToFlushInPortField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public branch_group HeCommunicationType {
            get {
                return this.heCommunicationTypeField;
            }
            set {
                this.heCommunicationTypeField = value;
                this.RaisePropertyChanged("HeCommunicationType");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string MeterSeriNumber {
            get {
                return this.meterSeriNumberField;
            }
            set {
                this.meterSeriNumberField = value;
                this.RaisePropertyChanged("MeterSeriNumber");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string DeviceAddress {
            get {
                return this.deviceAddressField;
            }
            set {
                this.deviceAddressField = value;
                this.RaisePropertyChanged("DeviceAddress");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string OprationType {
            get {
                return this.oprationTypeField;
            }
            set {
                this.oprationTypeField = value;
                this.RaisePropertyChanged("OprationType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.Collections.Generic.List<string> PacketToWriteList {
            get {
                return this.packetToWriteListField;
            }
            set {
                this.packetToWriteListField = value;
                this.RaisePropertyChanged("PacketToWriteList");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool HLE {
            get {
                return this.hLeField;
            }
            set {
                this.hLeField = value;
                this.RaisePropertyChanged("HLE");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int LenOfReadBuffer {
            get {
                return this.lenOfReadBufferField;
            }
            set {
                this.lenOfReadBufferField = value;
                this.RaisePropertyChanged("LenOfReadBuffer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool ByPassBuffer {
            get {
                return this.byPassBufferField;
            }
            set {
                this.byPassBufferField = value;
                this.RaisePropertyChanged("ByPassBuffer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int SheetNumber {
            get {
                return this.sheetNumberField;
            }
            set {
                this.sheetNumberField = value;
                this.RaisePropertyChanged("SheetNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool IsAddToLog {
            get {
                return this.isAddToLogField;
            }
            set {
                this.isAddToLogField = value;
                this.RaisePropertyChanged("IsAddToLog");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public bool IsAddtoRfLogDb {
            get {
                return this.isAddtoRfLogDbfield;
            }
            set {
                this.isAddtoRfLogDbfield = value;
                this.RaisePropertyChanged("IsAddtoRfLogDb");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int TimeOutMs {
            get {
                return this.timeOutMsField;
            }
            set {
                this.timeOutMsField = value;
                this.RaisePropertyChanged("TimeOutMs");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool NeedToSynchronizeMeterTime {
            get {
                return this.needToSynchronizeMeterTimeField;
            }
            set {
                this.needToSynchronizeMeterTimeField = value;
                this.RaisePropertyChanged("NeedToSynchronizeMeterTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool KickListener {
            get {
                return this.kickListenerField;
            }
            set {
                this.kickListenerField = value;
                this.RaisePropertyChanged("KickListener");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool NeedToReCalcMeterTimeRead {
            get {
                return this.needToReCalcMeterTimeReadField;
            }
            set {
                this.needToReCalcMeterTimeReadField = value;
                this.RaisePropertyChanged("NeedToReCalcMeterTimeRead");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public bool StartBroadcast {
            get {
                return this.isStartBroadcastField;
            }
            set {
                this.isStartBroadcastField = value;
                this.RaisePropertyChanged("StartBroadcast");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public bool OnlyReadFromMeter {
            get {
                return this.onlyReadFromMeterField;
            }
            set {
                this.onlyReadFromMeterField = value;
                this.RaisePropertyChanged("OnlyReadFromMeter");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool KeepAlive {
            get {
                return this.keepAliveField;
            }
            set {
                this.keepAliveField = value;
                this.RaisePropertyChanged("KeepAlive");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool IsSendBillingAlert {
            get {
                return this.isSendBillingAlertField;
            }
            set {
                this.isSendBillingAlertField = value;
                this.RaisePropertyChanged("IsSendBillingAlert");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool IsNeedToReconnect {
            get {
                return this.isNeedToReconnectField;
            }
            set {
                this.isNeedToReconnectField = value;
                this.RaisePropertyChanged("IsNeedToReconnect");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public bool IgnoreParsingHeFrame {
            get {
                return this.ignoreParsingHeFrameField;
            }
            set {
                this.ignoreParsingHeFrameField = value;
                this.RaisePropertyChanged("IgnoreParsingHeFrame");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool IsTFCPlusMeter {
            get {
                return this.isTFCPlusMeterField;
            }
            set {
                this.isTFCPlusMeterField = value;
                this.RaisePropertyChanged("IsTFCPlusMeter");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public bool NeedToFlushInPort {
            get {
                return this.needToFlushInPortField;
            }
            set {
                this.needToFlushInPortField = value;
                this.RaisePropertyChanged("NeedToFlushInPort");
            }
        }
        
        [field: System.Xml.Serialization.XmlIgnoreAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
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
