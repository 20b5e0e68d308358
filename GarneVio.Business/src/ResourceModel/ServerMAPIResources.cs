/*
 * Builds an XML explorer tree of backed-up MAPI stores, with their mailboxes and public folders,
 * for one computer, either from a local backup folder or by downloading catalog XML files through
 * the service. Refresh chooses the local or online path; both fill a STORES object, and then
 * CreateMergedDocument copies each mailbox or public folder catalog under its store node. The
 * recursive AdjustNode overloads then turn Checked attributes into IsRestorable flags and attach
 * version lists. The static MapiObjectsDescription is shared by all instances and is filled during
 * both refresh and merge. Online failures are stored in Error instead of being thrown, while local
 * failures propagate to the caller.
 */
namespace GarneVio.Business.ResourceModel {
	using System;
	using System.IO;
	using System.Xml;
	using System.ServiceModel;
	using System.Collections;
	using System.Collections.Generic;

	using GarneVio;
	using GarneVio.Common.XML;
	using GarneVio.KnownObjects;
	using GarneVio.Service.Communication;
	using GarneVio.Logging;
	using GarneVio.Client.Shared.Text;
	using GarneVio.Resources;
	using GarneVio.Business.Backuper.BackupEntities;
	using GarneVio.Business.Backuper.LocalTransfer;
	using GarneVio.Business.Backuper.LocalTransfer.Metadata;
	using GarneVio.Business.Backuper;
	using GarneVio.Business.Backuper.Plugins.MAPI;
    using GarneVio.Business.Backuper.Service;
    using GarneVio.Business.Common;

	using GarneVio.GarneVioWebService.GarneVioServiceReference;

	using GarneVio.Entities.Settings;
	using plugin = GarneVio.Plugins.MAPI;

	[Serializable]
	[System.Runtime.Serialization.CollectionDataContract]
	public class ServerMAPIResources : Resources
	{
		#region Description of uploaded MAPI objects

		/// <summary>
		/// Describes one store, mailbox or top-level mailbox folder, keyed by its ID in
		/// MapiObjectsDescription; FileName is set only for mailbox folders.
		/// </summary>
		public class ServerItemFolderDescription
		{
			public string Id;
			public string Name;
			public string ServerFolder;
			public string FileName;
			public string Computer;
		}

		/// <summary>
		/// Static, so every instance shares it: RefreshOnline replaces it with a new dictionary,
		/// and CreateMergedDocument creates it if it is null and clears it in local mode.
		/// Dictionary.Add throws on a repeated ID, which during an online refresh lands in that
		/// method's catch block.
		/// </summary>
		public static Dictionary<string, ServerItemFolderDescription> MapiObjectsDescription;
		#endregion

		#region Private data

		private string _computerName;
		private ArrayList _list;
		private bool _refreshed;
		/// <summary>
		/// Starts true and is reset to false when a refresh begins; a failed online refresh sets it
		/// back to true.
		/// </summary>
		private bool _modified = true;
		private PlainXmlDocument _explorerTree = new PlainXmlDocument();
		private Exception _ex;

		/// <summary>
		/// Set only by the three-argument constructor; it selects RefreshLocal over RefreshOnline
		/// and local version lookup in AdjustNode.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		private bool _isLocal = false;

		private string _localBackupRoot;
		private string _localBackupZipFileName;

		private string _computerFolderFullPath;
		#endregion

		#region Constructors

		public ServerMAPIResources()
		{
		}

		/// <summary>
		/// Online mode: the computer name is passed to every service call for files, folders and
		/// metadata.
		/// </summary>
		public ServerMAPIResources(string computerName)
		{
			_computerName = computerName;
			_list = new ArrayList();
		}

		/// <summary>
		/// Local mode: the computer name is not taken here; RefreshLocal derives it from the last
		/// segment of computerFolderFullPath.
		/// </summary>
		public ServerMAPIResources(
			string computerFolderFullPath,
			string localBackupRoot,
			string localBackupZipFileName)
		{
			_isLocal = true;
			_computerFolderFullPath = computerFolderFullPath;
			_localBackupRoot = localBackupRoot;
			_localBackupZipFileName = localBackupZipFileName;
			_list = new ArrayList();
		}
		#endregion

		/// <summary>
		/// Holds the exception from the last failed online refresh; it is reset to null when a
		/// refresh starts.
		/// </summary>
		public Exception Error
		{
			get { return _ex; }
		}

