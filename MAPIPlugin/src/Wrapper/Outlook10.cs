/*
 * Walks MAPI folder hierarchies to build FOLDER descriptions with recursive sizes, tears down the
 * wrapper's MAPI state, and declares the nested data types and an event-args class. Starting from
 * an IMAPIFolder, SubfoldersEnumerate jumps to the root named by its IPM subtree entry ID and
 * lists that root's direct children, opening each child to read its properties. For any child with
 * subfolders, SubfoldersGetSize recurses through all descendants and adds their extended message
 * sizes. Both walkers page table rows the same way and open every nested folder inside a using
 * block. Disposal runs a fixed cleanup order and rethrows a deferred count failure at the end,
 * while the public Dispose only logs whatever is thrown. ObjectEventArgs is filled once through
 * several constructor overloads that all end in one initializer.
 */
namespace MAPIPlugin.Wrapper
{
     using System;  //  .NET
     using System.Collections;  //  .NET
     using System.DirectoryServices;  //  .NET
     using System.IO;  //  .NET
     using System.Text;  //  .NET
     using System.Text.RegularExpressions;  //  .NET
     using System.Threading;  //  .NET
     using System.Xml;  //  .NET
     using Microsoft.Win32;  //  .NET
     using MAPI33;  //  MAPILab 3.3

     using GarneVio.Interfaces;
     using RESOURCES = GarneVio.Resources;
     using Diag = GarneVio.Diagnostics.Interfaces;
     using MAPIPlugin.Helpers;

