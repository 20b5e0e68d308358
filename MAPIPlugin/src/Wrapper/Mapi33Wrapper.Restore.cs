/*
 * Restores a mailbox backup described by a Catalog.xml file and builds MAPI data used by the
 * restore. Restore checks the plug-in state, logon and catalog, then calls RestoreMailbox, which
 * sets the shared _g.FoldersDirectory that every later path helper reads, so it must run before
 * them. If the owning user (looked up by SID) or the destination mailbox is missing, each folder
 * file is moved out as a .pst into restoreDirectory. Otherwise the mailbox is optionally cleared
 * and each folder file is loaded from PST under the store subtree. ValueArrayFromXmlNodes turns
 * catalog property nodes into a MAPI value array, and ProfileAddService creates a message service
 * in a profile and reads back its UID and display name.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Interfaces = GarneVio.Interfaces;
using Logging = GarneVio.Logging;
using MAPI33;
using Diagnostics = GarneVio.Diagnostics;

namespace MAPIPlugin.Wrapper
{
	/// <summary>
	/// Represents a wrapper class for MAPI 3.3 and completely implements IMapi interface
	/// </summary>
	public sealed partial class Mapi33Wrapper : IMapi, IDisposable
	{
		/// <summary>
		/// Reads every pr_props/prop child of a folder, message or attachment node and drops the
		/// properties named in that kind's skip list. Each remaining prop becomes a PAIR of its
		/// Type attribute, its Name and its inner markup, and the list goes to CreateValueArray. A
		/// prop without a Name or Type attribute throws NullReferenceException on .Value, and any
		/// other node name throws MapiException code 2.
		/// </summary>
		private MAPI33.MapiTypes.Value[] ValueArrayFromXmlNodes(XmlNode objectInfo)
		{
			Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
				Diagnostics.Interfaces.DiagnosticLevel.Verbose,
				new object[] { objectInfo },
				System.Threading.Thread.CurrentThread.Name);

			// Pairs are kept in document order; with no prop nodes the list stays empty and
			// CreateValueArray receives an empty list.
			ArrayList pairs = new ArrayList();

			switch (objectInfo.Name)
			{
				case "folder":
					{
						#region FOLDER
						foreach (XmlNode prXml in objectInfo.SelectNodes("pr_props/prop"))
						{
							string tagName = prXml.Attributes["Name"].Value;

							// The continue in each case applies to the enclosing foreach, so a
							// listed name skips PAIR construction entirely; an unlisted name falls
							// out of the switch and is kept. Matching is exact and case-sensitive.
							switch (tagName)
							{
								case "ptagMessageSize": continue;
								case "ptagImapUID": continue;
								case "PR_ACCESS": continue;
								case "PR_ADDITIONAL_REN_ENTRYIDS": continue;
								case "PR_ATTR_HIDDEN": continue;
								case "ptagAttrSystem": continue;
								case "ptagAttrReadonly": continue;
								case "PR_DISPLAY_NAME_A": continue;
								case "ptagFolderType": continue;
								case "ptagContentCount": continue;
								case "ptagContentUnread": continue;
								case "ptagSubFolders": continue;
								case "ptagFAIContentCount": continue;
								case "PR_SOURCE_KEY": continue;
								case "PR_CHANGE_KEY": continue;
								case "PR_PREDECESSOR_CHANGE_LIST": continue;
								case "PR_PARENT_SOURCE_KEY": continue;
								case "ptagFolderChildCt": continue;
								case "PR_DELETED_MSG_COUNT": continue;
								case "PR_DELETED_FOLDER_COUNT": continue;
								case "ptagDeletedAssocMsgCt": continue;
								case "PR_ICS_CHANGE_KEY": continue;
								case "PR_DELETED_MESSAGE_SIZE_EXTENDED": continue;
								case "PR_DELETED_NORMAL_MESSAGE_SIZE_EXTENDED": continue;
								case "PR_IPM_APPOINTMENT_ENTRYID": continue;
								case "PR_IPM_CONTACT_ENTRYID": continue;
								case "PR_IPM_DRAFTS_ENTRYID": continue;
								case "PR_IPM_FAVORITES_ENTRYID": continue;
								case "PR_IPM_INBOX_ENTRYID": continue;
								case "PR_IPM_JOURNAL_ENTRYID": continue;
								case "PR_IPM_JUNK_ENTRYID": continue;
								case "PR_IPM_NOTE_ENTRYID": continue;
								case "PR_IPM_OUTBOX_ENTRYID": continue;
								case "PR_IPM_PUBLIC_FOLDERS_ENTRYID": continue;
								case "PR_IPM_SENTMAIL_ENTRYID": continue;
								case "PR_IPM_SUBTREE_ENTRYID": continue;
								case "PR_IPM_TASK_ENTRYID": continue;
								case "PR_IPM_WASTEBASKET_ENTRYID": continue;
								case "PR_SENTMAIL_ENTRYID": continue;
								case "ptagDeletedAssocMessageSizeExtended": continue;
								case "ptagDeletedCountTotal": continue;
								case "PR_PARENT_ENTRYID": continue;
								case "ptagObjectType": continue;
								case "PR_STORE_SUPPORT_MASK": continue;
								case "ptagMemberEntryId": continue;
								case "ptagRecordKey": continue;
								case "ptagSearchKey": continue;
								case "PR_MDB_PROVIDER": continue;
								case "ptagStoreEntryId": continue;
								case "ptagStoreRecordKey": continue;
								case "ptagDisplayType": continue;
								case "PR_REPLICA_SERVER": continue;
								case "PR_REPLICA_VERSION": continue;
								case "ptagAccessLevel": continue;
								case "ptagOfflineFlags": continue;
							}

							PAIR pair = new PAIR();

							pair.Type = prXml.Attributes["Type"].Value;
							pair.Name = tagName;
							// InnerXml returns markup, not decoded text, so an escaped character
							// such as "&amp;" reaches the pair still escaped.
							pair.Value = prXml.InnerXml;

							pairs.Add(pair);
						}
						break;
						#endregion	// FOLDER
					}
				case "message":
					{
						#region MESSAGE
						foreach (XmlNode prXml in objectInfo.SelectNodes("pr_props/prop"))
						{
							string tagName = prXml.Attributes["Name"].Value;

							// Names are compared literally, so a property stored under two
							// different names is only dropped for the spellings listed; the
							// attachment list, for example, carries both PR_OBJECT_TYPE and
							// ptagObjectType.
							switch (tagName)
							{
								case "PR_MESSAGE_SIZE": continue;
								case "PR_MESSAGE_SIZE_EXTENDED": continue;
								case "PR_HASATTACH": continue;
								case "PR_OBJECT_TYPE": continue;
								case "PR_STORE_SUPPORT_MASK": continue;
								case "PR_MDB_PROVIDER": continue;
								case "ptagStoreEntryId": continue;
								case "PR_STORE_RECORD_KEY": continue;
								case "PR_SUBJECT": continue;
								case "PR_NORMALIZED_SUBJECT": continue;
								case "ptagReplicaServer": continue;
								case "ptagParentEntryId": continue;
								case "PR_ENTRYID": continue;
								case "ptagRecordKey": continue;
								case "PR_PARENT_SOURCE_KEY": continue;
								case "PR_HTML": continue;
							}

							PAIR pair = new PAIR();

							pair.Type = prXml.Attributes["Type"].Value;
							pair.Name = tagName;
							pair.Value = prXml.InnerXml;

							pairs.Add(pair);
						}
						break;
						#endregion	// MESSAGE
					}
				case "attachment":
					{
						#region ATTACHMENT
						foreach (XmlNode prXml in objectInfo.SelectNodes("pr_props/prop"))
						{
							string tagName = prXml.Attributes["Name"].Value;

							switch (tagName)
							{
								case "PR_ATTACH_SIZE": continue;
								case "ptagAttachNum": continue;
								case "ptagRecordKey": continue;
								case "PR_ATTACH_DATA_BIN": continue;
								case "ptagAttachDataBin": continue;
								case "PR_ATTACH_MIME_TAG_A": continue;
								case "PR_ATTACH_CONTENT_ID_A": continue;
								case "PR_ATTACH_FLAGS": continue;
								case "PR_ATTACHMENT_LINKID": continue;
								case "PR_ATTACHMENT_FLAGS": continue;
								case "PR_OBJECT_TYPE": continue;
								case "ptagObjectType": continue;
								case "ptagAttachRendering": continue;
							}

							PAIR pair = new PAIR();

							pair.Type = prXml.Attributes["Type"].Value;
							pair.Name = tagName;
							pair.Value = prXml.InnerXml;

							pairs.Add(pair);
						}
						break;
						#endregion	// ATTACHMENT
					}
				// Only the three node names above are accepted.
				default:
					{
						throw new Helpers.MapiException(
							2,
							String.Format("Unhandled XML node name: '{0}'", objectInfo.Name));
					}
			}

			// Conversion of the collected type/name/value strings into MAPI values happens
			// entirely in CreateValueArray.
			return CreateValueArray(pairs);
		}

		/// <summary>
		/// Builds the source path by plain concatenation, so FoldersDirectory must end with a
		/// separator, which RestoreMailbox guarantees by appending "Folders\\". The path is checked
		/// against that directory, then loaded with the node's Name. It differs from
		/// FolderRestoreAsPst_Complete by the extra fourth true argument and by returning nothing.
		/// </summary>
		private void MessagesRestoreAsPst(MAPI33.IMAPIFolder parent, XmlNode folderInfo)
		{
			string srcFileName =
				string.Format(
					"{0}{1}",
					_g.FoldersDirectory,
					folderInfo.Attributes["FileName"].Value);

			EnsureWithinDirectory(_g.FoldersDirectory, srcFileName);

			FolderLoadFromPst(parent, srcFileName, folderInfo.Attributes["Name"].Value, true, true);
		}

		/// <summary>
		/// Resolves both paths to full form and requires the target to start with the base plus a
		/// trailing separator, compared ordinally and case-insensitively. The added separator stops
		/// a sibling such as "D:\Restore2\a.pst" from passing for base "D:\Restore". A null or
		/// empty base means the current directory. Example: base "D:\Restore", path
		/// "D:\Restore\..\x.pst" resolves to "D:\x.pst", which fails the prefix test and throws
		/// code 2. The original path, not the full one, is returned, so callers can wrap it inline.
		/// </summary>
		private static string EnsureWithinDirectory(string baseDirectory, string path)
		{
			string basePath = Path.GetFullPath(String.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}

			if (!Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new Helpers.MapiException(2, String.Format("Path '{0}' is outside of directory '{1}'", path, baseDirectory));
			}

			return path;
		}

		/// <summary>
		/// Returns the byte length of the source file, which the caller reports as the processed
		/// amount; the file is measured after the load, so it must still exist then.
		/// </summary>
		private long FolderRestoreAsPst_Complete(MAPI33.IMAPIFolder parent, XmlNode folderInfo)
		{
			string srcFileName =
				string.Format(
					"{0}{1}",
					_g.FoldersDirectory,
					folderInfo.Attributes["FileName"].Value);

			EnsureWithinDirectory(_g.FoldersDirectory, srcFileName);

			FolderLoadFromPst(parent, srcFileName, folderInfo.Attributes["Name"].Value, true);
			return new FileInfo(srcFileName).Length;
		}

		/// <summary>
		/// Performs restore action under already logged in session
		/// </summary>
		/// <param name="backupDirectory">Directory with the files to restore. If null or empty string, the method uses the built-in setting</param>
		/// <param name="clearMailbox">Indicates if the mailbox to restore should be cleared before restoring if it already exists</param>
		/// <param name="overwrite">Indicates if the restored mailbox should overwrite the existing one with the same name and user or should be restored under the new name(mandatory propping MDB name)</param>
		/// <returns>0 in case of success (errors are reported by raised exception or by set value in the second argument)</returns>
		public int Restore(string backupDirectory, bool clearMailbox, bool overwrite, Interfaces.INotifier subject, string restoreDirectory)
		{
			// Only the checks before the try block propagate their exceptions to the caller;
			// failures inside the mailbox restore are turned into a return value of 1.
			Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
				Diagnostics.Interfaces.DiagnosticLevel.Verbose,
				new object [] { backupDirectory, clearMailbox, overwrite, restoreDirectory },
				System.Threading.Thread.CurrentThread.Name);

			// Overwrite is stored in shared state because RestoreMailbox reads _g.Overwrite rather
			// than receiving it as a parameter.
			_g.IsBackup = false;
			_g.Overwrite = overwrite;
            DateTime actionStartTime = DateTime.Now;

			// The start event is raised before validation, so a call rejected by the checks below
			// still reports that it started.
			RaiseEvent(EVENT_TYPE.ACTION_NOTIFY, "Restore action started");

			// Status is a flag set; each required flag is tested by masking and comparing against
			// itself.
			if ((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
			{
				throw new Helpers.MapiException(26, "Plug-in is not initialized yet");
			}

			if ((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
			{
				throw new Helpers.MapiException(26, "Not logged on yet");
			}

			if (!Helpers.Global.IsFilled(backupDirectory))
			{
				throw new Helpers.MapiException(2, "Argument 'backupDirectory' is not specified");
			}

			if (!Directory.Exists(backupDirectory))
			{
				throw new Helpers.MapiException(2, String.Format("Required directory '{0}' to restore does not exist", backupDirectory));
			}

			string optionName = "as pst's";

			string msg = String.Format(
				"Restore type: full; option: '{0}'; mode: {1}",
				optionName,
				Helpers.Global.IIf(_g.Overwrite, "overwrite", "create copy"));

			RaiseEvent(EVENT_TYPE.ACTION_NOTIFY, msg, true);

			// Plain concatenation again: backupDirectory needs a trailing separator, otherwise
			// "C:\Backup" yields "C:\BackupCatalog.xml" and the existence check fails.
			string catalogXmlFilePath = String.Format("{0}Catalog.xml", backupDirectory);

			if (!File.Exists(catalogXmlFilePath))
			{
				throw new Helpers.MapiException(26, String.Format("Required file for restore does not exist: '{0}'", catalogXmlFilePath));
			}

			// Read the catalog then
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(catalogXmlFilePath);
			RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("File '{0}' loaded", catalogXmlFilePath));

			// Only the first mailbox element anywhere in the catalog is used; RestoreMailbox
			// selects the same one.
			XmlNode srcMailboxInfo = xmlDoc.SelectSingleNode("//mailbox");
			if (srcMailboxInfo == null)
			{
				throw new Helpers.MapiException(26, "No mailbox nodes found in the catalog");
			}

			string mailboxSrcName = srcMailboxInfo.Attributes["Name"].Value;

			DateTime mboxWorkStartTime = DateTime.Now;
			RaiseEvent(EVENT_TYPE.ACTION_NOTIFY, String.Format("Restoring mailbox '{0}'...", mailboxSrcName));

            // Any exception from the mailbox restore is logged as a warning, sent to subject as
            // "restore-warning" and answered with 1, so callers must check the return value rather
            // than rely on an exception.
            try
            {
                RestoreMailbox(backupDirectory, xmlDoc, clearMailbox, restoreDirectory);
            }
            catch (Exception e)
            {
                Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
                Diagnostics.Interfaces.DiagnosticLevel.Verbose,
                new object[] { },
                System.Threading.Thread.CurrentThread.Name, e.Message, e.StackTrace);

                // The name reported is that of the first catalog folder with IsTop='False',
                // whichever step raised the exception; when there is no such folder, the mailbox
                // name is used.
                XmlNode failedFolder = xmlDoc.SelectSingleNode("//mailbox/folder[@IsTop='False']");
                string folderName = failedFolder != null ? failedFolder.Attributes["Name"].Value : mailboxSrcName;
                Logging.EventLogWriter.WriteWarning(
                      String.Format("MS Exchange folder level folder '{0}' has been skipped for restore", folderName), e,
                      GarneVio.KnownObjects.LogAction.Restore,
                      GarneVio.KnownObjects.LogType.Folder);
                    
               
                subject.Notify("restore-warning", folderName);

                return 1;
            }

			// Reached after any normal return of RestoreMailbox, including the branch that only
			// moves folder files out as .pst files.
			RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Mailbox '{0}' restored successfully(duration: {1})", mailboxSrcName, Helpers.Global.GetDuration(mboxWorkStartTime)));

			RaiseEvent(EVENT_TYPE.ACTION_SUCCESS,
				String.Format(
					"Restore action completed successfully(duration: {0})",
					Helpers.Global.GetDuration(actionStartTime)), true);

			return 0;
		}

        /// <summary>
        /// Expects the Folders subdirectory of mailboxDirectory and reads the mailbox ID, linked
        /// user name, home MDB and SID from the catalog. It chooses between moving files out as
        /// .pst files and loading them into the existing mailbox.
        /// </summary>
        private void RestoreMailbox(string mailboxDirectory, XmlDocument catalogXmlDoc, bool clearMailbox, string restoreDirectory)
        {
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
                            Diagnostics.Interfaces.DiagnosticLevel.Verbose,
                            new object[] { mailboxDirectory, catalogXmlDoc, clearMailbox, restoreDirectory },
                            System.Threading.Thread.CurrentThread.Name);

            // Folders directory
			_g.FoldersDirectory = String.Format("{0}Folders\\", mailboxDirectory);
			// Checked before anything else is read, so a backup without its folder files fails
			// with code 26 before any mailbox is touched.
			if (!Directory.Exists(_g.FoldersDirectory))
			{
				throw new Helpers.MapiException(26, String.Format("Required directory '{0}' to restore does not exist", _g.FoldersDirectory));
			}

			// Get source mailbox
			XmlNode srcMailboxInfo = catalogXmlDoc.SelectSingleNode("//mailbox");

			// MAILBOX is filled field by field without construction, which C# allows only for a
			// struct, so it is a value copied on assignment.
			MAILBOX srcMailbox;

			srcMailbox.ID = srcMailboxInfo.Attributes["ID"].Value;
			srcMailbox.EID = MAPI33.ENTRYID.Create(srcMailbox.ID);

			srcMailbox.User.Name = srcMailboxInfo.Attributes["LinkedUserName"].Value;
			srcMailbox.User.HomeMDB = srcMailboxInfo.Attributes["LinkedUserHomeMDB"].Value;
			// The SID bytes are what the user lookup below uses; the user name is only shown in
			// the progress message.
			srcMailbox.User.SID = Helpers.Global.FormattedStringToByteArray(srcMailboxInfo.Attributes["LinkedUserSID"].Value);

			string mboxSrcName = srcMailboxInfo.Attributes["Name"].Value;
			// Checked must parse as "True" or "False" (case-insensitive), otherwise Boolean.Parse
			// throws FormatException. A new name only affects srcMailbox.Name, which appears in
			// the progress message; the mailbox lookup below uses the source EID.
			if (Boolean.Parse(srcMailboxInfo.Attributes["Checked"].Value) && !_g.Overwrite)
			{
				// Get new mailbox name
				RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Getting new name for mailbox(original is '{0}')...", mboxSrcName));

				srcMailbox.Name = MailboxGetNewName(mboxSrcName);

				RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("New mailbox name: '{0}'", srcMailbox.Name));

				// No mailbox of the new name is made here: the found one gets copies of the folders, and is neither cleared nor overwritten
				clearMailbox = false;
			}
			else
			{
				srcMailbox.Name = mboxSrcName;
			}

			// Check for existence of user
			RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Checking existence of user '{0}'...", srcMailbox.User.Name));

			// Existence is decided by SID alone, so a renamed user with the same SID still counts
			// as present.
			bool userExists = LDAP_UserExists(srcMailbox.User.SID);

			// Check for latest existence of destination mailbox
			RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Checking existence of mailbox '{0}'...", srcMailbox.Name));

			// A null Name in the returned MAILBOX is what the next test treats as the mailbox not
			// being found.
			MAILBOX dstMailbox = MailboxGet(srcMailbox.EID);

			bool alreadyCleared = false;

			// Either condition leads to the file-move branch and returns at once, so clearing and
			// loading into a mailbox never happen in that case.
			if (dstMailbox.Name == null || !userExists)
			{
                RestoreMailboxToPsts(catalogXmlDoc, restoreDirectory);
                return;
			}
			else
			{
				RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Mailbox '{0}' found, proceeding...", dstMailbox.Name));
			}

			if (!alreadyCleared)
			{
				// Proceed with mailbox
				if (clearMailbox)
				{
					// Clearing is done before any folder is loaded, so the restored folders are
					// the only content afterwards.
					RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, String.Format("Clearing mailbox '{0}'...", dstMailbox.Name));

					MailboxClear(dstMailbox.EID);

					RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS, String.Format("Mailbox '{0}' cleared", dstMailbox.Name));
				}
			}

			// Loading uses the destination mailbox found by EID, not a mailbox with the new name
			// chosen above.
			RestoreMailboxAsPsts(dstMailbox, catalogXmlDoc);
		}

        /// <summary>
        /// Handles every top-level folder node, including the IsTop='True' one, by moving its
        /// backup file into restoreDirectory under a free .pst name. Files are moved, not copied,
        /// so afterwards they are no longer in the Folders directory.
        /// </summary>
        private void RestoreMailboxToPsts(XmlDocument catalogXmlDoc, string restoreDirectory)
        {
            Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
                Diagnostics.Interfaces.DiagnosticLevel.Verbose,
                new object[] { catalogXmlDoc, restoreDirectory },
                System.Threading.Thread.CurrentThread.Name);

            string folderName = null;
            string newFolderFileName = null;
            string xPath = "//mailbox/folder";
            int noOfFolders = catalogXmlDoc.SelectNodes(xPath).Count;
		
            foreach (XmlNode xFolder in catalogXmlDoc.SelectNodes(xPath))
            {
                folderName = xFolder.Attributes["Name"].Value;

                // Picks the first name not yet on disk. Example: with "Inbox.pst" and "Inbox
                // (1).pst" present, the loop tries "Inbox (1).pst", then settles on "Inbox
                // (2).pst". A folder name holding ".." or a rooted path resolves outside
                // restoreDirectory and throws code 2.
                newFolderFileName = EnsureWithinDirectory(restoreDirectory, Path.Combine(restoreDirectory, folderName + ".pst"));
                for (int copyNo = 1; File.Exists(newFolderFileName); ++copyNo)
                {
                    newFolderFileName = EnsureWithinDirectory(restoreDirectory, Path.Combine(restoreDirectory, String.Format("{0} ({1}).pst", folderName, copyNo)));
                }

                // A success entry is written for each folder to record where its .pst went.
                GarneVio.Logging.EventLogWriter.Write(
                    String.Format("The folder '{0}' is restored as pst because the original mailbox or user cannot be found. The pst file is '{1}'.", folderName, newFolderFileName),
                    GarneVio.KnownObjects.LogAction.Restore,
                    GarneVio.KnownObjects.LogType.Folder,
                    GarneVio.KnownObjects.LogStep.Copy,
                    GarneVio.KnownObjects.LogResult.Success);

                // Path.Combine gives the same result as the concatenation used elsewhere, because
                // FoldersDirectory already ends with a backslash.
                string folderFileName = EnsureWithinDirectory(_g.FoldersDirectory, Path.Combine(_g.FoldersDirectory, xFolder.Attributes["FileName"].Value));

                // rename (move) the source folder file to the destination pst
                File.Move(folderFileName, newFolderFileName);
            }
        }

		private void RestoreMailboxAsPsts(MAILBOX dstMailbox, XmlDocument catalogXmlDoc)
		{
			#region Restore directories

			// Only the full variant exists, so this always delegates.
			RestoreMailboxAsPsts_Full(dstMailbox, catalogXmlDoc);

			#endregion	// Restore directories
		}

		/// <summary>
		/// Opens the destination store's subtree folder and disposes it in the finally block
		/// whatever happens. The Checked flag picks the branch. When set, every non-top folder is
		/// loaded with FolderRestoreAsPst_Complete and progress events, and then the top folder's
		/// messages. When not set, each non-top folder goes through FolderRestoreAsPst_Selection
		/// without events here, followed by the same top-folder step.
		/// </summary>
		private void RestoreMailboxAsPsts_Full(MAILBOX dstMailbox, XmlDocument catalogXmlDoc)
		{
			Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
				Diagnostics.Interfaces.DiagnosticLevel.Verbose,
				new object[] { dstMailbox, catalogXmlDoc },
				System.Threading.Thread.CurrentThread.Name);

			bool isAllSel = bool.Parse(catalogXmlDoc.SelectSingleNode("//mailbox").Attributes["Checked"].Value);

			MAPI33.IMAPIFolder mboxSubtree = GetStoreSubtreeFolder(dstMailbox.EID, true);

			#region BLOCK
			try
			{
				XmlNode rootNode = null;
				string folderName = null;

				if (isAllSel)
				{
					string xPath = "//mailbox/folder[@IsTop='False']";
					// The count feeds the "(n/total)" progress text; for 10 folders the third
					// event reads "(3/10)".
					int noOfFolders = catalogXmlDoc.SelectNodes(xPath).Count;

					int folderSeq = 0;
					long processed = 0;
					foreach (XmlNode srcFolder in catalogXmlDoc.SelectNodes(xPath))
					{
						folderName = srcFolder.Attributes["Name"].Value;

						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY,
							String.Format("Restoring folder '#NAME'({0}/{1})...", folderSeq + 1, noOfFolders),
							OBJECT_TYPE.MAPI_PST_FOLDER,
							folderName);

						// The value is the source file size in bytes, reported with the success
						// event.
						processed = FolderRestoreAsPst_Complete(mboxSubtree, srcFolder);

						RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS,
							String.Format("Folder '#NAME' restored({0}/{1})", folderSeq + 1, noOfFolders),
							OBJECT_TYPE.MAPI_PST_FOLDER,
							ACTION_TYPE.RESTORED,
							folderName,
							processed);

						++folderSeq;
					}

					xPath = "//mailbox/folder[@IsTop='True']";
					rootNode = catalogXmlDoc.SelectSingleNode(xPath);
					if (rootNode != null)
					{
						// The rename changes only the in-memory catalog, which is not saved here.
						// MessagesRestoreAsPst passes this Name to FolderLoadFromPst, so the top
						// folder's messages load under ROOT_MESSAGES_FOLDER_NAME instead of their
						// original name.
						rootNode.Attributes["Name"].Value = ROOT_MESSAGES_FOLDER_NAME;

						folderName = rootNode.Attributes["Name"].Value;

						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY,
							"Restoring #NAME#...",
							OBJECT_TYPE.MAPI_PST_FOLDER,
							folderName);

						MessagesRestoreAsPst(mboxSubtree, rootNode);

						RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS,
							"#NAME# restored",
							OBJECT_TYPE.MAPI_PST_FOLDER,
							ACTION_TYPE.RESTORED,
							folderName);
					}
				}
				else
				{
					XmlNodeList newFolders = catalogXmlDoc.SelectNodes("//mailbox/folder[@IsTop='False']");
					foreach (XmlNode xFolder in newFolders)
					{
						// Progress events for a selective restore are not raised in this loop.
						FolderRestoreAsPst_Selection(mboxSubtree, xFolder);
					}

					rootNode = catalogXmlDoc.SelectSingleNode("//mailbox/folder[@IsTop='True']");
					if (rootNode != null)
					{
						rootNode.Attributes["Name"].Value = ROOT_MESSAGES_FOLDER_NAME;

						folderName = rootNode.Attributes["Name"].Value;

						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY,
							"Restoring #NAME#...",
							OBJECT_TYPE.MAPI_PST_FOLDER,
							folderName);

						MessagesRestoreAsPst(mboxSubtree, rootNode);

						RaiseEvent(EVENT_TYPE.OBJECT_SUCCESS,
							"#NAME# restored",
							OBJECT_TYPE.MAPI_PST_FOLDER,
							ACTION_TYPE.RESTORED,
							folderName);
					}
				}
			}
			finally
			{
				// The subtree folder is owned by this method and released even when a folder load
				// throws.
				if (mboxSubtree != null)
				{
					mboxSubtree.Dispose();
				}
			}
			#endregion	// BLOCK
		}

		/// <summary>
		/// Adds new service of specified type and basic settings to the specified profile
		/// </summary>
		/// <param name="serviceType">Service type to create</param>
		/// <returns>Created service information</returns>
		private SERVICE ProfileAddService(SERVICE_TYPE serviceType)
		{
			// Passing null makes the other overload fall back to the profile name in _g.
			return ProfileAddService(null, serviceType);
		}

		/// <summary>
		/// Adds new service of specified type and basic settings to the specified profile
		/// </summary>
		/// <param name="name">Name of a profile to add the service to</param>
		/// <param name="serviceType">Service type to create</param>
		/// <returns>Created service information</returns>
		private SERVICE ProfileAddService(string name, SERVICE_TYPE serviceType)
		{
			// Creates the service of the given type in the named profile, then finds it again in
			// the service table by name to read its UID and display name. The service admin object
			// is kept in _mo; the profile admin and table are disposed here.
			Diagnostics.Interfaces.DiagnosticsService.Instance.ReportDiagnosticsInfo(
				Diagnostics.Interfaces.DiagnosticLevel.Verbose,
				new object [] { name, serviceType },
				System.Threading.Thread.CurrentThread.Name);

			// MAPI property tags hold the property id in the high word and the type in the low
			// word; PR_SERVICE_UID's type 0x0102 is binary, which is why its value is cast to
			// byte[] below.
			const int MAPI_E_NOT_FOUND = unchecked((int) 0x8004010F);
			const uint PR_SERVICE_NAME_A = 0x3D09001E;
			const uint PR_SERVICE_UID = 0x3D0C0102;
			const uint PR_DISPLAY_NAME_A = 0x3001001E;

			SERVICE service = new SERVICE();

			// An empty or null name means the profile already held in shared state.
			if (!Helpers.Global.IsFilled(name))
			{
				name = _g.ProfileName;
			}

			service.Type = serviceType;
			// The same service name is used both to create the service and to restrict the table,
			// so the lookup finds services of exactly this name.
			service.Name = ServiceGetName(serviceType);

			IProfAdmin profAdmin;

			// profAdmin is released in the outer finally, after all table work.
			MAPI33.Error hr = MAPI33.MAPI.AdminProfiles(
				(MAPI33.MAPI.FLAGS) 0,
				out profAdmin);

			if (hr != MAPI33.Error.Success)
			{
				throw new Helpers.MapiException(7, String.Format("AdminProfiles failed with hr={0}", hr));
			}

			#region BLOCK
			try
			{
				// The null password and zero window handle mean no user interface is supplied.
				hr = profAdmin.AdminServices(
					name,
					null,
					System.IntPtr.Zero,
					(IProfAdmin.FLAGS) 0,
					out service.Owner);

				if (hr != MAPI33.Error.Success)
				{
					throw new Helpers.MapiException(7, String.Format("AdminServices on object IProfAdmin failed with hr={0}", hr));
				}

				// service.Owner is returned to the caller and added to _mo; it is not disposed in
				// this method.
				_mo.Add(service.Owner);

				hr = service.Owner.CreateMsgService(
					service.Name,
					null,
					System.IntPtr.Zero,
					(IMsgServiceAdmin.FLAGS) 0);

				if (hr != MAPI33.Error.Success)
				{
					// For MAPI_E_NOT_FOUND, ValidateMapisvcInfFile is called with the service name
					// before the same exception as for other codes is thrown.
					if ((int) hr == MAPI_E_NOT_FOUND)
					{
						ValidateMapisvcInfFile(service.Name);
						throw new Helpers.MapiException(7, String.Format("CreateMsgService on object IMsgServiceAdmin failed with hr={0}", hr));
					}

					throw new Helpers.MapiException(7, String.Format("CreateMsgService on object IMsgServiceAdmin failed with hr={0}", hr));
				}

				IMAPITable mapiTable;

				hr = service.Owner.GetMsgServiceTable(
					(IMsgServiceAdmin.FLAGS) 0,
					out mapiTable);

				if (hr != MAPI33.Error.Success)
				{
					throw new Helpers.MapiException(7, String.Format("GetMsgServiceTable on object IMsgServiceAdmin failed with hr={0}", hr));
				}

				#region BLOCK
				try
				{
					// Set restriction
					MAPI33.MapiRestrictions.Restriction restrit = new MAPI33.MapiRestrictions.Compare(
						(MAPI33.Tags) PR_SERVICE_NAME_A,
						MAPI33.MapiRestrictions.Compare.TYPES.Equal,
						new MAPI33.MapiTypes.MapiString(
							(MAPI33.Tags) PR_SERVICE_NAME_A, service.Name));

					hr = mapiTable.Restrict(restrit, MAPI33.IMAPITable.FLAGS.Unicode);
					if (hr != MAPI33.Error.Success)
					{
						throw new Helpers.MapiException(7, String.Format("Restrict on object IMAPITable failed with hr={0}", hr));
					}

					int rowCount;
					hr = mapiTable.GetRowCount(out rowCount);
					if (hr != MAPI33.Error.Success)
					{
						throw new Helpers.MapiException(7, String.Format("GetRowCount on object IMAPITable failed with hr={0}", hr));
					}

					// Exactly one row is required: if the profile already held a service of this
					// name, the new one makes the count 2 and code 8 is thrown.
					if (rowCount != 1)
					{
						throw new Helpers.MapiException(8, String.Format("Could not find exactly 1 message service with the name '{0}'", service.Name));
					}

					MAPI33.MapiTypes.Value[,] rows;
					hr = mapiTable.QueryRows(
						rowCount,
						MAPI33.IMAPITable.FLAGS.Unicode,
						out rows);

					if (hr != MAPI33.Error.Success)
					{
						throw new Helpers.MapiException(7, String.Format("QueryRows on object IMAPITable failed with hr={0}", hr));
					}

					// Extracts row 0 of the two-dimensional result, the only row because exactly
					// one was requested.
					MAPI33.MapiTypes.Value[] row = MakeValues(rows, 0);

					object valueByTag = GetValueByTag((MAPI33.Tags) PR_SERVICE_UID, row);
					// The Guid constructor needs exactly 16 bytes; any other length throws
					// ArgumentException.
					service.ID = new Guid((byte[]) valueByTag);

					valueByTag = GetValueByTag((MAPI33.Tags) PR_DISPLAY_NAME_A, row);
					service.DisplayName = (string) valueByTag;
				}
				finally
				{
					// The table is released before the profile admin that produced it, by the
					// nesting of the finally blocks.
					if (mapiTable != null)
					{
						mapiTable.Dispose();
					}
				}
				#endregion	// BLOCK
			}
			finally
			{
				if (profAdmin != null)
				{
					profAdmin.Dispose();
				}
			}
			#endregion	// BLOCK

			// The returned SERVICE carries type, name, UID, display name and the live service
			// admin object.
			return service;
		}
	}
}
