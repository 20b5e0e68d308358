/*
 * ResellerResources is a single shared object that reads reseller branding settings, images,
 * icons, colors and image lists from ResourceManager.Instance by string key. Most image getters
 * build a full resource key from an enum value or a view or task name. They then check a cache for
 * that category, so each resource is fetched once and the same object is returned on later calls.
 * Text settings and flags are mostly read fresh on each access, and their fallbacks vary by
 * property: empty string, a default flag, or an exception when a resource is missing.
 * GetViewImageList loads numbered resources under a lock into a cached list, then builds a new
 * ImageList from it on each call.
 */
using GarneVio.GarneVioWebService;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

namespace GarneVio.Resources
{
    public sealed class ResellerResources
    {
        /// <summary>
        /// Resource key prefixes for numbered image lists; GetViewImageList turns a prefix such as
        /// "View.LocalView.Task" into lookups of "View.LocalView.Task_0", "View.LocalView.Task_1"
        /// and so on.
        /// </summary>
        public const string HomeViewTaskStatusList = "View.HomeView.TaskStatus";
        public const string LocalViewCheckboxList = "View.LocalView.CheckBox";
        public const string LocalViewExchangeList = "View.LocalView.Exchange";
        public const string LocalViewSqlList = "View.LocalView.SQLServer";
        public const string LocalViewSystemstateList = "View.LocalView.SystemState";
        public const string LocalViewOutlookList = "View.LocalView.Outlook";
        public const string LocalViewMapiList = "View.LocalView.MAPI";
        public const string LocalViewTaskList = "View.LocalView.Task";
        public const string LogsAndReportsViewTasksList = "View.LogsAndReportsView.TasksSmall";
        public const string RemoteViewToolbarList = "View.RemoteView.Toolbar";
        public const string RemoteViewRemoteFilesSmallList = "View.RemoteView.RemoteFilesSmall";
        public const string RemoteViewRemoteFilesLargeList = "View.RemoteView.RemoteFilesLarge";

        /// <summary>
        /// Icon resource names; GetTrayIcon puts "TrayImages." in front, so TrayDownloadIcon
        /// becomes "TrayImages.DownLoad.ico".
        /// </summary>
        public const string TrayApplicationIcon = "App.ico";
        public const string TrayDownloadIcon = "DownLoad.ico";
        public const string TrayUploadIcon = "UpLoad.ico";

        /// <summary>
        /// Shared cache for all nine logo and status getters below; the constructor capacities here
        /// and on the following tables are only initial sizes, and the collections grow past them.
        /// </summary>
        private readonly IDictionary<string, Image> logos = new Dictionary<string, Image>(5);
        private readonly IDictionary<string, Icon> trayIcons = new Dictionary<string, Icon>(3);
        /// <summary>
        /// These Hashtables are keyed by the full resource key, not by the enum or name. A null
        /// result is stored too, so Contains is then true and a missing resource is not looked up
        /// again.
        /// </summary>
        private readonly Hashtable smallTaskImages = new Hashtable(12);
        private readonly Hashtable largeTaskImages = new Hashtable(11);
        private readonly Hashtable mainGroupImages = new Hashtable(3);
        private readonly Hashtable wizardImages = new Hashtable(3);
        private readonly Hashtable accountInfoImages = new Hashtable(4);
        private readonly Hashtable supportImages = new Hashtable(3);
        /// <summary>
        /// Filled lazily with ??, so if the resource lookup returns null it is retried on every
        /// call instead of being cached.
        /// </summary>
        private Image unknownImage;
        private Image taskSummaryImage;
        private Image[] tabLogsAndReportsImages;
        private Image[] tabBackupImages;
        /// <summary>
        /// Cached image lists per prefix; only GetViewImageList touches this, and it does so only
        /// while holding a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, List<Image>> imageLists = new Dictionary<string, List<Image>>();
        private readonly Hashtable colors = new Hashtable(5);
        /// <summary>
        /// The empty string doubles as the "not loaded yet" marker for Title, so a missing
        /// resource, or one whose text is empty, is looked up again on every read.
        /// </summary>
        private string title = string.Empty;

