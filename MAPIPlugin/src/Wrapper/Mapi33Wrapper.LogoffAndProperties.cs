/*
 * Wraps the MAPI33 session life cycle and property access for the wrapper class. Relogon, Logoff
 * and Uninitialize move the shared status flags and the session held in _g through logoff,
 * release, optional profile removal and a fresh LogonEx. Every logoff path needs INITIALIZED and,
 * except Relogon, LOGON_SUCCEDED set first, so calls must follow initialize, logon, logoff,
 * uninitialize. The getters read one tagged property through GetProps and GetValueByTag, and the
 * Add methods resolve a string name to a named property ID, build a typed Value through
 * MAPI33TypeGet and PropertyGet, then set and save it. Failures surface as Helpers.MapiException
 * with a numeric code.
 */
using System;
using System.Security;
using System.Net.NetworkInformation;
using System.Collections;
using System.Threading;
using System.DirectoryServices;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using MAPI33;
using MAPI33.MapiTypes;
using __MAPI33__INTERNALS__;

using GlobalHelper = MAPIPlugin.Helpers.Global;

using DiagnosticsService = GarneVio.Diagnostics.Interfaces.DiagnosticsService;
using CBResources = GarneVio.Resources.Constants;

namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        /// <summary>
        /// HRESULT that LogonEx can return; Relogon matches it to tell a deleted profile (code 8)
        /// apart from other logon failures (code 7).
        /// </summary>
        private const Error ErrorLogonFailed = unchecked((Error)0x80040111);

        /// <summary>
        /// Warning result from GetProps that still carries a values array, so the property getters
        /// accept it alongside zero instead of throwing.
        /// </summary>
        private const Error WarningErrorsReturned = (Error)0x00040380;

        /// <summary>
        /// Replaces the current session with a new one on the same profile. It logs off, releases
        /// the session, then logs on again with the flags used for an explicit, new, mail-less
        /// session. Unlike Logoff, it checks no status flags first, so the caller must hold an open
        /// session in _g.Session.
        /// </summary>
        private void Relogon()
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }, Thread.CurrentThread.Name);

            // A non-zero result throws at once, before any status bit or session reference
            // changes.
            MAPI33.Error hr = _g.Session.Logoff(IntPtr.Zero, 0);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("Logoff on IMAPISession failed with hr={0}", hr));
            // XOR only touches LOGON_SUCCEDED and leaves INITIALIZED and every other status bit as
            // it was.
            _g.Status = _g.Status ^ STATUS_TYPE.LOGON_SUCCEDED;

            // A failing Dispose is only logged, so the new logon still goes ahead. _g.Session is
            // set to null only when Dispose returned normally, because the assignment sits inside
            // the try.
            try
            {
                ((Unknown)_g.Session).Dispose();
                // Clearing the field before LogonEx lets the ref parameter receive the new session
                // object.
                _g.Session = null;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                        , "Thread name: " + Thread.CurrentThread.Name
                                                                        , ex.ToString(), ex.StackTrace);
            }

            // NTService joins the flags only when _g.AsService is true. IIf returns an object, so
            // it is cast back, and default(MAPI.FLAGS) adds no bits in the false case.
            hr = MAPI.LogonEx(IntPtr.Zero
                            , _g.ProfileName
                            , null
                            , MAPI.FLAGS.NewSession | MAPI.FLAGS.Extended
                                | ((MAPI.FLAGS)Helpers.Global.IIf(_g.AsService, MAPI.FLAGS.NTService, default(MAPI.FLAGS)))
                                | MAPI.FLAGS.NoMail
                                | MAPI.FLAGS.ExplicitProfile
                            , ref _g.Session);
            // Only a zero result restores the logged-on state. Every other result throws and
            // leaves LOGON_SUCCEDED cleared.
            switch (hr)
            {
                case 0:
                    _g.Status = _g.Status | STATUS_TYPE.LOGON_SUCCEDED;
                    // The new session is passed to _mo only after a successful logon, so failed
                    // attempts never reach it.
                    _mo.Add(_g.Session);
                    break;
                // ProfileExists is checked only for this specific failure. A missing profile gives
                // code 8, so callers can treat user deletion separately from a generic logon
                // failure with code 7.
                case ErrorLogonFailed:
                    if (!ProfileExists())
                        throw new Helpers.MapiException(8
                                                                                                , "Profile deleted by user");
                    throw new Helpers.MapiException(7, String.Format("LogonEx failed with hr={0}", hr));
                default:
                    throw new Helpers.MapiException(7, String.Format("LogonEx failed with hr={0}", hr));
            }
        }

        /// <summary>
        /// Logoffs from the exchange server and removes the account currently in use
        /// </summary>
        public void Logoff()
        {
            // Defaults to removing the profile. Callers that must keep the profile for a later
            // logon need the overload with false.
            Logoff(true);
        }

        /// <summary>
        /// Logoffs from the exchange server and removes the account currently in use
        /// </summary>
        public void Logoff(bool deleteProfile)
        {
            // Ends the session and, if asked, deletes the profile. It throws code 12 when the
            // wrapper is not initialized or not logged on, and both checks run before anything
            // changes.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { deleteProfile }, Thread.CurrentThread.Name);

            MAPI33.Error hr;

            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
                throw new Helpers.MapiException(12, "Not initialized yet");
            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
                throw new Helpers.MapiException(12, "Not logged in yet");

            // The session logoff runs before ProfileRemove, so the profile is no longer in use by
            // this session when it is deleted. A failure here throws with status, profile and
            // session all unchanged.
            hr = _g.Session.Logoff(IntPtr.Zero, 0);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("Logoff on IMAPISession failed with hr={0}", hr));

            if (deleteProfile)
            {
                ProfileRemove(_g.ProfileName);
                // ProfileName is cleared only after removal returns, so if ProfileRemove throws,
                // the name is still there for the caller to retry or inspect.
                _g.ProfileName = null;
            }

            // LOGON_SUCCEDED was checked above, so this XOR clears it and leaves the other flags
            // alone.
            _g.Status = _g.Status ^ STATUS_TYPE.LOGON_SUCCEDED;

            // Same release pattern as Relogon: errors from Dispose are logged and swallowed, and
            // the field is nulled only on success.
            try
            {
                ((Unknown)_g.Session).Dispose();
                _g.Session = null;
            }
            catch (Exception ex)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                        , "Thread name: " + Thread.CurrentThread.Name
                                                                        , ex.ToString(), ex.StackTrace);
            }

            // The stored server record is reset, so code that reads _g.Server after logoff sees
            // its default value and not the previous server.
            _g.Server = default(SERVER);
        }

        /// <summary>
        /// Uninitializes MAPI, frees holded resources
        /// </summary>
        public void Uninitialize()
        {
            // Defaults to forcing a logoff. Through the parameterless Logoff, that also deletes
            // the profile.
            Uninitialize(true);
        }

        /// <summary>
        /// Uninitializes MAPI, frees holded resources
        /// </summary>
        /// <param name="forceLogoff">Calls the Logoff() method if necessary (session is opened)</param>
        public void Uninitialize(bool forceLogoff)
        {
            // Shuts MAPI down for this wrapper. It throws code 10 if not initialized. If a session
            // is still open, it throws code 10 when forceLogoff is false, and otherwise calls
            // Logoff(), which also removes the profile.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { forceLogoff }, Thread.CurrentThread.Name);

            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
                throw new Helpers.MapiException(10, "Not initialized yet");
            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) == STATUS_TYPE.LOGON_SUCCEDED)
            {
                if (!forceLogoff)
                    throw new Helpers.MapiException(10, "Must be logged off first");
                Logoff();
            }

            // MAPI.Uninitialize runs only after any session is logged off, then Dispose(false)
            // releases what the wrapper holds.
            MAPI.Uninitialize();
            Dispose(false);
        }

        /// <summary>
        ///  Provides a new name, based on specified one, how will not collide with one of mailboxes list starting at first one
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string MailboxGetNewName(string name)
        {
            // Returns a variant of name that does not collide with existing mailbox display names
            // on _g.Server. It opens the mailbox store, reads the mailbox table sorted by display
            // name, skips ignored mailboxes, and passes the rest to GlobalHelper.GetNewCopyOfName.
            // The store is always released in the finally block, including on the early return and
            // on exceptions.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { name }, Thread.CurrentThread.Name);

            string retValue = name;

            ArrayList mailboxes = new ArrayList();

            IMsgStore tmpStore = null;
            try
            {
                // The store lookup sits inside the try, so if it throws, tmpStore stays null and
                // the finally block skips LogoffStore.
                tmpStore = StoreLookUp(STORE_TYPE.MAILBOX_STORE);

                IExchangeManageStore5 ems = IExchangeManageStore5.FromIMsgStore(tmpStore);

                // The using blocks dispose the manage-store interface and the table even when a
                // MAPI call throws partway through.
                using (IExchangeManageStore5 container = ems)
                {
                    IMAPITable table;

                    // The table is scoped to the server's distinguished name and asks for Unicode,
                    // which matches the _W display-name column requested next.
                    MAPI33.Error hr = container.GetMailboxTable(_g.Server.DistinguishedName
                                                                            , out table
                                                                            , IExchangeManageStore.FLAGS.Unicode);
                    if (hr != 0)
                        throw new Helpers.MapiException(7, String.Format("GetMailboxTable on object IExchangeManageStore5 failed with hr={0}", hr));

                    using (IMAPITable containerContents = table)
                    {
                        // Only PR_DISPLAY_NAME_W is requested, so each row holds just the name
                        // that GetValueByTag reads below.
                        hr = table.SetColumns(new Tags[] { Tags.PR_DISPLAY_NAME_W }
                                                                        , IMAPITable.FLAGS.BATCH);
                        if (hr != 0)
                            throw new Helpers.MapiException(7, String.Format("SetColumns on object {0} failed with hr={1}", "IMAPITable", hr));

                        // A single ascending sort segment on the display name. SortOrderSet(1) and
                        // a one-element Segments array must agree in count.
                        SortOrder order = new SortOrder();
                        order.Tag = Tags.PR_DISPLAY_NAME_W;
                        order.Order = SortOrder.TYPE.Ascending;

                        SortOrderSet orderSet = new SortOrderSet(1);
                        orderSet.Segments = new SortOrder[] { order };

                        hr = table.SortTable(orderSet
                                                , IMAPITable.FLAGS.BATCH);
                        if (hr != 0)
                            throw new Helpers.MapiException(7, String.Format("SortTable on object {0} failed with hr={1}", "IMAPITable", hr));

                        int rowCount;

                        hr = table.GetRowCount(out rowCount);
                        if (hr != 0)
                            throw new Helpers.MapiException(7, String.Format("GetRowCount on object {0} failed with hr={1}", "IMAPITable", hr));

                        // An empty table means there is nothing to collide with, so the name comes
                        // back unchanged. The finally block still releases the store.
                        if (rowCount == 0)
                        {
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                                    , "Mailbox store has no rows - Thread name: " + Thread.CurrentThread.Name);
                            return name;
                        }

                        Value[,] rows;

                        // All rows are asked for in one call. The first dimension of rows is the
                        // row index, so GetLength(0) is the number actually returned.
                        hr = table.QueryRows(rowCount
                                                                , IMAPITable.FLAGS.BATCH
                                                                , out rows);
                        if (hr != 0)
                            throw new Helpers.MapiException(7, String.Format("QueryRows on object {0} failed with hr={1}", "IMAPITable", hr));

                        // Fewer rows than GetRowCount reported throws code 13 instead of silently
                        // checking names against a partial list. For example, 120 counted and 100
                        // returned fails here.
                        if (rowCount > rows.GetLength(0))
                            throw new Helpers.MapiException(13, String.Format("Rows counter contains more rows({0}) than buffer({1}). Batch fetching must be used"
                                                                                        , rowCount
                                                                                        , rows.GetLength(0)));

                        Value[] values = null;
                        string rvsString = null;

                        object displayName = null;
                        string mailbox = null;

                        for (int i = 0; i < rowCount; i++)
                        {
                            // MakeValues takes row i out of the two-dimensional buffer as a flat
                            // Value array for the per-row lookups.
                            values = MakeValues(rows, i);
                            rvsString = ValueArrayToString(values);

                            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                                    , String.Format("{0}/{1}: [{2}]", i + 1, rowCount, rvsString)
                                                                                        + " - Thread name: " + Thread.CurrentThread.Name);

                            displayName = GetValueByTag(Tags.PR_DISPLAY_NAME_W, values);

                            // The direct cast gives null when the column value is null. A value of
                            // another type throws InvalidCastException.
                            mailbox = (string)displayName;

                            // Mailboxes that IsIgnoredMailbox rejects are left out of the
                            // collision list, so their names do not affect the generated name.
                            if (IsIgnoredMailbox(mailbox))
                            {
                                DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                                            , String.Format("skipping system mailbox '{0}'", mailbox)
                                                                                                    + " - Thread name: " + Thread.CurrentThread.Name);
                                continue;
                            }
                            mailboxes.Add(mailbox);
                        }
                    }
                }

                // Reached only when rowCount is above zero. The collected names, in ascending
                // display-name order, are the set the new name must avoid.
                retValue = GlobalHelper.GetNewCopyOfName(name, mailboxes);
            }
            finally
            {
                if (tmpStore != null)
                {
                    LogoffStore(tmpStore);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Tries to deduse expected mapi type from the specified value
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns></returns>
        private TagTypes MAPI33TypeGet(object value)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { value }, Thread.CurrentThread.Name);

            // Maps a .NET value to the MAPI33 property type used when creating named properties:
            // string to TypeString8, DateTime to TypeSysTime, ENTRYID to TypeBinary. The checks
            // compare exact runtime types, so derived types are rejected. A null value makes
            // GetType throw NullReferenceException before any check. Anything else throws code 2.
            if (value.GetType() == typeof(string))
                return TagTypes.TypeString8;
            if (value.GetType() == typeof(System.DateTime))
                return TagTypes.TypeSysTime;
            if (value.GetType() == typeof(MAPI33.ENTRYID))
                return TagTypes.TypeBinary;

            throw new Helpers.MapiException(2, String.Format("Argument 'value' has an unhandled type '{0}'", value.GetType().Name));
        }

        /// <summary>
        /// Reads specified property from the specified address list
        /// Fails exception if property not available
        /// </summary>
        /// <param name="addressList">Address list</param>
        /// <param name="tag">Tag of expected property</param>
        /// <returns>Value of property</returns>
        private object AddressListPropertyGet(IABContainer addressList, Tags tag)
        {
            // Defaults to failIfNull true, so a missing property throws instead of returning null.
            return AddressListPropertyGet(addressList, tag, true);
        }

        /// <summary>
        /// Reads specified property from the specified address list
        /// </summary>
        /// <param name="addressList">Address list</param>
        /// <param name="tag">Tag of expected property</param>
        /// <param name="failIfNull">Fails if specified property does not exists</param>
        /// <returns>Value of property</returns>
        private object AddressListPropertyGet(IABContainer addressList, Tags tag, bool failIfNull)
        {
            // Reads one property from an address-book container. Zero and WarningErrorsReturned
            // both go on to GetValueByTag, and any other result throws code 7. A null result
            // throws code 2 only when failIfNull is set, and otherwise returns null.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { addressList, tag, failIfNull }, Thread.CurrentThread.Name);

            object retValue = null;

            Value[] values;

            MAPI33.Error hr = addressList.GetProps(new Tags[] { tag }
                                                                                            , 0, out values);
            if (hr != 0 && hr != WarningErrorsReturned)
                throw new Helpers.MapiException(7, String.Format("GetProps on object {0} failed with hr={1}", "IABContainer", hr));

            retValue = GetValueByTag(tag, values);

            // Null covers both a property that is absent and one that GetValueByTag could not find
            // in the returned values.
            if (retValue == null)
                if (failIfNull)
                    throw new Helpers.MapiException(2, String.Format("Property '{0}' is not available", tag));

            return retValue;
        }

        /// <summary>
        /// Reads specified property from the specified profile section
        /// Fails on exception if specified property is not available
        /// </summary>
        /// <param name="section">Profile section</param>
        /// <param name="tag">Tag of expected property</param>
        /// <returns>Value of property</returns>
        private object ProfilePropertyGet(IProfSect section, Tags tag)
        {
            // Defaults to failIfNull true.
            return ProfilePropertyGet(section, tag, true);
        }

        /// <summary>
        /// Reads specified property from the specified profile section
        /// </summary>
        /// <param name="section">Profile section</param>
        /// <param name="tag">Tag of expected property</param>
        /// <param name="failIfNull">Fails if specified property does not exists</param>
        /// <returns>Value of property</returns>
        private object ProfilePropertyGet(IProfSect section, Tags tag, bool failIfNull)
        {
            // Same read pattern as AddressListPropertyGet, but for a profile section, and it logs
            // the warning case before extracting the value. Any result other than zero or the
            // warning throws code 7 naming IProfSect.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { section, tag, failIfNull }, Thread.CurrentThread.Name);

            object retValue = null;

            Value[] values;

            MAPI33.Error hr = section.GetProps(new Tags[] { tag }
                                                                                    , 0, out values);
            switch (hr)
            {
                case 0:
                    retValue = GetValueByTag(tag, values);
                    break;
                case WarningErrorsReturned:
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                            , "Errors returned, not all properties accessible - Thread name: " + Thread.CurrentThread.Name);
                    retValue = GetValueByTag(tag, values);
                    break;
                default:
                    throw new Helpers.MapiException(7
                                                                , String.Format("GetProps on object {0} failed with hr={1}", "IProfSect", hr));
            }

            // With failIfNull false, a property the profile lacks comes back as null, so callers
            // must handle null themselves.
            if (retValue == null)
                if (failIfNull)
                    throw new Helpers.MapiException(2
                                                                , String.Format("Profile property '{0}' is not available", tag));

            return retValue;
        }

        /// <summary>
        /// Reads specified property from the specified mail user
        /// Fails on exception if specified property is not available
        /// </summary>
        /// <param name="recipient">Mail user</param>
        /// <param name="tag">Tag of expected property</param>
        /// <returns>Value of property</returns>
        private object RecipientPropertyGet(IMailUser recipient, Tags tag)
        {
            // Defaults to failIfNull true.
            return RecipientPropertyGet(recipient, tag, true);
        }

        /// <summary>
        /// Reads specified property from the specified mail user
        /// </summary>
        /// <param name="recipient">Mail user</param>
        /// <param name="tag">Tag of expected property</param>
        /// <param name="failIfNull">Fails if specified property does not exists</param>
        /// <returns>Value of property</returns>
        private object RecipientPropertyGet(IMailUser recipient, Tags tag, bool failIfNull)
        {
            // Reads one property from a mail user with the same rules as the address-list getter:
            // the warning result is accepted without logging, other non-zero results throw code 7,
            // and a missing value throws code 2 only when failIfNull is true.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { recipient, tag, failIfNull }, Thread.CurrentThread.Name);

            object retValue = null;

            Value[] values;

            MAPI33.Error hr = recipient.GetProps(new Tags[] { tag }
                                                                                            , 0, out values);
            if (hr != 0 && hr != WarningErrorsReturned)
                throw new Helpers.MapiException(7, String.Format("GetProps on object {0} failed with hr={1}", "IMailUser", hr));

            retValue = GetValueByTag(tag, values);

            if (retValue == null)
                if (failIfNull)
                    throw new Helpers.MapiException(2
                                                                , String.Format("Maul user property {0} is not available", tag));

            return retValue;
        }

        /// <summary>
        /// Reads specified property from the specified message
        /// Fails on exception if specified property is not available
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="tag">Tag of expected property</param>
        /// <returns>Value of property</returns>
        private object MessagePropertyGet(IMessage message, Tags tag)
        {
            // Defaults to failIfNull true.
            return MessagePropertyGet(message, tag, true);
        }

        /// <summary>
        /// Reads specified property from the specified message
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="tag">Tag of expected property</param>
        /// <param name="failIfNull">Fails if specified property does not exists</param>
        /// <returns>Value of property</returns>
        private object MessagePropertyGet(IMessage message, Tags tag, bool failIfNull)
        {
            // Reads one message property. It logs the warning result like the profile getter,
            // throws code 7 on other failures, and throws code 2 on a null value if failIfNull is
            // set.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { message, tag, failIfNull }, Thread.CurrentThread.Name);

            object retValue = null;

            Value[] values;

            MAPI33.Error hr = message.GetProps(new Tags[] { tag }
                                                                                    , 0, out values);
            switch (hr)
            {
                case 0:
                    retValue = GetValueByTag(tag, values);
                    break;
                case WarningErrorsReturned:
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { }
                                                                            , "Errors returned, not all properties accessible - Thread name: " + Thread.CurrentThread.Name);
                    retValue = GetValueByTag(tag, values);
                    break;
                default:
                    throw new Helpers.MapiException(7
                                                                , String.Format("GetProps on object {0} failed with hr={1}", "IMessage", hr));
            }
            if (retValue == null)
                if (failIfNull)
                    throw new Helpers.MapiException(2
                                                                , String.Format("Message property {0} is not available", tag));

            return retValue;
        }

        /// <summary>
        ///Provide a MAPI33.MapiTypes.Value structure for a given value and property tag
        /// </summary>
        /// <param name="value">Value for conversion</param>
        /// <param name="tag">Property used for conversion</param>
        private Value PropertyGet(object value, Tags tag)
        {
            // Builds a single Value for value under tag. The tag is rebuilt from the ID of the
            // given tag and the type from MAPI33TypeGet, so any type bits in the incoming tag are
            // replaced. For a string value, the ID is kept and the type becomes TypeString8.
            // MAPI33TypeGet runs first, so unsupported types throw there, before the else branch
            // is reached.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { value, tag }, Thread.CurrentThread.Name);

            TagTypes mapi33Type = MAPI33TypeGet(value);

            Value[] values;
            if (value.GetType() == typeof(string))
            {
                values = new Value[] { new MapiString(MAPI33.Helpers.Property.Tag(mapi33Type
                                                                                                            , MAPI33.Helpers.Property.Id(tag))
                                                                            , (string)value) };
            }
            else if (value.GetType() == typeof(System.DateTime))
            {
                values = new Value[] { new MapiSysTime(MAPI33.Helpers.Property.Tag(mapi33Type
                                                                                                            , MAPI33.Helpers.Property.Id(tag))
                                                                            , (System.DateTime)value) };
            }
            else if (value.GetType() == typeof(MAPI33.ENTRYID))
            {
                values = new Value[] { new MapiBinary(MAPI33.Helpers.Property.Tag(mapi33Type
                                                                                                            , MAPI33.Helpers.Property.Id(tag))
                                                                                , (MAPI33.ENTRYID)value) };
            }
            else
            {
                throw new Helpers.MapiException(2, String.Format("Property '{0}' has an unhandled type: {1}", tag, value.GetType().Name));
            }

            // The one-element array only carries the single built Value, and its first element is
            // returned.
            return values[0];
        }

        /// <summary>
        /// Add/Changes specified property on the specified store
        /// </summary>
        /// <param name="store"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void StorePropertyAdd(IMsgStore store, string name, object value)
        {
            // Creates or updates a named string, time or binary property on a store. The name is
            // mapped through GetIDsFromNames with CREATE, so a missing name gets a new ID. The
            // value is then written with SetProps and committed with a forced SaveChanges. Each
            // step throws code 7 on a non-zero result, and later steps do not run.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { store, name, value }, Thread.CurrentThread.Name);

            TagTypes mapi33Type = MAPI33TypeGet(value);

            Tags[] tags;

            // The name lives in the Guid.Empty namespace with the type derived from value, so
            // reading it back needs the same name and type.
            MAPI33.Error hr = store.GetIDsFromNames(new MAPINAMEID[] { new MAPINAMEIDString(Guid.Empty
                                                                                                                                                , name
                                                                                                                                                , mapi33Type) }
                                                                                        , IMAPIProp.FLAGS.CREATE
                                                                                        , out tags);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("GetIDsFromNames on object {0} failed with hr={1}", "IMsgStore", hr));

            // One name was requested, so tags holds one entry, and its ID is combined with the
            // value's type in PropertyGet.
            Value value2 = PropertyGet(value, tags[0]);

            MAPI33.SPropProblem[] problems;

            hr = store.SetProps(new Value[] { value2 }, out problems);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("SetProps on object {0} failed with hr={1}", "IMsgStore", hr));

            // ForceSave commits the change to the store, so it is persisted before the method
            // returns.
            hr = store.SaveChanges(IMAPIProp.FLAGS.ForceSave);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("SaveChanges on object {0} failed with hr={1}", "IMsgStore", hr));
        }

        /// <summary>
        /// Add/Changes specified property on the specified folder
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void FolderPropertyAdd(IMAPIFolder folder, string name, object value)
        {
            // Same create-or-update sequence as StorePropertyAdd, applied to a folder: resolve the
            // named ID with CREATE, set the value, then force-save. Any non-zero result throws
            // code 7 naming IMAPIFolder.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { folder, name, value }, Thread.CurrentThread.Name);

            TagTypes mapi33Type = MAPI33TypeGet(value);

            Tags[] tags;

            MAPI33.Error hr = folder.GetIDsFromNames(new MAPINAMEID[] { new MAPINAMEIDString(Guid.Empty
                                                                                                                        , name
                                                                                                                        , mapi33Type) }
                                                                                        , IMAPIProp.FLAGS.CREATE, out tags);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("GetIDsFromNames on object {0} failed with hr={1}", "IMAPIFolder", hr));

            Value value2 = PropertyGet(value, tags[0]);

            MAPI33.SPropProblem[] problems;

            hr = folder.SetProps(new Value[] { value2 }, out problems);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("SetProps on object {0} failed with hr={1}", "IMAPIFolder", hr));

            hr = folder.SaveChanges(IMAPIProp.FLAGS.ForceSave);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("SaveChanges on object {0} failed with hr={1}", "IMAPIFolder", hr));
        }

        /// <summary>
        /// Add/Change specified property on the specified message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void MessagePropertyAdd(IMessage message, string name, object value)
        {
            // Defaults to committing, so each call saves the message at once.
            MessagePropertyAdd(message, name, value, true);
        }

        /// <summary>
        /// Add/Changes specified property on the specified message, commits changes if specified
        /// </summary>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="commitChanges">Commit changes on the message</param>
        private void MessagePropertyAdd(IMessage message, string name, object value, bool commitChanges)
        {
            // Same named-property sequence as the store and folder versions. With commitChanges
            // false, SaveChanges is skipped, so a caller can set several properties and save the
            // message once. Until then the change is held only on the open message.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { message, name, value, commitChanges }, Thread.CurrentThread.Name);

            TagTypes mapi33Type = MAPI33TypeGet(value);

            Tags[] tags;

            MAPI33.Error hr = message.GetIDsFromNames(new MAPINAMEID[] { new MAPINAMEIDString(Guid.Empty
                                                                                                                                            , name
                                                                                                                                            , mapi33Type) }
                                                                                        , IMAPIProp.FLAGS.CREATE, out tags);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("GetIDsFromNames on object {0} failed with hr={1}", "IMessage", hr));

            Value value2 = PropertyGet(value, tags[0]);

            MAPI33.SPropProblem[] problems;

            hr = message.SetProps(new Value[] { value2 }, out problems);
            if (hr != 0)
                throw new Helpers.MapiException(7, String.Format("SetProps on object {0} failed with hr={1}", "IMessage", hr));

            if (commitChanges)
            {
                hr = message.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                if (hr != 0)
                    throw new Helpers.MapiException(7, String.Format("SaveChanges on object {0} failed with hr={1}", "IMessage", hr));
            }
        }

        /// <summary>
        /// Provides service name
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string ServiceGetName(SERVICE_TYPE type)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Verbose, new object[] { type }, Thread.CurrentThread.Name);

            // Returns the enum name of a supported service type with underscores turned into
            // spaces. For example, MSPST_AB becomes "MSPST AB", and MSEMS, which has no
            // underscore, is returned as is. Only the nine listed values are accepted, and any
            // other value throws code 2.
            switch (type)
            {
                case SERVICE_TYPE.MSEMS:
                case SERVICE_TYPE.MSPST_AB:
                case SERVICE_TYPE.MSPST_MS:
                case SERVICE_TYPE.MSUPST_MS:
                case SERVICE_TYPE.CONTAB:
                case SERVICE_TYPE.EMABLT:
                case SERVICE_TYPE.INTERSTOR:
                case SERVICE_TYPE.O10ABP:
                case SERVICE_TYPE.MSFAX_XP:

                    string s = type.ToString();
                    return s.Replace("_", " ");
                default:
                    throw new Helpers.MapiException(2, String.Format("Value of argument 'type' is unhandled: {0}", type.ToString()));
            }
        }
    }
}
