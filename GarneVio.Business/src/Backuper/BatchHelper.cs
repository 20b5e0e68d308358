/*
 * Helpers for backup batch work: finding a file's server metadata by name, building a
 * FileInformation record for a local file, and producing an encrypted, compressed checksum
 * payload. GetChecksumStream opens the data through GetChecksumFileStream, which uses the plugin's
 * own stream or a CustomStream built from ServiceSettingsEngine settings. It then hands that
 * stream to ChecksumCounter for 40960-byte block checksums, zips the serialized result and
 * encrypts it with a key derived from the configured account.
 */
namespace GarneVio.Business.Backuper
{
    using GarneVio.ZipLib;
    using Backuper.BackupEntities;
    using CheckSum;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Business.Common;
    using Cryptor;
    using Diagnostics.Interfaces;
    using Entities.Settings;
    using Interfaces;
    using KnownObjects;
    using GarneVio.KnownObjects.Framework;
    using System;
    using System.Threading;
    using ZipLib.Common;
    using Client.Shared.IO;
    using System.IO;

    internal class BatchHelper
    {
        /// <summary>
        /// Linear scan that returns the first entry whose Source.FileName equals fileName exactly,
        /// with a case-sensitive string comparison; a null array gives null.
        /// </summary>
        public static FileMetadata GetRemoteFile(FileMetadata[] serverFiles, string fileName)
        {
            if (serverFiles != null)
            {
                DiagnosticsService.Instance.ReportDiagnosticsInfo(
                    DiagnosticLevel.Verbose, 
                    new object[] { serverFiles.Length, fileName }, 
                    "Thread name: " + Thread.CurrentThread.Name);
                foreach (FileMetadata metadata in serverFiles)
                {
                    // A null slot ends the search with null, so a matching entry placed after it
                    // is never returned.
                    if (metadata == null)
                    {
                        return null;
                    }
                    if (metadata.Source.FileName != fileName)
                    {
                        continue;
                    }
                    return metadata;
                }
            }
            return null;
        }

        public static FileInformation GetFileInformation(CustomFileInfo file, BackupMemento information)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(
                DiagnosticLevel.Verbose,
                new object[] { file },
                "Thread name: " + Thread.CurrentThread.Name);
            FileInformation fileInformation = new FileInformation
            {
                Name = file.Name,
                Path = BackupPathController.GetFileServerPath(file.OriginalPath)
            };
            PluginData pluginData = file.PluginData;
            // IsNullOrWhiteSpace already covers the null test, so a blank prefix is ignored;
            // prefix P and server path X become P\X.
            if (((pluginData != null) && (pluginData.PluginPrefix != null)) && !string.IsNullOrWhiteSpace(pluginData.PluginPrefix))
            {
                fileInformation.Path = pluginData.PluginPrefix + @"\" + fileInformation.Path;
            }
            if (file.Exists)
            {
                fileInformation.Size = file.Length;
                fileInformation.dateChanged = file.LastWriteTimeUtc;
                fileInformation.dateCreated = file.CreationTimeUtc;
                return fileInformation;
            }
            // A missing file is marked by Size -1, and both dates take the current UTC time.
            fileInformation.Size = -1L;
            fileInformation.dateChanged = DateTime.Now.ToUniversalTime();
            fileInformation.dateCreated = DateTime.Now.ToUniversalTime();
            return fileInformation;
        }

        /// <summary>
        /// The subject is notified only when SkipInitialNotifications is false; the returned bytes
        /// are the zipped checksum list after EncryptBlock.
        /// </summary>
        public static byte[] GetChecksumStream(BackupMemento information, CustomFileInfo file, INotifier subject)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Verbose, new object[] { information, file },
                "Thread name: " + Thread.CurrentThread.Name);
            using (Stream localStream = GetChecksumFileStream(file, information.IsVssEnabled))
            {
                if (!information.SkipInitialNotifications)
                {
                    subject.Notify("indexing-file", information.CurrentFileBeingProcessed.Name);
                }
                // GetLocalCheckSums reads from position 0 and puts the stream position back before
                // returning.
                RemoteCheckSums localCheckSums = ChecksumCounter.GetLocalCheckSums(information, localStream, 40960);
                using (Stream checksumStream = new MemoryStream())
                using (Stream destStream = localCheckSums.GetMemoryStream())
                {
                    // TotalBytes is set to the length of the serialized checksum data, not to the
                    // length of the file.
                    information.CurrentFileBeingProcessed.TotalBytes = destStream.Length;
                    ZipHelper.ZipStream64(destStream, string.Empty, checksumStream, 5, 32768);
                    // The compressed output must be rewound before it is read into dest.
                    checksumStream.Seek(0, SeekOrigin.Begin);
                    byte[] key = SecretKeyService.GenerateSecretKeyBytes(Singleton<ServiceSettingsEngine>.Instance.Settings.Account, EncryptionTypeDefinition.Account);
                    // The returned instance is not kept; the static EncryptBlock call runs after
                    // this setup with the account key.
                    BackupCryptography.GetInstance(information, key);
                    byte[] dest = new byte[checksumStream.Length];
                    checksumStream.Read(dest, 0, dest.Length);
                    return BackupCryptography.EncryptBlock(dest, true);
                }
            }
        }

        /// <summary>
        /// Files with plugin data are read from the plugin's input stream; other files open through
        /// CustomStream, using the privilege, temp directory and VSS settings.
        /// </summary>
        private static Stream GetChecksumFileStream(CustomFileInfo file, bool useVSS)
        {
            return ((file.PluginData == null)
                ? new CustomStream(file.FullName, CustomStreamMode.Backup,
                    Singleton<ServiceSettingsEngine>.Instance.Settings.UsePrivileges,
                    useVSS, Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath).FileStream
                : file.PluginData.GetDataInputStream());
        }
    }
}
