/*
 * Pairs a block's fileCheckSum with its 1-based block number, for both local and remote checksum
 * lists.
 */
namespace GarneVio.Business.Backuper.CheckSum
{
    using GarneVio.GarneVioWebService.GarneVioServiceReference;

    public class RemoteCheckSum
    {
        public fileCheckSum CheckSum;
        public int BlockNumber;

        /// <summary>
        /// Starts with an empty fileCheckSum and block number 0.
        /// </summary>
        public RemoteCheckSum()
        {
            CheckSum = new fileCheckSum();
        }

        public RemoteCheckSum(fileCheckSum checkSum, int blockNumber)
        {
            CheckSum = checkSum;
            BlockNumber = blockNumber;
        }

        /// <summary>
        /// Compares only the block number and weak checksum; the strong hash is not checked.
        /// </summary>
        public bool IsEqual(RemoteCheckSum checksum)
        {
            bool result = true;

            if (BlockNumber != checksum.BlockNumber)
                result = false;
            else if (CheckSum.weakCS != checksum.CheckSum.weakCS)
                result = false;

            return result;
        }
    }
}
