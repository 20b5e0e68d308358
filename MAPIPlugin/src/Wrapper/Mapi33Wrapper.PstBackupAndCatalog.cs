/*
 * Backs up selected mailbox folders into numbered PST files and records each folder, mailbox,
 * store and message in an XML catalog. FolderBackupAsPst_Selection walks a selection XML tree
 * recursively, finding each folder by entry ID under its parent and skipping folders that are
 * missing or moved. Checked folders go through FolderBackupAsPst_Complete; unchecked ones are only
 * recorded in the catalog before their children are visited. The PST steps share _g.FolderOrdinal,
 * which names both a template PST and the output PST, and delete both files if saving fails.
 * Catalog nodes are built by reflecting over struct fields, and the flags _g.CatalogIsDirty and
 * _g.SomethingBackedUp tell the caller what changed.
 */
using System;

namespace MAPIPlugin.Wrapper {

    public sealed partial class Mapi33Wrapper : IMapi, IDisposable {

        #region Private Methods and Properties


        #region Unused private methods

        /// <summary>
        /// Recreates an attachment on message from saved property values. MAPI must give the new
        /// attachment the same index as originalNumber or the method throws code 21. The properties
        /// are then set, and SaveChanges makes them persist.
        /// </summary>
        private void AttachmentAdd(MAPI33.IMessage message, MAPI33.MapiTypes.Value[] props, uint originalNumber) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { message, props, originalNumber }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.Error result;
            MAPI33.IAttachment attach;
            int attachmentIndex;
            MAPI33.SPropProblem[] problems;
            // CreateAttach reports the index it gave the new attachment through attachmentIndex,
            // and the check below compares that index with originalNumber.
            result = ((__MAPI33__INTERNALS__.Message)message).CreateAttach(MAPI33.IMessage.IID, 0, out attachmentIndex, out attach);
            if (result != MAPI33.Error.Success) {
                throw new MAPIPlugin.Helpers.MapiException(7, string.Format("CreateAttach on object IMessage failed with hr={0}", result));
            }
            if (attachmentIndex != originalNumber) {
                throw new MAPIPlugin.Helpers.MapiException(21, string.Format("Newly created attachment has wrong number: {0}, expected: {1}", attachmentIndex, originalNumber));
            }
            // The using disposes attach whether SetProps and SaveChanges succeed or throw.
            using (MAPI33.IAttachment attachment = attach) {
                // Only the returned hr is checked; the per-property entries in problems are not
                // examined.
                result = ((__MAPI33__INTERNALS__.MAPIProp)attach).SetProps(props, out problems);
                if (result != MAPI33.Error.Success) {
                    throw new MAPIPlugin.Helpers.MapiException(7, string.Format("SetProps on object IAttachment failed with hr={0}", result));
                }
                result = ((__MAPI33__INTERNALS__.MAPIProp)attach).SaveChanges(__MAPI33__INTERNALS__.MAPIProp.FLAGS.ForceSave);

                if (result != MAPI33.Error.Success) {
                    throw new MAPIPlugin.Helpers.MapiException(5, string.Format("SaveChanges on object IAttachment failed with hr={0}", result));
                }
            }
        }

        /// <summary>
        /// Returns a copy one element shorter with only the first match of tagToRemove left out;
        /// later duplicates stay. Example: [A, B, A] minus A gives [B, A]. The first A sets
        /// removed, B goes to index 0, and the second A goes to index 1 because removed is already
        /// true. If there is no match the method throws code 13. An empty input throws when the
        /// array is allocated with length -1.
        /// </summary>
        private MAPI33.Tags[] RemoveTag(MAPI33.Tags[] tags, MAPI33.Tags tagToRemove) {
            bool removed = false;
            int index = 0;
            MAPI33.Tags[] newTags = new MAPI33.Tags[tags.Length - 1];
            foreach (MAPI33.Tags tag in tags) {
                if (removed || tag != tagToRemove) {
                    // With no match, all n tags would be copied into n-1 slots; this bound drops
                    // the last one so the loop ends and the throw below can report the miss.
                    if (index < newTags.Length) {
                        newTags[index] = tag;
                    }
                    index++;
                } else {
                    removed = true;
                }
            }
            if (!removed) {
                throw new MAPIPlugin.Helpers.MapiException(13, string.Format("No match found for the tag to remove: {0}", tagToRemove));
            }
            return newTags;
        }

