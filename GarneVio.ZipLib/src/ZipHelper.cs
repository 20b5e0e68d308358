/*
 * Wraps the Xceed libraries for Deflated64 compression of streams and byte arrays, and for
 * building and reading zip archives on disk. Each entry point sets the Xceed license keys before
 * it touches the library. Progress goes to the shared Subject notifier under the key
 * "zipping-progress". Stream copies report the inner stream position. Archive operations go
 * through OnByteProgression, which adds the static zipFilesProgressionOffset so that multi-file
 * runs report one cumulative count.
 */
namespace GarneVio.ZipLib
{
    using GarneVio.Client.Shared.SystemCore.Win32;
    using GarneVio.Diagnostics.Interfaces;
    using GarneVio.Interfaces;
    using GarneVio.ZipLib.Common;
    using System;
    using System.Collections;
    using System.Reflection;
    using System.IO;
    using Xceed.Compression;
    using Xceed.FileSystem;
    using Xceed.Zip;
    using CI = GarneVio.Client.Shared.IO.Streaming;

    public class ZipHelper
    {
        /// <summary>
        /// Receives every progress notification sent from this class. It is taken from the
        /// streaming helper's notifier when the type initializes, and because it is a public static
        /// field, reassigning it redirects all notifications.
        /// </summary>
        public static INotifier Subject = CI.Subject;

        /// <summary>
        /// Bytes already moved by earlier files in the current ZipFiles64 run. It is static, so all
        /// callers share it, and OnByteProgression reads it.
        /// </summary>
        private static long zipFilesProgressionOffset = 0L;

        /// <summary>
        /// Compression level that callers pass for index files; ZipStream64 compresses at Normal.
        /// </summary>
        public const int CompressionLevelIndex = (int)CompressionLevel.Normal;

