/*
 * Backs up Exchange mailboxes to PST files and locates Exchange stores through LDAP. Backup walks
 * an XML selection of stores and mailboxes and keeps a per-store Mailboxes.xml catalog that maps
 * each mailbox ID to a numbered directory. For each mailbox it calls BackupMailbox, which prepares
 * per-mailbox directories in the shared _g state and hands off to BackupMailboxAsPsts. That method
 * loads and saves Catalog.xml around BackupMailboxAsPsts_Full, which backs up either the whole
 * mailbox or only the selected folders. Most failures are counted in the returned integer instead
 * of stopping the run, and Backup requires the plug-in to be initialized and logged on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using System.Xml;
using System.Windows.Forms;
using System.IO;

using GarneVio.Interfaces;

using MAPIPlugin.Helpers;
using System.DirectoryServices;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Logging;
using GarneVio.KnownObjects;

namespace MAPIPlugin.Wrapper
{
    /// <summary>
    /// MAPIPlugin wrapper.
    /// </summary>
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region helpers                                                                                                                                                      //

        #region ACTIVE DIRECTORY                                                                                                                                             //

        #region common 'helpers'                                                                                                                                             //

        /// <summary>
        /// Returns the DN of the first store of the given type by descending three levels of LDAP
        /// results: the first default administrative group, then its first non-recovery storage
        /// group, then the first store of that type in it. An empty result at any level throws
        /// MapiException code 14. UNKNOWN, PERSONAL_STORE and any other value throw code 2, so only
        /// mailbox and public folder stores ever reach LDAP.
        /// </summary>
        string LDAP_GetFirstAvailableStore(STORE_TYPE type)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { type }, Thread.CurrentThread.Name);

            ADMINISTRATIVE_GROUP[] groupAdmVector;
            STORAGE_GROUP[] groupStorVector;
            STORE[] storeVector;

            switch (type)
            {
                case STORE_TYPE.PUBLIC_FOLDER_STORE:
                case STORE_TYPE.MAILBOX_STORE:

                    // enumerate administrative groups in which the server for can manage of the type specified
                    groupAdmVector = LDAP_AdministrativeGroupsEnumerate(LAGE.DEFAULT_ONLY);
                    // Only groupAdmVector[0] is used afterwards, so any further default groups are
                    // ignored.
                    if (groupAdmVector.Length == 0)
                    {
                        throw new MapiException(14, "No default Exchange administrative group found");
                    }

                    // enumerate non-recovery storage groups in the administrative group
                    groupStorVector = LDAP_StorageGroupsEnumerate(groupAdmVector[0].DN, LSGE.NON_RECOVERY_ONLY);
                    if (groupStorVector.Length == 0)
                    {
                        throw new MapiException(14, string.Format("No Exchange storage groups found in administrative group '{0}' for server '{1}'", groupAdmVector[0].Name, _g.Server.Name));
                    }

                    // use the frist non-recovery storage group found 
                    storeVector = LDAP_StoresEnumerate(groupStorVector[0].DN, type);
                    // The message chooses "mailbox" or "public folder" from the same type that was
                    // used for the enumeration.
                    if (storeVector.Length == 0)
                    {
                        throw new MapiException(14, string.Format("No {0} Exchange stores found in storage group '{1}' for server '{2}'", Global.IIf(type == STORE_TYPE.MAILBOX_STORE, "mailbox", "public folder"), groupStorVector[0].Name, _g.Server.Name));
                    }

                    // Only the DN is returned; which store comes first depends on the order the
                    // enumerate helpers return.
                    return storeVector[0].DN;

                // These two types share code 2 with the default branch, and only the message text
                // differs.
                case STORE_TYPE.UNKNOWN:
                case STORE_TYPE.PERSONAL_STORE:
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unexpected STORE_TYPE: {0}", type));

                default:
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unhandled STORE_TYPE: {0}", type));
            }
        }


        /// <summary>
        /// Passes a null user name, so a MAILBOX_STORE lookup falls back to the administrator or
        /// system account DN.
        /// </summary>
        STORE LDAP_StoreLookUp(STORE_TYPE type)
        {
            return LDAP_StoreLookUp(null, type);
        }

        /// <summary>
        /// Finds the store that serves a user or the public folders, scanning every administrative
        /// group and its non-recovery storage groups. For mailbox stores a store matches when its
        /// homeMDBBL list holds the user's DN. For public folder stores the single public store of
        /// a storage group is taken. If nothing matches, MapiException code 14 is thrown, and
        /// unsupported types throw code 2.
        /// </summary>
        STORE LDAP_StoreLookUp(string userName, STORE_TYPE type)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { userName, type }, Thread.CurrentThread.Name);

            string userDN = null;

            switch (type)
            {
                case STORE_TYPE.MAILBOX_STORE:

                    // convert user's name into its distinguished name
                    if (!Global.IsFilled(userName))
                    {
                        // no user name specified: use the administrator's or the system account's DN
                        if (_remote || _g.IsExchange2007)
                        {
                            userDN = userAdminAccountDN;
                        }
                        else
                        {
                            userDN = UserSystemAccountDN;
                        }
                    }
                    else
                    {
                        // An explicit user name is converted to a DN, which must later match an
                        // entry of homeMDBBL exactly.
                        userDN = LDAP_MakeUserDN(userName);
                    }

                    // Jumps into the shared search with userDN set; a direct public folder lookup
                    // leaves userDN null and never reads it.
                    goto case STORE_TYPE.PUBLIC_FOLDER_STORE;

                case STORE_TYPE.PUBLIC_FOLDER_STORE:

                    ADMINISTRATIVE_GROUP[] groupAdmVector = LDAP_AdministrativeGroupsEnumerate(LAGE.ALL);

                    // Starts as an empty STORE; DN and Name are filled only when a match is found,
                    // and the found flag guards the return.
                    STORE foundMatchingStore = new STORE();
                    bool found = false;

                    // search all storage groups
                    foreach (ADMINISTRATIVE_GROUP groupAdm in groupAdmVector)
                    {
                        STORAGE_GROUP[] groupStorVector = LDAP_StorageGroupsEnumerate(groupAdm.DN, LSGE.NON_RECOVERY_ONLY);

                        foreach (STORAGE_GROUP groupStor in groupStorVector)
                        {
                            STORE[] srcStoreVector = LDAP_StoresEnumerate(groupStor.DN, type);

                            // For public folders, the first storage group reached decides the
                            // result: any count other than one, including zero, throws instead of
                            // moving on to the next group.
                            if (type == STORE_TYPE.PUBLIC_FOLDER_STORE)
                            {
                                // as long as exchange 2003 supposes to have only one PUBLIC folder store, it will be used
                                if (srcStoreVector.Length != 1)
                                {
                                    throw new MapiException(14, string.Format("Exchange public folder stores(storage group '{0}' for server '{1}') found: {2}, expected: exactly 1", groupStor.Name, _g.Server.Name, srcStoreVector.Length));
                                }

                                foundMatchingStore.DN = srcStoreVector[0].DN;
                                foundMatchingStore.Name = srcStoreVector[0].Name;

                                found = true;
                                // Leaves the storage-group loop; the check on found below then
                                // leaves the administrative-group loop.
                                break;
                            }
                            else
                            {
                                // search the mailbox store containing the user
                                foreach (STORE store in srcStoreVector)
                                {
                                    // homeMDBBL is read as a multi-valued property holding the DNs
                                    // that point at this store.
                                    MULTI_VALUE multiVal = LDAP_GetMultiValueProperty(store.DN, "homeMDBBL");

                                    // ArrayList.Contains compares with string equality, so the DN
                                    // must match in exact case and spelling.
                                    ArrayList list = new ArrayList((ICollection)multiVal.Value);
                                    if (list.Contains(userDN))
                                    {
                                        foundMatchingStore.DN = store.DN;
                                        foundMatchingStore.Name = store.Name;

                                        found = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Checked once per administrative group, so remaining administrative
                        // groups are skipped after a match.
                        if (found)
                        {
                            break;
                        }
                    }

                    if (!found)
                    {
                        // For a default-account lookup userName is null, so the message shows an
                        // empty name.
                        throw new MapiException(14, string.Format("No matching store found for user '{0}'", userName));
                    }


                    return foundMatchingStore;

                case STORE_TYPE.UNKNOWN:
                case STORE_TYPE.PERSONAL_STORE:
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unexpected STORE_TYPE: {0}", type));

                default:
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unhandled STORE_TYPE: {0}", type));
            }
        }

        /// <summary>
        /// Opens the subtree folder of the store identified by id and clears it with FolderClear;
        /// the using block releases the folder even if clearing throws.
        /// </summary>
        void MailboxClear(MAPI33.ENTRYID id)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { id }, Thread.CurrentThread.Name);

            using (MAPI33.IMAPIFolder subtree = GetStoreSubtreeFolder(id, true))
            {
                FolderClear(subtree);
            }
        }

        #endregion                                                                                                                                                           //

        #region BACKUP-specific 'helpers'                                                                                                                                    //

        /// <summary>
        /// Runs a full PST backup of every store and mailbox in the selection under backupDirectory
        /// and returns the number of skipped mailboxes and folders. A MapiConfigurationException
        /// from a mailbox stops the whole run. Other mailbox errors are logged, counted and
        /// reported to subject as "backup-warning".
        /// </summary>
        public int Backup(string backupDirectory, XmlDocument selection, GarneVio.Interfaces.INotifier subject)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { backupDirectory, selection }, Thread.CurrentThread.Name);

            int result = 0;

            // Cleared before any check, so a run that throws leaves no last backup directory and
            // SomethingBackedUp false; both are set again only at the end.
            _g.LastBackupDirectory = null;
            _g.SomethingBackedUp = false;

            _g.IsBackup = true;

            DateTime taskStartTime = DateTime.Now;

            RaiseEvent(EVENT_TYPE.ACTION_NOTIFY, "Backup action started");

            // Both status checks run after the start event is raised, so listeners can see a start
            // with no completion.
            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
            {
                throw new MapiException(25, "Plug-in is not initialized yet");
            }

            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
            {
                throw new MapiException(25, "Not logged on yet");
            }

            // The option text is fixed: only full backups as PST files are done here.
            string backupOption = string.Format("Backup type: full; option: 'as {0}'", "pst's");
            RaiseEvent(EVENT_TYPE.ACTION_NOTIFY, backupOption, true);

            // backupDirectory must already exist; it is joined with plain string formatting, so it
            // needs a trailing backslash. For example, "D:\Bk\" and FolderName "S1" give
            // "D:\Bk\S1\Mailboxes\".
            if (!Directory.Exists(backupDirectory))
            {
                throw new MapiException(25, string.Format("Required directory '{0}' for backup is not found", backupDirectory));
            }

            // Expects //root/server with one child per store; if that node is missing,
            // SelectSingleNode returns null and this line throws.
            int storeCount = selection.SelectSingleNode("//root/server").ChildNodes.Count;
            int currStore = 0;

            // back up selection                                                                                        //
            foreach (XmlNode store in selection.SelectSingleNode("//root/server").ChildNodes)
            {
                currStore++;

                // bool.Parse accepts only "true" or "false" (case-insensitive) and throws on
                // anything else. Stores with ForMailboxes false only produce progress events in
                // this method.
                bool forMailboxes = bool.Parse(store.Attributes["ForMailboxes"].Value);
                RaiseEvent(EVENT_TYPE.UNDEFINED, string.Format("Processing {0} store '{1}'({2}/{3})...", Global.IIf(forMailboxes, "mailbox", "public folder"), store.Attributes["Name"].Value, currStore, storeCount));

                // back up specified mailboxes                                                                          //
                if (forMailboxes)
                {
                    int mailboxCount = store.SelectNodes("mailbox").Count;

                    // itterate above mailboxes                                                                         //
                    string mailboxDirectory;

                    mailboxDirectory = string.Format("{0}{1}\\Mailboxes\\", backupDirectory, store.Attributes["FolderName"].Value);
                    string newCatalogPath = string.Format("{0}Mailboxes.xml", mailboxDirectory);
                    XmlDocument catalogXml = new XmlDocument();
                    bool catalogLoaded;
                    bool backupCreatedNow = false;
                    // An existing mailbox directory is taken to mean a previous backup, so
                    // Mailboxes.xml is loaded and must exist. A new directory gets a fresh catalog
                    // root from CreateStoreRootNode.
                    if (!(catalogLoaded = Directory.Exists(mailboxDirectory)))
                    {
                        Directory.CreateDirectory(mailboxDirectory);
                        RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Directory '{0}' created", mailboxDirectory));

                        CreateStoreRootNode(STORE_TYPE.MAILBOX_STORE, catalogXml);
                    }
                    else
                    {
                        catalogXml.Load(newCatalogPath);
                        RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("File '{0}' loaded", newCatalogPath));
                    }

                    int mailboxCurr = 0;
                    string displayName = null;
                    DateTime mailboxStartTime = DateTime.MinValue;
                    int folderOrdinal = 0;

                    XmlNode existingMailboxNode;
                    bool createPath;

                    foreach (XmlNode mailbox in store.SelectNodes("mailbox"))
                    {
                        mailboxCurr++;
                        displayName = mailbox.Attributes["Name"].Value;
                        mailboxStartTime = DateTime.Now;
                        RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Backing up mailbox '{0}'({1}/{2})...", displayName, mailboxCurr, mailboxCount));

                        // get path to folders directory                                                                // 
                        if (catalogLoaded && ((existingMailboxNode = catalogXml.SelectSingleNode(string.Format("//mailbox[@ID='{0}']", mailbox.Attributes["ID"].Value))) != null))
                        {
                            folderOrdinal = Global.GetOrdinalFromFormattedFileNameString(existingMailboxNode.Attributes["FolderName"].Value);
                            createPath = false;
                        }
                        else
                        {
                            // A new mailbox gets the next ordinal after the entries under the
                            // catalog's first child. With 3 entries it gets 4, and the format
                            // below turns 4 into "000-000-004".
                            folderOrdinal = catalogXml.FirstChild.ChildNodes.Count + 1;
                            createPath = true;
                        }

                        string folderPath = string.Format("{0}{1:000-000-000}\\", mailboxDirectory, folderOrdinal);

                        // Directory.CreateDirectory does nothing if the path exists, so reused
                        // directories pass through without error.
                        Directory.CreateDirectory(folderPath);
                        RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Directory '{0}' created", folderPath));

                        // Only mailboxes new to the catalog are added, and that marks the catalog
                        // as needing to be saved.
                        if (createPath)
                        {
                            AddMailboxNode(mailbox, catalogXml, folderPath);
                            backupCreatedNow = true;
                        }

                        // back up mailboxes                                                                            //
                        try
                        {
                            // BackupMailbox returns its own count of skipped folders, which is
                            // added to the total.
                            result += BackupMailbox(mailbox, folderPath, subject);
                        }
                        catch (MapiConfigurationException ex)
                        {
                            // log this
                            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                            throw;
                        }
                        catch (Exception ex)
                        {
                            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                            result++;

                            // Builds the reported name from the selection tree,
                            // server/store/mailbox: grandparent Name, parent Name, then the
                            // display name.
                            string mailboxName = mailbox.ParentNode.ParentNode.Attributes["Name"].Value;
                            mailboxName += "/" + mailbox.ParentNode.Attributes["Name"].Value;
                            mailboxName += "/" + displayName;

                            GarneVio.Logging.EventLogWriter.WriteWarning(String.Format("Mailbox resource '{0}' has been skipped",mailboxName), ex, LogAction.Backup_EE11, LogType.ExchangeLogCategory);
                            subject.Notify("backup-warning", mailboxName);
                        }

                        RaiseEvent(EVENT_TYPE.ACTION_SUCCESS, string.Format("Mailbox '{0}' backed up successfully({1}/{2}, duration: {3}, directory size: {4} bytes)", displayName, mailboxCurr, mailboxCount, Global.GetDuration(mailboxStartTime), Global.GetFormattedSize(Global.FolderGetSize(folderPath))));
                        // From now on, later mailboxes of this store are looked up in the catalog,
                        // including entries added earlier in this loop.
                        catalogLoaded = true;
                    }

                    // Saves when the catalog is new or got new entries. If the directory was new
                    // but the store listed no mailboxes, an empty catalog is still written.
                    if (!catalogLoaded || backupCreatedNow)
                    {
                        catalogXml.Save(newCatalogPath);
                    }
                    RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("File '{0}' saved", newCatalogPath));
                }

                RaiseEvent(EVENT_TYPE.UNDEFINED, string.Format("{0} store '{1}' processed({2}/{3})", Global.IIf(forMailboxes, "Mailbox", "Public folder"), store.Attributes["Name"].Value, currStore, storeCount));
            }

            // Reached only when every store finished without a propagated exception.
            _g.LastBackupDirectory = backupDirectory;
            _g.SomethingBackedUp = true;

            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("All data saved to directory '{0}'({1} bytes)", backupDirectory, Global.GetFormattedSize(Global.FolderGetSize(backupDirectory))));
            RaiseEvent(EVENT_TYPE.ACTION_SUCCESS, string.Format("Backup action completed successfully(duration: {0})", Global.GetDuration(taskStartTime)), true);

            return result;
        }

        /// <summary>
        /// Prepares one mailbox's output directory and backs it up, returning the number of skipped
        /// folders. _g.FoldersDirectory, _g.TemplatesDirectory and _g.FolderOrdinal are shared
        /// per-mailbox state and are set or reset here before each mailbox. The Templates directory
        /// is created only when missing.
        /// </summary>
        int BackupMailbox(XmlNode mailboxSelection, string mailboxDirectory, GarneVio.Interfaces.INotifier subject)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { mailboxSelection, mailboxDirectory }, Thread.CurrentThread.Name);

            int result = 0;

            // Create the required sub-folders                                                                          //
            _g.FoldersDirectory = string.Format("{0}Folders\\", mailboxDirectory);
            Directory.CreateDirectory(_g.FoldersDirectory);
            RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Directory '{0}' created", _g.FoldersDirectory));

            _g.TemplatesDirectory = string.Format("{0}Templates\\", mailboxDirectory);
            if (!Directory.Exists(_g.TemplatesDirectory))
            {
                Directory.CreateDirectory(_g.TemplatesDirectory);
                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Directory '{0}' created", _g.TemplatesDirectory));
            }

            _g.FolderOrdinal = 0;

            // The selection's ID attribute is turned into an ENTRYID, and MailboxGet resolves it
            // to the mailbox record used for the backup.
            MAPI33.ENTRYID id = MAPI33.ENTRYID.Create(mailboxSelection.Attributes["ID"].Value);
            MAILBOX mailbox = MailboxGet(id);

            // Each mailbox keeps its own Catalog.xml beside its Folders and Templates directories.
            string catalogPath = string.Format("{0}Catalog.xml", mailboxDirectory);
            result = BackupMailboxAsPsts(mailbox, catalogPath, mailboxSelection, subject);
            RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("File '{0}' saved", catalogPath));

            return result;
        }

        /// <summary>
        /// Loads the mailbox catalog if the file exists, otherwise starts an empty document, runs
        /// the full backup, and writes the file only when _g.CatalogIsDirty was set. The flag is
        /// cleared first so that only changes made during this call cause a save.
        /// </summary>
        int BackupMailboxAsPsts(MAILBOX srcMailbox, string newCatalogPath, XmlNode mailboxSelection, GarneVio.Interfaces.INotifier subject)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { srcMailbox, newCatalogPath, mailboxSelection }, Thread.CurrentThread.Name);

            int result = 0;

            _g.CatalogIsDirty = false;

            XmlDocument newCatalogXmlDoc = new XmlDocument();
            if (File.Exists(newCatalogPath))
            {
                newCatalogXmlDoc.Load(newCatalogPath);
            }

            result = BackupMailboxAsPsts_Full(srcMailbox, newCatalogXmlDoc, mailboxSelection, subject);

            if (_g.CatalogIsDirty)
            {
                newCatalogXmlDoc.Save(newCatalogPath);
            }

            return result;
        }

        /// <summary>
        /// The selection's Checked attribute chooses between backing up the whole mailbox and only
        /// the listed folder nodes. The first mailbox element in the catalog is updated in place,
        /// or created when absent, and creating it marks the catalog dirty. Returns the number of
        /// failed folders.
        /// </summary>
        int BackupMailboxAsPsts_Full(MAILBOX srcMailbox, XmlDocument newCatalogXmlDoc, XmlNode mailboxSelection, GarneVio.Interfaces.INotifier subject)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { srcMailbox, newCatalogXmlDoc, mailboxSelection }, Thread.CurrentThread.Name);

            int result = 0;

            try
            {
                bool fullBackup = bool.Parse(mailboxSelection.Attributes["Checked"].Value);
                srcMailbox.Checked = fullBackup;

                XmlNode mailboxNode = newCatalogXmlDoc.SelectSingleNode("//mailbox");
                if (mailboxNode != null)
                {
                    UpdateMailboxRootNode(srcMailbox, ref mailboxNode);
                }
                else
                {
                    mailboxNode = CreateMailboxRootNode(srcMailbox, newCatalogXmlDoc);
                    _g.CatalogIsDirty = true;
                }

                XmlNode parent;

                // Builds _g.MailboxDisplayName from three levels of the selection tree, starting
                // one level higher for a folder node. For example, server "EX1", store "SG1" and
                // mailbox "Ann" give "EX1\SG1\Ann".
                parent = mailboxSelection;
                if (mailboxSelection.Name == "folder")
                {
                    parent = mailboxSelection.ParentNode;
                }
                _g.MailboxDisplayName = parent.Attributes["Name"].Value;

                parent = parent.ParentNode;
                _g.MailboxDisplayName = parent.Attributes["Name"].Value + "\\" + _g.MailboxDisplayName;

                parent = parent.ParentNode;
                _g.MailboxDisplayName = parent.Attributes["Name"].Value + "\\" + _g.MailboxDisplayName;

                // A full backup enumerates the mailbox subtree itself; a partial one walks only
                // the folder children of the selection.
                if (fullBackup)
                {
                    result = MailboxBackupAsPsts_Complete(srcMailbox, mailboxNode, subject);
                }
                else
                {
                    // back up requested folders
                    using (MAPI33.IMAPIFolder subtree = GetStoreSubtreeFolder(srcMailbox.EID))
                    {
                        // The subtree's own entry ID is read and passed, together with the mailbox
                        // EID, to each selected-folder backup.
                        byte[] eid = (byte[])FolderPropertyGet(subtree, MAPI33.Tags.PR_ENTRYID);
                        MAPI33.ENTRYID subtreeEid = MAPI33.ENTRYID.Create(eid);

                        foreach (XmlNode folder in mailboxSelection.SelectNodes("folder"))
                        {
                            // A false return counts as one failure, and the remaining folders are
                            // still processed.
                            if (!FolderBackupAsPst_Selection(subtreeEid, srcMailbox.EID, folder, mailboxNode, subject))
                            {
                                result++;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even when an exception escapes, so the display name is never left over for
                // the next mailbox.
                _g.MailboxDisplayName = null;
            }

            return result;
        }

        /// <summary>
        /// Backs up every subfolder of the mailbox subtree and then the messages stored directly in
        /// the subtree, returning how many of these were skipped. Each failure is logged, written
        /// to the event log and sent to subject as "backup-warning", and the loop goes on with the
        /// next folder.
        /// </summary>
        int MailboxBackupAsPsts_Complete(MAILBOX srcMailbox, XmlNode mailboxNode, GarneVio.Interfaces.INotifier subject)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { srcMailbox, mailboxNode }, Thread.CurrentThread.Name);

            int result = 0;

            using (MAPI33.IMAPIFolder subtree = GetStoreSubtreeFolder(srcMailbox.EID))
            {
                // The enumerated folders are stored on srcMailbox.Folders, and the loop below
                // reads them from there.
                srcMailbox.Folders = SubfoldersEnumerate(subtree);

                for (uint i = 0; i < srcMailbox.Folders.LongLength; i++)
                {
                    FOLDER folder = srcMailbox.Folders[i];
                    // '#NAME#' in the text is a placeholder; the folder name is passed separately.
                    // Progress is shown 1-based, for example "(1/5)" for the first of five
                    // folders.
                    RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Backing up folder '#NAME#'({0}/{1})...", i + 1, srcMailbox.Folders.LongLength), OBJECT_TYPE.MAPI_PST_FOLDER, folder.Name);

                    bool failed = false;
                    try
                    {
                        // The folder is passed by reference, and its PstFileSize and PstFilePath
                        // are read back for the success event.
                        FolderBackupAsPst_Complete(ref folder, srcMailbox.EID, mailboxNode);
                    }
                    catch (Exception ex)
                    {
                        failed = true;

                        GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                        result++;

                        string folderName = _g.MailboxDisplayName + "/" + folder.Name;
                        GarneVio.Logging.EventLogWriter.WriteWarning(String.Format("The folder '{0}' has been skipped during backup of the mailbox", folderName), ex, LogAction.Backup_EE11, LogType.ExchangeLogCategory);
                        subject.Notify("backup-warning", folderName);
                    }

                    if (!failed)
                    {
                        RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Folder '#NAME#' backed up({0}/{1})", i + 1, srcMailbox.Folders.LongLength), OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.BACKED_UP, folder.Name, folder.PstFileSize, folder.PstFilePath);
                    }
                }

                // Messages that sit directly in the subtree root are backed up only when its
                // content count is above zero; Convert.ToUInt64 turns a null value into 0, which
                // skips this step.
                object count = FolderPropertyGet(subtree, MAPI33.Tags.PR_CONTENT_COUNT);
                UInt64 contentCount = Convert.ToUInt64(count);
                if (contentCount > 0)
                {
                    RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, "Backing up #NAME#...", OBJECT_TYPE.MAPI_PST_FOLDER, ROOT_MESSAGES_FOLDER_NAME);

                    try
                    {
                        // The root messages go to their own PST, whose size and path are reported
                        // under ROOT_MESSAGES_FOLDER_NAME.
                        FOLDER newFolder = MessagesBackupAsPst(subtree, srcMailbox.EID, mailboxNode);

                        long pstSize = newFolder.PstFileSize;
                        string pstPath = newFolder.PstFilePath;

                        RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, "#NAME# backed up", OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.BACKED_UP, ROOT_MESSAGES_FOLDER_NAME, pstSize, pstPath);
                    }
                    catch (Exception ex)
                    {
                        GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.METHODS, new object[] { }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
                        result++;

                        // The warning names the root as "Top of Information Store" under the
                        // mailbox display name set by the caller.
                        string folderName = _g.MailboxDisplayName + "/Top of Information Store";
                        GarneVio.Logging.EventLogWriter.WriteWarning(String.Format("The folder '{0}' has been skipped during backup of the mailbox", folderName), ex, LogAction.Backup_EE11, LogType.ExchangeLogCategory);
                        subject.Notify("backup-warning", folderName);
                    }
                }
            }

            return result;
        }

        #endregion                                                                                                                                                           //

        #region RESTORE-specific 'helpers'                                                                                                                                   //

        /// <summary>
        /// Overload that forwards to the five-argument FolderLoadFromPst with false as its fourth
        /// argument, passing clear through unchanged.
        /// </summary>
        void FolderLoadFromPst(MAPI33.IMAPIFolder newParentFolder, string filePath, string name, bool clear)
        {
            FolderLoadFromPst(newParentFolder, filePath, name, false, clear);
        }

        #endregion                                                                                                                                                           //

        #endregion                                                                                                                                                           //

        #endregion                                                                                                                                                           //
    }
}
