namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public partial class ServerInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ServerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long TotalFreeAccountAllocatedSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long TotalTrialAccountAllocatedSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int numberOfCpuField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int numberOfServersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalCurrentBackupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalCurrentDownloadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalFreeSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalHomeAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalHomeSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalOnlineField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalProfessionalAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalProfessionalSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalResellersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalSpaceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalUnlimitedAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long totalUsedSpaceField;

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
        public string ServerName {
            get {
                return this.ServerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ServerNameField, value) != true)) {
                    this.ServerNameField = value;
                    this.RaisePropertyChanged("ServerName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalFreeAccountAllocatedSpace {
            get {
                return this.TotalFreeAccountAllocatedSpaceField;
            }
            set {
                if ((this.TotalFreeAccountAllocatedSpaceField.Equals(value) != true)) {
                    this.TotalFreeAccountAllocatedSpaceField = value;
                    this.RaisePropertyChanged("TotalFreeAccountAllocatedSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long TotalTrialAccountAllocatedSpace {
            get {
                return this.TotalTrialAccountAllocatedSpaceField;
            }
            set {
                if ((this.TotalTrialAccountAllocatedSpaceField.Equals(value) != true)) {
                    this.TotalTrialAccountAllocatedSpaceField = value;
                    this.RaisePropertyChanged("TotalTrialAccountAllocatedSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int numberOfCpu {
            get {
                return this.numberOfCpuField;
            }
            set {
                if ((this.numberOfCpuField.Equals(value) != true)) {
                    this.numberOfCpuField = value;
                    this.RaisePropertyChanged("numberOfCpu");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int numberOfServers {
            get {
                return this.numberOfServersField;
            }
            set {
                if ((this.numberOfServersField.Equals(value) != true)) {
                    this.numberOfServersField = value;
                    this.RaisePropertyChanged("numberOfServers");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalCurrentBackup {
            get {
                return this.totalCurrentBackupField;
            }
            set {
                if ((this.totalCurrentBackupField.Equals(value) != true)) {
                    this.totalCurrentBackupField = value;
                    this.RaisePropertyChanged("totalCurrentBackup");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalCurrentDownload {
            get {
                return this.totalCurrentDownloadField;
            }
            set {
                if ((this.totalCurrentDownloadField.Equals(value) != true)) {
                    this.totalCurrentDownloadField = value;
                    this.RaisePropertyChanged("totalCurrentDownload");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalFreeSpace {
            get {
                return this.totalFreeSpaceField;
            }
            set {
                if ((this.totalFreeSpaceField.Equals(value) != true)) {
                    this.totalFreeSpaceField = value;
                    this.RaisePropertyChanged("totalFreeSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalHomeAccounts {
            get {
                return this.totalHomeAccountsField;
            }
            set {
                if ((this.totalHomeAccountsField.Equals(value) != true)) {
                    this.totalHomeAccountsField = value;
                    this.RaisePropertyChanged("totalHomeAccounts");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalHomeSpace {
            get {
                return this.totalHomeSpaceField;
            }
            set {
                if ((this.totalHomeSpaceField.Equals(value) != true)) {
                    this.totalHomeSpaceField = value;
                    this.RaisePropertyChanged("totalHomeSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalOnline {
            get {
                return this.totalOnlineField;
            }
            set {
                if ((this.totalOnlineField.Equals(value) != true)) {
                    this.totalOnlineField = value;
                    this.RaisePropertyChanged("totalOnline");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalProfessionalAccounts {
            get {
                return this.totalProfessionalAccountsField;
            }
            set {
                if ((this.totalProfessionalAccountsField.Equals(value) != true)) {
                    this.totalProfessionalAccountsField = value;
                    this.RaisePropertyChanged("totalProfessionalAccounts");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalProfessionalSpace {
            get {
                return this.totalProfessionalSpaceField;
            }
            set {
                if ((this.totalProfessionalSpaceField.Equals(value) != true)) {
                    this.totalProfessionalSpaceField = value;
                    this.RaisePropertyChanged("totalProfessionalSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalResellers {
            get {
                return this.totalResellersField;
            }
            set {
                if ((this.totalResellersField.Equals(value) != true)) {
                    this.totalResellersField = value;
                    this.RaisePropertyChanged("totalResellers");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalSpace {
            get {
                return this.totalSpaceField;
            }
            set {
                if ((this.totalSpaceField.Equals(value) != true)) {
                    this.totalSpaceField = value;
                    this.RaisePropertyChanged("totalSpace");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalUnlimitedAccounts {
            get {
                return this.totalUnlimitedAccountsField;
            }
            set {
                if ((this.totalUnlimitedAccountsField.Equals(value) != true)) {
                    this.totalUnlimitedAccountsField = value;
                    this.RaisePropertyChanged("totalUnlimitedAccounts");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public long totalUsedSpace {
            get {
                return this.totalUsedSpaceField;
            }
            set {
                if ((this.totalUsedSpaceField.Equals(value) != true)) {
                    this.totalUsedSpaceField = value;
                    this.RaisePropertyChanged("totalUsedSpace");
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
