/*
 * Encrypts a seekable input stream block by block for backup. Seek sets the start offset, and each
 * EncryptDataBlockRSA call encrypts one block and advances the offset. When less than a full block
 * remains, the tail gets the trim marker appended so it can be located after decryption. Length
 * predicts the encrypted size once NeedCorrection is set.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.Service;

namespace GarneVio.Business.Backuper.Cryptor
{
    /// <summary>
    /// Provides encryption capabilities
    /// </summary>
    public sealed class BackupEncryptor : BackupCryptor
    {
        /// <summary>
        /// When true, Length counts the appended marker and the rounding to 16-byte cipher blocks.
        /// </summary>
        public bool NeedCorrection { get; set; }

        private long Position { get; set; }

        public long Length
        {
            get
            {
                long result = HashedStream.Length;
                if(NeedCorrection)
                {
                     result = result + trimBlockStartBytes.Length;
                     // Adds the marker, then rounds down to a multiple of 16 and adds one more
                     // 16-byte block. For example, 100 bytes plus the 32-byte marker gives 132,
                     // which becomes 128 + 16 = 144.
                     result = (result/16)*16 + 16;
                }
                return result;
            }
        }

        public BackupEncryptor(Stream inputStream, BackupRestoreMemento processInformation, byte[] secretKeyBytes) :
            base(inputStream, processInformation, secretKeyBytes)
        {
            Trace.Assert(inputStream.CanSeek && inputStream.CanRead);
            Reader = new BinaryReader(HashedStream);
            Cryptor = CryptoAlgorithm().CreateEncryptor();
            NeedCorrection = false;
        }
        /// <summary>
        /// Sets the position where we start to read
        /// </summary>
        /// <param name="position"></param>
        public void Seek(long position)
        {
            Position = position;
        }


        /// <summary>
        /// Encrypts current block of data that is a backupService block plus 16 bytes.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// Must be called after Seek passing the position at the begining of the block that we want to encrypt
        /// </remarks>
        public MemoryStream EncryptDataBlockRSA()
        {
            MemoryStream dataBlock;
            // This branch is taken when the remaining bytes from Position are fewer than one
            // service block.
            if(Position + BackupService.Instance.GetBlockSizeByte() > Reader.BaseStream.Length)
            {
                int lastBlockLength = (int) (Reader.BaseStream.Length - Position);
                MemoryStream crrentBlock = new MemoryStream(lastBlockLength + trimBlockStartBytes.Length);
                using (BinaryWriter writer= new BinaryWriter(crrentBlock))
                {
                    Reader.BaseStream.Seek(Position, SeekOrigin.Begin);
                    byte[] data = new byte[lastBlockLength];
                    Reader.Read(data, 0, lastBlockLength);
                    writer.Write(data, 0, lastBlockLength);
                    
                    // Appends the trim marker after the tail data, so the decrypting side can find
                    // where the real data ends.
                    writer.Write(trimBlockStartBytes, 0, trimBlockStartBytes.Length);
                    // From here on, Reader reads the in-memory tail plus the marker, and Position
                    // is relative to that buffer.
                    Reader.Close();
                    Reader = new BinaryReader(crrentBlock);
                    this.Position = 0;
                    dataBlock = CryptDataBlockRSA(this.Position);
                }
               
            }
            else
            {
                dataBlock = CryptDataBlockRSA(Position);
            }
           
            // Advances by the number of encrypted bytes produced, so the next call continues after
            // this block.
            Position = Position + dataBlock.Length;
            return dataBlock;
        }
    }
}
