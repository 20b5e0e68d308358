/*
 * Reads a local backup laid out under LocalBackupRootPath\UserName\ComputerName through the
 * IStorage interface. Folder and file listings come straight from that directory tree. File
 * versions come from the metadata BackupHelper.ReadMetadata returns for a folder, filtered to one
 * file name. For content, the caller-supplied FileRestoreMethod is invoked with the version, its
 * folder, the root and TempFolder, and TempFolder\fileName is returned. GetFileVersionContent
 * first unzips the version's fileID from LocalBackupFullName when that archive exists. Versions
 * are numbered from 1 in metadata order, -1 means the last one, and every delete member throws
 * NotSupportedException.
 */
using GarneVio.ZipLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.ZipLib.Common;
using Alphaleonis.Win32.Filesystem;

namespace GarneVio.Business.Backuper
{
    public class LocalStorage : IStorage
    {
        public LocalStorage(string computerName, string userName, string localBackupRootPath, string localBackupFullName, string tempFolder, Action<LocalFileVersion, string, string, string> fileRestoreMethod)
        {
            ComputerName = computerName;
            UserName = userName;
            LocalBackupRootPath = localBackupRootPath;
            LocalBackupFullName = localBackupFullName;
            TempFolder = tempFolder;
            FileRestoreMethod = fileRestoreMethod;
        }

        public string UserName { get; private set; }

        public string LocalBackupRootPath { get; private set; }

        private Action<LocalFileVersion, string, string, string> FileRestoreMethod { get; set; }

        private string TempFolder { get; set; }

        private string LocalBackupFullName { get; set; }

        private string FinalLocalBackupRootPath
        {
            get
            {
                return Path.Combine(LocalBackupRootPath, Path.Combine(UserName, ComputerName));
            }
        }

        public string ComputerName { get; private set; }

        /// <summary>
        /// Null when the file has no versions; otherwise the latest version's RetentionValue.
        /// </summary>
        public int? GetRetentionValue(string filePath, string fileName)
        {
            var fileVersion = GetFileVersion<LocalFileVersion>(filePath, fileName);
            return fileVersion != null ? fileVersion.RetentionValue : null;
        }

        /// <summary>
        /// Returns bare names, not full paths, of the subfolders of path, which is taken relative
        /// to the user and computer folder.
        /// </summary>
        public IList<string> GetDirectories(string path)
        {
            var directoryInfo = new DirectoryInfo(Path.Combine(FinalLocalBackupRootPath, path));
            var directories = directoryInfo.GetDirectories();
            return directories.Select(directoryInfo1 => directoryInfo1.Name).ToList();
        }

        public IList<string> GetFiles(string path)
        {
            var directoryInfo = new DirectoryInfo(Path.Combine(FinalLocalBackupRootPath, path));
            var fileInfos = directoryInfo.GetFiles();
            return fileInfos.Select(fileInfo => fileInfo.Name).ToList();
        }

        public string DownloadFile(string filePath, string fileName, int version = -1)
        {
            var fileVersion = GetFileVersion<LocalFileVersion>(filePath, fileName, version);
            return fileVersion == null ? null : DownloadFile(filePath, fileName, fileVersion);
        }

        /// <summary>
        /// When the archive file exists, the chosen version's fileID entry is extracted before the
        /// restore. The text is read with Encoding.Unicode unless another encoding is given.
        /// </summary>
        public string GetFileVersionContent(string filePath, string fileName, int version = -1, Encoding encoding = null)
        {
            var fileVersion = GetFileVersion<LocalFileVersion>(filePath, fileName, version);
            if (fileVersion == null)
            {
                return null;
            }
            if (LocalBackupFullName != null && File.Exists(LocalBackupFullName))
            {
                ZipHelper.UnzipLocalBackupFile(LocalBackupFullName, LocalBackupRootPath,
                    Path.Combine(Path.Combine(Path.Combine(UserName, ComputerName), filePath), fileVersion.fileID),
                    TempFolder);
            }
            var downloadFile = DownloadFile(filePath, fileName, fileVersion);
            if (downloadFile == null)
            {
                return null;
            }
            return File.ReadAllText(downloadFile, encoding ?? Encoding.Unicode);
        }

