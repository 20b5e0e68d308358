/*
 * Resource types for Exchange items on the server. ServerExchangeServers is a Resources collection
 * whose indexers are typed to ServerExchangeServer, which adds nothing beyond a name.
 * ServerExchangeStore behaves like a plain server file: its computer and directory come from Name,
 * its versions are fetched lazily, and Delete sends a retention delete for its FileName and
 * Directory pair.
 */
using System;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ServerExchangeServers : Resources
    {
        public ServerExchangeServer this[int index]
        {
            // Casts the base item, so a non-null item of another type throws InvalidCastException.
            get { return (ServerExchangeServer)base[index]; }
        }

        public ServerExchangeServer this[string name]
        {
            // Looks the item up by name through the base collection and casts it the same way.
            get { return (ServerExchangeServer)base[name]; }
        }

        public readonly ServerExchangeStorageGroup ExchangeServerStorageGroup;
    }

    [Serializable]
    public class ServerExchangeServer : Resource
    {

        public ServerExchangeServer(String name)
            : base(name)
        {
        }
    }

    [Serializable]
    public class ServerExchangeStore : Resource
    {
        private Int64 size;
        private GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion[] versions;

        /// <summary>
        /// versions may be null, in which case the Versions getter fetches them.
        /// </summary>
        public ServerExchangeStore(String name, Int64 size,
            GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion[] versions)
            : base(name)
        {
            this.size = size;
            this.versions = versions;
        }

        /// <summary>
        /// Failures are logged to the client and the event log and give null.
        /// </summary>
        protected GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion[] GetVersions()
        {
            try
            {
                return GarneVio.Service.Communication.RetryProcessHelper.GetFileObject(
                    new GarneVio.GarneVioWebService.GarneVioServiceReference.FileInformation
                    {
                        Name = FileName,
                        Path = Directory
                    }, this.Computer);
            }
            catch (System.Exception exception)
            {
                GarneVio.Logging.EventLogWriter.WriteError(GarneVio.Client.Shared.Text.MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("VERSION_DOWNLOAD_FAILED"), Name),
                                exception, GarneVio.KnownObjects.LogAction.RestoringFiles, GarneVio.KnownObjects.LogType.LogToClientAndEventLog);
            }
            return null;
        }

        /// <summary>
        /// Sends a retention delete with no server-version check.
        /// </summary>
        public override void Delete(GarneVio.GarneVioWebService.GarneVioServiceReference.DeleteCriteria criteria)
        {
            try
            {
                GarneVio.Service.Communication.CommunicationService.Service.
                    RetentionDeleteFile(new GarneVio.GarneVioWebService.GarneVioServiceReference.FileInformation
                    {
                        Name = FileName,
                        Path = Directory
                    }, this.Computer, criteria);
            }
            catch (System.Exception exception)
            {
                // Unlike ServerFile.Delete, this match uses IndexOf's default culture-sensitive,
                // case-sensitive comparison.
                if (exception.Message.IndexOf("BAWS009004") >= 0)
                {
                    GarneVio.Client.Shared.SystemCore.MessageDialogs.ShowInformationMessage(GarneVio.Resources.ResourceStrings.GetString("CANNOT_DELETE_SOURCEFILE"));
                }
                else
                {
                    GarneVio.Logging.EventLogWriter.WriteError(GarneVio.Client.Shared.Text.MessageFormat.DoFormat(GarneVio.Resources.ResourceStrings.GetString("DELETE_SERVER_FILE_FAILED"), Name),
                                exception, GarneVio.KnownObjects.LogAction.RestoringFiles, GarneVio.KnownObjects.LogType.LogToClient);
                }
            }
        }

        /// <summary>
        /// Passes the versions field rather than the property, so cloning never triggers a fetch.
        /// </summary>
        public override Resource Clone()
        {
            return new ServerExchangeStore(Name, Size, versions);
        }

        public Int64 Size
        {
            get { return size; }
            set { size = value; }
        }

        public String FileName
        {
            get { return System.IO.Path.GetFileName(Name); }
        }

        /// <summary>
        /// Returns the directory part of Name without the computer. "PC1\Data\store.edb" gives
        /// "PC1\Data", whose first separator at 3 leaves "\Data". A directory part without a
        /// separator, as in "PC1\store.edb", gives an empty string.
        /// </summary>
        public String Directory
        {
            get
            {
                string fileDirectory = System.IO.Path.GetDirectoryName(Name);
                int fileDelimiterPosition = fileDirectory.IndexOf(System.IO.Path.DirectorySeparatorChar);
                fileDirectory = fileDelimiterPosition < 0 ? string.Empty : fileDirectory.Substring(fileDelimiterPosition);
                return fileDirectory;
            }
        }

        public String Computer
        {
            // Throws ArgumentOutOfRangeException when Name has no separator.
            get { return Name.Substring(0, Name.IndexOf(System.IO.Path.DirectorySeparatorChar)); }
        }

        public GarneVio.GarneVioWebService.GarneVioServiceReference.FileVersion[] Versions
        {
            // A null fetch result is not kept, so each read retries the server.
            get { return versions ?? (versions = GetVersions()); }
        }
    }
}