		public bool IsRefreshed
		{
			get { return _refreshed; }
		}

		public XmlDocument ExplorerTree
		{
			get { return _explorerTree.Document; }
		}

		public bool Modified
		{
			get { return _modified; }
		}

		/// <summary>
		/// Each refresh adds at most one STORES object, so this is 0 or 1 afterwards.
		/// </summary>
		public int Count
		{
			get { return _list.Count; }
		}

		#region Private methods

		/// <summary>
		/// Walks a mailbox catalog node recursively. A mailbox node reads its own Checked value, a
		/// direct child of a mailbox is always treated as checked, and deeper nodes read Checked,
		/// which a checked parent overwrites with "True" before recursing, so a check propagates
		/// downward. Example: a mailbox with Checked=False and a folder A under it. A counts as
		/// checked and is restorable, and A's subfolder B is forced to True. The mailbox node
		/// itself is never restorable.
		/// </summary>
		private void AdjustNode(
			XmlNode node, 
			STORE store, 
			MAILBOX mailbox, 
			FileMetadata[] foldersInfo)
		{
			bool isChecked;
			if(node.Name == "mailbox")
				isChecked = Boolean.Parse(node.Attributes["Checked"].Value);
			else if(node.ParentNode.Name == "mailbox")
				isChecked = true;
			else
				isChecked = Boolean.Parse(node.Attributes["Checked"].Value);

			bool isRestorable = node.Name != "mailbox" && isChecked;
			// Checked is removed once it has been read, so the finished tree carries only
			// IsRestorable.
			node.Attributes.RemoveNamedItem("Checked");
			MAPIPlugin.Helpers.Global.CreateAttribute(node, "IsRestorable", isRestorable);
			if(isRestorable)
			{
				XmlNode root = node.AppendChild(node.OwnerDocument.CreateElement("versions"));

				FileVersion[] versions = new FileVersion[0];
				int retention = 0;

				// In local mode the versions come from local metadata matched by FileName. Online,
				// a node without FileName keeps an empty versions element and a retention of 0.
				if(_isLocal)
					versions = GetLocalVersions(
						store.FolderName,
						mailbox.FolderName,
						_computerFolderFullPath,
						node.Attributes["FileName"].Value);
				else
				{
					FileInformation fi = new FileInformation();
					fi.Path = plugin.MAPIHelper.Server_GetMailboxFoldersDirectory(
						store.FolderName, mailbox.FolderName);

					if(node.Attributes["FileName"] != null)
					{
						fi.Name = node.Attributes["FileName"].Value;
						// Throws if the service timeout differs from the configured one; during an
						// online refresh this is caught by RefreshOnline and reported through
						// Error.
						if(CommunicationService.Service.Timeout !=
							KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.ServiceTimeOut)
						{
							throw new Exception("Service timeout is not equal to Settings.ServiceTimeOut");
						}
						versions = RetryProcessHelper.GetFileObject(fi, _computerName);
						long fileSize;
						FileMetadata metadata = RetryProcessHelper.GetFileMetadata(
							fi, _computerName, fi.Path, out fileSize);
						// Retention comes from the Source metadata when present, otherwise from
						// the Checksum metadata.
						retention = metadata.Source != null ? metadata.Source.Retention : metadata.Checksum.Retention;
					}
				}

				foreach(FileVersion info in versions)
				{
					XmlNode version = root.AppendChild(node.OwnerDocument.CreateElement("version"));
					int retentionValue = 0;
					// Local versions carry their own retention value; other versions all share the
					// retention read from the file's metadata.
					if(info is LocalFileVersion)
					{
						retentionValue = (info as LocalFileVersion).RetentionValue;
					}
					else if(info != null)
					{
						retentionValue = retention;
					}
					object[][] parameters = new object[][]{
						new object[] { "Number", info.versionNumber },
						new object[] { "Created", info.dateCreated },
						new object[] { "Modified", info.dateChanged },
						new object[] { "Size", info.Size },
						new object[] { "StoreFolderName", store.FolderName },
						new object[] { "ForMailboxes", store.ForMailboxes },
						new object[] { "MailboxFolderName", mailbox.FolderName },
						new object[] { "RetentionValue", retentionValue }
					};

					plugin.MAPIHelper.CreateAttributes(version, parameters);
				}
			}

			// Subfolders receive a Retention attribute taken from the metadata entry whose Source
			// file name matches. It falls back to 999 when no entry matches.
			foreach(XmlNode subFolder in node.SelectNodes("folder") )
			{
				if(isChecked)
					subFolder.Attributes["Checked"].Value = true.ToString();

				if(foldersInfo != null)
				{
					string fileName = subFolder.Attributes["FileName"].Value;
					int catalogCianVal = 999;
					
					foreach (FileMetadata metadata in foldersInfo)
					{
						if(metadata.Source != null && metadata.Source.FileName == fileName)
						{
							catalogCianVal = metadata.Source.Retention;
							break;
						}
					}

					MAPIPlugin.Helpers.Global.CreateAttribute(subFolder, "Retention", catalogCianVal);
				}

				// foldersInfo is passed on to subfolders, but messages receive null, so messages
				// never get a Retention attribute.
				AdjustNode(subFolder, store, mailbox, foldersInfo);
			}
			foreach(XmlNode message in node.SelectNodes("message"))
			{
				if(isChecked)
					message.Attributes["Checked"].Value = true.ToString();

				AdjustNode(message, store, mailbox, null);
			}
		}