        /// <summary>
        /// Keys run from 1 to the version count, matching the numbering GetFileVersion uses. Every
        /// version yields the same returned path TempFolder\fileName, so each is read right after
        /// its own restore call, before the next one.
        /// </summary>
        public Dictionary<int, string> GetAllFileVersionsContent(string filePath, string fileName, Encoding encoding = null)
        {
            var fileVersions = GetFileVersions<LocalFileVersion>(filePath, fileName);
            var fileContents = new Dictionary<int, string>(fileVersions.Count);

            for (int i = 1; i <= fileVersions.Count; i++)
            {
                fileContents.Add(i, File.ReadAllText(DownloadFile(filePath, fileName, fileVersions[i - 1]), encoding ?? Encoding.Unicode));
            }
            return fileContents;
        }

        /// <summary>
        /// Returns the versionNumber of the last matching version in metadata order, or -1 when no
        /// version is older than date.
        /// </summary>
        public int GetVersionBeforeDate(string filePath, string fileName, DateTime date)
        {
            var result = -1;
            var versions = GetVersionsBeforeDate(filePath, fileName, date);
            if (versions.Count > 0)
            {
                result = versions.Last();
            }
            return result;
        }

        /// <summary>
        /// Strictly earlier: a version changed exactly at date is left out.
        /// </summary>
        public IList<int> GetVersionsBeforeDate(string filePath, string fileName, DateTime date)
        {
            return GetFileVersions<LocalFileVersion>(filePath, fileName).Where(version => version.dateChanged < date).Select(version => version.versionNumber).ToList();
        }

        /// <summary>
        /// Metadata keys are matched to fileName ignoring case, and the versions of every matching
        /// key are joined in metadata order. Cast&lt;T&gt; throws InvalidCastException if an entry
        /// is not a T; callers here use LocalFileVersion.
        /// </summary>
        public IList<T> GetFileVersions<T>(string filePath, string fileName)
        {
            var cd = Path.Combine(FinalLocalBackupRootPath, filePath);
            var readMetadata = BackupHelper.ReadMetadata(cd, LocalBackupRootPath, UserName);
            List<FileVersion> fileVersions = new List<FileVersion>();

            foreach (var fileVersion in readMetadata.Where(fileVersion => fileVersion.Key.Equals(fileName, StringComparison.OrdinalIgnoreCase)))
            {
                fileVersions.AddRange(fileVersion.Value);
            }
            return fileVersions.Cast<T>().ToList();
        }

        /// <summary>
        /// A local backup keeps its versions: plug-ins delete only on the server.
        /// </summary>
        public void DeleteVersions(Dictionary<string, DateTime> toDelete)
        {
            throw new NotSupportedException();
        }

        public void DeleteFile(string filePath, string fileName, int version)
        {
            throw new NotSupportedException();
        }

        public void DeleteFolder(string path)
        {
            throw new NotSupportedException();
        }

        public void DeleteGarbage(string folderPath, Dictionary<string, List<DateTime>> mapFileToVersions)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// When FileRestoreMethod is null nothing is restored, but the TempFolder path is still
        /// returned.
        /// </summary>
        private string DownloadFile(string filePath, string fileName, LocalFileVersion fileVersion)
        {
            if (FileRestoreMethod != null)
            {
                FileRestoreMethod(fileVersion, Path.Combine(FinalLocalBackupRootPath, filePath), FinalLocalBackupRootPath, TempFolder);
            }
            return Path.Combine(TempFolder, fileName);
        }

        /// <summary>
        /// Version numbers are 1-based positions and -1 picks the last. With three versions, -1
        /// reads index 2 and 2 reads index 1. No versions gives default(T), which is null for class
        /// types.
        /// </summary>
        private T GetFileVersion<T>(string filePath, string fileName, int version = -1)
        {
            var fileVersions = GetFileVersions<T>(filePath, fileName);
            if (fileVersions.Count == 0)
            {
                return default(T);
            }
            return fileVersions[(version != -1 ? (version - 1) : (fileVersions.Count - 1))];
        }
    }
}
