/*
 * Reads one backup folder's "Files.bin" and groups its records by original file name into lists of
 * LocalFileVersion. Checksum and pending records are left out. Versions are numbered 1, 2, 3 and
 * so on in the order they appear in the file. Each version that is neither a source file nor a
 * full plugin file is linked to the nearest earlier version that is one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarneVio.Business.Backuper.LocalTransfer.Metadata;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class MetadataReaderUniversal
    {
        private readonly string metadataDirectory;
        private readonly string virtualPathPrefix;

        public MetadataReaderUniversal(string metadataDirectory, string destination, string accountUserName)
        {
            var accountRoot = Path.Combine(destination, accountUserName);
            var directoryInfo = new DirectoryInfo(metadataDirectory);
            virtualPathPrefix = directoryInfo.FullName.Substring(accountRoot.Length);
            this.metadataDirectory = metadataDirectory;
        }

        public Dictionary<string, List<LocalFileVersion>> ReadMetadata()
        {
            var metadataFullFilePath = Path.Combine(metadataDirectory, "Files.bin");
            var result = new Dictionary<string, List<LocalFileVersion>>();
            // A folder with no metadata file yields an empty dictionary.
            if (File.Exists(metadataFullFilePath))
            {
                MetadataList metadataList;
                using (var mm = new MetadataManager(metadataDirectory))
                {
                    metadataList = mm.ReadMetadata();
                }

                foreach (var metadataInfo in metadataList)
                {
                    this.AddToResult(metadataInfo, result);
                }
            }

            return result;
        }

        private void AddToResult(MetadataInfo metadataInfo, Dictionary<string, List<LocalFileVersion>> list)
        {
            // Checksum entries and pending entries never appear in the result.
            if (metadataInfo.FileType == FileVersionType.CheckSum) return;
            if (metadataInfo.IsPending) return;

            var localFileVersion = this.ConvertToLocalFileVersion(metadataInfo);
            // The dictionary key is derived from the composed Name, which has the same
            // "name.version.type" shape as MetadataInfo.FullName.
            var name = LocalBackupHelpers.GetOriginalFileNameFromName(localFileVersion.Name);
            AddToResult(name, localFileVersion, list);
        }

        private LocalFileVersion ConvertToLocalFileVersion(MetadataInfo metadataInfo)
        {
            // isPending is always false here because pending records were already skipped.
            var localFileVersion = new LocalFileVersion
                {
                    ClientVersion = metadataInfo.ClientVersion,
                    Compressed = metadataInfo.Compressed ? 1 : 0,
                    CompressionLevel = metadataInfo.CompressionLevel,
                    CompressionType = metadataInfo.CompressionType,
                    dateChanged = metadataInfo.ModificationDate,
                    dateCreated = metadataInfo.CreationDate,
                    EncryptionType = metadataInfo.EncryptionType,
                    fullName = string.Format("{0}\\{1}", virtualPathPrefix, metadataInfo.ClientFileName),
                    isPending = false,
                    KeyUsed = metadataInfo.KeyUsed ? 1 : 0,
                    Name = string.Format("{0}.{1}.{2}", metadataInfo.ClientFileName, metadataInfo.Version, FileVersionTypeConverter.FileVersionTypeToString(metadataInfo.FileType)),
                    fileID = metadataInfo.FileId.ToString(),
                    Size = metadataInfo.Size,
                    RetentionValue = metadataInfo.RetentionValue
                };
            return localFileVersion;
        }

        private static void AddToResult(string fileName, LocalFileVersion file, Dictionary<string, List<LocalFileVersion>> list)
        {
            if (list.ContainsKey(fileName))
            {
                var currentFileVersions = list[fileName];
                // The version number is the entry's position within its group, counting from 1. It
                // follows file order, not the stored Version field.
                file.versionNumber = currentFileVersions.Count + 1;
                if (!(file.Name.EndsWith(BackupFileTypeConstants.SOURCE_FILE_EXT) || file.Name.EndsWith(BackupFileTypeConstants.PLUGIN_FULL_FILE_EXT)))
                {
                    // Scans backwards for the latest source or full version. For example, in
                    // [source, patch] a new patch links to index 0. If no such version exists,
                    // sourceVersionOfPatch stays unset.
                    for (var i = currentFileVersions.Count; i > 0; i--)
                    {
                        var fileInfoName = currentFileVersions[i - 1].Name;
                        if (fileInfoName.EndsWith(BackupFileTypeConstants.SOURCE_FILE_EXT) || fileInfoName.EndsWith(BackupFileTypeConstants.PLUGIN_FULL_FILE_EXT))
                        {
                            file.sourceVersionOfPatch = currentFileVersions[i - 1];
                            break;
                        }
                    }
                }
                currentFileVersions.Add(file);
            }
            else
            {
                file.versionNumber = 1;
                List<LocalFileVersion> newList = new List<LocalFileVersion> { file };
                list.Add(fileName, newList);
            }
        }
    }
}