     public sealed partial class Mapi33Wrapper : IMapi
     {
          /// <summary>
          /// Returns the summed PR_MESSAGE_SIZE_EXTENDED of every folder below the given one, at
          /// any depth, excluding the given folder's own size; it recurses once per level of
          /// nesting. Example: children of 40 and 60 bytes, where the 60-byte child holds a 25-byte
          /// grandchild, give 40 + 60 + 25 = 125.
          /// </summary>
          private long SubfoldersGetSize(IMAPIFolder folder)
          {
               // Every method here opens by logging its arguments and the current thread name at
               // Verbose level.
               Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder }, Thread.CurrentThread.Name);
               object val;
               long size = 0;
               string name;
               val = this.FolderPropertyGet(folder, Tags.PR_DISPLAY_NAME);
               name = (string)val;
               // The using block releases the table on every exit, including the MapiExceptions
               // thrown below.
               using (IMAPITable table = this.GetTable(folder))
               {
                    Error hr;
                    int rows_cnt;
                    hr = table.GetRowCount(out rows_cnt);
                    if (hr != Error.Success)
                         throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
                    // An empty table skips all work and the method returns 0.
                    if (rows_cnt != 0)
                    {
                         Tags[] col_tags;
                         MapiTypes.Value[,] rows;

                         // Only the entry ID and display name are requested per row; values are
                         // later found by tag through GetValueByTag, not by column position.
                         col_tags = new Tags[2] { Tags.PR_ENTRYID, Tags.PR_DISPLAY_NAME };
                         hr = table.SetColumns(col_tags, IMAPITable.FLAGS.None);
                         if (hr != Error.Success)
                              throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("SetColumns on object IMAPITable failed with hr={0}", hr));
                         // The first QueryRows asks for every row, but fewer may come back, which
                         // the refill check inside the loop handles.
                         hr = table.QueryRows(rows_cnt, IMAPITable.FLAGS.None, out rows);
                         if (hr != Error.Success)
                              throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                         // n_rows counts rows still unread and row indexes into the current batch,
                         // while res counts all rows processed, so the loop ends after exactly
                         // rows_cnt rows whatever the batch sizes.
                         int n_rows = rows_cnt;
                         int row = 0;
                         for (int res = 0; res < rows_cnt; res++)
                         {
                              // When the current batch is used up, the remaining rows are fetched.
                              // Example: rows_cnt 10 and a first batch of 4: after four passes row
                              // is 4 and n_rows is 6, so six more rows are requested and row
                              // restarts at 0.
                              if (row == rows.GetLength(0))
                              {
                                   hr = table.QueryRows(n_rows, IMAPITable.FLAGS.None, out rows);
                                   if (hr != Error.Success)
                                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                                   row = 0;
                              }
                              MapiTypes.Value[] values = this.MakeValues(rows, row);

                              val = this.GetValueByTag(Tags.PR_ENTRYID, values);
                              // The row's entry ID bytes are wrapped so FolderGet can open the
                              // child relative to its parent folder.
                              ENTRYID eid = ENTRYID.Create((byte[])val);

                              val = this.GetValueByTag(Tags.PR_DISPLAY_NAME, values);
                              name = (string)val;

                              IMAPIFolder nested_folder = this.FolderGet(eid, folder);
                              using (nested_folder)
                              {
                                   // The child's own size is added before any of its descendants
                                   // are visited.
                                   val = this.FolderPropertyGet(nested_folder, Tags.PR_MESSAGE_SIZE_EXTENDED);
                                   size += Convert.ToInt64(val);

                                   val = this.FolderPropertyGet(nested_folder, Tags.PR_SUBFOLDERS);
                                   // Recursion happens only when the child reports PR_SUBFOLDERS
                                   // as true, which stops descent at leaf folders.
                                   if (Convert.ToBoolean(val))
                                   {
                                        size += this.SubfoldersGetSize(nested_folder);
                                   }
                              }
                              // Advancing row and shrinking n_rows together keeps the next refill
                              // request equal to the rows not yet read.
                              row += 1;
                              n_rows -= 1;
                         }
                    }
               }
               return size;
          }

          /// <summary>
          /// Lists the children of the IPM subtree root named by the given folder's
          /// PR_IPM_SUBTREE_ENTRYID, not the given folder's own children. If the folder reports no
          /// subfolders, it logs that and returns an empty array without opening anything.
          /// </summary>
          private FOLDER[] SubfoldersEnumerate(IMAPIFolder folder)
          {
               Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder }, Thread.CurrentThread.Name);
               object val;
               bool has_subfolders;
               ENTRYID eid;

               val = this.FolderPropertyGet(folder, Tags.PR_SUBFOLDERS);
               has_subfolders = Convert.ToBoolean(val);
               if (!has_subfolders)
               {
                    this.PrintLine("no (sub)folders", "SubfoldersEnumerate");
                    return new FOLDER[0];
               }
               val = this.FolderPropertyGet(folder, Tags.PR_IPM_SUBTREE_ENTRYID);
               eid = ENTRYID.Create((byte[])val);
               // The subtree root is wrapped as a FOLDER tied to the given folder so the FOLDER
               // overload can reopen it through that parent; the root object is released after
               // that overload returns.
               using (IMAPIFolder _folder = this.FolderGet(eid))
               {
                    FOLDER _item = this.GetFOLDERfromIMAPIFolder(folder, _folder);
                    return this.SubfoldersEnumerate(_item);
               }
          }

          /// <summary>
          /// Builds one FOLDER per direct child of the given item and returns them in table order.
          /// Each child's Size is its own extended message size plus every descendant's; Messages
          /// and Folders stay empty arrays, so deeper levels are listed only by calling again on a
          /// returned item. item.Parent must be an open container that holds item.EID.
          /// </summary>
          private FOLDER[] SubfoldersEnumerate(FOLDER item)
          {
               Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { item }, Thread.CurrentThread.Name);
               MAPI.TYPE type;
               Error hr;
               ArrayList list;
               IUnknown unknown;

               type = 0;
               unknown = null;
               // BestAccess requests the highest access granted; type and unknown are filled in by
               // OpenEntry.
               hr = item.Parent.OpenEntry(item.EID, IMAPIFolder.IID, IMAPIContainer.FLAGS.BestAccess, ref type, ref unknown);
               if (hr != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("OpenEntry on IMAPIFolder failed with hr={0}", hr));
               // Any object type other than a folder is rejected before the cast below.
               if (type != MAPI.TYPE.Folder)
                    throw new MapiException(MapiErrorCodes.FOLDERERROR, "Not a folder");

               list = new ArrayList();
               using (IMAPIFolder folder = (IMAPIFolder)unknown)
               {
                    IMAPITable table = this.GetTable(folder);
                    // The try/finally releases the opened entry on every path out, including the
                    // early empty return and any thrown MapiException.
                    try
                    {
                         using (table)
                         {
                              int rows_cnt = 0;

                              hr = table.GetRowCount(out rows_cnt);
                              if (hr != Error.Success)
                                   throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
                              // A child-less table gives an empty array rather than null, matching
                              // the no-subfolders case of the other overload.
                              if (rows_cnt == 0)
                                   return new FOLDER[0];
                              hr = table.QueryRows(rows_cnt, IMAPITable.FLAGS.None, out MapiTypes.Value[,] rows);
                              if (hr != Error.Success)
                                   throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));

                              object val = null;
                              int n_rows = rows_cnt;
                              int row = 0;
                              for (int res = 0; res < rows_cnt; res++)
                              {
                                   // Same batch refill as in SubfoldersGetSize: a short QueryRows
                                   // result is topped up with the n_rows rows still unread.
                                   if (row == rows.GetLength(0))
                                   {
                                        hr = table.QueryRows(n_rows, IMAPITable.FLAGS.None, out rows);
                                        if (hr != Error.Success)
                                             throw new MapiException(MapiErrorCodes.MAPICALLFAILED, string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                                        row = 0;
                                   }
                                   MapiTypes.Value[] values = this.MakeValues(rows, row);
                                   // default(FOLDER) leaves Size at 0, the flags false and strings
                                   // null; Folders is set to an empty array so callers can iterate
                                   // it without a null check.
                                   FOLDER new_item = default(FOLDER);
                                   new_item.Folders = new FOLDER[0];

                                   val = this.GetValueByTag(Tags.PR_ENTRYID, values);
                                   ENTRYID eid = ENTRYID.Create((byte[])val);

                                   val = this.GetValueByTag(Tags.PR_DISPLAY_NAME, values);
                                   new_item.Name = (string)val;

                                   // IsTop is decided from the parent's and the child's display
                                   // names alone.
                                   new_item.IsTop = this.IsTopFolder(item.Name, new_item.Name);

                                   IMAPIFolder _folder = this.FolderGet(eid, folder);
                                   using (_folder)
                                   {
                                        // EID and ID come from the opened child's own PR_ENTRYID
                                        // rather than the table row; ID is the string form of that
                                        // ENTRYID.
                                        val = this.FolderPropertyGet(_folder, Tags.PR_ENTRYID);
                                        new_item.EID = ENTRYID.Create((byte[])val);
                                        new_item.ID = new_item.EID.ToString();

                                        new_item.Type = this.GetFolderType(new_item.EID);
                                        // Every type except USER, UNKNOWN included, counts as a
                                        // system folder.
                                        new_item.IsSystem = new_item.Type != FOLDER_TYPE.USER;

                                        // The last argument is true only for children of a
                                        // top-level item named TOP_OF_PERSONAL_FOLDERS; the same
                                        // condition goes with the modification time and size
                                        // reads. A null result leaves Created empty.
                                        val = this.FolderPropertyGet(_folder, Tags.PR_CREATION_TIME, false, item.IsTop && item.Name == TOP_OF_PERSONAL_FOLDERS);
                                        if (val != null)
                                             new_item.Created = Global.GetFormattedDateTime((DateTime)val);
                                        else
                                             new_item.Created = "";

                                        val = this.FolderPropertyGet(_folder, Tags.PR_LAST_MODIFICATION_TIME, false, item.IsTop && item.Name == TOP_OF_PERSONAL_FOLDERS);
                                        if (val != null)
                                             new_item.Modified = Global.GetFormattedDateTime((DateTime)val);
                                        else
                                             new_item.Modified = "";
                                        // A modification stamp equal to the creation stamp is
                                        // blanked, so an unchanged folder shows only Created; the
                                        // comparison is on the formatted strings, so two times
                                        // that format alike count as equal.
                                        if (new_item.Modified == new_item.Created)
                                             new_item.Modified = "";

                                        val = this.FolderPropertyGet(_folder, Tags.PR_MESSAGE_SIZE_EXTENDED, false, item.IsTop && item.Name == TOP_OF_PERSONAL_FOLDERS);
                                        // A missing size leaves Size at 0 from default(FOLDER).
                                        if (val != null)
                                             new_item.Size = Convert.ToInt64(val);

                                        val = this.FolderPropertyGet(_folder, Tags.PR_SUBFOLDERS);
                                        new_item.HasSubfolders = Convert.ToBoolean(val);

                                        val = this.FolderPropertyGet(_folder, Tags.PR_CONTENT_COUNT);
                                        // HasMessages reflects only messages held directly in this
                                        // child, per PR_CONTENT_COUNT; messages in its subfolders
                                        // don't set it.
                                        new_item.HasMessages = Convert.ToUInt32(val) != 0;

                                        // Parent is the container object opened at the start of
                                        // this method, the one this child was read from.
                                        new_item.Parent = folder;

                                        // Descendant sizes are added on top of the child's own.
                                        // Example: own 100 bytes with nested folders totalling 40
                                        // and 60 gives Size 200.
                                        if (new_item.HasSubfolders)
                                             new_item.Size += this.SubfoldersGetSize(_folder);

                                        new_item.Messages = new MESSAGE[0];
                                   }
                                   list.Add(new_item);

                                   row += 1;
                                   n_rows -= 1;
                              }
                         } //  using IMAPITable
                    }
                    finally
                    {
                         unknown.Dispose();
                    }
               }   //  using IMAPIFolder

               // The ArrayList is copied into a typed array, keeping table row order.
               FOLDER[] folders = new FOLDER[list.Count];
               for (int i = 0; i < list.Count; i++)
                    folders[i] = (FOLDER)list[i];

               return folders;
          }

          /// <summary>
          /// Calls this._mo.Refresh(force) and treats a nonzero return as objects left undisposed,
          /// throwing a MapiException that carries that count; zero means the check passed.
          /// </summary>
          private void DisposeMAPI33Objects(bool force)
          {
               Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { force }, Thread.CurrentThread.Name);
               int remained = this._mo.Refresh(force);
               if (remained != 0)
                    throw new MapiException(MapiErrorCodes.UNKNOWERROR, string.Format("Undisposed objects left: {0}, expected 0", remained));
          }

          /// <summary>
          /// Runs full forced cleanup and catches every exception, logging it with the thread name
          /// and stack trace at Verbose level, so no failure reaches the caller.
          /// </summary>
          public void Dispose()
          {
               try
               {
                    this.Dispose(true);
               }
               catch (Exception ex)
               {
                    Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose,
                        new object[0],
                        "Thread name: " + System.Threading.Thread.CurrentThread.Name,
                        ex.ToString(),
                        ex.StackTrace);
               }
          }

          /// <summary>
          /// Tears down in a fixed order: object count check, temporary files, profile, status,
          /// session, server. Nothing is done while the status is NOT_INITIALIZED, so a second call
          /// after a forced run returns at once.
          /// </summary>
          private void Dispose(bool force)
          {
               Diag.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { force }, Thread.CurrentThread.Name);
               if (_g.Status == STATUS_TYPE.NOT_INITIALIZED)
                    return;

               // A failed count check is held in pending instead of thrown, so the remaining
               // cleanup still runs before it is rethrown.
               MapiException pending = null;
               try
               {
                    this.DisposeMAPI33Objects(force);
               }
               catch (MapiException ex)
               {
                    pending = ex;
               }

               if (this._g.TempFiles != null)
               {
                    // Files are deleted in list order; File.Delete does not fail on a path that no
                    // longer exists, but any exception it does throw propagates and skips the
                    // steps below.
                    foreach (string tmp_file_name in this._g.TempFiles)
                         File.Delete(tmp_file_name);
                    // Nulling the list here and the profile name below keeps a later call from
                    // repeating these steps.
                    _g.TempFiles = null;
               }

               if (this._g.ProfileName != null)
               {
                    this.ProfileRemove(this._g.ProfileName);
                    _g.ProfileName = null;
               }

               // A forced run clears every status flag. Otherwise only the INITIALIZED bit is
               // toggled by XOR, keeping the logon flags: INITIALIZED|LOGON_SUCCEDED (5) becomes
               // LOGON_SUCCEDED (4), while a status lacking INITIALIZED, such as 4, gains it and
               // becomes 5.
               if (force)
                    _g.Status = STATUS_TYPE.NOT_INITIALIZED;
               else
                    _g.Status ^= STATUS_TYPE.INITIALIZED;

               // The session is released only after the profile is removed and the status updated.
               if (_g.Session != null)
               {
                    _g.Session.Dispose();
                    _g.Session = null;
               }

               // A fresh SERVER has every field null or false, dropping the cached mailbox list.
               if (_g.Server.Name != null)
                   _g.Server = new SERVER();

               // The deferred count failure surfaces only after all other cleanup has finished.
               if (pending != null)
                    throw pending;
          }

          public struct ADDRESS_LIST
          {
               public string Name;
               public bool HasRecipients;
               public RECIPIENT[] Recipients;
          }

          public struct ADMINISTRATIVE_GROUP
          {
               public byte[] ID;
               public string Name;
               public string DN;
               public bool IsDefault;
          }

          /// <summary>
          /// Each notification delegate takes the sender plus a matching EventArgs subclass; of
          /// these, only ObjectEventArgs is defined here.
          /// </summary>
          public delegate void Action_EventHandler(object sender, ActionEventArgs e);

          //  Internal events supported for Trace() delgate parameter
          //  (for internal use only):
          private enum EVENT_TYPE : uint
          {
               ACTION_NOTIFY,
               ACTION_SUCCESS,
               ACTION_FAILURE,
               OBJECT_NOTIFY,
               OBJECT_SUCCESS,
               OBJECT_WARNING,
               OBJECT_FAILURE,
               /// <summary>
               /// DELEGATE_EVENT is also a TRACE_MODE member; as members of different enums they
               /// neither clash nor convert implicitly.
               /// </summary>
               DELEGATE_EVENT,
               UNDEFINED
          };

          /// <summary>
          /// Holds state as a value type: assigning it or passing it by value copies every field,
          /// so updates stick only when made on the stored instance. Reference-typed fields such as
          /// Session and TempFiles still point to the same objects in every copy.
          /// </summary>
          private struct GLOBALS
          {
               public bool AsService;
               public STATUS_TYPE Status;
               public IMAPISession Session;
               public string ProfileName;
               public SERVER Server;
               public ArrayList TempFiles;
               public TRACE_MODE TraceMode;
               public string LogFilePath;
               public string FunctionsToTrace;
               public string LastBackupDirectory;
               public bool SomethingBackedUp;
               public bool IsBackup;
               public bool Overwrite;
               public UInt32 MessageOrdinal;
               public UInt32 AttachmentOrdinal;
               public int FolderOrdinal;
               public string FoldersDirectory;
               public string TemplatesDirectory;
               public bool CatalogIsDirty;
               public string MailboxDisplayName;
               public SERVICE OutlookService;
               public bool IsExchange2007;
               public string Exchange2007AdminAccount;
               public int MailBatchSize;
          }

          private enum GUID_TYPE : uint
          {
               PRIMARY_USER,
               PUBLIC,
               PERSONAL
          };

          /// <summary>
          /// ALL is the zero value, so an unset field of this type selects everything;
          /// NON_DEFAULT_ONLY takes the next value, 2.
          /// </summary>
          public enum LAGE
          {
               ALL = 0,
               DEFAULT_ONLY = 1,
               NON_DEFAULT_ONLY
          }

          private struct LDAP_ENTRY
          {
               public string RawDistinguishedName;
               public string Path;
               public bool ForAdminOnly;
          };

          /// <summary>
          /// ALL is 0, RECOVERY_ONLY 1 and NON_RECOVERY_ONLY 2, so an unset field again means all.
          /// </summary>
          public enum LSGE
          {
               ALL = 0,
               RECOVERY_ONLY = 1,
               NON_RECOVERY_ONLY
          }

          /// <summary>
          /// Mixes constants from several MAPI groups in one long-backed enum, so many names share
          /// a value: MAPI_STORE, ATTACH_BY_VALUE, IMPORTANCE_NORMAL and MAPI_TO are all 1. Compare
          /// values only within one group, since Enum.ToString on a shared value may return any of
          /// its names.
          /// </summary>
          private enum MAPI_ : long
          {
               //  MAPI object types (MAPI33.MAPI.TYPE is for internal use only):
               MAPI_STORE_PROVIDER = 0x21,
               MAPI_AB = 0x22,
               MAPI_STORE = 1,
               MAPI_ADDRBOOK = 2,
               MAPI_FOLDER = 3,
               MAPI_ABCONT = 4,
               MAPI_MESSAGE = 5,
               MAPI_MAILUSER = 6,
               MAPI_ATTACH = 7,
               MAPI_DISTLIST = 8,
               MAPI_PROFSECT = 9,
               MAPI_STATUS = 10,
               MAPI_SESSION = 11,

               //  MAPI.IMsgStore.CreateMessage() parameters:
               STORE_UNICODE_OK = 0x00040000,

               //  MAPI.IMsgStore.CreateStoreEntryID() parameters:
               PSTF_NO_ENCRYPTION = unchecked((long)0x80000000),
               /// <summary>
               /// The encryption flags are single bits (0x80000000, 0x40000000, 0x20000000), so
               /// they can be combined with OR.
               /// </summary>
               PSTF_COMPRESSABLE_ENCRYPTION = 0x40000000,
               PSTF_BEST_ENCRYPTION = 0x20000000,

               //  MAPI.IMessage.CreateAttach() parameters:
               ATTACH_BY_VALUE = 1,
               ATTACH_EMBEDDED_MSG = 0x5,
               ATTACH_OLE = 0x6,

               //  Values for PR_IMPORTANCE property:
               IMPORTANCE_LOW = 0,
               IMPORTANCE_NORMAL = 1,
               IMPORTANCE_HIGH = 2,

               //  Recipient types for message recipients:
               MAPI_TO = 1,
               MAPI_CC = 2,
               MAPI_BCC = 3,

               //  Values of RTF version of message body:
               EDITOR_FORMAT_RTF = 3,

               STATUS_NEED_IPM_TREE = 2048
          }

          /// <summary>
          /// The explicit values 0, 3 and 4 leave gaps, so casting other integers yields values
          /// with no name here.
          /// </summary>
          private enum MLU_TYPE : uint
          {
               USE_ENTRYID = 0,
               USE_SUBJECT = 3,
               USE_OLD_ENTRYID = 4
          }

          private enum MTEA : int
          {
               INBOX_FOLDER,
               COMMON_FOLDERS,
               OUTLOOK_FOLDERS
          }

          /// <summary>
          /// Pairs a property name with an array of values and a Type.
          /// </summary>
          private struct MULTI_VALUE
          {
               public string Name;
               public object[] Value;
               public Type Type;
          }

          public delegate void Object_EventHandler(object sender, ObjectEventArgs e);

          /// <summary>
          /// A name and value tagged with a type given as a string rather than a Type.
          /// </summary>
          private struct PAIR
          {
               public string Type;
               public string Name;
               public object Value;
          }

          public struct PROFILE
          {
               public string Name;
               public bool IsDefault;
               public ENTRYID Key;
               public bool Cached;
          };

          private enum PROPERTY_TYPE : uint
          {
               TIMESTAMP,
               COMPANY,
               OLD_ENTRYID
          }

          public struct PROVIDER
          {
               public string Name;
               public string For;
               public Guid ID;
               public string Library;
               public string PstFilePath;
               public string ServiceName;
               public Guid ServiceID;
          }

          public struct RECIPIENT
          {
               public string Name;
               public string EmailAddress;
               public string FullName;
               public bool IsTo;
          }

          //  Args for internal methods and tracers:
          private struct SERVICE
          {
               /// <summary>
               /// Owner is internal, so code outside the assembly sees the service fields but not
               /// the IMsgServiceAdmin reference.
               /// </summary>
               public SERVICE_TYPE Type;
               public string Name;
               public string DisplayName;
               public Guid ID;
               public string PstFilePath;
               internal IMsgServiceAdmin Owner;
          }

          private enum SERVICE_TYPE : uint
          {
               MSEMS,
               MSPST_AB,
               MSPST_MS,
               MSUPST_MS,
               CONTAB,
               EMABLT,
               INTERSTOR,
               O10ABP,
               MSFAX_XP
          }

          /// <summary>
          /// [Flags] with power-of-two values, so states combine: INITIALIZED|LOGON_SUCCEDED is 5
          /// and its ToString lists both names; NOT_INITIALIZED, 0, means no bit is set.
          /// </summary>
          [Flags]
          private enum STATUS_TYPE : uint
          {
               NOT_INITIALIZED = 0,
               INITIALIZED = 1,
               LOGON_FAILED = 2,
               LOGON_SUCCEDED = 4
          }

          public struct STORAGE_GROUP
          {
               public byte[] ID;
               public string Name;
               public string DN;
               public bool IsRecovery;
          }

          public struct STORE
          {
               /// <summary>
               /// EID is internal while ID is public, so outside callers get only the string form.
               /// </summary>
               internal ENTRYID EID;
               public string ID;
               public string Name;
               public string Provider;
               public string DN;
               public STORE_TYPE Type;
          }

          public enum STORE_TYPE : uint
          {
               UNKNOWN,
               PUBLIC_FOLDER_STORE,
               MAILBOX_STORE,
               PERSONAL_STORE
          }

          //  Trace destination defines:
          private enum TRACE_MODE : uint
          {
               NONE,
               OUTPUT_WINDOW,
               LOG_FILE,
               EVENT_VIEWER_LOG,
               DELEGATE_EVENT
          };

          /// <summary>
          /// Pairs a MAPI property tag with a FOLDER_TYPE.
          /// </summary>
          private struct TYPE_ELEMENT
          {
               public Tags Tag;
               public FOLDER_TYPE Type;
          }

          public delegate void Trace_EventHandler(object sender, TraceEventArgs e);

          //  Internal supporting structures:
          private struct USER_ACCOUNT_INFO
          {
               public bool Enabled;
               public bool ShownInAddressLists;
          }
     }
}

