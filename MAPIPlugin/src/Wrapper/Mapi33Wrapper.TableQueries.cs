/*
 * Reads MAPI tables through the MAPI33 library and turns store, folder, message and recipient data
 * into the plugin's FOLDER and RECIPIENT arrays and into entry-ID lists. Most methods follow the
 * same steps: open a table on a store, folder or message, read its row count, fetch all rows in
 * one QueryRows call, copy each row out with MakeValues, and read columns with GetValueByTag. Each
 * MAPI call's result is checked, and a nonzero hr becomes a MapiException with a numeric code.
 * Stores opened here are logged off in finally blocks, while folders and tables are released
 * through using blocks. Public-folder enumeration first requires the shared _g status to show both
 * initialization and a successful logon.
 */
using System;
using System.Collections;
using System.IO;
using MAPIPlugin.Helpers;

namespace MAPIPlugin.Wrapper
{
	public sealed partial class Mapi33Wrapper : IMapi, IDisposable
	{
        #region Non-public Methods

        /// <summary>
        /// Builds one FOLDER per row of the hierarchy table under the folder named
        /// ALL_PUBLIC_FOLDERS, which sits below the public store's IPM subtree root. Each FOLDER
        /// gets an empty Messages array, IsSystem and IsTop set to false, and Parent set to that
        /// root folder. Name, EID, ID and Size are read from the row and from the opened folder.
        /// The store comes from StoreLookUp and is logged off in the finally block whenever it was
        /// obtained, whether the method returns or throws.
        /// </summary>
        FOLDER[] PublicFoldersEnumerate()
		{

			// 4.2.2.1.4: [MapiDisk-F]
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[0], System.Threading.Thread.CurrentThread.Name);

