/*
 * Enumerates Exchange mailboxes, folders and store types through MAPI33 for the wrapper. Each
 * public entry point first checks that _g.Status has both the initialized and logged-on flags,
 * then opens a store and logs it off in a finally block on every exit. MailboxesEnumerate reads
 * the server's mailbox table through IExchangeManageStore4 and builds one MAILBOX per row; a row
 * that fails becomes a placeholder marked HasError instead of stopping the run. MailboxGet reruns
 * that enumeration to find one mailbox by entry ID, StoreGetType classifies a store by its
 * provider GUID, and FolderGetNewName reads sibling folder names to pick a copy name.
 */
namespace MAPIPlugin.Wrapper
{
	using GarneVio.Diagnostics.Interfaces;
	using GarneVio.KnownObjects;
	using GarneVio.Logging;
	using MAPI33;
	using MAPIPlugin.Helpers;
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.DirectoryServices;
	using System.Runtime.InteropServices;
	using __MAPI33__INTERNALS__;

	public sealed partial class Mapi33Wrapper : IMapi, IDisposable
	{
		#region Enumerating
		/// <summary>
		/// Returns mailboxes sorted by display name, skipping ignored mailboxes. It returns an
		/// empty array when the mailbox store is dismounted or the table is empty. The two flags
		/// make each accessible mailbox's own store open to list its folders or messages.
		/// </summary>
		public MAILBOX[] MailboxesEnumerate(bool includeFolders, bool includeMessages)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { includeFolders, includeMessages }, System.Threading.Thread.CurrentThread.Name);

			// Starts as an empty array, so every early return gives an empty array rather than
			// null.
			MAILBOX[] mbs = new MAILBOX[0];
			IMsgStore store = null;

			try
			{
				// Status holds flags, and both bits must be set. These checks sit inside the try,
				// so the finally runs with store still null and skips logoff.
				if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
				{
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
				}
				if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
				{
					throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
				}

				try
				{
					store = StoreLookUp(STORE_TYPE.MAILBOX_STORE);
				}
				catch (MapiException me)
				{
					DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
						new object[] { }, System.Threading.Thread.CurrentThread.Name, me.Message, me.StackTrace);
					// A dismounted store is reported as a warning event with an empty result; any
					// other lookup error is rethrown to the caller.
					if (me.Code == MapiErrorCodes.STOREDISMOUNTED)
					{
						RaiseEvent(EVENT_TYPE.OBJECT_WARNING,
							string.Format("Can not access '#NAME#' on server '{0}': store is dismounted", _g.Server.Name),
							OBJECT_TYPE.SYSTEM, ACTION_TYPE.STORE_DISMOUNTED, "Mailbox Store");
						return mbs;
					}
					throw;
				}

				MAPI33.Tags[] props = {
					MAPI33.Tags.PR_ENTRYID,
					MAPI33.Tags.PR_DISPLAY_NAME
				};
				MapiTypes.Value[] mvs;

