using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using GarneVio.Client.Shared.Common;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.Business.Backuper.Cryptor
{
    public sealed class BackupDecryptor : BackupCryptor
    {
        public BackupDecryptor(Stream outputStream, BackupRestoreMemento processInformation, byte[] secretKeyBytes) :
            base(outputStream, processInformation, secretKeyBytes)
        {
            Trace.Assert(outputStream.CanSeek && outputStream.CanWrite);
            Cryptor = CryptoAlgorithm().CreateDecryptor();
        }

        /// <summary>
        /// Stored remaining part of the file that was not yet flushed
        /// </summary>
        /// <remarks>
        /// We accumulate blocks. Final Block may be stored here.
        /// Flush should be performed before closing the pipe
        /// </remarks>
        private MemoryStream previousBlock;

        /// <summary>
        /// Must be called in the end of all operations
        /// </summary>
        public void Flush()
        {
            if (previousBlock != null)
            {
                previousBlock.Seek(0, SeekOrigin.Begin);
                previousBlock.WriteTo(HashedStream);
            }
            HashedStream.Flush();
        }

        /// <summary>
        /// Decpypts the data, trims if necessary (if currentBlock is the last one of the file)
        /// and writes it to the outputStream
        /// </summary>
        public void DecodeDataBlockRSA(Stream content)
        {
            Trace.Assert(content.CanSeek && content.CanRead);

            Reader = new BinaryReader(content);

            try
            {
                
                MemoryStream currentBlock = CryptDataBlockRSA(0);

                int trimBlockLength = trimBlockStartBytes.Length;
                MemoryStream sourceStream = currentBlock;
                if (currentBlock.Length > trimBlockLength)
                {
                    // Previous block can be flushed here. Current block is the bigger one
                    Flush();
                    previousBlock = currentBlock;
                }
                else if (previousBlock != null)
                {
                    sourceStream = previousBlock;
                    sourceStream.Seek(0, SeekOrigin.End);
                    currentBlock.WriteTo(sourceStream);
                }
                if (sourceStream.Length > trimBlockLength)
                {
                    int pos = trimBlockStartBytes.Length + 15;
                    byte[] restbuf = new byte[trimBlockLength];
                    for (; pos > trimBlockLength; pos--)
                    {
                        sourceStream.Seek(-pos, SeekOrigin.End);
                        sourceStream.Read(restbuf,0, trimBlockLength);
                        if(GenericValidator.IsBytesEqual(restbuf, trimBlockStartBytes))
                        {
                            break;
                        }
                    }

                    if (pos > trimBlockLength)
                    {
                        sourceStream.SetLength(sourceStream.Length - pos);
                    }
                    
                }
            }
            finally
            {
                Reader.Close();
            }
        }
    }
}