		/// <summary>
		/// Reads the local backup metadata under
		/// computer\MAPI\Stores\{store}\Mailboxes\{mailbox}\Folders\ and keeps every version whose
		/// original file name equals fileName. Example: "C:\B\PC1", store "S", mailbox "M" reads
		/// "C:\B\PC1\MAPI\Stores\S\Mailboxes\M\Folders\". It returns an empty array when nothing
		/// matches.
		/// </summary>
		public static LocalFileVersion[] GetLocalVersions(
			string storeFolderName,
			string mailboxFolderName,
			string computerFolderFullPath,
			string fileName)
		{
			string mapiPath = String.Format("{0}\\{1}\\{2}", computerFolderFullPath, "MAPI", "Stores");
			string mailboxPath = String.Format(
				"{0}\\{1}\\{2}\\{3}\\"
				, mapiPath
				, storeFolderName
				, "Mailboxes"
				, mailboxFolderName);
			string directory = String.Format("{0}{1}\\", mailboxPath, "Folders");
			MetadataReaderUniversal mru = new MetadataReaderUniversal(
				directory
				, string.Empty
				, KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.Account.UserName);

			Dictionary<string, List<LocalFileVersion>> metadataForFiles = mru.ReadMetadata();

			ArrayList matchingVersions = new ArrayList();
			foreach (string fileKey in metadataForFiles.Keys)
			{
				List<LocalFileVersion> list = metadataForFiles[fileKey];

				foreach (LocalFileVersion localFileVersion in list)
				{
					// Version entries are stored under derived names, so each one is mapped back
					// to its original file name before it is compared.
					string originalName = LocalBackupHelpers.GetOriginalFileNameFromName(localFileVersion.Name);
					if (originalName == fileName)
					{
						matchingVersions.Add(localFileVersion);
					}
				}
			}
			return (LocalFileVersion[])matchingVersions.ToArray(typeof(LocalFileVersion));
		}