        /// <summary>
        /// Created eagerly by the static initializer; together with the private constructor, this
        /// is the only instance.
        /// </summary>
        public static readonly ResellerResources Instance = new ResellerResources();

        #region Constructor

        private ResellerResources()
        {
        }

        #endregion

        public string Title
        {
            get
            {
                // Loads once and keeps the text; when the resource is null the field stays empty
                // and the next read tries again.
                if (title == string.Empty)
                {
                    object titleObject = ResourceManager.Instance.GetResource("Reseller.Title");
                    if (titleObject != null)
                    {
                        title = titleObject.ToString();
                    }
                }

                return title;
            }
        }

        /// <summary>
        /// Gets the default title for the view
        /// </summary>
        public string DefaultTitle
        {
            get
            {
                // A fixed value that is never read from the reseller resources.
                return "OnlineBackupClient";
            }
        }

        #region Reseller Info Properties

        public string DisabledRestoreLabel
        {
            get { return ResourceManager.Instance.GetResourceStringOrEmpty("Reseller.DisabledRestoreLabel"); }
        }

        public string DisabledRestoreLink
        {
            get { return ResourceManager.Instance.GetResourceStringOrEmpty("Reseller.DisabledRestoreLink"); }
        }

        public string RegistrationLink
        {
            get
            {
                return ResourceManager.Instance.GetResourceString("Reseller.RegistrationLink");
            }
        }

        public bool UsedPoweredByLogo
        {
            get
            {
                // Direct unboxing cast: a missing resource throws NullReferenceException and a
                // non-bool value throws InvalidCastException, unlike ChangePassword and
                // IsAppliance below, which supply a default.
                return (bool)ResourceManager.Instance.GetResource("Reseller.UsedPoweredByLogo");
            }
        }

        public bool UseRegistrationLink
        {
            get
            {
                return (bool)ResourceManager.Instance.GetResource("Reseller.ShowRegistrationLink");
            }
        }

        public string Website
        {
            get
            {
                return ResourceManager.Instance.GetResourceString("Reseller.Website");
            }
        }

        public string Dns
        {
            get
            {
                // Not cached: every read repeats the lookup and returns empty when the resource is
                // null.
                string dns = string.Empty;
                object  dnsObject = ResourceManager.Instance.GetResource("Reseller.DNS");
                if (dnsObject != null)
                {
                    dns = dnsObject.ToString();
                }

                return dns;
            }
        }

        public string Email
        {
            get
            {
                return ResourceManager.Instance.GetResourceString("Reseller.eMail");
            }
        }

        public string Name
        {
            get
            {
                return ResourceManager.Instance.GetResourceString("Reseller.Name");
            }
        }

