using System;

namespace GarneVio.Business.Backuper.CheckSum
{
    /// <summary>
    /// Provides a strategy to obtain the checksums from XML stored on disk
    /// </summary>
    public class XmlCheckSumStrategy : ICheckSumStrategy
    {
        /// <summary>
        /// Creates a new instance
        /// </summary>
        public XmlCheckSumStrategy()
        {

        }
        /// <summary>
        /// Gets checksums for the file
        /// </summary>
        /// <param name="skipFileName">The file for which to get the checksums</param>
        /// <param name="bufferSize">Buffer size for the checksum block</param>
        /// <returns>RemoteCheckSums object</returns>
        public RemoteCheckSums GetFileRemoteCheckSums(string skipFileName, int bufferSize)
        {
            return ChecksumCounter.GetRemoteCheckSums(skipFileName, bufferSize);
        }
    }
}
