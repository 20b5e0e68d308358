/*
 * Checks whether this machine can run the MAPI plug-in, starts MAPI, and reports mailbox and
 * folder sizes. CheckPrerequisites runs its checks in a fixed order: OS, safe mode, Exchange
 * version and service pack, MAPI registry keys, MAPI33 presence, admin rights, the Information
 * Store service and system mailbox visibility. It ends by adding and deleting an Outlook service
 * through a temporary wrapper, and in remote mode the local-only checks are skipped. Initialize
 * runs the 64-bit check and these checks before InitializeNoCheck, which starts MAPI once and
 * resets the shared _g state. Trace mode, traced functions and the log path are read from the
 * plug-in registry key, and defaults are written back where values are absent.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.DirectoryServices;
using Microsoft.Win32;
using GarneVio.Diagnostics.Interfaces;
using MAPI33;
using MAPI33.Helpers;
using MAPIPlugin.Helpers;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Resources;


namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Gets the information store mailbox size and number of folders.
        /// <para>Size doesn't account for folder associated data, so it is approximate.</para>
        /// <para>Number of folders doesn't account for hidden folders, calendar folders, etc., so
        /// the value should only be used as a hint.</para>
        /// </summary>
        public void GetMAPIMailboxSizeAndFolderNumbers(string entryID, out long size, out long nbFolders)
        {
            // Both outputs stay zero unless a mailbox table row matches entryID. Any exception
            // also resets them to zero instead of reaching the caller.
            size = 0;
            nbFolders = 0;

            IMsgStore store = null;
            try
            {
                // A malformed entryID string throws here and so ends in zero outputs.
                ENTRYID _entryID = ENTRYID.Create(entryID);
                store = StoreLookUp(STORE_TYPE.MAILBOX_STORE);

                string name = null;
                string dn = null;
                object value = null;

                Tags[] tags = new Tags[] { Tags.PR_ENTRYID, Tags.PR_DISPLAY_NAME };
                Tags[] tags2;
                // The mailbox table of the server named by _g.Server.DistinguishedName lists each
                // mailbox with its address, item count and 64-bit size. The size therefore comes
                // from the table, not from walking folders.
                IExchangeManageStore4 manageStore = IExchangeManageStore4.FromIMsgStore(store);
                using (manageStore)
                {
                    Error e = manageStore.GetMailboxTable(
                            _g.Server.DistinguishedName,
                            out IMAPITable table,
                            IExchangeManageStore.FLAGS.Unicode);

                    if (e == Error.Success)
                    {
                        using (table)
                        {
                            tags2 = new Tags[] { Tags.PR_EMAIL_ADDRESS, Tags.PR_CONTENT_COUNT, Tags.PR_MESSAGE_SIZE_EXTENDED };
                            e = table.SetColumns(tags2, IMAPITable.FLAGS.Async);
                            if (e == Error.Success)
                            {
                                int rows;
                                e = table.GetRowCount(out rows);
                                if (e == Error.Success && rows > 0)
                                {
                                    MapiTypes.Value[,] tab;
                                    // All counted rows are read in one call, and NoAdvance leaves
                                    // the cursor in place. The result is used only when it holds
                                    // exactly the counted number of rows; otherwise nothing is
                                    // reported.
                                    e = table.QueryRows(rows, IMAPITable.FLAGS.NoAdvance, out tab);
                                    if (e == Error.Success && rows == tab.GetLength(0))
                                    {
                                        name = null;
                                        dn = null;
                                        value = null;
                                        ENTRYID entry = ENTRYID.INVALID;
                                        for (int r = 0; r < rows; r++)
                                        {
                                            MapiTypes.Value[] values = MakeValues(tab, r);
                                            value = GetValueByTag(Tags.PR_EMAIL_ADDRESS, values);
                                            name = (string)value;

                                            // The store DN is built once, from the first row's
                                            // address, and reused for every row.
                                            if (dn == null)
                                            {
                                                dn = MakeStoreDN(name);
                                            }

                                            // A store entry ID is generated for each row and
                                            // compared as a string with entryID. This is how the
                                            // row of the requested mailbox is found, since the
                                            // selected columns do not include an entry ID.
                                            e = manageStore.CreateStoreEntryID(dn, name,
                                                IExchangeManageStore.FLAGS.USE_ADMIN_PRIVILEGE | IExchangeManageStore.FLAGS.TAKE_OWNERSHIP,
                                                ref entry);

                                            if (e == Error.Success && entry.ToString() == entryID)
                                            {
                                                value = GetValueByTag(Tags.PR_MESSAGE_SIZE_EXTENDED, values);
                                                size += Convert.ToInt64(value);

                                                // Folder count example: a subtree root holding 3
                                                // messages, with 5 entries returned by
                                                // SubfoldersEnumerate, gives 1 + 5 = 6. The same
                                                // root holding no messages gives 5.
                                                IMAPIFolder root = GetStoreSubtreeFolder(_entryID);
                                                using (root)
                                                {
                                                    value = FolderPropertyGet(root, Tags.PR_CONTENT_COUNT);
                                                    if (Convert.ToUInt32(value) > 0)
                                                    {
                                                        nbFolders++;
                                                    }

                                                    FOLDER[] folders = SubfoldersEnumerate(root);
                                                    nbFolders += folders.Length;
                                                }
                                                // The first match ends the search, and logoff still
                                                // runs in finally.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                size = 0;
                nbFolders = 0;
            }
            finally
            {
                if (store != null)
                {
                    LogoffStore(store);
                }
            }
        }

        /// <summary>
        /// Gets MAPI folder size using PR_FOLDER_SIZE (MAPI property 0X0E080003).
        /// </summary>
        /// <param name="folderEntryID">MAPI subtree folder ENTRY ID.</param>
        /// <param name="storeEntryID">Mailbox store ENTRY ID.</param>
        /// <param name="mailboxEntryID">User mailbox ENTRY ID.</param>
        /// <returns>Folder size in bytes.</returns>
        public long GetMAPIFolderSize(string folderEntryID, string storeEntryID, string mailboxEntryID)
        {
            // Resolves the mailbox to reach the subtree root from GetStoreSubtreeFolder, opens the
            // requested folder relative to that root and measures it with FolderGetSize,
            // subfolders included. The store opened from storeEntryID is logged off in finally.
            // Errors are not caught here.
            IMsgStore store = null;
            MAILBOX mailboxMAPI;
            long size = 0;
            try
            {
                mailboxMAPI = MailboxGet(ENTRYID.Create(mailboxEntryID), true);
                IMAPIFolder root = GetStoreSubtreeFolder(mailboxMAPI.EID);
                object value;
                using (root)
                {
                    value = FolderPropertyGet(root, Tags.PR_ENTRYID);
                    // The root is reopened through FolderGet by its own PR_ENTRYID, so the target
                    // folder can be opened as its child.
                    ENTRYID IPM_SUBTREE_EID = ENTRYID.Create((byte[])value);
                    store = StoreGet(ENTRYID.Create(storeEntryID));
                    IMAPIFolder rootFolder = FolderGet(IPM_SUBTREE_EID);
                    using (rootFolder)
                    {
                        IMAPIFolder folder = FolderGet(ENTRYID.Create(folderEntryID), rootFolder, false);
                        using (folder)
                        {
                            size = FolderGetSize(folder);
                        }
                    }
                }
            }
            finally
            {
                if (store != null)
                {
                    LogoffStore(store);
                }
            }
            return size;
        }

        #endregion

        #region Private Methods

        private bool ProfileExists()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            // Checks the profile named by _g.ProfileName.
            return ProfileExists(_g.ProfileName);
        }

        /// <summary>
        /// Returns true when ProfileLookup completes without throwing. An unfilled name, a lookup
        /// failure or any other exception all give false rather than an exception.
        /// </summary>
        private bool ProfileExists(string name)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { name }, Thread.CurrentThread.Name);
            bool status = false;
            try
            {
                if (!Global.IsFilled(name))
                {
                    throw new MapiException(2, 
                        "Argument 'name' not specified in ProfileExists");
                }

                ProfileLookup(name);
                status = true;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { ex }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Turns a listed OS value into display text by replacing underscores with spaces, so
        /// WINDOWS_2003 becomes "WINDOWS 2003". Any other value throws code 2.
        /// </summary>
        private string GetOSName(OS_TYPE type)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { type }, Thread.CurrentThread.Name);
            switch (type)
            {
                case OS_TYPE.WINDOWS_95:
                case OS_TYPE.WINDOWS_98:
                case OS_TYPE.WINDOWS_ME:
                case OS_TYPE.WINDOWS_XP:
                case OS_TYPE.WINDOWS_NT4:
                case OS_TYPE.WINDOWS_2000:
                case OS_TYPE.WINDOWS_2003:
                case OS_TYPE.WINDOWS_VISTA:
                case OS_TYPE.WINDOWS_2008:
                    return type.ToString().Replace("_", " ");
            }
            throw new MapiException(2, 
                string.Format("Unhandled OS type '{0}' in GetOSName", type));
        }

        private bool IsOSValid()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            // Only OS_TYPE.WINDOWS_2003 passes.
            return Global.GetOsType() == OS_TYPE.WINDOWS_2003;
        }

        /// <summary>
        /// Returns false when the SystemStartOptions value under the Control key contains "
        /// SAFEBOOT:", that is when Windows was started in safe mode. It also returns false when
        /// the value cannot be read.
        /// </summary>
        private bool IsWindowsModeValid()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            bool status = false;
            try
            {
                using (OwnRegistryKey reg = new OwnRegistryKey(
                    Microsoft.Win32.Registry.LocalMachine,
                    @"SYSTEM\CurrentControlSet\Control"))
                {
                    string value = reg.GetData(@"SystemStartOptions");
                    // The match is case-sensitive and needs the leading space.
                    status = value.IndexOf(@" SAFEBOOT:") == -1;
                }
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Returns true when using the MAPI33 Error type raises no exception. A failure caught here
        /// is logged and reported as false.
        /// </summary>
        private bool IsMAPI33Present()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            bool status = false;
            try
            {
                Error error = Error.Success;
                error.ToString();
                status = true;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Requires the Windows Messaging Subsystem key under LocalMachine, with MAPIX set to "1".
        /// If either is missing, a configuration exception with code 1 is thrown.
        /// </summary>
        private void ValidateMAPI()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            using (OwnRegistryKey reg = new OwnRegistryKey(
                Microsoft.Win32.Registry.LocalMachine,
                @"SOFTWARE\Microsoft\Windows Messaging Subsystem"))
            {
                if (!reg.Exists)
                {
                    throw new MapiConfigurationException(1,
                        string.Format("MS Exchange folder level validation failed! Key with path '{0}' does not exist", reg.Path));
                }

                if (!reg.IsDataMatched("MAPIX", "1"))
                {
                    throw new MapiConfigurationException(1,
                        string.Format("MS Exchange folder level validation failed! Key with path '{0}' does not contain value 'MAPIX' set to 1", reg.Path));
                }
            }
        }

        /// <summary>
        /// Without Exchange 2007, the 2003 version key, service pack 2 and the hotfix entry are
        /// required in that order, and the first failure throws. With 2007, only the MAPI client
        /// library type library has to be registered.
        /// </summary>
        private void ValidateExchange()
        {
            if (!_g.IsExchange2007)
            {
                ValidateExchange2003();
                ValidateExchange2003SP(2);
                if (!IsExchange2003HotfixInstalled())
                {
                    throw new MapiConfigurationException(1,
                        "Hotfix for Microsoft Exchange Server 2003 (KB908072) is not properly installed.");
                }
            }
            else
            {
                if (!IsMAPICDOPackageInstalled())
                {
                    throw new MapiConfigurationException(1,
                        "Messaging Application Programming Interface (MAPI) client libraries are not installed.");
                }
            }
        }

        private void ValidateExchange2003()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            using (OwnRegistryKey reg = new OwnRegistryKey(
                Microsoft.Win32.Registry.LocalMachine,
                @"SOFTWARE\Microsoft\Exchange\Setup"))
            {
                if (!reg.Exists)
                {
                    throw new MapiConfigurationException(1,
                        string.Format("Exchange server 2003 validation failed! Key with path '{0}' does not exist", reg.Path));
                }

                // Services Version must hold 65.
                if (!reg.IsDataMatched("Services Version", 65))
                {
                    throw new MapiConfigurationException(1,
                        string.Format("Exchange server 2003 validation failed! Key with path '{0}' does not contain value 'Services Version' set to 65", reg.Path));
                }
            }
        }

        /// <summary>
        /// Checks the Exchange setup key for the build and the number of the given service pack.
        /// Only 1 and 2 are handled: 1 expects ServicePackBuild 7226 and 2 expects 7638. Any other
        /// number throws code 2 before the registry is read.
        /// </summary>
        private void ValidateExchange2003SP(long servicePackNumber)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            int spBuild = 0;
            if (servicePackNumber < 1)
            {
                throw new MapiException(2,
                    string.Format("Invalid SP number (number {0}) to be validated in ValidateExchange2003SP",
                    servicePackNumber));
            }
            else if (servicePackNumber == 1)
            {
                spBuild = 7226;
            }
            else if (servicePackNumber == 2)
            {
                spBuild = 7638;
            }
            else
            {
                throw new MapiException(2,
                    string.Format("Unhandled SP number (number {0}) to be validated in ValidateExchange2003SP",
                    servicePackNumber));
            }

            using (OwnRegistryKey reg = new OwnRegistryKey(
                Microsoft.Win32.Registry.LocalMachine,
                @"SOFTWARE\Microsoft\Exchange\Setup"))
            {
                if (!reg.Exists)
                {
                    throw new MapiConfigurationException(1,
                        string.Format("Exchange server 2003 service pack {0} validation failed! Key with path '{1}' does not exist",
                        servicePackNumber, reg.Path));
                }

                // The build is checked before the service pack number, and each mismatch throws
                // with its own message.
                if (!reg.IsDataMatched("ServicePackBuild", spBuild))
                {
                    throw new MapiConfigurationException(1,
                        string.Format("Exchange server 2003 service pack {0} validation failed! Key with path '{1}' does not contain value 'ServicePackBuild' set to " + spBuild,
                        servicePackNumber, reg.Path));
                }
                else if (!reg.IsDataMatched("ServicePackNumber", servicePackNumber))
                {
                    throw new MapiConfigurationException(1,
                        string.Format("Exchange server 2003 service pack {0} validation failed! Key with path '{1}' does not contain value 'ServicePackNumber' set to " + servicePackNumber,
                        servicePackNumber, reg.Path));
                }
            }
        }

        /// <summary>
        /// Returns whether the type library key exists under ClassesRoot; any registry error gives
        /// false. No diagnostics are reported here.
        /// </summary>
        private bool IsMAPICDOPackageInstalled()
        {
            try
            {
                using (OwnRegistryKey reg = new OwnRegistryKey(
                    Microsoft.Win32.Registry.ClassesRoot,
                    @"TypeLib\{3FA7DEA7-6438-101B-ACC1-00AA00423326}"))
                {
                    return reg != null && reg.Exists;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the first file-list entry under the hotfix update key. It passes only when
        /// FileName is exactly emsmdb32.dll, compared case-sensitively, and Version is at least
        /// 6.5.7651.10. For example, 6.5.7651.9 fails and 6.5.7652.0 passes. A missing key leaves
        /// the result false, and a malformed version string throws inside the try, which also gives
        /// false.
        /// </summary>
        private bool IsExchange2003HotfixInstalled()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            bool status = false;
            try
            {
                using (OwnRegistryKey reg = new OwnRegistryKey(
                    Microsoft.Win32.Registry.LocalMachine,
                    @"SOFTWARE\Microsoft\Updates\Exchange Server 2003\SP3\KB908072\Filelist\0"))
                {
                    if (reg.Exists)
                    {
                        string fileName = reg.GetData("FileName");
                        string version = reg.GetData("Version");
                        status =
                            version != null &&
                            string.Compare(fileName, "emsmdb32.dll") == 0 &&
                            new Version(version) >= new Version(6, 5, 7651, 10);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// True only when the named service reports Running. A missing service or an access error
        /// is logged and gives false.
        /// </summary>
        private bool IsWindowsServiceRunning(string serviceName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { serviceName }, Thread.CurrentThread.Name);
            bool status = false;
            try
            {
                using (ServiceController sc = new ServiceController(serviceName))
                {
                    status = sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Which account must be visible in the address lists depends on the mode. It is the
        /// Exchange 2007 admin account for Exchange 2007 or remote use, and the local system
        /// mailbox account otherwise. A hidden account throws code 1.
        /// </summary>
        private void ValidateSystemMailboxAccount()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            if (_g.IsExchange2007 || _remote)
            {
                if (!LDAP_UserAccountFromDN(UserAdminAccountDN).ShownInAddressLists)
                {
                    throw new MapiConfigurationException(1,
                        "'" + _g.Exchange2007AdminAccount + "' mailbox is hidden from Exchange address lists");
                }
            }
            else
            {
                if (!LDAP_UserAccountFromDN(UserSystemAccountDN).ShownInAddressLists)
                {
                    throw new MapiConfigurationException(1,
                        "User account for the system mailbox is hidden from Exchange address lists");
                }
            }
        }

        /// <summary>
        /// Requires mapisvc.inf in the system directory, with a serviceName entry in its [Services]
        /// section.
        /// </summary>
        private void ValidateMapisvcInfFile(string serviceName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { serviceName }, Thread.CurrentThread.Name);
            string fileName = string.Format("{0}mapisvc.inf", Global.PathInvalidate(Environment.SystemDirectory));

            if (!File.Exists(fileName))
            {
                throw new MapiConfigurationException(1,
                    string.Format("MS Exchange folder level configuration file '{0}' does not exist.", fileName));
            }

            StringBuilder value = new StringBuilder(256);
            // GetPrivateProfileString returns the number of characters copied, so 0 covers both a
            // missing key (the null default copies nothing) and an empty value, and either case
            // throws. The value read into the 256-character buffer is not used otherwise.
            if (GetPrivateProfileString("Services", serviceName, null, value, (uint)value.Capacity, fileName) == 0)
            {
                throw new MapiConfigurationException(1,
                    string.Format("Cannot find service '{0}' in the 'Services' section of the MS Exchange folder level configuration file ('{1}').", serviceName, fileName));
            }
        }

        /// <summary>
        /// Tests the Outlook service through a second, independent wrapper. The wrapper starts MAPI
        /// without prerequisite checks, logs on to exchangeServer, adds a service of type
        /// _g.OutlookService.Type to the profile and deletes it again. For the CallFailed and
        /// NotFound delete results, the profile is checked: code 8 if it is gone, otherwise code 7.
        /// </summary>
        private void ValidateOutlookMAPIService(string exchangeServer)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            try
            {
                // The temporary wrapper is given the admin account, the service mode and the batch
                // size of this instance's _g.
                using (Mapi33Wrapper mapi = new Mapi33Wrapper(_g.Exchange2007AdminAccount, _g.AsService, _g.MailBatchSize))
                {
                    mapi.InitializeNoCheck();
                    mapi.Logon(exchangeServer, false);

                    // The returned service carries the admin interface that owns it, and that
                    // interface is used to delete the service by its ID.
                    SERVICE service = mapi.ProfileAddService(_g.OutlookService.Type);
                    Error e;
                    IMsgServiceAdmin serviceAdmin = service.Owner;
                    using (serviceAdmin)
                    {
                        e = serviceAdmin.DeleteMsgService(service.ID);
                        switch (e)
                        {
                            case Error.Success: break;
                            case Error.CallFailed:
                            case Error.NotFound:
                                {
                                    if (!ProfileExists())
                                    {
                                        throw new MapiException(8, "Profile deleted by user");
                                    }
                                    throw new MapiException(7,
                                        string.Format("DeleteMsgService on object IMsgServiceAdmin failed with hr={0}", e));
                                }
                            default:
                                {
                                    throw new MapiException(7,
                                        string.Format("DeleteMsgService on object IMsgServiceAdmin failed with hr={0}", e));
                                }
                        }
                    }
                    // Uninitialize runs only on the success path; when something throws, the using
                    // block still disposes the wrapper.
                    mapi.Uninitialize();
                }
            }
            catch (MapiConfigurationException ex)
            {
                // MAPI and configuration exceptions keep their type and code but get a common
                // CustomMessage. Anything else is wrapped in a configuration exception with code
                // 99.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                ex.CustomMessage = "Error validating MS Exchange folder level service";
                throw;
            }
            catch (MapiException ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                ex.CustomMessage = "Error validating MS Exchange folder level service";
                throw;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                throw new MapiConfigurationException(99,
                    "Error validating MS Exchange folder level service", ex);
            }
        }

        /// <summary>
        /// Checks that all Mapi33Wrapper prerequisites are defined.
        /// <para>Useful to validate Mapi33Wrapper before actually initializing it.</para>
        /// </summary>
        public void CheckPrerequisites(bool remote, string remoteExchangeServer)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);
            // The service test targets the local machine, or remoteExchangeServer in remote mode.
            string exchangeServer = Environment.MachineName;
            if (remote)
            {
                exchangeServer = remoteExchangeServer;
            }
            // In remote mode the OS, Exchange version, admin rights, Information Store service and
            // system mailbox checks are skipped. The safe mode, MAPI registry, MAPI33 presence and
            // service checks run in both modes.
            if (!remote && !IsOSValid())
            {
                throw new MapiConfigurationException(1, "OS not supported");
            }
            if (!IsWindowsModeValid())
            {
                throw new MapiConfigurationException(1, "Windows shoud run in normal mode");
            }
            if (!remote)
            {
                ValidateExchange();
            }
            ValidateMAPI();

            if (!IsMAPI33Present())
            {
                throw new MapiConfigurationException(1, 
                    "Required component '.Net wrapper for MS Exchange folder level' not present");
            }
            if (!remote)
            {
                if (!Utils.HasAdminPrivs())
                {
                    throw new MapiConfigurationException(1, "User does not have admin privileges");
                }
                if (!IsWindowsServiceRunning(MICROSOFT_EXCHANGE_INFORMATION_STORE_NAME))
                {
                    throw new MapiConfigurationException(1,
                        string.Format("The Windows Service '{0}' is not running.", MICROSOFT_EXCHANGE_INFORMATION_STORE_NAME));
                }
                ValidateSystemMailboxAccount();
            }
            // Runs last, only after all earlier checks have passed; it opens a full MAPI session
            // of its own.
            ValidateOutlookMAPIService(exchangeServer);
        }

        /// <summary>
        /// Tries to read MAPI plugin trace mode from registry.<para/> Sets value to 0x00 (NONE) as default
        /// if the MAPI registry key does not exit or if cannot read the trace mode.<para/> Initializes
        /// value in the registry if none is found.
        /// </summary>
        private TRACE_MODE GetTraceMode()
        {
            // traceMode is the returned result; value holds the number read from the registry, or
            // the NONE default that gets written back.
            TRACE_MODE traceMode = TRACE_MODE.NONE;
            TRACE_MODE value = TRACE_MODE.NONE;
            try
            {
                using (OwnRegistryKey reg = new OwnRegistryKey(
                    Microsoft.Win32.Registry.LocalMachine,
                    REGISTRY_KEY_PATH, true))
                {
                    if (!reg.Exists)
                    {
                        // A missing key is created first, so the value lookups below run against
                        // an existing key.
                        reg.Create("WARNING: DO NOT REMOVE THIS KEY!");
                    }

                    if (reg.HasValue("TraceMode"))
                    {
                        // The stored number is cast to TRACE_MODE. A number that is not one of the
                        // five listed modes returns NONE, and the registry is left unchanged.
                        value = (TRACE_MODE)(uint)reg.GetData("TraceMode", 1);
                        switch (value)
                        {
                            case TRACE_MODE.NONE:
                            case TRACE_MODE.OUTPUT_WINDOW:
                            case TRACE_MODE.LOG_FILE:
                            case TRACE_MODE.EVENT_VIEWER_LOG:
                            case TRACE_MODE.DELEGATE_EVENT:
                                break;
                            default:
                                return TRACE_MODE.NONE;
                        }
                    }
                    else
                    {
                        // When TraceMode is absent, it is written as NONE, which is also the value
                        // returned.
                        reg.AddValue("TraceMode", (int)value);
                    }
                }
                traceMode = value;
            }
            catch
            {
                // Any exception, including one raised while creating the key, yields NONE.
                return TRACE_MODE.NONE;
            }
            return traceMode;
        }

        /// <summary>
        /// Tries to read MAPI plugin functions to trace from registry.
        /// <para>Sets value to "" (empty string) as default if the MAPI registry key does not exit
        /// or if cannot read functions to trace.</para>
        /// <para>Initializes to empty value in the registry if key is found but there is no value.</para>
        /// </summary>
        private string GetFunctionsToTrace()
        {
            string functions = "";
            try
            {
                using (OwnRegistryKey reg = new OwnRegistryKey(
                    Microsoft.Win32.Registry.LocalMachine,
                    REGISTRY_KEY_PATH, true))
                {
                    // Unlike GetTraceMode, this method does not create a missing key: the empty
                    // default is returned and nothing is written.
                    if (reg.Exists)
                    {
                        if (reg.HasValue("FunctionsToTrace"))
                        {
                            functions = reg.GetData("FunctionsToTrace", functions);
                        }
                        else
                        {
                            // A key that exists without the value gets it written as an empty
                            // string.
                            reg.AddValue("FunctionsToTrace", functions);
                        }
                    }
                }
                return functions;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Gets the path to the log file the MAPIBAK plugin tracing messages are written to.
        /// </summary>
        private string GetLogFilePath()
        {
            // The default path is the executable's parent path from Global.PathGetParent followed
            // by _MAPI.log. A LogFilePath value in the plug-in key overrides it; when the key
            // exists without that value, the default is written there. Registry errors are not
            // caught and reach the caller.
            string logPath = string.Format("{0}_MAPI.log", Global.PathGetParent(Application.ExecutablePath));
            using (OwnRegistryKey reg = new OwnRegistryKey(
                Microsoft.Win32.Registry.LocalMachine,
                REGISTRY_KEY_PATH, true))
            {
                if (reg.Exists)
                {
                    if (reg.HasValue("LogFilePath"))
                    {
                        logPath = reg.GetData("LogFilePath", logPath);
                    }
                    else
                    {
                        reg.AddValue("LogFilePath", logPath);
                    }
                }
            }
            return logPath;
        }

        /// <summary>
        /// Initializes MAPI33 and MAPI.
        /// <para>Before initializing, checks initialization prerequisites.</para>
        /// </summary>
        public void Initialize(bool remote, string exchangeServer)
        {
            // The 64-bit check and the prerequisites run before any state changes, so a failed
            // check leaves _exchangeServer, _remote and MAPI untouched.
            CheckFor64Bits();
            CheckPrerequisites(remote, exchangeServer);
            _exchangeServer = exchangeServer;
            _remote = remote;
            InitializeNoCheck();
        }

        public void CheckFor64Bits()
        {
            // Throws a configuration exception with code 1 and a localized message when
            // Win32Helper reports a 64-bit system.
            if (Win32Helper.IsWin64)
            {
                throw new MapiConfigurationException(
                1, 
                ResourceStrings.GetString("MAPI_NOT_SUPPORTED_ON_64BIT"));
            }
        }

        /// <summary>
        /// Initializes MAPI33 Wrapper and MAPI.
        /// <para>Before initializing, checks if initialization has already been made.</para>
        /// </summary>
        public void InitializeNoCheck()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[0], Thread.CurrentThread.Name);

            // A second call without uninitializing in between throws code 9; the test uses the
            // INITIALIZED bit of the shared status.
            if ((_g.Status & STATUS_TYPE.INITIALIZED) == STATUS_TYPE.INITIALIZED)
            {
                throw new MapiException(9,
                    "MS Exchange folder level is already initialized");
            }

            MAPIINIT mi = new MAPIINIT();
            mi.Version = MAPIINIT.VERSIONS.InitVersion;
            // Running as a service adds NTService to NoCoInit; otherwise only NoCoInit is passed.
            // In both cases MAPI itself does not initialize COM.
            mi.Flag = (MAPIINIT.FLAGS)Global.IIf(_g.AsService, MAPIINIT.FLAGS.NTService | 
                MAPIINIT.FLAGS.NoCoInit, MAPIINIT.FLAGS.NoCoInit);

            Error e = MAPI.Initialize(mi);
            if (e != Error.Success)
            {
                throw new MapiException(7,
                    string.Format("Initialize failed with hr={0}", e));
            }
            // Status is assigned rather than combined, so other bits such as LOGON_SUCCEDED are
            // cleared. The per-session state (the temp file list, the last backup directory and
            // the backed-up flag) also starts fresh.
            _g.Status = STATUS_TYPE.INITIALIZED;
            _g.TempFiles = new ArrayList();
            _g.LastBackupDirectory = null;
            _g.SomethingBackedUp = false;
        }

        #endregion
    }
}