namespace MAPIPlugin.Wrapper
{
     using System;  //  .NET

     /// <summary>
     /// Each property has a private setter and is filled once by ClassInitialize, which every
     /// public constructor reaches through the private ten-argument constructor.
     /// </summary>
     public class ObjectEventArgs : EventArgs
     {
          /// <summary>
          /// Token in the info text that is replaced with ObjectName when both are present.
          /// </summary>
          public const string NAME_PLACEHOLDER = "#NAME#";
          private string parentDisplayName;

          /// <summary>
          /// Timestamp is local time at construction. A null info gives an empty Info; otherwise
          /// each placeholder is replaced, e.g. "Saved #NAME#" with ObjectName "Inbox" becomes
          /// "Saved Inbox". A null ObjectName leaves the placeholder text unchanged.
          /// </summary>
          private void ClassInitialize(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                       string objectName, long objectFileSize, string objectFilePath, string parentDisplayName, bool important)
          {
               this.Timestamp = DateTime.Now;

               this.Important = false;
               this.ObjectType = objectType;
               this.ActionType = actionType;
               this.IsBackup = isBackup;

               this.ObjectName = objectName;
               this.ObjectFileSize = objectFileSize;
               this.ObjectFilePath = objectFilePath;
               this.Important = important;
               this.parentDisplayName = parentDisplayName;

               if (info != null)
               {
                    this.Info = info;
                    if (this.ObjectName != null)
                         this.Info = this.Info.Replace(NAME_PLACEHOLDER, this.ObjectName);
               }
               else
                    this.Info = "";

               // Details is never null afterward.
               this.Details = details ?? string.Empty;
          }