        #endregion Unused private methods


        #region Methods refactored and split out of FolderBackupAsPst

        /// <summary>
        /// Handles one folder node of the selection XML and recurses into its children. It returns
        /// true when the folder was processed or skipped as missing or moved. It returns false when
        /// any other exception was logged, written to the event log and sent to subject as a
        /// "backup-warning". MapiConfigurationException is rethrown instead.
        /// </summary>
        private bool FolderBackupAsPst_Selection(MAPI33.ENTRYID parentID, MAPI33.ENTRYID storeID, System.Xml.XmlNode folderInfo, System.Xml.XmlNode catalogParent, GarneVio.Interfaces.INotifier subject) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { parentID, storeID, folderInfo, catalogParent }, System.Threading.Thread.CurrentThread.Name);
            System.Xml.XmlNode knownFolder;
            MAPI33.IMsgStore store = null;
            try {
                // A missing attribute or a Checked value other than true/false throws here, and
                // the general handler below turns it into a skipped-folder warning.
                bool checkedForProcessing = Boolean.Parse(folderInfo.Attributes["Checked"].Value);
                string name = folderInfo.Attributes["Name"].Value;
                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Looking for folder '{0}'...", name));
                MAPI33.ENTRYID id = MAPI33.ENTRYID.Create(folderInfo.Attributes["ID"].Value);
                // The store is held while this folder is handled and released in the finally
                // block, which also runs on the early returns below.
                store = StoreGet(storeID);
                MAPI33.IMAPIFolder owner = FolderGet(parentID);
                using (owner) {
                    MAPI33.IMAPIFolder folder = null;
                    try {
                        // MapiException code 20 counts as "not found" and the folder is skipped
                        // with a warning and true. Any other MapiException is rethrown to the
                        // outer handlers.
                        folder = FolderGet(id, owner, false);
                    } catch (MAPIPlugin.Helpers.MapiException mapiException) {
                        GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name, mapiException.Message, mapiException.StackTrace);
                        if (mapiException.Code == 20) {
                            RaiseEvent(EVENT_TYPE.OBJECT_WARNING, "Folder '#NAME#' can not be found, skipping", OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.NOT_FOUND, name);
                            return true;
                        } else {
                            throw;
                        }
                    }
                    // A moved folder must be disposed here by hand, because the using block that
                    // would dispose it has not been reached yet.
                    if (!IsFolderMoved(folder, owner)) {
                        RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Folder '{0}' found at original location, proceeding...", name));
                    } else {
                        ((__MAPI33__INTERNALS__.Unknown)folder).Dispose();
                        RaiseEvent(EVENT_TYPE.OBJECT_WARNING, "Folder '#NAME#' found but not at original location(moved), skipping", OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.NOT_FOUND, name);
                        return true;
                    }
                    using (folder) {
                        FOLDER folderEx = GetFOLDERfromIMAPIFolder(folder, owner);
                        folderEx.Checked = checkedForProcessing;
                        if (checkedForProcessing) {
                            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, "Backing up folder '#NAME#'...", OBJECT_TYPE.MAPI_PST_FOLDER, folderEx.Name);
                            // folderEx is passed by ref, so updates made during the save can be
                            // seen by the success event that reads PstFileSize and PstFilePath.
                            FolderBackupAsPst_Complete(ref folderEx, storeID, catalogParent);
                            RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, "Folder '#NAME#' backed up", OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.BACKED_UP, folderEx.Name, folderEx.PstFileSize, folderEx.PstFilePath);
                        } else {
                            // Because the XPath starts with //, the lookup covers the whole
                            // catalog document, not only catalogParent's subtree. Example: ID 00AB
                            // gives //folder[@ID='00AB'] when the type name lowers to "folder".
                            knownFolder = catalogParent.SelectSingleNode("//" + folderEx.GetType().Name.ToLower() + "[@ID='" + folderEx.ID + "']");
                            if (knownFolder != null)
                                UpdateFolderNode(folderEx, ref knownFolder);
                            else {
                                knownFolder = AddFolderNode(folderEx, catalogParent);
                                _g.CatalogIsDirty = true;
                            }
                            // Recursion happens only in this unchecked branch. Each child uses
                            // this folder's id as its parent ID and knownFolder as its catalog
                            // parent. A child reports its own failure, and its return value does
                            // not change this call's result.
                            foreach (System.Xml.XmlNode subFolderInfo in folderInfo.SelectNodes("folder")) {
                                FolderBackupAsPst_Selection(id, storeID, subFolderInfo, knownFolder, subject);
                            }
                        }
                    }
                }
            }
            catch (MAPIPlugin.Helpers.MapiConfigurationException mapiConfigurationException) {
                GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name, mapiConfigurationException.Message, mapiConfigurationException.StackTrace);
                throw;
            } catch (Exception exception) {
                GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[0], System.Threading.Thread.CurrentThread.Name, exception.Message, exception.StackTrace);
                // The reported path joins the Name attributes of three ancestor selection nodes
                // and the folder itself. Example: names A, B, C and D give "A/B/C/D".
                string folderName = folderInfo.ParentNode.ParentNode.ParentNode.Attributes["Name"].Value;
                folderName += "/" + folderInfo.ParentNode.ParentNode.Attributes["Name"].Value;
                folderName += "/" + folderInfo.ParentNode.Attributes["Name"].Value;
                folderName += "/" + folderInfo.Attributes["Name"].Value;
                GarneVio.Logging.EventLogWriter.WriteWarning(string.Format("Mailbox folder resource '{0}' has been skipped", folderName), exception, GarneVio.KnownObjects.LogAction.Skipped, GarneVio.KnownObjects.LogType.Action);
                // The container is told about the skipped folder by its path, so it can count
                // backup warnings.
                subject.Notify("backup-warning", folderName); // Notify container of backup warnings
                return false;
            } finally {
                if (store != null) {
                    LogoffStore(store);
                }
            }
            return true;
        }

        /// <summary>
        /// Backs up the folder owner into a PST and updates its catalog node, then returns the
        /// FOLDER built from owner. A folder already in the catalog reuses the ordinal in its
        /// FileName, so the same template and output file names come back. A new folder gets the
        /// next free ordinal.
        /// </summary>
        private FOLDER MessagesBackupAsPst(MAPI33.IMAPIFolder owner, MAPI33.ENTRYID storeID, System.Xml.XmlNode catalogParent) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { owner, storeID, catalogParent }, System.Threading.Thread.CurrentThread.Name);
            FOLDER folder = GetFOLDERfromIMAPIFolder(owner, null);
            System.Xml.XmlNode knownFolder = catalogParent.SelectSingleNode(string.Format("//{0}[@ID='{1}']", folder.GetType().Name.ToLower(), folder.ID));
            // determine the ordinal of this processing output
            if (knownFolder != null) {
                // The existing FileName, with .pst removed, is parsed back into the ordinal so the
                // same file names are used again.
                _g.FolderOrdinal = MAPIPlugin.Helpers.Global.GetOrdinalFromFormattedFileNameString(knownFolder.Attributes["FileName"].Value.Replace(".pst", ""));
            } else {
                // A new ordinal is the count of all elements of this type in the whole document
                // plus one. Example: 4 existing folder nodes give 5, which the format 000-000-000
                // turns into 000-000-005.pst. TemplatesDirectory is joined with no separator, so
                // it must end with one.
                _g.FolderOrdinal = (catalogParent.SelectNodes("//" + folder.GetType().Name.ToLower())).Count + 1;
            }
            string templatePstPath = string.Format("{0}{1:000-000-000}.pst", _g.TemplatesDirectory, _g.FolderOrdinal);
            // The template is built when the folder is new to the catalog or its template file is
            // missing. A partly written template is deleted before the exception is rethrown.
            if (knownFolder == null || !System.IO.File.Exists(templatePstPath)) {
                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Creating template file for folder '{0}'...", folder.Name));
                try {
                    CreateTemplatePst(folder, storeID, templatePstPath);
                } catch {
                    if (System.IO.File.Exists(templatePstPath)) {
                        System.IO.File.Delete(templatePstPath);
                    }
                    throw;
                }
                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Template file for folder '{0}' created", folder.Name));
            }
            // The store stays open for the save, and LogoffStore runs in finally before the using
            // block disposes it.
            MAPI33.IMsgStore store = StoreGet(storeID);
            using (store) {
                #region FolderSaveToPst block in try/catch
                string pstPath = string.Format("{0}{1:000-000-000}.pst", _g.FoldersDirectory, _g.FolderOrdinal);
                try {
                    // After the save the node is looked up again. Only a newly added node gets a
                    // FileName, taken from the path FolderSaveToPst actually returned; a known
                    // node keeps its existing FileName.
                    string savedPstPath = FolderSaveToPst(ref folder, storeID, templatePstPath, true, pstPath);
                    // Add or update folder node
                    knownFolder = catalogParent.SelectSingleNode("//" + folder.GetType().Name.ToLower() + "[@ID='" + folder.ID + "']");
                    if (knownFolder != null)
                        UpdateFolderNode(folder, ref knownFolder);
                    else {
                        knownFolder = AddFolderNode(folder, catalogParent);
                        string fileName = System.IO.Path.GetFileName(savedPstPath);
                        MAPIPlugin.Helpers.Global.CreateAttribute(knownFolder, "FileName", fileName);
                        _g.CatalogIsDirty = true;
                    }
                } catch {
                    // On failure both the template and the output PST are deleted, including a
                    // template that existed before this call. Each delete is retried once after 50
                    // ms, and a second failure is swallowed so the original exception is the one
                    // rethrown.
                    if (System.IO.File.Exists(templatePstPath)) {
                        try {
                            System.IO.File.Delete(templatePstPath);
                        } catch {
                            try {
                                System.Threading.Thread.Sleep(50);
                                System.IO.File.Delete(templatePstPath);
                            } catch {
                            }
                        }
                    }
                    if (System.IO.File.Exists(pstPath)) {
                        try {
                            System.IO.File.Delete(pstPath);
                        } catch {
                            try {
                                System.Threading.Thread.Sleep(50);
                                System.IO.File.Delete(pstPath);
                            } catch {
                            }
                        }
                    }
                    throw;
                } finally {
                    LogoffStore(store, false);
                }
                #endregion FolderSaveToPst block in try/catch
            }
            return folder;
        }

        /// <summary>
        /// Does the same template-and-save sequence as MessagesBackupAsPst, but for a FOLDER
        /// already built by the caller and passed by ref. A known node without a FileName attribute
        /// is given a fresh ordinal, as a new folder would be. After saving, the node is made sure
        /// to carry a FileName.
        /// </summary>
        private void FolderBackupAsPst_Complete(ref FOLDER folder, MAPI33.ENTRYID storeID, System.Xml.XmlNode catalogParent) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder, storeID, catalogParent }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.IMsgStore store;
            string tempPstPath;
            System.Xml.XmlNode knownFolder = catalogParent.SelectSingleNode(string.Format("//{0}[@ID='{1}']", folder.GetType().Name.ToLower(), folder.ID));
            // Example: a catalog with 7 elements of this type and no FileName on the match gives
            // ordinal 8. A match with FileName 000-000-003.pst reuses the ordinal parsed from
            // 000-000-003.
            if (knownFolder == null || knownFolder.Attributes["FileName"] == null)
                _g.FolderOrdinal = (catalogParent.SelectNodes(string.Format("//{0}", folder.GetType().Name.ToLower()))).Count + 1;
            else
                _g.FolderOrdinal = MAPIPlugin.Helpers.Global.GetOrdinalFromFormattedFileNameString(knownFolder.Attributes["FileName"].Value.Replace(".pst", ""));
            string templatePstPath = string.Format("{0}{1:000-000-000}.pst", _g.TemplatesDirectory, _g.FolderOrdinal);
            if (knownFolder == null || !System.IO.File.Exists(templatePstPath)) {
                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, string.Format("Creating template file for folder '{0}'...", folder.Name));
                try {
                    CreateTemplatePst(folder, storeID, templatePstPath);
                } catch {
                    if (System.IO.File.Exists(templatePstPath)) {
                        System.IO.File.Delete(templatePstPath);
                    }
                    throw;
                }
                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, string.Format("Template file for folder '{0}' created", folder.Name));
            }
            // If FolderSaveToPst throws, the assignment never happens, so the cleanup below
            // deletes the path built on this line. On success, tempPstPath holds the path that was
            // returned, and its file name is what gets written to the catalog.
            tempPstPath = string.Format("{0}{1:000-000-000}.pst", _g.FoldersDirectory, _g.FolderOrdinal);
            try {
                tempPstPath = FolderSaveToPst(ref folder, storeID, templatePstPath, tempPstPath);
            } catch {
                if (System.IO.File.Exists(templatePstPath)) {
                    try {
                        System.IO.File.Delete(templatePstPath);
                    } catch {
                        try {
                            System.Threading.Thread.Sleep(50);
                            System.IO.File.Delete(templatePstPath);
                        } catch {
                        }
                    }
                }
                if (System.IO.File.Exists(tempPstPath)) {
                    try {
                        System.IO.File.Delete(tempPstPath);
                    } catch {
                        try {
                            System.Threading.Thread.Sleep(50);
                            System.IO.File.Delete(tempPstPath);
                        } catch {
                        }
                    }
                }
                throw;
            }
            // The store is opened here only for the catalog update and is logged off before the
            // using block disposes it.
            store = StoreGet(storeID);
            using (store) {
                // Add or update folder node
                if (knownFolder != null)
                    UpdateFolderNode(folder, ref knownFolder);
                else
                    knownFolder = AddFolderNode(folder, catalogParent);
                // a new node never has one (FOLDER has no FileName field); a known one may lack it
                if (knownFolder.Attributes["FileName"] == null) {
                    MAPIPlugin.Helpers.Global.CreateAttribute(knownFolder, "FileName", System.IO.Path.GetFileName(tempPstPath));
                    // AddFolderNode does not set the dirty flag itself, so for a new node this
                    // line is what marks the catalog as changed.
                    _g.CatalogIsDirty = true;
                }
                LogoffStore(store, false);
            }
        }

        #endregion Methods refactored and split out of FolderBackupAsPst


        /// <summary>
        /// Turns every non-null public field of a struct into a PAIR holding the field's declared
        /// full type name. A byte[] becomes text through ArrayToString. Any other array is stored
        /// as "Name.Length" with its element count, for example Items holding 3 ints gives
        /// "Items.Length" = 3. Anything that is not a struct throws code 2.
        /// </summary>
        private System.Collections.ArrayList GetStructPropertiesNameValuePairs(object obj) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { obj }, System.Threading.Thread.CurrentThread.Name);
            System.Collections.ArrayList results = new System.Collections.ArrayList();
            if (!MAPIPlugin.Helpers.Global.IsStruct(obj)) {
                throw new MAPIPlugin.Helpers.MapiException(2, string.Format("Argument 'obj' is not of correct type.", new object[] { }));
            }
            foreach (System.Reflection.FieldInfo field in obj.GetType().GetFields()) {
                if (field.GetValue(obj) != null) {
                    PAIR result = new PAIR();
                    result.Type = field.FieldType.FullName;
                    if (field.FieldType.IsArray) {
                        if (field.FieldType == typeof(byte[])) {
                            result.Name = field.Name;
                            result.Value = MAPIPlugin.Helpers.Global.ArrayToString(field.GetValue(obj));
                        } else {
                            result.Name = string.Format("{0}.Length", field.Name);
                            result.Value = ((Array)field.GetValue(obj)).Length;
                        }
                    } else {
                        result.Name = field.Name;
                        result.Value = field.GetValue(obj);
                    }
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// Turns MAPI property values into PAIRs and leaves out any whose ValueGet result is null.
        /// Type is the runtime class name of the MAPI value, not a field type. The tag name
        /// ptagParentXfid is renamed to PR_PARENT_SOURCE_KEY, other tags keep their ToString name,
        /// and array values are turned into text.
        /// </summary>
        private System.Collections.ArrayList GetPRPropertiesNameValuePairs(MAPI33.MapiTypes.Value[] values) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { values }, System.Threading.Thread.CurrentThread.Name);
            System.Collections.ArrayList results = new System.Collections.ArrayList();
            object value = null;
            foreach (MAPI33.MapiTypes.Value val in values) {
                value = ValueGet(val);
                if (value != null) {
                    PAIR result = new PAIR();
                    result.Type = val.GetType().Name;
                    switch (val.PropTag.ToString()) {
                        case "ptagParentXfid":
                            result.Name = "PR_PARENT_SOURCE_KEY";
                            break;
                        default:
                            result.Name = val.PropTag.ToString();
                            break;
                    }
                    if (value.GetType().IsArray) {
                        result.Value = MAPIPlugin.Helpers.Global.ArrayToString(value);
                    } else {
                        result.Value = value;
                    }
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// The new element is appended to the document itself, so the document must not yet have a
        /// root element; XmlDocument throws if a second one is added.
        /// </summary>
        private void CreateStoreRootNode(STORE_TYPE storeType, System.Xml.XmlDocument owner) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { storeType, owner }, System.Threading.Thread.CurrentThread.Name);
            STORE store = GetSTOREbyType(storeType);
            System.Xml.XmlNode newNode = owner.CreateElement(store.GetType().Name.ToLower());
            owner.AppendChild(newNode);
            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(store);
            foreach (PAIR nvp in results) {
                MAPIPlugin.Helpers.Global.CreateAttribute(newNode, nvp.Name, nvp.Value);
            }
        }

        /// <summary>
        /// Only "mailbox" nodes are accepted. The new node is appended under the document's first
        /// child, so the root element must already exist as that child. FolderName is the last
        /// folder name of mailboxDirectory; Name and ID are copied from the selection node.
        /// </summary>
        private void AddMailboxNode(System.Xml.XmlNode mailboxInfo, System.Xml.XmlDocument owner, string mailboxDirectory) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { mailboxInfo, owner, mailboxDirectory }, System.Threading.Thread.CurrentThread.Name);
            if (mailboxInfo.Name != "mailbox") {
                throw new MAPIPlugin.Helpers.MapiException(2, string.Format("Property 'name' of argument 'mailboxInfo' has an unexpected node name: '{0}'", mailboxInfo.Name));
            }
            System.Xml.XmlNode newNode = owner.CreateElement("mailbox");
            owner.FirstChild.AppendChild(newNode);
            string pathSafeMailboxName = MAPIPlugin.Helpers.Global.PathGetLastFolderName(mailboxDirectory);
            MAPIPlugin.Helpers.Global.CreateAttribute(newNode, "FolderName", pathSafeMailboxName);
            MAPIPlugin.Helpers.Global.CreateAttribute(newNode, "Name", mailboxInfo.Attributes["Name"].Value);
            MAPIPlugin.Helpers.Global.CreateAttribute(newNode, "ID", mailboxInfo.Attributes["ID"].Value);
        }

        /// <summary>
        /// Compares each field's string form with the matching attribute. Only values that differ
        /// are rewritten, and missing attributes are added. Attributes with no matching field are
        /// left alone. The catalog is marked dirty only when something changed.
        /// </summary>
        private void UpdateMailboxRootNode(MAILBOX mailbox, ref System.Xml.XmlNode mailboxNode) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { mailbox, mailboxNode }, System.Threading.Thread.CurrentThread.Name);
            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(mailbox);
            foreach (PAIR nvp in results) {
                if (mailboxNode.Attributes[nvp.Name] != null) {
                    if (mailboxNode.Attributes[nvp.Name].Value != nvp.Value.ToString()) {
                        mailboxNode.Attributes[nvp.Name].Value = nvp.Value.ToString();
                        _g.CatalogIsDirty = true;
                    }
                } else {
                    MAPIPlugin.Helpers.Global.CreateAttribute(mailboxNode, nvp.Name, nvp.Value);
                    _g.CatalogIsDirty = true;
                }
            }
        }

        /// <summary>
        /// Like CreateStoreRootNode, this appends to the document itself and needs a document that
        /// has no root element yet.
        /// </summary>
        private System.Xml.XmlNode CreateMailboxRootNode(MAILBOX mailbox, System.Xml.XmlDocument owner) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { mailbox, owner }, System.Threading.Thread.CurrentThread.Name);
            System.Xml.XmlNode newNode = owner.CreateElement(mailbox.GetType().Name.ToLower());
            owner.AppendChild(newNode);
            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(mailbox);
            foreach (PAIR nvp in results) {
                MAPIPlugin.Helpers.Global.CreateAttribute(newNode, nvp.Name, nvp.Value);
            }
            return newNode;
        }

        /// <summary>
        /// Uses the same rules as UpdateMailboxRootNode, but it also sets SomethingBackedUp on
        /// every call, even when no attribute changed.
        /// </summary>
        private void UpdateFolderNode(FOLDER folder, ref System.Xml.XmlNode folderNode) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder, folderNode }, System.Threading.Thread.CurrentThread.Name);
            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(folder);
            foreach (PAIR nvp in results) {
                if (folderNode.Attributes[nvp.Name] != null) {
                    if (folderNode.Attributes[nvp.Name].Value != nvp.Value.ToString()) {
                        folderNode.Attributes[nvp.Name].Value = nvp.Value.ToString();
                        _g.CatalogIsDirty = true;
                    }
                } else {
                    MAPIPlugin.Helpers.Global.CreateAttribute(folderNode, nvp.Name, nvp.Value);
                    _g.CatalogIsDirty = true;
                }
            }
            _g.SomethingBackedUp = true;
        }

        /// <summary>
        /// Does not set CatalogIsDirty; the callers set it after adding the node.
        /// </summary>
        private System.Xml.XmlNode AddFolderNode(FOLDER folder, System.Xml.XmlNode parent) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder, parent }, System.Threading.Thread.CurrentThread.Name);
            System.Xml.XmlNode folderNode = parent.OwnerDocument.CreateElement(folder.GetType().Name.ToLower());
            parent.AppendChild(folderNode);
            
            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(folder);
            foreach (PAIR nvp in results) {
                MAPIPlugin.Helpers.Global.CreateAttribute(folderNode, nvp.Name, nvp.Value);
            }
            _g.SomethingBackedUp = true;
            return folderNode;
        }

        /// <summary>
        /// Writes a message element with the MESSAGE struct's fields as attributes. Under it goes a
        /// pr_props child holding one prop element per readable MAPI property, with Name and Type
        /// attributes and the value as text. The message is opened again by EID so its full
        /// property set can be read.
        /// </summary>
        private System.Xml.XmlNode AddMessageNode(MESSAGE message, System.Xml.XmlNode catalogParent) {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { message, catalogParent }, System.Threading.Thread.CurrentThread.Name);
            System.Xml.XmlNode messageNode = catalogParent.OwnerDocument.CreateElement(message.GetType().Name.ToLower());
            catalogParent.AppendChild(messageNode);

            System.Collections.ArrayList results = GetStructPropertiesNameValuePairs(message);
            foreach (PAIR nvp in results) {
                MAPIPlugin.Helpers.Global.CreateAttribute(messageNode, nvp.Name, nvp.Value);
            }

            #region get pr_props
            MAPI33.IMessage msg = MessageGet(message.EID);
            using (msg) {
                MAPI33.MapiTypes.Value[] msgProps;
                // A null tag array asks GetProps for all properties. ErrorsReturned only means
                // some properties could not be read, so the values that were returned are still
                // catalogued.
                MAPI33.Error hr = ((__MAPI33__INTERNALS__.MAPIProp)msg).GetProps(null, 0, out msgProps);
                if (hr != MAPI33.Error.Success) {
                    // certain properties might not be accessible, this may not necessarily be reason to stop
                    if (hr == MAPI33.Error.ErrorsReturned) {
                        GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[0], "Errors returned when loading message properties, not all properties accessible - Thread name: " + System.Threading.Thread.CurrentThread.Name);
                    } else {
                        throw new MAPIPlugin.Helpers.MapiException(7, string.Format("GetProps on object IMessage failed with hr={0}", hr));
                    }
                }
                System.Collections.ArrayList prpResults = GetPRPropertiesNameValuePairs(msgProps);

                System.Xml.XmlNode prpNode = catalogParent.OwnerDocument.CreateElement("pr_props");
                messageNode.AppendChild(prpNode);

                foreach (PAIR nvp in prpResults) {
                    // PR_HTML and PR_RTF_COMPRESSED get no prop element; every other pair gets one
                    // with its value in string form.
                    switch (nvp.Name) {
                        case "PR_HTML":
                        case "PR_RTF_COMPRESSED":
                            // Skip these two, over geek. Must be more performant way and need special ararys for the process
                            break;
                        default:
                            System.Xml.XmlNode prpPropNode = catalogParent.OwnerDocument.CreateElement("prop");
                            prpNode.AppendChild(prpPropNode);
                            MAPIPlugin.Helpers.Global.CreateAttribute(prpPropNode, "Name", nvp.Name);
                            MAPIPlugin.Helpers.Global.CreateAttribute(prpPropNode, "Type", nvp.Type);
                            prpPropNode.InnerText = nvp.Value.ToString();
                            break;
                    }
                }
            }
            // SomethingBackedUp is set only after the whole pr_props block is written, so a
            // GetProps failure that throws leaves the flag unchanged.
            _g.SomethingBackedUp = true;
            return messageNode;

            #endregion get pr_props

        }
        #endregion Private Methods and Properties
    }
}
