/*
 * Opens Exchange message stores through the MAPI session and walks their folder hierarchies.
 * StoreGetTableValues restricts the session's store table to the single row for a store type, and
 * StoreLookUp and GetSTOREbyType open the store named by that row's PR_ENTRYID, while StoreGet
 * opens a store from an entry ID or from a folder's PR_STORE_ENTRYID. GetStoreSubtreeFolder goes
 * from a store to its IPM subtree folder, and GetTable with SubfoldersGetTotalItemsCount reads and
 * recurses through hierarchy tables. Stores opened here are passed to _mo.Add, and the shown
 * callers release them with LogoffStore in finally blocks, which logs off before disposing. MAPI
 * errors become MapiException codes; a failing provider on a mailbox or public store becomes
 * STOREDISMOUNTED, which callers catch and report as not mounted.
 */
using System;
using System.ServiceProcess;
using System.DirectoryServices;
using MAPIPlugin.Helpers;

namespace MAPIPlugin.Wrapper
{
    /// <summary>
    /// MAPI 33 Wrapper
    /// </summary>
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        /// <summary>
        /// List all the subfolders of provided MAILBOX
        /// </summary>
        /// <param name="mailbox"><see cref="MAILBOX"/></param>
        /// <returns>Array with list of subfolders</returns>
        private FOLDER[] MailboxFoldersEnumerate(MAILBOX mailbox)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { mailbox }, System.Threading.Thread.CurrentThread.Name);
            // Both status flags must be set, so a session that is initialized but not yet logged
            // on still fails here.
            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
                throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Plug-in is not initialized yet");

            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
                throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Not logged on yet");

            // The subtree folder is opened from the mailbox's store entry ID; that overload logs
            // the store off before the folder comes back, so only the folder is held here.
            MAPI33.IMAPIFolder folder = GetStoreSubtreeFolder(mailbox.EID);
            // The folder is disposed after enumeration returns, including when SubfoldersEnumerate
            // throws.
            using (folder)
            {
                return SubfoldersEnumerate(folder);
            }
        }

        /// <summary>
        /// Search and retrieve a profile
        /// </summary>
        /// <param name="name">Profile's name</param>
        /// <returns>Profile</returns>
        private PROFILE ProfileLookup(string name)
        {
            // Finds one profile by display name through the profile administration object and
            // builds a PROFILE from its instance key, name and default flag.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { name }, System.Threading.Thread.CurrentThread.Name);
            PROFILE profile = new PROFILE();

            if (!Global.IsFilled(name))
                throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, "Argument 'name' not specified in ProfileLookup");

            MAPI33.Error hr;
            MAPI33.IProfAdmin profadmin = null;
            // Any non-zero result aborts with MAPICALLFAILED before profadmin is used; the nested
            // using blocks release the admin object and the table on every exit path.
            hr = MAPI33.MAPI.AdminProfiles(0, out profadmin);
            if (hr != 0)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("AdminProfiles failed with hr={0}", hr));

            using (profadmin)
            {
                MAPI33.IMAPITable table = null;
                hr = profadmin.GetProfileTable(0, ref table);
                if (hr != 0)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetProfileTable failed with hr={0}", hr));
                
                using (table)
                {
                    // Matches rows whose PR_DISPLAY_NAME equals the name; for example two profiles
                    // both named "Outlook" give a row count of 2 and fail below.
                    MAPI33.MapiRestrictions.Restriction restriction =
                        new MAPI33.MapiRestrictions.Compare(
                            MAPI33.Tags.PR_DISPLAY_NAME,
                            MAPI33.MapiRestrictions.Compare.TYPES.Equal,
                            new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_DISPLAY_NAME, name));

                    hr = table.Restrict(restriction, MAPI33.IMAPITable.FLAGS.Async);
                    if (hr != 0)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Restrict failed on object IMAPITable with hr={0}", hr));

                    int rowsCount = 0;
                    hr = table.GetRowCount(out rowsCount);
                    if (hr != 0)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetRowCount failed on object IMAPITable with hr={0}", hr));

                    // Zero rows and several rows are reported with different messages, so a
                    // missing profile can be told apart from an ambiguous one.
                    if (rowsCount == 0)
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, String.Format("No match found for profile '{0}'", name));
                    if (rowsCount != 1)
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, String.Format("Rows found: {0}, expected: 1", rowsCount));

                    //we have exactly 1 row for selected profile. Proceed to retrieving the key value
                    MAPI33.MapiTypes.Value[,] table_values;
                    // NoAdvance reads the single row without moving the table cursor.
                    hr = table.QueryRows(rowsCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out table_values);
                    if (hr != 0)
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("QueryRows failed on object IMAPITable with hr={0}", hr));

                    //make sure the buffer holds all rows
                    if (rowsCount > table_values.GetLength(0))
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, String.Format("Rows counter contains more rows({0}) than buffer({1}): batch fetching must be used", rowsCount, table_values.GetLength(0)));

                    // No SetColumns call is made, so PR_INSTANCE_KEY, PR_DISPLAY_NAME and
                    // PR_DEFAULT_PROFILE are read from row 0 of the table's default column set.
                    MAPI33.MapiTypes.Value[] values = MakeValues(table_values, 0);

                    object value = GetValueByTag(MAPI33.Tags.PR_INSTANCE_KEY, values);
                    // The instance key bytes are wrapped as an ENTRYID and kept as the profile
                    // key.
                    profile.Key = MAPI33.ENTRYID.Create((byte[])value);

                    value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME, values);
                    profile.Name = (String)value;

                    value = GetValueByTag(MAPI33.Tags.PR_DEFAULT_PROFILE, values);
                    // The cast requires the default-profile value to come back boxed as a bool;
                    // any other type throws InvalidCastException.
                    profile.IsDefault = (bool)value;
                }
            }

            return profile;
        }

        /// <summary>
        /// Get message's store information by specific store type
        /// </summary>
        /// <param name="type"><see cref="STORE_TYPE"/></param>
        /// <returns>Message store information</returns>
        private STORE GetSTOREbyType(STORE_TYPE type)
        {
            // Builds a STORE description for a mailbox or public folder store by combining the
            // directory lookup with values read through MAPI.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { type }, System.Threading.Thread.CurrentThread.Name);
            STORE store = new STORE();

            MAPI33.IMsgStore storeObject = null;
            try
            {
                switch (type)
                {
                    case STORE_TYPE.PUBLIC_FOLDER_STORE:
                    case STORE_TYPE.MAILBOX_STORE:
                        // Throws STOREERROR unless exactly one store row of this type exists, so
                        // the LDAP lookup below is not reached in that case.
                        MAPI33.MapiTypes.Value[] values = StoreGetTableValues(type);

                        // The LDAP result replaces the STORE created above; Type is set afterwards
                        // so it always matches the requested type.
                        store = LDAP_StoreLookUp(type);
                        store.Type = type;

                        object value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
                        MAPI33.ENTRYID entry = MAPI33.ENTRYID.Create((byte[])value);

                        // The store is opened only to read its own PR_ENTRYID; the entry ID from
                        // the table row is used just to reach it.
                        storeObject = StoreGet(entry);

                        value = StorePropertyGet(storeObject, MAPI33.Tags.PR_ENTRYID);
                        store.EID = MAPI33.ENTRYID.Create((byte[])value);
                        // ID is the string form of the same EID, so both fields describe one entry
                        // ID.
                        store.ID = store.EID.ToString();

                        // The provider display name comes from the table row, not from the opened
                        // store.
                        value = GetValueByTag(MAPI33.Tags.PR_PROVIDER_DISPLAY, values);
                        store.Provider = (String)value;
                        break;
                    // Personal and unknown stores are rejected here with INVALIDARGUMENT, although
                    // StoreGetTableValues itself has a PERSONAL_STORE case.
                    case STORE_TYPE.UNKNOWN:
                    case STORE_TYPE.PERSONAL_STORE:
                        throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("The value of the arguement 'type' is an unexpected STORE_TYPE: {0}", type));
                    default:
                        throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, String.Format("The value of the arguement 'type' is an unhandled STORE_TYPE: {0}", type));
                }
            }
            finally
            {
                // storeObject is still null if anything before StoreGet threw, so only a store
                // that was actually opened is logged off.
                if (storeObject != null)
                    LogoffStore(storeObject);
            }
            return store;
        }

        /// <summary>
        /// Get Message's store along with entryID
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        private MAPI33.IMsgStore StoreGet(MAPI33.IMAPIFolder folder)
        {
            // Resolves the store that owns a folder by reading the folder's PR_STORE_ENTRYID and
            // opening it through the entry ID overload.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { folder }, System.Threading.Thread.CurrentThread.Name);
            object value = FolderPropertyGet(folder, MAPI33.Tags.PR_STORE_ENTRYID);

            MAPI33.ENTRYID entry = MAPI33.ENTRYID.Create((byte[])value);
            return StoreGet(entry); 
        }

        /// <summary>
        /// Open store by entryID
        /// </summary>
        /// <param name="storeID"></param>
        /// <returns></returns>
        private MAPI33.IMsgStore StoreGet(MAPI33.ENTRYID storeID)
        {
            // Opens a store by entry ID without UI, with best available access and MDB_NO_MAIL;
            // the caller must release it with LogoffStore.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { storeID }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.IMsgStore store = null;
            MAPI33.Error hr = _g.Session.OpenMsgStore(IntPtr.Zero, storeID, MAPI33.IMsgStore.IID, MAPI33.IMAPISession.FLAGS.MDB_NO_DIALOG | MAPI33.IMAPISession.FLAGS.BestAccess | MAPI33.IMAPISession.FLAGS.MDB_NO_MAIL, ref store);
            switch (hr)
            {
                case MAPI33.Error.Success:
                    break;
                // A failed call is checked against ProfileExists, so a profile removed during the
                // session yields STOREERROR instead of a generic MAPI failure.
                case MAPI33.Error.CallFailed:
                    if (!ProfileExists())
                        throw new MapiException(MapiErrorCodes.STOREERROR, "Profile deleted by user");
                    else
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
                case MAPI33.Error.InvalidEntryId:
                    throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Error opening mailbox, probably it does not exist or is disabled");
                // Unlike StoreLookUp, a failing provider here is not mapped to STOREDISMOUNTED and
                // is reported as a plain MAPICALLFAILED.
                case MAPI33.Error.FailOneProvider:
                default:
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
            }
            // Only a successfully opened store reaches this line and is passed to _mo.Add.
            _mo.Add(store);
            return store;
        }


        /// <summary>
        /// Notifies the information store that it can release all objects opened for that store. 
        /// The current MAPI session is automatically terminated by all message store providers. 
        /// Therefore, this method eliminates the need for an explicit call to MAPI33.MAPI.MAPILogoff.
        /// </summary>
        /// <param name="store"><see cref="MAPI33.IMsgStore"/></param>
        private void LogoffStore(MAPI33.IMsgStore store)
        {
            // The single-argument form always disposes the store after logging off.
            LogoffStore(store, true);
        }
        /// <summary>
        /// Calls <see cref="LogoffStore"/> and release allocated resources
        /// </summary>
        /// <param name="store"></param>
        /// <param name="dispose"></param>
        private void LogoffStore(MAPI33.IMsgStore store, bool dispose)
        {
            // Logs off with LOGOFF_NO_WAIT; the store is disposed only when dispose is true and
            // the logoff succeeded, because a failing logoff throws before the dispose step.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { store, dispose }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.IMsgStore.FLAGS flags = MAPI33.IMsgStore.FLAGS.LOGOFF_NO_WAIT;
            MAPI33.Error hr = store.StoreLogoff(ref flags);
            if (hr != MAPI33.Error.Success)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("StoreLogoff on object IMsgStore failed with hr={0}", hr));
            //there should be no saved AddRefs or Releases of the objects created with IMsgStore.OpenProperty()
            if (dispose)
                store.Dispose();
            store = null;
        }


        /// <summary>
        /// Retrieve the entryid of top level EDBSYS_DESCEND folder with read-only permissions
        /// </summary>
        /// <param name="storeEntryID">Store entry ID</param>
        /// <returns></returns>
        private MAPI33.IMAPIFolder GetStoreSubtreeFolder(MAPI33.ENTRYID storeEntryID)
        {
            // Read-only by default.
            return GetStoreSubtreeFolder(storeEntryID, false);
        }
        /// <summary>
        /// Retreive top level folder for specified Store
        /// </summary>
        /// <param name="storeID">Store entry ID</param>
        /// <param name="makeModifiable">Make folder modifiable or not</param>
        /// <returns></returns>
        private MAPI33.IMAPIFolder GetStoreSubtreeFolder(MAPI33.ENTRYID storeID, bool makeModifiable)
        {
            // Opens the store, fetches its IPM subtree folder, then logs the store off in finally;
            // on success the caller owns the returned folder and must dispose it.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { storeID, makeModifiable }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.IMsgStore store = null;
            MAPI33.IMAPIFolder folder = null;

            try
            {
                // If StoreGet throws, store stays null and the finally block logs nothing off.
                store = StoreGet(storeID);
                folder = GetStoreSubtreeFolder(store, makeModifiable);
            }
            finally
            {
                if (store != null)
                    LogoffStore(store);
            }

            return folder; 
        }

        /// <summary>
        /// Retrieve the entryid of top level EDBSYS_DESCEND folder with read-only permissions
        /// </summary>
        /// <param name="store"><see cref="MAPI33.IMsgStore"/></param>
        /// <returns>Top level <see cref="MAPI33.IMAPIFolder"/> folder with read-only permissions</returns>
        private MAPI33.IMAPIFolder GetStoreSubtreeFolder(MAPI33.IMsgStore store)
        {
            // Read-only overload for an already opened store, which stays owned by the caller.
            return GetStoreSubtreeFolder(store, false);
        }
        /// <summary>
        /// Retreive the entryid of top level EDBSYS_DESCEND folder
        /// </summary>
        /// <param name="store"><see cref="MAPI33.IMsgStore"/></param>
        /// <param name="makeModifiable">Make folder modifiable or not</param>
        /// <returns></returns>
        private MAPI33.IMAPIFolder GetStoreSubtreeFolder(MAPI33.IMsgStore store, bool makeModifiable)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { store, makeModifiable }, System.Threading.Thread.CurrentThread.Name);
            // PR_IPM_SUBTREE_ENTRYID identifies the top folder of the store's interpersonal
            // message hierarchy; its bytes are wrapped as an ENTRYID and opened through FolderGet
            // with the requested modifiability.
            object value = StorePropertyGet(store, MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID);

            MAPI33.ENTRYID entry = MAPI33.ENTRYID.Create((byte[])value);
            return FolderGet(store, entry, makeModifiable);
        }

        /// <summary>
        /// Provide a set of store rows by calling MAPI's IMAPISession.GetMsgStoresTable
        /// </summary>
        /// <param name="type"><see cref="STORE_TYPE"/></param>
        /// <returns>Set of store's Values</returns>
        private MAPI33.MapiTypes.Value[] StoreGetTableValues(STORE_TYPE type)
        {
            // Maps the store type to its MDB provider GUID, then returns the values of the single
            // matching row of the session's store table.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { type }, System.Threading.Thread.CurrentThread.Name);
            byte[] guid;
            switch (type)
            {
                case STORE_TYPE.MAILBOX_STORE:
                    guid = MAPI33.WellKnownValues.PR_MDB_PROVIDER.PrimaryUserGuid;
                    break;
                case STORE_TYPE.PUBLIC_FOLDER_STORE:
                    guid = MAPI33.WellKnownValues.PR_MDB_PROVIDER.PublicGuid;
                    break;
                case STORE_TYPE.PERSONAL_STORE:
                    guid = MAPI33.WellKnownValues.PR_MDB_PROVIDER.PersonalGuid;
                    break;
                // UNKNOWN and any value outside the handled cases are rejected before the session
                // is touched.
                case STORE_TYPE.UNKNOWN:
                    throw new MapiException(MapiErrorCodes.STOREERROR, String.Format("Unexpected STORE_TYPE: {0}", type));
                default:
                    throw new MapiException(MapiErrorCodes.STOREERROR, String.Format("Unhandled STORE_TYPE: {0}", type));
            }

            MAPI33.Error hr;
            MAPI33.IMAPITable table = null;
            // The table is released by the using block below; table_values is declared outside it
            // so the fetched row is still available to MakeValues.
            hr = _g.Session.GetMsgStoresTable(0, out table);
            if (hr != MAPI33.Error.Success)
                throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetMsgStoresTable on object IMAPISession failed with hr={0}", hr));

            MAPI33.MapiTypes.Value[,] table_values;
            using (table)
            {
                // Rows must match both the provider GUID and PR_RESOURCE_TYPE 33; ServerQuery uses
                // the same resource filter but accepts either the private or the public provider.
                MAPI33.MapiRestrictions.Restriction restriction = new MAPI33.MapiRestrictions.And(
                    new MAPI33.MapiRestrictions.Compare(MAPI33.Tags.PR_MDB_PROVIDER, MAPI33.MapiRestrictions.Compare.TYPES.Equal, new MAPI33.MapiTypes.MapiBinary(MAPI33.Tags.PR_MDB_PROVIDER, guid)),
                    new MAPI33.MapiRestrictions.Compare(MAPI33.Tags.PR_RESOURCE_TYPE, MAPI33.MapiRestrictions.Compare.TYPES.Equal, new MAPI33.MapiTypes.MapiInt32(MAPI33.Tags.PR_RESOURCE_TYPE, 33)));

                hr = table.Restrict(restriction, MAPI33.IMAPITable.FLAGS.Async);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("Restrict on object IMAPITable failed with hr={0}", hr));

                // The count is taken after Restrict, so it covers only matching rows.
                int rowsCount;
                hr = table.GetRowCount(out rowsCount);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
                
                // Exactly one match is required; for example two mailbox-store rows give "2 rows
                // found, exactly 1 expected."
                if (rowsCount == 0)
                    throw new MapiException(MapiErrorCodes.STOREERROR, "No rows found, exactly 1 expected");
                else
                if (rowsCount != 1)
                    throw new MapiException(MapiErrorCodes.STOREERROR, String.Format("{0} rows found, exactly 1 expected.", rowsCount));

                // Columns are set after counting and include every tag the callers read from the
                // row, among them PR_ENTRYID, PR_RESOURCE_FLAGS and PR_PROVIDER_DISPLAY.
                hr = table.SetColumns(new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID, MAPI33.Tags.PR_INSTANCE_KEY, MAPI33.Tags.PR_DISPLAY_NAME, MAPI33.Tags.PR_RESOURCE_FLAGS, MAPI33.Tags.PR_SERVICE_UID, MAPI33.Tags.PR_PROVIDER_DISPLAY }, MAPI33.IMAPITable.FLAGS.Async);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SetColumns on object IMAPITable failed with hr={0}", hr));

                // rowsCount is 1 here; NoAdvance reads that row without moving the cursor.
                hr = table.QueryRows(rowsCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out table_values);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
            }

            // Only row 0 is returned, which after the count check is the only row.
            return MakeValues(table_values, 0);
        }

        /// <summary>
        /// Provide an existing message information store by specific store type
        /// </summary>
        /// <param name="type"><see cref="STORE_TYPE"/></param>
        /// <returns>Message information store</returns>
        private MAPI33.IMsgStore StoreLookUp(STORE_TYPE type)
        {
            // Opens the single store of the given type and maps each OpenMsgStore failure to its
            // own MapiException code; MailboxStoreQuery, IsStoreMounted and MailboxIsAccessible
            // rely on this mapping.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { type }, System.Threading.Thread.CurrentThread.Name);

            //"[..] A MAPI application may have to call the Information store provider interface,
            //using IMAPISession::GetMsgStoresTable to get the default message store for the session.
            //To obtain a list of all message stores associated with a session, it calls IMAPISession::GetMsgStoresTable"
            MAPI33.MapiTypes.Value[] values = StoreGetTableValues(type);

            // The entry ID comes from the restricted table row, so a type with no row or several
            // rows has already thrown.
            object value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
            MAPI33.ENTRYID entry = MAPI33.ENTRYID.Create((byte[])value);
            
            MAPI33.IMsgStore store = null;
            // Uses the same open flags as StoreGet(ENTRYID).
            MAPI33.Error hr = _g.Session.OpenMsgStore(IntPtr.Zero, entry, MAPI33.IMsgStore.IID, MAPI33.IMAPISession.FLAGS.MDB_NO_DIALOG | MAPI33.IMAPISession.FLAGS.BestAccess | MAPI33.IMAPISession.FLAGS.MDB_NO_MAIL, ref store);
            // flags is only filled from PR_RESOURCE_FLAGS in the personal-store branches below.
            ulong flags = 0;
            switch (hr)
            {
                case MAPI33.Error.Success:
                    break;
                case MAPI33.Error.InvalidEntryId:
                    throw new MapiException(MapiErrorCodes.UNKNOWERROR, "Error opening mailbox, probably it does not exist or is disabled");
                // For a personal store with bit 0x800 set in PR_RESOURCE_FLAGS the caller gets
                // STOREERROR asking for ConfigureMsgService; every other unconfigured case ends as
                // MAPICALLFAILED.
                case MAPI33.Error.Unconfigured:
                    if (type == STORE_TYPE.PERSONAL_STORE)
                    {
                        value = GetValueByTag(MAPI33.Tags.PR_RESOURCE_FLAGS, values);
                        flags = Convert.ToUInt64(value);
                        if ((flags & 0x800UL) == 0x800UL)
                            throw new MapiException(MapiErrorCodes.STOREERROR, "Call 'ConfigureMsgService' first.");
                    }
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
                // A failing provider first triggers environment checks, which can throw their own
                // configuration errors before the store itself is judged.
                case MAPI33.Error.FailOneProvider:
                    // The service-pack check runs only for local sessions that are not Exchange
                    // 2007.
                    if (!_g.IsExchange2007 && !_remote)
                        ValidateExchange2003SP(2);
                    // A stopped information store service is reported as a configuration error
                    // rather than as a dismounted store.
                    if (!IsWindowsServiceRunning(MICROSOFT_EXCHANGE_INFORMATION_STORE_NAME))
                        throw new MapiConfigurationException(MapiErrorCodes.CONFIGURATIONERROR, String.Format("The Windows Service '{0}' is not running.", MICROSOFT_EXCHANGE_INFORMATION_STORE_NAME));

                    // For personal stores bit 0x800 chooses between STOREERROR and MAPICALLFAILED;
                    // mailbox and public stores end as STOREDISMOUNTED, which MailboxStoreQuery
                    // and IsStoreMounted catch and report as not mounted.
                    if (type == STORE_TYPE.PERSONAL_STORE)
                    {
                        value = GetValueByTag(MAPI33.Tags.PR_RESOURCE_FLAGS, values);
                        flags = Convert.ToUInt64(value);
                        if ((flags & 0x800UL) == 0x800UL)
                            throw new MapiException(MapiErrorCodes.STOREERROR, "Session must be reopened first");
                        else
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
                    }
                    else
                        throw new MapiException(MapiErrorCodes.STOREDISMOUNTED, "Store is dismounted.");
                // As in StoreGet, a deleted profile is distinguished from a generic call failure.
                case MAPI33.Error.CallFailed:
                    if (!ProfileExists())
                        throw new MapiException(MapiErrorCodes.STOREERROR, "Profile deleted by user");
                    else
                        throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
                default:
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenMsgStore on object IMAPISession failed with hr={0}", hr));
            }
                // Reached only on success; the opened store is passed to _mo.Add and returned, and
                // the caller logs it off.
                _mo.Add(store);

            return store;
        }


        /// <summary>
        /// Retrieve the hierarchy table of subfolders for specified folder
        /// </summary>
        /// <param name="folder"><see cref="MAPI33.IMAPIFolder"/></param>
        /// <returns><see cref="MAPI33.IMAPITable"/></returns>
        private MAPI33.IMAPITable GetTable(MAPI33.IMAPIFolder folder)
        {
            // Opens the folder's PR_CONTAINER_HIERARCHY property as a table of its direct
            // subfolders.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { folder }, System.Threading.Thread.CurrentThread.Name);
            MAPI33.IMAPITable table = null;
            MAPI33.IUnknown tableAsIUnknown = null;
            try
            {
                MAPI33.Error hr = folder.OpenProperty(MAPI33.Tags.PR_CONTAINER_HIERARCHY, MAPI33.IMAPITable.IID, 0, 0, out tableAsIUnknown);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("OpenProperty on object IMAPIFolder failed with hr={0}", hr));

                // The interface from OpenProperty is cast to IMAPITable and passed to _mo.Add; the
                // finally block then disposes the IUnknown reference whether or not OpenProperty
                // succeeded.
                table = (MAPI33.IMAPITable)tableAsIUnknown;
                _mo.Add(table);
            }
            finally
            {
                if (tableAsIUnknown != null)
                    tableAsIUnknown.Dispose();
            }
            // The caller owns the returned table; SubfoldersGetTotalItemsCount disposes it with
            // using.
            return table;
        }
        
        /// <summary>
        /// Count items for specified folder and all its subfolders
        /// </summary>
        /// <param name="folder">Folder</param>
        /// <returns>Total number of items</returns>
        private int SubfoldersGetTotalItemsCount(MAPI33.IMAPIFolder folder)
        {
            // Sums PR_CONTENT_COUNT over every folder below the given one, recursing wherever
            // PR_SUBFOLDERS is true; the given folder's own count is not added, only its
            // descendants' counts.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.All, new object[] { folder }, System.Threading.Thread.CurrentThread.Name);
            int total_count = 0;

            object value = FolderPropertyGet(folder, MAPI33.Tags.PR_DISPLAY_NAME);
            String name = (String)value;

            //get subfolders table
            MAPI33.IMAPITable table = GetTable(folder);

            using (table)
            {
                // An empty hierarchy table returns 0 early, which also ends the recursion at leaf
                // folders.
                int total_rows = 0;
                MAPI33.Error hr = table.GetRowCount(out total_rows);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));

                //no rows
                if (total_rows == 0)
                    return 0;

                // Only the entry ID and display name are needed to open and name each child.
                hr = table.SetColumns(new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID, MAPI33.Tags.PR_DISPLAY_NAME }, MAPI33.IMAPITable.FLAGS.Async);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("SetColumns on object IMAPITable failed with hr={0}", hr));

                MAPI33.MapiTypes.Value[,] table_values;
                // The first fetch asks for every row, but the returned buffer may hold fewer, so
                // the loop refetches when it runs out.
                hr = table.QueryRows(total_rows, MAPI33.IMAPITable.FLAGS.None, out table_values);
                if (hr != MAPI33.Error.Success)
                    throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));

                // batch_rows counts rows still unread and r is the position in the current buffer;
                // with 5 rows and a first buffer of 3, rows 0 to 2 are read, then with r at 3 and
                // batch_rows at 2 the remaining 2 rows are fetched and r resets to 0.
                int batch_rows = total_rows;
                int r = 0;
                for (int row_id = 0; row_id < total_rows; row_id++)
                {
                    //check if batch is completed, if so: refetch
                    if (r == table_values.GetLength(0))
                    {
                        // QueryRows continues from where the previous fetch left the cursor, so
                        // the new batch starts after the last row read.
                        hr = table.QueryRows(batch_rows, MAPI33.IMAPITable.FLAGS.None, out table_values);
                        if (hr != MAPI33.Error.Success)
                            throw new MapiException(MapiErrorCodes.MAPICALLFAILED, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                        r = 0;
                    }

                    MAPI33.MapiTypes.Value[] row_values = MakeValues(table_values, r);
                    value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, row_values);
                    MAPI33.ENTRYID entry = MAPI33.ENTRYID.Create((byte[])value);

                    //name
                    value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME, row_values);
                    name = (String)value;

                    // Each child is opened relative to the parent folder and disposed once its
                    // counts are read.
                    MAPI33.IMAPIFolder subfolder = FolderGet(entry, folder);
                    using (subfolder)
                    {
                        //count items
                        value = FolderPropertyGet(subfolder, MAPI33.Tags.PR_CONTENT_COUNT);
                        // PR_CONTENT_COUNT counts the items in this subfolder only, not in its
                        // children.
                        total_count += Convert.ToInt32(value);

                        //must we go deeper...
                        value = FolderPropertyGet(subfolder, MAPI33.Tags.PR_SUBFOLDERS);
                        // Recursion happens only when PR_SUBFOLDERS is true, so leaf folders cost
                        // no hierarchy table; each level adds its children's counts to its own
                        // total.
                        if (Convert.ToBoolean(value))
                            total_count += SubfoldersGetTotalItemsCount(subfolder);
                    }
            
                    r++;
                    batch_rows--;
                }
            }
            return total_count;
        }
    }
}
