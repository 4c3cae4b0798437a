namespace DALRETEC.Atomic.Common.MasterService {
    using System.Runtime.Serialization;
    using System;

    /// <summary>
    /// IPAddress contract.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="IPAddress", Namespace="http://schemas.datacontract.org/2004/07/System.Net")]
    [System.SerializableAttribute()]
    public partial class IPAddress : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private long m_AddressField;
        
        private AddressFamily m_FamilyField;
        
        private int m_HashCodeField;
        
        private System.Collections.Generic.List<ushort> m_NumbersField;
        
        private long m_ScopeIdField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long m_Address {
            get {
                return this.m_AddressField;
            }
            set {
                if ((this.m_AddressField.Equals(value) != true)) {
                    this.m_AddressField = value;
                    this.RaisePropertyChanged("m_Address");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public AddressFamily m_Family {
            get {
                return this.m_FamilyField;
            }
            set {
                if ((this.m_FamilyField.Equals(value) != true)) {
                    this.m_FamilyField = value;
                    this.RaisePropertyChanged("m_Family");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int m_HashCode {
            get {
                return this.m_HashCodeField;
            }
            set {
                if ((this.m_HashCodeField.Equals(value) != true)) {
                    this.m_HashCodeField = value;
                    this.RaisePropertyChanged("m_HashCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public System.Collections.Generic.List<ushort> m_Numbers {
            get {
                return this.m_NumbersField;
            }
            set {
                if ((object.ReferenceEquals(this.m_NumbersField, value) != true)) {
                    this.m_NumbersField = value;
                    this.RaisePropertyChanged("m_Numbers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public long m_ScopeId {
            get {
                return this.m_ScopeIdField;
            }
            set {
                if ((this.m_ScopeIdField.Equals(value) != true)) {
                    this.m_ScopeIdField = value;
                    this.RaisePropertyChanged("m_ScopeId");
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


namespace DALRETEC.Atomic.Common.MasterService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class MasterServiceClient : System.ServiceModel.ClientBase<IMasterService>, IMasterService {
        
        public MasterServiceClient() {
        }
        
        public MasterServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MasterServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MasterServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void AsyncPartialResponse(System.Collections.Generic.List<Contracts.Reading> readings) {
            base.Channel.AsyncPartialResponse(readings);
        }
        
        public System.Threading.Tasks.Task AsyncPartialResponseAsync(System.Collections.Generic.List<Contracts.Reading> readings) {
            return base.Channel.AsyncPartialResponseAsync(readings);
        }
        
        public Contracts.MeterInformation NewMeterAssociation(string atomicIpAddress, string meterName, string meterIpAddress, System.DateTime registerDate) {
            return base.Channel.NewMeterAssociation(atomicIpAddress, meterName, meterIpAddress, registerDate);
        }
        
        public System.Threading.Tasks.Task<Contracts.MeterInformation> NewMeterAssociationAsync(string atomicIpAddress, string meterName, string meterIpAddress, System.DateTime registerDate) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.NewMeterAssociation(atomicIpAddress, meterName, meterIpAddress, registerDate));
        }
        
        public void NewEvent(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents) {
            base.Channel.NewEvent(atomicIpAddress, atomicPort, meterEvents);
        }
        
        public System.Threading.Tasks.Task NewEventAsync(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.NewEvent(atomicIpAddress, atomicPort, meterEvents));
        }
        
        public System.Collections.Generic.List<Contracts.MeterInformation> NewMetersAssociation(string atomicIpAddress, System.Collections.Generic.List<Contracts.NewMeterAssociation> meterAssociations) {
            return base.Channel.NewMetersAssociation(atomicIpAddress, meterAssociations);
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Contracts.MeterInformation>> NewMetersAssociationAsync(string atomicIpAddress, System.Collections.Generic.List<Contracts.NewMeterAssociation> meterAssociations) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.NewMetersAssociation(atomicIpAddress, meterAssociations));
        }
        
        public void newServerRegistration(string serverIp, string role) {
            base.Channel.newServerRegistration(serverIp, role);
        }
        
        public System.Threading.Tasks.Task newServerRegistrationAsync(string serverIp, string role) {
            return base.Channel.newServerRegistrationAsync(serverIp, role);
        }
        
        public void CreateErrorLog(string message, string stackTrace) {
            base.Channel.CreateErrorLog(message, stackTrace);
        }
        
        public System.Threading.Tasks.Task CreateErrorLogAsync(string message, string stackTrace) {
            return base.Channel.CreateErrorLogAsync(message, stackTrace);
        }
        
        public System.Collections.Generic.List<string> GetAtomicHeadEnds() {
            return base.Channel.GetAtomicHeadEnds();
        }
        
        public System.Threading.Tasks.Task<System.Collections.Generic.List<string>> GetAtomicHeadEndsAsync() {
            return base.Channel.GetAtomicHeadEndsAsync();
        }
        
        public void InsertMeterInformation(Contracts.MeterInformation meterInfo) {
            base.Channel.InsertMeterInformation(meterInfo);
        }
        
        public System.Threading.Tasks.Task InsertMeterInformationAsync(Contracts.MeterInformation meterInfo) {
            return base.Channel.InsertMeterInformationAsync(meterInfo);
        }
        
        public Contracts.MeterInformation GetMeterKey(string meterName) {
            return base.Channel.GetMeterKey(meterName);
        }
        
        public System.Threading.Tasks.Task<Contracts.MeterInformation> GetMeterKeyAsync(string meterName) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetMeterKey(meterName));
        }
        
        public void TariffResponse(System.Collections.Generic.List<Contracts.TariffResultDetail> results) {
            base.Channel.TariffResponse(results);
        }
        
        public System.Threading.Tasks.Task TariffResponseAsync(System.Collections.Generic.List<Contracts.TariffResultDetail> results) {
            return base.Channel.TariffResponseAsync(results);
        }
        
        public void ImageTransferResponse(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> results) {
            base.Channel.ImageTransferResponse(results);
        }
        
        public System.Threading.Tasks.Task ImageTransferResponseAsync(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> results) {
            return base.Channel.ImageTransferResponseAsync(results);
        }
        
        public void ConnectDisconnectResponse(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> results) {
            base.Channel.ConnectDisconnectResponse(results);
        }
        
        public System.Threading.Tasks.Task ConnectDisconnectResponseAsync(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> results) {
            return base.Channel.ConnectDisconnectResponseAsync(results);
        }
        
        public void KeyTransferResponse(System.Collections.Generic.List<Contracts.KeyTransferResultDetail> results) {
            base.Channel.KeyTransferResponse(results);
        }
        
        public System.Threading.Tasks.Task KeyTransferResponseAsync(System.Collections.Generic.List<Contracts.KeyTransferResultDetail> results) {
            return base.Channel.KeyTransferResponseAsync(results);
        }
        
        public void HeadEndHexResponse(System.Collections.Generic.List<Contracts.HeadEndHexOutput> results) {
            base.Channel.HeadEndHexResponse(results);
        }
        
        public System.Threading.Tasks.Task HeadEndHexResponseAsync(System.Collections.Generic.List<Contracts.HeadEndHexOutput> results) {
            return base.Channel.HeadEndHexResponseAsync(results);
        }
        
        public void RegisterEventLog(System.Collections.Generic.List<Contracts.AtomicEventLog> atomicEventLogs) {
            base.Channel.RegisterEventLog(atomicEventLogs);
        }
        
        public System.Threading.Tasks.Task RegisterEventLogAsync(System.Collections.Generic.List<Contracts.AtomicEventLog> atomicEventLogs) {
            return base.Channel.RegisterEventLogAsync(atomicEventLogs);
        }
        
        public Contracts.HeInitializationValues GetHeInitializationValues() {
            return base.Channel.GetHeInitializationValues();
        }
        
        public System.Threading.Tasks.Task<Contracts.HeInitializationValues> GetHeInitializationValuesAsync() {
            return base.Channel.GetHeInitializationValuesAsync();
        }
        
        public void RegisterGetServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            base.Channel.RegisterGetServiceObserver(pass, headEndServiceParameter);
        }
        
        public System.Threading.Tasks.Task RegisterGetServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterGetServiceObserver(pass, headEndServiceParameter));
        }
        
        public void RegisterSetServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            base.Channel.RegisterSetServiceObserver(pass, headEndServiceParameter);
        }
        
        public System.Threading.Tasks.Task RegisterSetServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterSetServiceObserver(pass, headEndServiceParameter));
        }
        
        public void RegisterActionServiceObserver(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            base.Channel.RegisterActionServiceObserver(pass, headEndServiceParameter);
        }
        
        public System.Threading.Tasks.Task RegisterActionServiceObserverAsync(string pass, Contracts.HeadEndServiceParameter headEndServiceParameter) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.RegisterActionServiceObserver(pass, headEndServiceParameter));
        }
        
        public bool asyncPartialResponseErrors(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities) {
            return base.Channel.asyncPartialResponseErrors(readingQualities);
        }
        
        public System.Threading.Tasks.Task<bool> asyncPartialResponseErrorsAsync(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities) {
            return base.Channel.asyncPartialResponseErrorsAsync(readingQualities);
        }
    }
}
