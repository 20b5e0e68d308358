/*
 * Holds the backup service's settings and loads and saves them through the BaseSettings storage.
 * Load fills the fields from storage, clamps a few values to their allowed ranges, and rereads the
 * raw settings XML for nodes that decide whether stored values stand or get computed. It then
 * fills in machine-dependent values: the domain controller probe, the VSS default, the default
 * filters, the Exchange account name and the account status. Save marks SQL settings as encrypted,
 * stores through the base class, then raises SettingsSaved. Account resolution, temp folders,
 * bandwidth limits and the effective service timeout are derived on each read from the stored
 * fields.
 */
#region Using Directives
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Xml;
using System.Xml.Serialization;

using Alphaleonis.Win32.Filesystem;

using GarneVio.Client.Shared.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities.Filtering;
using GarneVio.Entities.Properties;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.Reflection.Serialization.Specific;
using GarneVio.Reflection.Settings;
using GarneVio.Resources;

using GarneVio.Reflection.Facade;
using GarneVio.Reflection.Serialization;

using GarneVio.Diagnostics.Interfaces;

using Directory = Alphaleonis.Win32.Filesystem.Directory;
using Path = Alphaleonis.Win32.Filesystem.Path;
#endregion

namespace GarneVio.Entities.Settings
{
	/// <summary>
	/// Represents service settings.
	/// </summary>
	[Serializable]
	[ClassReflectable(ReflectingMembers.Reflectable)]
	[DataContract]
	[XmlInclude(typeof(FilterItem))]
	[XmlClassStorage("ServiceSettings.xml", "GarneVio/Settings", RelativePerProject = false)]
	[ClassStorage(ReflectingMembers.Reflectable, Placement = StoragePlacement.XmlWellDefinedPath)]
	public class ServiceSettings : BaseSettings, IEquatable<ServiceSettings>
	{
		#region Private constants

		/// <summary>
		/// XPath expressions beginning with // match the element anywhere in the document; Load
		/// only uses them to test whether the raw file contains the node.
		/// </summary>
		private const string SendBAckupStatusReportNode = "//SendBackupStatusReport";
		private const string SendRestoreStatusReportNode = "//SendRestoreStatusReport";
		private const string IsDomainControllerNode = "//IsDomainController";
		private const string VSSEnabledNode = "//VSSEnabled";
		/// <summary>
		/// ValidateTasksShownCount uses these bounds: ShowTasksOnHomePage must lie in 1..15
		/// inclusive, or it falls back to 5.
		/// </summary>
		private const int MinimalTasksOnHomePage = 1;
		private const int MaximalTasksOnHomePage = 15;
		private const int DefaultTasksOnHomePage = 5;
		#endregion

		#region Public events
		/// <summary>
		/// Raised by Save only after base.Save returns, so a failed save raises nothing.
		/// </summary>
		[MemberStorage(false)]
		public event EventHandler SettingsSaved;
		#endregion

		#region Public properties

		/// <summary>
		/// Reads and writes go through the Account getter, so each access first resolves the active
		/// account and may change ActiveAccountGuid.
		/// </summary>
		[MemberStorage(false)]
		public string WebReference
		{
			get { return Account.WebReference; }
			set { Account.WebReference = value; }
		}

		/// <summary>
		/// When the stored folder is empty or no longer exists, the getter switches to a Temp
		/// folder beside the service settings file and creates it. The setter clears the cached
		/// TempDirectoryPath so that path is rebuilt under the new folder.
		/// </summary>
		[XmlMemberStorage]
		public string TempDirectory
		{
			get
			{
				if (string.IsNullOrEmpty(tempDirectory) || !Directory.Exists(tempDirectory))
				{
					tempDirectory = Path.Combine(Path.GetDirectoryName(FilePathProvider.ServiceSettingsFilePath), "Temp");
					if (!Directory.Exists(tempDirectory))
					{
						Directory.CreateDirectory(tempDirectory);
					}
				}
				return tempDirectory;
			}
			set
			{
				tempDirectory = value;
				tempDirectoryPath = null;
			}
		}

