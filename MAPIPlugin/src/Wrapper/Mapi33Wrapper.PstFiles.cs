/*
 * Moves folder data between the current MAPI session and standalone PST files. Each method
 * temporarily adds a message service to the profile, configures it with a PST path and store name,
 * logs on again so that store can be reached, copies folders or messages, deletes the service and
 * then logs on once more. Shared state lives in _g: OutlookService is replaced on every add,
 * FolderOrdinal drives generated file and store names, and FoldersDirectory and Overwrite steer
 * placement and naming. A failed ConfigureMsgService or DeleteMsgService becomes a MapiException
 * with code 8 when a CallFailed (or, on delete, NotFound) result comes with ProfileExists
 * reporting false, and code 7 otherwise. The selection restore walks an XML folder tree
 * recursively. It restores checked nodes in full and only locates or rebuilds unchecked nodes as
 * parents for their children.
 */
using GarneVio.Client.Shared;
using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using MAPI33;
using MAPI33.MapiTypes;
using MAPIPlugin.Helpers;
using __MAPI33__INTERNALS__;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;

namespace MAPIPlugin.Wrapper
{
    #region MAPI Wrapper API

    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region helper methods

        /// <summary>
        /// Load a specified folder from pst file and save it to backup.
        /// </summary>
        /// <param name="newParentFolder">A folder object in new store that is the parent of folder to be saved.</param>
        /// <param name="filePath">File path(fully qualified)</param>	
        /// <param name="name">Name of the folder</param>
        /// <param name="messagesOnly">Save message(s) only or folders and message(s).</param>	
        /// <param name="clear">Clear an existing folder before copying its contents.</param>	
        private void FolderLoadFromPst(MAPI33.IMAPIFolder newParentFolder, string filePath, string name, bool messagesOnly, bool clear)
        {
            // Declared outside the try so the outer finally can reach it. In messages-only mode it
            // aliases newSubtreeFolder, which its using block already disposes, so the finally
            // skips it then.
            MAPI33.IMAPIFolder folder = null;

            // Records every argument at FULL diagnostics level, tagged with the current thread's
            // name.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { newParentFolder, filePath, name, messagesOnly, clear }, Thread.CurrentThread.Name);

            try
            {
                // A missing source PST is reported with code 19 before the profile is touched, so
                // there is nothing to undo.
                if (!File.Exists(filePath))
                {
                    throw new MapiException(19, String.Format("Required file can not be found: '{0}'", filePath));
                }

                // The name without its extension becomes the store display name. For example, a
                // path ending in "archive.pst" yields "archive".
                string fileName = Path.GetFileNameWithoutExtension(filePath);

                //Add our transport to the profile
                _g.OutlookService = ProfileAddService(_g.OutlookService.Type);

                // Taken from the freshly added service; the inner finally disposes it however the
                // copy ends.
                IMsgServiceAdmin serviceAdmin = (IMsgServiceAdmin)_g.OutlookService.Owner;

                try
                {
                    // The PST already exists, so only its path and display name are configured,
                    // unlike the creation overloads below.
                    MapiTypes.Value[] values = 
					{
						new MapiTypes.MapiString(CONSTS.PR_PATH, filePath),
						new MapiTypes.MapiString(CONSTS.PR_STORE_NAME, fileName)
					};

                    // Passes a zero UI handle and no flags. The result is cast to Error so
                    // specific failure values can be told apart.
                    Error hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).ConfigureMsgService(_g.OutlookService.ID, IntPtr.Zero, 0, values);
                    if (hr != Error.Success)
                    {
                        // Only CallFailed prompts the profile check. If the profile is gone the
                        // caller gets code 8, otherwise code 7, the same as for any other
                        // non-success result.
                        if (hr == Error.CallFailed)
                        {
                            if (!ProfileExists())
                            {
                                throw new MapiException(8, "Profile deleted by user");
                            }
                            else
                            {
                                throw new MapiException(7,
                                    String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                            }
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }

                    // The session must be re-established for the newly configured service to be
                    // visible. PrivateStoreGet and GetStoreSubtreeFolder are then called to get
                    // the folder that acts as the copy source.
                    Relogon();

                    //Get store
                    MAILBOX oldStore = PrivateStoreGet();

                    //Open the subtree folder in the new store
                    MAPI33.IMAPIFolder newSubtreeFolder = GetStoreSubtreeFolder(oldStore.EID);

                    // Disposes the subtree folder at the end of the block; in messages-only mode
                    // this also releases what folder points to.
                    using (newSubtreeFolder)
                    {

                        // In messages-only mode the subtree root itself is the source; otherwise
                        // the folder called name is looked up beneath it.
                        if (messagesOnly)
                        {
                            folder = newSubtreeFolder;
                        }
                        else
                        {
                            folder = FolderLookUp(name, newSubtreeFolder);
                        }

                        // Overwrite the folder(discard existing) or copy to new folder with automatically generated name
                        if (!_g.Overwrite)
                        {
                            // When Overwrite is off, the folder name is replaced before any
                            // existence check, and every later step uses the replacement.
                            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Getting new name for folder(original is '{0}')...", name));

                            // FolderGetNewName is evaluated against newParentFolder, the
                            // destination, not the PST side.
                            name = FolderGetNewName(name, newParentFolder);

                            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("New folder name: '{0}'", name));
                        }

                        RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Checking existence of folder '{0}'...", name));
                        // Existence in the destination decides between building a new folder and
                        // merging into the one that is already there.
                        if (!FolderExists(name, newParentFolder))
                        {
                            if (!messagesOnly)
                            {
                                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' not found, copying(complete)...", name));

                                // Full mode with no existing target: the whole source folder is
                                // copied under newParentFolder with the chosen name.
                                FolderCopy(folder, newParentFolder, name);

                                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Folder '{0}' copied(complete)", name));
                            }
                            else
                            {
                                // Messages-only mode with no existing target: an empty folder is
                                // created first, then only messages are copied into it.
                                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' not found, creating...", name));

                                //Add new folder to parent
                                MAPI33.IMAPIFolder newFolder = FolderAdd(name, newParentFolder, true);

                                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Folder '{0}' created", name));

                                // The created folder is disposed once its messages are in.
                                using (newFolder)
                                {
                                    RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Copying message(s) to folder '{0}'...", name));

                                    // Copies messages from the PST subtree root into the newly
                                    // created folder.
                                    FolderCopyMessages(folder, newFolder);

                                    RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Message(s) copied to folder '{0}'", name));
                                }
                            }
                        }
                        else
                        {
                            // Clearing applies only when the target already exists; the folder is
                            // emptied by name under newParentFolder before any copy.
                            if (clear)
                            {
                                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' found, clearing...", name));

                                FolderClear(name, newParentFolder);

                                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Folder '{0}' cleared, copying contents...", name));
                            }
                            else
                            {
                                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' found, copying contents...", name));
                            }
                            // The merge path differs by mode, so the existing folder is either
                            // overlaid in full or only receives messages.
                            if (!messagesOnly)
                            {
                                // In full mode the source's contents go into newParentFolder
                                // itself, not into the folder found by name.
                                FolderCopyContents(folder, newParentFolder);
                            }
                            else
                            {
                                // In messages-only mode the existing target is looked up by name
                                // again and receives the messages directly.
                                IMAPIFolder newFolder = FolderLookUp(name, newParentFolder);
                                using (newFolder)
                                {
                                    FolderCopyMessages(folder, newFolder);
                                }
                            }

                            // One success event covers both merge branches.
                            RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Contents of folder '{0}' copied", name));
                        }
                    }

                    // Removes the temporary service so the profile no longer includes the PST
                    // store.
                    hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).DeleteMsgService(_g.OutlookService.ID);
                    if (hr != Error.Success)
                    {
                        // On delete, NotFound as well as CallFailed prompts the profile check,
                        // because a profile removed elsewhere can take the service with it.
                        if (hr == Error.CallFailed || hr == Error.NotFound)
                        {
                            if (!ProfileExists())
                            {
                                throw new MapiException(8, "Profile deleted by user");
                            }
                            else
                            {
                                throw new MapiException(7,
                                    String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                            }
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                }
                finally
                {
                    // Releases the admin object obtained from the service owner, whether or not
                    // configuration or copy succeeded.
                    if (serviceAdmin != null)
                    {
                        serviceAdmin.Dispose();
                    }
                }

                // The second logon follows the service removal, so the session picks up the
                // profile without the PST store.
                Relogon();
            }
            finally
            {
                // Only a folder obtained from FolderLookUp is disposed here; in messages-only mode
                // folder is the subtree folder already released by its using block.
                if (!messagesOnly)
                {
                    if (folder != null)
                    {
                        folder.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Save a specified folder into a single pst file.
        /// </summary>
        /// <param name="folder">Folder object to be saved into pst.</param>
        /// <param name="storeID">ID of the store that contains the folder.</param>
        /// <returns>String object who contains the name of the new pst phsical file.</returns>
        private string FolderSaveToPst(FOLDER folder, ENTRYID storeID)
        {
            // Delegates with messagesOnly false, so subfolders travel with their messages, and
            // returns the generated path.
            return FolderSaveToPst(ref folder, storeID, false);
        }

        /// <summary>
        /// Save a specified folder into a single pst file.
        /// </summary>
        /// <param name="folder">Folder object to be saved into pst.</param>
        /// <param name="storeID">ID of the store that contains the folder.</param>
        /// <param name="messagesOnly">Save messages only or save also subfolders and messages.</param>
        /// <returns>String object who contains the name of the new pst phsical file.</returns>
        private string FolderSaveToPst(ref FOLDER folder, ENTRYID storeID, bool messagesOnly)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { folder, storeID, messagesOnly }, Thread.CurrentThread.Name);

            //Generate file name
            string filePath = String.Format("{0}{1:000-000-000}.pst", _g.FoldersDirectory, _g.FolderOrdinal);

            // An existing file is never reused. Code 19 is raised before the profile is changed.
            if (File.Exists(filePath))
            {
                throw new MapiException(19, String.Format("Error when saving folder to pst file. The file '{0}' already exists", filePath));
            }

            //Add our transport to the profile
            _g.OutlookService = ProfileAddService(_g.OutlookService.Type);

            // Disposed in the outer finally; the inner try/finally around the copy guarantees the
            // service deletion attempt.
            IMsgServiceAdmin serviceAdmin = (IMsgServiceAdmin)_g.OutlookService.Owner;
            try
            {
                //Setup configuration data specific to our transports needs
                string displayName = String.Format("{0:000-000-000}", _g.FolderOrdinal);
                MapiTypes.Value[] values = 
                {
                    new MapiTypes.MapiString(CONSTS.PR_PATH,							filePath),
                    new MapiTypes.MapiInt32(CONSTS.PR_MDB_PROVIDER,						int.MinValue),
                    new MapiTypes.MapiString(CONSTS.PR_STORE_NAME,						displayName),
                    new MapiTypes.MapiString(CONSTS.PR_COPYRIGHT,						Global.MakeCopyright()),
                    new MapiTypes.MapiString(CONSTS.PR_PST_ENCRYPTION,					String.Empty),
                    new MapiTypes.MapiString(CONSTS.PR_SECURE_PST_PASSWORD,				String.Empty),
                    new MapiTypes.MapiBoolean(CONSTS.PR_INTERNET_ENCODING,				true)
                };

                // Same zero UI handle and flags, and the same result handling, as every other
                // configure call in this class.
                Error hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).ConfigureMsgService(_g.OutlookService.ID, IntPtr.Zero, 0, values);
                if (hr != Error.Success)
                {
                    if (hr == Error.CallFailed)
                    {
                        if (!ProfileExists())
                        {
                            throw new MapiException(8, "Profile deleted by user");
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                    else
                    {
                        throw new MapiException(7,
                            String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                    }
                }

                // Everything after a successful configure sits in this try, so the service is
                // deleted even when the copy throws.
                try
                {

                    // The path is stored on the service before relogging on, so it is already set
                    // when the new store is opened.
                    _g.OutlookService.PstFilePath = filePath;

                    // Logs on again so the new PST store can be opened.
                    Relogon();

                    //Get store
                    MAILBOX newStore = PrivateStoreGet();

                    //Open the subtree folder in the new store
                    MAPI33.IMAPIFolder newSubtreeFolder = GetStoreSubtreeFolder(newStore.EID, true);

                    // The PST root is the destination here, the opposite of the load method, where
                    // it is the source.
                    using (newSubtreeFolder)
                    {

                        // Opens the source store by its ID. LogoffStore in the inner finally runs
                        // before the using disposes it.
                        IMsgStore store = StoreGet(storeID);

                        using (store)
                        {
                            try
                            {
                                // Messages-only mode copies just the folder's messages into the
                                // PST root; otherwise FolderCopy with true copies the folder
                                // itself.
                                if (messagesOnly)
                                {
                                    FolderCopyMessages(folder.EID, newSubtreeFolder);
                                }
                                else
                                {
                                    FolderCopy(folder.EID, newSubtreeFolder, true);
                                }
                            }
                            finally
                            {
                                // Logs off the source store whether or not the copy succeeded,
                                // with false as the second argument.
                                LogoffStore(store, false);
                            }
                        }
                    }
                }
                finally
                {
                    // Delete the provider
                    hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).DeleteMsgService(_g.OutlookService.ID);
                    // Because this check runs in a finally, an exception thrown here replaces any
                    // exception already propagating from the copy.
                    if (hr != Error.Success)
                    {
                        if (hr == Error.CallFailed || hr == Error.NotFound)
                        {
                            if (!ProfileExists())
                            {
                                throw new MapiException(8, "Profile deleted by user");
                            }
                            else
                            {
                                throw new MapiException(7,
                                    String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                            }
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                }
            }
            finally
            {
                // Releases the admin object regardless of outcome.
                if (serviceAdmin != null)
                {
                    serviceAdmin.Dispose();
                }
            }

            // Logs on again after the service is gone so the session matches the profile.
            Relogon();

            // The path and size are recorded on the caller's FOLDER only after the PST service has
            // been removed. The size is read from disk as the file's length in bytes.
            folder.PstFilePath = filePath;
            folder.PstFileSize = (new FileInfo(filePath)).Length;

            return filePath;
        }

        /// <summary>
        /// Save a specified folder into a single pst file using a template pst file as the source.
        /// </summary>
        /// <param name="folder">Folder object to be saved into pst.</param>
        /// <param name="storeID">ID of the store that contains the folder.</param>
        /// <param name="templateFilePath">Fully qualified path of the Template pst file.</param>
        /// <param name="filePath">Fully qualified path of the new pst file.</param>
        /// <returns>String object who contains the name of the new pst phsical file.</returns>
        private string FolderSaveToPst(ref FOLDER folder, ENTRYID storeID, string templateFilePath, string filePath)
        {
            // Delegates with messagesOnly false and passes the same target path through.
            return FolderSaveToPst(ref folder, storeID, templateFilePath, false, filePath);
        }

        /// <summary>
        /// Save a specified folder into a single pst file using a template pst file as the source.
        /// </summary>
        /// <param name="folder">Folder object to be saved into pst.</param>
        /// <param name="storeID">ID of the store that contains the folder.</param>
        /// <param name="templateFilePath">Fully qualified path of the Template pst file.</param>
        /// <param name="messagesOnly">Save messages only or save also subfolders and messages.</param>
        /// <param name="filePath">Fully qualified path of the new pst file.</param>
        /// <returns>String object who contains the name of the new pst phsical file.</returns>
        private string FolderSaveToPst(ref FOLDER folder, ENTRYID storeID, string templateFilePath, bool messagesOnly, string filePath)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { folder, storeID, templateFilePath, messagesOnly }, Thread.CurrentThread.Name);

            // Both checks come before File.Copy. The target must be new (code 19) and the template
            // must exist (code 2, an argument error).
            if (File.Exists(filePath))
            {
                throw new MapiException(19, String.Format("Error when saving folder to pst file. The file '{0}' already exists", filePath));
            }

            if (!File.Exists(templateFilePath))
            {
                throw new MapiException(2, String.Format("The value '{0}' of the argument 'templateFilePath' specified a template file that does not exist.", templateFilePath));
            }

            // Reports which template feeds which folder, by folder name.
            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Using template file '{0}' for folder '{1}'", templateFilePath, folder.Name));

            // The target starts as a byte copy of the template, so like the load method it only
            // needs a path and store name, not the creation properties.
            File.Copy(templateFilePath, filePath);

            // Store name uses the same ordinal grouping as the generated file names, for example 5
            // gives "000-000-005".
            string displayName = String.Format("{0:000-000-000}", _g.FolderOrdinal);

            //Add our transport to the profile
            _g.OutlookService = ProfileAddService(_g.OutlookService.Type);

            IMsgServiceAdmin serviceAdmin = (IMsgServiceAdmin)_g.OutlookService.Owner;
            try
            {
                // Two properties only, because the copied file is already a PST.
                MapiTypes.Value[] values = 
                {
                    new MapiTypes.MapiString(CONSTS.PR_PATH,							filePath),
                    new MapiTypes.MapiString(CONSTS.PR_STORE_NAME,						displayName)
                };

                // Uses the same result handling as the other configure calls.
                Error hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).ConfigureMsgService(_g.OutlookService.ID, IntPtr.Zero, 0, values);
                if (hr != Error.Success)
                {
                    if (hr == Error.CallFailed)
                    {
                        if (!ProfileExists())
                        {
                            throw new MapiException(8, "Profile deleted by user");
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                    else
                    {
                        throw new MapiException(7,
                            String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                    }
                }

                // Wraps the copy so the service deletion attempt always runs.
                try
                {

                    // Recorded before relogging on, as in the non-template overload.
                    _g.OutlookService.PstFilePath = filePath;

                    // Relogs on so the copied PST's store becomes reachable.
                    Relogon();

                    //Get store
                    MAILBOX newStore = PrivateStoreGet();

                    //Open the subtree folder in the new store
                    MAPI33.IMAPIFolder newSubtreeFolder = GetStoreSubtreeFolder(newStore.EID, true);

                    // Disposes the PST root folder after the copy.
                    using (newSubtreeFolder)
                    {

                        // Source store opened by ID; it is logged off in the finally and then
                        // disposed by the using.
                        IMsgStore store = StoreGet(storeID);

                        using (store)
                        {
                            try
                            {
                                // Messages-only mode copies messages into the PST root. Otherwise
                                // FolderCopyContents is used where the non-template overload uses
                                // FolderCopy.
                                if (messagesOnly)
                                {
                                    FolderCopyMessages(folder.EID, newSubtreeFolder);
                                }
                                else
                                {
                                    FolderCopyContents(folder.EID, newSubtreeFolder);
                                }
                            }
                            finally
                            {
                                // Guards LogoffStore against a null store before logging off.
                                if (store != null)
                                {
                                    LogoffStore(store, false);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Delete the provider
                    hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).DeleteMsgService(_g.OutlookService.ID);
                    // Thrown from a finally, so this result also overrides any copy exception.
                    if (hr != Error.Success)
                    {
                        if (hr == Error.CallFailed || hr == Error.NotFound)
                        {
                            if (!ProfileExists())
                            {
                                throw new MapiException(8, "Profile deleted by user");
                            }
                            else
                            {
                                throw new MapiException(7,
                                    String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                            }
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                }
            }
            finally
            {
                // Releases the admin object in every outcome.
                if (serviceAdmin != null)
                {
                    serviceAdmin.Dispose();
                }
            }

            // Logs on again after the service removal.
            Relogon();

            // Size is measured after the store is detached, covering the template bytes plus
            // whatever was copied in.
            folder.PstFilePath = filePath;
            folder.PstFileSize = (new FileInfo(filePath)).Length;

            return filePath;
        }

        /// <summary>
        /// Creates a template pst file to be used when copying folders from the original source.
        /// </summary>
        private void CreateTemplatePst(FOLDER folder, ENTRYID storeID, string templateFilePath)
        {
            // Logs the folder, store and template path arguments.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { folder, storeID, templateFilePath }, Thread.CurrentThread.Name);

            //Let's make sure the file requested for saving the template does not already exist
            if (File.Exists(templateFilePath))
            {
                // The template path must be new; a clash is reported as an argument error (code
                // 2).
                throw new MapiException(2, String.Format("Argument 'templateFilePath' with value '{0}' specified a file that already exists", templateFilePath));
            }

            //Get the filename component from the filepath
            string fileName = Path.GetFileNameWithoutExtension(templateFilePath);

            //Add our transport to the profile
            _g.OutlookService = ProfileAddService(_g.OutlookService.Type);

            // Disposed in the outer finally; unlike the save overloads, the service deletion here
            // runs only on the success path.
            IMsgServiceAdmin serviceAdmin = (IMsgServiceAdmin)_g.OutlookService.Owner;

            try
            {
                // Same creation properties as the fresh-file overload, except the store name comes
                // from the template file name without extension.
                MapiTypes.Value[] values = 
                {
                    new MapiTypes.MapiString(CONSTS.PR_PATH,							templateFilePath),
                    new MapiTypes.MapiInt32(CONSTS.PR_MDB_PROVIDER,						int.MinValue),
                    new MapiTypes.MapiString(CONSTS.PR_STORE_NAME,						fileName),
                    new MapiTypes.MapiString(CONSTS.PR_COPYRIGHT,						Global.MakeCopyright()),
                    new MapiTypes.MapiString(CONSTS.PR_PST_ENCRYPTION,					String.Empty),
                    new MapiTypes.MapiString(CONSTS.PR_SECURE_PST_PASSWORD,				String.Empty),
                    new MapiTypes.MapiBoolean(CONSTS.PR_INTERNET_ENCODING,				true)
                };

                Error hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).ConfigureMsgService(_g.OutlookService.ID, IntPtr.Zero, 0, values);
                if (hr != Error.Success)
                {
                    if (hr == Error.CallFailed)
                    {
                        if (!ProfileExists())
                        {
                            throw new MapiException(8, "Profile deleted by user");
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                    else
                    {
                        throw new MapiException(7,
                            String.Format("ConfigureMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                    }
                }

                // Logs on again so the newly created template store can be opened.
                Relogon();

                //Get store
                MAILBOX newStore = PrivateStoreGet();

                //Open the subtree folder in the new store
                MAPI33.IMAPIFolder newSubtreeFolder = GetStoreSubtreeFolder(newStore.EID, true);

                // Only the folder shell is added; no messages or subfolders are copied here.
                using (newSubtreeFolder)
                {

                    // Opens the source store by its ID; it is needed so FolderAdd can read the
                    // folder identified by folder.EID.
                    IMsgStore store = StoreGet(storeID);

                    // FolderAdd receives !folder.IsSystem as its third argument, so a system
                    // folder is added with false and any other folder with true.
                    using (store)
                    {
                        //Add new folder to parent
                        FolderAdd(folder.EID, newSubtreeFolder, !folder.IsSystem);

                        // Logs off the source before the using disposes it.
                        LogoffStore(store, false);
                    }
                }

                // Delete the provider
                hr = (Error)((MsgServiceAdmin)_g.OutlookService.Owner).DeleteMsgService(_g.OutlookService.ID);
                // Delete errors are classified exactly as in the other methods.
                if (hr != Error.Success)
                {
                    if (hr == Error.CallFailed || hr == Error.NotFound)
                    {
                        if (!ProfileExists())
                        {
                            throw new MapiException(8, "Profile deleted by user");
                        }
                        else
                        {
                            throw new MapiException(7,
                                String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                        }
                    }
                    else
                    {
                        throw new MapiException(7,
                            String.Format("DeleteMsgService on object {0} failed with hr={1}", "IMsgServiceAdmin", hr));
                    }
                }

            }
            finally
            {
                // Releases the admin object in every outcome.
                if (serviceAdmin != null)
                {
                    serviceAdmin.Dispose();
                }
            }

            // Final logon after the service has been removed.
            Relogon();
        }

        /// <summary>
        /// Restore a specific folder as temporary pst file.
        /// </summary>
        /// <param name="parent"><see cref="MAPI33.IMAPIFolder"/> object that represents the parent folder of the child being restored.</param>
        /// <param name="folderInfo">XmlNode containing information about the path to be processed.</param>
        private void FolderRestoreAsPst_Selection(MAPI33.IMAPIFolder parent, XmlNode folderInfo)
        {
            // Logs the parent folder and XML node at FULL level.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { parent, folderInfo }, Thread.CurrentThread.Name);

            // Checked, Name and, for unchecked nodes, ID must all be present. Boolean.Parse
            // accepts only "true" or "false" (case-insensitive) and throws a FormatException on
            // anything else.
            bool isSelected = Boolean.Parse(folderInfo.Attributes["Checked"].Value);
            string name = folderInfo.Attributes["Name"].Value;

            // A checked node is restored whole along with its subtree, and the method returns at
            // once, so its child nodes are never visited one by one.
            if (isSelected)
            {
                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, "Restoring folder '#NAME#'...", OBJECT_TYPE.MAPI_PST_FOLDER, name);
                long revision = FolderRestoreAsPst_Complete(parent, folderInfo);
                // The success event carries the revision returned by the complete restore.
                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, "Folder '#NAME#' restored", OBJECT_TYPE.MAPI_PST_FOLDER, ACTION_TYPE.RESTORED, name, revision);
                return;
            }

            // An unchecked node is not restored itself. Its ID is used to find the existing folder
            // so checked descendants have a parent to restore into.
            ENTRYID parentEntryID = ENTRYID.Create(folderInfo.Attributes["ID"].Value);

            RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Looking for folder '{0}'...", name), true);

            // Starts as null and is filled either by FolderGet or by FolderAdd below, before the
            // using block.
            IMAPIFolder folder = null;
            bool recreate = false;
            try
            {
                // FolderGet is called with the parent folder alongside the parsed entry ID.
                folder = FolderGet(parentEntryID, parent);
                // A folder found in place is reused as is; a moved folder is treated like a
                // missing one.
                if (!IsFolderMoved(folder, parent))
                {
                    RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' found at original location, proceeding...", name), true);
                }
                else
                {
                    // The moved folder is disposed at once because folder is reassigned by
                    // FolderAdd below.
                    folder.Dispose();
                    RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' found but not at original location(moved), recreating...", name), true);
                    recreate = true;
                }
            }
            catch (MapiException ex)
            {
                // Logs the caught exception's message and stack trace before deciding whether to
                // rethrow.
                DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.FULL, new object[] { }, Thread.CurrentThread.Name, ex.Message, ex.StackTrace);

                // Only code 20 is taken as "not found" and leads to recreation; every other
                // MapiException propagates unchanged.
                if (ex.Code != 20)
                {
                    throw;
                }

                RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Folder '{0}' can not be found, recreating...", name), true);
                recreate = true;
            }

            if (recreate)
            {
                // Folder properties are rebuilt from the XML node so the recreated folder carries
                // the recorded values.
                MAPI33.MapiTypes.Value[] properties = ValueArrayFromXmlNodes(folderInfo);

                // Creates the replacement under the current parent with those properties and three
                // true flags.
                folder = FolderAdd(name, parent, properties, true, true, true);
                RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Folder '{0}' recreated", name));
            }

            // Disposes whichever folder was found or created once all its children are processed.
            using (folder)
            {
                // Only direct "folder" child elements are visited. Each one is decided
                // independently by the recursive call, so checked and unchecked nodes can be mixed
                // at any depth.
                foreach (XmlNode innerFolderInfo in folderInfo.SelectNodes("folder"))
                {
                    FolderRestoreAsPst_Selection(folder, innerFolderInfo);
                }
            }
        }

        #endregion helper methods
    }

    #endregion
}
