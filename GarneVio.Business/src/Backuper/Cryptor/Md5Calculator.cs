using System.Security.Cryptography;
using System;

namespace GarneVio.Business.Backuper.Cryptor
{
    /// <summary>
    /// Class for calculate MD5 amount of data
    /// </summary>
    public class Md5Calculator : IMd5Calculator
    {
        /// <summary>
        /// md5 calculator
        /// </summary>
        private MD5CryptoServiceProvider md5;

        /// <summary>
        /// Ctor.
        /// </summary>
        public Md5Calculator()
        {
            md5 = new MD5CryptoServiceProvider();
        }

        /// <summary>
        /// Calculates MD5 sum of data.
        /// </summary>
        /// <param name="data">Data for calc.</param>
        /// <param name="count">Bytes count.</param>
        public void Calculate(byte[] data, int count)
        {
            if (data != null)
                md5.TransformBlock(data, 0, count, data, 0);
        }

        /// <summary>
        /// Calculates MD5 sum of data.
        /// </summary>
        /// <param name="data">Data for calc.</param>
        public void Calculate(byte[] data)
        {
            if (data != null)
                md5.TransformBlock(data, 0, data.Length , data, 0);
        }

        /// <summary>
        /// Return summary md5.
        /// </summary>
        public string Hash
        {
            get
            {
                var blockData = new byte[0];
                md5.TransformFinalBlock(blockData, 0, 0);
                return BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
            }
        }
    }
}