		/// <summary>
		/// Picks the first numbered subfolder of TempDirectory that does not exist yet; with
		/// folders 0 and 1 present it returns Temp\2. The folder is not created here, and the
		/// result stays cached until TempDirectory is assigned.
		/// </summary>
		[MemberStorage(false)]
		public string TempDirectoryPath
		{
			get
			{
				if (string.IsNullOrEmpty(tempDirectoryPath))
				{
					int i = 0;

					while (Directory.Exists(Path.Combine(TempDirectory, i.ToString(CultureInfo.InvariantCulture))))
					{
						++i;
					}

					tempDirectoryPath = Path.Combine(TempDirectory, i.ToString(CultureInfo.InvariantCulture));
				}
				return tempDirectoryPath;
			}
		}

		/// <summary>
		/// Every assignment through this property recreates the diagnostics service with the new
		/// flag, even when the value does not change.
		/// </summary>
		public bool Diagnostics
		{
			get { return diagnostics; }
			set
			{
				diagnostics = value;

				DiagnosticsService.ForceCreateDiagnosticsService(diagnostics);
			}
		}

		[DataMember]
		public bool MissedTasksBackup = true;
		[DataMember]
		public bool CalculateRestoreSize = true;
		[DataMember]
		public bool UpdateAutomatically = true;
		[DataMember]
		public string BorisReference = @"https://baas.zenbevel.com";

		[DataMember]
		public string TrackLogsFolder = String.Empty;
		[DataMember]
		public int MaximumServiceRetryCount = 5;
		[DataMember]
		public int RetentionValue = 30;
		[DataMember]
		public int DelayBeforeBackupStart = 60;
		[DataMember]
		public double ThresholdFullBackup = 66;
		[DataMember]
		public long ThresholdFileSystemUsageForCS_MB = 1000;
		[DataMember]
		public bool DoJunctionsBackup = true;
		[DataMember]
		public int ConnectionLostTimeout = 15;
		[DataMember]
		public string UpdateURL = string.Empty;
		[DataMember]
		public string[] AllowedScriptExtensions = new[] { "cmd", "bat", "com", "vbs", "js", "exe" };
		/// <summary>
		/// Load replaces values outside 1..15 with the default.
		/// </summary>
		[DataMember]
		public int ShowTasksOnHomePage = DefaultTasksOnHomePage;
		[DataMember]
		public string Language = "EN";
		/// <summary>
		/// Load clamps this to 5000..10000, so a stored 3000 becomes 5000 and 20000 becomes 10000.
		/// </summary>
		[DataMember]
		public int RetentionUpdateBufferSize = 5000;
		/// <summary>
		/// Load may overwrite this and SendRestoreStatusReport with the text of the matching XML
		/// node.
		/// </summary>
		[DataMember]
		public bool SendBackupStatusReport = true;
		[DataMember]
		public bool SendRestoreStatusReport = true;
		[DataMember]
		public bool UseVssPreparation = true;
		/// <summary>
		/// Init replaces this default with a path built from the reseller title.
		/// </summary>
		[XmlMemberStorage]
		[DataMember]
		public string RestoreDirectory = "C:\\GarneVio\\Restored";
		[DataMember]
		public int FolderLevelMailBatchSize = 200;
		[DataMember]
		public bool PluginExchangeAutoFinalize = true;
		#endregion

		#region Public fields

