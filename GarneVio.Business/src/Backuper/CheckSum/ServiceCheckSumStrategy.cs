using GarneVio.KnownObjects;

namespace GarneVio.Business.Backuper.CheckSum
{
    class ServiceCheckSumStrategy : ICheckSumStrategy
    {

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public ServiceCheckSumStrategy()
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
