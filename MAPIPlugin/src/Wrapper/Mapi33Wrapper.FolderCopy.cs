/*
 * Copies, sizes, clears and deletes Exchange folders through MAPI33, and reads summary information
 * for the personal and public folder stores. A folder copy runs in one of two ways. One is a
 * single server-side CopyFolder call made on the source's parent, which can delete the target and
 * retry once on a name collision. The other is a recursive walk that creates missing target
 * subfolders by name and copies messages in slices of _g.MailBatchSize. The FolderCopy overloads
 * resolve entry IDs and open parent or target folders, then funnel into the five-argument version.
 * The copy paths check sizes with FoldersCheckSizes before writing and force-save the destination
 * afterwards, and failing MAPI results are raised as MapiException.
 */
#region Using directives
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MAPI33;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using Microsoft.Win32;
using System.ServiceProcess;
using GarneVio.Interfaces;
using GarneVio.Logging;
using MAPIPlugin.Helpers;
#endregion

namespace MAPIPlugin.Wrapper
{
	/// <summary>
	/// Wrapper of MAPI 33.
	/// </summary>
	public sealed partial class Mapi33Wrapper : IMapi, IDisposable
	{
		#region Folder related methods

		/// <summary>
		/// Copies the messages of folder into toFolder in slices of at most _g.MailBatchSize entry
		/// IDs per CopyMessages call, then force-saves toFolder. When PR_CONTENT_COUNT is zero
		/// nothing happens, and the save is skipped too.
		/// </summary>
		private void FolderCopyMessages(IMAPIFolder folder, IMAPIFolder toFolder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { folder, toFolder },
				Thread.CurrentThread.Name);

			object nbMessages = FolderPropertyGet(
				folder,
				Tags.PR_CONTENT_COUNT);

			if(Convert.ToUInt64(nbMessages) > 0)
			{
				FoldersCheckSizes(folder, toFolder);

				// The whole entry ID list is read up front; each batch below is a slice of it.
				ENTRYID[] entryIDs = FolderMessagesEnumerateAsEntryIDs(folder);

				using(IUnknown unknownTo = (IUnknown)toFolder)
				{
					// cnt is the index of the last copied entry, so it starts at -1 and each batch
					// begins at cnt + 1. Example with 250 IDs and a batch size of 100: max is 249,
					// the batches cover 0-99, 100-199 and then 200-249 with size 50, after which
					// cnt equals max and the loop stops.
					int cnt = -1;
					int max = entryIDs.Length - 1;
					while(cnt < max)
					{
						int remaining = max - cnt;
						int size = remaining;
						if(remaining > _g.MailBatchSize)
							size = _g.MailBatchSize;

						ENTRYID[] batch = new ENTRYID[size];
						for(int i=cnt + 1; i<size + cnt + 1; i++)
							batch[i - (cnt + 1)] = entryIDs[i]; 

						// No progress callback and no flags are passed; the destination is handed
						// over as IUnknown together with the folder IID.
						Error hr = folder.CopyMessages(
							batch,
							IMAPIFolder.IID,
							unknownTo,
							IntPtr.Zero,
							null,
							0);
						if(hr != Error.Success)
						{
							// A partial copy is logged with the MAPI last-error text, the folder
							// name, the message count, the current index and the batch size, then
							// aborts the whole copy with code 23. Messages copied by earlier
							// batches stay in the target.
							if(hr == Error.PartialCompletion)
							{
								MAPIERROR mapiErr;
								// Gathering diagnostics is best effort: a failure to read the last
								// error or the folder name is swallowed, so the partial-completion
								// exception below is still thrown.
								try
								{
									folder.GetLastError(hr, out mapiErr);
									DiagnosticsService.Instance.ReportDiagnosticsInfo(
										DiagnosticLevel.VerboseDebug,
										new object[] {  },
										string.Concat(
											Thread.CurrentThread.Name,
											"**** DEBUG: Last error: '",
											mapiErr.Error,
											"'; low level: '",
											mapiErr.LowLevelError, 
											"'"));
								}
								catch
								{
								}

								string folderName = null;
								try
								{
									object name = FolderPropertyGet(
										folder,
										Tags.PR_DISPLAY_NAME);
									if(name != null)
										folderName = (string)name;
								}
								catch
								{
								}

								// A name that is missing or could not be read is logged as an
								// empty string.
								if(folderName == null)
									folderName = "";

								DiagnosticsService.Instance.ReportDiagnosticsInfo(
									DiagnosticLevel.VerboseDebug,
									new object[] { },
									string.Concat(
										Thread.CurrentThread.Name,
										"**** DEBUG: folder name: '",
										folderName,
										"'; Nb message: '",
										Convert.ToUInt64(nbMessages),
										"'; Current index: '",
										cnt,
										"'; Array size: '",
										size,
										"'"));

								throw new MapiException(23, "Partial completion");
							}
							// Any other failing result aborts with code 7, with the hr value in
							// the message.
							throw new MapiException(7, string.Format(@"CopyMessages on object IMAPIFolder failed with hr={0}", hr));
						}

						cnt += size;
					}
				}

				// "force save" mode to avoid requiring opening again the folder
				Error hrSaveFolder = toFolder.SaveChanges(IMAPIProp.FLAGS.ForceSave);
				// The save runs once, after every batch has succeeded.
				if (hrSaveFolder!=Error.Success)
					throw new MapiException(7, string.Format(@"SaveChanges on object IMAPIFolder failed with hr={0}", hrSaveFolder));
			}
		}

