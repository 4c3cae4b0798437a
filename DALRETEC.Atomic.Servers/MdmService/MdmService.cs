using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Contracts;

namespace DALRETEC.Atomic.Servers.MdmService
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="IPAddress", Namespace="http://schemas.datacontract.org/2004/07/System.Net")]
    [System.SerializableAttribute()]
    public class IPAddress : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IMdmServiceChannel : IMdmService, System.ServiceModel.IClientChannel {
    }

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MdmServiceClient : System.ServiceModel.ClientBase<IMdmService>, IMdmService {
        
        /// <remarks/>
        public MdmServiceClient() {
        }
        
        /// <remarks/>
        public MdmServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public MdmServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public MdmServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public MdmServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public bool RegisterReadyReadings(System.Collections.Generic.List<Contracts.Reading> param, bool push) {
            return base.Channel.RegisterReadyReadings(param, push);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> RegisterReadyReadingsAsync(System.Collections.Generic.List<Contracts.Reading> param, bool push) {
            return base.Channel.RegisterReadyReadingsAsync(param, push);
        }
        
        /// <remarks/>
        public bool asyncPartialResponseErrors(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities) {
            return base.Channel.asyncPartialResponseErrors(readingQualities);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> asyncPartialResponseErrorsAsync(System.Collections.Generic.List<Contracts.ReadingQuality> readingQualities) {
            return base.Channel.asyncPartialResponseErrorsAsync(readingQualities);
        }
        
        /// <remarks/>
        public bool PersistTarrif(System.Collections.Generic.List<Contracts.TariffResultDetail> tarrifResult) {
            return base.Channel.PersistTarrif(tarrifResult);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> PersistTarrifAsync(System.Collections.Generic.List<Contracts.TariffResultDetail> tarrifResult) {
            return base.Channel.PersistTarrifAsync(tarrifResult);
        }
        
        /// <remarks/>
        public bool PersistFirmwareUpgrade(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> imageTransferResultDetailList) {
            return base.Channel.PersistFirmwareUpgrade(imageTransferResultDetailList);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> PersistFirmwareUpgradeAsync(System.Collections.Generic.List<Contracts.ImageTransferResultDetail> imageTransferResultDetailList) {
            return base.Channel.PersistFirmwareUpgradeAsync(imageTransferResultDetailList);
        }
        
        /// <remarks/>
        public bool PersistConnectDisconnect(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> connectDisconnectResult) {
            return base.Channel.PersistConnectDisconnect(connectDisconnectResult);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> PersistConnectDisconnectAsync(System.Collections.Generic.List<Contracts.ConnectDisconnectResultDetail> connectDisconnectResult) {
            return base.Channel.PersistConnectDisconnectAsync(connectDisconnectResult);
        }
        
        /// <remarks/>
        public bool PersistFirmwareHex(System.Collections.Generic.List<Contracts.HeadEndHexOutput> headEndHexs) {
            return base.Channel.PersistFirmwareHex(headEndHexs);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<bool> PersistFirmwareHexAsync(System.Collections.Generic.List<Contracts.HeadEndHexOutput> headEndHexs) {
            return base.Channel.PersistFirmwareHexAsync(headEndHexs);
        }
        
        /// <remarks/>
        public System.Collections.Generic.List<Contracts.SmsServicesContracts.SmsServiceProvider> GetListOfSmsProvider() {
            return base.Channel.GetListOfSmsProvider();
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task<System.Collections.Generic.List<Contracts.SmsServicesContracts.SmsServiceProvider>> GetListOfSmsProviderAsync() {
            return base.Channel.GetListOfSmsProviderAsync();
        }
        
        /// <remarks/>
        public void NewEvent(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents) {
            base.Channel.NewEvent(atomicIpAddress, atomicPort, meterEvents);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task NewEventAsync(string atomicIpAddress, string atomicPort, System.Collections.Generic.List<Contracts.MeterEvent> meterEvents) {
            return base.Channel.NewEventAsync(atomicIpAddress, atomicPort, meterEvents);
        }
        
        /// <remarks/>
        public void GasDailyMetrics(Contracts.SendDailyMetrics sendDailyMetrics) {
            base.Channel.GasDailyMetrics(sendDailyMetrics);
        }
        
        /// <remarks/>
        public System.Threading.Tasks.Task GasDailyMetricsAsync(Contracts.SendDailyMetrics sendDailyMetrics) {
            return base.Channel.GasDailyMetricsAsync(sendDailyMetrics);
        }
    }
}
