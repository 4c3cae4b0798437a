namespace DALRETEC.Atomic.Common.RfService {
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// RfRequest contract.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RfRequest", Namespace="http://schemas.datacontract.org/2004/07/SmartMeter.RF.Data")]
    [System.SerializableAttribute()]
    public partial class RfRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DeviceAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> GetAckField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long IdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> IsRequestField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> LenSentPacketField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LogicalDeviceNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LogicalDeviceNameAsciiField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MainPacketField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NewDeviceAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PacketField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime RecieveDateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> SendDateTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SentPacketField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> WasSentField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DeviceAddress {
            get {
                return this.DeviceAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.DeviceAddressField, value) != true)) {
                    this.DeviceAddressField = value;
                    this.RaisePropertyChanged("DeviceAddress");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> GetAck {
            get {
                return this.GetAckField;
            }
            set {
                if ((this.GetAckField.Equals(value) != true)) {
                    this.GetAckField = value;
                    this.RaisePropertyChanged("GetAck");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Id {
            get {
                return this.IdField;
            }
            set {
                if ((this.IdField.Equals(value) != true)) {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> IsRequest {
            get {
                return this.IsRequestField;
            }
            set {
                if ((this.IsRequestField.Equals(value) != true)) {
                    this.IsRequestField = value;
                    this.RaisePropertyChanged("IsRequest");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> LenSentPacket {
            get {
                return this.LenSentPacketField;
            }
            set {
                if ((this.LenSentPacketField.Equals(value) != true)) {
                    this.LenSentPacketField = value;
                    this.RaisePropertyChanged("LenSentPacket");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LogicalDeviceName {
            get {
                return this.LogicalDeviceNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LogicalDeviceNameField, value) != true)) {
                    this.LogicalDeviceNameField = value;
                    this.RaisePropertyChanged("LogicalDeviceName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LogicalDeviceNameAscii {
            get {
                return this.LogicalDeviceNameAsciiField;
            }
            set {
                if ((object.ReferenceEquals(this.LogicalDeviceNameAsciiField, value) != true)) {
                    this.LogicalDeviceNameAsciiField = value;
                    this.RaisePropertyChanged("LogicalDeviceNameAscii");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MainPacket {
            get {
                return this.MainPacketField;
            }
            set {
                if ((object.ReferenceEquals(this.MainPacketField, value) != true)) {
                    this.MainPacketField = value;
                    this.RaisePropertyChanged("MainPacket");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NewDeviceAddress {
            get {
                return this.NewDeviceAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.NewDeviceAddressField, value) != true)) {
                    this.NewDeviceAddressField = value;
                    this.RaisePropertyChanged("NewDeviceAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Packet {
            get {
                return this.PacketField;
            }
            set {
                if ((object.ReferenceEquals(this.PacketField, value) != true)) {
                    this.PacketField = value;
                    this.RaisePropertyChanged("Packet");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime RecieveDateTime {
            get {
                return this.RecieveDateTimeField;
            }
            set {
                if ((this.RecieveDateTimeField.Equals(value) != true)) {
                    this.RecieveDateTimeField = value;
                    this.RaisePropertyChanged("RecieveDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> SendDateTime {
            get {
                return this.SendDateTimeField;
            }
            set {
                if ((this.SendDateTimeField.Equals(value) != true)) {
                    this.SendDateTimeField = value;
                    this.RaisePropertyChanged("SendDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SentPacket {
            get {
                return this.SentPacketField;
            }
            set {
                if ((object.ReferenceEquals(this.SentPacketField, value) != true)) {
                    this.SentPacketField = value;
                    this.RaisePropertyChanged("SentPacket");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> WasSent {
            get {
                return this.WasSentField;
            }
            set {
                if ((this.WasSentField.Equals(value) != true)) {
                    this.WasSentField = value;
                    this.RaisePropertyChanged("WasSent");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}


namespace DALRETEC.Atomic.Common.RfService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class HeadEndServiceClient : System.ServiceModel.ClientBase<IHeadEndService>, IHeadEndService {
        
        public HeadEndServiceClient() {
        }
        
        public HeadEndServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public HeadEndServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public HeadEndServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public HeadEndServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool SendRequest(string Packet, string deviceAddress) {
            return base.Channel.SendRequest(Packet, deviceAddress);
        }
        
        public System.Threading.Tasks.Task<bool> SendRequestAsync(string Packet, string deviceAddress) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SendRequest(Packet, deviceAddress));
        }
        
        public RfRequest RecieveResponses(int len, string deviceAddress) {
            return base.Channel.RecieveResponses(len, deviceAddress);
        }
        
        public System.Threading.Tasks.Task<RfRequest> RecieveResponsesAsync(int len, string deviceAddress) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RecieveResponses(len, deviceAddress));
        }
        
        public RfRequest RecieveResponsesWithoutLen(string deviceAddress) {
            return base.Channel.RecieveResponsesWithoutLen(deviceAddress);
        }
        
        public System.Threading.Tasks.Task<RfRequest> RecieveResponsesWithoutLenAsync(string deviceAddress) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RecieveResponsesWithoutLen(deviceAddress));
        }
        
        public bool StartListenForRF() {
            return base.Channel.StartListenForRF();
        }
        
        public System.Threading.Tasks.Task<bool> StartListenForRFAsync() {
            return base.Channel.StartListenForRFAsync();
        }
        
        public int KickListeners() {
            return base.Channel.KickListeners();
        }
        
        public System.Threading.Tasks.Task<int> KickListenersAsync() {
            return base.Channel.KickListenersAsync();
        }
        
        public string UnregisterOrResetMeters(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval) {
            return base.Channel.UnregisterOrResetMeters(devIdList, sfList, unregisterTime, sendByte, aliveMeter, interval);
        }
        
        public System.Threading.Tasks.Task<string> UnregisterOrResetMetersAsync(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, int unregisterTime, byte sendByte, bool aliveMeter, int interval) {
            return base.Channel.UnregisterOrResetMetersAsync(devIdList, sfList, unregisterTime, sendByte, aliveMeter, interval);
        }
        
        public string RegisterMeter(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> rfFrequencyTag_Id, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError, bool aliveMeter, int interval) {
            return base.Channel.RegisterMeter(devIdList, sfList, sendPeriodIn6Minute, rfFrequencyTag_Id, unregisterdTimeIn6Minute, numberOfAllowedError, aliveMeter, interval);
        }
        
        public System.Threading.Tasks.Task<string> RegisterMeterAsync(System.Collections.Generic.List<string> devIdList, System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> rfFrequencyTag_Id, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError, bool aliveMeter, int interval) {
            return base.Channel.RegisterMeterAsync(devIdList, sfList, sendPeriodIn6Minute, rfFrequencyTag_Id, unregisterdTimeIn6Minute, numberOfAllowedError, aliveMeter, interval);
        }
        
        public void RefrshAllConfig() {
            base.Channel.RefrshAllConfig();
        }
        
        public System.Threading.Tasks.Task RefrshAllConfigAsync() {
            return base.Channel.RefrshAllConfigAsync();
        }
        
        public string FrimwareUpgrade(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, bool aliveMeter, int interval) {
            return base.Channel.FrimwareUpgrade(oldDevIdList, newDevIdList, logicalDevIdList, sfList, aliveMeter, interval);
        }
        
        public System.Threading.Tasks.Task<string> FrimwareUpgradeAsync(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, bool aliveMeter, int interval) {
            return base.Channel.FrimwareUpgradeAsync(oldDevIdList, newDevIdList, logicalDevIdList, sfList, aliveMeter, interval);
        }
        
        public string UnregisterAllMeterAndKickListeners(int unregisterTime, byte sendByte) {
            return base.Channel.UnregisterAllMeterAndKickListeners(unregisterTime, sendByte);
        }
        
        public System.Threading.Tasks.Task<string> UnregisterAllMeterAndKickListenersAsync(int unregisterTime, byte sendByte) {
            return base.Channel.UnregisterAllMeterAndKickListenersAsync(unregisterTime, sendByte);
        }
        
        public string FrimwareUpgradeModule(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval) {
            return base.Channel.FrimwareUpgradeModule(oldDevIdList, newDevIdList, logicalDevIdList, sfList, fileName, blockSize, isClassC, frimwareUpgradeByte, frimwareUpgradeStr, aliveMeter, interval);
        }
        
        public System.Threading.Tasks.Task<string> FrimwareUpgradeModuleAsync(System.Collections.Generic.List<string> oldDevIdList, System.Collections.Generic.List<string> newDevIdList, System.Collections.Generic.List<string> logicalDevIdList, System.Collections.Generic.List<string> sfList, string fileName, string blockSize, bool isClassC, byte frimwareUpgradeByte, string frimwareUpgradeStr, bool aliveMeter, int interval) {
            return base.Channel.FrimwareUpgradeModuleAsync(oldDevIdList, newDevIdList, logicalDevIdList, sfList, fileName, blockSize, isClassC, frimwareUpgradeByte, frimwareUpgradeStr, aliveMeter, interval);
        }
        
        public string ChangeFbBlockSize(int blockSize, string sf) {
            return base.Channel.ChangeFbBlockSize(blockSize, sf);
        }
        
        public System.Threading.Tasks.Task<string> ChangeFbBlockSizeAsync(int blockSize, string sf) {
            return base.Channel.ChangeFbBlockSizeAsync(blockSize, sf);
        }
        
        public string SaveRegisterConfig(System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError) {
            return base.Channel.SaveRegisterConfig(sfList, sendPeriodIn6Minute, unregisterdTimeIn6Minute, numberOfAllowedError);
        }
        
        public System.Threading.Tasks.Task<string> SaveRegisterConfigAsync(System.Collections.Generic.List<string> sfList, System.Nullable<int> sendPeriodIn6Minute, System.Nullable<int> unregisterdTimeIn6Minute, System.Nullable<int> numberOfAllowedError) {
            return base.Channel.SaveRegisterConfigAsync(sfList, sendPeriodIn6Minute, unregisterdTimeIn6Minute, numberOfAllowedError);
        }
        
        public string GetFirmwareUpgradeModukeLog() {
            return base.Channel.GetFirmwareUpgradeModukeLog();
        }
        
        public System.Threading.Tasks.Task<string> GetFirmwareUpgradeModukeLogAsync() {
            return base.Channel.GetFirmwareUpgradeModukeLogAsync();
        }
        
        public string ClearFirmwareUpgradeModuleLog() {
            return base.Channel.ClearFirmwareUpgradeModuleLog();
        }
        
        public System.Threading.Tasks.Task<string> ClearFirmwareUpgradeModuleLogAsync() {
            return base.Channel.ClearFirmwareUpgradeModuleLogAsync();
        }
        
        public void FinishReadProcess(string logicalDeviceNameAscii) {
            base.Channel.FinishReadProcess(logicalDeviceNameAscii);
        }
        
        public System.Threading.Tasks.Task FinishReadProcessAsync(string logicalDeviceNameAscii) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.FinishReadProcess(logicalDeviceNameAscii));
        }
    }
}