		/// <summary>
		/// Public-folder counterpart of the mailbox overload, with the same Checked and
		/// IsRestorable rules. It reads FileName without a null check, adds no Retention or
		/// RetentionValue attributes, and tags versions with PublicFolderFolderName.
		/// </summary>
		private void AdjustNode(XmlNode node, STORE store, PUBLIC_FOLDER publicFolder)
		{
			bool isChecked;
			if (node.Name == "mailbox")
				isChecked = Boolean.Parse(node.Attributes["Checked"].Value);
			else if (node.ParentNode.Name == "mailbox")
				isChecked = true;
			else
				isChecked = Boolean.Parse(node.Attributes["Checked"].Value);

			bool isRestorable = node.Name != "mailbox" && isChecked;
			node.Attributes.RemoveNamedItem("Checked");
			MAPIPlugin.Helpers.Global.CreateAttribute(node, "IsRestorable", isRestorable);
			if (isRestorable)
			{
				XmlNode root = node.AppendChild(node.OwnerDocument.CreateElement("versions"));

				FileVersion[] versions = new FileVersion[0];

				if(_isLocal)
				{
					versions = GetLocalVersions(
						store.FolderName,
						publicFolder.FolderName,
						_computerFolderFullPath,
						node.Attributes["FileName"].Value);
				}
				else
				{
					FileInformation fi = new FileInformation();
					fi.Path = plugin.MAPIHelper.Server_GetPublicFolderFoldersDirectory(
						store.FolderName, publicFolder.FolderName);

					fi.Name = node.Attributes["FileName"].Value;
					if(CommunicationService.Service.Timeout !=
						 KnownObjects.Framework.Singleton<ServiceSettingsEngine>.Instance.Settings.ServiceTimeOut)
					{
						throw new Exception("Service timeout is not equal to Settings.ServiceTimeOut");
					}
					versions = RetryProcessHelper.GetFileObject(fi, _computerName);
				}

				foreach (FileVersion info in versions)
				{
					XmlNode version = root.AppendChild(node.OwnerDocument.CreateElement("version"));

					plugin.MAPIHelper.CreateAttributes(version, new object[][]{
						new object[] { "Number", info.versionNumber },
						new object[] { "Created", info.dateCreated },
						new object[] { "Modified", info.dateChanged },
						new object[] { "Size", info.Size },
						new object[] { "StoreFolderName", store.FolderName },
						new object[] { "ForMailboxes", store.ForMailboxes },
						new object[] { "PublicFolderFolderName", publicFolder.FolderName }
					});
				}
			}

			foreach(XmlNode subFolder in node.SelectNodes("folder") )
			{
				if(isChecked)
					subFolder.Attributes["Checked"].Value = true.ToString();
				AdjustNode(subFolder, store, publicFolder);
			}
			foreach (XmlNode message in node.SelectNodes("message"))
			{
				if(isChecked)
					message.Attributes["Checked"].Value = true.ToString();
				AdjustNode(message, store, publicFolder);
			}
		}

		/// <summary>
		/// Creates a new MapiLoader for each call and returns the local path of the downloaded
		/// file, which is then used to open STORES or catalog documents.
		/// </summary>
		private string DownloadFile(
			string serverFolderPath, 
			string fileName, 
			string toLocalDirectory,
			ServiceSettings settings)
		{
            MapiLoader mapiLoader = new MapiLoader(BackupService.Instance, settings);
            return mapiLoader.DownloadMapiFile(serverFolderPath, fileName, toLocalDirectory, _computerName, null);
		}
		#endregion

		#region Methods

		/// <summary>
		/// The settings are used only by the online path, for the downloads.
		/// </summary>
		public void Refresh(ServiceSettings settings)
		{
			if (_isLocal)
			{
				RefreshLocal();
			}
			else
			{
				RefreshOnline(settings);
			}
		}

