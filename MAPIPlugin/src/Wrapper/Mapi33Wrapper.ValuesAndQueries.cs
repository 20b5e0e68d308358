/*
 * Part of the Mapi33Wrapper class that opens messages, converts between typed MAPI property values
 * and plain objects, works out which well-known folder an entry ID belongs to, and answers folder
 * and mailbox queries. Public IMapi methods first check the initialization and logon bits in
 * _g.Status and turn string ids into ENTRYID values. They then hand off to private methods that
 * open a store, read properties through FolderPropertyGet or StorePropertyGet, and call
 * LogoffStore in a finally block. Property values flow from ValueSet, which builds a typed value
 * from text, to ValueGet, which unwraps any typed value into a CLR object. GetValueByTag applies
 * ValueGet to one entry of a property row.
 */
using System;
using MAPI33;
using System.Security;
using System.Threading;
using GarneVio.Diagnostics.Interfaces;
using System.Xml;
using System.IO;


using MAPIPlugin.Helpers;

namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region Message Handling
        /// <summary>
        /// Opens a message straight from the session by entry ID. makeModifiable picks the Modify
        /// flag, otherwise BestAccess. Any non-success HRESULT becomes MAPICALLFAILED, and an entry
        /// whose reported type is not Message becomes MESSAGEERROR. On success the opened message
        /// is passed to _mo.Add before it is returned.
        /// </summary>
        private IMessage MessageGet(ENTRYID entryID, bool makeModifiable)
        {
            // Each traced method reports its arguments and the current thread's name at debug
            // level before doing any work.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { entryID, makeModifiable }, Thread.CurrentThread.Name);
            IMessage msg = null;
            IUnknown uknObj = null;
            // OpenEntry fills this through its ref parameter, and it is checked afterwards, so an
            // entry of another kind is rejected even when the call succeeds.
            MAPI.TYPE returnType = new MAPI.TYPE();
            try
            {
                Error error = _g.Session.OpenEntry(entryID, IMessage.IID,
                    (makeModifiable ? IMAPISession.FLAGS.Modify : IMAPISession.FLAGS.BestAccess), ref returnType, ref uknObj);
                if (error != Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenEntry on object IMAPISession failed with hr={0}", error));
                if (returnType != MAPI.TYPE.Message) throw new MapiException(MapiErrorCodes.MESSAGEERROR, "Entry is not a message");
                msg = (IMessage)uknObj;
                _mo.Add(msg);
            }
            finally
            {
                // Runs on both the success path and the exception paths, so the handle from
                // OpenEntry is disposed whenever one was returned.
                if (uknObj != null) uknObj.Dispose();
            }
            return msg;
        }
        /// <summary>
        /// Convenience overload that opens the message without asking for modify access.
        /// </summary>
        private IMessage MessageGet(ENTRYID parentID, ENTRYID id)
        {
            return MessageGet(parentID, id, false);
        }
        /// <summary>
        /// Opens the parent folder with FolderGet and then opens the message inside it with the
        /// folder-based overload. The using block disposes the folder when the lookup ends, even if
        /// the inner call throws.
        /// </summary>
        private IMessage MessageGet(ENTRYID parentID, ENTRYID id, bool modifiable)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { parentID, id, modifiable }, Thread.CurrentThread.Name);
            IMessage msg;
            IMAPIFolder parent = FolderGet(parentID);
            using (parent)
            {
                msg = MessageGet(parent, id, modifiable);
            }
            return msg;
        }
        private IMessage MessageGet(IMAPIFolder parent, ENTRYID id)
        {
            return MessageGet(parent, id, false);
        }
        /// <summary>
        /// Opens a message relative to an already open folder. NotFound and InvalidEntryId are
        /// mapped to FOLDERNOTFOUND, so callers can tell a missing or bad id apart from other
        /// failures, which become MAPICALLFAILED.
        /// </summary>
        private IMessage MessageGet(IMAPIFolder parent, ENTRYID id, bool makeModifiable)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { parent, id, makeModifiable }, Thread.CurrentThread.Name);
            IMessage msg = null;
            IUnknown uknObj = null;
            MAPI.TYPE returnType = new MAPI.TYPE();
            try
            {
                Error error = parent.OpenEntry(
                    id, IMessage.IID,
                    (makeModifiable ? IMAPIFolder.FLAGS.Modify : IMAPIFolder.FLAGS.BestAccess),
                    ref returnType, ref uknObj);
                switch (error)
                {
                    case Error.Success:
                        break;
                    case Error.NotFound:
                    case Error.InvalidEntryId:
                        throw new MapiException(MapiErrorCodes.FOLDERNOTFOUND, String.Format("OpenEntry on object IMAPIFolder failed with hr={0}", error));
                    default:
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenEntry on object IMAPIFolder failed with hr={0}", error));
                }
                if (returnType != MAPI.TYPE.Message) throw new MapiException(MapiErrorCodes.MESSAGEERROR, "Entry is not a message");
                msg = (IMessage)uknObj;
                _mo.Add(msg);
            }
            finally
            {
                if (uknObj != null) uknObj.Dispose();
            }
            return msg;
        }
        #endregion

        #region MakeValues
        /// <summary>
        /// Copies one row of a two-dimensional value table into a new one-dimensional array whose
        /// length is the column count. For a 3x4 table and rowIndex 1 the result is rows[1,0]
        /// through rows[1,3]. rows.Length counts all elements, so a table with zero rows or zero
        /// columns is rejected. rowIndex is not range-checked here, so an index outside the table
        /// makes the array access throw.
        /// </summary>
        private MapiTypes.Value[] MakeValues(MapiTypes.Value[,] rows, int rowIndex)
        {
            if (0 == rows.Length) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'rows' is an empty array");
            MapiTypes.Value[] retValue = new MapiTypes.Value[rows.GetLength(1)];
            for (uint i = 0; i < retValue.Length; i++)
            {
                retValue[i] = rows[rowIndex, i];
            }
            return retValue;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Reads the Type and Name attributes and the inner XML of a property node, builds a typed
        /// value with ValueSet, and unwraps it again with ValueGet. For example, Type "MapiInt32"
        /// with inner text "42" yields a boxed int 42. A node that lacks either attribute fails
        /// when its Value is read.
        /// </summary>
        private Object PropNodeGetValue(XmlNode node)
        {
            // The local is filled field by field before use, so PAIR has to be a value type for
            // this to compile.
            PAIR pair;
            pair.Type = node.Attributes["Type"].Value;
            pair.Name = node.Attributes["Name"].Value;
            pair.Value = node.InnerXml;

            MAPI33.MapiTypes.Value val = ValueSet(pair);
            return ValueGet(val);
        }
        /// <summary>
        /// Builds a typed MAPI value from text. The property tag comes from Enum.Parse on the name,
        /// which is case-sensitive and throws if the name is not a Tags member. The Type string
        /// then selects the constructor. Numeric and boolean text goes through the standard Parse
        /// methods, so malformed text throws FormatException.
        /// </summary>
        private MAPI33.MapiTypes.Value ValueSet(PAIR pair)
        {
            MAPI33.MapiTypes.Value retValue = null;
            Tags tag = (Tags)Enum.Parse(typeof(Tags), pair.Name);
            String value = pair.Value.ToString();
            switch (pair.Type)
            {
                case "MapiString":
                    MapiTypes.MapiString tmpString = new MapiTypes.MapiString(tag, value);
                    retValue = tmpString;
                    break;
                case "MapiSysTime":
                    // The text-to-date conversion is left to Global.StringToDateTime, so the
                    // accepted date format is whatever that helper parses.
                    DateTime fixedTime = Global.StringToDateTime(value);
                    MapiTypes.MapiSysTime tmpSysTime = new MapiTypes.MapiSysTime(tag, fixedTime);
                    retValue = tmpSysTime;
                    break;
                case "MapiUnicode":
                    MapiTypes.MapiUnicode tmpUnicode = new MapiTypes.MapiUnicode(tag, value);
                    retValue = tmpUnicode;
                    break;
                case "MapiInt32":
                    MapiTypes.MapiInt32 tmpInt32 = new MapiTypes.MapiInt32(tag, Int32.Parse(value));
                    retValue = tmpInt32;
                    break;
                case "MapiBoolean":
                    MapiTypes.MapiBoolean tmpBoolean = new MapiTypes.MapiBoolean(tag, Boolean.Parse(value));
                    retValue = tmpBoolean;
                    break;
                case "MapiInt64":
                    MapiTypes.MapiInt64 tmpInt64 = new MapiTypes.MapiInt64(tag, Int64.Parse(value));
                    retValue = tmpInt64;
                    break;
                case "MapiBinary":
                    // Global.StringToArray returns a general result that is cast to byte[] here
                    // and to Array[] for the binary-array case. A result of any other shape throws
                    // InvalidCastException.
                    MapiTypes.MapiBinary tmpBinary = new MapiTypes.MapiBinary(tag, (byte[])Global.StringToArray(value));
                    retValue = tmpBinary;
                    break;
                case "MapiBinaryArray":
                    MapiTypes.MapiBinaryArray tmpBinaryArray = new MapiTypes.MapiBinaryArray(tag, (Array[])Global.StringToArray(value));
                    retValue = tmpBinaryArray;
                    break;
                case "MapiInt32Array":
                    MapiTypes.MapiInt32Array tmpInt32Array = new MapiTypes.MapiInt32Array(tag, Global.StringToInt32Array(value));
                    retValue = tmpInt32Array;
                    break;
                case "MapiGuidArray":
                    MapiTypes.MapiGuidArray tmpGuidArray = new MapiTypes.MapiGuidArray(tag, (Guid[])Global.StringToGuidArray(value));
                    retValue = tmpGuidArray;
                    break;
                case "MapiStringArray":
                    MapiTypes.MapiStringArray tmpStringArray = new MapiTypes.MapiStringArray(tag, Global.StringToStringArray(value));
                    retValue = tmpStringArray;
                    break;

                default:
                    // MapiDouble and MapiInt16 can be unwrapped by ValueGet but are not built
                    // here, so XML that names either type ends up in this branch.
                    throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("Argument 'pair' has an unhandled MapiType type: '{0}'", pair.Type));
            }
            return retValue;
        }
        /// <summary>
        /// Unwraps a typed value into its underlying CLR object. The type test compares exact
        /// runtime types rather than using is, so a subclass of a listed type reaches the final
        /// exception. A MapiError value, which represents a property the provider could not return,
        /// maps to null instead of throwing.
        /// </summary>
        private Object ValueGet(MapiTypes.Value val)
        {
            Object retObject = null;
            Type type = val.GetType();
            if (type == typeof(MapiTypes.MapiString))
                retObject = ((MapiTypes.MapiString)val).Value;
            else if (type == typeof(MapiTypes.MapiBinary))
                retObject = ((MapiTypes.MapiBinary)val).Value;
            else if (type == typeof(MapiTypes.MapiSysTime))
                retObject = ((MapiTypes.MapiSysTime)val).Value;
            else if (type == typeof(MapiTypes.MapiUnicode))
                retObject = ((MapiTypes.MapiUnicode)val).Value;
            else if (type == typeof(MapiTypes.MapiInt32))
                retObject = ((MapiTypes.MapiInt32)val).Value;
            else if (type == typeof(MapiTypes.MapiBoolean))
                retObject = ((MapiTypes.MapiBoolean)val).Value;
            else if (type == typeof(MapiTypes.MapiInt64))
                retObject = ((MapiTypes.MapiInt64)val).Value;
            else if (type == typeof(MapiTypes.MapiBinaryArray))
                retObject = ((MapiTypes.MapiBinaryArray)val).Value;
            else if (type == typeof(MapiTypes.MapiInt32Array))
                retObject = ((MapiTypes.MapiInt32Array)val).Value;
            else if (type == typeof(MapiTypes.MapiDouble))
                retObject = ((MapiTypes.MapiDouble)val).Value;
            else if (type == typeof(MapiTypes.MapiInt16))
                retObject = ((MapiTypes.MapiInt16)val).Value;
            else if (type == typeof(MapiTypes.MapiGuidArray))
                retObject = ((MapiTypes.MapiGuidArray)val).Value;
            else if (type == typeof(MapiTypes.MapiStringArray))
                retObject = ((MapiTypes.MapiStringArray)val).Value;
            else if (type == typeof(MapiTypes.MapiError))
                retObject = null;
            else
                throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("Argument 'val' has an unhandled MapiType type: '{0}'", type.Name));

            return retObject;
        }
        /// <summary>
        /// Overload whose default result is null when the tag is absent.
        /// </summary>
        private Object GetValueByTag(Tags tag, MapiTypes.Value[] v)
        {
            return GetValueByTag(tag, v, null);
        }
        /// <summary>
        /// Scans the row in order and unwraps the first value whose PropTag matches, so with
        /// duplicate tags the first one wins. An empty row or a missing tag returns defaultValue. A
        /// matching MapiError entry returns null rather than defaultValue, because ValueGet maps
        /// errors to null.
        /// </summary>
        private Object GetValueByTag(Tags tag, MapiTypes.Value[] v, Object defaultValue)
        {
            Object retObject = defaultValue;
            for (uint i = 0; i < v.Length; i++)
            {
                if (v[i].PropTag == tag)
                {
                    retObject = ValueGet(v[i]);
                    break;
                }
            }
            return retObject;
        }
        /// <summary>
        /// A folder counts as top only when it has no parent name and its own name equals one of
        /// the two top-folder constants. For example, TOP_OF_INFORMATION_STORE with an empty parent
        /// gives true, but the same name under a parent gives false. An empty name throws rather
        /// than returning false.
        /// </summary>
        private bool IsTopFolder(string parentName, string name)
        {
            bool retValue = false;

            if (!Global.IsFilled(name)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'name' is not specified");

            // The top folder doesn't have a parent and has a specific name.
            if (!Global.IsFilled(parentName))
            {
                switch (name)
                {
                    case Mapi33Wrapper.TOP_OF_INFORMATION_STORE:
                    case Mapi33Wrapper.TOP_OF_PERSONAL_FOLDERS:
                        retValue = true;
                        break;
                }
            }
            return retValue;
        }
        /// <summary>
        /// Returns the table of tag and folder-type pairs that GetFolderType checks for one group
        /// of well-known folders. The order of entries is the order in which candidates are
        /// compared. An unknown flag throws INVALIDARGUMENT.
        /// </summary>
        private TYPE_ELEMENT[] MakeTypeElementsArray(MTEA flag)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { flag }, Thread.CurrentThread.Name);
            TYPE_ELEMENT[] retArray = null;
            switch (flag)
            {
                case MTEA.INBOX_FOLDER:
                    retArray = new TYPE_ELEMENT[1];
                    retArray[0].Tag = Tags.PR_IPM_INBOX_ENTRYID;
                    retArray[0].Type = FOLDER_TYPE.INBOX;
                    break;
                case MTEA.COMMON_FOLDERS:
                    retArray = new TYPE_ELEMENT[3];
                    retArray[0].Tag = Tags.PR_IPM_WASTEBASKET_ENTRYID;
                    retArray[0].Type = FOLDER_TYPE.DELETED_ITEMS;
                    retArray[1].Tag = Tags.PR_IPM_OUTBOX_ENTRYID;
                    retArray[1].Type = FOLDER_TYPE.OUTBOX;
                    retArray[2].Tag = Tags.PR_IPM_SENTMAIL_ENTRYID;
                    retArray[2].Type = FOLDER_TYPE.SENT_ITEMS;
                    break;
                case MTEA.OUTLOOK_FOLDERS:
                    retArray = new TYPE_ELEMENT[7];
                    retArray[0].Tag = Tags.PR_IPM_APPOINTMENT_ENTRYID;
                    retArray[0].Type = FOLDER_TYPE.CALENDAR;
                    retArray[1].Tag = Tags.PR_IPM_CONTACT_ENTRYID;
                    retArray[1].Type = FOLDER_TYPE.CONTACTS;
                    retArray[2].Tag = Tags.PR_IPM_DRAFTS_ENTRYID;
                    retArray[2].Type = FOLDER_TYPE.DRAFTS;
                    retArray[3].Tag = Tags.PR_IPM_JOURNAL_ENTRYID;
                    retArray[3].Type = FOLDER_TYPE.JOURNAL;
                    // This tag is the one entry whose value holds several entry IDs rather than
                    // one, so GetFolderType handles it separately.
                    retArray[4].Tag = Tags.PR_ADDITIONAL_REN_ENTRYIDS;
                    retArray[4].Type = FOLDER_TYPE.JUNK;
                    retArray[5].Tag = Tags.PR_IPM_NOTE_ENTRYID;
                    retArray[5].Type = FOLDER_TYPE.NOTES;
                    retArray[6].Tag = Tags.PR_IPM_TASK_ENTRYID;
                    retArray[6].Type = FOLDER_TYPE.TASKS;
                    break;
                default:
                    throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("Value of argument 'flag', {0}, specified an unhandled MTEA flag", flag));
            }
            return retArray;
        }
        /// <summary>
        /// Works out the well-known type of a folder by comparing its entry-ID bytes with the ids
        /// that the store and the grandparent folder publish. Only long-term ids are accepted. Any
        /// folder that does not match a known id is reported as USER.
        /// </summary>
        private FOLDER_TYPE GetFolderType(ENTRYID id)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { id }, Thread.CurrentThread.Name);
            IMsgStore store = null;
            try
            {
                // What follows are a number of checks to determine what a specific folder is.
                // There is no easy way to find out what a folder is, so what we do here is:
                // 1) Determine the entryID of the folder being examined.
                // 2) Check if the parentFolder is a Store; (this is an obvious check because if the parent is a Store, then the folder must be one of the root ones).
                // 3) Check if the parent has the modes A and B, that is the parent is either the root folder ('...\') or the support folder ('...\Top of Information Store').

                if ((id.Flag & EntryIDFlag.Short) == EntryIDFlag.Short) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Value of argument 'id' specified a short-term id which not be used. Only long-term ids are accepted");
                // The parent must be one of the two top folders for the folder to be a well-known
                // one, so any other parent name returns USER at once. The finally block still runs
                // then, but store is still null, so no logoff happens.
                IMAPIFolder parent = FolderGetParent(id);
                using (parent)
                {
                    string name = (string)FolderPropertyGet(parent, Tags.PR_DISPLAY_NAME);
                    if (name != TOP_OF_INFORMATION_STORE && name != TOP_OF_PERSONAL_FOLDERS) return FOLDER_TYPE.USER;
                    TYPE_ELEMENT[] arr;
                    object value;
                    ENTRYID entryID;
                    #region Type A
                    arr = MakeTypeElementsArray(MTEA.COMMON_FOLDERS);
                    // The store is opened through the parent and is only released by the finally
                    // block, which covers every return below.
                    store = StoreGet(parent);
                    foreach (TYPE_ELEMENT elm in arr)
                    {
                        value = StorePropertyGet(store, elm.Tag);
                        // Each store property is read as a byte array, wrapped as an ENTRYID, and
                        // compared with the examined id byte for byte through the ab field.
                        entryID = ENTRYID.Create((byte[])value);
                        if (Global.IsSameArray(entryID.ab, id.ab)) return elm.Type;
                    }
                    arr = MakeTypeElementsArray(MTEA.INBOX_FOLDER);
                    string messageClass;
                    // The inbox is found as the store's receive folder for the "IPM" message class
                    // rather than through a store property.
                    Error err = store.GetReceiveFolder("IPM", 0, out entryID, out messageClass);
                    if (err != Error.Success) throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetReceiveFolder on object IMsgStore failed with hr={0}", err));
                    if (Global.IsSameArray(entryID.ab, id.ab)) return arr[0].Type;
                    #endregion
                    #region Type B
                    arr = MakeTypeElementsArray(MTEA.OUTLOOK_FOLDERS);
                    // The Outlook-specific folder ids are read from the grandparent's properties,
                    // so the grandparent is opened here and disposed when the loop ends.
                    IMAPIFolder grandparent = FolderGetParent(parent);
                    using (grandparent)
                    {
                        foreach (TYPE_ELEMENT elm in arr)
                        {
                            // The third argument is false only for the tag that holds several ids,
                            // and that value may come back null, which is checked before it is
                            // used.
                            value = FolderPropertyGet(grandparent, elm.Tag, (!(elm.Tag == Tags.PR_ADDITIONAL_REN_ENTRYIDS)));
                            if (elm.Tag == Tags.PR_ADDITIONAL_REN_ENTRYIDS)
                            {
                                if (value != null)
                                {
                                    // The value is an array of arrays. Only the byte[] elements
                                    // are tried as entry IDs, and an exception while parsing one
                                    // element is swallowed so the scan moves on to the next.
                                    Array[] vals = (Array[])value;
                                    foreach (Array val in vals)
                                    {
                                        if (val.GetType() == typeof(byte[]))
                                        {
                                            try
                                            {
                                                entryID = ENTRYID.Create((byte[])val);
                                                if (Global.IsSameArray(entryID.ab, id.ab)) return elm.Type;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                entryID = ENTRYID.Create((byte[])value);
                                if (Global.IsSameArray(entryID.ab, id.ab)) return elm.Type;
                            }
                        }
                    }
                    #endregion
                }
            }
            finally
            {
                if (store != null)
                    LogoffStore(store);
            }
            // Reached when none of the common, inbox or Outlook folder ids matched.
            return FOLDER_TYPE.USER;
        }
        #endregion

        #region IMapi
        /// <summary>
        /// Turns any text into an entry-ID string. Empty input is replaced by a unique GUID string,
        /// and the text is encoded as UTF-16 little-endian without a byte-order mark. For example,
        /// "ab" becomes the four bytes 61 00 62 00. The bytes are wrapped with ENTRYID.Create and
        /// rendered through its ToString.
        /// </summary>
        public String MakeEntryID(String anyString)
        {
            if (!Global.IsFilled(anyString)) anyString = Global.MakeUniqueGuidString();
            System.Text.UnicodeEncoding ue = new System.Text.UnicodeEncoding();
            byte[] bytes = ue.GetBytes(anyString);
            ENTRYID id = ENTRYID.Create(bytes);
            return id.ToString();
        }
        /// <summary>
        /// Checks whether a folder exists inside the given store. The string ids are turned into
        /// ENTRYIDs and the store is opened before the check is passed to the ENTRYID-based
        /// overload. The store is logged off in finally whether the check returns or throws.
        /// </summary>
        public bool FolderExists(String id, String parentFolderID, String storeID)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { id, parentFolderID, storeID }, Thread.CurrentThread.Name);
            IMsgStore store = null;
            try
            {
                // Both status bits must be set. Initialization is tested first, so a wrapper that
                // is not yet initialized reports that before it reports a missing logon.
                if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not initialized yet");
                if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
                if (!Global.IsFilled(id)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'id' not specified");
                if (!Global.IsFilled(storeID)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'storeID' not specified");
                ENTRYID folderEntryID = ENTRYID.Create(id);
                ENTRYID parentEntryID = ENTRYID.Create(parentFolderID);
                ENTRYID storeEntryID = ENTRYID.Create(storeID);
                store = StoreGet(storeEntryID);
                return FolderExists(folderEntryID, parentEntryID, store);
            }
            finally
            {
                if (store != null)
                    LogoffStore(store);
            }
        }
        /// <summary>
        /// Validates the wrapper state and both ids, then delegates to FolderQuery2. State errors
        /// here use INITIALIZATIONERROR, while MailboxQuery reports the same states as LOGINERROR.
        /// </summary>
        public FOLDER_INFO FolderQuery(String id, String storeID)
        {
            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
            if (!Global.IsFilled(id)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'id' is not specified");
            if (!Global.IsFilled(storeID)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'storeID' is not specified");

            ENTRYID ClassId = ENTRYID.Create(id);
            ENTRYID ClassStoreId = ENTRYID.Create(storeID);

            return FolderQuery2(ClassId, ClassStoreId);
        }
        /// <summary>
        /// Opens the store and the folder, then fills FOLDER_INFO from the folder's counts and
        /// size. When the folder has children, the totals from SubfoldersGetSize and
        /// SubfoldersGetTotalItemsCount are added. The store is logged off in finally.
        /// </summary>
        private FOLDER_INFO FolderQuery2(ENTRYID id, ENTRYID storeID)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { id, storeID }, Thread.CurrentThread.Name);
            IMsgStore store = null;
            try
            {
                store = StoreGet(storeID);
                IMAPIFolder folder = FolderGet(id);
                FOLDER_INFO retValue = new FOLDER_INFO();
                using (folder)
                {
                    object value;
                    #region General information
                    value = FolderPropertyGet(folder, Tags.PR_FOLDER_CHILD_COUNT);
                    // Convert.ToInt32 and Convert.ToInt64 turn a null property into 0, so a
                    // property that comes back null counts as zero.
                    retValue.SubfoldersCount = Convert.ToInt32(value);
                    value = FolderPropertyGet(folder, Tags.PR_CONTENT_COUNT);
                    retValue.MessagesCount = Convert.ToInt32(value);
                    // A folder is a container if it has at least one subfolder or one message. For
                    // example, 0 subfolders and 5 messages gives true.
                    retValue.IsContainer = ((retValue.SubfoldersCount > 0) || (retValue.MessagesCount > 0));
                    value = FolderPropertyGet(folder, Tags.PR_MESSAGE_SIZE_EXTENDED);
                    retValue.Size = Convert.ToInt64(value);
                    // The totals start with the folder's own figures and grow only when it has
                    // children. For example, 10 messages and 1000 bytes plus subfolders holding 5
                    // items and 500 bytes give TotalItemsCount 15 and Size 1500.
                    retValue.TotalItemsCount = retValue.MessagesCount;
                    if (retValue.SubfoldersCount > 0)
                    {
                        retValue.Size += SubfoldersGetSize(folder);
                        retValue.TotalItemsCount += SubfoldersGetTotalItemsCount(folder);
                    }
                    #endregion
                }
                return retValue;
            }
            finally
            {
                if (store != null)
                    LogoffStore(store);
            }
        }
        /// <summary>
        /// Validates the state and the id, then delegates to MailboxQuery2 with the parsed store
        /// entry ID.
        /// </summary>
        public MAILBOX_INFO MailboxQuery(String id)
        {
            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED) throw new MapiException(MapiErrorCodes.LOGINERROR, "Plug-in is not initialized yet");
            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED) throw new MapiException(MapiErrorCodes.LOGINERROR, "Not logged on yet");
            if (!Global.IsFilled(id)) throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'id' is not specified");

            ENTRYID ClassId = ENTRYID.Create(id);
            return MailboxQuery2(ClassId);
        }
        /// <summary>
        /// Fills MAILBOX_INFO from two sources. The total item count and size come from the store's
        /// own properties, while the folder and message counts come from the store's subtree
        /// folder. The store is logged off in finally, and the result is returned after that.
        /// </summary>
        private MAILBOX_INFO MailboxQuery2(ENTRYID id)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.DebugMessage, new object[] { id }, Thread.CurrentThread.Name);
            IMsgStore store = null;
            MAILBOX_INFO retValue = new MAILBOX_INFO();
            try
            {
                object value;
                store = StoreGet(id);
                #region General information
                value = StorePropertyGet(store, Tags.PR_CONTENT_COUNT);
                retValue.TotalItemsCount = Convert.ToInt32(value);
                value = StorePropertyGet(store, Tags.PR_MESSAGE_SIZE_EXTENDED);
                retValue.Size = Convert.ToInt64(value);
                IMAPIFolder folder = GetStoreSubtreeFolder(id);
                using (folder)
                {
                    value = FolderPropertyGet(folder, Tags.PR_FOLDER_CHILD_COUNT);
                    retValue.FoldersCount = Convert.ToInt32(value);
                    value = FolderPropertyGet(folder, Tags.PR_CONTENT_COUNT);
                    retValue.MessagesCount = Convert.ToInt32(value);
                    // Uses the same container rule as FolderQuery2, applied to the subtree
                    // folder's child and message counts.
                    retValue.IsContainer = ((retValue.FoldersCount > 0) || (retValue.MessagesCount > 0));
                }
                #endregion
            }
            finally
            {
                if (store != null)
                    LogoffStore(store);
            }
            return retValue;
        }
        #endregion
    }
}
