/*
 * Models a system-state backup file held on a server, addressed by a Name path whose first segment
 * is the computer. FileName, Directory and Computer split that path into the pieces the service
 * calls expect. Versions may come from the constructor or be loaded from the service on first
 * access. Delete requests retention deletion and reports errors rather than throwing them. The
 * structure matches ServerSQLDatabase, but errors are logged under the Systemstate log type.
 */
using System;
using System.IO;
using System.Text;

using GarneVio.Client.Shared.Text;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Common;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Service.Communication;

using GarneVio.Resources;

using GarneVio.GarneVioWebService.GarneVioServiceReference;



namespace GarneVio.Business.ResourceModel
{
    public class ServerSystemstate : Resource
    {
        /// <summary>
        /// Null until supplied by the constructor or loaded through Versions.
        /// </summary>
        private FileVersion[] versions;

        public ServerSystemstate(string name, long size, FileVersion[] versions)
            : base(name)
        {
            Size = size;
            this.versions = versions;
        }

        protected FileVersion[] GetVersions()
        {
            try
            {
                // On failure the error is logged and null is returned, so the lazy load in
                // Versions tries again next time.
                return RetryProcessHelper.GetFileObject(new FileInformation() { Name = FileName, Path = Directory }, Computer);
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("VERSION_DOWNLOAD_FAILED"), Name), ex, LogAction.Delete, LogType.Systemstate);
            }
            return null;
        }

        public override void Delete(DeleteCriteria criteria)
        {
            try
            {
                CommunicationService.Service.RetentionDeleteFile(new FileInformation() { Name = FileName, Path = Directory }, Computer, criteria);
            }
            catch (Exception ex)
            {
                // This one service error code is shown to the user as information; all other
                // errors are logged.
                if (ex.Message.IndexOf("BAWS009004") >= 0)
                {
                    MessageDialogs.ShowInformationMessage(GarneVio.Resources.ResourceStrings.GetString("CANNOT_DELETE_SOURCEFILE"));
                }
                else
                {
                    EventLogWriter.WriteError(MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), Name), ex, LogAction.Delete, LogType.Systemstate);
                }
            }
        }

        public override Resource Clone()
        {
            // The copy gets the versions through Versions, which can trigger a service fetch
            // first.
            return new ServerSystemstate(Name, Size, Versions);
        }

        public long Size
        {
            get;
            set;
        }
        public string FileName
        {
            get { return Path.GetFileName(Name); }
        }
        public string Directory
        {
            get
            {
                // On Windows, Name "HOST\State\ss.bkf" gives "HOST\State" and then "\State".
                // "HOST\ss.bkf" gives an empty string.
                string dir = Path.GetDirectoryName(Name);
                int i = dir.IndexOf(Path.DirectorySeparatorChar);
                dir = i < 0 ? string.Empty : dir.Substring(i);
                return dir;
            }
        }
        public string Computer
        {
            // Requires a separator in Name; without one, Substring gets -1 and throws.
            get { return Name.Substring(0, Name.IndexOf(Path.DirectorySeparatorChar)); }
        }

        public FileVersion[] Versions
        {
            get { return versions ?? (versions = GetVersions()); }
        }
    }
}
