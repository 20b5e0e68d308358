namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerAccountUsageInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public partial class ServerAccountUsageInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedServerCALsNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedWorkstationCALsNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsFreeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsTrialField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ServerSALsNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long SizeMbField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WorkstationSALsNumberField;

        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent;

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
        public int ActivatedServerCALsNumber {
            get {
                return this.ActivatedServerCALsNumberField;
            }
            set {
                if ((this.ActivatedServerCALsNumberField.Equals(value) != true)) {
                    this.ActivatedServerCALsNumberField = value;
                    this.RaisePropertyChanged("ActivatedServerCALsNumber");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ActivatedWorkstationCALsNumber {
            get {
                return this.ActivatedWorkstationCALsNumberField;
            }
            set {
                if ((this.ActivatedWorkstationCALsNumberField.Equals(value) != true)) {
                    this.ActivatedWorkstationCALsNumberField = value;
                    this.RaisePropertyChanged("ActivatedWorkstationCALsNumber");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsFree {
            get {
                return this.IsFreeField;
            }
            set {
                if ((this.IsFreeField.Equals(value) != true)) {
                    this.IsFreeField = value;
                    this.RaisePropertyChanged("IsFree");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsTrial {
            get {
                return this.IsTrialField;
            }
            set {
                if ((this.IsTrialField.Equals(value) != true)) {
                    this.IsTrialField = value;
                    this.RaisePropertyChanged("IsTrial");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServerSALsNumber {
            get {
                return this.ServerSALsNumberField;
            }
            set {
                if ((this.ServerSALsNumberField.Equals(value) != true)) {
                    this.ServerSALsNumberField = value;
                    this.RaisePropertyChanged("ServerSALsNumber");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long SizeMb {
            get {
                return this.SizeMbField;
            }
            set {
                if ((this.SizeMbField.Equals(value) != true)) {
                    this.SizeMbField = value;
                    this.RaisePropertyChanged("SizeMb");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int WorkstationSALsNumber {
            get {
                return this.WorkstationSALsNumberField;
            }
            set {
                if ((this.WorkstationSALsNumberField.Equals(value) != true)) {
                    this.WorkstationSALsNumberField = value;
                    this.RaisePropertyChanged("WorkstationSALsNumber");
                }
            }
        }

        /// <SUMMARY>
        /// Occurs when a property value changes.
        /// </SUMMARY>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            add {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler expectedHandler;
                do {
                    expectedHandler = PropertyChangedEvent;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent2 = ((System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Combine(expectedHandler, value)));
                    PropertyChangedEvent = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, PropertyChangedEvent2, expectedHandler);
                }
                    while ((object)PropertyChangedEvent != (object)expectedHandler);
            }
            remove {
                System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent = this.PropertyChangedEvent;
                System.ComponentModel.PropertyChangedEventHandler expectedHandler;
                do {
                    expectedHandler = PropertyChangedEvent;
                    System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent2 = ((System.ComponentModel.PropertyChangedEventHandler)(global::System.Delegate.Remove(expectedHandler, value)));
                    PropertyChangedEvent = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedEvent, PropertyChangedEvent2, expectedHandler);
                }
                    while ((object)PropertyChangedEvent != (object)expectedHandler);
            }
        }

        /// <SUMMARY>
        /// Raises the PropertyChanged event.
        /// </SUMMARY>
        /// <PARAM name="propertyName">A property name.</PARAM>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvent = this.PropertyChangedEvent;
            if ((PropertyChangedEvent != null)) {
                PropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
