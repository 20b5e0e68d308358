/*
 * Loads one level of a computer's stored folders from the backup service and turns each child name
 * into a ServerFolder in this list, skipping or renaming mail-server entries on the way. Refresh
 * empties the list, fetches the remote map for ParentFolder (the root when null), and fills the
 * list again, adding transfer byte counts to the passed memento when asked. The Modified flag is
 * the shared state: it is cleared when a refresh starts and set back when one fails. Deleting a
 * folder fetches its remote map again by path and passes that map to the service.
 */
using System;
using System.Runtime.Serialization;
using GarneVio.Business.Backuper;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Client.Shared.Text;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Service.Communication;
using ResourceStrings = GarneVio.Resources.ResourceStrings;

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// Represents a list of ServerFolder objects.
    /// </summary>
    [DataContract]
    public sealed class ServerFolders : Resources
    {
        #region Public Properties

        /// <summary>
        /// Returns or sets the name of the computer the folders belong to.
        /// </summary>
        [DataMember]
        public string ComputerName { get; set; }

        /// <summary>
        /// Returns or sets the name of the parent folder of this ServerFolders list.
        /// </summary>
        [DataMember]
        public string ParentFolder { get; set; }
        #endregion


        #region Private Properties

        /// <summary>
        /// The casts assume every stored item is a ServerFolder; any other item would make them
        /// throw InvalidCastException.
        /// </summary>
        private ServerFolder this[int index]
        {
            get { return (ServerFolder) base[index]; }
        }

        private ServerFolder this[string name]
        {
            get { return (ServerFolder) base[name]; }
        }

        #endregion

        /// <summary>
        /// Starts as true, so a new list counts as stale until its first Refresh.
        /// </summary>
        private bool modified = true;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public ServerFolders()
        {
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="computerName"></param>
        /// <param name="parentFolder"></param>
        public ServerFolders(string computerName, string parentFolder)
        {
            ComputerName = computerName;
            ParentFolder = parentFolder;
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="computerName"></param>
        public ServerFolders(string computerName)
            : this(computerName, null)
        {
        }

        /// <summary>
        /// Returns if the ServerFolder object has been modified.
        /// </summary>
        [DataMember]
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }


        /// <summary>
        /// Refreshes the folders list.
        /// </summary>
        /// <param name="getByteInformation"></param>
        /// <param name="information"></param>
        public override void Refresh(bool getByteInformation, BackupRestoreMemento information)
        {
            try
            {
                Modified = false;
                // Empties the list before reloading, so repeated refreshes do not pile up
                // duplicate entries.
                Clear(false);

                //getting the content of the specified folder
                string workWithfolder = ParentFolder == null ? string.Empty : ParentFolder;

                RemoteMap remoteMap;
                if (getByteInformation)
                {
                    long bytesSend;
                    // Bandwidth is adjusted before the request; sent bytes come from the out value
                    // and received bytes from the response length of the named call. If
                    // information is null, the NullReferenceException lands in the catch below.
                    information.AdjustBandwidth();
                    remoteMap = RetryProcessHelper.GetFolderObjectWithByteInformation(out bytesSend, workWithfolder, ComputerName);
                    information.Bandwidth_ByteSend += bytesSend;
                    information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("GetFolderObjectWithByteInformation");
                }
                else
                {
                    remoteMap = RetryProcessHelper.GetFolderObject(workWithfolder, ComputerName);
                }
                
                // An empty reply leaves an empty list with Modified still false, which counts as a
                // successful refresh.
                if (remoteMap == null || remoteMap.listOfSubDirs == null)
                    return;

                foreach (var folder in remoteMap.listOfSubDirs)
                {
                    // exclude MS Exchange Server
                    if (folder == @"MS Exchange Server")
                        continue;

                    if (workWithfolder.StartsWith(@"MSExchange\"))
                    {
                        // Example: "MSExchange\A\B" splits into three parts, so children "db" or
                        // "LOG" (compared in upper case) are hidden there; under "MSExchange\A"
                        // (two parts) they are kept.
                        if (workWithfolder.Split('\\').Length == 3 && (folder.ToUpper() == "DB" || folder.ToUpper() == "LOG"))
                            continue;
                    }

                    // exclude MAPI folder (root level)
                    if (ParentFolder == null && folder == "MAPI")
                        continue;

                    // retrieved folder name with a different name?
                    ServerFolder objFolder;
                    // The raw "MSExchange" name is kept for server calls but shown as "MS Exchange
                    // Server"; a server entry already named that was skipped above, so the display
                    // name appears only once.
                    if (folder == "MSExchange")
                        objFolder = new ServerFolder("MS Exchange Server", folder, ComputerName, workWithfolder);
                    else
                        objFolder = new ServerFolder(folder, ComputerName, workWithfolder);

                    // add the folder to the current ServerFolders collection
                    this.Add(objFolder);
                }
            }
            catch (Exception ex)
            {
                // Folders added before the failure stay in the list, but the flag marks the list
                // as stale.
                Modified = true; 
                LoggerService.LogError(ResourceStrings.GetString("SERVER_FOLDER_LIST_FAILED"), ex);
            }
        }


        /// <summary>
        /// Permanently deletes the specified folder.
        /// </summary>
        protected override void DeletePermanently(string name)
        {
            try
            {
                //the folder who must be deleted
                string path = this[name].Path;
                // The service deletes by remote map rather than by path, so the map is fetched
                // first; a failure in either call is wrapped with the folder name.
                RemoteMap remoteMap = RetryProcessHelper.GetFolderObject(path, ComputerName);

                //deleting the folder
                CommunicationService.Service.DeleteFolder(remoteMap, ComputerName);
            }
            catch (Exception ex)
            {
                throw new ServerFolderException(
                    MessageFormat.DoFormat(ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), name), ex);
            }
        }

        /// <summary>
        /// Clears all resources in the collection.
        /// </summary>
        public override void Clear()
        {
            //clear the subfolders
            for (var i = 0; i < Count; i++)
            {
                // Each child's own folder list is emptied before the base collection drops the
                // children.
                this[i].Folders.Clear();
            }

            base.Clear();
        }
    }
}
