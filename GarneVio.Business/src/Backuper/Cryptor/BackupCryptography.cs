using System;
using System.Security.Cryptography;
using System.Text;
using GarneVio.Business.Backuper.Service;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.Logging;
using GarneVio.Reflection;
using GarneVio.Resources;

namespace GarneVio.Business.Backuper.Cryptor
{
    /// <summary>
    /// Handles encryption and decryption of the backup sets
    /// </summary>
    /// <remarks>
    /// This class as a singleton. Semistatic methods are used to provide opportunity use different processes with different secret keys
    /// </remarks>
    public class BackupCryptography : IDisposable
    {
        protected BackupCryptography()
        {

        }

        /// <summary>
        /// Helper method for initializing necessary instance variables 
        /// </summary>
        public static BackupCryptography GetInstance(BackupRestoreMemento processInformation, byte[] secretKeyBytes)
        {
            instance.processInformation = processInformation;
            instance.secretKeyBytes = secretKeyBytes;

            if (algorithm == null)
            {
                algorithm = CryptoAlgorithm();
            }


            decryptor = algorithm.CreateDecryptor(secretKeyBytes, keyIVBytes);
            encryptor = algorithm.CreateEncryptor(secretKeyBytes, keyIVBytes);

            return instance;
        }

        /// <summary>
        /// Creates default crypto algorithm implementation
        /// </summary>
        protected internal static SymmetricAlgorithm CryptoAlgorithm()
        {
            SymmetricAlgorithm result = new RijndaelManaged
            {
                Padding = PaddingMode.PKCS7,
                Mode = CipherMode.ECB,
                Key = instance.secretKeyBytes,
                IV = keyIVBytes
            };
            return result;
        }

        /// <summary>
        /// Encrypts the block of data pointed at the stream with the parameters stored in the object
        /// </summary>
        /// <returns>byte[] encoding for the next block of data </returns>
        public static byte[] EncryptBlockEx(byte[] data, int dataLength, bool finalBlock)
        {
            int block = BackupService.Instance.GetBlockSizeByte();
            byte[] buf = new byte[Math.Max(block, dataLength)];
            byte[] result = new byte[buf.Length];
            if (finalBlock)
            {
                result = encryptor.TransformFinalBlock(data, 0, dataLength);
            }
            else
            {
                encryptor.TransformBlock(data, 0, dataLength, buf, 0);
                Array.Copy(buf, 0, result, 0, result.Length);
            }
            return result;
        }

        public static byte[] EncryptBlock(byte[] data, bool finalBlock)
        {
            int block = BackupService.Instance.GetBlockSizeByte();
            byte[] buf = new byte[block];
            byte[] result = new byte[block];
            if (finalBlock)
            {
                result = encryptor.TransformFinalBlock(data, 0, data.Length);
            }
            else
            {
                encryptor.TransformBlock(data, 0, data.Length, buf, 0);
                Array.Copy(buf, 0, result, 0, result.Length);
            }
            return result;
        }

        /// <summary>
        /// Decrypts the block of data pointed at the stream with the parameters stored in the object
        /// </summary>
        /// <returns>byte[] decoding for the next block of data </returns>
        public static byte[] DecryptBlock(byte[] data, bool finalBlock, bool trim)
        {
            int block = BackupService.Instance.GetBlockSizeByte();
            byte[] buf = new byte[block];
            byte[] result;
            if (finalBlock)
            {
                result = decryptor.TransformFinalBlock(data, 0, data.Length);
               
            }
            else
            {
                decryptor.TransformBlock(data, 0, data.Length, buf, 0);
                if (trim)
                {
                    result = new byte[block - 16];
                    Array.Copy(buf, 0, result, 0, result.Length);
                }
                else
                {
                    result = buf;
                }

            }

            return result;
        }

        protected static readonly byte[] keyIVBytes = Encoding.ASCII.GetBytes("2s&^&*^HGdkdm39-");


        #region IDisposable

        protected static readonly int BufferSize = 8192;
        // One pair per thread: each process calls GetInstance and then Encrypt/DecryptBlock on its own thread.
        [ThreadStatic]
        protected static ICryptoTransform decryptor;
        [ThreadStatic]
        protected static ICryptoTransform encryptor;
        protected static BackupCryptography instance = new BackupCryptography();
        protected static SymmetricAlgorithm algorithm;
        protected BackupRestoreMemento processInformation;
        private byte[] secretKeyBytes;

        public void Dispose()
        {
        }

        #endregion

    }
}
