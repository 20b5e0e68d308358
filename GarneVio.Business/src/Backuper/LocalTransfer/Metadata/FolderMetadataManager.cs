/*
 * Keeps a "folder.xml" file in a directory that maps folder ids to names, with one "folder"
 * element per id under a "folders" root. Write opens the file for shared read and write, locks its
 * first byte, and either writes a fresh document holding the one entry or rebuilds the document in
 * memory with that entry replaced or appended. The rebuilt document then overwrites the file in
 * place. Opening and locking retry the same way as the Files.bin writer.
 */
using System;
using System.IO;
using System.Threading;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class FolderMetadataManager
    {
        /// <summary>
        /// Holds a directory path; CreateFileStreamForUpdate appends "folder.xml" to it.
        /// </summary>
        public string MetadataFilePath { get; private set; }

        public FolderMetadataManager(string metadataFilePath)
        {
            MetadataFilePath = metadataFilePath;
        }

        public void Write(FolderMetadataInfo folderMetadataInfo)
        {
            using (var inputStream = CreateFileStreamForUpdate(MetadataFilePath))
            {
                // Length 0 means OpenOrCreate has just created the file, so no existing entries
                // need to be read.
                if (inputStream.Length == 0)
                {
                    using (var fw = new FolderMetadataXmlWriter(inputStream))
                    {
                        fw.Write(folderMetadataInfo);
                    }
                }
                else
                {
                    var reader = new FolderMetadataXmlReader(inputStream);
                    var outputStream = new MemoryStream();
                    using (var writer = new FolderMetadataXmlWriter(outputStream))
                    {
                        var folderIdIsEquals = false;
                        while (reader.Read())
                        {
                            var metadata = reader.GetMetadata();
                            // Only the first entry with a matching id is replaced. Later entries
                            // with the same id are copied unchanged.
                            if (!folderIdIsEquals && metadata.FolderId == folderMetadataInfo.FolderId)
                            {
                                writer.Write(folderMetadataInfo);
                                folderIdIsEquals = true;
                                continue;
                            }

                            writer.Write(metadata);
                        }

                        // An id that was not found is added as the last entry.
                        if (!folderIdIsEquals)
                            writer.Write(folderMetadataInfo);

                        // Closes the root before copying so the memory stream holds a complete
                        // document. The flag set here keeps Dispose from writing the end element a
                        // second time.
                        writer.WriteEndElement();
                        // Rewinds the file and overwrites it from the start with the rebuilt
                        // document.
                        inputStream.Seek(0, SeekOrigin.Begin);
                        outputStream.WriteTo(inputStream);

                        // Truncates at the end of the new content. For example, a 300-byte file
                        // rewritten with 280 bytes loses its 20 stale trailing bytes.
                        inputStream.SetLength(inputStream.Position);
                    }
                }
            }
        }

        private static FileStream CreateFileStreamForUpdate(string filePath)
        {
            FileStream fileStream = null;
            var fileName = Path.Combine(filePath, "folder.xml");
            int attempt = 0;

            while (true)
            {
                try
                {
                    fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 65536);
                }
                catch (IOException)
                {
                    // An open failure is retried up to three more times only while the file is
                    // missing. Otherwise the IOException propagates.
                    if (attempt < 3 && !File.Exists(fileName))
                        attempt++;
                    else
                        throw;
                    continue;
                }
                break;
            }

            //Try to lock first byte for 50 x 50 ms

            for (var i = 0; i < 50; i++)
            {
                try
                {
                    // Tries to lock the first byte up to 50 times, sleeping 50 ms between tries.
                    // If every try fails, the stream is closed and an exception is thrown.
                    fileStream.Lock(0, 1);
                    return fileStream;
                }
                catch (IOException)
                {
                    if (i < 49)
                        Thread.Sleep(50);
                }
            }

            fileStream.Close();
            throw new Exception("Undefined IOException with creating file stream on metadataFile :" + fileName);
        }
    }
}
