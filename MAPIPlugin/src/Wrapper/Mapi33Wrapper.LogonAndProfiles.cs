/*
 * Logs on to a MAPI session through a freshly built profile, creates and removes such profiles,
 * and creates, deletes, compares and size-checks folders. With reuseProfile false, Logon writes a
 * new unique profile name and a new SERVER into the shared state _g. It then calls ProfileAdd,
 * which creates the profile with one service of type MSEMS configured for the server and mailbox,
 * and calls LogonEx to store the session in _g.Session. ProfileRemove undoes this, first removing
 * the service through ServiceRemove and then deleting the profile. Logon needs INITIALIZED already
 * set in _g.Status, and most failed MAPI results are raised as MapiException with the returned
 * code in the message.
 */
using System;
using System.Threading;
using System.IO;
using System.Xml;
using System.Linq;
using System.Runtime.InteropServices;


using MAPI33;
using MAPIPlugin.Helpers;
using GarneVio.Diagnostics;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Resources;

namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        /// <summary>
        /// Collect the entry ids of the specified messages.
        /// </summary>
        /// <param name="messages">Messages to collect the entry ids from</param>
        private MAPI33.ENTRYID[] MakeENTRYIDArray(MESSAGE[] messages)
        {
            // Starts as a zero-length array, so an empty input gives an empty result rather than
            // null; three messages give a three-element array holding their EID values in the same
            // order.
            MAPI33.ENTRYID[] entryIds = new MAPI33.ENTRYID[0];
            if (messages.Length > 0)
            {
                entryIds = new MAPI33.ENTRYID[messages.Length];
                for (int i = 0; i < messages.Length; i++)
                {
                    entryIds[i] = messages[i].EID;
                }
            }
            return entryIds;
        }

                        /// <summary>
                        /// Passes a null server name and no reuse, so Logon builds a new profile
                        /// and falls back to the local machine name as the server.
                        /// </summary>
                        private void Logon()
                        {
                                Logon(null, false);
                        }

        /// <summary>
        /// Login to the MS Exchange service.
        /// </summary>
        public void Logon(string serverName)
        {
            // This public path always builds a new profile; reusing the profile already named in
            // _g is reachable only through the private overload.
            Logon(serverName, false);
        }


        /// <summary>
        /// With reuseProfile true, the name already in _g.ProfileName and the existing _g.Server
        /// are used as they are; otherwise both are replaced before the profile is created and the
        /// session is opened.
        /// </summary>
        private void Logon(string serverName, bool reuseProfile)
        {
            // Reports the arguments at Detailed level, tagged with the current thread's name; the
            // same call opens most methods in this part of the class.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { serverName, reuseProfile }, System.Threading.Thread.CurrentThread.Name);

            // Status is a flag set: once LOGON_SUCCEDED is set, later calls return at once, and no
            // second profile or session is created.
            if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) == STATUS_TYPE.LOGON_SUCCEDED)
            {
                return;
            }

            // INITIALIZED must be set beforehand; without it the method throws before touching any
            // profile or session state.
            if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
            {
                throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "MS Exchange folder level not initialized yet");
            }

            // 1) check if profile to reuse is provided
            //
            if (reuseProfile)
            {
                // A null or empty name cannot be reused, so reuse fails here before any MAPI call
                // is made.
                if (_g.ProfileName==null || _g.ProfileName.Length==0)
                {
                    throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "No profile to reuse for login");
                }
            }


            //
            // 2) check if a new profile has to be kneaded
            //
            if (!reuseProfile)
            {
                // A null or empty server name falls back to the local machine name; for example ""
                // becomes Environment.MachineName.
                if (!serverName.IsFilled())
                {
                    serverName = Environment.MachineName;
                }

                // Each non-reuse logon gets a distinct profile name. ProfileAdd, called with a
                // null name below, reads this value back from _g, so it must be assigned first.
                _g.ProfileName = Global.MakeUniqueGuidString();
                // The new SERVER replaces any earlier one. Its Name is set here so that
                // DistinguishedName can be derived from it once logon succeeds.
                _g.Server = new SERVER();
                _g.Server.Name = serverName;
                // If ProfileAdd throws, _g.ProfileName and _g.Server have already been replaced,
                // LogonEx is never called, and the exception propagates to the caller.
                ProfileAdd(serverName);
            }

            // The LogonEx call below asks for a new session, Extended MAPI, an explicit profile
            // and NoMail. It adds NTService only when _g.AsService is true, and it writes the
            // session into _g.Session by ref.
            Error response;

            // Log on
            response = MAPI33.MAPI.LogonEx(IntPtr.Zero, _g.ProfileName, null, MAPI33.MAPI.FLAGS.NewSession|MAPI33.MAPI.FLAGS.Extended|(_g.AsService?MAPI33.MAPI.FLAGS.NTService:0)|MAPI33.MAPI.FLAGS.NoMail|MAPI33.MAPI.FLAGS.ExplicitProfile, ref _g.Session);
            // Only Success marks the logon. The session is added to _mo, the same collection that
            // receives the folders FolderAdd returns.
            if (response == Error.Success)
            {
                _g.Status |= STATUS_TYPE.LOGON_SUCCEDED;
                _mo.Add(_g.Session);
                // The distinguished name is computed only after a successful logon, from the
                // server name stored in _g.Server.
                _g.Server.DistinguishedName = Global.ServerMakeDN(_g.Server.Name);
            }
            else
            {
                // LOGON_FAILED is ORed in before the throw, and LOGON_SUCCEDED stays clear. A
                // later call therefore tries again and, without reuse, builds yet another profile.
                _g.Status |= STATUS_TYPE.LOGON_FAILED;
                throw new MapiException(MapiErrorCodes.LOGINERROR, string.Format("LogonEx failed with hr={0}", response));
            }
        }

        /// <summary>
        /// Add a new profile to the MAPI table with only the MS Exchange service on it
        /// </summary>
        /// <param name="serverName">Name of the server</param>
        private void ProfileAdd(string serverName)
        {
            // Null profile and mailbox names let the full overload fall back to _g.ProfileName and
            // to a default account chosen from the server and version.
            ProfileAdd(null, serverName, null);
        }

        /// <summary>
        /// Add a new profile to the MAPI table with only the MS Exchange service on it
        /// </summary>
        /// <param name="name">Name of the profile</param>
        /// <param name="serverName">Name of the server</param>
        private void ProfileAdd(string name, string serverName, string mailboxName)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[3] { name, serverName, mailboxName }, System.Threading.Thread.CurrentThread.Name);
            {
                // remote compares the server name with the machine name case-insensitively, so
                // "SRV01" against a machine named "srv01" counts as local and changes the default
                // mailbox chosen below.
                bool remote;
                Error response;
                IProfAdmin profileAdmin;
                IMsgServiceAdmin serviceAdmin;
                string serviceName;


                // Calculate some things
                remote = serverName.ToLower() != Environment.MachineName.ToLower();
                // A null or empty profile name takes _g.ProfileName, which Logon assigns just
                // before calling the one-argument overload.
                if (!name.IsFilled())
                {
                    name = _g.ProfileName;
                }
                if (!serverName.IsFilled())
                {
                    serverName = Environment.MachineName;
                }
                // Without an explicit mailbox, a remote server or _g.IsExchange2007 selects
                // UserAdminAccountName, and a local server selects UserSystemAccountName. The
                // error handling after ConfigureMsgService relies on these same defaults.
                if (!mailboxName.IsFilled())
                {
                    if (remote)
                    {
                        mailboxName = UserAdminAccountName;
                    }
                    else if (_g.IsExchange2007)
                    {
                        mailboxName = UserAdminAccountName;
                    }
                    else
                    {
                        mailboxName = UserSystemAccountName;
                    }
                }

                // Get profile administration interface
                response = MAPI33.MAPI.AdminProfiles(0, out profileAdmin);
                // This check runs before any profile exists, so a failure here leaves nothing
                // behind to clean up.
                if (response != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("AdminProfiles failed with hr={0}", response));
                }

                // Each interface obtained below is released in its own finally block, in reverse
                // order of acquisition, so a throw at any step still disposes everything opened so
                // far.
                try
                {
                    // Create profile (empty for now)
                    response = profileAdmin.CreateProfile(name, null, IntPtr.Zero, 0);
                    // Only Success lets the build continue; every other result, including one for
                    // a name that already exists, ends the method with PROFILEERROR.
                    switch(response)
                    {
                    case Error.Success:
                        // OK
                        break;
                    default:
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("CreateProfile on object IProfAdmin failed with hr={0}", response));
                    }                  
                    // Fill the profile with one service, the MS Exchange service

                    // Get service administration interface
                    response = profileAdmin.AdminServices(name, null, IntPtr.Zero, 0, out serviceAdmin);
                    // The service admin interface is bound to the profile just created, by the
                    // same name passed to CreateProfile.
                    if (response != Error.Success)
                    {
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("AdminServices on object IProfAdmin failed with hr={0}", response));
                    }

                    // serviceAdmin is released in the finally block matching this try, after the
                    // service table it produced.
                    try
                    {
                        // Create (anonymous) service
                        serviceName = ServiceGetName(SERVICE_TYPE.MSEMS);
                        // ServiceGetName turns SERVICE_TYPE.MSEMS into the service name string;
                        // the same string later filters the service table to find the new
                        // service's row.
                        response = serviceAdmin.CreateMsgService(serviceName, null, IntPtr.Zero, IMsgServiceAdmin.FLAGS.None);
                        switch (response)
                        {
                        case Error.Success:
                            break;
                        // CallFailed is singled out only to report a profile that has vanished,
                        // checked through ProfileExists; otherwise the generic error is thrown.
                        case Error.CallFailed:
                            if(!ProfileExists())
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, "Profile deleted by user");
                            }
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("CreateMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                        case Error.NotFound:
                            // For NotFound, ValidateMapisvcInfFile is given the service name
                            // first, and any exception it raises takes precedence over the generic
                            // error thrown after it.
                            ValidateMapisvcInfFile(serviceName);
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("CreateMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                        default:
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("CreateMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                        }

                        // Get a MAPI table of all services in current admin object
                        IMAPITable serviceTable;
                        // Lists every service in the profile, so the restriction below is needed
                        // to isolate the one just created.
                        response = serviceAdmin.GetMsgServiceTable(IMsgServiceAdmin.FLAGS.None, out serviceTable);
                        if (response != Error.Success)
                        {
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("GetMsgServiceTable on object IMsgServiceAdmin failed with hr={0}", response));
                        }

                        try
                        {
                            // Filter MAPI table to the only one we are interested in
                            // (one that we've just added with serviceAdmin.CreateMsgService(...) )
                            MapiRestrictions.Restriction restriction;
                            // Restricts the table to rows whose PR_SERVICE_NAME equals
                            // serviceName; the RESTRICT value is cast to FLAGS because Restrict
                            // takes that type.
                            restriction = new MapiRestrictions.Compare(Tags.PR_SERVICE_NAME, MapiRestrictions.Compare.TYPES.Equal, new MapiTypes.MapiString(Tags.PR_SERVICE_NAME, serviceName));
                            response = serviceTable.Restrict(restriction, (IMAPITable.FLAGS)IMAPITable.RESTRICT.SET_SEARCH_FLAG);
                            if (response != Error.Success)
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("Restrict on object IMAPITable failed with hr={0}", response));
                            }

                            // Check how many services are filtered in
                            int rowCount;
                            MapiTypes.Value[,] rows;
                            response = serviceTable.GetRowCount(out rowCount);
                            if (response != Error.Success)
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("GetRowCount on object IMAPITable failed with hr={0}", response));
                            }

                            // The uid read below must identify one service, so zero matches or
                            // several matches, for example the same service added twice, abort
                            // with PROFILEERROR.
                            if (rowCount != 1)
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("Could not find exactly 1 message service with the name '{0}'", serviceName));
                            }

                            // Get the requested service
                            response = serviceTable.QueryRows(rowCount /*only one service should be filtered in*/, IMAPITable.FLAGS.NoAdvance, out rows);
                            // QueryRows was asked for rowCount rows, which is 1 at this point, and
                            // NoAdvance leaves the table cursor where it was.
                            if (response != Error.Success)
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("QueryRows on object IMAPITable failed with hr={0}", response));
                            }

                            // Get the service uid, needed to configure it
                            MapiTypes.Value[] row;
                            object valueObject;
                            Guid uid;
                            // Row 0 is the single matched row. PR_SERVICE_UID comes back as a byte
                            // array, and the Guid constructor accepts only 16 bytes.
                            row = MakeValues(rows, 0);
                            valueObject = GetValueByTag(Tags.PR_SERVICE_UID, row);
                            uid = new Guid((byte[])valueObject);

                            // Configure MS Exchange service
                            MapiTypes.Value[] values;


                            // Server and mailbox go in as unresolved values, with "=" put in front
                            // of the mailbox name; for example "admin" is sent as "=admin".
                            values = new MapiTypes.Value[]
							{
								new MapiTypes.MapiString(Tags.PR_PROFILE_UNRESOLVED_SERVER, serverName),
								new MapiTypes.MapiString(Tags.PR_PROFILE_UNRESOLVED_NAME, "=" + mailboxName)
							};
                            response = serviceAdmin.ConfigureMsgService(uid, IntPtr.Zero, IMsgServiceAdmin.FLAGS.None, values);

                            // The result is switched on as an unsigned value so that the raw
                            // numeric codes below can be matched; 0 means success.
                            switch ((uint)response)
                            {
                            case 0:
                                // OK
                                break;
                            // This code is reported as NOUSERFOUNDFORMAILBOX, with one message
                            // naming the mailbox when one is set and another when mailboxName is
                            // null or empty.
                            case 0x8004011C:
                                if (mailboxName != null && mailboxName.Length > 0)
                                {
                                    throw new MapiException(MapiErrorCodes.NOUSERFOUNDFORMAILBOX, string.Format("Invalid mailbox name: '{0}'", mailboxName));
                                }
                                throw new MapiException(MapiErrorCodes.NOUSERFOUNDFORMAILBOX, "Mailbox name can not be empty");
                            // This code has three outcomes. The two attendant names are refused,
                            // the default account for the detected version is reported as
                            // misconfigured, and any other name is reported as a missing mailbox.
                            case 0x81002746:
                                if (mailboxName == "System Attendant" || mailboxName == "Microsoft System Attendant")
                                {
                                    throw new MapiException(MapiErrorCodes.USERMAILBOXERROR, string.Format("Mailbox '{0}' is not allowed.", mailboxName));
                                }

                                if ((!_g.IsExchange2007 && mailboxName == UserSystemAccountName) ||
                                    (_g.IsExchange2007 && mailboxName == userAdminAccountName))
                                {
                                    throw new MapiException(MapiErrorCodes.USERMAILBOXERROR, string.Format("User account '{0}' not properly configured", mailboxName));
                                }
                                throw new MapiException(MapiErrorCodes.NOUSERFOUNDFORMAILBOX, string.Format("The mailbox '{0}' does not exist.", mailboxName));
                            default:
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("ConfigureMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                            }
                        }
                        finally
                        {
                            // The service table is released before serviceAdmin in the outer
                            // finally block, whether configuration succeeded or threw.
                            if (serviceTable != null)
                                ((IDisposable)serviceTable).Dispose();
                        }
                    }
                    finally
                    {
                        if (serviceAdmin != null)
                            ((IDisposable)serviceAdmin).Dispose();
                    }
                }
                finally
                {
                    // profileAdmin is disposed last, after the service admin and table obtained
                    // through it.
                    if(profileAdmin!=null)
                        ((IDisposable)profileAdmin).Dispose();
                }
            }
        }

        /// <summary>
        /// Remove a message service by name in profile
        /// </summary>
        /// <param name="profileName">Name of profile</param>
        /// <param name="serviceType">Service type to remove</param>
        /// <param name="admin">IProfAdmin manager</param>
        private void ServiceRemove(string profileName, SERVICE_TYPE serviceType, IProfAdmin admin)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[3] { profileName, serviceType, admin }, System.Threading.Thread.CurrentThread.Name);
            // The IProfAdmin is supplied and disposed by the caller, so this method never releases
            // it. A null or empty profile name falls back to _g.ProfileName.
            if (!profileName.IsFilled())
            {
                profileName = _g.ProfileName;
            }

            Error response;
            IMsgServiceAdmin serviceAdmin;
            // The name is resolved once and reused for the table filter, so the row found matches
            // the requested service type.
            string serviceName = ServiceGetName(serviceType);

            {
                // From the profile get the service administration interface
                response = admin.AdminServices(profileName, null, IntPtr.Zero, 0, out serviceAdmin);
                // Failure here happens before any table is opened, so only the exception leaves
                // this method.
                if (response != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("AdminServices on object IProfAdmin failed with hr={0}", response));
                }

                try
                {
                    // Get a MAPI table of all services in current admin object
                    IMAPITable serviceTable;
                    response = serviceAdmin.GetMsgServiceTable(IMsgServiceAdmin.FLAGS.None, out serviceTable);
                    if (response != Error.Success)
                    {
                        throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("GetMsgServiceTable on object IMsgServiceAdmin failed with hr={0}", response));
                    }

                    try
                    {
                        // Filter MAPI table to the only one we are interested in
                        MapiRestrictions.Restriction restriction;
                        // Same filter and single-match rule as in ProfileAdd; a profile holding
                        // the service twice cannot be handled here.
                        restriction = new MapiRestrictions.Compare(Tags.PR_SERVICE_NAME, MapiRestrictions.Compare.TYPES.Equal, new MapiTypes.MapiString(Tags.PR_SERVICE_NAME, serviceName));
                        response = serviceTable.Restrict(restriction, (IMAPITable.FLAGS)IMAPITable.RESTRICT.SET_SEARCH_FLAG);
                        if (response != Error.Success)
                        {
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("Restrict on object IMAPITable failed with hr={0}", response));
                        }

                        // Check how many services are filtered in
                        int rowCount = 0;
                        MapiTypes.Value[,] rows;
                        response = serviceTable.GetRowCount(out rowCount);
                        if (response != Error.Success)
                        {
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("GetRowCount on object IMAPITable failed with hr={0}", response));
                        }
                        // Zero matches means the service is not in the profile; more than one
                        // leaves the uid ambiguous. Both abort before any deletion.
                        if (rowCount != 1)
                        {
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("Could not find exactly 1 message service with the name '{0}'", serviceName));
                        }

                        // Get the requested service
                        response = serviceTable.QueryRows(rowCount /*only one service should be filtered in*/, IMAPITable.FLAGS.NoAdvance, out rows);
                        if (response != Error.Success)
                        {
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("QueryRows on object IMAPITable failed with hr={0}", response));
                        }
                        // Get the service uid, needed to delete it
                        MapiTypes.Value[] row;
                        object valueObject;
                        Guid uid;
                        // Reads the uid from the only row and turns its 16 bytes into the Guid
                        // that DeleteMsgService needs.
                        row = MakeValues(rows, 0);
                        valueObject = GetValueByTag(Tags.PR_SERVICE_UID, row);
                        uid = new Guid((byte[])valueObject);

                        // Deletes by uid, not by name, so only the row found above is removed.
                        response = serviceAdmin.DeleteMsgService(uid);
                        switch (response)
                        {
                        case Error.Success:
                            // OK
                            break;
                        // Both CallFailed and NotFound check ProfileExists to report a profile the
                        // user deleted; if the profile still exists, the generic error is thrown.
                        case Error.CallFailed:
                        case Error.NotFound:
                            if (!ProfileExists())
                            {
                                throw new MapiException(MapiErrorCodes.PROFILEERROR, "Profile deleted by user");
                            }
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("DeleteMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                        default:
                            throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("DeleteMsgService on object IMsgServiceAdmin failed with hr={0}", response));
                        }
                    }
                    finally
                    {
                        // The table is released before serviceAdmin, on success and on every throw
                        // above.
                        if(serviceTable!=null)
                            ((IDisposable)serviceTable).Dispose();
                    }
                }
                finally
                {
                    if(serviceAdmin!=null)
                        ((IDisposable)serviceAdmin).Dispose();
                }
            }
        }

        private void ProfileRemove(string name)
        {
            // The default removal deletes the service first, then the profile.
            ProfileRemove(name, true);
        }

        /// <summary>
        /// Delete a profile from MAPI session
        /// </summary>
        /// <param name="name">Name of profile to delete</param>
        /// <param name="removeService">True to remove all services from profile before removing it</param>
        private void ProfileRemove(string name, bool removeService)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { name, removeService }, System.Threading.Thread.CurrentThread.Name);
            // This method owns admin and opens it before both the service removal and the profile
            // deletion.
            IProfAdmin admin;
            Error response = MAPI33.MAPI.AdminProfiles(0, out admin);
            if (response != Error.Success)
            {
                throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("AdminProfiles failed with hr={0}", response));
            }

            // using disposes admin after both steps or after either one throws. An exception from
            // ServiceRemove means DeleteProfile is never reached.
            using (admin)
            {
                if (removeService)
                {
                    ServiceRemove(name, SERVICE_TYPE.MSEMS, admin);
                }

                // Delete profile
                response = admin.DeleteProfile(name, 0);
                // A failed deletion is raised even if the service was already removed, so the
                // profile may be left with no service.
                if (response != Error.Success)
                {
                    throw new MapiException(MapiErrorCodes.PROFILEERROR, string.Format("DeleteProfile on object IProfAdmin failed with hr={0}", response));
                }
            }
        }

        /// <summary>
        /// Returns true when the live PR_CHANGE_KEY differs from the key saved in changeKeyNode,
        /// and false when IsSameArray finds them equal. Both casts throw unless the values are byte
        /// arrays.
        /// </summary>
        private bool MessageChanged(MAPI33.IMessage message, XmlNode changeKeyNode)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { message, changeKeyNode }, System.Threading.Thread.CurrentThread.Name);
            object valueObject;
            byte[] backupChangeKey;
            // PropNodeGetValue turns the XML node back into the saved property value before the
            // comparison.
            valueObject = PropNodeGetValue(changeKeyNode);
            backupChangeKey = (byte[])valueObject;

            valueObject = MessagePropertyGet(message, Tags.PR_CHANGE_KEY);
            byte[] actualChangeKey = (byte[])valueObject;

            return (!actualChangeKey.IsSameArray(backupChangeKey));
        }

        /// <summary>
        /// Same comparison as MessageChanged, reading the live PR_CHANGE_KEY from a folder instead
        /// of a message.
        /// </summary>
        private bool FolderIsChanged(MAPI33.IMAPIFolder folder, XmlNode changeKeyNode)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { folder, changeKeyNode }, System.Threading.Thread.CurrentThread.Name);
            object valueObject;
            byte[] backupChangeKey;
            valueObject = PropNodeGetValue(changeKeyNode);
            backupChangeKey = (byte[])valueObject;

            valueObject = FolderPropertyGet(folder, Tags.PR_CHANGE_KEY);
            byte[] actualChangeKey = (byte[])valueObject;

            return (!actualChangeKey.IsSameArray(backupChangeKey));
        }

        /// <summary>
        /// Sets failIfExists to true, uses non-Unicode names and passes no extra properties; the
        /// returned folder is already registered in _mo.
        /// </summary>
        private MAPI33.IMAPIFolder FolderAdd(string subFolderName, MAPI33.IMAPIFolder parent, bool makeModifiable)
        {
            // Create and return a new empty folder in the specified parent
            return FolderAdd(subFolderName, parent, null, true, makeModifiable, false);
        }

        /// <summary>
        /// Replicate specified folder.
        /// </summary>
        private void FolderAdd(MAPI33.ENTRYID referenceFolderID, MAPI33.IMAPIFolder parent, bool failIfExists)
        {
            // Only the reference folder's display name is carried over; its messages, subfolders
            // and other properties are not copied.
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[3] { referenceFolderID, parent, failIfExists }, System.Threading.Thread.CurrentThread.Name);
            // Get an interface to the reference folder
            IMAPIFolder folder = FolderGet(referenceFolderID);
            // using releases the reference folder once its name has been read and the new folder
            // made.
            using (folder)
            {
                object valueObject;
                string folderName;
                IMAPIFolder innerFolder;
                valueObject = FolderPropertyGet(folder, Tags.PR_DISPLAY_NAME);
                folderName = (string)valueObject;

                // The interface returned by FolderAdd is disposed at once because only the
                // folder's creation matters here; it was also added to _mo inside FolderAdd.
                innerFolder = FolderAdd(folderName, parent, null, failIfExists, false, false);
                innerFolder.Dispose();
            }
        }

        /// <summary>
        /// Create a folder securing an old entry id (normally inherited from the backup it belongs to)
        /// </summary>
        /// <param name="subFolderName"></param>
        /// <param name="parent"></param>
        /// <param name="props"></param>
        /// <returns></returns>
        private MAPI33.IMAPIFolder FolderAdd(string subFolderName, MAPI33.IMAPIFolder parent, MapiTypes.Value[] props)
        {
            // Creates with Unicode names and applies props after creation, which also records the
            // OLD_ENTRYID property on the new folder.
            return FolderAdd(subFolderName, parent, props, true, false, true);
        }

        /// <summary>
        /// Create folder.
        /// </summary>
        private MAPI33.IMAPIFolder FolderAdd(string subFolderName, MAPI33.IMAPIFolder parent, MapiTypes.Value[] props, bool failIfExists, bool makeModifiable, bool useUnicode)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[6] { subFolderName, parent, props, failIfExists, makeModifiable, useUnicode }, System.Threading.Thread.CurrentThread.Name);
            // Unicode is added only on request. OPENIFEXISTS is always added, so an existing child
            // with the same name is opened instead of failing, whatever failIfExists says.
            IMAPIFolder.FLAGS createFolderFlags = IMAPIFolder.FLAGS.None;
            if (useUnicode)
            {
                createFolderFlags |= IMAPIFolder.FLAGS.Unicode;
            }
            createFolderFlags |= IMAPIFolder.FLAGS.OPENIFEXISTS;

            // Create the folder
            Error response;
            IMAPIFolder newfolder;
            response = parent.CreateFolder(IMAPIFolder.FOLDERTYPE.GENERIC, subFolderName, null, Guid.Empty, createFolderFlags, out newfolder);
            // Only Success continues. The listed codes fall through to the same throw as default,
            // so each one yields FOLDERERROR.
            switch(response)
            {
            case Error.Success: break;
            case Error.Collision:
            case Error.FolderExists:
            case Error.InvalidFormVersion:
            default:
                throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("CreateFolder on object IMAPIFolder failed with hr={0}", response));
            }

            ENTRYID folderEid;
            // The creation interface is disposed when this block ends, so the entry id is saved
            // first to reopen the folder afterwards.
            using (newfolder)
            {
                object valueObject;

                // Get the entry id of the newly created folder
                valueObject = FolderPropertyGet(newfolder, Tags.PR_ENTRYID);
                // ENTRYID.Create wraps the raw PR_ENTRYID bytes, and the folder is reopened
                // through that value after this block.
                folderEid = ENTRYID.Create((byte[])valueObject);

                // With props, SetProps writes them, and the folder's own new entry id is then
                // stored under the OLD_ENTRYID name. Without props, SaveChanges with ForceSave
                // commits the empty folder.
                if (props != null)
                {
                    MAPI33.SPropProblem[] propProblems;
                    response = newfolder.SetProps(props, out propProblems);
                    // A nonzero result fails the call, while problems reported per property in
                    // propProblems do not stop the method.
                    if(response!=0)
                    {
                        throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("SetProps on object IMAPIFolder failed with hr={0}", response));
                    }

                    // Add the attribute OLD_ENTRYID to the mapi object
                    FolderPropertyAdd(newfolder, PROPERTY_TYPE.OLD_ENTRYID.ToString(), folderEid);
                }
                else
                {
                    response = newfolder.SaveChanges(IMAPIProp.FLAGS.ForceSave);
                    if(response!=0)
                    {
                        throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("SaveChanges on object IMAPIFolder failed with hr={0}", response));
                    }
                }
            }

            // Reopens the folder by entry id, modifiable on request, and registers it in _mo. The
            // caller gets this interface, not the one used for creation.
            MAPI33.IMAPIFolder result = FolderGet(folderEid, parent, makeModifiable);
            _mo.Add(result);
            return result;
        }

        /// <summary>
        /// Delete a folder by its name 
        /// </summary>
        /// <param name="name">Name of the folder inside the parent folder to delete</param>
        /// <param name="parent">Parent of the folder to delete</param>
        private void FolderDelete(string name, MAPI33.IMAPIFolder parent)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { name, parent }, System.Threading.Thread.CurrentThread.Name);
            // Get the reference folder by its name
            IMAPIFolder folder;
            ENTRYID folderEid;
            // Finds the child by name, reads its entry id, disposes it, and then deletes the
            // folder through the entry-id overload.
            folder = FolderLookUp(name, parent);

            using (folder)
            {
                object valueObject;
                valueObject = FolderPropertyGet(folder, Tags.PR_ENTRYID);
                folderEid = ENTRYID.Create((byte[])valueObject);
            }

            // Deletion goes through the parent with the saved entry id, after the looked-up folder
            // has already been released.
            FolderDelete(folderEid, parent);
        }

        /// <summary>
        /// Delete a folder by its entry id
        /// </summary>
        /// <param name="id">Entry id of the folder to delete</param>
        /// <param name="parent">Parent of the folder to delete</param>
        private void FolderDelete(ENTRYID id, MAPI33.IMAPIFolder parent)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { id, parent }, System.Threading.Thread.CurrentThread.Name);
            // DeleteFolder is called with FORCE and RECURSIVE, so subfolders and messages go too,
            // and nothing is opened that needs releasing.
            Error response;
            // Remove the folder from the parent
            response = parent.DeleteFolder(id, IntPtr.Zero, null, IMAPIFolder.FLAGS.FORCE | IMAPIFolder.FLAGS.RECURSIVE);
            switch(response)
            {
            case Error.Success:
                break;
            // Partial deletion gets its own error code so callers can tell a half-deleted folder
            // apart from a call that failed outright.
            case Error.PartialCompletion:
                throw new MapiException(MapiErrorCodes.PARTIALCOMPLETIONERROR_DELETE, string.Format("Partial deletion of folder with entry id '{0}'", id.ToString()));
            // StoreOffline and NoAccess share the default throw, so both are reported as
            // FOLDERERROR with the returned code.
            case Error.StoreOffline:
            case Error.NoAccess:
            default:
                throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("DeleteFolder on object IMAPIFolder failed with hr={0}", response));
            }
        }


        /// <summary>
        /// Copy all messages from a source folder to another folder. (Used for system special folders:
        /// Calendar, Inbox, etc...)
        /// </summary>
        /// <param name="id">Information on the source folder to replicate</param>
        /// <param name="toFolder">Target folder</param>
        private void FolderCopyMessages(ENTRYID id, MAPI33.IMAPIFolder toFolder)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { id, toFolder }, System.Threading.Thread.CurrentThread.Name);
            // Opens the source by entry id and releases it after the interface overload has copied
            // the messages.
            IMAPIFolder sourceFolder = FolderGet(id);
            using (sourceFolder)
            {
                FolderCopyMessages(sourceFolder, toFolder);
            }
        }


        /// <summary>
        /// Checks whether fromFolder may be copied into toFolder and returns the target's store
        /// type; a refusal is raised as MapiException.
        /// </summary>
        private STORE_TYPE FoldersCheckSizes(MAPI33.IMAPIFolder fromFolder, MAPI33.IMAPIFolder toFolder)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Detailed, new object[2] { fromFolder, toFolder }, System.Threading.Thread.CurrentThread.Name);
            STORE_TYPE toStoreType = STORE_TYPE.UNKNOWN;
            STORE_TYPE fromStoreType;
            long fromFldSize;
            
            // Both store types are read before any decision; only a personal source gets the early
            // return or refusal below.
            fromStoreType = StoreGetType(fromFolder);
            toStoreType = StoreGetType(toFolder);

            // If we are trying to copy from a personal folder the inbox to a target destination that is public, private or pst
            // it will work, because what is returned is NOT the inbox but all the 
            // messages that are on the Inbox

            // For now, avoid copying from a personal folder to a personal folder
            if (fromStoreType == STORE_TYPE.PERSONAL_STORE)
            {
                // A personal source copied into a mailbox or public folder store returns at once,
                // skipping the size limit and the disk-space check.
                if (toStoreType == STORE_TYPE.MAILBOX_STORE || toStoreType == STORE_TYPE.PUBLIC_FOLDER_STORE)
                {
                    return toStoreType;
                }

                // Personal to personal is refused. A personal source with any other target type
                // falls through to the size checks.
                if(toStoreType== STORE_TYPE.PERSONAL_STORE)
                {
                    throw new MapiException(MapiErrorCodes.INVALIDARGUMENT, string.Format("Unexpected store type destination: {0}", toStoreType));
                }
            }

            // See how much space the source folder is taking, this operation could be costly
            fromFldSize = FolderGetSize(fromFolder);

            // We're hardcoding a max limit to copy
            if (fromFldSize > MAX_FOLDER_SIZE_TO_COPY)
            {
                // Reached only when the source exceeds MAX_FOLDER_SIZE_TO_COPY. The display name
                // is read just for the error text.
                string folderDisplayName;
                object valueObject;

                valueObject = FolderPropertyGet(fromFolder, Tags.PR_DISPLAY_NAME);
                folderDisplayName = (string)valueObject;

                // Both sizes are formatted through Global.GetFormattedSize, and the folder's
                // display name identifies the source in the message.
                throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("Source folder '{0}' size too large(total size: {1} bytes, maximum allowed size: {2} bytes)", folderDisplayName, Global.GetFormattedSize(fromFldSize), Global.GetFormattedSize(MAX_FOLDER_SIZE_TO_COPY)));
            }

            // Only for the pst's check for free disk space
            if (toStoreType == STORE_TYPE.PERSONAL_STORE /* PST */)
            {
                // Only a personal target is checked against free disk space, measured at the root
                // of _g.OutlookService.PstFilePath.
                long fldFreeSizeOnDisk;
                long estimatedSize;

                fldFreeSizeOnDisk = Global.RootGetFreeSize(_g.OutlookService.PstFilePath);

                // estimated size = 150% of Folder size
                estimatedSize = (long)Math.Floor(fromFldSize * 1.5 / (double)1);
                // The estimate is 1.5 times the source size, rounded down; dividing by 1 changes
                // nothing. A 200000-byte folder needs 300000 free bytes, and 333 bytes give 499.
                if (fldFreeSizeOnDisk < estimatedSize)
                {
                    throw new MapiException(MapiErrorCodes.FOLDERERROR, string.Format("Not enough free space on disk '({0})'; available: {1} bytes, required: {2} bytes", Path.GetPathRoot(_g.OutlookService.PstFilePath), Global.GetFormattedSize(fldFreeSizeOnDisk), Global.GetFormattedSize(estimatedSize)));
                }
            }

            // Reached for any source whose size passed the limit and, for a personal target, whose
            // disk check passed; the target type is returned.
            return toStoreType;
        }
    }
}