			// Starts as an empty array, so the early return for a table with no rows yields an
			// empty array rather than null.
			FOLDER[] ret = new FOLDER[0];
			// Declared outside the try so that the finally block can log the store off.
			MAPI33.IMsgStore publicFolderStore = null;
			try
			{
				// Status is a flag set; the initialized and logged-on bits are tested separately
				// so each failure gets its own message, both with code 19.
				if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
					throw new MapiException(19, "Plug-in is not initialized yet");
				if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
					throw new MapiException(19, "Not logged on yet");

				// Folders are gathered here and copied into the typed array only after every row
				// has been read, so an exception part-way through returns no partial list.
				ArrayList tmpFolders = new ArrayList();

				// 4.2.2.1.7.1
				publicFolderStore = StoreLookUp(STORE_TYPE.PUBLIC_FOLDER_STORE);

				// 4.2.2.1.7.2: [MapiDisk-F5]
				MAPI33.Tags[] storeTags = new MAPI33.Tags[] { MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID, MAPI33.Tags.PR_STORE_SUPPORT_MASK };
				MAPI33.MapiTypes.Value[] storeProps;
				MAPI33.Error hr;
				// Any nonzero hr throws here, including the partial-success warning that
				// StorePropertyGet tolerates.
				hr = publicFolderStore.GetProps(storeTags, 0, out storeProps);
				if (hr != 0)
					throw new MapiException(7, String.Format("GetProps on object IMsgStore failed with hr={0}", hr));

				object value = GetValueByTag(MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID, storeProps);
				// The IPM subtree entry ID identifies the root folder below which
				// ALL_PUBLIC_FOLDERS is looked up by display name.
				MAPI33.ENTRYID publicFolderStoreRootFolderEID = MAPI33.ENTRYID.Create((byte[])value);
				MAPI33.IMAPIFolder publicFolderStoreRootFolder = FolderGet(publicFolderStore, publicFolderStoreRootFolderEID);
                // The using disposes the root folder on every exit path, including the zero-row
                // early return below.
                using (publicFolderStoreRootFolder)
				{
					// 4.2.2.1.7.6
					MAPI33.IMAPIFolder allPublicFolders = FolderLookUp(ALL_PUBLIC_FOLDERS, publicFolderStoreRootFolder);
                    using (allPublicFolders)
					{
						// 4.2.2.1.8 GoTo 4.2.2.1.9.1: [MapiDisk-F15]
						MAPI33.IMAPITable hierarchyTable = GetTable(allPublicFolders);
                        using (hierarchyTable)
						{
							// GetRowCount
							// 4.2.2.1.8 GoTo 4.2.2.1.9.2
							int rowCount = 0;
							hr = hierarchyTable.GetRowCount(out rowCount);
							if (hr != 0)
								throw new MapiException(7, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
							// Returning here still runs the enclosing using blocks and the
							// finally, so the table and folders are released and the store is
							// logged off.
							if (rowCount == 0)
								return ret;
							// QueryRows
							// 4.2.2.1.8 GoTo 4.2.2.1.9.1
							MAPI33.MapiTypes.Value[,] publicFolders;
							// All counted rows are requested in a single call; NoAdvance leaves
							// the table cursor where it was.
							hr = hierarchyTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out publicFolders);
							if (hr != 0)
								throw new MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
							// QueryRows may hand back fewer rows than requested, and this method
							// does not fetch in batches. A short buffer is therefore an error with
							// code 19, not a partial result; for example, 250 counted rows with
							// 100 returned throws.
							if (rowCount > publicFolders.GetLength(0))
								throw new MapiException(19, String.Format("Rows counter contains more rows({0}) than buffer({1}). Batch fetching must be used", rowCount, publicFolders.GetLength(0)));
							for (int i = 0; i < rowCount; i++)
							{
								// 4.2.2.1.8 GoTo [MapiDisk-F17] Make local copy of the current 1-dimentional slice
								MAPI33.MapiTypes.Value[] values = MakeValues(publicFolders, i);

								FOLDER folder = new FOLDER();
								folder.Messages = new MESSAGE[0];

								// 4.2.2.1.9.3
								value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
								// This row entry ID is used only to open the folder; the EID
								// stored on the FOLDER is read back from the opened folder further
								// down.
								MAPI33.ENTRYID folderEID = MAPI33.ENTRYID.Create((byte[])value);

								// 4.2.2.1.9.4
								value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME_A, values);
								folder.Name = (string)value;
								// Only an empty display name is rejected. A missing value casts to
								// a null Name and does not match String.Empty.
								if (folder.Name == String.Empty)
									throw new MapiException(19, String.Format("No display name for public folder with index={0}(ID={1})", i, folder.ID));

								folder.IsSystem = false;
								folder.IsTop = false;
								folder.Parent = publicFolderStoreRootFolder;

								// 4.2.2.1.9.6
								MAPI33.IMAPIFolder publicFolder = FolderGet(publicFolderStore, folderEID);
                                using (publicFolder)
								{
                                    // 4.2.2.1.9.8.2
                                    // 4.2.2.1.9.8.3
                                    // 4.2.2.1.9.8.5
                                    value = FolderPropertyGet(publicFolder, MAPI33.Tags.PR_ENTRYID);
                                    folder.EID = MAPI33.ENTRYID.Create((byte[])value);
                                    // ID is the string form of the EID that was just read.
                                    folder.ID = folder.EID.ToString();

                                    value = FolderPropertyGet(publicFolder, MAPI33.Tags.PR_MESSAGE_SIZE);
                                    // Convert.ToInt64 accepts whichever boxed integer type the
                                    // property holds, and a null value converts to 0.
                                    folder.Size = Convert.ToInt64(value);
								}
								tmpFolders.Add(folder);
							}
						}
					}
				}

