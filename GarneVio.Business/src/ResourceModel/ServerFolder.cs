/*
 * Represents a folder on a backup server computer, built either from separate name, computer and
 * parent path or from one full path string. Path and FullPath are composed through
 * Win32Helper.MapPath. The Files and Folders child collections are created for that computer and
 * path and are loaded when Refresh is called. Delete resolves the folder's server map and then
 * sends a retention delete.
 */
using System;
using System.Runtime.Serialization;

using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Shared.Text;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Service.Communication;
using GarneVio.Business.Backuper;
using MsgFormat = GarneVio.Client.Shared.Text.MessageFormat;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    [DataContract]
    public class ServerFolder : Resource
    {
        #region public members

        /// <summary>
        /// Public readonly fields marked DataMember so that they serialize; the ParentFolderPath
        /// and ComputerName properties return them.
        /// </summary>
        [DataMember] public readonly String parentFolderPath;
        [DataMember] public readonly String computerName;
        /// <summary>
        /// An alternate server-side folder name that Path uses instead of Name when it is not
        /// empty.
        /// </summary>
        [DataMember] private readonly string serverFolderName;

        /// <summary>
        /// Built by Win32Helper.MapPath from ParentFolderPath and the folder name, with
        /// serverFolderName taking precedence over Name.
        /// </summary>
        public String Path
        {
            get {
                string folderName = Name;

                if (!string.IsNullOrEmpty(serverFolderName))
                {
                    folderName = serverFolderName;
                }

                return Win32Helper.MapPath(ParentFolderPath, folderName);
            }
        }

        /// <summary>
        /// Combines ComputerName and Path with the same helper; Clone rebuilds the folder from this
        /// string.
        /// </summary>
        public String FullPath
        {
            get { return Win32Helper.MapPath(ComputerName, Path); }
        }

        /// <summary>
        /// Both collections are created in every constructor for this folder's computer and Path,
        /// and Refresh reloads them.
        /// </summary>
        [DataMember]
        public ServerFiles Files { get; private set; }
        [DataMember]
        public ServerFolders Folders { get; private set; }
        #endregion

        #region properties

        public String ParentFolderPath
        {
            get { return parentFolderPath; }
        }

        public String ComputerName
        {
            get { return computerName; }
        }

        #endregion

        /// <summary>
        /// Passes an empty server folder name, so Path falls back to Name.
        /// </summary>
        public ServerFolder(String name, String computerName, String parentFolderPath)
            : this(name, string.Empty, computerName, parentFolderPath)
        {
        }

        /// <summary>
        /// The fields must be assigned before the child collections are created, because Path reads
        /// serverFolderName and parentFolderPath.
        /// </summary>
        public ServerFolder(String name, String serverFolderName, String computerName, String parentFolderPath)
            : base(name)
        {
            this.serverFolderName = serverFolderName;
            this.computerName = computerName;
            this.parentFolderPath = parentFolderPath;
            Folders = new ServerFolders(computerName, Path);
            Files = new ServerFiles(computerName, Path);
        }

        /// <summary>
        /// Name is the last segment of fullName. StringUtils.CopyBeforeAndAfter fills computerName
        /// and parentFolderPath from fullName around the separator. GetDirectoryName then drops the
        /// last segment from that second value so it names the parent. serverFolderName stays null,
        /// so Path uses Name.
        /// </summary>
        public ServerFolder(String fullName)
            : base(System.IO.Path.GetFileName(fullName))
        {
            char sep = System.IO.Path.DirectorySeparatorChar;
            StringUtils.CopyBeforeAndAfter(sep.ToString(System.Globalization.CultureInfo.InvariantCulture), fullName, out computerName, out parentFolderPath);
            parentFolderPath = System.IO.Path.GetDirectoryName(parentFolderPath);
            Folders = new ServerFolders(computerName, Path);
            Files = new ServerFiles(computerName, Path);
        }

        /// <summary>
        /// Refreshes files before subfolders and passes getByteInformation and the memento through;
        /// RemoteResourcesHelper calls it with false and null.
        /// </summary>
        public void Refresh(Boolean getByteInformation, BackupRestoreMemento information)
        {
            Files.Refresh(getByteInformation, information);
            Folders.Refresh(getByteInformation, information);
        }

        /// <summary>
        /// Looks up the server's RemoteMap for Path on ComputerName, then requests a retention
        /// delete. A failure in either step is logged rather than thrown.
        /// </summary>
        public override void Delete(DeleteCriteria criteria)
        {
            try
            {
                RemoteMap folderInfo = RetryProcessHelper.GetFolderObject(Path, ComputerName);
                CommunicationService.Service.RetentionDeleteFolder(folderInfo, ComputerName, criteria);
            }
            catch (Exception e)
            {
                EventLogWriter.WriteError(MsgFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("DELETE_SERVER_FOLDER_FAILED"), Name), e, LogAction.RestoringFiles, LogType.LogToClientAndServer);
            }
        }

        /// <summary>
        /// Rebuilds the folder from FullPath, so any serverFolderName is not carried over, and the
        /// clone gets new child collections that have not been refreshed.
        /// </summary>
        public override Resource Clone()
        {
            return new ServerFolder(FullPath);
        }
    }
}
