/*
 * Implements IStorage on the backup server. Folders and file versions are read through
 * RetryProcessHelper for the given computer, content is fetched by the patching strategy into
 * temporary files, and deletions go through CommunicationService. A file's versions are addressed
 * by their version number, where -1 means the last version the server returns. Missing folders or
 * files read as empty lists or null rather than raising errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GarneVio.Business.Backuper.Stategies;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Plugins.Common.Interfaces;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper
{
    /// <summary>
    /// The backup server as the storage of the new-generation plug-ins; paths are server paths under the computer.
    /// </summary>
    public class RemoteStorage : IStorage
    {
        public RemoteStorage(string computerName, PatchingBackupStrategy strategy)
        {
            ComputerName = computerName;
            Strategy = strategy;
        }

        public string ComputerName { get; private set; }

        private PatchingBackupStrategy Strategy { get; set; }

        public int? GetRetentionValue(string filePath, string fileName)
        {
            // The name is matched without regard to case; a missing folder or file gives null
            // instead of a retention value.
            var file = Files(filePath).FirstOrDefault(f => f.fileName.Equals(fileName, StringComparison.OrdinalIgnoreCase));
            return file == null ? (int?)null : file.RetentionValue;
        }

        public IList<string> GetDirectories(string path)
        {
            var folder = RetryProcessHelper.GetFolderObject(path, ComputerName);
            // A missing folder or a missing subfolder list gives an empty list.
            return folder == null || folder.listOfSubDirs == null ? new List<string>() : folder.listOfSubDirs.ToList();
        }

        public IList<string> GetFiles(string path)
        {
            return Files(path).Select(f => f.fileName).ToList();
        }

        public string DownloadFile(string filePath, string fileName, int version = -1)
        {
            var fileVersion = GetVersion(filePath, fileName, version);
            // Returns the path of an unpacked temporary file that the caller owns and must delete,
            // or null when the version does not exist.
            return fileVersion == null ? null : Strategy.DownloadAndUnpackTemporaryFile(new RestoreFileState { FileVersion = fileVersion }, null);
        }

        public string GetFileVersionContent(string filePath, string fileName, int version = -1, Encoding encoding = null)
        {
            var file = DownloadFile(filePath, fileName, version);
            if (file == null)
            {
                return null;
            }

            // The text is read as UTF-16 (Encoding.Unicode) unless an encoding is given; the
            // temporary file is deleted even when reading fails.
            try
            {
                return System.IO.File.ReadAllText(file, encoding ?? Encoding.Unicode);
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }

        public Dictionary<int, string> GetAllFileVersionsContent(string filePath, string fileName, Encoding encoding = null)
        {
            // Each version triggers its own listing and download, so three versions cost four
            // version listings; repeated version numbers would make ToDictionary throw.
            return Versions(filePath, fileName).ToDictionary(v => v.versionNumber, v => GetFileVersionContent(filePath, fileName, v.versionNumber, encoding));
        }

        public int GetVersionBeforeDate(string filePath, string fileName, DateTime date)
        {
            var versions = GetVersionsBeforeDate(filePath, fileName, date);
            // Takes the last number in server order: versions 1, 2 and 3 dated earlier, in that
            // order, give 3; no earlier version gives -1.
            return versions.Count > 0 ? versions.Last() : -1;
        }

        public IList<int> GetVersionsBeforeDate(string filePath, string fileName, DateTime date)
        {
            // Strictly earlier: a version dated exactly at the given date is left out.
            return Versions(filePath, fileName).Where(v => v.dateChanged < date).Select(v => v.versionNumber).ToList();
        }

        /// <summary>
        /// Deletes the versions of each file (key: path with name) made before its date.
        /// </summary>
        public void DeleteVersions(Dictionary<string, DateTime> toDelete)
        {
            foreach (var item in toDelete)
            {
                // Each key is split into folder and name; versions dated exactly at the cut-off
                // are kept.
                foreach (var version in Versions(Path.GetDirectoryName(item.Key), Path.GetFileName(item.Key)).Where(v => v.dateChanged < item.Value))
                {
                    CommunicationService.Service.DeleteVersionEx(version, false);
                }
            }
        }

        public void DeleteFile(string filePath, string fileName, int version)
        {
            var fileVersion = GetVersion(filePath, fileName, version);
            if (fileVersion != null)
            {
                // A version that does not exist is ignored; -1 deletes the last version.
                CommunicationService.Service.DeleteVersionEx(fileVersion, false);
            }
        }

        public void DeleteFolder(string path)
        {
            var folder = RetryProcessHelper.GetFolderObject(path, ComputerName);
            if (folder != null)
            {
                CommunicationService.Service.DeleteFolder(folder, ComputerName);
            }
        }

        /// <summary>
        /// Deletes the files of the folder that the map does not name, and the versions of the named files made at other times.
        /// </summary>
        public void DeleteGarbage(string folderPath, Dictionary<string, List<DateTime>> mapFileToVersions)
        {
            foreach (var fileName in GetFiles(folderPath))
            {
                List<DateTime> keep;
                // A file absent from the map gets null and loses every version; a listed file
                // keeps only the versions whose date equals one in its list.
                mapFileToVersions.TryGetValue(fileName, out keep);
                foreach (var version in Versions(folderPath, fileName).Where(v => keep == null || !keep.Contains(v.dateChanged)))
                {
                    CommunicationService.Service.DeleteVersionEx(version, false);
                }
            }
        }

        public IList<T> GetFileVersions<T>(string filePath, string fileName)
        {
            // Cast<T> needs T to be FileVersion or a type it converts to by reference, or
            // enumeration throws InvalidCastException.
            return Versions(filePath, fileName).Cast<T>().ToList();
        }

        private IEnumerable<RemoteMapFile> Files(string path)
        {
            var folder = RetryProcessHelper.GetFolderObject(path, ComputerName);
            return folder == null || folder.objFolderFiles == null ? new RemoteMapFile[0] : folder.objFolderFiles;
        }

        private FileVersion[] Versions(string filePath, string fileName)
        {
            // A null answer from the server becomes an empty array.
            return RetryProcessHelper.GetFileObject(new FileInformation { Name = fileName, Path = filePath }, ComputerName) ?? new FileVersion[0];
        }

        private FileVersion GetVersion(string filePath, string fileName, int version)
        {
            var versions = Versions(filePath, fileName);
            return version == -1 ? versions.LastOrDefault() : versions.FirstOrDefault(v => v.versionNumber == version);
        }
    }
}