		/// <summary>
		/// Nothing here is caught, so a failure leaves IsRefreshed false and propagates to the
		/// caller of Refresh.
		/// </summary>
		private void RefreshLocal()
		{
			_refreshed = false;
			_modified = false;
			_ex = null;
			Clear(false);
			_list.Clear();

			// Example: "C:\B\PC1" gives the computer name "PC1".
			_computerName = new DirectoryInfo(_computerFolderFullPath).Name;

			string directory = Path.Combine(_computerFolderFullPath, "MAPI");
			string directoryForStores = Path.Combine(directory, "Stores");

			CustomDirectoryInfo customDirectory = new CustomDirectoryInfo(directoryForStores);

			// Called with the backup zip and root before each XML file (Stores.xml, Mailboxes.xml,
			// PublicFolders.xml, Catalog.xml) is opened from the folder.
			BackupService.Instance.RestoreMAPILocalFolderForDisplay(
				customDirectory, "Stores.xml", _localBackupZipFileName, _localBackupRoot);

			STORES stores = new STORES(Path.Combine(directoryForStores, "Stores.xml"));

			CustomDirectoryInfo[] directoriesForStores = customDirectory.GetDirectories();

			foreach (CustomDirectoryInfo customeDirectoryForStore in directoriesForStores)
			{
				// Registers each store subdirectory by name; the returned store's ForMailboxes
				// flag decides whether Mailboxes or Public Folders is read.
				STORE store = stores.Add(customeDirectoryForStore.Name);

				if (store.ForMailboxes)
				{
					CustomDirectoryInfo customDirectoryForMailboxes = new CustomDirectoryInfo(
						Path.Combine(customeDirectoryForStore.FullName, "Mailboxes"));

					BackupService.Instance.RestoreMAPILocalFolderForDisplay(
						customDirectoryForMailboxes, "Mailboxes.xml", _localBackupZipFileName, _localBackupRoot);

					store.MailboxesXmlFilePath = Path.Combine(customDirectoryForMailboxes.FullName, "Mailboxes.xml");

					CustomDirectoryInfo[] directoriesForMailboxes = customDirectoryForMailboxes.GetDirectories();
					foreach (CustomDirectoryInfo customXmlDirectoryMailbox in directoriesForMailboxes)
					{
						BackupService.Instance.RestoreMAPILocalFolderForDisplay(
							customXmlDirectoryMailbox, "Catalog.xml", _localBackupZipFileName, _localBackupRoot);

						store.Mailboxes.Add(customXmlDirectoryMailbox.Name,
											Path.Combine(customXmlDirectoryMailbox.FullName, "Catalog.xml"));
					}
				}
				else
				{
					CustomDirectoryInfo customDirectoryForPublicFolders = new CustomDirectoryInfo(
						Path.Combine(customeDirectoryForStore.FullName, "Public Folders"));

					BackupService.Instance.RestoreMAPILocalFolderForDisplay(
						customDirectoryForPublicFolders, "PublicFolders.xml", _localBackupZipFileName, _localBackupRoot);

					store.PublicFoldersXmlFilePath = Path.Combine(customDirectoryForPublicFolders.FullName,
																  "PublicFolders.xml");

					CustomDirectoryInfo[] directoriesForMailboxes = customDirectoryForPublicFolders.GetDirectories();
					foreach (CustomDirectoryInfo customXmlDirectoryMailbox in directoriesForMailboxes)
					{
						BackupService.Instance.RestoreMAPILocalFolderForDisplay(
							customXmlDirectoryMailbox, "Catalog.xml", _localBackupZipFileName, _localBackupRoot);

						store.PublicFolders.Add(customXmlDirectoryMailbox.Name,
											Path.Combine(customXmlDirectoryMailbox.FullName, "Catalog.xml"));
					}
				}
			}

			// IsRefreshed becomes true only after the whole tree has been built and merged.
			_explorerTree.Document = CreateMergedDocument(stores);

			_list.Add(stores);
			_refreshed = true;
		}

