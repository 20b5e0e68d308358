/*
 * Turns one message attachment into XML through MAPI, and reads Active Directory through
 * System.DirectoryServices to describe user accounts, mailbox owners, Exchange administrative
 * groups, storage groups and stores. Each LDAP lookup binds a DirectoryEntry, runs a
 * DirectorySearcher whose filter comes from LDAP_MakeFilter, and copies the wanted attributes into
 * plain structs. The multi-result methods gather those structs in an ArrayList and then copy them
 * into a typed array. Shared state comes from members read here, such as ComputerDN,
 * OrganizationDNs and _g.Server.Name. The enumerations form a chain: an administrative group DN
 * feeds LDAP_StorageGroupsEnumerate, and a storage group DN feeds LDAP_StoresEnumerate.
 */
using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using MAPI33;
using MAPI33.MapiTypes;
using GarneVio.Diagnostics.Interfaces;
using MAPIPlugin.Helpers;

namespace MAPIPlugin.Wrapper
{
    public sealed partial class Mapi33Wrapper : IMapi, IDisposable
    {
        #region "IMapi Members"

        /// <summary>
        /// Builds an XML element for one attachment under parent and returns it. The element is
        /// named after the lowercased struct type name, and its attributes come from the struct's
        /// fields. It reopens the owning message by entry ID and the attachment by number, and then
        /// appends a pr_props child holding every MAPI property the attachment returns.
        /// </summary>
        private XmlNode AddAttachmentNode(MAPI33.ENTRYID messageEntryID,
            ATTACHMENT attachment, XmlNode parent)
        {
            // Logs the arguments at DEBUG, tagged with the current thread's name, as the other
            // methods in this file do.
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { messageEntryID, attachment, parent }, Thread.CurrentThread.Name);

            // The element is appended to parent before any MAPI call, so an exception thrown
            // further down leaves this element in the document with attributes but without
            // pr_props.
            XmlNode attachmentNode = parent.OwnerDocument.CreateElement(attachment.GetType().Name.ToLower());
            parent.AppendChild(attachmentNode);

            // The struct is boxed so its public field values can be read generically; each
            // returned PAIR becomes one attribute on the element.
            ArrayList properties = GetStructPropertiesNameValuePairs((Object)attachment);
            foreach (PAIR pair in properties)
            {
                Global.CreateAttribute(attachmentNode, pair.Name, pair.Value);
            }