				// Copies the collected folders into a typed FOLDER array.
				ret = new FOLDER[tmpFolders.Count];
				for (int i=0; i<tmpFolders.Count; ++i)
				{
					ret[i] = (FOLDER)tmpFolders[i];
				}
			}
            finally
            {
                // Runs on normal completion, on the early return and on any exception.
                if (publicFolderStore != null)
                    LogoffStore(publicFolderStore);
			}
			return ret;
		}

		/// <summary>
		/// Formats each property as its tag, an equals sign and the value's ToString in square
		/// brackets, giving one string per input value in the same order. An empty input gives an
		/// empty array. A failure, such as a null array, is traced with its message and stack and
		/// then rethrown.
		/// </summary>
		string[] ValueArrayToStringArray(MAPI33.MapiTypes.Value[] values)
		{
			string[] ret = null;
			try
			{
				string[] valueStrings = null;

				if (values.Length == 0)
					valueStrings = new string[0];
				else
				{
                    valueStrings = new string[values.Length];
					uint i = 0;
					for( ; i < values.Length; i++)
					{
                        MAPI33.MapiTypes.Value value = values[i];
                        valueStrings[i] = String.Format("{0}=[{1}]", value.PropTag, value.ToString());
					}
				}
				ret = valueStrings;
			}
			catch (Exception ex)
			{
                GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[0], System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
				// A bare throw rethrows the original exception with its stack trace unchanged.
				throw;
			}
			return ret;
		}

		/// <summary>
		/// Concatenates all properties into one string. Each entry starts with CRLF and a run of
		/// tabs and spaces, followed by tag=value. From the second entry on, a ';' is placed before
		/// the line break, because Global.IIf gets an empty separator only while ret is still
		/// empty. For example, two values give "\r\n…A=1;\r\n…B=2". An empty array gives "".
		/// </summary>
		string ValueArrayToString(MAPI33.MapiTypes.Value[] values)
		{
			string ret = "";
			foreach (MAPI33.MapiTypes.Value value in values)
				ret = String.Format("{0}{1}\r\n\t\t\t\t\t\t\t\t\t\t\t  {2}={3}", ret, Global.IIf(ret == "", "", ";"), value.PropTag, value.ToString());
			return ret;
		}

        /// <summary>
        /// Returns true when StoreGet completes without throwing. Any exception is traced and
        /// turned into false instead of being passed on. A store that was opened only for this
        /// check is logged off in the finally block.
        /// </summary>
        bool StoreIsAccessible( MAPI33.ENTRYID storeID)
        {
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { storeID }, System.Threading.Thread.CurrentThread.Name);
            bool ret = false;
            MAPI33.IMsgStore store = null;
            try
            {
                store = StoreGet( storeID );
                ret = true;
            }
            catch (Exception ex)
            {
                GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[0], System.Threading.Thread.CurrentThread.Name, ex.Message, ex.StackTrace);
            }
            finally
            {
                if (store != null)
                    LogoffStore( store );
            }
            return ret;
        }

		/// <summary>
		/// Strict form: a missing property and a null value both throw code 13.
		/// </summary>
		object StorePropertyGet(MAPI33.IMsgStore store, MAPI33.Tags tag)
		{
			return StorePropertyGet(store, tag, true, true);
		}

		/// <summary>
		/// Reads a single property from a store. WarningErrorsReturned means GetProps ran but could
		/// not supply the property: it throws code 13 when failIfMissing is set, and otherwise
		/// traces and returns null. Any other nonzero hr throws code 7. A null value throws code 13
		/// only when failIfNull is set. When both flags are false, a caller cannot tell a missing
		/// property from a null one.
		/// </summary>
		object StorePropertyGet(MAPI33.IMsgStore store, MAPI33.Tags tag, bool failIfMissing, bool failIfNull)
		{
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { store, tag, failIfMissing, failIfNull }, System.Threading.Thread.CurrentThread.Name);
            // 4.5.7.3.
            // 4.5.7.4.
            // 4.5.7.5.
            MAPI33.MapiTypes.Value[] values;
            MAPI33.Error hr = store.GetProps(new MAPI33.Tags[] { tag }, 0, out values);
			if (hr != 0)
			{
				if (hr == WarningErrorsReturned) /* 4.5.7.5.2 */
				{
					if (failIfMissing)
						throw new MapiException(13, String.Format("Property '{0}' is not available", tag));
					else
					{
						GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[0], "Errors returned when loading store properties, not all properties accessible - Thread name: " + System.Threading.Thread.CurrentThread.Name);
						return null;
					}
				}
				else
					throw new MapiException(7, String.Format("GetProps on object IMsgStore failed with hr={0}", hr));
			}

			// 4.5.7.6.2.2
			object ret = GetValueByTag(tag, values);
			// 4.5.7.1 end
			// 4.5.7.2 end
			// 4.5.7.7.1
			if (ret == null)
			{
				// Reached for a null value, whether or not GetProps returned a warning.
				if (failIfNull)
					throw new MapiException(13, String.Format("Property '{0}' is not null", tag));
			}
			return ret;
		}

		/// <summary>
		/// Opens the message's recipient table, restricts it to six address columns, reads every
		/// row and builds one RECIPIENT per row. How EmailAddress and FullName are filled depends
		/// on the address type. No recipients gives an empty array. An unhandled address type, or a
		/// row count larger than the returned buffer, aborts the whole call with code 21 and
		/// returns no partial list.
		/// </summary>
		RECIPIENT[] MessageEnumerateRecipients(MAPI33.IMessage message)
		{
			// 4.2.2.2.3.9.2
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { message }, System.Threading.Thread.CurrentThread.Name);
			RECIPIENT[] ret = new RECIPIENT[0];
			MAPI33.Error hr;
			ArrayList tmpRecipients = new ArrayList();

			// 4.2.2.2.3.9.4
			object value;
			MAPI33.IUnknown recipientsTableAsIUnknown = null;
			// The table is opened as IUnknown with the IMAPITable IID and cast to IMAPITable just
			// below.
			hr = message.OpenProperty(MAPI33.Tags.PR_MESSAGE_RECIPIENTS, MAPI33.IMAPITable.IID, 0, 0, out recipientsTableAsIUnknown);
			if (hr != 0)
				throw new MapiException(7, String.Format("OpenProperty on object IMessage failed with hr={0}", hr));

			// 4.2.2.2.3.9.5
			MAPI33.IMAPITable recipientsTable = (MAPI33.IMAPITable)recipientsTableAsIUnknown;
            using (recipientsTable)
            {
                MAPI33.Tags[] tags = new MAPI33.Tags[] { MAPI33.Tags.PR_ENTRYID, MAPI33.Tags.PR_DISPLAY_NAME_A, MAPI33.Tags.PR_ADDRTYPE_A, MAPI33.Tags.PR_SMTP_ADDRESS_A, MAPI33.Tags.PR_RECIPIENT_TYPE, MAPI33.Tags.PR_EMAIL_ADDRESS_A };
                // Asks the table for only the properties that the per-row code below reads.
                hr = recipientsTable.SetColumns(tags, MAPI33.IMAPITable.FLAGS.Async);
                if (hr != 0)
                    throw new MapiException(7, String.Format("SetColumns on object IMAPITable failed with hr={0}", hr));
                // 4.2.2.2.3.9.6 GoTo 4.2.2.2.3.9.8.1
                // 4.2.2.2.3.9.6.2.1
                // 4.2.2.2.3.9.6.2.2
                int rowCount = 0;
                hr = recipientsTable.GetRowCount(out rowCount);
                if (hr != 0)
                    throw new MapiException(7, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
                // Returning inside the using block still disposes the table, and the caller gets
                // an empty array.
                if (rowCount == 0)
                {
                    return ret;
                }
                // 4.2.2.2.3.9.6.4 GoTo 4.2.2.2.3.9.8.2
                MAPI33.MapiTypes.Value[,] recipients;
                hr = recipientsTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out recipients);
                if (hr != 0)
                    throw new MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                // Uses error code 21 here, where the folder methods use 19 for the same condition.
                if (rowCount > recipients.GetLength(0))
                    throw new MapiException(21, String.Format("Message contains more recipients ({0}) than buffer({1}): batch fetching must be used", rowCount, recipients.GetLength(0)));
                for (int i = 0; i < rowCount; i++)
                {
                    // 4.2.2.2.3.9.6.4 GoTo 4.2.2.2.3.9.8.3 [MapiDisk-F40/41?] Make local copy of the current 1-dimentional slice
                    MAPI33.MapiTypes.Value[] values = MakeValues(recipients, i);
                    // 4.2.2.2.3.9.8.4
                    // 4.2.2.2.3.9.8.5
                    RECIPIENT recipient = new RECIPIENT();
                    // Starts empty so that cases which set no address leave "" rather than null;
                    // this covers an empty type and an SMTP name without a closing ')'.
                    recipient.EmailAddress = "";
                    value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
                    MAPI33.ENTRYID entryID = MAPI33.ENTRYID.Create((byte[])value);
                    value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME_A, values);
                    if (value != null)
                        recipient.Name = (string)value;
                    else
                    {
                        // A recipient without a display name gets the placeholder name from
                        // Global.GetUnknownName.
                        recipient.Name = Global.GetUnknownName();
                    }
                    string addrType = null;
                    value = GetValueByTag(MAPI33.Tags.PR_ADDRTYPE_A, values);
                    if (value != null)
                        addrType = (string)value;
                    else
                    {
                        // A missing address type is mapped to "", which selects the case that
                        // copies Name into FullName.
                        addrType = "";
                    }
                    // 4.2.2.2.3.9.8.6
                    // GOTO 4.2.2.2.3.9.8.8.1 By-Pass Switch 4.2.2.2.3.9.8.7.1
                    // 4.2.2.2.3.9.8.7.2
                    switch (addrType)
                    {
                        // Exchange entries take their address from PR_SMTP_ADDRESS_A, and FullName
                        // becomes "Name (address)".
                        case "EX":
                            value = GetValueByTag(MAPI33.Tags.PR_SMTP_ADDRESS_A, values);
                            recipient.EmailAddress = (string)value;
                            recipient.FullName = String.Format("{0} ({1})", recipient.Name, recipient.EmailAddress);
                            break;
                        // The display name is split by Global.Split on " \\(", and the number of
                        // pieces picks the branch. With no pieces, the address comes from
                        // PR_EMAIL_ADDRESS_A. With one piece, the whole name is taken as the
                        // address and a name is derived from it. With two or more, the name is
                        // treated as "Name (address)": for pieces "Ann Lee" and "ann)", Name
                        // becomes "Ann Lee", EmailAddress becomes "ann", and FullName keeps the
                        // original text.
                        case "SMTP":
                            // 4.2.2.2.3.9.8.7.4
                            string[] namePieces = Global.Split(recipient.Name, " \\(");
                            if (namePieces.Length == 0)
                            {
                                value = GetValueByTag(MAPI33.Tags.PR_EMAIL_ADDRESS_A, values);
                                recipient.EmailAddress = Global.ExtractEmailAddressFromValue((string)value);
                                recipient.FullName = String.Format("{0} ({1})", recipient.Name, recipient.EmailAddress);
                            }
                            else if (namePieces.Length == 1)
                            {
                                recipient.EmailAddress = recipient.Name;
                                recipient.Name = Global.GetNameFromEmailAddress(recipient.EmailAddress);
                                recipient.FullName = String.Format("{0} ({1})", recipient.Name, recipient.EmailAddress);
                            }
                            else
                            {
                                recipient.FullName = recipient.Name;
                                recipient.Name = namePieces[0];
                                // If the second piece has no closing parenthesis, EmailAddress
                                // stays "".
                                if (namePieces[1].EndsWith(")"))
                                    recipient.EmailAddress = namePieces[1].Substring(0, namePieces[1].Length - 1);
                            }
                            // 4.2.2.2.3.9.8.7.7.9
                            break;
                        case "MAILTO":
                            value = GetValueByTag(MAPI33.Tags.PR_EMAIL_ADDRESS_A, values);
                            recipient.EmailAddress = (string)value;
                            recipient.FullName = String.Format("{0} ({1})", recipient.Name, recipient.EmailAddress);
                            break;
                        case "":
                            recipient.FullName = recipient.Name;
                            break;
                        case "UNKNOWN":
                            // 4.2.2.2.3.9.8.7.15
                            // 4.2.2.2.3.9.8.7.16
                            // 4.2.2.2.3.9.8.7.17
                            // 4.2.2.2.3.9.8.7.18.1
                            recipient.EmailAddress = String.Format("{0}@{0}.com", addrType);
                            recipient.FullName = addrType;
                            break;
                        // Any other type, including unlisted ones, throws, so one such recipient
                        // fails the whole message.
                        default:
                            throw new MapiException(21, String.Format("The adress type '{0}' of the message recipient is unhandled", addrType));
                    }
                    value = GetValueByTag(MAPI33.Tags.PR_RECIPIENT_TYPE, values);
                    // This is an unboxing cast, so the column must hold a boxed int; a null value
                    // throws.
                    int recipientType = (int)value;
                    // Only type 1 counts as To. Every other type is later placed in Cc by
                    // SetMessageFromToCc.
                    recipient.IsTo = (recipientType == 1);
                    // 4.2.2.2.3.9.8.9.4 7
                    tmpRecipients.Add(recipient);
                }
                ((MAPI33.IUnknown)recipientsTableAsIUnknown).Dispose();
            }
			// 4.2.2.2.3.9.8.9.4 60
			ret = new RECIPIENT[tmpRecipients.Count];
			for (int i = 0; i < tmpRecipients.Count; ++i)
				ret[i] = (RECIPIENT)tmpRecipients[i];
			// 4.2.2.2.3.9.8.9.4 end
			return ret;
		}

		/// <summary>
		/// Sorts recipients by IsTo and writes their FullName values, joined with "; ", into the
		/// caller's message through ref. For example, To recipients "A (a)" and "B (b)" give To =
		/// "A (a); B (b)". A field is assigned only when its list is non-empty, so an empty list
		/// leaves any existing value in place.
		/// </summary>
		void SetMessageFromToCc(RECIPIENT[] recipients, ref MESSAGE message)
		{
			// 4.3.10.1.3 [MapiDisk-F49]
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { recipients, message }, System.Threading.Thread.CurrentThread.Name);
			// 4.3.10.1.4
			ArrayList from = new ArrayList();
			ArrayList to = new ArrayList();
			ArrayList cc = new ArrayList();
			// 4.3.10.1.5 Split the recipients into lists
			Type typeOfString = Type.GetType("System.String");
			foreach (RECIPIENT recipient in recipients)
			{
				if (recipient.IsTo)
					to.Add(recipient.FullName);
				else
					cc.Add(recipient.FullName);
			}
			// 4.3.10.1.5,
			if (from.Count > 0)
				message.From = String.Join("; ", (string[])from.ToArray(typeOfString));
			if (to.Count > 0) // 4.3.10.1.6
				message.To = String.Join("; ", (string[])to.ToArray(typeOfString));
			if (cc.Count > 0) // 4.3.10.1.7
				message.Cc = String.Join("; ", (string[])cc.ToArray(typeOfString));
			
			// 4.3.10.1.13 has already been finished in 4.3.10.1.5, 4.3.10.1.6, 4.3.10.1.7
		}

		/// <summary>
		/// Both short overloads pass failIfNotFound as true, so a missing folder throws; this one
		/// forwards the caller's makeModifiable.
		/// </summary>
		MAPI33.IMAPIFolder FolderLookUp(string name, MAPI33.IMAPIFolder parent, bool makeModifiable)
		{
			return FolderLookUp(name, parent, true, makeModifiable);
		}

		MAPI33.IMAPIFolder FolderLookUp(string name, MAPI33.IMAPIFolder parent)
		{
			return FolderLookUp(name, parent, true, false);
		}

		/// <summary>
		/// Finds the single child of parent whose PR_DISPLAY_NAME_A equals name. It restricts
		/// parent's hierarchy table, requires exactly one matching row, and opens that row's entry
		/// ID through FolderGet with makeModifiable. With zero matches it throws code 20, or
		/// returns null when failIfNotFound is false. More than one match always throws code 19,
		/// for example two sibling folders with the same name.
		/// </summary>
		MAPI33.IMAPIFolder FolderLookUp(string name, MAPI33.IMAPIFolder parent, bool failIfNotFound, bool makeModifiable)
		{
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { name, parent, failIfNotFound, makeModifiable }, System.Threading.Thread.CurrentThread.Name);
			// 4.5.6.3
			// 4.5.6.3.1
			// 4.5.6.3.2
			// 4.5.6.3.3
			MAPI33.IUnknown tableAsIUnknown = null;
			// The finally disposes the opened table even when the cast or any later step throws.
			try
			{
				MAPI33.Error hr = parent.OpenProperty(MAPI33.Tags.PR_CONTAINER_HIERARCHY, MAPI33.IMAPITable.IID, 0, 0, out tableAsIUnknown);
				if (hr != 0)
					throw new MapiException(7, String.Format("OpenProperty on object IMAPIFolder failed with hr={0}", hr));

				MAPI33.IMAPITable contentsTable = (MAPI33.IMAPITable)tableAsIUnknown;
	            using (contentsTable)
	            {
	                // 4.5.6.4.2 and 4.5.5.4 and GoTo 4.5.6.4.4.XX
	                MAPI33.MapiRestrictions.Compare restrictNameEqual = new MAPI33.MapiRestrictions.Compare(
	                    MAPI33.Tags.PR_DISPLAY_NAME_A,
	                    MAPI33.MapiRestrictions.Compare.TYPES.Equal,
	                    new MAPI33.MapiTypes.MapiString(MAPI33.Tags.PR_DISPLAY_NAME_A, name)
	                    );

	                // 4.5.6.4.4 GoTo 4.5.6.4.4.1.3 + 4.5.6.4.4.XX
	                hr = contentsTable.Restrict(restrictNameEqual, MAPI33.IMAPITable.FLAGS.Async);
	                if (hr != 0)
	                    throw new MapiException(7, String.Format("Restrict on object IMAPITable failed with hr={0}", hr));

	                // 4.5.6.4.4.2 GoTo 4.5.6.4.5.XX
	                // 4.5.6.4.4.3.1
	                // IMAPITable::GetRowCount
	                int rowCount;
	                hr = contentsTable.GetRowCount(out rowCount);
	                if (hr != 0)
	                    throw new MapiException(7, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
	                if (rowCount == 0)
	                {
	                    if (failIfNotFound)
	                        throw new MapiException(20, String.Format("No match found for folder '{0}'", name));
	                    else
	                    {
	                        return null;
	                    }
	                }
	                else if (rowCount != 1)
	                    throw new MapiException(19, String.Format("Folders found: {0}, exactly 1 expected", rowCount));

	                // 4.5.6.4.5 GoTo 4.5.6.4.6.XX
	                // 4.5.6.4.4.3.2
	                MAPI33.MapiTypes.Value[,] folders;
	                hr = contentsTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.NoAdvance, out folders);
	                if (hr != 0)
	                    throw new MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
	                if (rowCount > folders.GetLength(0))
	                    throw new MapiException(19, String.Format("Rows counter contains more rows({0}) than buffer({1}): batch fetching must be used", rowCount, folders.GetLength(0)));
	                // Row 0 is the only row, because exactly one match was required above.
	                MAPI33.MapiTypes.Value[] values = MakeValues(folders, 0);
	                object value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
	                MAPI33.ENTRYID foundFolderEID = MAPI33.ENTRYID.Create((byte[])value);
	                // 4.5.6.4.6.1 4.5.6.6.2
	                // 4.3.6.6.4
	                // 4.5.5.3
	                return FolderGet(foundFolderEID, parent, makeModifiable);
	            }
			}
			finally
			{
				if (tableAsIUnknown != null)
					tableAsIUnknown.Dispose();
			}
		}

		/// <summary>
		/// Enumerates all the e-mails unders the specified Store.
		/// </summary>
		/// <param name="store">Store for which to find all the emails (MESSAGES).</param>
		/// <returns>Object[] - An array of MESSAGES.</returns>
		MESSAGE[] StoreMessagesEnumerate(MAPI33.IMsgStore store)
		{
            // 4.2.2.2.2
            GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { store }, System.Threading.Thread.CurrentThread.Name);
            // Replaced by whatever FolderMessagesEnumerate returns for the root folder.
            MESSAGE[] ret = new MESSAGE[0];
            // 4.2.2.2.2.3
            // 4.2.2.2.2.5
            // 4.2.2.2.2.7
            MAPI33.MapiTypes.Value[] storeProps;
            MAPI33.Tags[] storeTags = new MAPI33.Tags[] { MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID };
            // Only the IPM subtree entry ID is requested, and any nonzero hr, including a warning,
            // throws code 7.
            MAPI33.Error hr = store.GetProps(storeTags, 0, out storeProps);
            if (hr != 0)
                throw new MapiException(7, String.Format("GetProps on object IMsgStore failed with hr={0}", hr));
            // 4.2.2.2.2.7.3.2
            // 4.2.2.2.2.7.3.1
            // 4.2.2.2.2.8
            object value = GetValueByTag(MAPI33.Tags.PR_IPM_SUBTREE_ENTRYID, storeProps);
            MAPI33.ENTRYID rootFolderEID = MAPI33.ENTRYID.Create((byte[])value);
            // The root folder is disposed once FolderMessagesEnumerate has returned its messages.
            MAPI33.IMAPIFolder rootFolder = FolderGet(store, rootFolderEID);
            using (rootFolder)
            {
                // 4.2.2.2.2.8.3.1 GoTo 4.2.2.1
                // 4.2.2.2.1 GoTo EOj
                ret = FolderMessagesEnumerate(rootFolder);
            }
            // 4.2.2.2.2.9
            return ret;
        }


		/// <summary>
		/// Returns the entry ids of all emails under specified folder.
		/// </summary>
		/// <param name="folder">Folder for which to find all the emails.</param>
		/// <returns>An array containing entry ids of all emails under specified folder.</returns>
		MAPI33.ENTRYID[] FolderMessagesEnumerateAsEntryIDs(MAPI33.IMAPIFolder folder)
		{
			// 4.2.2.5.1.2.2
			GarneVio.Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(GarneVio.Diagnostics.Interfaces.DiagnosticLevel.Trace, new object[] { folder }, System.Threading.Thread.CurrentThread.Name);

			object value;

			// PR_CONTENT_COUNT gives the expected number of messages. A count of zero returns at
			// once, without opening the contents table.
			value = FolderPropertyGet(folder, MAPI33.Tags.PR_CONTENT_COUNT);
			int count = Convert.ToInt32(value);
			if (count == 0)
			{
				return new MAPI33.ENTRYID[0];
			}

			MAPI33.ENTRYID[] ret = new MAPI33.ENTRYID[0];

			MAPI33.IUnknown contentsTableAsIUnknown = null;
			// Opens the folder's contents table, whose rows each supply a PR_ENTRYID.
			MAPI33.Error hr = folder.OpenProperty(MAPI33.Tags.PR_CONTAINER_CONTENTS, MAPI33.IMAPITable.IID, 0, 0, out contentsTableAsIUnknown);
			if (hr != 0)
				throw new MapiException(7, String.Format("OpenProperty on IMAPIFolder failed with hr={0}", hr));

			ArrayList entryIDs = new ArrayList();
			MAPI33.IMAPITable contentsTable = (MAPI33.IMAPITable)contentsTableAsIUnknown;
            using (contentsTable)
            {
                int rowCount;
                hr = contentsTable.GetRowCount(out rowCount);
                if (hr != 0)
                    throw new MapiException(7, String.Format("GetRowCount on object IMAPITable  failed with hr={0}", hr));

                // The table must agree with the folder's count. For example, a content count of 5
                // with 6 table rows throws code 19.
                if (rowCount != count)
                    throw new MapiException(19, String.Format("Rows found: {0}, expected: {1}", rowCount, count));

                MAPI33.MapiTypes.Value[,] messages;
                // Unlike the other queries here, FLAGS.None advances the cursor, so the refill
                // QueryRows inside the loop continues after the rows already read.
                hr = contentsTable.QueryRows(rowCount, MAPI33.IMAPITable.FLAGS.None, out messages);
                if (hr != 0)
                    throw new MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));

                // Because the BMOL didn't work right in 33.3,
                // we have to iterate over the number of rows we'd like to retrieve
                // rather than messages.GetLength(0)
                int QueryRowCount = rowCount;
                int columnIndex = 0;
                // Trace with rowCount 5 and a first batch of 3: rows 0 to 2 are read while
                // QueryRowCount falls from 5 to 2. When columnIndex reaches 3, it equals the batch
                // length, so QueryRows(2) fetches the remaining rows and the index restarts at 0.
                for (int i = 0; i < rowCount; ++i)
                {
                    // How much we have requested exceeds previously retrieved total.
                    // Query new set upto Marks
                    if (columnIndex == messages.GetLength(0))
                    {
                        hr = contentsTable.QueryRows(QueryRowCount, MAPI33.IMAPITable.FLAGS.None, out messages);
                        if (hr != 0)
                            throw new MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
                        columnIndex = 0; // Reset index to start at the beginning (it will match rowcount)
                    }
                    MAPI33.MapiTypes.Value[] values = MakeValues(messages, columnIndex);

                    value = GetValueByTag(MAPI33.Tags.PR_ENTRYID, values);
                    MAPI33.ENTRYID entryID = MAPI33.ENTRYID.Create((byte[])value);

                    entryIDs.Add(entryID);

                    columnIndex = columnIndex + 1;
                    QueryRowCount = QueryRowCount - 1;
                }
                ((MAPI33.IUnknown)contentsTableAsIUnknown).Dispose();
            }

            // Copying to the returning array
            ret = new MAPI33.ENTRYID[entryIDs.Count];
			// Copies the collected entry IDs into the typed result array in table order.
			for (int i = 0; i < entryIDs.Count; ++i)
				ret[i] = (MAPI33.ENTRYID)entryIDs[i];

			return ret;
		}
		#endregion
	}
}