        public string Telephone
        {
            get
            {
                return ResourceManager.Instance.GetResourceString("Reseller.Telephone");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show password change link].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [show password change link]; otherwise, <c>false</c>.
        /// </value>
        public bool ChangePassword
        {
            get
            {
                // A missing resource counts as true here, while IsAppliance treats a missing one
                // as false; a present value that is not a bool still throws InvalidCastException.
                return (bool)(ResourceManager.Instance.GetResource("Reseller.ChangePassword") ?? true);
            }
        }

        public bool IsAppliance
        {
            get { return (bool)(ResourceManager.Instance.GetResource("Reseller.IsAppliance") ?? false); }
        }

        #endregion

        #region Client Info Properties

        public DockStyle LogoAlignment
        {
            get
            {
                // Right is the result for a missing or empty setting and for any text that fails
                // to parse.
                DockStyle result = DockStyle.Right;
                string alignment = ResourceManager.Instance.GetResourceString("Client.LogoAlignment");
                if (!string.IsNullOrEmpty(alignment))
                {
                    // DockStyle has no Center member, so the HorizontalAlignment text "Center" is
                    // mapped to Fill.
                    if (alignment == HorizontalAlignment.Center.ToString())
                    {
                        result = DockStyle.Fill;
                    }
                    else
                    {
                        try
                        {
                            // Enum.Parse is case-sensitive here, so "Left" gives DockStyle.Left
                            // while "left" or "Middle" throws and leaves Right. Numeric text also
                            // parses, so "5" gives Fill.
                            result = (DockStyle)Enum.Parse(typeof(DockStyle), alignment);                            
                        }
                        catch
                        {
                        }
                    }
                }

                return result;
            }
        }

        #endregion

        #region Logos

        public Image GetHelpLogo()
        {
            // Each logo getter hands ResourceManager a short name, a resource path and the shared
            // logos dictionary, so all nine logo and status images go through the same cache.
            return ResourceManager.Instance.GetResourceImage("Help", @"Logos.Help.png", logos);
        }

        public Image GetAboutLogo()
        {
            return ResourceManager.Instance.GetResourceImage("About", @"Logos.About.png", logos);
        }

        public Image GetStatusOkImage()
        {
            return ResourceManager.Instance.GetResourceImage("StatusOk", @"StatusImages.Ok.png", logos);
        }

        public Image GetStatusWarningImage()
        {
            return ResourceManager.Instance.GetResourceImage("StatusWarning", @"StatusImages.Warning.png", logos);
        }

        public Image GetStatusErrorImage()
        {
            return ResourceManager.Instance.GetResourceImage("StatusError", @"StatusImages.Error.png", logos);
        }

        public Image GetWizardBackgroundImage()
        {
            return ResourceManager.Instance.GetResourceImage("Wizard", @"Wizard.background.png", logos);
        }

        public Image GetLogo40Pixels()
        {
            return ResourceManager.Instance.GetResourceImage("Logo_40", @"Logos.Logo_40.png", logos);
        }

        public Image GetLogo60Pixels()
        {
            return ResourceManager.Instance.GetResourceImage("Logo_60", @"Logos.Logo_60.png", logos);
        }

        public Image GetPoweredByLogo()
        {
            return ResourceManager.Instance.GetResourceImage("powered", @"Logos.powered.png", logos);
        }

        #endregion

        #region Local View

        /// <summary>
        /// Enum values are 0-based in declaration order, so reordering members changes the integers
        /// any index-based use relies on.
        /// </summary>
        public enum LocalviewTaskImageIndexes
        {
            TaskActive,
            TaskInactive,
        }

        public enum LocalviewToolbarImageIndexes
        {
            Back,
            Forward,
            Up,
            Refresh,
        }

        public Image GetUnknownLargeIcon()
        {
            // Loaded on first call and reused afterwards; a null result leaves the field empty, so
            // the lookup is repeated.
            return unknownImage ?? (unknownImage = (Image)ResourceManager.Instance.GetResource("View.LocalView.Unknown.png"));
        }

        #endregion

        #region Colors

        public Color GetColor(string key)
        {
            // The key is both the resource name and the cache key. A null key makes ContainsKey
            // throw ArgumentNullException.
            Color color;
            if (!colors.ContainsKey(key))
            {
                // Unboxing cast: a missing or non-Color resource throws before Add, so nothing is
                // cached for that key and the next call tries again.
                color = (Color)ResourceManager.Instance.GetResource(key);
                colors.Add(key, color);
            }
            else
            {
                color = (Color)colors[key];
            }

            return color;
        }
        #endregion

        #region Tray Icons

        public Icon GetTrayIcon(string iconName)
        {
            // No fixed list of names; any name is appended, so GetTrayIcon(TrayUploadIcon) looks
            // up "TrayImages.UpLoad.ico" in the trayIcons cache.
            return ResourceManager.Instance.GetResourceIcon(@"TrayImages." + iconName, trayIcons);
        }

        #endregion

        #region Images

        public enum MainGroupImages
        {
            CommonTasks,
            AccountInfo,
            BackupDetails,
        }

        public Image GetMainGroupImage(MainGroupImages image)
        {
            // The file names do not always match the enum names: BackupDetails loads
            // "View.Main.Group.Size.png". An integer cast to MainGroupImages that has no case
            // leaves the bare prefix as the key, and that key is looked up and cached.
            string key = @"View.Main.Group.";
            switch (image)
            {
                case MainGroupImages.AccountInfo:
                    key = key + "AccountInfo.png";
                    break;
                case MainGroupImages.BackupDetails:
                    key = key + "Size.png";
                    break;
                case MainGroupImages.CommonTasks:
                    key = key + "CommonTasks.png";
                    break;
            }

            Image result;
            // The check-then-load pattern shared by the enum-based getters: on first request the
            // resource is fetched and stored, and later requests for the same key return the
            // stored object, even if it is null.
            if (mainGroupImages.Contains(key))
            {
                result = (Image)mainGroupImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                mainGroupImages.Add(key, result);
            }

            return result;
        }

        public enum WizardImages
        {
            Backup,
            Restore,
            Registration
        }

        public Image GetWizardImage(WizardImages image)
        {
            // Same key-building and caching pattern as GetMainGroupImage, with one case for each
            // of the three members.
            string key = "View.HomeView.Wizards.";
            switch (image)
            {
                case WizardImages.Backup:
                    key = key + "Backup.png";
                    break;
                case WizardImages.Registration:
                    key = key + "Registration.png";
                    break;
                case WizardImages.Restore:
                    key = key + "Restore.png";
                    break;
            }

            Image result;
            if (wizardImages.Contains(key))
            {
                result = (Image)wizardImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                wizardImages.Add(key, result);
            }

            return result;
        }

        public enum SupportImages
        {
            Website,
            Telephone,
            Mail
        }

        public Image GetSupportImage(SupportImages image)
        {
            // Builds keys such as "View.SupportView.Mail.png" and caches them in supportImages.
            string key = @"View.SupportView.";
            switch (image)
            {
                case SupportImages.Mail:
                    key = key + @"Mail.png";
                    break;
                case SupportImages.Telephone:
                    key = key + "Telephone.png";
                    break;
                case SupportImages.Website:
                    key = key + @"Website.png";
                    break;
            }

            Image result;
            if (supportImages.Contains(key))
            {
                result = (Image)supportImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                supportImages.Add(key, result);
            }

            return result;
        }

        public enum MainAccountImages
        {
            Name,
            Size,
            Status,
            Usage
        }

        public Image GetAccountInfoImage(MainAccountImages image)
        {
            // Name maps to the file "UserName.png"; the other members use their own names.
            string key = @"View.Main.AccountInfo.";
            switch (image)
            {
                case MainAccountImages.Name:
                    key = key + "UserName.png";
                    break;
                case MainAccountImages.Size:
                    key = key + @"Size.png";
                    break;
                case MainAccountImages.Status:
                    key = key + @"Status.png";
                    break;
                case MainAccountImages.Usage:
                    key = key + @"Usage.png";
                    break;
            }

            Image result;
            if (accountInfoImages.Contains(key))
            {
                result = (Image)accountInfoImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                accountInfoImages.Add(key, result);
            }

            return result;
        }

        public Image GetSmallTaskImage(string taskName)
        {
            // The switch is case-sensitive. Unknown names, and a null taskName, reach default and
            // return null without touching the cache. Some names share one file: "task" and
            // "schedule" both give ManageTasks.png, "options" and "show-options" give Options.png,
            // and "schedule-task" and "backuptabview" give TaskSchedule.png. Because the cache is
            // keyed by file, these pairs share one cached Image.
            string key = @"CommonTaskIcons.Small.";
            switch (taskName)
            {
                case "task-data":
                    key = key + @"TaskData.png";
                    break;
                case "logs":
                    key = key + "Logs.png";
                    break;
                case "reports":
                    key = key + @"Reports.png";
                    break;
                case "home":
                    key = key + "Home.png";
                    break;
                case "local":
                    key = key + @"backup.png";
                    break;
                case "remote":
                    key = key + "restore.png";
                    break;
                case "schedule-task":
                    key = key + @"TaskSchedule.png";
                    break;
                case "schedule-localbackup":
                    key = key + @"TaskLocalBackup.png";
                    break;
                case "schedule-filter":
                    key = key + @"TaskFilter.png";
                    break;
                case "task":
                    key = key + @"ManageTasks.png";
                    break;
                case "schedule":
                    key = key + @"ManageTasks.png";
                    break;
                case "help":
                    key = key + @"help.png";
                    break;
                case "show-options":
                    key = key + @"Options.png";
                    break;
                case "options":
                    key = key + @"Options.png";
                    break;
                case "logs-reports":
                    key = key + @"LogsAndReports.png";
                    break;
                case "backuptabview":
                    key = key + @"TaskSchedule.png";
                    break;
                case "about":
                    key = key + @"about.png";
                    break;
                default:
                    return null;
            }

            Image result;
            if (smallTaskImages.Contains(key))
            {
                result = (Image)smallTaskImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                smallTaskImages.Add(key, result);
            }

            return result;
        }

        public Image GetLargeTaskImage(string view)
        {
            // Only seven view names are known, and their files are named differently: "help" loads
            // Support.png and "logs-reports" loads ReportsLogs.png. Any other name returns null.
            string key = @"CommonTaskIcons.Large.";
            switch (view)
            {
                case "local":
                    key = key + @"Backup.png";
                    break;
                case "options":
                    key = key + @"Options.png";
                    break;
                case "about":
                    key = key + "About.png";
                    break;
                case "help":
                    key = key + "Support.png";
                    break;
                case "home":
                    key = key + @"Home.png";
                    break;
                case "logs-reports":
                    key = key + @"ReportsLogs.png";
                    break;
                case "remote":
                    key = key + @"Restore.png";
                    break;
                default:
                    return null;
            }

            Image result;
            if (largeTaskImages.Contains(key))
            {
                result = (Image)largeTaskImages[key];
            }
            else
            {
                result = (Image)ResourceManager.Instance.GetResource(key);
                largeTaskImages.Add(key, result);
            }

            return result;
        }

        public Image GetTaskSummaryImage()
        {
            // Lazy like GetUnknownLargeIcon, with the same repeated lookup while the result is
            // null.
            return taskSummaryImage ?? (taskSummaryImage = (Image)ResourceManager.Instance.GetResource("View.LocalView.summary.png"));
        }

        public Image[] GetTabBackupImages()
        {
            // Built once; every later call returns the same array instance, so a caller that
            // changes an element changes it for all callers.
            if (tabBackupImages == null)
            {
                tabBackupImages = new Image[5];
                // Slots are chosen by enum value rather than by order of assignment, so TabData
                // still lands at index 1 although it is assigned fourth.
                tabBackupImages[(int)TabBackupImages.TabGeneral] = (Image)ResourceManager.Instance.GetResource("View.LocalView.tabGeneral.png");
                tabBackupImages[(int)TabBackupImages.TabSchedule] = (Image)ResourceManager.Instance.GetResource("View.LocalView.tabSchedule.png");
                tabBackupImages[(int)TabBackupImages.TabFilter] = (Image)ResourceManager.Instance.GetResource("View.LocalView.tabFilter.png");
                tabBackupImages[(int)TabBackupImages.TabData] = (Image)ResourceManager.Instance.GetResource("View.LocalView.tabData.png");
                tabBackupImages[(int)TabBackupImages.TabAdvanced] = (Image)ResourceManager.Instance.GetResource("View.LocalView.tabAdvanced.png");
            }

            return tabBackupImages;
        }


        /// <summary>
        /// These values are the array positions 0 to 4 in GetTabBackupImages. Adding a member means
        /// enlarging the array created there and assigning the new slot.
        /// </summary>
        public enum TabBackupImages
        {
            TabGeneral,
            TabData,
            TabSchedule,
            TabFilter,
            TabAdvanced
        }
        #endregion

        #region LogsAndReports View

        public enum LogsAndReportsImageIndexes
        {
            Report,
            LogInformation,
            LogWarning,
            LogError,
        }

        public enum TabLogsAndReportsImageIndexes
        {
            TabLogs, TabReports,
        }

        public Image[] GetTabLogsAndReportsImages()
        {
            // Same build-once pattern as GetTabBackupImages, with two slots indexed by
            // TabLogsAndReportsImageIndexes.
            if (tabLogsAndReportsImages == null)
            {
                tabLogsAndReportsImages = new Image[2];
                tabLogsAndReportsImages[(int)TabLogsAndReportsImageIndexes.TabLogs] = (Image)ResourceManager.Instance.GetResource("View.LogAndReport.tabLogs.png");
                tabLogsAndReportsImages[(int)TabLogsAndReportsImageIndexes.TabReports] = (Image)ResourceManager.Instance.GetResource("View.LogAndReport.tabReports.png");
            }

            return tabLogsAndReportsImages;
        }

        #endregion

        #region Home View

        /// <summary>
        /// Values 0 to 2 in declaration order: BackupFailed is 0 and BackupOk is 2.
        /// </summary>
        public enum TaskStatusIndexes
        {
            BackupFailed,
            BackupWarning,
            BackupOk,
        }

        #endregion

        #region Main View

        public enum MainToolbarImageIndexes
        {
            Back,
            Forward,
            Home,
            Options,
            About,
        }
        #endregion

        #region Remote View

        /// <summary>
        /// Six members, 0 through 5, in declaration order.
        /// </summary>
        public enum RemoteViewToolbarImageIndexes
        {
            Back,
            Forward,
            Up,
            Refresh,
            ImportLocalBackup,
            AlterRetention
        }

        #endregion

        #region Manage Tasks

        /// <summary>
        /// Six members, 0 through 5, in declaration order.
        /// </summary>
        public enum ManageTasksImageIndexes
        {
            ManageTasks,
            Task,
            TaskData,
            TaskSchedule,
            TaskFilter,
            TaskLocalBackup,
        }

        #endregion

        public ImageList GetViewImageList(string key)
        {
            Image[] cachedImages;
            // The lock covers the check, the probing and the Add, so concurrent callers build at
            // most one list per key.
            lock (imageLists)
            {
                if (!imageLists.ContainsKey(key))
                {
                    List<Image> images = new List<Image>();
                    int imageIndex = 0;
                    // Probing stops at the first null. If "View.RemoteView.Toolbar_0" to "_5"
                    // exist, six images load and the lookup of "_6" ends the loop. A gap such as a
                    // missing "_2" hides "_3" onward, and a missing "_0" caches an empty list. A
                    // non-Image resource throws InvalidCastException before Add, so nothing is
                    // cached for that key.
                    Image image = (Image)ResourceManager.Instance.GetResource(key + "_" + imageIndex.ToString());
                    while (image != null)
                    {
                        images.Add(image);
                        imageIndex++;
                        image = (Image)ResourceManager.Instance.GetResource(key + "_" + imageIndex.ToString());
                    }
                    imageLists.Add(key, images);
                }
                // The array is taken inside the lock, so the ImageList below is filled outside the
                // lock from a snapshot of the cached list.
                cachedImages = imageLists[key].ToArray();
            }
            // Each call creates a new ImageList owned by the caller, filled with the Image objects
            // from the shared cache. Properties for the key are applied before the images are
            // added.
            ImageList result = new ImageList();
            ResourceManager.Instance.SetImageListProperties(key, result);
            result.Images.AddRange(cachedImages);

            return result;
        }
    }
}