            // The message is disposed when this block ends, and the attachment is opened and
            // disposed inside it, so the attachment never outlives its message.
            using (IMessage message = MessageGet(messageEntryID))
            {
                IAttachment attach;
                // attachment.Number is the attachment's index within the message, and BestAccess
                // asks for the highest access the store allows.
                MAPI33.Error error = message.OpenAttach(attachment.Number, MAPI33.IAttachment.IID, MAPI33.IMessage.FLAGS.BestAccess, out attach);
                if (error != MAPI33.Error.Success)
                {
                    // Code 7 is the same MapiException code used for the GetProps failure below.
                    throw new MapiException(7, string.Format("OpenAttach on object IAttachment failed with hr={0}", error));
                }

                // The interface returned through the out parameter is disposed when this block
                // ends.
                using (attach)
                {
                    Value[] propertyValues;
                    // Passing null as the tag list asks for every property the attachment exposes.
                    error = attach.GetProps(null, MAPI33.IMAPIProp.FLAGS.None, out propertyValues);

                    if (error != MAPI33.Error.Success)
                    {
                        // ErrorsReturned is a warning, not a failure: the values come back, but
                        // some entries hold errors instead of data, so processing goes on with
                        // what was loaded. Any other non-success result aborts with code 7.
                        if (error == MAPI33.Error.ErrorsReturned)
                        {
                            /// Since we don't need every property, we just log this instance as an FYI.
                            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new string[] { }, "Errors returned when loading attachment properties, not all properties accessible - Thread name: " + Thread.CurrentThread.Name);
                        }
                        else
                        {
                            throw new MapiException(7, string.Format("GetProps on object IAttachment failed with hr={0}", error));
                        }
                    }
                    // Converts the raw MAPI values into Name, Type and Value pairs, in the order
                    // GetProps returned them.
                    ArrayList nameValuePairs = GetPRPropertiesNameValuePairs(propertyValues);

                    XmlNode prPropsTag = parent.OwnerDocument.CreateElement("pr_props");
                    attachmentNode.AppendChild(prPropsTag);

                    foreach (PAIR pair in nameValuePairs)
                    {
                        // Each remaining property becomes a prop element with Name and Type
                        // attributes, and its value is written as text through ToString.
                        switch (pair.Name)
                        {
                            /// Here we don't need to include these properties, which add a lot of data to the dataset
                            case "PR_ATTACH_DATA_BIN":
                            // Both the symbolic and the tag-style name of the attachment binary
                            // data are skipped, so the file content never goes into the XML.
                            case "ptagAttachDataBin":
                                continue;

                            default:
                                XmlNode prPropTag = parent.OwnerDocument.CreateElement("prop");
                                prPropsTag.AppendChild(prPropTag);
                                Global.CreateAttribute(prPropTag, "Name", pair.Name);
                                Global.CreateAttribute(prPropTag, "Type", pair.Type);
                                prPropTag.InnerText = pair.Value.ToString();
                                break;
                        }
                    }
                }
            }
            return attachmentNode;
        }
        #endregion

        #region Wrapped LDAP Methods

        /// <summary>
        /// Reads two flags for the user at the given distinguished name: whether the account is
        /// enabled and whether it appears in address lists. An empty name throws code 2 before any
        /// directory access.
        /// </summary>
        private USER_ACCOUNT_INFO LDAP_UserAccountFromDN(string userDistinguishedName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { userDistinguishedName }, Thread.CurrentThread.Name);

            USER_ACCOUNT_INFO accountInfo = new USER_ACCOUNT_INFO();

            if (Global.IsFilled(userDistinguishedName) == false)
            {
                throw new MapiException(2, "Argument 'userDistinguishedName' not specified in LDAP_UserAccountFromMailbox");
            }

            // The DN is bound directly by prefixing the LDAP scheme, so it must be a full
            // distinguished name.
            string path = "LDAP://" + userDistinguishedName;

            using (DirectoryEntry entry = new DirectoryEntry(path))
            {
                object userAccountControl = null;
                // LDAP_GetProperty searches beneath this entry and takes the first value of the
                // first result.
                userAccountControl = LDAP_GetProperty(entry, "userAccountControl");

                if (userAccountControl != null)
                {
                    int userAccountControlValue = (int)userAccountControl;

                    // Bit 2 of userAccountControl is the Active Directory ACCOUNTDISABLE flag. For
                    // example, 514 (512 | 2) gives Enabled = false, and 512 gives Enabled = true.
                    accountInfo.Enabled = !((userAccountControlValue & 2) == 2);
                }
                else
                {
                    // With no userAccountControl value at all, the account is reported as
                    // disabled.
                    accountInfo.Enabled = false;
                }

                object hideFromAddressList = null;
                hideFromAddressList = LDAP_GetProperty(entry, "msExchHideFromAddressLists");
                
                if(hideFromAddressList != null)
                {
                    // The attribute holds "hidden", so it is negated; an absent attribute leaves
                    // the user shown.
                    accountInfo.ShownInAddressLists = !(bool)hideFromAddressList;
                }
                else
                {
                    accountInfo.ShownInAddressLists = true;
                }
            }

            return accountInfo;
        }

        /// <summary>
        /// Returns the search roots used for user lookups: one entry, not admin-only, with an empty
        /// distinguished name and an empty path. LDAP_UserExists and LDAP_GetUserInfo loop over
        /// this array.
        /// </summary>
        private LDAP_ENTRY[] LDAP_GetUserPaths()
        {
            LDAP_ENTRY[] userAccountPaths = new LDAP_ENTRY[1];
            userAccountPaths[0].ForAdminOnly = false;
            userAccountPaths[0].RawDistinguishedName = "";
            userAccountPaths[0].Path = "";

            return userAccountPaths;
        }

        /// <summary>
        /// Builds a DN without the LDAP prefix by putting CN=name in front of the container path.
        /// For "Bob" this gives "CN=Bob," followed by ComputerDN.
        /// </summary>
        private string LDAP_MakeUserDN(string name)
        {
            string path = LDAP_GetUserPath(name, false);
            return string.Format("CN={0},{1}", name, path);
        }

        private string LDAP_GetUserPath(string name)
        {
            return LDAP_GetUserPath(name, true);
        }

        private string LDAP_GetUserPath(string name, bool addLDAPPrefix)
        {
            string path = null;
            // The name must both begin with "SystemMailbox{" and end with "}". For other names
            // path stays null, and string.Format writes null as nothing.
            if (name.IndexOf("SystemMailbox{") == 0 && name.EndsWith("}"))
            {
                path = "CN=Microsoft Exchange System Objects,";
            }

            path = string.Format("{0}{1}{2}", Global.IIf<string>(addLDAPPrefix, "LDAP://", ""), path, ComputerDN);

            return path;
        }

        /// <summary>
        /// Tells whether a user object with the given binary SID exists. The answer is true only
        /// when the search returns exactly one match.
        /// </summary>
        private bool LDAP_UserExists(Byte[] sid)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { sid }, Thread.CurrentThread.Name);

            // The SID bytes are turned into a backslash-separated hex string so they can sit
            // inside an LDAP filter as an escaped binary value.
            string hexSID = Global.ByteArrayToHexString(sid, true, "\\");

            LDAP_ENTRY[] entries = LDAP_GetUserPaths();
            foreach (LDAP_ENTRY entry in entries)
            {
                using (DirectoryEntry directoryEntry = new DirectoryEntry(entry.Path))
                {
                    using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                    {
                        // Gives "(&(objectClass=user)(objectSID=...))", combining both terms with
                        // AND.
                        directorySearcher.Filter = LDAP_MakeFilter(new string[] { "objectClass=user", string.Format("objectSID={0}", hexSID) });
                        using (SearchResultCollection collection = directorySearcher.FindAll())
                        {
                            // This returns during the first iteration, so the first search root
                            // decides the result; zero or several matches both give false.
                            return (collection.Count == 1);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Params convenience overload that always joins the terms with AND.
        /// </summary>
        private string LDAP_MakeFilter(params string[] pairs)
        {
            return LDAP_MakeFilter(pairs, true);
        }

        /// <summary>
        /// Wraps each term in parentheses unless it already starts with "(" and ends with ")", then
        /// puts the whole list under one &amp; (AND) or | (OR) operator. For example, {"a=1",
        /// "(b=2)"} with useAnd gives "(&amp;(a=1)(b=2))". An empty array gives an empty string,
        /// and a single term still gets wrapped, as in "(&amp;(a=1))".
        /// </summary>
        private string LDAP_MakeFilter(string[] pairs, bool useAnd)
        {
            string filter;
            string filterTemp = "";
            foreach (string pair in pairs)
            {
                // Terms that are already parenthesized, such as a filter returned by an earlier
                // call, are added unchanged, so filters can be nested.
                if (Global.StartsWith(pair, "(") && pair.EndsWith(")"))
                {
                    filterTemp = string.Format("{0}{1}", filterTemp, pair);
                }
                else
                {
                    filterTemp = string.Format("{0}({1})", filterTemp, pair);
                }
            }

            if (filterTemp != "")
            {
                filterTemp = string.Format("({0}{1})", Global.IIf(useAnd, "&", "|"), filterTemp);
            }

            filter = filterTemp;
            return filter;
        }

        /// <summary>
        /// Reads the first value of one attribute with no extra filter.
        /// </summary>
        private object LDAP_GetProperty(DirectoryEntry entry, string name)
        {
            return LDAP_GetProperty(entry, name, null);
        }

        /// <summary>
        /// Searches beneath entry, loading only the named attribute and applying filter only when
        /// it is non-empty. It returns the first value of that attribute on the first result, or
        /// null if the attribute has no values. A null entry or an empty name throws code 2.
        /// </summary>
        private object LDAP_GetProperty(DirectoryEntry entry, string name, string filter)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { entry, name, filter }, Thread.CurrentThread.Name);

            object ret = null;
            if (entry == null)
            {
                throw new MapiException(2, "Argument 'entry' cannot be null");
            }

            if (Global.IsFilled(name) == false)
            {
                throw new MapiException(2, "Argument 'name' is not specified");
            }

            using (DirectorySearcher directorySearcher = new DirectorySearcher(entry))
            {
                // Restricting PropertiesToLoad keeps each result down to the one requested
                // attribute.
                directorySearcher.PropertiesToLoad.Add(name);
                if (Global.IsFilled(filter) == true)
                {
                    directorySearcher.Filter = filter;
                }

                using (SearchResultCollection collection = directorySearcher.FindAll())
                {
                    // Only the first result is read; any further matches from the subtree search
                    // are ignored.
                    ResultPropertyValueCollection property = collection[0].Properties[name];

                    if (property != null && property.Count > 0)
                    {
                        ret = property[0];
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Binds the object at the given DN, reads all values of one attribute with case-sensitive
        /// name matching, and disposes the entry when done.
        /// </summary>
        private MULTI_VALUE LDAP_GetMultiValueProperty(string dn, string propertyName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { dn, propertyName }, Thread.CurrentThread.Name);

            string ldapPath = string.Format("LDAP://{0}", dn);
            using (DirectoryEntry entry = new DirectoryEntry(ldapPath))
            {
                return LDAP_GetMultiValueProperty(entry, propertyName);
            }
        }

        /// <summary>
        /// Uses case-sensitive name matching by default.
        /// </summary>
        private MULTI_VALUE LDAP_GetMultiValueProperty(DirectoryEntry entry, string propertyName)
        {
            return LDAP_GetMultiValueProperty(entry, propertyName, true);
        }

        /// <summary>
        /// Copies every value of one attribute of entry into a MULTI_VALUE by scanning the entry's
        /// property names for a match. When caseSensitive is false, both sides are lowercased
        /// before comparing. A null entry or empty name throws code 2, and a name with no match
        /// throws code 13.
        /// </summary>
        private MULTI_VALUE LDAP_GetMultiValueProperty(DirectoryEntry entry, string propertyName, bool caseSensitive)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { entry, propertyName, caseSensitive }, Thread.CurrentThread.Name);

            if (entry == null)
            {
                throw new MapiException(2, "Argument 'entry' is not specified");
            }

            if (Global.IsFilled(propertyName) == false)
            {
                throw new MapiException(2, "Argument 'propertyName' is not specified");
            }

            MULTI_VALUE value = new MULTI_VALUE();
            value.Name = propertyName;
            string findPropertyName = propertyName;

            if (caseSensitive == false)
            {
                findPropertyName = findPropertyName.ToLower();
            }

            bool valueFound = false;
            string comparedName = null;
            foreach (string keyName in entry.Properties.PropertyNames)
            {
                comparedName = keyName;
                if (caseSensitive == false)
                {
                    comparedName = comparedName.ToLower();
                }

                if (comparedName == findPropertyName)
                {
                    // The array is sized from the value count. The values are then read with the
                    // name as the caller passed it, not with the matched key.
                    value.Value = new object[entry.Properties[propertyName].Count];
                    int index = 0;
                    foreach (object val in entry.Properties[propertyName])
                    {
                        value.Value[index] = val;
                        // Type ends up as the type of the last value. If the attribute has no
                        // values, Value is an empty array and Type stays unset.
                        value.Type = val.GetType();
                        index++;
                    }
                    valueFound = true;
                    break;
                }
            }

            if (valueFound == false)
            {
                throw new MapiException(13, string.Format("No match found for property: {0}", propertyName));
            }
            return value;
        }

        /// <summary>
        /// Builds an LDAP equality term that matches a GUID stored as raw bytes. Each byte of
        /// Guid.ToByteArray is written as a backslash-escaped hex pair. For example,
        /// 00112233-4455-6677-8899-aabbccddeeff gives
        /// "name=\33\22\11\00\55\44\77\66\88\99\aa\bb\cc\dd\ee\ff", because the first three GUID
        /// fields come out little-endian.
        /// </summary>
        private string LDAP_MakeSearchStringForGUID(string propertyName, Guid guidValue)
        {
            string filter = propertyName + "=";
            string hexString = String.Empty;

            foreach (byte b in guidValue.ToByteArray())

            {
                // Builds 32 lowercase hex digits, two per byte, in byte-array order.
                hexString += b.ToString("x2");
            }

            // Parsing the 32 digits as a Guid and printing them without dashes gives the same
            // digits back in the same order, ready to be cut into pairs.
            Guid bdGuid = new Guid(hexString);

            string srcFormat = bdGuid.ToString().Replace("-", "");

            for (int index = 0; index < 16; index++)
            {
                // Takes 16 slices of two digits each, one per byte, and puts a backslash before
                // each one as LDAP binary escaping requires.
                filter = filter + "\\" + srcFormat.Substring(index * 2, 2);
            }

            return filter;
        }

        /// <summary>
        /// Finds the directory user whose msExchMailboxGuid equals the given GUID and returns its
        /// name, DN, SID and home database. mailboxName is used only in messages. No match raises
        /// an OBJECT_FAILURE event and then throws code 18; more than one match throws code 17.
        /// </summary>
        private USER LDAP_GetUserInfo(Guid exchangeMailboxGUID, string mailboxName)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { exchangeMailboxGUID, mailboxName }, Thread.CurrentThread.Name);

            bool userFound = false;
            USER user = new USER();

            string[] filters = new string[2];
            filters[0] = "objectClass=user";
            // The GUID term is wrapped in its own AND group, and that group is then nested in the
            // outer filter, giving "(&(objectClass=user)(&(msExchMailboxGuid=\..)))".
            filters[1] = LDAP_MakeFilter(new string[] { LDAP_MakeSearchStringForGUID("msExchMailboxGuid", exchangeMailboxGUID) });

            LDAP_ENTRY[] entries = LDAP_GetUserPaths();
            foreach (LDAP_ENTRY entry in entries)
            {
                using (DirectoryEntry directoryEntry = new DirectoryEntry(entry.Path))
                {
                    using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                    {
                        directorySearcher.PropertiesToLoad.Add("msExchMailboxGuid");
                        directorySearcher.PropertiesToLoad.Add("name");
                        directorySearcher.PropertiesToLoad.Add("distinguishedName");
                        directorySearcher.PropertiesToLoad.Add("objectSID");
                        directorySearcher.PropertiesToLoad.Add("homeMDB");

                        directorySearcher.Filter = LDAP_MakeFilter(filters);

                        using (SearchResultCollection collection = directorySearcher.FindAll())
                        {
                            switch (collection.Count)
                            {
                                // No match in this root leaves userFound false, so the loop moves
                                // on to the next search root.
                                case 0:
                                    break;
                                case 1:
                                    // Each property indexed here must be present on the match, or
                                    // the [0] index throws.
                                    user.Name = (string)collection[0].Properties["name"][0];
                                    user.DN = (string)collection[0].Properties["distinguishedName"][0];
                                    user.SID = (byte[])collection[0].Properties["objectSID"][0];
                                    user.HomeMDB = (string)collection[0].Properties["homeMDB"][0];
                                    userFound = true;
                                    break;
                                default:
                                    throw new MapiException(17, string.Format("More than one ({0}) user found for mailboxname '{1}'.", 
                                        collection.Count, mailboxName));
                            }
                        }
                    }
                }

                // Stops at the first root that yields exactly one match.
                if (userFound == true)
                {
                    break;
                }
            }

            if (userFound == false)
            {
                /// Issue a alert validating the need for a mailbox
                RaiseEvent(EVENT_TYPE.OBJECT_FAILURE, 
                    string.Format("No match found for mailbox: '{0}'", mailboxName), true);

                // The event is raised before this throw, so listeners are alerted even though the
                // caller gets an exception.
                throw new MapiException(18, string.Format("No user found for mailboxname '{0}'.", mailboxName));
            }
            return user;
        }

        /// <summary>
        /// Lists the Exchange administrative groups under every organization DN that contain this
        /// server, optionally limited by whether they are the default admin group. An unknown flag
        /// throws code 2 before any search.
        /// </summary>
        private ADMINISTRATIVE_GROUP[] LDAP_AdministrativeGroupsEnumerate(LAGE flag)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { flag }, Thread.CurrentThread.Name);

            ADMINISTRATIVE_GROUP[] administratorGroups = new ADMINISTRATIVE_GROUP[0];

            string[] filters;
            switch (flag)
            {
                case LAGE.ALL:
                    // ALL uses only the object class term, which is filled in inside the loop.
                    filters = new string[1];
                    break;
                case LAGE.DEFAULT_ONLY:
                case LAGE.NON_DEFAULT_ONLY:
                    filters = new string[2];
                    // Slot 1 holds the default-group test and slot 0 is filled later, giving
                    // "(&(objectClass=msExchAdminGroup)(msExchDefaultAdminGroup=TRUE))" for
                    // DEFAULT_ONLY.
                    filters[1] = string.Format("msExchDefaultAdminGroup={0}", Global.IIf<string>(flag == LAGE.DEFAULT_ONLY, "TRUE", "FALSE"));
                    break;
                default:
                    throw new MapiException(2, string.Format("The value of the arguement 'flag' is an unhandled LAGE flag: {0}", flag));
            }

            string path = null;
            ArrayList administrativeGroupList = new ArrayList();
            ResultPropertyValueCollection properties = null;
            SearchResult entry = null;

            foreach (string orgDN in OrganizationDNs)
            {
                path = string.Format("LDAP://{0}", orgDN);
                using (DirectoryEntry directoryEntry = new DirectoryEntry(path))
                {
                    using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                    {
                        directorySearcher.PropertiesToLoad.Add("distinguishedName");
                        directorySearcher.PropertiesToLoad.Add("name");
                        directorySearcher.PropertiesToLoad.Add("msExchDefaultAdminGroup");
                        directorySearcher.PropertiesToLoad.Add("objectGUID");

                        // Slot 0 is reassigned on each organization pass; it never changes, so
                        // every pass uses the same filter.
                        filters[0] = "objectClass=msExchAdminGroup";
                        directorySearcher.Filter = LDAP_MakeFilter(filters);
                        using (SearchResultCollection col = directorySearcher.FindAll())
                        {
                            for (int count = 0; count < col.Count; count++)
                            {
                                entry = col[count];
                                properties = entry.Properties["distinguishedName"];

                                // A second search is rooted at the admin group itself to check
                                // membership of the current server.
                                using (DirectoryEntry groupEntry = new DirectoryEntry(string.Format("LDAP://{0}", (string)properties[0])))
                                using (DirectorySearcher dirSearch = new DirectorySearcher(groupEntry))
                                {
                                    // validate our server is in the group
                                    dirSearch.Filter = LDAP_MakeFilter(
                                        new string[] 
                                    { 
                                        string.Format("distinguishedName=CN={0},CN=Servers,{1}", _g.Server.Name, 
                                            (string)properties[0]) 
                                    });

                                    bool serverFound;
                                    using (SearchResultCollection serverResults = dirSearch.FindAll())
                                    {
                                        // Any match under the group counts as membership.
                                        serverFound = serverResults.Count > 0;
                                    }

                                    if (serverFound)
                                    {
                                        ADMINISTRATIVE_GROUP administrativeGroup = new ADMINISTRATIVE_GROUP();
                                        // properties still holds the distinguishedName values
                                        // here. It is reassigned on the next lines, so the DN must
                                        // be read before them.
                                        administrativeGroup.DN = (string)properties[0];
                                        properties = entry.Properties["name"];
                                        administrativeGroup.Name = (string)properties[0];
                                        properties = entry.Properties["objectGUID"];
                                        administrativeGroup.ID = (byte[])properties[0];

                                        administrativeGroupList.Add(administrativeGroup);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Copies the ArrayList into a typed array in discovery order: organizations in order,
            // and groups within each in search order.
            administratorGroups = new ADMINISTRATIVE_GROUP[administrativeGroupList.Count];
            for (int count = 0; count < administrativeGroupList.Count; count++)
            {
                administratorGroups[count] = (ADMINISTRATIVE_GROUP)administrativeGroupList[count];
            }
            return administratorGroups;
        }

        /// <summary>
        /// Lists the storage groups under this server's InformationStore container inside the given
        /// administrative group, optionally keeping only recovery or only non-recovery groups. An
        /// empty DN or an unknown flag throws code 2.
        /// </summary>
        private STORAGE_GROUP[] LDAP_StorageGroupsEnumerate(string administrativeGroupDN, LSGE flag)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { administrativeGroupDN, flag }, Thread.CurrentThread.Name);

            if (Global.IsFilled(administrativeGroupDN) == false)
            {
                throw new MapiException(2, "Argument 'administrativeGroupDN' is not specified");
            }

            string[] filters;
            switch (flag)
            {
                case LSGE.ALL:
                    filters = new string[1];
                    break;
                case LSGE.RECOVERY_ONLY:
                    filters = new string[2];
                    filters[1] = "msExchRestore=TRUE";
                    break;
                case LSGE.NON_RECOVERY_ONLY:
                    filters = new string[2];
                    // The inner terms are joined with OR instead of AND, then nested as slot 1 of
                    // the outer AND filter.
                    filters[1] = LDAP_MakeFilter(new string[] { "msExchRestore=FALSE", "!msExchRestore=TRUE" }, false);
                    break;
                default:
                    throw new MapiException(2, string.Format("The value of the arguement 'flag' is an unhandled LSGE flag: {0}", flag));
            }

            ArrayList storageGroupList = new ArrayList();

            // The search root is the InformationStore object of _g.Server.Name under the admin
            // group's Servers container, so only this server's storage groups are found.
            string path = string.Format("LDAP://CN=InformationStore,CN={0},CN=Servers,{1}", _g.Server.Name, administrativeGroupDN);
            using (DirectoryEntry directoryEntry = new DirectoryEntry(path))
            {
                using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                {
                    directorySearcher.PropertiesToLoad.Add("distinguishedName");
                    directorySearcher.PropertiesToLoad.Add("name");
                    directorySearcher.PropertiesToLoad.Add("msExchRestore");
                    directorySearcher.PropertiesToLoad.Add("objectGUID");

                    // Slot 0 is always the storage group class, combined with the recovery term
                    // when there is one.
                    filters[0] = "objectClass=msExchStorageGroup";
                    directorySearcher.Filter = LDAP_MakeFilter(filters);
                    using (SearchResultCollection resultCollection = directorySearcher.FindAll())
                    {
                        SearchResult entry = null;
                        ResultPropertyValueCollection properties = null;
                        for (int count = 0; count < resultCollection.Count; count++)
                        {
                            entry = resultCollection[count];

                            STORAGE_GROUP storageGroup = new STORAGE_GROUP();
                            properties = entry.Properties["distinguishedName"];
                            storageGroup.DN = (string)properties[0];
                            properties = entry.Properties["name"];
                            storageGroup.Name = (string)properties[0];
                            properties = entry.Properties["msExchRestore"];
                            // A storage group with no msExchRestore value is treated as not being
                            // a recovery group.
                            if (properties != null && properties.Count > 0)
                            {
                                storageGroup.IsRecovery = (bool)properties[0];
                            }
                            else
                            {
                                storageGroup.IsRecovery = false;
                            }
                            properties = entry.Properties["objectGUID"];
                            // objectGUID is kept as its raw 16 bytes.
                            storageGroup.ID = (byte[])properties[0];

                            storageGroupList.Add(storageGroup);
                        }
                    }
                }
            }

            // Copies the collected groups into a typed array in search order.
            STORAGE_GROUP[] storageGroups = new STORAGE_GROUP[storageGroupList.Count];
            for (int count = 0; count < storageGroupList.Count; count++)
            {
                storageGroups[count] = (STORAGE_GROUP)storageGroupList[count];
            }
            return storageGroups;
        }

        /// <summary>
        /// Lists the mailbox stores or public folder stores beneath the given storage group DN. An
        /// empty DN, or any store type other than mailbox or public folder, throws code 2.
        /// </summary>
        private STORE[] LDAP_StoresEnumerate(string storageGroupDN, STORE_TYPE type)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.DEBUG, new object[] { storageGroupDN, type }, Thread.CurrentThread.Name);

            if (Global.IsFilled(storageGroupDN) == false)
            {
                throw new MapiException(2, "Argument 'storageGroupDN' is not specified");
            }

            string filter = null;
            switch (type)
            {
                case STORE_TYPE.MAILBOX_STORE:
                    // The store type is mapped to the object class that the search must match as
                    // well as msExchMDB.
                    filter = "msExchPrivateMDB";
                    break;
                case STORE_TYPE.PUBLIC_FOLDER_STORE:
                    filter = "msExchPublicMDB";
                    break;
                case STORE_TYPE.UNKNOWN:
                case STORE_TYPE.PERSONAL_STORE:
                    // UNKNOWN and PERSONAL_STORE are named cases that get their own "unexpected"
                    // message; any other value gets the "unhandled" message.
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unexpected STORE_TYPE: {0}", type));
                default:
                    throw new MapiException(2, string.Format("The value of the arguement 'type' is an unhandled STORE_TYPE: {0}", type));
            }

            ArrayList storeList = new ArrayList();

            string path = string.Format("LDAP://{0}", storageGroupDN);
            using (DirectoryEntry directoryEntry = new DirectoryEntry(path))
            {
                using (DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry))
                {
                    directorySearcher.PropertiesToLoad.Add("distinguishedName");
                    directorySearcher.PropertiesToLoad.Add("name");

                    // For mailbox stores this gives
                    // "(&(objectClass=msExchMDB)(objectClass=msExchPrivateMDB))".
                    directorySearcher.Filter = LDAP_MakeFilter(new string[] { "objectClass=msExchMDB", string.Format("objectClass={0}", filter) });
                    using (SearchResultCollection resultCollection = directorySearcher.FindAll())
                    {
                        ResultPropertyValueCollection properties = null;
                        SearchResult entry = null;
                        for (int count = 0; count < resultCollection.Count; count++)
                        {
                            entry = resultCollection[count];

                            STORE store = new STORE();
                            properties = entry.Properties["distinguishedName"];
                            // Only the DN and name are filled in; the other STORE fields keep
                            // their defaults.
                            store.DN = (string)properties[0];
                            properties = entry.Properties["name"];
                            store.Name = (string)properties[0];

                            storeList.Add(store);
                        }
                    }
                }
            }

            // Copies the collected stores into a typed array in search order.
            STORE[] stores = new STORE[storeList.Count];
            for (int count = 0; count < storeList.Count; count++)
            {
                stores[count] = (STORE)storeList[count];
            }
            return stores;
        }
        #endregion
    }
}
