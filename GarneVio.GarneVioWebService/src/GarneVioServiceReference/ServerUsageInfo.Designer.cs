namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerUsageInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    public partial class ServerUsageInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ServerAccountUsageInfo[] AccountUsageField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedFreeCALsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedServerCALsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedTrialCALsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ActivatedWorkstationCALsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllocatedServerSpaceGbField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllocatedTotalSpaceGbField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AllocatedWorkstationSpaceGbField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime DateField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ExtraInformationField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int FreeAccountsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseDnsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid LicenseGuidField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseKeyField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResellersNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ServerSALsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ServerVersionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ServerInfo[] ServersField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TrialAccountsNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private double UsedDiskSpaceField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int WorkstationSALsNumberField;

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
        public ServerAccountUsageInfo[] AccountUsage {
            get {
                return this.AccountUsageField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountUsageField, value) != true)) {
                    this.AccountUsageField = value;
                    this.RaisePropertyChanged("AccountUsage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ActivatedFreeCALsNumber {
            get {
                return this.ActivatedFreeCALsNumberField;
            }
            set {
                if ((this.ActivatedFreeCALsNumberField.Equals(value) != true)) {
                    this.ActivatedFreeCALsNumberField = value;
                    this.RaisePropertyChanged("ActivatedFreeCALsNumber");
                }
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
        public int ActivatedTrialCALsNumber {
            get {
                return this.ActivatedTrialCALsNumberField;
            }
            set {
                if ((this.ActivatedTrialCALsNumberField.Equals(value) != true)) {
                    this.ActivatedTrialCALsNumberField = value;
                    this.RaisePropertyChanged("ActivatedTrialCALsNumber");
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
        public int AllocatedServerSpaceGb {
            get {
                return this.AllocatedServerSpaceGbField;
            }
            set {
                if ((this.AllocatedServerSpaceGbField.Equals(value) != true)) {
                    this.AllocatedServerSpaceGbField = value;
                    this.RaisePropertyChanged("AllocatedServerSpaceGb");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllocatedTotalSpaceGb {
            get {
                return this.AllocatedTotalSpaceGbField;
            }
            set {
                if ((this.AllocatedTotalSpaceGbField.Equals(value) != true)) {
                    this.AllocatedTotalSpaceGbField = value;
                    this.RaisePropertyChanged("AllocatedTotalSpaceGb");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AllocatedWorkstationSpaceGb {
            get {
                return this.AllocatedWorkstationSpaceGbField;
            }
            set {
                if ((this.AllocatedWorkstationSpaceGbField.Equals(value) != true)) {
                    this.AllocatedWorkstationSpaceGbField = value;
                    this.RaisePropertyChanged("AllocatedWorkstationSpaceGb");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime Date {
            get {
                return this.DateField;
            }
            set {
                if ((this.DateField.Equals(value) != true)) {
                    this.DateField = value;
                    this.RaisePropertyChanged("Date");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ExtraInformation {
            get {
                return this.ExtraInformationField;
            }
            set {
                if ((object.ReferenceEquals(this.ExtraInformationField, value) != true)) {
                    this.ExtraInformationField = value;
                    this.RaisePropertyChanged("ExtraInformation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int FreeAccountsNumber {
            get {
                return this.FreeAccountsNumberField;
            }
            set {
                if ((this.FreeAccountsNumberField.Equals(value) != true)) {
                    this.FreeAccountsNumberField = value;
                    this.RaisePropertyChanged("FreeAccountsNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseDns {
            get {
                return this.LicenseDnsField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenseDnsField, value) != true)) {
                    this.LicenseDnsField = value;
                    this.RaisePropertyChanged("LicenseDns");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid LicenseGuid {
            get {
                return this.LicenseGuidField;
            }
            set {
                if ((this.LicenseGuidField.Equals(value) != true)) {
                    this.LicenseGuidField = value;
                    this.RaisePropertyChanged("LicenseGuid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseKey {
            get {
                return this.LicenseKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenseKeyField, value) != true)) {
                    this.LicenseKeyField = value;
                    this.RaisePropertyChanged("LicenseKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ResellersNumber {
            get {
                return this.ResellersNumberField;
            }
            set {
                if ((this.ResellersNumberField.Equals(value) != true)) {
                    this.ResellersNumberField = value;
                    this.RaisePropertyChanged("ResellersNumber");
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
        public string ServerVersion {
            get {
                return this.ServerVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.ServerVersionField, value) != true)) {
                    this.ServerVersionField = value;
                    this.RaisePropertyChanged("ServerVersion");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ServerInfo[] Servers {
            get {
                return this.ServersField;
            }
            set {
                if ((object.ReferenceEquals(this.ServersField, value) != true)) {
                    this.ServersField = value;
                    this.RaisePropertyChanged("Servers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TrialAccountsNumber {
            get {
                return this.TrialAccountsNumberField;
            }
            set {
                if ((this.TrialAccountsNumberField.Equals(value) != true)) {
                    this.TrialAccountsNumberField = value;
                    this.RaisePropertyChanged("TrialAccountsNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double UsedDiskSpace {
            get {
                return this.UsedDiskSpaceField;
            }
            set {
                if ((this.UsedDiskSpaceField.Equals(value) != true)) {
                    this.UsedDiskSpaceField = value;
                    this.RaisePropertyChanged("UsedDiskSpace");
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
