/*
 * Moves one folder into a new split zip archive and returns the paths of items deleted along the
 * way. Caller handlers for ByteProgression and ItemException are forwarded to the Xceed events
 * object. A private handler on the same event adds its deletions to skippedSubFolders. That list
 * is cleared at the start of each run and returned as the same instance. Dispose only drops the
 * stored paths and handlers.
 */
namespace GarneVio.ZipLib.Common
{
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.ZipLib;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Xceed.Compression;
    using Xceed.FileSystem;
    using Xceed.Zip;

    public class ZipFolderManager : IDisposable
    {
        public event ByteProgressionEventHandler ByteProgression;

        public event ItemExceptionEventHandler ItemException;

        private readonly List<string> skippedSubFolders = new List<string>();

        public ZipFolderManager(string zipFileName, string folderName, string tempFolder)
        {
            this.ZipFileName = zipFileName;
            this.FolderName = folderName;
            this.TempFolder = tempFolder;
        }

        private string ZipFileName { get; set; }

        private string FolderName { get; set; }

        private string TempFolder { get; set; }

        public List<string> CreateArchiveAndDeleteFoldersOnError()
        {
            this.skippedSubFolders.Clear();
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
            ZipEvents fileSystemEvents = new ZipEvents();
            fileSystemEvents.ByteProgression += this.ByteProgression;
            fileSystemEvents.ItemException += this.ItemException;
            fileSystemEvents.ItemException += new ItemExceptionEventHandler(this.ZipEventsItemException);
            DiskFile file = new DiskFile(ZipHelper.CreateUniqueFileName(this.ZipFileName));
            Xceed.Zip.ZipArchive writeArchive = new Xceed.Zip.ZipArchive(fileSystemEvents, "zip archive", file);
            writeArchive.TempFolder = new DiskFolder(this.TempFolder);
            writeArchive.DefaultCompressionLevel = Xceed.Compression.CompressionLevel.None;
            writeArchive.DefaultCompressionMethod = Xceed.Compression.CompressionMethod.Deflated64;
            // 0x60000000 bytes is 1,536 MiB per split part. With NoCompression the folder's files
            // are stored unchanged, in parts named by file extension.
            writeArchive.SplitSize = 0x60000000L;
            writeArchive.SplitNameFormat = Xceed.Zip.SplitNameFormat.FileExtension;
            writeArchive.BeginUpdate();
            DiskFolder folder = new DiskFolder(this.FolderName);
            bool moved = false;
            // Each failed MoveTo is logged and the whole move of the same folder is tried again.
            // The loop ends when one attempt completes, or rethrows when a failed attempt deleted
            // nothing; items deleted by the exception handler are absent from the next attempt.
            try
            {
                while (!moved)
                {
                    int skippedBefore = this.skippedSubFolders.Count;
                    try
                    {
                        folder.MoveTo(fileSystemEvents, "archiving", writeArchive, true);
                        moved = true;
                    }
                    catch (Exception ex)
                    {
                        DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[0], "Error occurred, when creatong zip zrchive", ex.Message, ex.StackTrace);
                        if (this.skippedSubFolders.Count == skippedBefore)
                        {
                            throw;
                        }
                    }
                }
            }
            finally
            {
                writeArchive.EndUpdate();
            }
            return this.skippedSubFolders;
        }

        /// <summary>
        /// Treats the sender's string form as a directory path and deletes it recursively from disk
        /// before recording it. It runs alongside any caller handler attached to ItemException.
        /// </summary>
        private void ZipEventsItemException(object sender, ItemExceptionEventArgs e)
        {
            string folderPath = sender.ToString();
            Directory.Delete(folderPath, true);
            this.skippedSubFolders.Add(folderPath);
        }

        public void Dispose()
        {
            this.ZipFileName = null;
            this.FolderName = null;
            this.TempFolder = null;
            this.ByteProgression = null;
            this.ItemException = null;
        }
    }
}