		[MemberStorage(false), DataMember] private string tempDirectory = string.Empty;
		/// <summary>
		/// Cache behind TempDirectoryPath; the TempDirectory setter resets it to null so it is
		/// recomputed.
		/// </summary>
		[MemberStorage(false), DataMember] public string tempDirectoryPath = string.Empty;
		[DataMember]
		public bool UseDefaultSettings;
		/// <summary>
		/// When the settings XML has no VSSEnabled node, Load computes this from the OS version.
		/// </summary>
		[DataMember]
		public bool VSSEnabled;
		[DataMember]
		public bool SQLSettingsCrypted;
		/// <summary>
		/// When the stored node is missing or holds at most one character, Load sets this by trying
		/// to start dcdiag.exe.
		/// </summary>
		[DataMember]
		public bool IsDomainController;
		[DataMember]
		public bool AdministratorOnly;
		[DataMember]
		public bool ConfirmMissedTaskStart;
		[DataMember]
		public bool SchedulerActive = true;
		[MemberStorage(false), DataMember]
		public bool StartedWithoutAccountName = true;
		[MemberStorage(false), DataMember]
		private CompressionSettings compressionSettings;

		#region Plugins

		[DataMember, MemberStorage(false)]
		public int BatchFileRetries = 3;
		[DataMember]
		public bool TrackServerResponse;
		/// <summary>
		/// Key the Account getter matches against Users; SetAccount rewrites it whenever an account
		/// is assigned.
		/// </summary>
		[DataMember]
		public string ActiveAccountGuid;
		[MemberStorage(false), DataMember]
		public bool PluginsReady;
		[DataMember]
		public string PluginDescriptionsFilePath;
		[DataMember]
		public string PluginsFolderPath;
		[DataMember]
		public bool ActivateMAPI;
		[DataMember]
		public bool RemoteMAPI;
		/// <summary>
		/// Load upper-cases any non-empty value.
		/// </summary>
		[DataMember]
		public string RemoteExchangeServer;
		[DataMember, MemberStorage(false)]
		public bool PluginReadyMAPI;
		[MemberStorage(false), DataMember]
		public bool MAPISettingsChanged;
		[DataMember]
		public bool ActivateExchange;
		[MemberStorage(false), DataMember]
		public bool PluginReadyExchange;
		[DataMember, MemberStorage(false)]
		public bool PluginReadySystemState;
		[DataMember, MemberStorage(false)]
		public bool PluginReadySQLServer;
		[DataMember]
		public bool UseTracing;
		[MemberStorage(false), DataMember]
		private bool diagnostics;
		[DataMember, MemberStorage(false)]
		public bool DiagnosticsChanged;
		[DataMember, MemberStorage(false)]
		public bool LogReportsChanged;
		[DataMember, MemberStorage(false)]
		public bool SchedulerServiceStarted;
		[MemberStorage(false), DataMember]
		public UserProfileTypes UserProfile;
		[DataMember, MemberStorage(false)]
		public bool UserProfileValidated;
		[DataMember, MemberStorage(false)]
		private bool limitBandwidthUsageDuringOfficeHoursOnly;
		[MemberStorage(false), DataMember]
		private bool logReports;
		[DataMember, MemberStorage(false)]
		public bool TempDirectoryChanged;
		[DataMember, MemberStorage(false)]
		public bool SQLSettingsChanged;
		[DataMember, MemberStorage(false)]
		public bool ExchangeSettingsChanged;
		[DataMember]
		public bool ActivateSQLServer;
		[DataMember, MemberStorage(false)]
		private SqlServerSettings[] sqlServers;
		[MemberStorage(false), DataMember]
		private DateTime firstFailedLoginDate;
		[DataMember, MemberStorage(false)]
		public bool IsClientRunning;
		/// <summary>
		/// When null after loading, Load fills it from the embedded default filter resource and
		/// writes that list to the default filters file.
		/// </summary>
		[MemberStorage(false), DataMember]
		public FilterItems DefaultFilters;
		/// <summary>
		/// Last account resolved by the Account getter or assigned by its setter.
		/// </summary>
		[MemberStorage(false)]
		private Account account;
		#endregion
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceSettings"/> class.
		/// </summary>
		public ServiceSettings()
			: base(typeof(ServiceSettings).FullName)
		{
			// Sets the resource string language as well as the field, so messages are in English
			// before any settings are loaded.
			ResourceStrings.Language = "EN";
			Language = "EN";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceSettings"/> class.
		/// </summary>
		/// <param name="settingsFolder"></param>
		public ServiceSettings(string settingsFolder)
			: base(typeof(ServiceSettings).FullName)
		{
			// Throws ApplicationException when settingsFolder does not exist.
			Init(settingsFolder);
		}
		#endregion

		#region Implementation

		/// <summary>
		/// The account must not be null, since its Guid is read to become the active account key.
		/// </summary>
		private void SetAccount(Account account)
		{
			this.account = account;
			ActiveAccountGuid = this.account.Guid;
		}

		#region Public properties
		[MemberStorage(false)]
		public Account Account
		{
			// Each read resolves the account again: with no active GUID or no match it takes the
			// first user, or a new Account when Users is empty. Then it assigns the result through
			// the setter, so ActiveAccountGuid follows it. With an empty Users array every read
			// returns a fresh Account.
			get
			{
				Account found;
				if (string.IsNullOrEmpty(ActiveAccountGuid))
				{
					this.Account = Users.Length > 0 ? Users[0] : new Account();
				}
				else
				{
					found = Users.FirstOrDefault(a => a.Guid == ActiveAccountGuid);
					if (found == null)
					{
						this.Account = Users.Length > 0 ? Users[0] : new Account();
					}
					else
					{
						this.Account = found;
					}
				}

				return this.account;
			}
			set { SetAccount(value); }
		}

		[MemberStorage(false)]
		private Account[] users = new Account[0];

		/// <summary>
		/// Starts as an empty array, which keeps the Account getter's Length checks working before
		/// any users are loaded.
		/// </summary>
		[DataMember]
		public Account[] Users
		{
			get { return users; }
			set { users = value; }
		}

		[DataMember]
		public bool UsePrivileges
		{
			get { return usePrivileges; }
			set { usePrivileges = value; }
		}

		[DataMember]
		public bool LogReports
		{
			get { return logReports; }
			set { logReports = value; }
		}

		/// <summary>
		/// Gets or set total bandwidth usage
		/// </summary>
		[DataMember]
		public int BandwidthUsage
		{
			get { return bandwidthUsage; }
			set { bandwidthUsage = value; }
		}

		/// <summary>
		/// Gets or sets global parameter for bandwidth limitation.
		/// </summary>
		[DataMember]
		public bool LimitBandwidthUsageDuringOfficeHoursOnly
		{
			get { return limitBandwidthUsageDuringOfficeHoursOnly; }
			set { limitBandwidthUsageDuringOfficeHoursOnly = value; }
		}

		/// <summary>
		/// Gets or sets global parameter for bandwidth limitation.
		/// </summary>
		public string BandwidthUsageLimitationOfficeStartHour
		{
			get { return bandwidthUsageLimitationOfficeStartHour.ToString("t", CultureInfo.InvariantCulture); }
			set
			{
				DateTime result;
				if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
				{
					bandwidthUsageLimitationOfficeStartHour = result; 
				}
			}
		}

		/// <summary>
		/// Gets or sets global parameter for bandwidth limitation.
		/// </summary>
		public string BandwidthUsageLimitationOfficeEndHour
		{
			get { return bandwidthUsageLimitationOfficeEndHour.ToString("t", CultureInfo.InvariantCulture); }
			set
			{
				DateTime result;
				if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
				{
					bandwidthUsageLimitationOfficeEndHour = result; 
				}
			}
		}

		/// <summary>
		/// Gets information whether bandwidth usage is limited
		/// </summary>
		[MemberStorage(false)]
		public bool IsBandwidthUsageLimited
		{
			// With BandwidthUsage 50 and office-hours-only off, this returns true at any time.
			// With it on and hours 08:00–20:00, it is false at 21:00 and also at exactly 08:00:00,
			// because both comparisons are strict. A start later than the end never counts as
			// office hours.
			get
			{
				if (BandwidthUsage < 100)
				{
					bool isInWorkingHours = (LimitBandwidthUsageDuringOfficeHoursOnly &&
												 DateTime.Now.TimeOfDay > bandwidthUsageLimitationOfficeStartHour.TimeOfDay &&
												 DateTime.Now.TimeOfDay < bandwidthUsageLimitationOfficeEndHour.TimeOfDay);

					if (!LimitBandwidthUsageDuringOfficeHoursOnly || isInWorkingHours)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Multiplier applied to the stored timeout by ServiceTimeOut; Load raises values below 5
		/// to 5.
		/// </summary>
		public float TimeoutFactor
		{
			get { return timeoutFactor; }
			set { timeoutFactor = value; }
		}

		public SqlServerSettings[] SqlServers
		{
			get { return sqlServers; }
			set { sqlServers = value; }
		}

		/// <summary>
		/// DateTime.MinValue means no failed login recorded; OnlineBackupServiceIsExpired counts
		/// two days from this date.
		/// </summary>
		public DateTime FirstFailedLoginDate
		{
			get { return firstFailedLoginDate; }
			set { firstFailedLoginDate = value; }
		}

		public bool RedepositeEncryptionKey
		{
			get { return redepositeEncryptionKey; }
			set { redepositeEncryptionKey = value; }
		}

		[MemberStorage(false), DataMember]
		private float timeoutFactor = 20f;

		[MemberStorage(false), DataMember]
		private int bandwidthUsage = 100;

		[MemberStorage(false), DataMember]
		private DateTime bandwidthUsageLimitationOfficeStartHour = DateTime.Parse("08:00 AM", CultureInfo.InvariantCulture);

		[DataMember, MemberStorage(false)]
		private DateTime bandwidthUsageLimitationOfficeEndHour = DateTime.Parse("08:00 PM", CultureInfo.InvariantCulture);

		[MemberStorage(false), DataMember]
		private bool usePrivileges = true;

		#endregion

		#region Private properties

		#region XmlSettings

		[MemberStorage(false)]
		public bool OnlineBackupServiceIsExpired
		{
			// Reads the settings held by the ServiceSettingsEngine singleton, not this instance.
			// With a first failed login at noon on one day, it turns true after noon two days
			// later.
			get
			{
				bool isExpired = false;
				if (Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate != DateTime.MinValue)
				{
					DateTime expirationDate = Singleton<ServiceSettingsEngine>.Instance.Settings.FirstFailedLoginDate.AddDays(2);
					isExpired = DateTime.Now > expirationDate;
				}
				return isExpired;
			}
		}
		#endregion
		#region Compression settings

		[MemberStorage(true, CanCreate = true)]
		public CompressionSettings CompressionSettings
		{
			// Creates the settings on first read, so callers never see null unless null is
			// assigned through the setter.
			get { return compressionSettings ?? (compressionSettings = new CompressionSettings()); }
			set { compressionSettings = value; }
		}

		#endregion

		[MemberStorage(false), DataMember]
		private int serviceTimeout = 30000;
		[DataMember,MemberStorage(false)]
		private bool redepositeEncryptionKey = true;
		#endregion

		#region Plugin properties
		/// <summary>
		/// Gets or sets the service timeout.
		/// </summary>
		/// <remarks>
		/// The returned value is scaled by the timeout factor.
		/// </remarks>
		[MemberStorage(false)]
		public int ServiceTimeOut
		{
			// With the defaults, 30000 × 20 gives 600000; the product is truncated to int.
			get { return (int)(this.serviceTimeout * this.timeoutFactor); }
			set { serviceTimeout = value; }
		}
		#endregion

		#region Exchange 2007 Plugin properties
		[DataMember, MemberStorage(false)]
		public string Exchange2007AdminAccount = String.Empty;
		#endregion
		#endregion
		#region Public properties

		[DataMember, MemberStorage(false)]
		public string ComputerName { get; private set; }

		public void SetComputerName(string computerName)
		{
			ComputerName = computerName;
		}

		[MemberStorage(false)]
		public CultureInfo CultureInfo
		{
			// Builds a new CultureInfo on each read from the name ClientCulture maps Language to.
			get { return new CultureInfo(ClientCulture.GetCultureInfo(Language)); }
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Validates the folder, ensures its Temp subfolder exists and stores it as TempDirectory.
		/// FilePathProvider.Init runs before the TempDirectory getter is next used, so its fallback
		/// has a settings file path. Assigning a new Account also sets ActiveAccountGuid.
		/// </summary>
		private void Init(string settingsFolder)
		{
			if (!Directory.Exists(settingsFolder))
			{
				throw new ApplicationException();
			}

			string tempFolder = string.Format("{0}\\Temp", settingsFolder);
			if (!Directory.Exists(tempFolder))
			{
				Directory.CreateDirectory(tempFolder);
			}

			TempDirectory = tempFolder;

			ComputerName = Environment.MachineName;
			FilePathProvider.Init(settingsFolder);
			Account = new Account();
			RestoreDirectory = string.Format("C:\\{0}\\Restored", ResellerResources.Instance.Title);
		}

		/// <summary>
		/// makes sure that the tasks shown count is valid
		/// </summary>
		private void ValidateTasksShownCount()
		{
			// For example, a stored 0 or 20 becomes 5, while 1 and 15 are kept.
			if (ShowTasksOnHomePage < MinimalTasksOnHomePage || ShowTasksOnHomePage > MaximalTasksOnHomePage)
			{
				ShowTasksOnHomePage = DefaultTasksOnHomePage;
			}
		}

		/// <summary>
		/// Runs the base load, normalises values, rereads the raw XML for specific nodes, then
		/// derives machine-dependent settings in that order. The rethrow below is still inside the
		/// outer try, so every exception, that one included, ends in the outer catch and is logged
		/// instead of propagated.
		/// </summary>
		protected override void Load()
		{
			try
			{
				try
				{
					base.Load();
				}
				catch (ApplicationException)
				{
					// An ApplicationException from the base load is tolerated only when a settings
					// file path is known; the settings then fall back to defaults.
					if (string.IsNullOrEmpty(FilePathProvider.ServiceSettingsFilePath))
					{
						throw;
					}
					UseDefaultSettings = true;
				}

				ValidateTasksShownCount();

				// Keeps ServiceTimeOut at no less than five times the stored timeout.
				if (timeoutFactor < 5)
				{
					timeoutFactor = 5;
				}

				if (RetentionUpdateBufferSize < 5000)
				{
					RetentionUpdateBufferSize = 5000;
				}

				if (RetentionUpdateBufferSize > 10000)
				{
					RetentionUpdateBufferSize = 10000;
				}

				XmlDocument xmlDoc;

				try
				{
					xmlDoc = new XmlDocument();
					// With no resolver, the loader does not fetch external DTDs or entities
					// referenced by the file.
					xmlDoc.XmlResolver = null;
					// A missing file throws FileNotFoundException here; the outer catch then sets
					// UseDefaultSettings, and all steps below are skipped.
					xmlDoc.Load(FilePathProvider.ServiceSettingsFilePath);
				}
				finally
				{
					// Runs even when the XML load throws, so the resource language always follows
					// the loaded Language value.
					ResourceStrings.Language = Language;
				}

				if (xmlDoc.SelectSingleNode(SendBAckupStatusReportNode) != null)
				{
					// bool.TryParse writes false when the text does not parse, so a malformed node
					// turns the flag off.
					bool.TryParse(xmlDoc.SelectSingleNode(SendBAckupStatusReportNode).InnerText, out SendBackupStatusReport);
				}
				if (xmlDoc.SelectSingleNode(SendRestoreStatusReportNode) != null)
				{
					bool.TryParse(xmlDoc.SelectSingleNode(SendRestoreStatusReportNode).InnerText, out SendRestoreStatusReport);
				}

				XmlNode isDomainControllerNode = xmlDoc.SelectSingleNode(IsDomainControllerNode);
				// A stored value of one character or fewer is treated as absent and triggers the
				// probe.
				if (isDomainControllerNode == null || isDomainControllerNode.InnerText.Length <= 1)
				{
					try
					{
						// Start the child process.
						ProcessStartInfo psi = new ProcessStartInfo("dcdiag.exe")
						{
							Arguments = "/?",
							WindowStyle = ProcessWindowStyle.Hidden
						};

						// Only whether the process starts matters: the code does not wait for it
						// to exit, and disposing releases only the Process object.
						using (Process.Start(psi))
						{
						}
						IsDomainController = true;
					}
					catch
					{
						IsDomainController = false;
					}
				}

				XmlNode vssEnabledNode = xmlDoc.SelectSingleNode(VSSEnabledNode);

				if (vssEnabledNode == null)
				{
					// Version 5.1 or any major version above 5 gives true; 5.0 and anything below
					// 5 give false.
					int major = Environment.OSVersion.Version.Major;
					int minor = Environment.OSVersion.Version.Minor;

					VSSEnabled = (major >= 5 && !(major == 5 && minor == 0));
				}

				if (DefaultFilters == null)
				{
					// The default list comes from an embedded resource string and is also written
					// to the default filters file.
					XmlTextReader reader = new XmlTextReader(new StringReader(Properties.Resources.DefaultFilters));
					DefaultFilters = IOHelper.LoadSerialized<FilterItems>(reader);
					IOHelper.SaveSerialized(DefaultFilters, FilePathProvider.DefaultFiltersFilePath);
				}

				// ManageAccountStatus resolves Account, which may assign a new account when none
				// is stored yet.
				SetExchangeIdentity();
				ManageAccountStatus();
				if (!string.IsNullOrEmpty(RemoteExchangeServer))
				{
					// tcp://MachineName[:port][/ObjRef.uri] should be in upper case as each channel URI scheme is registered in a case sensitive way
					RemoteExchangeServer = RemoteExchangeServer.ToUpper();
				}

				
			}
			catch (Exception exception)
			{
				// Only a missing file switches to default settings; other errors are logged with
				// the settings left as far as loading got.
				if (exception is FileNotFoundException)
				{
					UseDefaultSettings = true;
				}

				EventLogWriter.WriteError("Error loading application settings", exception, LogAction.Undefined, LogType.GarneVioServiceManager);
			}
		}

		/// <summary>
		/// Strips everything up to the first backslash of the process identity, so "DOMAIN\svc"
		/// becomes "svc"; a name without a backslash is kept whole.
		/// </summary>
		private void SetExchangeIdentity()
		{
			string name = WindowsIdentity.GetCurrent().Name;
			int idx = name.IndexOf(@"\", StringComparison.OrdinalIgnoreCase);
			if (idx > -1)
			{
				name = name.Substring(idx + 1);
			}

			Exchange2007AdminAccount = name;
		}

		/// <summary>
		/// SQLSettingsCrypted is set before base.Save so the stored file records it as true.
		/// </summary>
		protected override void Save()
		{
			SQLSettingsCrypted = true;
			base.Save();
			FireSettingsSavedEvent();
		}

		/// <summary>
		/// ManageAccountStatus 
		/// </summary>
		private void ManageAccountStatus()
		{
			// Only clears StartedWithoutAccountName; missing credentials leave the flag as it was.
			if (Account != null && !string.IsNullOrEmpty(Account.UserName) && !string.IsNullOrEmpty(Account.Password))
			{
				StartedWithoutAccountName = false;
			}
		}

		private void FireSettingsSavedEvent()
		{
			// Handlers run synchronously on the thread that called Save.
			if (SettingsSaved != null)
			{
				SettingsSaved(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Implementation of IEquatable<ServiceSettings>

		/// <summary>
		/// Reading TempDirectory and TempDirectoryPath here can create the temp folder and fill the
		/// path cache on both objects. IsBandwidthUsageLimited depends on the current time. Not
		/// every member is compared; Users and AllowedScriptExtensions, for instance, are left out.
		/// </summary>
		public bool Equals(ServiceSettings other)
		{
			return
				this.UseDefaultSettings == other.UseDefaultSettings &&
				this.VSSEnabled == other.VSSEnabled &&
				this.SQLSettingsCrypted == other.SQLSettingsCrypted &&
				this.IsDomainController == other.IsDomainController &&
				this.AdministratorOnly == other.AdministratorOnly &&
				this.ConfirmMissedTaskStart == other.ConfirmMissedTaskStart &&
				this.MissedTasksBackup == other.MissedTasksBackup &&
				this.CalculateRestoreSize == other.CalculateRestoreSize &&
				object.Equals(this.compressionSettings, other.compressionSettings) &&
				this.MaximumServiceRetryCount == other.MaximumServiceRetryCount &&
				this.DelayBeforeBackupStart == other.DelayBeforeBackupStart &&
				this.ThresholdFullBackup == other.ThresholdFullBackup &&
				this.ThresholdFileSystemUsageForCS_MB == other.ThresholdFileSystemUsageForCS_MB &&
				this.ConnectionLostTimeout == other.ConnectionLostTimeout &&
				this.UpdateURL == other.UpdateURL &&
				this.Language == other.Language &&
				this.SendBackupStatusReport == other.SendBackupStatusReport &&
				this.SendRestoreStatusReport == other.SendRestoreStatusReport &&
				this.RestoreDirectory == other.RestoreDirectory &&
				this.PluginsReady == other.PluginsReady &&
				this.PluginDescriptionsFilePath == other.PluginDescriptionsFilePath &&
				this.PluginsFolderPath == other.PluginsFolderPath &&
				this.ActivateMAPI == other.ActivateMAPI &&
				this.RemoteMAPI == other.RemoteMAPI &&
				this.RemoteExchangeServer == other.RemoteExchangeServer &&
				this.PluginReadyMAPI == other.PluginReadyMAPI &&
				this.MAPISettingsChanged == other.MAPISettingsChanged &&
				this.ActivateExchange == other.ActivateExchange &&
				this.PluginExchangeAutoFinalize == other.PluginExchangeAutoFinalize &&
				this.PluginReadyExchange == other.PluginReadyExchange &&
				this.PluginReadySystemState == other.PluginReadySystemState &&
				this.PluginReadySQLServer == other.PluginReadySQLServer &&
				this.TempDirectory == other.TempDirectory &&
				this.TempDirectoryPath == other.TempDirectoryPath &&
				this.UseTracing == other.UseTracing &&
				this.Diagnostics == other.Diagnostics &&
				this.DiagnosticsChanged == other.DiagnosticsChanged &&
				this.SchedulerActive == other.SchedulerActive &&
				this.SchedulerServiceStarted == other.SchedulerServiceStarted &&
				this.UserProfile == other.UserProfile &&
				this.UserProfileValidated == other.UserProfileValidated &&
				this.StartedWithoutAccountName == other.StartedWithoutAccountName &&
				this.BatchFileRetries == other.BatchFileRetries &&
				object.Equals(account, other.account) &&
				this.ComputerName == other.ComputerName &&
				this.timeoutFactor == other.timeoutFactor &&
				this.bandwidthUsage == other.bandwidthUsage &&
				this.IsBandwidthUsageLimited == other.IsBandwidthUsageLimited &&
				this.logReports == other.logReports &&
				this.usePrivileges == other.usePrivileges &&
				this.serviceTimeout == other.serviceTimeout &&
				this.TempDirectoryChanged == other.TempDirectoryChanged &&
				this.SQLSettingsChanged == other.SQLSettingsChanged &&
				this.ExchangeSettingsChanged == other.ExchangeSettingsChanged &&
				this.ActivateSQLServer == other.ActivateSQLServer &&
				this.RetentionValue == other.RetentionValue;
		}
		#endregion
	}
}
