using System;
using System.Runtime.Serialization;

namespace DALRETEC.Atomic.Common.LoggerService
{
    [Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name = "MeterHex", Namespace = "http://schemas.datacontract.org/2004/07/DALRETEC.Logger.Core.DomainModels.Meter")]
    public class MeterHex : BaseEntity
    {
        [OptionalField]
        private string ApduTypeField;

        [OptionalField]
        private string AtomicIpAddressField;

        [OptionalField]
        private string CipheredHexField;

        [OptionalField]
        private bool ClientToServerField;

        [OptionalField]
        private string CosemLogicalDeviceNameField;

        [OptionalField]
        private System.DateTime DateTimeField;

        [OptionalField]
        private string HexField;

        [OptionalField]
        private System.Nullable<byte> InvokeIdField;

        [OptionalField]
        private string MeterIpAddressField;

        [DataMemberAttribute()]
        public string ApduType
        {
            get
            {
                return this.ApduTypeField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ApduTypeField, value) != true))
                {
                    this.ApduTypeField = value;
                    this.RaisePropertyChanged("ApduType");
                }
            }
        }

        [DataMemberAttribute()]
        public string AtomicIpAddress
        {
            get
            {
                return this.AtomicIpAddressField;
            }
            set
            {
                if ((object.ReferenceEquals(this.AtomicIpAddressField, value) != true))
                {
                    this.AtomicIpAddressField = value;
                    this.RaisePropertyChanged("AtomicIpAddress");
                }
            }
        }

        [DataMemberAttribute()]
        public string CipheredHex
        {
            get
            {
                return this.CipheredHexField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CipheredHexField, value) != true))
                {
                    this.CipheredHexField = value;
                    this.RaisePropertyChanged("CipheredHex");
                }
            }
        }

        [DataMemberAttribute()]
        public bool ClientToServer
        {
            get
            {
                return this.ClientToServerField;
            }
            set
            {
                if ((this.ClientToServerField.Equals(value) != true))
                {
                    this.ClientToServerField = value;
                    this.RaisePropertyChanged("ClientToServer");
                }
            }
        }

        [DataMemberAttribute()]
        public string CosemLogicalDeviceName
        {
            get
            {
                return this.CosemLogicalDeviceNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CosemLogicalDeviceNameField, value) != true))
                {
                    this.CosemLogicalDeviceNameField = value;
                    this.RaisePropertyChanged("CosemLogicalDeviceName");
                }
            }
        }

        [DataMemberAttribute()]
        public System.DateTime DateTime
        {
            get
            {
                return this.DateTimeField;
            }
            set
            {
                if ((this.DateTimeField.Equals(value) != true))
                {
                    this.DateTimeField = value;
                    this.RaisePropertyChanged("DateTime");
                }
            }
        }

        [DataMemberAttribute()]
        public string Hex
        {
            get
            {
                return this.HexField;
            }
            set
            {
                if ((object.ReferenceEquals(this.HexField, value) != true))
                {
                    this.HexField = value;
                    this.RaisePropertyChanged("Hex");
                }
            }
        }

        [DataMemberAttribute()]
        public Nullable<byte> InvokeId
        {
            get
            {
                return this.InvokeIdField;
            }
            set
            {
                if ((this.InvokeIdField.Equals(value) != true))
                {
                    this.InvokeIdField = value;
                    this.RaisePropertyChanged("InvokeId");
                }
            }
        }

        [DataMemberAttribute()]
        public string MeterIpAddress
        {
            get
            {
                return this.MeterIpAddressField;
            }
            set
            {
                if ((object.ReferenceEquals(this.MeterIpAddressField, value) != true))
                {
                    this.MeterIpAddressField = value;
                    this.RaisePropertyChanged("MeterIpAddress");
                }
            }
        }
    }

    [Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name = "BaseEntity", Namespace = "http://schemas.datacontract.org/2004/07/DALRETEC.Logger.Core.DomainModels")]
    [KnownType(typeof(Common.LoggerService.MeterHex))]
    public class BaseEntity : IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private long IdField;

        [System.ComponentModel.BrowsableAttribute(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMemberAttribute()]
        public long Id
        {
            get
            {
                return this.IdField;
            }
            set
            {
                if ((this.IdField.Equals(value) != true))
                {
                    this.IdField = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