		/// <summary>
		/// Every failure inside the try block, including duplicate IDs during the merge, is logged
		/// and stored in Error. The finally block still deletes the temporary directory and sets
		/// IsRefreshed to true, so callers must check Error rather than IsRefreshed alone.
		/// </summary>
		private void RefreshOnline(ServiceSettings settings)
		{
			RemoteMap map = null;
			plugin.MAPIBackend mapiBackend = PluginConstants.MapiBackend;

			// Created before the try block, so a failed refresh leaves a fresh dictionary holding
			// only the entries added before the failure.
			MapiObjectsDescription = new Dictionary<string, ServerItemFolderDescription>();
			try
			{
				_refreshed = false;
				_modified = false;
				_ex = null;
				Clear(false);
				_list.Clear();

				#region Download root directory and process "Stores" subdirectories
				string mapiDir = plugin.MAPIHelper.Server_GetMAPIDirectory();
				try
				{
					//To avoid Exceptions in the case where MAPI folder doesn't exists
					map = RetryProcessHelper.GetFolderObject(mapiDir, _computerName);
				}
				catch {}

				// When the MAPI directory cannot be read, map stays null and the refresh ends with
				// an empty list and no error.
				if(map != null)
				{
					// The temporary directory is wiped and recreated so files from an earlier run
					// cannot mix with the new downloads.
					if (Directory.Exists(mapiBackend.MAPITempDirectory))
					{
						Directory.Delete(mapiBackend.MAPITempDirectory, true);
					}
					Directory.CreateDirectory(mapiBackend.MAPITempDirectory);

					string storesDir = plugin.MAPIHelper.Server_GetStoresDirectory();
					RemoteMap list4Store =RetryProcessHelper.GetFolderObject(storesDir, _computerName);
					if(list4Store == null)
						throw new Exception(String.Format("GetFolderObject failed for '{0}'", storesDir));

					// The local mirror layout is
					// Temp\Stores\{store}\Mailboxes\{mailbox}\Catalog.xml, or Public Folders in
					// place of Mailboxes for public-folder stores.
					string directory4Stores = String.Format("{0}{1}\\", mapiBackend.MAPITempDirectory, "Stores");
					Directory.CreateDirectory(directory4Stores);
					string storesXmlLocalPath = DownloadFile(storesDir, "Stores.xml", directory4Stores, settings);

					STORES stores = new STORES(storesXmlLocalPath);

					foreach(string subDir4Store in list4Store.listOfSubDirs)
					{
						string subDir4StoreLocalPath = String.Format("{0}{1}\\", directory4Stores, subDir4Store);
						Directory.CreateDirectory(subDir4StoreLocalPath);

						STORE store = stores.Add(subDir4Store);
						
						{
							// Store entries are registered here, while mailbox and folder entries
							// are added later in CreateMergedDocument.
							ServerItemFolderDescription folderDescription = new ServerItemFolderDescription();
							folderDescription.Computer = _computerName;
							folderDescription.Id = store.ID;
							folderDescription.Name = store.Name;
							folderDescription.ServerFolder = storesDir + store.FolderName;
							MapiObjectsDescription.Add(store.ID, folderDescription);
						}

						#region Process "Mailboxes" subdirectories
						if(store.ForMailboxes)
						{
							string xmlFileOrDir = plugin.MAPIHelper.Server_GetMailboxesDirectory(subDir4Store);
							RemoteMap list4Mailbox = RetryProcessHelper.GetFolderObject(xmlFileOrDir, _computerName);
							if(list4Mailbox == null)
								throw new Exception(String.Format("GetFolderObject failed for '{0}'", xmlFileOrDir));

							string directory4Mailboxes = String.Format("{0}{1}\\", subDir4StoreLocalPath, "Mailboxes");
							Directory.CreateDirectory(directory4Mailboxes);
							string filePath = DownloadFile(xmlFileOrDir, "Mailboxes.xml", directory4Mailboxes, settings);
							store.MailboxesXmlFilePath = filePath;

							#region Process "Mailboxes\{Mailbox}" subdirectories
							foreach(string subDir4Mailbox in list4Mailbox.listOfSubDirs)
							{
								// Create local Mailbox folder
								string subDir4MailboxLocalPath = String.Format("{0}{1}\\", directory4Mailboxes, subDir4Mailbox);
								Directory.CreateDirectory(subDir4MailboxLocalPath);

								// Download Catalog.xml for Mailbox
								string catalogFileOrDir = String.Format("{0}{1}\\", xmlFileOrDir, subDir4Mailbox);
								string catalogXmlPath = DownloadFile(catalogFileOrDir, "Catalog.xml", subDir4MailboxLocalPath, settings);
 
								store.Mailboxes.Add(subDir4Mailbox, catalogXmlPath);
							}
							#endregion
						}
							#endregion
							#region Process "Public Folders" subdirectories
						else
						{
							string xmlFileOrDir = plugin.MAPIHelper.Server_GetPublicFoldersDirectory(subDir4Store);
							RemoteMap list4PublicFolder = RetryProcessHelper.GetFolderObject(xmlFileOrDir, _computerName);
							if(list4PublicFolder == null)
								throw new Exception(String.Format("GetFolderObject failed for '{0}'", xmlFileOrDir));

							string directory4PublicFolder = String.Format("{0}{1}\\", subDir4StoreLocalPath, "Public Folders");
							Directory.CreateDirectory(directory4PublicFolder);
							string filePath = DownloadFile(xmlFileOrDir, "PublicFolders.xml", directory4PublicFolder, settings);
							store.PublicFoldersXmlFilePath = filePath;

							#region Process "Public Folders\{Public Folder}" subdirectories
							foreach(string subDir4PublicFolder in list4PublicFolder.listOfSubDirs)
							{
								// Create local Public Folder folder
								string subDir4PublicFolderLocalPath = String.Format("{0}{1}\\", directory4PublicFolder, subDir4PublicFolder);
								Directory.CreateDirectory(subDir4PublicFolderLocalPath);

								// Download Catalog.xml for Public Folder
								string catalogFileOrDir = String.Format("{0}{1}\\", xmlFileOrDir, subDir4PublicFolder);
								string catalogXmlPath = DownloadFile(catalogFileOrDir, "Catalog.xml", subDir4PublicFolderLocalPath, settings);
 
								store.PublicFolders.Add(subDir4PublicFolder, catalogXmlPath);
							}
							#endregion
						}
						#endregion
					}

					// The merge runs inside the try block, so its service calls and dictionary
					// additions are covered by the same error handling.
					_explorerTree.Document = CreateMergedDocument(stores);

					_list.Add(stores);
					#endregion
				}
			}
			catch (Exception ex)
			{
				EventLogWriter.WriteError("Refresh of MAPI resources failed", ex, LogAction.Delete, LogType.File);
				_modified = true;
				_ex = ex;
			}
			finally
			{
				if (mapiBackend.MAPITempDirectory != null && Directory.Exists(mapiBackend.MAPITempDirectory))
				{
					Directory.Delete(mapiBackend.MAPITempDirectory, true);
				}
				_refreshed = true;
			}
		}

