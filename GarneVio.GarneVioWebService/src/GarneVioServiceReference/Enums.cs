namespace GarneVio.GarneVioWebService.GarneVioServiceReference {
    using System.Runtime.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LanguageType", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum ClientLanguageType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        XX = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NL = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EN = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FR = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ES = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DE = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IT = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DA = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PL = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HU = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PT = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RO = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RU = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TR = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        JA = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PTBR = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VI = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NO = 18,
        
        DK = DA,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UK = 19,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LicenseServerModelTypes", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum LicenseServerModelTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PayAsYouGo = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hired = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Purchased = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Demo = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SubLicense = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReportingServiceTaskType", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities")]
    public enum ReportingServiceTaskType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AllServers = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SpecificServer = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mandatory_SpecificServer = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MultipleServers = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mandatory_MultipleServers = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResellerEmailTypes", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum ResellerEmailTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_ForgotPassword = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_Registration = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_UploadDisabled = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountAlmostFull = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_ForgotEncryptionKey = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountUpgraded = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_BackupReport = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_RestoreReport = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_TrialWarning = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_TrialDeletionNotice = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_MonthlyOverView = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountChanged = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_RegistrationNoActivation = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_NoBackupWarning = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountWillExpireWarning = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountExpired = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_AccountsStatus = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_ResetPassword = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_ASPNETversion = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email_LicenseExpired = 24,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RestoreBatchFileResultType", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum RestoreBatchFileResultType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileNotFound = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerLicenseTypes", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum ServerLicenseTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Trial = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Express = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standard = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Enterprise = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Trial = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Express = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Standard = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Professional = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Corporate = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Appliance_Enterprise = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BackupAgentProvider = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BackupAgentProviderWithVersion = 12,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerResourceType", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum ServerResourceType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        File = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Folder = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Computer = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Exchange = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="StorageType", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Shared.Entities.Enums")]
    public enum StorageType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unc = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Azure = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        S3 = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MongoDb = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UncZip = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserAccountsDateInterval", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum UserAccountsDateInterval : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        none = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        day_1 = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        week_1 = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        month_1 = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        year_1 = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserProfileTypes", Namespace="http://schemas.datacontract.org/2004/07/GarneVio.Entities.Enums")]
    public enum UserProfileTypes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Professional = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Home = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Standard = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Advanced = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Workstation = 5,
    }
}