          public ObjectEventArgs(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                 string objectName, long objectFileSize, string objectFilePath, string parentDisplayName)
               : this(info, details, objectType, actionType, isBackup,
                      objectName, objectFileSize, objectFilePath, parentDisplayName, false)
          {
          }

          /// <summary>
          /// Important defaults to false and the parent name to null.
          /// </summary>
          public ObjectEventArgs(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                 string objectName, long objectFileSize, string objectFilePath)
               : this(info, details, objectType, actionType, isBackup,
                      objectName, objectFileSize, objectFilePath, (string)null, false)
          {
          }

          /// <summary>
          /// Overloads without file arguments pass -1 for ObjectFileSize and null for
          /// ObjectFilePath.
          /// </summary>
          public ObjectEventArgs(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                 string objectName, string parentDisplayName, bool important)
               : this(info, details, objectType, actionType, isBackup,
                      objectName, -1L, null, parentDisplayName, important)
          {
          }

          /// <summary>
          /// The parent name is also null here, so FullDisplayPath begins with a bare backslash.
          /// </summary>
          public ObjectEventArgs(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                 string objectName, bool important)
               : this(info, details, objectType, actionType, isBackup,
                      objectName, -1L, null, null, important)
          {
          }

          private ObjectEventArgs(string info, string details, OBJECT_TYPE objectType, ACTION_TYPE actionType, bool isBackup,
                                 string objectName, long objectFileSize, string objectFilePath, string parentDisplayName, bool important)
          {
               this.ClassInitialize(info, details, objectType, actionType, isBackup,
                                    objectName, objectFileSize, objectFilePath, parentDisplayName,
                                    important);
          }

