namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResellerPrivateLabelInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public partial class ResellerPrivateLabelInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private GarneVio.GarneVioWebService.GarneVioServiceReference.ResellerInfo ResellerInfoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] ResellerParentsNamesField;
        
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
        public GarneVio.GarneVioWebService.GarneVioServiceReference.ResellerInfo ResellerInfo {
            get {
                return this.ResellerInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.ResellerInfoField, value) != true)) {
                    this.ResellerInfoField = value;
                    this.RaisePropertyChanged("ResellerInfo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] ResellerParentsNames {
            get {
                return this.ResellerParentsNamesField;
            }
            set {
                if ((object.ReferenceEquals(this.ResellerParentsNamesField, value) != true)) {
                    this.ResellerParentsNamesField = value;
                    this.RaisePropertyChanged("ResellerParentsNames");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoggedEntryInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public partial class LoggedEntryInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime entryDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string errorMessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string errorStackTraceField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid identifierField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] parametersNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] parametersValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string userNameField;
        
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
        public System.DateTime entryDate {
            get {
                return this.entryDateField;
            }
            set {
                if ((this.entryDateField.Equals(value) != true)) {
                    this.entryDateField = value;
                    this.RaisePropertyChanged("entryDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string errorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                if ((object.ReferenceEquals(this.errorMessageField, value) != true)) {
                    this.errorMessageField = value;
                    this.RaisePropertyChanged("errorMessage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string errorStackTrace {
            get {
                return this.errorStackTraceField;
            }
            set {
                if ((object.ReferenceEquals(this.errorStackTraceField, value) != true)) {
                    this.errorStackTraceField = value;
                    this.RaisePropertyChanged("errorStackTrace");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid identifier {
            get {
                return this.identifierField;
            }
            set {
                if ((this.identifierField.Equals(value) != true)) {
                    this.identifierField = value;
                    this.RaisePropertyChanged("identifier");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] parametersName {
            get {
                return this.parametersNameField;
            }
            set {
                if ((object.ReferenceEquals(this.parametersNameField, value) != true)) {
                    this.parametersNameField = value;
                    this.RaisePropertyChanged("parametersName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] parametersValue {
            get {
                return this.parametersValueField;
            }
            set {
                if ((object.ReferenceEquals(this.parametersValueField, value) != true)) {
                    this.parametersValueField = value;
                    this.RaisePropertyChanged("parametersValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userName {
            get {
                return this.userNameField;
            }
            set {
                if ((object.ReferenceEquals(this.userNameField, value) != true)) {
                    this.userNameField = value;
                    this.RaisePropertyChanged("userName");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResellerUsageInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public partial class ResellerUsageInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowedAccountDowngradeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowedAccountUpgradeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int[] AssignedStorageLocationsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long AssignedStorageMBField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private GarneVio.GarneVioWebService.GarneVioServiceReference.ResellerUsageInfo[] ChildResellerUsageInfoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int CountryIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxHomeUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxProfessionalUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxStorageGBField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ParentResellerIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParentResellerUserNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PrivateLabelAllowedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResellerIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResellerLevelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SubGroupManagementAllowedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UsedHomeUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int UsedProfessionalUsersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long UsedStorageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserNameField;
        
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
        public bool AllowedAccountDowngrade {
            get {
                return this.AllowedAccountDowngradeField;
            }
            set {
                if ((this.AllowedAccountDowngradeField.Equals(value) != true)) {
                    this.AllowedAccountDowngradeField = value;
                    this.RaisePropertyChanged("AllowedAccountDowngrade");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowedAccountUpgrade {
            get {
                return this.AllowedAccountUpgradeField;
            }
            set {
                if ((this.AllowedAccountUpgradeField.Equals(value) != true)) {
                    this.AllowedAccountUpgradeField = value;
                    this.RaisePropertyChanged("AllowedAccountUpgrade");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] AssignedStorageLocations {
            get {
                return this.AssignedStorageLocationsField;
            }
            set {
                if ((object.ReferenceEquals(this.AssignedStorageLocationsField, value) != true)) {
                    this.AssignedStorageLocationsField = value;
                    this.RaisePropertyChanged("AssignedStorageLocations");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long AssignedStorageMB {
            get {
                return this.AssignedStorageMBField;
            }
            set {
                if ((this.AssignedStorageMBField.Equals(value) != true)) {
                    this.AssignedStorageMBField = value;
                    this.RaisePropertyChanged("AssignedStorageMB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GarneVio.GarneVioWebService.GarneVioServiceReference.ResellerUsageInfo[] ChildResellerUsageInfo {
            get {
                return this.ChildResellerUsageInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.ChildResellerUsageInfoField, value) != true)) {
                    this.ChildResellerUsageInfoField = value;
                    this.RaisePropertyChanged("ChildResellerUsageInfo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CountryId {
            get {
                return this.CountryIdField;
            }
            set {
                if ((this.CountryIdField.Equals(value) != true)) {
                    this.CountryIdField = value;
                    this.RaisePropertyChanged("CountryId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxHomeUsers {
            get {
                return this.MaxHomeUsersField;
            }
            set {
                if ((this.MaxHomeUsersField.Equals(value) != true)) {
                    this.MaxHomeUsersField = value;
                    this.RaisePropertyChanged("MaxHomeUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxProfessionalUsers {
            get {
                return this.MaxProfessionalUsersField;
            }
            set {
                if ((this.MaxProfessionalUsersField.Equals(value) != true)) {
                    this.MaxProfessionalUsersField = value;
                    this.RaisePropertyChanged("MaxProfessionalUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxStorageGB {
            get {
                return this.MaxStorageGBField;
            }
            set {
                if ((this.MaxStorageGBField.Equals(value) != true)) {
                    this.MaxStorageGBField = value;
                    this.RaisePropertyChanged("MaxStorageGB");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ParentResellerId {
            get {
                return this.ParentResellerIdField;
            }
            set {
                if ((this.ParentResellerIdField.Equals(value) != true)) {
                    this.ParentResellerIdField = value;
                    this.RaisePropertyChanged("ParentResellerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentResellerUserName {
            get {
                return this.ParentResellerUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ParentResellerUserNameField, value) != true)) {
                    this.ParentResellerUserNameField = value;
                    this.RaisePropertyChanged("ParentResellerUserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PrivateLabelAllowed {
            get {
                return this.PrivateLabelAllowedField;
            }
            set {
                if ((this.PrivateLabelAllowedField.Equals(value) != true)) {
                    this.PrivateLabelAllowedField = value;
                    this.RaisePropertyChanged("PrivateLabelAllowed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ResellerId {
            get {
                return this.ResellerIdField;
            }
            set {
                if ((this.ResellerIdField.Equals(value) != true)) {
                    this.ResellerIdField = value;
                    this.RaisePropertyChanged("ResellerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ResellerLevel {
            get {
                return this.ResellerLevelField;
            }
            set {
                if ((this.ResellerLevelField.Equals(value) != true)) {
                    this.ResellerLevelField = value;
                    this.RaisePropertyChanged("ResellerLevel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SubGroupManagementAllowed {
            get {
                return this.SubGroupManagementAllowedField;
            }
            set {
                if ((this.SubGroupManagementAllowedField.Equals(value) != true)) {
                    this.SubGroupManagementAllowedField = value;
                    this.RaisePropertyChanged("SubGroupManagementAllowed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalUsers {
            get {
                return this.TotalUsersField;
            }
            set {
                if ((this.TotalUsersField.Equals(value) != true)) {
                    this.TotalUsersField = value;
                    this.RaisePropertyChanged("TotalUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UsedHomeUsers {
            get {
                return this.UsedHomeUsersField;
            }
            set {
                if ((this.UsedHomeUsersField.Equals(value) != true)) {
                    this.UsedHomeUsersField = value;
                    this.RaisePropertyChanged("UsedHomeUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UsedProfessionalUsers {
            get {
                return this.UsedProfessionalUsersField;
            }
            set {
                if ((this.UsedProfessionalUsersField.Equals(value) != true)) {
                    this.UsedProfessionalUsersField = value;
                    this.RaisePropertyChanged("UsedProfessionalUsers");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long UsedStorage {
            get {
                return this.UsedStorageField;
            }
            set {
                if ((this.UsedStorageField.Equals(value) != true)) {
                    this.UsedStorageField = value;
                    this.RaisePropertyChanged("UsedStorage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName {
            get {
                return this.UserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNameField, value) != true)) {
                    this.UserNameField = value;
                    this.RaisePropertyChanged("UserName");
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
