/*
 * Wraps a zip archive on disk. Creating the wrapper replaces any existing file with a new, empty
 * archive. Each write turns the target path into a chain of zipped folders, creates the missing
 * ones and moves a file item into the last folder. Data comes either from a ready stream or from
 * an IArchiveWriter. CustomMemoryFile calls that writer with the entry's output stream while the
 * archive is being updated.
 */
namespace GarneVio.Business.Backuper.LocalTransfer
{
    using System;
    using System.IO;
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Client.Shared.IO;
    using GarneVio.Business.Common;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Entities.Settings;
    using GarneVio.KnownObjects.Framework;
    using GarneVio.Plugins;
    using Xceed.Compression;
    using Xceed.FileSystem;
    using Xceed.Zip;

    public class CustomZipArchive
    {
        private string archivePath;

        private DiskFile zipFile;

        /// <summary>
        /// the target zip archive.
        /// </summary>
        private ZipArchive zipArchive;

        public CustomZipArchive(string archivePath)
        {
            this.archivePath = archivePath;
            this.zipFile = this.CreateDiskFile(archivePath);
            this.zipArchive = new ZipArchive(this.zipFile);
        }

        /// <summary>
        /// Writes the specified data to the archive file.
        /// </summary>
        /// <param name="filePath">The name.</param>
        /// <param name="stream">The data.</param>
        public void WriteFileToArchive(string filePath, Stream stream)
        {
            string fileName;
            
            // Only the last path segment names the entry; the directory part decides which folder
            // it goes in.
            fileName = new FileInfo(filePath).Name;

            ZippedFolder zippedFolder = this.CreateSubFolders(filePath);
            
            // Rewinding needs a seekable stream; setting Position on one that cannot seek throws.
            stream.Position = 0;
            StreamFile streamFile = new StreamFile(stream, fileName);
            streamFile.MoveTo(zippedFolder, true);
        }

        public void WriteFileToArchive(string filePath, IArchiveWriter writer)
        {
            ZippedFolder zippedFolder = this.CreateSubFolders(filePath);
            string fileName = new FileInfo(filePath).Name;
            CustomMemoryFile customMemoryFile = new CustomMemoryFile(fileName, writer);
            
            // The memory file must exist before the move, since its copy step throws when Exists
            // is false.
            customMemoryFile.Create();
            try
            {
                // The move, and with it the writer's whole read-encrypt-write loop, runs inside
                // one update; EndUpdate in finally closes it even when the writer throws, as on
                // cancellation.
                this.zipArchive.BeginUpdate();
                // false makes an entry with the same name throw ItemAlreadyExistsException instead
                // of being replaced.
                customMemoryFile.MoveTo(zippedFolder, false);
            }
            finally
            {
                this.zipArchive.EndUpdate();
            }
        }

        /// <summary>
        /// Creates the sub folders.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The zip archive instance.</returns>
        private ZippedFolder CreateSubFolders(string path)
        {
            // Only the directory part is used, made relative to the archive path. A relative
            // directory of User\PC\Docs walks User, PC and then Docs from the archive root,
            // creating each folder that does not exist yet.
            path = new FileInfo(path).DirectoryName;
            path = FileSystemHelper.GetRelativePath(this.archivePath, path);
            String[] comp = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            ZippedFolder currFolder = this.zipArchive;
            foreach (String folder in comp)
            {
                if (!this.IsContainSubFolder(currFolder, folder))
                {
					currFolder.CreateFolder(folder);
                }
                currFolder = (ZippedFolder)currFolder.GetFolder(folder);
            }

            return currFolder;
        }

        /// <summary>
        /// Determines whether the specified directory contains sub folder.
        /// </summary>
        /// <param name="currentFolder">The folder to look in.</param>
        /// <param name="folder">The name of the sub folder.</param>
        /// <returns>True if the sub folder exists.</returns>
        private bool IsContainSubFolder(AbstractFolder currentFolder, string folder)
        {
			var folderToCheck = currentFolder.GetFolder(folder);
            return folderToCheck.Exists;
        }

        /// <summary>
        /// Generates the zip archive instance.
        /// </summary>
        /// <param name="archivePath">The path of the target zip archive.</param>
        /// <returns>The zip archive instance.</returns>
        private DiskFile CreateDiskFile(string archivePath)
        {
			Xceed.Compression.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
            Xceed.Zip.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY"; 
            DiskFile zipFile = new DiskFile(archivePath);
            // An existing file at the path is deleted, so every archive starts empty.
            if (zipFile.Exists)
            {
                zipFile.Delete();
            }

            zipFile.Create();
            return zipFile;
        }
    }

    /// <summary>
    /// Lets a lambda serve as IArchiveWriter; Write passes the entry stream and the session
    /// straight to it.
    /// </summary>
    public class ArchiveWriterAddaper : IArchiveWriter
    {
        public ArchiveWriterAddaper(ArchiveWriterHandler handler)
        {
            this.handler = handler;
        }

        private ArchiveWriterHandler handler;

        public delegate void ArchiveWriterHandler(Stream stream, Xceed.FileSystem.FileSystemEventsSession session);

        public void Write(Stream stream, FileSystemEventsSession session)
        {
            handler.Invoke(stream, session);
        }
    }
}