				// A failure here ends the whole call; only the rows loop below turns errors into
				// placeholders.
				Error hr = store.GetProps(props, 0, out mvs);
				if (hr != Error.Success)
				{
					throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
						string.Format("GetProps on object IMsgStore failed with hr={0}", hr));
				}

				IExchangeManageStore4 storeEmExtended = IExchangeManageStore4.FromIMsgStore(store);
				// The extended store interface stays alive through the rows loop, because
				// CreateStoreEntryID is called on it for each mailbox.
				using (storeEmExtended)
				{
					IMAPITable table;
					// The mailbox table is asked for by the server's distinguished name, with
					// Unicode strings.
					hr = storeEmExtended.GetMailboxTable(_g.Server.DistinguishedName, out table, IExchangeManageStore5.FLAGS.Unicode);
					if (hr != Error.Success)
					{
						throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
							string.Format("GetMailboxTable on object IExchangeManageStore5 failed with hr={0}", hr));
					}

					using (table)
					{
						// Values are later picked by tag through GetValueByTag, not by position,
						// so the column order can change freely.
						props = new Tags[] {
							MAPI33.Tags.PR_DISPLAY_NAME,
							MAPI33.Tags.PR_EMAIL_ADDRESS,
							MAPI33.Tags.PR_CONTENT_COUNT,
							MAPI33.Tags.PR_NT_USER_NAME,
							MAPI33.Tags.PR_MESSAGE_SIZE_EXTENDED,
							MAPI33.Tags.PR_LAST_LOGON_TIME,
							MAPI33.Tags.PR_LAST_LOGOFF_TIME,
							MAPI33.Tags.PR_COMMENT,
							MAPI33.Tags.PR_STORAGE_LIMIT_INFORMATION,
							(Tags)0x67070102, // user GUID
						};
						hr = table.SetColumns(props, IMAPITable.FLAGS.Async);
						if (hr != Error.Success)
						{
							throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
								string.Format("SetColumns on object IMAPITable failed with hr={0}", hr));
						}
						// Ascending by display name; the result keeps this order, minus skipped
						// rows.
						SortOrder so = new SortOrder();
						so.Tag = MAPI33.Tags.PR_DISPLAY_NAME;
						so.Order = SortOrder.TYPE.Ascending;
						SortOrderSet sos = new SortOrderSet(1);
						sos.Segments = new SortOrder[] { so };
						hr = table.SortTable(sos, IMAPITable.FLAGS.Async);
						if (hr != Error.Success)
						{
							throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
								string.Format("SortTable on object IMAPITable failed with hr={0}", hr));
						}

						int rows_cnt = 0;
						hr = table.GetRowCount(out rows_cnt);
						if (hr != Error.Success)
						{
							throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
								string.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
						}
						// With no rows, the using blocks dispose the table and interface, and the
						// finally logs off the store.
						if (rows_cnt == 0)
						{
							return mbs;
						}

						MapiTypes.Value[,] values;
						// All rows are read in one call. If fewer come back than GetRowCount
						// reported, the call throws instead of fetching in batches.
						hr = table.QueryRows(rows_cnt, IMAPITable.FLAGS.NoAdvance, out values);
						if (hr != Error.Success)
						{
							throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
								string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
						}
						if (rows_cnt > values.GetLength(0))
						{
							throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR,
								string.Format("Rows counter contains more rows({0}) than buffer({1}): batch fetching must be used", rows_cnt, values.GetLength(0)));
						}

						ArrayList _mbs = new ArrayList();
						string mb_name = "";
						// Built once, from the first mailbox that gets this far, and then reused
						// for every later row.
						string store_dn = null;

						for (int i = 0; i < rows_cnt; i++)
						{
							// Reset for each row, so the catch can name the mailbox, or fall back
							// to a generic message if the name was never read.
							mb_name = "";

							try
							{
								MapiTypes.Value[] vals = MakeValues(values, i);

								object value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME, vals);
								mb_name = (string)value;

								// Ignored mailboxes are left out of the result entirely, not added
								// as placeholders.
								if (IsIgnoredMailbox(mb_name))
								{
									PrintLine(string.Format("skipping system mailbox '{0}'", mb_name), "MailboxesEnumerate");
									continue;
								}

								// Defaults, so that properties missing from the row leave empty
								// strings and empty arrays.
								MAILBOX mb = new MAILBOX();
								mb.LastLogon = "";
								mb.LastLogoff = "";
								mb.Comment = "";
								mb.Folders = new FOLDER[0];
								mb.HasFolders = false;
								mb.Messages = new MESSAGE[0];
								mb.HasMessages = false;
								mb.User = new USER();
								mb.IsLinkedToUser = false;
								mb.LinkedUserName = "";
								mb.Created = "";
								mb.Modified = "";

								mb.Name = mb_name;
								value = GetValueByTag(MAPI33.Tags.PR_EMAIL_ADDRESS, vals);
								mb.LegacyExchangeDN = (string)value;
								value = GetValueByTag(MAPI33.Tags.PR_CONTENT_COUNT, vals);
								// Convert maps a null value to 0, so a missing count or size reads
								// as 0.
								mb.TotalMessagesCount = Convert.ToUInt64(value);
								value = GetValueByTag(MAPI33.Tags.PR_NT_USER_NAME, vals);
								mb.NTuserName = (string)value;
								value = GetValueByTag(MAPI33.Tags.PR_MESSAGE_SIZE_EXTENDED, vals);
								mb.Size = Convert.ToInt64(value);
								value = GetValueByTag(MAPI33.Tags.PR_LAST_LOGON_TIME, vals);
								if (value != null)
								{
									mb.LastLogon = Global.GetFormattedDateTime((DateTime)value);
								}
								value = GetValueByTag(MAPI33.Tags.PR_LAST_LOGOFF_TIME, vals);
								if (value != null)
								{
									mb.LastLogoff = Global.GetFormattedDateTime((DateTime)value);
								}
								value = GetValueByTag(MAPI33.Tags.PR_COMMENT, vals);
								if (value != null)
								{
									mb.Comment = (string)value;
								}
								value = GetValueByTag(MAPI33.Tags.PR_STORAGE_LIMIT_INFORMATION, vals);
								// A mailbox counts as accessible only when its row carries storage
								// limit information.
								mb.IsAccessible = (value != null);
								value = GetValueByTag((Tags)0x67070102, vals);
								// new Guid needs exactly 16 bytes; a missing or short value
								// throws, and the row becomes an error placeholder.
								mb.UserGUID = new Guid((byte[])value);

								if (store_dn == null)
								{
									store_dn = MakeStoreDN(mb.LegacyExchangeDN);
								}
								// Writes the mailbox's store entry ID into mb.EID through the ref
								// argument.
								hr = storeEmExtended.CreateStoreEntryID(store_dn, mb.LegacyExchangeDN, IExchangeManageStore5.FLAGS.EMS_AB_ADDRESS_LOOKUP | IExchangeManageStore5.FLAGS.STORE_MAILBOX_ENTRYID, ref mb.EID);
								if (hr != Error.Success)
								{
									throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
										string.Format("CreateStoreEntryID on object IExchangeManageStore5 failed with hr={0}", hr));
								}

								// This text form is what MailboxFoldersEnumerate(string) later
								// turns back into an ENTRYID.
								mb.ID = mb.EID.ToString();

								// Only accessible mailboxes get the directory lookup, the dates
								// and any folders or messages; the others keep empty Created and
								// Modified values.
								if (mb.IsAccessible)
								{
									try
									{
										mb.User = LDAP_GetUserInfo(mb.UserGUID, mb.Name);
										mb.IsLinkedToUser = true;
										mb.LinkedUserName = mb.User.Name;
										mb.LinkedUserSID = mb.User.SID;
										mb.LinkedUserHomeMDB = mb.User.HomeMDB;
									}
									catch (MapiException me)
									{
										DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
											new object[] { }, System.Threading.Thread.CurrentThread.Name, me.Message, me.StackTrace);
										// A mailbox with no directory user is kept, unlinked. Any
										// other error goes to the row's catch and the row becomes
										// a placeholder.
										if (me.Code != MapiErrorCodes.NOUSERFOUNDFORMAILBOX)
										{
											throw;
										}
									}

									// The mailbox's Created and Modified values come from its
									// subtree folder.
									IMAPIFolder folder = GetStoreSubtreeFolder(mb.EID);
									using (folder)
									{
										value = FolderPropertyGet(folder, MAPI33.Tags.PR_CREATION_TIME);
										mb.Created = Global.GetFormattedDateTime((DateTime)value);
										value = FolderPropertyGet(folder, MAPI33.Tags.PR_LAST_MODIFICATION_TIME);
										mb.Modified = Global.GetFormattedDateTime((DateTime)value);
										if (mb.Modified == mb.Created)
										{
											mb.Modified = ""; // as latest and created times are frequently the same and thus the latest time is not descriptive
										}
									}

									if (includeFolders || includeMessages)
									{
										// The mailbox's store is opened for the listing, logged
										// off with false, and then disposed by the using block.
										IMsgStore mailboxStore = StoreGet(mb.EID);
										using (mailboxStore)
										{
											if (includeFolders == true)
											{
												mb.Folders = MailboxFoldersEnumerate(mb);
												mb.HasFolders = (mb.Folders.Length > 0);
											}
											if (includeMessages == true)
											{
												mb.Messages = StoreMessagesEnumerate(mailboxStore);
												mb.HasMessages = (mb.Messages.Length > 0);
											}
											LogoffStore(mailboxStore, false);
										}
									}
								}
								_mbs.Add(mb);
							}
							catch (Exception e)
							{
								DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
									new object[] { }, System.Threading.Thread.CurrentThread.Name, e.Message, e.StackTrace);
								string msg = "";
								if (mb_name.Length > 0)
								{
									msg = string.Format("Error when enumerating mailbox '{0}'", mb_name);
								}
								else
								{
									msg = "A mailbox has been skipped during enumeration";
								}
								EventLogWriter.WriteError(msg, e, LogAction.GetItem, LogType.Error);

								MAILBOX mb = new MAILBOX();
								mb.LastLogon = "";
								mb.LastLogoff = "";
								mb.Comment = "";
								mb.Folders = new FOLDER[0];
								mb.HasFolders = false;
								mb.Messages = new MESSAGE[0];
								mb.HasMessages = false;
								mb.User = new USER();
								mb.IsLinkedToUser = false;
								mb.LinkedUserName = "";
								mb.Created = "";
								mb.Modified = "";
								mb.HasError = true;
								// "Error" names the placeholder when the display name was never
								// read.
								mb.Name = (mb_name.Length > 0) ? mb_name : "Error";
								_mbs.Add(mb);
							}
						}

						// Copies the list into a typed array, keeping table order.
						mbs = new MAILBOX[_mbs.Count];
						for (int i = 0; i < _mbs.Count; i++)
						{
							mbs[i] = (MAILBOX)_mbs[i];
						}
					}
				}
			}
			finally
			{
				// Runs on every exit, including early returns and exceptions, once the mailbox
				// store has been found.
				if (store != null)
				{
					LogoffStore(store);
				}
			}

			return mbs;
		}

		/// <summary>
		/// Builds a FOLDER from one folder's properties only; its subfolders and messages are left
		/// empty, for the callers to fill.
		/// </summary>
		private FOLDER GetFOLDERfromIMAPIFolder(IMAPIFolder srcFolder, IMAPIFolder parent)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { srcFolder, parent }, System.Threading.Thread.CurrentThread.Name);

			FOLDER destFolder = new FOLDER();

			object value = FolderPropertyGet(srcFolder, MAPI33.Tags.PR_ENTRYID);
			destFolder.EID = ENTRYID.Create((byte[])value);
			destFolder.ID = destFolder.EID.ToString();

			value = FolderPropertyGet(srcFolder, MAPI33.Tags.PR_DISPLAY_NAME);
			destFolder.Name = (string)value;

			string parentFolderName = null;
			// With no parent, IsTopFolder gets a null parent name.
			if (parent != null)
			{
				value = FolderPropertyGet(parent, MAPI33.Tags.PR_DISPLAY_NAME);
				parentFolderName = (string)value;
			}

			// The assignment sets IsTop, and its result chooses the branch.
			if (destFolder.IsTop = IsTopFolder(parentFolderName, destFolder.Name))
			{
				destFolder.Type = FOLDER_TYPE.TOP;
			}
			else
			{
				destFolder.Type = GetFolderType(destFolder.EID);
			}
			// Every type but USER, TOP included, counts as system.
			destFolder.IsSystem = (destFolder.Type != FOLDER_TYPE.USER);
			destFolder.Parent = parent;
			// The last argument is true only for a top folder named TOP_OF_PERSONAL_FOLDERS. A
			// null result leaves Created empty.
			value = FolderPropertyGet(srcFolder, MAPI33.Tags.PR_CREATION_TIME, false, (destFolder.IsTop && destFolder.Name == TOP_OF_PERSONAL_FOLDERS));
			if (value != null)
			{
				destFolder.Created = Global.GetFormattedDateTime((DateTime)value);
			}
			else
			{
				destFolder.Created = "";
			}
			// Here the last argument is true for any top folder, not only the personal one.
			value = FolderPropertyGet(srcFolder, MAPI33.Tags.PR_LAST_MODIFICATION_TIME, false, (destFolder.IsTop == true));
			if (value != null)
			{
				destFolder.Modified = Global.GetFormattedDateTime((DateTime)value);
			}
			else
			{
				destFolder.Modified = "";
			}
			// Also true when both times are missing, which leaves Modified empty.
			if (destFolder.Modified == destFolder.Created)
			{
				destFolder.Modified = ""; // as latest and created times are frequently the same and thus the latest time is not descriptive
			}
			// When the size property is absent, Size keeps its default value.
			value = FolderPropertyGet(srcFolder, MAPI33.Tags.PR_MESSAGE_SIZE_EXTENDED, false, (destFolder.IsTop && destFolder.Name == TOP_OF_PERSONAL_FOLDERS));
			if (value != null)
			{
				destFolder.Size = Convert.ToInt64(value);
			}

			// Empty arrays, so HasSubfolders and HasMessages are always false here.
			destFolder.Folders = new FOLDER[0];
			destFolder.Messages = new MESSAGE[0];
			destFolder.HasSubfolders = (destFolder.Folders.Length > 0);
			destFolder.HasMessages = (destFolder.Messages.Length > 0);

			return destFolder;
		}

		/// <summary>
		/// Reads the folder's store entry ID and hands it to the ENTRYID overload, which opens that
		/// store and logs it off again.
		/// </summary>
		private STORE_TYPE StoreGetType(IMAPIFolder folder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { folder }, System.Threading.Thread.CurrentThread.Name);

			object value = FolderPropertyGet(folder, MAPI33.Tags.PR_STORE_ENTRYID);
			ENTRYID storeID = ENTRYID.Create((byte[])value);

			return StoreGetType(storeID);
		}

		/// <summary>
		/// Opens the store only to classify it; the finally logs it off even when classification
		/// throws.
		/// </summary>
		private STORE_TYPE StoreGetType(ENTRYID storeID)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { storeID }, System.Threading.Thread.CurrentThread.Name);

			IMsgStore store = null;

			try
			{
				store = StoreGet(storeID);

				return StoreGetType(store);
			}
			finally
			{
				if (store != null)
				{
					LogoffStore(store);
				}
			}
		}

		/// <summary>
		/// Classifies a store by PR_MDB_PROVIDER. A primary-user or delegate GUID means a mailbox
		/// store; the public and personal GUIDs map to their own types. A known but unsupported
		/// GUID throws STOREERROR naming it, and any other GUID throws STOREERROR with the GUID in
		/// braces.
		/// </summary>
		private STORE_TYPE StoreGetType(IMsgStore store)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { store }, System.Threading.Thread.CurrentThread.Name);

			STORE_TYPE type = STORE_TYPE.UNKNOWN;

			object value = StorePropertyGet(store, MAPI33.Tags.PR_MDB_PROVIDER);
			byte[] provider_guid = (byte[])value;

			if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.PrimaryUserGuid)
				||
				Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.DelegateGuid))
			{
				type = STORE_TYPE.MAILBOX_STORE;
			}
			else if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.PublicGuid))
			{
				type = STORE_TYPE.PUBLIC_FOLDER_STORE;
			}
			else if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.PersonalGuid))
			{
				type = STORE_TYPE.PERSONAL_STORE;
			}
			else
			{
				string s;
				if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.IrisGuid))
				{
					s = "IrisGuid";
				}
				else if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.LocalStoreGuid))
				{
					s = "LocalStoreGuid";
				}
				else if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.PersistStoreGuid))
				{
					s = "PersistStoreGuid";
				}
				else if (Global.IsSameArray(provider_guid, MAPI33.WellKnownValues.PR_MDB_PROVIDER.XportGuid))
				{
					s = "XportGuid";
				}
				else
				{
					throw new MapiException(MapiErrorCodes.STOREERROR,
						string.Format("Unhandled GUID: '{0}'", new Guid(provider_guid).ToString("B")));
				}
				throw new MapiException(MapiErrorCodes.STOREERROR,
					string.Format("Unexpected GUID: 'PR_MDB_PROVIDER.{0}'", s));
			}

			return type;
		}

		/// <summary>
		/// Returns a FOLDER holding only the children of the given folder, and its messages when
		/// requested; its own name and other properties stay unset.
		/// </summary>
		public FOLDER FoldersEnumerate(string storeID, string folderID, bool includeMessages)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { storeID, folderID, includeMessages }, System.Threading.Thread.CurrentThread.Name);

			FOLDER folder = new FOLDER();

			IMsgStore store = null;

			try
			{
				if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
				{
                    throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR,
                        "Plug-in is not initialized yet");
				}
				if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
				{
                    throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
				}
				if (Global.IsFilled(storeID) == false)
				{
					throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
						"Argument 'storeID' is not specified");
				}
				if (Global.IsFilled(folderID) == false)
				{
					throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
						"Argument 'folderID' is not specified");
				}

				// Both IDs are parsed from text, such as the strings made by ENTRYID.ToString in
				// the enumeration above.
				ENTRYID sid = ENTRYID.Create(storeID);
				ENTRYID fid = ENTRYID.Create(folderID);

				// The store stays open while the folder is read, and is logged off in the finally.
				store = StoreGet(sid);

				IMAPIFolder parentFolder = FolderGet(fid);
				using (parentFolder)
				{
					folder.Folders = SubfoldersEnumerate(parentFolder);
					folder.HasSubfolders = folder.Folders.Length > 0;

					if (includeMessages)
					{
						folder.Messages = FolderMessagesEnumerate(parentFolder);
						folder.HasMessages = folder.Messages.Length > 0;
					}
				}
			}
			finally
			{
				if (store != null)
				{
					LogoffStore(store);
				}
			}

			return folder;
		}

		/// <summary>
		/// Returns name unchanged when the parent has no children. Otherwise it returns
		/// GetNewCopyOfName's "name (n)", which carries a suffix even when no child is actually
		/// called name.
		/// </summary>
		private string FolderGetNewName(string name, IMAPIFolder parent)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { name, parent }, System.Threading.Thread.CurrentThread.Name);

			ArrayList folderNames = new ArrayList();

			IMAPITable children = GetTable(parent);

			using (children)
			{
				int rows_cnt = 0;
				Error hr = children.GetRowCount(out rows_cnt);
				if (hr != Error.Success)
				{
					throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
						string.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
				}
				if (rows_cnt == 0)
				{
					return name;
				}

				Tags[] propTags = {
					MAPI33.Tags.PR_DISPLAY_NAME
				};
				hr = children.SetColumns(propTags, IMAPITable.FLAGS.Async);
				if (hr != Error.Success)
				{
					throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
						string.Format("SetColumns on object IMAPITable failed with hr={0}", hr));
				}

				MapiTypes.Value[,] rows;
				hr = children.QueryRows(rows_cnt, IMAPITable.FLAGS.NoAdvance, out rows);
				if (hr != Error.Success)
				{
					throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
						string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
				}

				// rowsPopped indexes the current buffer, and rowsLeft counts the rows still to
				// read.
				int rowsLeft = rows_cnt;
				int rowsPopped = 0;

				for (int i = 0; i < rows_cnt; i++)
				{
					// When the buffer runs out, QueryRows is called again for the rows left, with
					// the same flag. For example, with 5 children and a first buffer of 3, at i =
					// 3 it asks for 2 and restarts at index 0.
					if (rowsPopped == rows.GetLength(0))
					{
						hr = children.QueryRows(rowsLeft, IMAPITable.FLAGS.NoAdvance, out rows);
						if (hr != Error.Success)
						{
							throw new MapiException(MapiErrorCodes.MAPICALLFAILED,
								string.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
						}
						rowsPopped = 0;
					}

					MapiTypes.Value[] row = MakeValues(rows, rowsPopped);

					object value = GetValueByTag(MAPI33.Tags.PR_DISPLAY_NAME, row);
					string folderName = (string)value;

					folderNames.Add(folderName);

					++rowsPopped;
					--rowsLeft;
				}
			}

			return Global.GetNewCopyOfName(name, folderNames);
		}
		#endregion

		/// <summary>
		/// The default form: a mailbox with no linked user counts as not found.
		/// </summary>
		private MAILBOX MailboxGet(ENTRYID id)
		{
			return MailboxGet(id, false);
		}

		/// <summary>
		/// Reruns the full enumeration without folders or messages and takes the first entry whose
		/// EID matches, compared with ENTRYID's == operator. When there is no match, or the match
		/// is unlinked and allowOrphaned is false, it returns a default MAILBOX. Otherwise it opens
		/// the mailbox's store to fill in dates and the has-folders and has-messages flags.
		/// </summary>
		private MAILBOX MailboxGet(ENTRYID id, bool allowOrphaned)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { id, allowOrphaned }, System.Threading.Thread.CurrentThread.Name);

			bool found = false;
			MAILBOX mb = new MAILBOX();

			MAILBOX[] mbs = MailboxesEnumerate(false, false);
			foreach (MAILBOX mailbox in mbs)
			{
				if (mailbox.EID == id)
				{
					found = (allowOrphaned || mailbox.IsLinkedToUser);
					mb = mailbox;
					break;
				}
			}
			if (found == false)
			{
				return new MAILBOX();
			}

			IMsgStore mailboxStore = null;
			{
				try
				{
					mailboxStore = StoreGet(id);

					IMAPIFolder folder = GetStoreSubtreeFolder(mailboxStore);
					using (folder)
					{
						object value = FolderPropertyGet(folder, MAPI33.Tags.PR_CREATION_TIME);
						mb.Created = Global.GetFormattedDateTime((DateTime)value);
						value = FolderPropertyGet(folder, MAPI33.Tags.PR_LAST_MODIFICATION_TIME);
						mb.Modified = Global.GetFormattedDateTime((DateTime)value);
						if (mb.Modified == mb.Created)
						{
							mb.Modified = ""; // as latest and created times are frequently the same and thus the latest time is not descriptive
						}
						// Taken from folder properties without enumerating anything; these values
						// replace the false ones the light enumeration leaves.
						value = FolderPropertyGet(folder, MAPI33.Tags.PR_SUBFOLDERS);
						mb.HasFolders = Convert.ToBoolean(value);
						value = FolderPropertyGet(folder, MAPI33.Tags.PR_CONTENT_COUNT);
						mb.HasMessages = (Convert.ToUInt32(value) != 0);
					}
				}
				finally
				{
					if (mailboxStore != null)
					{
						LogoffStore(mailboxStore);
					}
				}
			}

			return mb;
		}

		/// <summary>
		/// Returns a MAILBOX with only ID, EID and Folders set; HasFolders and the other fields
		/// keep their defaults.
		/// </summary>
		public MAILBOX MailboxFoldersEnumerate(string id)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Execution,
				new object[] { id }, System.Threading.Thread.CurrentThread.Name);

			MAILBOX mailbox = new MAILBOX();
			IMsgStore store = null;

			try
			{
				if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
				{
                    throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Plug-in is not initialized yet");
				}
				if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
				{
                    throw new MapiException(MapiErrorCodes.INITIALIZATIONERROR, "Not logged on yet");
				}
				if (Global.IsFilled(id) == false)
				{
					throw new MapiException(MapiErrorCodes.INVALIDARGUMENT,
						"Argument 'id' is not specified");
				}

				mailbox.ID = id;
				mailbox.EID = ENTRYID.Create(mailbox.ID);

				// The mailbox store is looked up and held while the overload enumerates folders,
				// then logged off in the finally.
				store = StoreLookUp(STORE_TYPE.MAILBOX_STORE);
				mailbox.Folders = MailboxFoldersEnumerate(mailbox);
			}
			finally
			{
				if (store != null)
				{
					LogoffStore(store);
				}
			}

			return mailbox;
		}
	}
}
