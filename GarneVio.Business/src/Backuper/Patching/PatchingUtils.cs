/*
 * Rebuilds a file from a source version and a patch, and derives the related checksum, index and
 * source versions. ApplyPatch first copies the source into a temp file, decompressing it when
 * needed. It then deletes the original and hands the temp path back through sourceFile. Next it
 * walks the patch header in order. For each block it appends to the output either a range copied
 * from the temp source or the decompressed block read by PatchReader.
 */
namespace GarneVio.Business.Backuper.Patching
{
    using GarneVio.ZipLib;
    using System;
    using System.IO;
    using GarneVio.Business.Backuper.Service;
    using GarneVio.Business.Backuper.Versioning;
    using GarneVio.Client.Shared.IO;
    using GarneVio.Client.Shared.SystemCore.Win32;
    using GarneVio.GarneVioWebService.GarneVioServiceReference;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Service.Communication;
    using GarneVio.ZipLib.Common;

    public static class PatchingUtils
    {
        /// <summary>
        /// Scans the version list from the end and takes the first entry whose store type carries
        /// the CheckSum flag. It then rewrites that entry's fullName in place to the checksum form.
        /// Returns null when no entry qualifies, including when the list is empty.
        /// </summary>
        public static FileVersion GetCheckSumFileVersion(FileInformation fileInfo, string computerName)
        {
            FileVersion cFileVersion = null;
            var fileList = RetryProcessHelper.GetFileObject(fileInfo, computerName);

            var i = fileList.Length;
            while (i-- > 0)
            {
                var storeType = FileVersioningHelper.GetFileStoreType(fileList[i].fullName);
                if ((storeType & BackupFileStoreType.CheckSum) <= 0) continue;
                cFileVersion = fileList[i];
                break;
            }
            if (cFileVersion != null)
            {
                cFileVersion = fileList[i];
                cFileVersion.fullName = FileVersioningHelper.GetUsualFileName(cFileVersion.fullName);
                cFileVersion.fullName = FileVersioningHelper.GetSpecialFileName(cFileVersion.fullName, BackupFileStoreType.CheckSum);
            }
            return cFileVersion;
        }

        /// <summary>
        /// Copies only the listed fields into a new object so the patch version stays untouched;
        /// other fields, such as ClientVersion, keep their defaults. The name is then converted to
        /// the index form.
        /// </summary>
        public static FileVersion GetIndexFileVersion(FileVersion patchVersion)
        {
            var cFileVersion =
                new FileVersion()
                {
                    dateChanged = patchVersion.dateChanged,
                    dateCreated = patchVersion.dateCreated,
                    isPending = patchVersion.isPending,
                    Size = patchVersion.Size,
                    Name = patchVersion.Name,
                    KeyUsed = patchVersion.KeyUsed,
                    Path = patchVersion.Path,
                    SizeOnServer = patchVersion.SizeOnServer,
                    versionNumber = patchVersion.versionNumber,
                    fullName = patchVersion.fullName
                };
            cFileVersion.fullName = FileVersioningHelper.GetUsualFileName(cFileVersion.fullName);
            cFileVersion.fullName = FileVersioningHelper.GetSpecialFileName(cFileVersion.fullName, BackupFileStoreType.Index);
            return cFileVersion;
        }

        public static FileVersion GetSourceFileVersion(FileVersion patchFileVersion)
        {
            return CommunicationService.Service.GetSourceVersion(patchFileVersion);
        }

        public static void ApplyPatch(ref string sourceFile, PatchFile patch, Stream outputStream, bool sourceCompressed, string sourceCompressionClientVersion, long sourceFileSize)
        {
            patch.LoadHeader(sourceCompressionClientVersion);
            if (!Directory.Exists(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath))
            {
                Directory.CreateDirectory(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath);
            }

            var tempSource = BackupHelper.GetTemporaryFileName();
            var tempSourcePath = Win32Helper.MapPath(Singleton<ServiceSettingsEngine>.Instance.Settings.TempDirectoryPath, tempSource);

            using (var fs = new FileStream(tempSourcePath, FileMode.Create, FileAccess.ReadWrite))
            {
                using (var fso = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
                {
                    if (sourceCompressed)
                    {
                        ZipHelper.UnzipStream64(fso, fs, sourceCompressionClientVersion, sourceFileSize);
                    }
                    else
                    {
                        Streaming.CopyStream(fso, fs, BackupService.Instance.GetBlockSizeByte());
                    }
                }
                // The original source is deleted and the caller's variable now points at the temp
                // copy, which the caller owns from here on.
                File.Delete(sourceFile);
                sourceFile = tempSourcePath;
                fs.Flush();

                // Rewinds after the copy so the patch pass can read the temp source from its
                // start.
                fs.Position = 0;
                using (var pr = new PatchReader(patch))
                {
                    foreach (PatchBlock patchBlock in patch.Header)
                    {
                        // Seeking to the end before each block keeps every block appended after
                        // the previous one, wherever the last copy left the position.
                        outputStream.Seek(0, SeekOrigin.End);
                        if (patchBlock.skipped)
                        {
                            // Source blocks are numbered from 1 in 40960-byte steps. For example,
                            // SourceBlockNumber 3 starts at offset 81920, and BlockSize bytes are
                            // copied from there.
                            var i = (patchBlock.SourceBlockNumber - 1) * 40960L;
                            fs.Seek(i, SeekOrigin.Begin);
                            Streaming.CopyStreamData(fs, outputStream, i, outputStream.Position, patchBlock.BlockSize);
                        }
                        else
                        {
                            var blockData = pr.ReadBlock(patchBlock);
                            outputStream.Write(blockData, 0, blockData.Length);
                        }
                        outputStream.Flush();
                    }
                }
            }
        }
    }
}
