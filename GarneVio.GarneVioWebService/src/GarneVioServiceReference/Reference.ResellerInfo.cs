namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// Class which represents the ResellerInfo
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="ResellerInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public class ResellerInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AllowAccountDeletionField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HTMLFooterField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HTMLHeaderField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParentResellerField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int ResellerConfigIDField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResellerUserNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool accountDowngradeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool accountDowngradeByGroupField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool accountUpgradeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool accountUpgradeByGroupField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool allowHighlighDataGridRowField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool allowResellerCreationField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool allowTrialsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool allowWhiteLabelingField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool automaticDigiNotarField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string clientdownloadURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int dataGridRowCountField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int daysWithNoBackupBeforeWarningField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int defaultOwnerField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int defaultRegistrationCountryField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string homepageURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool isAllowedRestoreField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string logoURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxHomeCALSField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxProfessionalCALSField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private int maxStorageGBField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] ownerIDsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string registrationURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool sendLogsField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string serviceNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string stylesheetURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string supportEMailField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string supportURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string termsURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string trialUpgradeURLField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private double usagePercentageBeforeEmailField;
        
        /// <summary>
        /// Represents the ExtensionData
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Represents the AllowAccountDeletion
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string AllowAccountDeletion {
            get {
                return this.AllowAccountDeletionField;
            }
            set {
                if ((object.ReferenceEquals(this.AllowAccountDeletionField, value) != true)) {
                    this.AllowAccountDeletionField = value;
                    this.RaisePropertyChanged("AllowAccountDeletion");
                }
            }
        }
        
        /// <summary>
        /// Represents the CompanyName
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HTMLFooter {
            get {
                return this.HTMLFooterField;
            }
            set {
                if ((object.ReferenceEquals(this.HTMLFooterField, value) != true)) {
                    this.HTMLFooterField = value;
                    this.RaisePropertyChanged("HTMLFooter");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string HTMLHeader {
            get {
                return this.HTMLHeaderField;
            }
            set {
                if ((object.ReferenceEquals(this.HTMLHeaderField, value) != true)) {
                    this.HTMLHeaderField = value;
                    this.RaisePropertyChanged("HTMLHeader");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ParentReseller {
            get {
                return this.ParentResellerField;
            }
            set {
                if ((object.ReferenceEquals(this.ParentResellerField, value) != true)) {
                    this.ParentResellerField = value;
                    this.RaisePropertyChanged("ParentReseller");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ResellerConfigID {
            get {
                return this.ResellerConfigIDField;
            }
            set {
                if ((this.ResellerConfigIDField.Equals(value) != true)) {
                    this.ResellerConfigIDField = value;
                    this.RaisePropertyChanged("ResellerConfigID");
                }
            }
        }
        
        /// <summary>
        /// Represents the ResellerUserName
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]

        public string ResellerUserName {
            get {
                return this.ResellerUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ResellerUserNameField, value) != true)) {
                    this.ResellerUserNameField = value;
                    this.RaisePropertyChanged("ResellerUserName");
                }
            }
        }

        /// <summary>
        /// Represents the accountDowngrade
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool accountDowngrade {
            get {
                return this.accountDowngradeField;
            }
            set {
                if ((this.accountDowngradeField.Equals(value) != true)) {
                    this.accountDowngradeField = value;
                    this.RaisePropertyChanged("accountDowngrade");
                }
            }
        }

        /// <summary>
        /// Represents the accountDowngradeByGroup
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool accountDowngradeByGroup {
            get {
                return this.accountDowngradeByGroupField;
            }
            set {
                if ((this.accountDowngradeByGroupField.Equals(value) != true)) {
                    this.accountDowngradeByGroupField = value;
                    this.RaisePropertyChanged("accountDowngradeByGroup");
                }
            }
        }

        /// <summary>
        /// Represents the accountUpgrade
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool accountUpgrade {
            get {
                return this.accountUpgradeField;
            }
            set {
                if ((this.accountUpgradeField.Equals(value) != true)) {
                    this.accountUpgradeField = value;
                    this.RaisePropertyChanged("accountUpgrade");
                }
            }
        }

        /// <summary>
        /// Represents the accountUpgradeByGroup
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool accountUpgradeByGroup {
            get {
                return this.accountUpgradeByGroupField;
            }
            set {
                if ((this.accountUpgradeByGroupField.Equals(value) != true)) {
                    this.accountUpgradeByGroupField = value;
                    this.RaisePropertyChanged("accountUpgradeByGroup");
                }
            }
        }

        /// <summary>
        /// Represents the allowHighlighDataGridRow
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool allowHighlighDataGridRow {
            get {
                return this.allowHighlighDataGridRowField;
            }
            set {
                if ((this.allowHighlighDataGridRowField.Equals(value) != true)) {
                    this.allowHighlighDataGridRowField = value;
                    this.RaisePropertyChanged("allowHighlighDataGridRow");
                }
            }
        }

        /// <summary>
        /// Represents the allowResellerCreation
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool allowResellerCreation {
            get {
                return this.allowResellerCreationField;
            }
            set {
                if ((this.allowResellerCreationField.Equals(value) != true)) {
                    this.allowResellerCreationField = value;
                    this.RaisePropertyChanged("allowResellerCreation");
                }
            }
        }

        /// <summary>
        /// Represents the allowTrials
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool allowTrials {
            get {
                return this.allowTrialsField;
            }
            set {
                if ((this.allowTrialsField.Equals(value) != true)) {
                    this.allowTrialsField = value;
                    this.RaisePropertyChanged("allowTrials");
                }
            }
        }

        /// <summary>
        /// Represents the allowWhiteLabeling
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool allowWhiteLabeling {
            get {
                return this.allowWhiteLabelingField;
            }
            set {
                if ((this.allowWhiteLabelingField.Equals(value) != true)) {
                    this.allowWhiteLabelingField = value;
                    this.RaisePropertyChanged("allowWhiteLabeling");
                }
            }
        }

        /// <summary>
        /// Represents the automaticDigiNotar
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool automaticDigiNotar {
            get {
                return this.automaticDigiNotarField;
            }
            set {
                if ((this.automaticDigiNotarField.Equals(value) != true)) {
                    this.automaticDigiNotarField = value;
                    this.RaisePropertyChanged("automaticDigiNotar");
                }
            }
        }

        /// <summary>
        /// Represents the clientdownloadURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string clientdownloadURL {
            get {
                return this.clientdownloadURLField;
            }
            set {
                if ((object.ReferenceEquals(this.clientdownloadURLField, value) != true)) {
                    this.clientdownloadURLField = value;
                    this.RaisePropertyChanged("clientdownloadURL");
                }
            }
        }

        /// <summary>
        /// Represents the dataGridRowCount
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int dataGridRowCount {
            get {
                return this.dataGridRowCountField;
            }
            set {
                if ((this.dataGridRowCountField.Equals(value) != true)) {
                    this.dataGridRowCountField = value;
                    this.RaisePropertyChanged("dataGridRowCount");
                }
            }
        }

        /// <summary>
        /// Represents the daysWithNoBackupBeforeWarning
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int daysWithNoBackupBeforeWarning {
            get {
                return this.daysWithNoBackupBeforeWarningField;
            }
            set {
                if ((this.daysWithNoBackupBeforeWarningField.Equals(value) != true)) {
                    this.daysWithNoBackupBeforeWarningField = value;
                    this.RaisePropertyChanged("daysWithNoBackupBeforeWarning");
                }
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        /// <summary>
        /// Represents the defaultOwner
        /// </summary>
        public int defaultOwner {
            get {
                return this.defaultOwnerField;
            }
            set {
                if ((this.defaultOwnerField.Equals(value) != true)) {
                    this.defaultOwnerField = value;
                    this.RaisePropertyChanged("defaultOwner");
                }
            }
        }

        /// <summary>
        /// Represents the defaultRegistrationCountry
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int defaultRegistrationCountry {
            get {
                return this.defaultRegistrationCountryField;
            }
            set {
                if ((this.defaultRegistrationCountryField.Equals(value) != true)) {
                    this.defaultRegistrationCountryField = value;
                    this.RaisePropertyChanged("defaultRegistrationCountry");
                }
            }
        }

        /// <summary>
        /// Represents the homepageURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string homepageURL {
            get {
                return this.homepageURLField;
            }
            set {
                if ((object.ReferenceEquals(this.homepageURLField, value) != true)) {
                    this.homepageURLField = value;
                    this.RaisePropertyChanged("homepageURL");
                }
            }
        }

        /// <summary>
        /// Represents the isAllowedRestore
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool isAllowedRestore {
            get {
                return this.isAllowedRestoreField;
            }
            set {
                if ((this.isAllowedRestoreField.Equals(value) != true)) {
                    this.isAllowedRestoreField = value;
                    this.RaisePropertyChanged("isAllowedRestore");
                }
            }
        }

        /// <summary>
        /// Represents the logoURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string logoURL {
            get {
                return this.logoURLField;
            }
            set {
                if ((object.ReferenceEquals(this.logoURLField, value) != true)) {
                    this.logoURLField = value;
                    this.RaisePropertyChanged("logoURL");
                }
            }
        }

        /// <summary>
        /// Represents the maxHomeCALS
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
        
        /// <summary>
        /// Represents the maxProfessionalCALS
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        /// <summary>
        /// Represents the maxStorageGB
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int maxStorageGB {
            get {
                return this.maxStorageGBField;
            }
            set {
                if ((this.maxStorageGBField.Equals(value) != true)) {
                    this.maxStorageGBField = value;
                    this.RaisePropertyChanged("maxStorageGB");
                }
            }
        }
        
        /// <summary>
        /// Represents the ownerIDs
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string[] ownerIDs {
            get {
                return this.ownerIDsField;
            }
            set {
                if ((object.ReferenceEquals(this.ownerIDsField, value) != true)) {
                    this.ownerIDsField = value;
                    this.RaisePropertyChanged("ownerIDs");
                }
            }
        }
        
        /// <summary>
        /// Represents the registrationURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string registrationURL {
            get {
                return this.registrationURLField;
            }
            set {
                if ((object.ReferenceEquals(this.registrationURLField, value) != true)) {
                    this.registrationURLField = value;
                    this.RaisePropertyChanged("registrationURL");
                }
            }
        }

        /// <summary>
        /// Represents the sendLogs
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool sendLogs {
            get {
                return this.sendLogsField;
            }
            set {
                if ((this.sendLogsField.Equals(value) != true)) {
                    this.sendLogsField = value;
                    this.RaisePropertyChanged("sendLogs");
                }
            }
        }

        /// <summary>
        /// Represents the serviceName
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        /// <summary>
        /// Represents the stylesheetURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string stylesheetURL {
            get {
                return this.stylesheetURLField;
            }
            set {
                if ((object.ReferenceEquals(this.stylesheetURLField, value) != true)) {
                    this.stylesheetURLField = value;
                    this.RaisePropertyChanged("stylesheetURL");
                }
            }
        }

        /// <summary>
        /// Represents the supportEMail
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string supportEMail {
            get {
                return this.supportEMailField;
            }
            set {
                if ((object.ReferenceEquals(this.supportEMailField, value) != true)) {
                    this.supportEMailField = value;
                    this.RaisePropertyChanged("supportEMail");
                }
            }
        }

        /// <summary>
        /// Represents the supportURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string supportURL {
            get {
                return this.supportURLField;
            }
            set {
                if ((object.ReferenceEquals(this.supportURLField, value) != true)) {
                    this.supportURLField = value;
                    this.RaisePropertyChanged("supportURL");
                }
            }
        }

        /// <summary>
        /// Represents the termsURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string termsURL {
            get {
                return this.termsURLField;
            }
            set {
                if ((object.ReferenceEquals(this.termsURLField, value) != true)) {
                    this.termsURLField = value;
                    this.RaisePropertyChanged("termsURL");
                }
            }
        }

        /// <summary>
        /// Represents the trialUpgradeURL
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string trialUpgradeURL {
            get {
                return this.trialUpgradeURLField;
            }
            set {
                if ((object.ReferenceEquals(this.trialUpgradeURLField, value) != true)) {
                    this.trialUpgradeURLField = value;
                    this.RaisePropertyChanged("trialUpgradeURL");
                }
            }
        }

        /// <summary>
        /// Represents the usagePercentageBeforeEmail
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double usagePercentageBeforeEmail {
            get {
                return this.usagePercentageBeforeEmailField;
            }
            set {
                if ((this.usagePercentageBeforeEmailField.Equals(value) != true)) {
                    this.usagePercentageBeforeEmailField = value;
                    this.RaisePropertyChanged("usagePercentageBeforeEmail");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Represents the RaisePropertyChanged
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Class to represent HTMLContentInfo
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="HTMLContentInfo", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public class HTMLContentInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContentField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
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
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Content {
            get {
                return this.ContentField;
            }
            set {
                if ((object.ReferenceEquals(this.ContentField, value) != true)) {
                    this.ContentField = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                if ((object.ReferenceEquals(this.TitleField, value) != true)) {
                    this.TitleField = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
    
    /// <summary>
    /// Class which represents the email
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="Email", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    [System.SerializableAttribute()]
    public class Email : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ActivatedField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdresField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BccField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private EmailFormat EmailFormatField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private ResellerEmailTypes EmailTypeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FromField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SubjectField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TextField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UserNmField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Net.Mail.MailPriority priorityField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string serviceProviderField;
        
        /// <summary>
        /// Represents the ExtensionData
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Represents the Activated
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool Activated {
            get {
                return this.ActivatedField;
            }
            set {
                if ((this.ActivatedField.Equals(value) != true)) {
                    this.ActivatedField = value;
                    this.RaisePropertyChanged("Activated");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Adres {
            get {
                return this.AdresField;
            }
            set {
                if ((object.ReferenceEquals(this.AdresField, value) != true)) {
                    this.AdresField = value;
                    this.RaisePropertyChanged("Adres");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Bcc {
            get {
                return this.BccField;
            }
            set {
                if ((object.ReferenceEquals(this.BccField, value) != true)) {
                    this.BccField = value;
                    this.RaisePropertyChanged("Bcc");
                }
            }
        }
        
        /// <summary>
        /// Represents the EmailFormat
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public EmailFormat EmailFormat {
            get {
                return this.EmailFormatField;
            }
            set {
                if ((this.EmailFormatField.Equals(value) != true)) {
                    this.EmailFormatField = value;
                    this.RaisePropertyChanged("EmailFormat");
                }
            }
        }
        
        /// <summary>
        /// Represents the EmailType
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public ResellerEmailTypes EmailType {
            get {
                return this.EmailTypeField;
            }
            set {
                if ((this.EmailTypeField.Equals(value) != true)) {
                    this.EmailTypeField = value;
                    this.RaisePropertyChanged("EmailType");
                }
            }
        }
        
        /// <summary>
        /// Represents the From
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string From {
            get {
                return this.FromField;
            }
            set {
                if ((object.ReferenceEquals(this.FromField, value) != true)) {
                    this.FromField = value;
                    this.RaisePropertyChanged("From");
                }
            }
        }

        /// <summary>
        /// Represents the Subject
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject {
            get {
                return this.SubjectField;
            }
            set {
                if ((object.ReferenceEquals(this.SubjectField, value) != true)) {
                    this.SubjectField = value;
                    this.RaisePropertyChanged("Subject");
                }
            }
        }

        /// <summary>
        /// Represents the Text
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text {
            get {
                return this.TextField;
            }
            set {
                if ((object.ReferenceEquals(this.TextField, value) != true)) {
                    this.TextField = value;
                    this.RaisePropertyChanged("Text");
                }
            }
        }
        
        /// <summary>
        /// Represents the UserNm
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string UserNm {
            get {
                return this.UserNmField;
            }
            set {
                if ((object.ReferenceEquals(this.UserNmField, value) != true)) {
                    this.UserNmField = value;
                    this.RaisePropertyChanged("UserNm");
                }
            }
        }
        
        /// <summary>
        /// Represents the priority
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Net.Mail.MailPriority priority {
            get {
                return this.priorityField;
            }
            set {
                if ((this.priorityField.Equals(value) != true)) {
                    this.priorityField = value;
                    this.RaisePropertyChanged("priority");
                }
            }
        }

        /// <summary>
        /// Represents the serviceProvider
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string serviceProvider {
            get {
                return this.serviceProviderField;
            }
            set {
                if ((object.ReferenceEquals(this.serviceProviderField, value) != true)) {
                    this.serviceProviderField = value;
                    this.RaisePropertyChanged("serviceProvider");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Represents the RaisePropertyChanged
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