          /// <summary>
          /// Joins parent name and object name with a backslash; string.Format prints null as
          /// empty, so parent "Mailbox" and name "Inbox" give "Mailbox\Inbox", and a null parent
          /// gives "\Inbox".
          /// </summary>
          public string FullDisplayPath
          {
               get
               {
                    return string.Format("{0}\\{1}", this.parentDisplayName, this.ObjectName);
               }
          }

          /// <summary>
          /// Object file name (e.g. message body, attachment file, archive file, etc.)
          /// </summary>
          public string ObjectFilePath { get; private set; }

          /// <summary>
          /// The actual size of an object file.
          /// </summary>
          public long ObjectFileSize { get; private set; }

          /// <summary>
          /// Gets object's name.
          /// </summary>
          public string ObjectName { get; private set; }

          /// <summary>
          /// Indicates whether the operation is backup or restore.
          /// </summary>
          public bool IsBackup { get; private set; }

          /// <summary>
          /// Gets the type of action.
          /// </summary>
          public ACTION_TYPE ActionType { get; private set; }

          /// <summary>
          /// Gets the type of the object.
          /// </summary>
          public OBJECT_TYPE ObjectType { get; private set; }
          /// <summary>
          /// Short description of an event.
          /// </summary>
          public string Info { get; private set; }

          /// <summary>
          /// Detailed information for the event.
          /// </summary>
          public string Details { get; private set; }

          /// <summary>
          /// Timestamp for the event.
          /// </summary>
          public DateTime Timestamp { get; private set; }

          /// <summary>
          /// Gets a flag indicating whether the message is important (it should be displayed in any case) or not.
          /// </summary>
          public bool Important { get; private set; }
     }
}