		/// <summary>
		/// Opens the source folder by entry ID, copies it recursively under parentOfToFolder and
		/// releases it afterwards. The overload below calls it for each subfolder.
		/// </summary>
		private void FolderCopyContents(ENTRYID id, IMAPIFolder parentOfToFolder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { id, parentOfToFolder },
				Thread.CurrentThread.Name);

			using(IMAPIFolder folder = FolderGet(id))
			{
				FolderCopyContents(folder, parentOfToFolder);
			}
		}

		/// <summary>
		/// Mirrors folder into the same-named folder under parentOfToFolder. Missing target
		/// subfolders are created, each source subfolder is copied recursively, depth-first, then
		/// the folder's own messages are copied and the target is force-saved.
		/// </summary>
		private void FolderCopyContents(IMAPIFolder folder, IMAPIFolder parentOfToFolder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { folder, parentOfToFolder },
				Thread.CurrentThread.Name);

			object nameOfFromFolder = FolderPropertyGet(
				folder,
				Tags.PR_DISPLAY_NAME);

			// The target is found by the source's display name, so the two trees are matched by
			// name, not by entry ID.
			string nameOfToFolder = (string)nameOfFromFolder;
			
			IMAPIFolder toFolder = FolderLookUp(
				nameOfToFolder,
				parentOfToFolder);

			using(toFolder)
			{
				FoldersCheckSizes(folder, toFolder);

				object hasSubfolders = FolderPropertyGet(
					folder, Tags.PR_SUBFOLDERS);

				if(Convert.ToBoolean(hasSubfolders))
				{
					FOLDER[] subfolders = SubfoldersEnumerate(folder);
					foreach(FOLDER subfolder in subfolders)
					{
						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, 
							string.Format("Checking existence of folder '{0}'...", 
							subfolder.Name));

						// A missing subfolder is created in the target first so the recursive call
						// can find it by name. The handle FolderAdd returns is not needed and is
						// released right away.
						if(!FolderExists(subfolder.Name, toFolder))
						{
							RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, 
								string.Format("Folder '{0}' not found, create it...", 
								subfolder.Name));

							IMAPIFolder addedFolder = FolderAdd(subfolder.Name, toFolder, null, true, true, false);
							addedFolder.Dispose();

							RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, 
								string.Format("Folder '{0}' created", 
								subfolder.Name));
						}

						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, 
							string.Format("Folder '{0}' found, copying contents...", 
							subfolder.Name));

						// The recursion passes toFolder as the new parent, so the subtree is
						// reproduced level by level.
						FolderCopyContents(subfolder.EID, toFolder);

						RaiseEvent(EVENT_TYPE.OBJECT_NOTIFY, 
							string.Format("Contents of folder '{0}' copied", 
							subfolder.Name));
					}
				}

				object nbMessages = FolderPropertyGet(
					folder, Tags.PR_CONTENT_COUNT);
				// FolderCopyMessages reads the count again and saves toFolder itself. The save
				// below still runs when there are no messages, which covers folders that only
				// gained subfolders.
				if(Convert.ToUInt32(nbMessages) > 0)
					FolderCopyMessages(folder, toFolder);

				// "force save" mode to avoid requiring opening again the folder
				Error hrSaveFolder = toFolder.SaveChanges(IMAPIProp.FLAGS.ForceSave);
				if (hrSaveFolder!=Error.Success)
					throw new MapiException(7, string.Format(@"SaveChanges on object IMAPIFolder failed with hr={0}", hrSaveFolder));
			}
		}

		/// <summary>
		/// Reads the source entry ID from PR_ENTRYID and copies the folder under newName. A name
		/// collision is never resolved by deletion on this path.
		/// </summary>
		private void FolderCopy(IMAPIFolder folder, IMAPIFolder toFolder, string newName)
		{
			object idFrom = FolderPropertyGet(
				folder,
				Tags.PR_ENTRYID);

			ENTRYID id = ENTRYID.Create((byte[])idFrom);

			FolderCopy(id, toFolder, newName, false);
		}

		/// <summary>
		/// Same as above, but keeps the source's own display name and passes deleteOnCollision
		/// through.
		/// </summary>
		private void FolderCopy(IMAPIFolder folder, IMAPIFolder toFolder, bool deleteOnCollision)
		{
			object idFrom = FolderPropertyGet(
				folder,
				Tags.PR_ENTRYID);

			ENTRYID id = ENTRYID.Create((byte[])idFrom);

			FolderCopy(id, toFolder, deleteOnCollision);
		}

		/// <summary>
		/// Copies by entry IDs alone, keeping the source name and failing on a collision.
		/// </summary>
		private void FolderCopy(ENTRYID id, ENTRYID idTo)
		{
			FolderCopy(id, idTo, null, false);
		}

		/// <summary>
		/// Opens the destination by entry ID and keeps it open only for the duration of the copy.
		/// </summary>
		private void FolderCopy(ENTRYID id, ENTRYID idTo, string newName, bool deleteOnCollision)
		{
			using(IMAPIFolder folder = FolderGet(idTo, true))
			{
				FolderCopy(id, folder, newName, deleteOnCollision);
			}
		}

		private void FolderCopy(ENTRYID id, IMAPIFolder toFolder, bool deleteOnCollision)
		{
			FolderCopy(id, toFolder, null, deleteOnCollision);
		}

		/// <summary>
		/// CopyFolder is a method of the folder that contains the source, so the source's parent is
		/// opened here and released after the copy.
		/// </summary>
		private void FolderCopy(ENTRYID id, IMAPIFolder toFolder, string newName, bool deleteOnCollision)
		{
			using(IMAPIFolder parentOfFromFolder = FolderGetParent(id))
			{
				FolderCopy(id, parentOfFromFolder, toFolder, newName, deleteOnCollision);
			}
		}

		private void FolderCopy(ENTRYID id, IMAPIFolder parentOfFromFolder, IMAPIFolder toFolder)
		{
			FolderCopy(id, parentOfFromFolder, toFolder, null, false);
		}

		/// <summary>
		/// Copies folder id, which must be a child of parentOfFromFolder, into toFolder together
		/// with its subfolders in one CopyFolder call. The copy is named newName, or the source
		/// display name when newName is null. On a collision with deleteOnCollision set, the
		/// same-named folder in toFolder is deleted once and the copy retried; a second collision
		/// throws code 7.
		/// </summary>
		private void FolderCopy(ENTRYID id, IMAPIFolder parentOfFromFolder, IMAPIFolder toFolder, string newName, bool deleteOnCollision)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { id, parentOfFromFolder, toFolder, newName, deleteOnCollision },
				Thread.CurrentThread.Name);

			// The source is opened only to run the size check and read its name. It is released
			// before CopyFolder, which works from the entry ID.
			IMAPIFolder folder = FolderGet(id);

			string name = newName;
			using(folder)
			{
				FoldersCheckSizes(folder, toFolder);

				if(name == null)
				{
					object nameOfFromFolder = FolderPropertyGet(
						folder,
						Tags.PR_DISPLAY_NAME);

					name = (string)nameOfFromFolder;
				}
			}
			
			// nbTries counts delete-and-retry rounds, and only one is allowed. tryAgain is cleared
			// at the start of each pass, so only the collision branch repeats the loop.
			int nbTries = 0;
			bool tryAgain = true;
			while(tryAgain)
			{
				tryAgain = false;

				Error hr = parentOfFromFolder.CopyFolder(
					id,
					IMAPIFolder.IID,
					toFolder,
					name,
					IntPtr.Zero,
					null,
					IMAPIFolder.FLAGS.CopySubfolders);

				switch(hr)
				{
					case Error.Success:
						// continue re-tests the loop condition while tryAgain is still false, so
						// success leaves the loop.
						continue;

					case Error.PartialCompletion:
						throw new MapiException(23, "Partial completion");

					case Error.Collision:
						if(deleteOnCollision)
						{
							if(nbTries == 0)
							{
								try
								{
									// a backup of an exchange server seize the database, 
									// so sometimes we can't delete the folder until the task has finished
									FolderDelete(name, toFolder);
								}
								catch(MapiException e)
								{
									DiagnosticsService.Instance.ReportDiagnosticsInfo(
										DiagnosticLevel.VerboseDebug, 
										new object[] { }, 
										Thread.CurrentThread.Name,
										e.Message,
										e.StackTrace);

									// Only code 24 is tolerated: it is written to the event log as
									// a warning and the copy is retried anyway. Any other delete
									// failure propagates.
									if(e.Code != 24)
										throw;

									//Allow partial deletion
									EventLogWriter.WriteWarning(
										string.Format("Partial deletion of MS Exchange folder '{0}'", name), 
										e, 
										LogAction.Restore,  
										LogType.Logical);
								}

								nbTries++;
								tryAgain = true;
							}
							else
							{
								// Reached on a collision after the single delete-and-retry; the
								// message reports the retry count and a maximum of 1.
								throw new MapiException(7, string.Format(@"CopyFolder on object IMAPIFolder failed after {0}(folder: '{1}', max retries: {2})", Global.MakePlural("retr", "y", "ies", nbTries), name, 1));
							}
						}
						else
							throw new MapiException(7, string.Format(@"CopyFolder on object IMAPIFolder failed with hr={0}", hr));
						// Reached only after a retry has been scheduled, so the while loop runs
						// CopyFolder again.
						break;

					default:
						throw new MapiException(7, string.Format(@"CopyFolder on object IMAPIFolder failed with hr={0}", hr));
				}
			}

			// The destination is saved once, outside the retry loop, after the copy has succeeded.
			Error hrSaveFolder = toFolder.SaveChanges(IMAPIProp.FLAGS.ForceSave);
			if (hrSaveFolder!=Error.Success)
				throw new MapiException(7, string.Format(@"SaveChanges on IMAPIFolder failed with hr={0}", hrSaveFolder));
		}

		/// <summary>
		/// Returns the folder's size in bytes, plus the total from SubfoldersGetSize when
		/// PR_SUBFOLDERS is true. The 64-bit PR_MESSAGE_SIZE_EXTENDED is read first with the extra
		/// false argument. Only when that read returns null is the 32-bit PR_MESSAGE_SIZE used.
		/// </summary>
		private long FolderGetSize(IMAPIFolder folder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { folder },
				Thread.CurrentThread.Name);

			long ret = 0;

			// first try with the 64-bit version
			object folderSizeUnicode = FolderPropertyGet(folder,	 Tags.PR_MESSAGE_SIZE_EXTENDED, false);
			if(folderSizeUnicode != null)
				ret = Convert.ToInt64(folderSizeUnicode);
			else	// then with the 32-bit version
			{
				object folderSize = FolderPropertyGet(folder,	 Tags.PR_MESSAGE_SIZE);
				ret = Convert.ToInt64(folderSize);
			}

			object hasSubfolders = FolderPropertyGet(
				folder, Tags.PR_SUBFOLDERS);
			if(Convert.ToBoolean(hasSubfolders))
			{
				long subfoldersSize = SubfoldersGetSize(folder);
				ret += subfoldersSize;
			}

			return ret;
		}

		/// <summary>
		/// Deletes a folder known only by its entry ID. The folder is opened just to read
		/// PR_PARENT_ENTRYID; the parent is then opened and the two-argument FolderDelete removes
		/// the child from it.
		/// </summary>
		private void FolderDelete(ENTRYID id)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { id },
				Thread.CurrentThread.Name);

			IMAPIFolder m_folder = FolderGet(id);

			MapiTypes.Value[] props;
			using(m_folder)
			{
				Tags[] folderProps = new Tags[1];
				folderProps[0] = Tags.PR_PARENT_ENTRYID;
				// Only one tag is requested, and any result other than Success throws,
				// ErrorsReturned included.
				Error hr = m_folder.GetProps(folderProps, 0, out props);
				if(hr != Error.Success)
					throw new MapiException(7, string.Format(@"GetProps on object IMAPIFolder failed with hr={0}", hr));
			}

			object idTo = GetValueByTag(Tags.PR_PARENT_ENTRYID, props);

			ENTRYID idFrom = ENTRYID.Create((byte[])idTo);

			IMAPIFolder toFolder = FolderGet(idFrom, true);

			using(toFolder)
			{
				FolderDelete(id, toFolder);
			}
		}

		/// <summary>
		/// Empties the named child of parent with a single EmptyFolder call, associated contents
		/// included. The folder itself stays in place.
		/// </summary>
		private void FolderClear(string name, IMAPIFolder parent)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { name, parent },
				Thread.CurrentThread.Name);

			IMAPIFolder folder = FolderLookUp(name, parent, true);

			using(folder)
			{
				Error hr = folder.EmptyFolder(IntPtr.Zero, null, IMAPIFolder.FLAGS.DelAssociated);
				if(hr != Error.Success)
					throw new MapiException(7, string.Format(@"EmptyFolder on object IMAPIFolder failed with hr={0}", hr));
			}
		}

		private void FolderClear(ENTRYID id)
		{
			using(IMAPIFolder folder = FolderGet(id))
			{
				FolderClear(folder);
			}
		}

		/// <summary>
		/// Clears folder in three steps: subfolders, then messages, then the folder's own
		/// properties. System subfolders are opened and emptied in place; every other subfolder is
		/// deleted together with its folders and messages.
		/// </summary>
		private void FolderClear(IMAPIFolder folder)
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { folder },
				Thread.CurrentThread.Name);

			// delete subfolders
			FOLDER[] subfolders = SubfoldersEnumerate(folder);
			foreach(FOLDER subfolder in subfolders)
			{
				if(subfolder.IsSystem)
				{
					using(IMAPIFolder sysFolder = FolderGet(subfolder.EID, folder)) //open the folder...
					{
						Error hr = sysFolder.EmptyFolder(IntPtr.Zero, null, IMAPIFolder.FLAGS.DelAssociated);
						if(hr != Error.Success)
							throw new MapiException(7, string.Format(@"EmptyFolder on object IMAPIFolder failed with hr={0}", hr));
					}
				}
				else
				{
					Error hr = folder.DeleteFolder(subfolder.EID, IntPtr.Zero, null, IMAPIFolder.FLAGS.DelFolders | IMAPIFolder.FLAGS.DelMessages);
					if(hr != Error.Success)
						throw new MapiException(7, string.Format(@"DeleteFolder on object IMAPIFolder failed with hr={0}", hr));
				}
			}

			// delete mesages
			ENTRYID[] messages = FolderMessagesEnumerateAsEntryIDs(folder);
			// All messages are hard-deleted in one call, and the call is skipped when the list is
			// empty.
			if(messages.Length > 0)
			{
				Error hr = folder.DeleteMessages(
					messages,
					IntPtr.Zero,
					null,
					IMAPIFolder.FLAGS.DeleteHardDelete);
				if(hr != Error.Success)
					throw new MapiException(7, string.Format(@"DeleteMessages on object IMAPIFolder failed with hr={0}", hr));
			}
		
			// now delete props
			Tags[] foldPropList;
			// Every property that GetPropList lists in Unicode mode is then removed. Only the
			// overall DeleteProps result is checked; the per-property entries in problems are not
			// examined.
			Error hr1 = folder.GetPropList(
				IMAPIProp.FLAGS.Unicode, 
				out foldPropList);
			if(hr1 != Error.Success)
				throw new MapiException(7, string.Format(@"GetPropList on object IMAPIFolder failed with hr={0}", hr1));

			SPropProblem[] problems;
			Error hr2 = folder.DeleteProps(foldPropList, out problems);
			if(hr2 != Error.Success)
				throw new MapiException(7, string.Format(@"DeleteProps on object IMAPIFolder failed with hr={0}", hr2));
		}
		#endregion

		#region Private store related methods
		/// <summary>
		/// Builds a MAILBOX summary of the personal store with its entry ID, the string form of
		/// that ID, its display name and its comment. The folder and message lists stay empty. The
		/// store is logged off in finally, even on failure.
		/// </summary>
		private MAILBOX PrivateStoreGet()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { },
				Thread.CurrentThread.Name);


			MAILBOX mailbox = new MAILBOX();

			IMsgStore store = null;
			try
			{
				store = StoreLookUp(STORE_TYPE.PERSONAL_STORE);

				// initialize store information fields
				mailbox.Comment = "";
				mailbox.Folders = new FOLDER[0];
				mailbox.HasFolders = false;
				mailbox.Messages = new MESSAGE[0];
				mailbox.HasMessages = false;
				mailbox.Modified = "";
				mailbox.Created = "";

				// get store properties
				Tags[] storeProps = new Tags[]{Tags.PR_ENTRYID, Tags.PR_DISPLAY_NAME, Tags.PR_COMMENT};

				MapiTypes.Value[] props;
				Error hr = store.GetProps(storeProps, 0, out props);
				if(hr != Error.Success)
				{
					// ErrorsReturned means some requested properties could not be read. That is
					// logged and the values that did come back are still used, so Comment keeps
					// its empty default when PR_COMMENT is missing.
					if(hr == Error.ErrorsReturned)
					{
						DiagnosticsService.Instance.ReportDiagnosticsInfo(
							DiagnosticLevel.VerboseDebug, 
							new object[] { }, 
							"Errors returned when loading store properties, not all properties accessible - Thread name: " + Thread.CurrentThread.Name);
					}
					else
						throw new MapiException(7, string.Format(@"GetProps on object IMsgStore failed with hr={0}", hr));
				}

				object eid = GetValueByTag(Tags.PR_ENTRYID, props);
				mailbox.EID = ENTRYID.Create((byte[])eid);
				mailbox.ID = mailbox.EID.ToString();
				
				object name = GetValueByTag(Tags.PR_DISPLAY_NAME, props);
				mailbox.Name = (string)name;

				object comment = GetValueByTag(Tags.PR_COMMENT, props);
				if(comment != null)
					mailbox.Comment = (string)comment;
			}
			finally
			{
				if(store != null)
					LogoffStore(store);
			}
			return mailbox;
		}

		/// <summary>
		/// Returns a summary of the public folder store, including its top folders and its
		/// store-level messages. The INITIALIZED and LOGON_SUCCEDED status bits must both be set,
		/// otherwise code 14 is thrown. When the store lookup fails with code 15, the store is
		/// reported as not mounted, with empty lists and no name or IDs.
		/// </summary>
		public PUBLIC_FOLDER_STORE PublicFolderStoreGet()
		{
			DiagnosticsService.Instance.ReportDiagnosticsInfo(
				DiagnosticLevel.VerboseDebug,
				new object[] { },
				Thread.CurrentThread.Name);

			PUBLIC_FOLDER_STORE store = new PUBLIC_FOLDER_STORE();

			IMsgStore msgStore = null;
			try
			{
				if((_g.Status & STATUS_TYPE.INITIALIZED) != STATUS_TYPE.INITIALIZED)
					throw new MapiException(14, "Plug-in is not initialized yet");

				if((_g.Status & STATUS_TYPE.LOGON_SUCCEDED) != STATUS_TYPE.LOGON_SUCCEDED)
					throw new MapiException(14, "Not logged on yet");

				// initialize store information fields
				store.Folders = new FOLDER[0];
				store.HasFolders = false;
				store.Messages = new MESSAGE[0];
				store.HasMessages = false;
				store.IsMounted = false;

				bool mounted = true;
				try
				{
					msgStore = StoreLookUp(STORE_TYPE.PUBLIC_FOLDER_STORE);
				}
				catch(MapiException e)
				{
					DiagnosticsService.Instance.ReportDiagnosticsInfo(
						DiagnosticLevel.VerboseDebug,
						new object[] {  },
						Thread.CurrentThread.Name,
						e.Message,
						e.StackTrace);

					// Only code 15 is treated as an unmounted store; any other lookup failure
					// propagates.
					if(e.Code == 15)
					{
						mounted = false;
					}
					else
						throw;
				}
				
				if(mounted)
				{
					store.IsMounted = true;

					// get store properties
					Tags[] storeProps = new Tags[]{Tags.PR_ENTRYID, Tags.PR_DISPLAY_NAME, Tags.PR_COMMENT};

					MapiTypes.Value[] props;
					// Unlike in PrivateStoreGet, any non-success result here throws,
					// ErrorsReturned included.
					Error hr = msgStore.GetProps(storeProps, 0, out props);
					if(hr != Error.Success)
						throw new MapiException(7, string.Format(@"GetProps on object IMsgStore failed with hr={0}", hr));

					object eid = GetValueByTag(Tags.PR_ENTRYID, props);
					store.EID = ENTRYID.Create((byte[])eid);
					store.ID = store.EID.ToString();
				
					object name = GetValueByTag(Tags.PR_DISPLAY_NAME, props);
					store.Name = (string)name;

					object comment = GetValueByTag(Tags.PR_COMMENT, props);
					store.Comment = (string)comment;

					// get top folders
					store.Folders = PublicFoldersEnumerate();
					store.HasFolders = store.Folders.Length > 0;

					// get messages
					store.Messages = StoreMessagesEnumerate(msgStore);
					store.HasMessages = store.Messages.Length > 0;
				}
			}
			finally
			{
				// Logoff runs only when the lookup returned a store.
				if(msgStore != null)
					LogoffStore(msgStore);
			}

			return store;
		}

		#endregion private store methods
	}
}
