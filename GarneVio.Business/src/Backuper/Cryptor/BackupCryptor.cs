using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GarneVio.Client.Shared.Common;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Resources;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.Business.Backuper.Cryptor
{
    public abstract class BackupCryptor : IDisposable
    {
        protected internal BinaryReader Reader;
        protected internal ICryptoTransform Cryptor;
        protected static readonly byte[] keyIVBytes = Encoding.ASCII.GetBytes("2s&^&*^HGdkdm39-");
        protected static readonly byte[] trimBlockStartBytes = Encoding.ASCII.GetBytes("B662C919AA41411CA6E477727F59E7D9");
        protected static readonly int BufferSize = 8192;


        protected BackupCryptor(Stream hashedStream,BackupRestoreMemento processInformation, byte[] secretKeyBytes)
        {
            ProcessInformation = processInformation;
            HashedStream = hashedStream;
            SecretKeyBytes = secretKeyBytes;
        }

        /// <summary>
        /// Has information like Backup Restore Memento and backup collection
        /// </summary>
        protected BackupRestoreMemento ProcessInformation { get; private set; }
        protected internal Stream HashedStream { get; private set; }
        private  byte[] SecretKeyBytes { get; set; }


        #region IDisposable

        public virtual void Dispose()
        {
            Cryptor.Dispose();
            if (Reader != null)
            {
                Reader.Close();
            }
        }

        #endregion


        /// <summary>
        /// Creates default crypto algorithm implementation
        /// </summary>
        protected internal SymmetricAlgorithm CryptoAlgorithm()
        {
            SymmetricAlgorithm result = new RijndaelManaged
                                            {
                                                Padding = PaddingMode.Zeros,
                                                Mode = CipherMode.ECB,
                                                Key = SecretKeyBytes,
                                                IV = keyIVBytes
                                            };
            return result;
        }

        /// <summary>
        /// Encrypts the block of data pointed at the stream with the parameters stored in the object
        /// </summary>
        /// <returns>MemoryStream pointer to decoded data from the inputStream </returns>
        /// <remarks>
        /// Blocks are to be aligned so that the block size is always equal to a Block Size of the backupService
        /// Sky the last block may be smaller.
        /// </remarks>
        protected MemoryStream CryptDataBlockRSA(long position)
        {
            try
            {
                int block = BackupService.Instance.GetBlockSizeByte();
                byte[] buffer = new byte[BufferSize];
                byte[] destBuf = new byte[BufferSize];

                // Установка позиции для чтения
                Reader.BaseStream.Seek(position, SeekOrigin.Begin);

                MemoryStream memStream = new MemoryStream(block);

                // Шифрация содержимого буффера.
                do
                {
                    int numRead = Reader.Read(destBuf, 0, BufferSize);
                    if (numRead <= 0)
                    {
                        break;
                    }
                    int multOf16Length = (numRead/16)*16;
                    if(numRead < BufferSize)
                    {
                        buffer = Cryptor.TransformFinalBlock(destBuf, 0, numRead);
                        multOf16Length = buffer.Length;
                    }
                    else
                    {
                        Cryptor.TransformBlock(destBuf, 0, multOf16Length, buffer, 0);
                    }

                    memStream.Write(buffer, 0, multOf16Length);

                } while (memStream.Length < block && (memStream.Length % BufferSize == 0) );
                // Запись шифрованного буффера в поток.
                return memStream;
            }
            catch (Exception exception)
            {
                EventLogWriter.WriteWarning(ResourceStrings.GetString("CURRUPTED_FILE"), exception, LogAction.Backup, LogType.Warning);
                throw;
            }
        }
    }
}
