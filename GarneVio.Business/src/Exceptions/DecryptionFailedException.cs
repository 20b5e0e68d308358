/*
 * Exception that records which file and which block number failed to decrypt. The constructor that
 * takes an inner exception passes an empty message to the base; the other keeps the default
 * message.
 */
using System;

namespace GarneVio.Business.Exceptions
{
    public class DecryptionFailedException : ApplicationException
    {
        public string Filename { get; set; }
        public int BlockNumber { get; set; }

        public DecryptionFailedException(string filename, int blockNumber)
        {
            Filename = filename;
            BlockNumber = blockNumber;
        }

        public DecryptionFailedException(string filename, int blockNumber, Exception innerException)
            : base(String.Empty, innerException)
        {
            Filename = filename;
            BlockNumber = blockNumber;
        }
    }
}
