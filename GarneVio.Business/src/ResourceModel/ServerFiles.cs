/*
 * Holds the files listed for one computer and parent folder on the server, as ServerFile entries
 * built from a remote folder listing. Refresh clears the collection and rebuilds it from
 * RetryProcessHelper, skipping entries whose last version is pending and optionally adding the
 * transfer sizes to a bandwidth memento. The Modified flag is cleared at the start of each refresh
 * and set again if it fails. DeletePermanently asks the service to delete every version of a named
 * file, reporting failures for each version without stopping the loop.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Net.Sockets;
using GarneVio.Diagnostics;

//3rd party libs

//garnevio objects
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Resources;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.Shared.Text;
using GarneVio.Business.Backuper;
using GarneVio.DomainObjects;
using GarneVio.Service.Communication;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Business.ResourceModel
{
    [DataContract]
    public sealed class ServerFiles : Resources
    {
        #region Fields
        /// <summary>
        /// Starts true, meaning the contents have not yet been loaded successfully; Refresh clears
        /// it and sets it again on failure.
        /// </summary>
        private bool modified = true;

        #endregion

        #region Constructors

        /// <summary>
        /// default constructor
        /// </summary>
        public ServerFiles() : base()
        {
        }

        public ServerFiles(string computerName, string parentFolder)
            : base()
        {
            this.ComputerName = computerName;
            this.ParentFolder = parentFolder;

            // Loads the listing immediately, so a failed listing surfaces as a ServerFileException
            // from the constructor.
            Refresh(false, null);
        }

        #endregion

        #region Indexers

        /// <summary>
        /// Gets the list item at specified index
        /// </summary>
        public new ServerFile this[int index]
        {
            get
            {
                return (ServerFile)base[index];
            }
        }
        /// <summary>
        /// Gets the list item by name
        /// </summary>
        public new ServerFile this[string name]
        {
            get
            {
                return (ServerFile)base[name];
            }
        }

        #endregion

        #region Properties
        [DataMember]
        public string ParentFolder { get; set; }
        [DataMember]
        public string ComputerName { get; set; }
        [DataMember]
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }
        #endregion


        #region Methods

        #region Internal Methods

        /// <summary>
        /// Re-populates the collection of server files
        /// </summary>
        public override void Refresh(bool getByteInformation, Business.Backuper.BackupRestoreMemento information)
        {
            try
            {
                Modified = false;
                Clear(false);

                string p_parentfolder = ParentFolder;

                RemoteMap folderObject = null;

                // In this branch, information must be non-null; a null memento throws here, and
                // the catch below wraps it like any other failure.
                if (getByteInformation)
                {
                    long bytesSend;
                    information.AdjustBandwidth();
                    folderObject = RetryProcessHelper.GetFolderObjectWithByteInformation(out bytesSend, p_parentfolder, ComputerName);
                    // Bytes sent come from the out parameter; bytes received come from the
                    // response length the service recorded for that method name.
                    information.Bandwidth_ByteSend += bytesSend;
                    information.Bandwidth_ByteReceived += GarneVio.Service.Communication.CommunicationService.Service.GetResponseLength("GetFolderObjectWithByteInformation");
                }
                else
                    folderObject = RetryProcessHelper.GetFolderObject(p_parentfolder, ComputerName);
                
                if (folderObject != null)
                {
                    if (folderObject.objFolderFiles != null)
                    {
                        foreach (RemoteMapFile info in folderObject.objFolderFiles)
                        {
                            var fileName = info.fileName;

                            FileInformation fileInformation = new FileInformation();

                            // Pending entries are left out entirely, so every file added below has
                            // IsLastVersionPending set to false.
                            if (!info.fileIsPending)
                            {
                                fileInformation.Name = fileName;
                                fileInformation.Path = p_parentfolder;
                                long fileSize = info.fileSize_LastVersion;

                                string PathMapped;

                                PathMapped = Win32Helper.MapPath(new string[] {
                                ComputerName, p_parentfolder, fileName });

                                // Collapses doubled backslashes left by joining the parts, e.g. a
                                // result containing Docs\\a.txt becomes Docs\a.txt; a leading
                                // double backslash is collapsed as well.
                                PathMapped = PathMapped.Replace("\\\\", "\\");

                                // The size recorded is that of the file's last version.
                                ServerFile file = new ServerFile(PathMapped, fileSize, null);

                                //this is needed since we should avoid refreshing the object when not necessary (performance)
                                file.IsLastVersionPending = info.fileIsPending;
                                file.NumberOfVersions = info.fileVersionCount;
                                file.RetentionValue = info.RetentionValue;

                                this.Add(file);
                                
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Marks the list as out of date, since it was cleared and may be only partly
                // rebuilt, then wraps the original exception.
                Modified = true;
                throw new ServerFileException(ResourceStrings.GetString("SERVER_FILE_LIST_FAILED"), exception);
            }
        }

        

        /// <summary>
        /// deletes the versions of the file thru webservice
        /// </summary>
        /// <param name="name"></param>
        protected override void DeletePermanently(string name)
        {
            try
            {
                foreach (FileVersion ver in this[name].Versions)
                {
                    // Each version is deleted separately, so a failure on one version does not
                    // stop the rest from being tried.
                    try
                    {
                        ((IGarneVioService)CommunicationService.Service).DeleteVersionEx(ver, false);
                    }
                    catch (Exception ex)
                    {
                        // An error whose message contains this code shows an information dialog,
                        // once for every version that fails this way; all other errors are logged
                        // to both client and server.
                        if (ex.Message.IndexOf("BAWS009004", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            MessageDialogs.ShowInformationMessage(ResourceStrings.GetString("CANNOT_DELETE_SOURCEFILE"));
                        }
                        else
                        {
                            GarneVio.Logging.EventLogWriter.WriteError(ResourceStrings.GetString("DELETE_VERSION_FAILED"), ex, KnownObjects.LogAction.RestoringFiles, KnownObjects.LogType.LogToClientAndServer);
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                // Failures outside the per-version loop, such as the name lookup or reading
                // Versions, are wrapped with the file name.
                throw new ServerFileException(MessageFormat.DoFormat(ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), name), exception);
            }
        }

        #endregion

        #endregion

    }

}
