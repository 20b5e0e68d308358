/*
 * Keeps the backup server address with the account, language and wizard settings. Both endpoint
 * URL properties are derived from that one address, and the language type is recomputed from
 * Language on every read.
 */
using GarneVio.Entities.Settings;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;

namespace GarneVio.Client.Domain
{
  public class RegistrationSettings
  {
    public string BackupServiceUrl
    {
      get { return BackupServiceServerUrl + "/GarneVioService/BackupService.svc"; }
      // Setting removes every occurrence of the suffix, so
      // "S/GarneVioService/BackupService.svc" stores S. A null value throws.
      set { BackupServiceServerUrl = value.Replace("/GarneVioService/BackupService.svc", string.Empty); }
    }

    public string BackupServiceUrlOld
    {
      get { return BackupServiceServerUrl + "/GarneVioService/BackupService.asmx"; }
      set { BackupServiceServerUrl = value.Replace("/GarneVioService/BackupService.asmx", string.Empty); }
    }

    public string BackupServiceServerUrl { get; set; }
    public AccountSettings AccountSettings { get; set; }
    public bool StartBackupWizard { get; set; }
    public string Language{ get; set; }
    public ClientLanguageType LanguageType { get { return ClientCulture.GetClientLanguageType(Language); } }
  }
}