        /// <summary>
        /// Copies decompressed data in chunks sized to what is left, so the last read asks for no
        /// more than remains. When fileSize is above zero, the limit counts decompressed bytes
        /// read. Otherwise the limit is the compressed inner stream's length, checked against its
        /// position. Example: fileSize 100,000 with bufferSize 32,768 reads 32,768 three times and
        /// then 1,696. chunkSize then becomes 0, and the byte-wise drain runs before the method
        /// exits.
        /// </summary>
        private static void UnzipStream(CompressedStream inputStream, Stream outputStream, int bufferSize, long fileSize)
        {
            int bytesRead;
            long totalRead = 0L;
            long totalLength = (fileSize > 0L) ? fileSize : inputStream.InnerStream.Length;
            long chunkSize = totalLength;
            if (chunkSize > bufferSize)
            {
                chunkSize = bufferSize;
            }
            byte[] buffer = new byte[chunkSize];
            while (true)
            {
                try
                {
                    if (chunkSize == 0L)
                    {
                        // A zero chunk comes from reaching the limit or from an empty source.
                        // Either way, any remaining decompressed bytes go to the byte-by-byte
                        // reader, which returns only at end of data or on an error.
                        UnzipStreambyBytes(inputStream, outputStream, bufferSize);
                        break;
                    }
                    bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception exception)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { inputStream, outputStream, bufferSize }, "error during read: " + exception.Message);
                    // Read and write failures are logged and rethrown here. UnzipStreambyBytes
                    // instead logs them and stops.
                    throw;
                }
                // A source that runs short ends the copy here, even before the limit is reached.
                if (bytesRead <= 0)
                {
                    outputStream.Flush();
                    break;
                }
                totalRead += bytesRead;
                try
                {
                    outputStream.Write(buffer, 0, bytesRead);
                }
                catch (Exception writeException)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { inputStream, outputStream, bufferSize }, "error during write: " + writeException.Message);
                    throw;
                }
                ZipHelper.Subject.Notify("zipping-progress", inputStream.InnerStream.Position);
                if (((fileSize > 0L) && (totalRead >= totalLength)) || ((fileSize <= 0L) && (inputStream.InnerStream.Position == totalLength)))
                {
                    chunkSize = 0L;
                }
                else
                {
                    if (fileSize > 0L)
                    {
                        chunkSize = totalLength - totalRead;
                    }
                    else
                    {
                        chunkSize = totalLength - inputStream.InnerStream.Position;
                    }
                    if (chunkSize > bufferSize)
                    {
                        chunkSize = bufferSize;
                    }
                }
                buffer = new byte[chunkSize];
            }
        }

        /// <summary>
        /// Reads one byte at a time and batches the bytes into blocks of bufferSize. The output
        /// therefore sees whole-block writes, with one progress notification per block. Errors are
        /// logged and end the loop instead of propagating.
        /// </summary>
        private static void UnzipStreambyBytes(CompressedStream inputStream, Stream outputStream, int bufferSize)
        {
            byte[] buffer = new byte[bufferSize];
            int value;
            int index = 0;
            while (true)
            {
                try
                {
                    value = inputStream.ReadByte();
                }
                catch (Exception exception)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { inputStream, outputStream, bufferSize }, "error during read: " + exception.Message);
                    break;
                }
                if (value <= -1)
                {
                    break;
                }
                try
                {
                    buffer[index] = Convert.ToByte(value);
                    if (++index == bufferSize)
                    {
                        outputStream.Write(buffer, 0, buffer.Length);
                        index = 0;
                        buffer = new byte[bufferSize];
                        ZipHelper.Subject.Notify("zipping-progress", inputStream.InnerStream.Position);
                    }
                }
                catch (Exception writeException)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info, new object[] { inputStream, outputStream, bufferSize }, "error during write: " + writeException.Message);
                    break;
                }
            }
            // Bytes collected after the last full block are still written, including bytes read
            // before an error.
            if (index > 0)
            {
                outputStream.Write(buffer, 0, index);
            }
            outputStream.Flush();
        }

        /// <summary>
        /// Position is reset so that a stream that has just been written can be decompressed from
        /// its start. The copy uses the legacy helper with the given buffer size, not the chunked
        /// reader above.
        /// </summary>
        public static void UnzipStream(Stream inputStream, Stream outputStream, int bufferSize)
        {
            inputStream.Position = 0L;
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
            inputStream.Seek(0L, SeekOrigin.Begin);
            using (CompressedStream zipStream = new CompressedStream(inputStream, Xceed.Compression.CompressionMethod.Deflated64, Xceed.Compression.CompressionLevel.Normal))
            {
                CI.CopyStreamLEGACY(zipStream, outputStream, bufferSize);
            }
        }


        #region 64BIT PRODUCTION CODE

        public static void ZipStream64(Stream inputStream, string inputName, Stream outputStream, int zipLevel, int bufferSize)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info,
                    new Object[] { inputStream, inputName, outputStream, zipLevel, bufferSize }, string.Empty);

            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";

            inputStream.Position = 0;
            // Compressed output is written into outputStream through this wrapper, always at
            // Normal level. The input is rewound first, so it must be seekable.
            CompressedStream outputStreamZip = new CompressedStream(outputStream, Xceed.Compression.CompressionMethod.Deflated64, Xceed.Compression.CompressionLevel.Normal);
            try
            {                
                // Transient leaves the caller's outputStream open when the wrapper is disposed.
                // Disposing the wrapper in finally ends the compressed data even if the copy
                // throws.
                outputStreamZip.Transient = true;
                CI.CopyStream(inputStream, outputStreamZip, bufferSize);
            }
            finally
            {
                if (outputStreamZip != null)
                    outputStreamZip.Dispose();
            }
        }

        public static void ZipFiles64(ArrayList filenames, string destinationFilePath,
                    byte zipLevel, int bufferSize, string tempFolder, bool archiveOnly)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info,
                    new Object[] { filenames, destinationFilePath, zipLevel, bufferSize, tempFolder, archiveOnly }, "");

            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";

            try
            {
                // Any existing archive is removed first so the new one starts empty. A failure
                // here, such as a missing file, is ignored.
                File.Delete(destinationFilePath);
            }
            catch
            {
            }

            ZipEvents fileSystemEvents = new ZipEvents();
            fileSystemEvents.ByteProgression += OnByteProgression;

            DiskFile file                   = new DiskFile(destinationFilePath);
            ZipArchive writeArchive         = new ZipArchive(fileSystemEvents, "zip archive", file);
            DiskFolder tmpFolder            = new DiskFolder(tempFolder);
            writeArchive.TempFolder         = tmpFolder;
            // With archiveOnly, files are stored without compression but still inside a zip
            // container.
            writeArchive.DefaultCompressionLevel = (archiveOnly ? CompressionLevel.None : CompressionLevel.Normal);
            writeArchive.DefaultCompressionMethod = CompressionMethod.Deflated64;

            // The default FileSorter orders the list in place from the smallest file to the
            // largest.
            filenames.Sort(new FileSorter());

            writeArchive.BeginUpdate();
            ZipHelper.zipFilesProgressionOffset = 0;
            try
            {
                foreach (string filename in filenames)
                {
                    DiskFile sourceFile = new DiskFile(filename);
                    // Size is read before the move because MoveTo removes the source file from disk.
                    long filesize = sourceFile.Size;

                    // add file my moving it to the zip volume
                    try
                    {
                        // Reflection wrappers are unwrapped so that callers see the underlying
                        // exception. Any error stops the loop.
                        sourceFile.MoveTo(fileSystemEvents, "compressing", writeArchive, true);
                    }
                    catch (TargetInvocationException ex)
                    {
                        if (ex.InnerException != null)
                        {
                            throw ex.InnerException;
                        }
                        throw;
                    }

                    // Example: after a 10 MB file and a 20 MB file the offset is 30 MB, so 5 MB
                    // processed of the third file is reported as 35 MB.
                    ZipHelper.zipFilesProgressionOffset += filesize;
                }
            }
            finally
            {
                // BeginUpdate and EndUpdate bracket all the moves so that the archive is updated as
                // one batch.
                writeArchive.EndUpdate();
                ZipHelper.zipFilesProgressionOffset = 0;
            }
            
        }

        /// <summary>
        /// Compresses the first count bytes of content in memory at Normal level and returns a new
        /// array.
        /// </summary>
        public static byte[] ZipData64(byte[] content, int count, int zipLevel)
        {
            DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Info,
                    new Object[] { content, count, zipLevel }, string.Empty);

            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";

            return (QuickCompression.Compress(content, 0, count, CompressionMethod.Deflated64, CompressionLevel.Normal));
        }

        #endregion

        /// <summary>
        /// Decompresses with a fixed 32 KB chunk size. fileSize is the expected decompressed
        /// length. A value of zero or less falls back to the compressed-length limit described in
        /// the private UnzipStream.
        /// </summary>
        public static void UnzipStream64(Stream inputStream, Stream outputStream, string compressionClientVersion, long fileSize)
        {
            inputStream.Position = 0;
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            using (CompressedStream inputStreamZip = new CompressedStream(inputStream, Xceed.Compression.CompressionMethod.Deflated64, Xceed.Compression.CompressionLevel.Normal))
            {
                inputStreamZip.Transient = true;
                UnzipStream(inputStreamZip, outputStream, 32 * 1024, fileSize);
            }
        }

        /// <summary>
        /// Extracts next to the archive: for C:\data\b.zip the target folder is C:\data. A bare
        /// name such as b.zip yields an empty directory and is rejected.
        /// </summary>
        public static void UnZipFile64(string sourceFilePath, ref ArrayList result, string tempFolder)
        {
            if (System.IO.File.Exists(sourceFilePath) == false)
            {
                throw new System.Exception("Source file doesn't exists!");
            }
            string destinationFolderpath = System.IO.Path.GetDirectoryName(sourceFilePath);

            if (destinationFolderpath == string.Empty)
            {
                throw new System.Exception("Source path does not contain directory information!");
            }

            if (System.IO.Directory.Exists(destinationFolderpath) == false)
            {
                System.IO.Directory.CreateDirectory(destinationFolderpath);
            }
            UnZipFile64(sourceFilePath, destinationFolderpath, ref result, tempFolder);
        }

        public static void UnZipFile64(string zipFile, string destinationPath, ref ArrayList result, string tempFolder)
        {
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";

            DiskFile file = new DiskFile(zipFile);
            ZipArchive archive = new ZipArchive(file);
            DiskFolder tmpFolder = new DiskFolder(tempFolder);
            archive.TempFolder = tmpFolder;
            archive.DefaultCompressionLevel = CompressionLevel.Normal;
            archive.DefaultCompressionMethod = CompressionMethod.Deflated64;

            ZipEvents events = new ZipEvents();
            events.ByteProgression += OnByteProgression;
            DiskFolder outputFolder = new DiskFolder(destinationPath);
            // Extracts every entry recursively, overwriting existing files, and routes byte
            // progress through OnByteProgression.
            archive.CopyFilesTo(events, "decompressing", outputFolder, true, true, null);

            // The archive is listed again recursively after extraction. Each item's path inside the
            // archive is mapped onto destinationPath and appended to result. The list is never cleared, so its
            // earlier contents stay.
            FileSystemItem[] items = archive.GetItems(true);
            string path;
            foreach (FileSystemItem item in items)
            {
                path = Win32Helper.MapPath(destinationPath, item.FullName.TrimStart('\\', '/'));
                result.Add(path);
            }
        }

        /// <summary>
        /// Reverses ZipData64 by decompressing the first count bytes of content into a new array.
        /// </summary>
        public static byte[] UnZipData64(byte[] content, int count)
        {
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            return (QuickCompression.Decompress(content, 0, count, CompressionMethod.Deflated64));
        }

        /// <summary>
        /// Reports only while an item is being processed and the overall percent is under 100, so
        /// the final 100% event sends nothing. The value reported is zipFilesProgressionOffset plus
        /// the bytes processed in the current operation.
        /// </summary>
        public static  void OnByteProgression(
                    object sender, ByteProgressionEventArgs e)
        {
            if (e.CurrentItem != null)
            {
                if (e.AllFilesBytes.Percent < 100)
                {
                    ZipHelper.Subject.Notify("zipping-progress", zipFilesProgressionOffset + e.AllFilesBytes.Processed);
                }
            }
        }

        public static void UnzipLocalBackupFile(string zipFileName, string destination, string fileName, string tempFolder)
        {
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
            DiskFile zipFile = new DiskFile(zipFileName);

            AbstractFile file = new ZippedFile(zipFile, fileName);
            string path = destination;
            if (!path.EndsWith("\\")) path += "\\";
            // fileName is the entry's path inside the archive, and the loop rebuilds its folder
            // part under destination. Example: destination D:\restore with fileName
            // docs\reports\a.txt gives D:\restore\docs\reports\, into which a.txt is copied,
            // replacing any existing copy.
            string[] pathParts = fileName.Split('\\');

            for (int i = 0; i < pathParts.Length - 1; i++)
            {
                path += pathParts[i] + "\\";
            }


            DiskFolder destDir = new DiskFolder(path);

            file.CopyTo(destDir, true);

        }

        public static void UnzipLocalBakupStructure(string zipFileName, string destination, string tempFolder)
        {
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
            DiskFile zipFile = new DiskFile(zipFileName);
            ZipArchive archive = new ZipArchive(zipFile);
            DiskFolder tmpFolder = new DiskFolder(tempFolder);
            archive.TempFolder = tmpFolder;
            archive.DefaultCompressionLevel = CompressionLevel.Normal;
            archive.DefaultCompressionMethod = CompressionMethod.Deflated64;

            DiskFolder destDir = new DiskFolder(destination);
            // Extracts every entry matching "*" recursively, overwriting existing files, with no
            // progress events.
            archive.CopyFilesTo(destDir, true, true, "*");
        }

        /// <summary>
        /// Performs the same split, uncompressed folder move as ZipFolderManager, but with a single
        /// attempt. Any failure propagates, and no list of dropped folders is kept.
        /// </summary>
        public static void CreateZipArchive(string zipFileName, string folderName, string tempFolder)
        {
            Xceed.Compression.Licenser.LicenseKey = "<xceed-license-key>";
            Xceed.Zip.Licenser.LicenseKey = "<xceed-license-key>";
            // generate unique filaname for zip file
            zipFileName = CreateUniqueFileName(zipFileName);


            // create zip archive

            // create events to track progress
            ZipEvents fileSystemEvents = new ZipEvents();
            fileSystemEvents.ByteProgression += OnByteProgression;

            DiskFile file = new DiskFile(zipFileName);
            ZipArchive writeArchive = new ZipArchive(fileSystemEvents, "zip archive", file);
            DiskFolder tmpFolder = new DiskFolder(tempFolder);
            writeArchive.TempFolder = tmpFolder;
            writeArchive.DefaultCompressionLevel = CompressionLevel.None;
            writeArchive.DefaultCompressionMethod = CompressionMethod.Deflated64;

            // create split archive and move original file into archive
            writeArchive.SplitSize = 0x60000000L;
            writeArchive.SplitNameFormat = SplitNameFormat.FileExtension;
            writeArchive.BeginUpdate();
            DiskFolder folder = new DiskFolder(folderName);
            // The move gets its own ZipEvents with no handlers. OnByteProgression is attached only
            // to the events passed to the archive constructor.
            try
            {
                folder.MoveTo(new ZipEvents(), "archiving", writeArchive, true);
            }
            finally
            {
                writeArchive.EndUpdate();
            }

        }


        /// <summary>
        /// Generates unique file name 
        /// </summary>
        public static string CreateUniqueFileName(string path)
        {
            // A path that isn't in use is returned unchanged. Otherwise a counter starting at 2 is
            // added before the extension until a free name is found. Example: if C:\out\b.zip
            // exists the result is C:\out\b (2).zip, or b (3).zip if that also exists.
            if (!File.Exists(path)) return path;

            int index = 2;
            string fileFormat = "{0} ({1}){2}";

            string folderName = Path.GetDirectoryName(path);
            string onlyFileName = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            string baseFileName = Path.Combine(folderName, onlyFileName);

            string uniqueFileName = String.Format(fileFormat, baseFileName, index, extension);
            while (File.Exists(uniqueFileName))
            {
                ++index;
                uniqueFileName = String.Format(fileFormat, baseFileName, index, extension);
            }

            return uniqueFileName;
        }

    }
}
