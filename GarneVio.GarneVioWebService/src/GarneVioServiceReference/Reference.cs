namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public class LicenseInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowUnlimitedAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime EndSupportDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Guid LicenseGUIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private LicenseServerModelTypes LicenseModelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseModelTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LicenseVerisonField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxCALsPerUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime StartSupportDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] SubLicenseHostsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int SubResellerLevelField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SupportReplicationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedFreeServerComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedFreeWorkstationComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedServerComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedTrialServerComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedTrialWorkstationComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int TotalActivatedWorkstationComputerAccessLicensesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UsedActiveDirectoryField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime endDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int freeAccountSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int freeAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isValidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxAccountSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxApplianceGBSizeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxHomeCALSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxProfessionalCALSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxTTPsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxWhiteLabelsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string productEditionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string productNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string registeredDNSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ServerLicenseTypes serverTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.DateTime startDateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int totalFreeHomeAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int totalFreeProfessionalAccountsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int totalHomeTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int totalProfessionalTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedHomeCALSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedHomeFreeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedHomeTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool usedLoadBalancingField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedProfessionalCALSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedProfessionalFreeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedProfessionalTrialsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool usedProvisioningField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedResellerDefaultField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedResellerWhiteLabelsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int usedTTPsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool usedWebserviceIntegrationField;
        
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
        public bool AllowUnlimitedAccounts {
            get {
                return this.AllowUnlimitedAccountsField;
            }
            set {
                if ((this.AllowUnlimitedAccountsField.Equals(value) != true)) {
                    this.AllowUnlimitedAccountsField = value;
                    this.RaisePropertyChanged("AllowUnlimitedAccounts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CompanyName {
            get {
                return this.CompanyNameField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyNameField, value) != true)) {
                    this.CompanyNameField = value;
                    this.RaisePropertyChanged("CompanyName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime EndSupportDate {
            get {
                return this.EndSupportDateField;
            }
            set {
                if ((this.EndSupportDateField.Equals(value) != true)) {
                    this.EndSupportDateField = value;
                    this.RaisePropertyChanged("EndSupportDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid LicenseGUID {
            get {
                return this.LicenseGUIDField;
            }
            set {
                if ((this.LicenseGUIDField.Equals(value) != true)) {
                    this.LicenseGUIDField = value;
                    this.RaisePropertyChanged("LicenseGUID");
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
        public LicenseServerModelTypes LicenseModel {
            get {
                return this.LicenseModelField;
            }
            set {
                if ((this.LicenseModelField.Equals(value) != true)) {
                    this.LicenseModelField = value;
                    this.RaisePropertyChanged("LicenseModel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseModelType {
            get {
                return this.LicenseModelTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenseModelTypeField, value) != true)) {
                    this.LicenseModelTypeField = value;
                    this.RaisePropertyChanged("LicenseModelType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LicenseVerison {
            get {
                return this.LicenseVerisonField;
            }
            set {
                if ((object.ReferenceEquals(this.LicenseVerisonField, value) != true)) {
                    this.LicenseVerisonField = value;
                    this.RaisePropertyChanged("LicenseVerison");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxCALsPerUser {
            get {
                return this.MaxCALsPerUserField;
            }
            set {
                if ((this.MaxCALsPerUserField.Equals(value) != true)) {
                    this.MaxCALsPerUserField = value;
                    this.RaisePropertyChanged("MaxCALsPerUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime StartSupportDate {
            get {
                return this.StartSupportDateField;
            }
            set {
                if ((this.StartSupportDateField.Equals(value) != true)) {
                    this.StartSupportDateField = value;
                    this.RaisePropertyChanged("StartSupportDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] SubLicenseHosts {
            get {
                return this.SubLicenseHostsField;
            }
            set {
                if ((object.ReferenceEquals(this.SubLicenseHostsField, value) != true)) {
                    this.SubLicenseHostsField = value;
                    this.RaisePropertyChanged("SubLicenseHosts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int SubResellerLevel {
            get {
                return this.SubResellerLevelField;
            }
            set {
                if ((this.SubResellerLevelField.Equals(value) != true)) {
                    this.SubResellerLevelField = value;
                    this.RaisePropertyChanged("SubResellerLevel");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SupportReplication {
            get {
                return this.SupportReplicationField;
            }
            set {
                if ((this.SupportReplicationField.Equals(value) != true)) {
                    this.SupportReplicationField = value;
                    this.RaisePropertyChanged("SupportReplication");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedFreeServerComputerAccessLicenses {
            get {
                return this.TotalActivatedFreeServerComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedFreeServerComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedFreeServerComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedFreeServerComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedFreeWorkstationComputerAccessLicenses {
            get {
                return this.TotalActivatedFreeWorkstationComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedFreeWorkstationComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedFreeWorkstationComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedFreeWorkstationComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedServerComputerAccessLicenses {
            get {
                return this.TotalActivatedServerComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedServerComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedServerComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedServerComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedTrialServerComputerAccessLicenses {
            get {
                return this.TotalActivatedTrialServerComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedTrialServerComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedTrialServerComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedTrialServerComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedTrialWorkstationComputerAccessLicenses {
            get {
                return this.TotalActivatedTrialWorkstationComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedTrialWorkstationComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedTrialWorkstationComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedTrialWorkstationComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalActivatedWorkstationComputerAccessLicenses {
            get {
                return this.TotalActivatedWorkstationComputerAccessLicensesField;
            }
            set {
                if ((this.TotalActivatedWorkstationComputerAccessLicensesField.Equals(value) != true)) {
                    this.TotalActivatedWorkstationComputerAccessLicensesField = value;
                    this.RaisePropertyChanged("TotalActivatedWorkstationComputerAccessLicenses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UsedActiveDirectory {
            get {
                return this.UsedActiveDirectoryField;
            }
            set {
                if ((this.UsedActiveDirectoryField.Equals(value) != true)) {
                    this.UsedActiveDirectoryField = value;
                    this.RaisePropertyChanged("UsedActiveDirectory");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime endDate {
            get {
                return this.endDateField;
            }
            set {
                if ((this.endDateField.Equals(value) != true)) {
                    this.endDateField = value;
                    this.RaisePropertyChanged("endDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int freeAccountSize {
            get {
                return this.freeAccountSizeField;
            }
            set {
                if ((this.freeAccountSizeField.Equals(value) != true)) {
                    this.freeAccountSizeField = value;
                    this.RaisePropertyChanged("freeAccountSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int freeAccounts {
            get {
                return this.freeAccountsField;
            }
            set {
                if ((this.freeAccountsField.Equals(value) != true)) {
                    this.freeAccountsField = value;
                    this.RaisePropertyChanged("freeAccounts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isActive {
            get {
                return this.isActiveField;
            }
            set {
                if ((this.isActiveField.Equals(value) != true)) {
                    this.isActiveField = value;
                    this.RaisePropertyChanged("isActive");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool isValid {
            get {
                return this.isValidField;
            }
            set {
                if ((this.isValidField.Equals(value) != true)) {
                    this.isValidField = value;
                    this.RaisePropertyChanged("isValid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxAccountSize {
            get {
                return this.maxAccountSizeField;
            }
            set {
                if ((this.maxAccountSizeField.Equals(value) != true)) {
                    this.maxAccountSizeField = value;
                    this.RaisePropertyChanged("maxAccountSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxApplianceGBSize {
            get {
                return this.maxApplianceGBSizeField;
            }
            set {
                if ((this.maxApplianceGBSizeField.Equals(value) != true)) {
                    this.maxApplianceGBSizeField = value;
                    this.RaisePropertyChanged("maxApplianceGBSize");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxHomeCALS {
            get {
                return this.maxHomeCALSField;
            }
            set {
                if ((this.maxHomeCALSField.Equals(value) != true)) {
                    this.maxHomeCALSField = value;
                    this.RaisePropertyChanged("maxHomeCALS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxProfessionalCALS {
            get {
                return this.maxProfessionalCALSField;
            }
            set {
                if ((this.maxProfessionalCALSField.Equals(value) != true)) {
                    this.maxProfessionalCALSField = value;
                    this.RaisePropertyChanged("maxProfessionalCALS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxTTPs {
            get {
                return this.maxTTPsField;
            }
            set {
                if ((this.maxTTPsField.Equals(value) != true)) {
                    this.maxTTPsField = value;
                    this.RaisePropertyChanged("maxTTPs");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int maxWhiteLabels {
            get {
                return this.maxWhiteLabelsField;
            }
            set {
                if ((this.maxWhiteLabelsField.Equals(value) != true)) {
                    this.maxWhiteLabelsField = value;
                    this.RaisePropertyChanged("maxWhiteLabels");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string productEdition {
            get {
                return this.productEditionField;
            }
            set {
                if ((object.ReferenceEquals(this.productEditionField, value) != true)) {
                    this.productEditionField = value;
                    this.RaisePropertyChanged("productEdition");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string productName {
            get {
                return this.productNameField;
            }
            set {
                if ((object.ReferenceEquals(this.productNameField, value) != true)) {
                    this.productNameField = value;
                    this.RaisePropertyChanged("productName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string registeredDNS {
            get {
                return this.registeredDNSField;
            }
            set {
                if ((object.ReferenceEquals(this.registeredDNSField, value) != true)) {
                    this.registeredDNSField = value;
                    this.RaisePropertyChanged("registeredDNS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ServerLicenseTypes serverType {
            get {
                return this.serverTypeField;
            }
            set {
                if ((this.serverTypeField.Equals(value) != true)) {
                    this.serverTypeField = value;
                    this.RaisePropertyChanged("serverType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime startDate {
            get {
                return this.startDateField;
            }
            set {
                if ((this.startDateField.Equals(value) != true)) {
                    this.startDateField = value;
                    this.RaisePropertyChanged("startDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalFreeHomeAccounts {
            get {
                return this.totalFreeHomeAccountsField;
            }
            set {
                if ((this.totalFreeHomeAccountsField.Equals(value) != true)) {
                    this.totalFreeHomeAccountsField = value;
                    this.RaisePropertyChanged("totalFreeHomeAccounts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalFreeProfessionalAccounts {
            get {
                return this.totalFreeProfessionalAccountsField;
            }
            set {
                if ((this.totalFreeProfessionalAccountsField.Equals(value) != true)) {
                    this.totalFreeProfessionalAccountsField = value;
                    this.RaisePropertyChanged("totalFreeProfessionalAccounts");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalHomeTrials {
            get {
                return this.totalHomeTrialsField;
            }
            set {
                if ((this.totalHomeTrialsField.Equals(value) != true)) {
                    this.totalHomeTrialsField = value;
                    this.RaisePropertyChanged("totalHomeTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int totalProfessionalTrials {
            get {
                return this.totalProfessionalTrialsField;
            }
            set {
                if ((this.totalProfessionalTrialsField.Equals(value) != true)) {
                    this.totalProfessionalTrialsField = value;
                    this.RaisePropertyChanged("totalProfessionalTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedHomeCALS {
            get {
                return this.usedHomeCALSField;
            }
            set {
                if ((this.usedHomeCALSField.Equals(value) != true)) {
                    this.usedHomeCALSField = value;
                    this.RaisePropertyChanged("usedHomeCALS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedHomeFree {
            get {
                return this.usedHomeFreeField;
            }
            set {
                if ((this.usedHomeFreeField.Equals(value) != true)) {
                    this.usedHomeFreeField = value;
                    this.RaisePropertyChanged("usedHomeFree");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedHomeTrials {
            get {
                return this.usedHomeTrialsField;
            }
            set {
                if ((this.usedHomeTrialsField.Equals(value) != true)) {
                    this.usedHomeTrialsField = value;
                    this.RaisePropertyChanged("usedHomeTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool usedLoadBalancing {
            get {
                return this.usedLoadBalancingField;
            }
            set {
                if ((this.usedLoadBalancingField.Equals(value) != true)) {
                    this.usedLoadBalancingField = value;
                    this.RaisePropertyChanged("usedLoadBalancing");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedProfessionalCALS {
            get {
                return this.usedProfessionalCALSField;
            }
            set {
                if ((this.usedProfessionalCALSField.Equals(value) != true)) {
                    this.usedProfessionalCALSField = value;
                    this.RaisePropertyChanged("usedProfessionalCALS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedProfessionalFree {
            get {
                return this.usedProfessionalFreeField;
            }
            set {
                if ((this.usedProfessionalFreeField.Equals(value) != true)) {
                    this.usedProfessionalFreeField = value;
                    this.RaisePropertyChanged("usedProfessionalFree");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedProfessionalTrials {
            get {
                return this.usedProfessionalTrialsField;
            }
            set {
                if ((this.usedProfessionalTrialsField.Equals(value) != true)) {
                    this.usedProfessionalTrialsField = value;
                    this.RaisePropertyChanged("usedProfessionalTrials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool usedProvisioning {
            get {
                return this.usedProvisioningField;
            }
            set {
                if ((this.usedProvisioningField.Equals(value) != true)) {
                    this.usedProvisioningField = value;
                    this.RaisePropertyChanged("usedProvisioning");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedResellerDefault {
            get {
                return this.usedResellerDefaultField;
            }
            set {
                if ((this.usedResellerDefaultField.Equals(value) != true)) {
                    this.usedResellerDefaultField = value;
                    this.RaisePropertyChanged("usedResellerDefault");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedResellerWhiteLabels {
            get {
                return this.usedResellerWhiteLabelsField;
            }
            set {
                if ((this.usedResellerWhiteLabelsField.Equals(value) != true)) {
                    this.usedResellerWhiteLabelsField = value;
                    this.RaisePropertyChanged("usedResellerWhiteLabels");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int usedTTPs {
            get {
                return this.usedTTPsField;
            }
            set {
                if ((this.usedTTPsField.Equals(value) != true)) {
                    this.usedTTPsField = value;
                    this.RaisePropertyChanged("usedTTPs");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool usedWebserviceIntegration {
            get {
                return this.usedWebserviceIntegrationField;
            }
            set {
                if ((this.usedWebserviceIntegrationField.Equals(value) != true)) {
                    this.usedWebserviceIntegrationField = value;
                    this.RaisePropertyChanged("usedWebserviceIntegration");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServiceSettingsInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public class ServiceSettingsInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BlobLocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MetadataLocationField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MetadataPasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MetadataUserNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OwnerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTP_IPField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string computerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string logoUrlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string serviceNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string supportEmailField;
        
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
        public string BlobLocation {
            get {
                return this.BlobLocationField;
            }
            set {
                if ((object.ReferenceEquals(this.BlobLocationField, value) != true)) {
                    this.BlobLocationField = value;
                    this.RaisePropertyChanged("BlobLocation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MetadataLocation {
            get {
                return this.MetadataLocationField;
            }
            set {
                if ((object.ReferenceEquals(this.MetadataLocationField, value) != true)) {
                    this.MetadataLocationField = value;
                    this.RaisePropertyChanged("MetadataLocation");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MetadataPassword {
            get {
                return this.MetadataPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.MetadataPasswordField, value) != true)) {
                    this.MetadataPasswordField = value;
                    this.RaisePropertyChanged("MetadataPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MetadataUserName {
            get {
                return this.MetadataUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.MetadataUserNameField, value) != true)) {
                    this.MetadataUserNameField = value;
                    this.RaisePropertyChanged("MetadataUserName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OwnerName {
            get {
                return this.OwnerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.OwnerNameField, value) != true)) {
                    this.OwnerNameField = value;
                    this.RaisePropertyChanged("OwnerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTP_IP {
            get {
                return this.SMTP_IPField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTP_IPField, value) != true)) {
                    this.SMTP_IPField = value;
                    this.RaisePropertyChanged("SMTP_IP");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string computerName {
            get {
                return this.computerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.computerNameField, value) != true)) {
                    this.computerNameField = value;
                    this.RaisePropertyChanged("computerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string logoUrl {
            get {
                return this.logoUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.logoUrlField, value) != true)) {
                    this.logoUrlField = value;
                    this.RaisePropertyChanged("logoUrl");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string serviceName {
            get {
                return this.serviceNameField;
            }
            set {
                if ((object.ReferenceEquals(this.serviceNameField, value) != true)) {
                    this.serviceNameField = value;
                    this.RaisePropertyChanged("serviceName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string supportEmail {
            get {
                return this.supportEmailField;
            }
            set {
                if ((object.ReferenceEquals(this.supportEmailField, value) != true)) {
                    this.supportEmailField = value;
                    this.RaisePropertyChanged("supportEmail");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