		/// <summary>
		/// Modifies stores.StoresXmlDoc in place and returns it. Each store is located by its ID
		/// under root/store, and each catalog root is copied beneath that store node. Mailboxes and
		/// their top-level folders are registered in MapiObjectsDescription, and folder metadata is
		/// fetched from the service in both local and online mode. Public folders are only copied
		/// and adjusted.
		/// </summary>
		private XmlDocument CreateMergedDocument(STORES stores)
		{
			STORE currentStore;
			MAILBOX mailbox;
			PUBLIC_FOLDER publicFolder;
			XmlNode storeNode, xnMailbox, xnPublicFolder;

			XmlDocument result = stores.StoresXmlDoc;

			if(MapiObjectsDescription == null)
				MapiObjectsDescription = new Dictionary<string, ServerItemFolderDescription>();
			// RefreshLocal does not reset the dictionary itself, so it is cleared here; the online
			// path has already created a new dictionary holding the store entries.
			if(_isLocal)
				MapiObjectsDescription.Clear();

			for(int i = 0; i < stores.Count; i++)
			{
				currentStore = stores[i];
				storeNode = result.SelectSingleNode(
					String.Format("//{0}/{1}[@ID='{2}']",
					"root", "store", currentStore.ID));
				if(currentStore.ForMailboxes)
				{
					for(uint j = 0; j < currentStore.Mailboxes.Count; j++)
					{
						mailbox = currentStore.Mailboxes[j];
						string mailboxFolder = plugin.MAPIHelper.Server_GetMailboxFoldersDirectory(currentStore.FolderName, mailbox.FolderName);
						// Cuts the path just after the last occurrence of the mailbox folder name,
						// for example "A\M\Folders\" becomes "A\M".
						string mailboxFolderShort = mailboxFolder.Substring(0, mailboxFolder.LastIndexOf(mailbox.FolderName)) + mailbox.FolderName;

						{
							ServerItemFolderDescription folderDescription = new ServerItemFolderDescription();
							folderDescription.Computer = _computerName;
							folderDescription.Id = mailbox.ID;
							folderDescription.Name = mailbox.Name;
							folderDescription.ServerFolder = mailboxFolderShort;
							MapiObjectsDescription.Add(mailbox.ID, folderDescription);
						}

						// Only folders directly under the mailbox element are registered, not
						// nested ones.
						XmlNodeList subFolders = mailbox.CatalogXmlDoc.SelectNodes("//mailbox/folder");
						foreach(XmlNode sf in subFolders)
						{
							ServerItemFolderDescription folderDescription = new ServerItemFolderDescription();
							folderDescription.Computer = _computerName;
							folderDescription.Id = sf.Attributes["ID"].Value;
							folderDescription.Name = sf.Attributes["Name"].Value;
							folderDescription.FileName = sf.Attributes["FileName"].Value;
							folderDescription.ServerFolder = mailboxFolderShort;
							MapiObjectsDescription.Add(sf.Attributes["ID"].Value, folderDescription);
						}

						xnMailbox = plugin.MAPIHelper.NodeAppendCopy(storeNode, mailbox.CatalogXmlDoc.FirstChild);

						long fileSizeMarkerValue;
						// Metadata for the files in the mailbox's folders directory supplies the
						// Retention attributes that AdjustNode writes on subfolders.
						FileMetadata[] subFoldersMetadata = RetryProcessHelper.GetFolderFilesMetadata(
							_computerName,
							mailboxFolder,
							out fileSizeMarkerValue);

						AdjustNode(xnMailbox, currentStore, mailbox, subFoldersMetadata);
					}
				}
				else
				{
					for(uint j = 0; j < currentStore.PublicFolders.Count; j++)
					{
						publicFolder = currentStore.PublicFolders[j];

						xnPublicFolder = plugin.MAPIHelper.NodeAppendCopy(storeNode, publicFolder.CatalogXmlDoc.FirstChild);
						AdjustNode(xnPublicFolder, currentStore, publicFolder);
					}
				}
			}

			return result;
		}
		#endregion
	}
}
