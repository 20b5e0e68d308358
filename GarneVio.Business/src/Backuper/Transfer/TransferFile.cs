/*
 * Pairs a local file's information with its server metadata and decides whether the two copies
 * match. A match needs equal size, plus creation and modification dates that both equal the
 * server's. The dates may be compared either in UTC or in local time, so a server that stored
 * either form is accepted. Exchange database files are never reported as identical.
 */
using System;
using GarneVio.Business.Backuper.Common;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Logging;

namespace GarneVio.Business.Backuper.Transfer
{
	#region TransferFile

    public class TransferFile
    {
        public TransferFile(FileInformation localInfo, GarneVio.GarneVioWebService.GarneVioServiceReference.FileMetadata serverInfo)
        {
            this.LocalInfo = localInfo;
            this.ServerInfo = serverInfo;
        }

        /// <summary>
        /// Returns the server's Source metadata, the same record the comparison reads.
        /// </summary>
        public FileMetadataInfo LastVersion
        {
            get { return this.ServerInfo.Source; }
        }

        public FileInformation LocalInfo { get; set; }
        public GarneVio.GarneVioWebService.GarneVioServiceReference.FileMetadata ServerInfo { get; set; }

        /// <summary>
        /// Converts the local dates to both UTC and local time before comparing.
        /// </summary>
        public bool AreClientAndServerFilesIdentical
        {
            get { return AreParamsIdentical(this.ServerInfo, this.LocalInfo.Size, this.LocalInfo.Name, 
                this.LocalInfo.dateCreated.ToUniversalTime(), this.LocalInfo.dateChanged.ToUniversalTime(), 
                this.LocalInfo.dateCreated.ToLocalTime(), this.LocalInfo.dateChanged.ToLocalTime(), this.LocalInfo.Path); }
        }

        public static bool AreFilesIdentical(GarneVio.GarneVioWebService.GarneVioServiceReference.FileMetadata serverInfo, CustomFileInfo clientInformation)
        {
            return AreParamsIdentical(serverInfo, clientInformation.Length, clientInformation.Name,
                clientInformation.CreationTimeUtc, clientInformation.LastWriteTimeUtc, clientInformation.CreationTime, clientInformation.LastWriteTime, clientInformation.OriginalPath);
        }

        private static bool AreParamsIdentical(GarneVio.GarneVioWebService.GarneVioServiceReference.FileMetadata serverInfo,
            long clientFileSize, string clientFileName, DateTime clientFileDateCreatedUtc, DateTime clientFileDateChangedUtc, 
            DateTime clientFileCreationTime, DateTime clientFileLastWriteTime, string path)
        {
            bool areIdentical = false;

            // Files whose path starts with "MSExchange" and whose name ends in ".edb" skip the
            // comparison and stay false, so they always count as changed. The name check ignores
            // case; the path check does not.
            bool isExchange = path.StartsWith("MSExchange") && clientFileName.ToLower().EndsWith(".edb");

            if(!isExchange)
            {
                try
                {
                    bool sameSizeOnDestination = serverInfo.Source.Size.Equals(clientFileSize);

                    bool sameDatesUtc = serverInfo.Source.CreationDate == clientFileDateCreatedUtc
                                        && serverInfo.Source.ModificatinDate == clientFileDateChangedUtc;
                    bool sameDatesLocal = serverInfo.Source.CreationDate == clientFileCreationTime
                                          && serverInfo.Source.ModificatinDate == clientFileLastWriteTime;

                    // Each form must match as a pair. With equal sizes, a server creation date
                    // equal to the local creation time but a modification date equal only to the
                    // UTC write time gives false.
                    areIdentical = sameSizeOnDestination && (sameDatesUtc || sameDatesLocal);
                }
                catch(Exception ex)
                {
                    // Any failure while reading the server metadata, such as a missing Source, is
                    // logged and counts as not identical.
                    EventLogWriter.WriteError(ex);
                    areIdentical = false;
                }
            }

            return areIdentical;
        }
    }

	#endregion
}
