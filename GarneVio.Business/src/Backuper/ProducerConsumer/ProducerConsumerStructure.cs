/*
 * Carries one queued file upload: the arguments the uploader hands back to the patching strategy,
 * plus a retry counter that the uploader raises on each retry pass.
 */
namespace GarneVio.Business.Backuper.ProducerConsumer
{
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.CheckSum;
    using GarneVio.Business.Backuper.Stategies;
    using GarneVio.Business.Backuper.Transfer;

    public class ProducerConsumerStructure
    {
        /// <summary>
        /// The uploader compares against this with "&gt;". A failure at RetryCount 21 therefore
        /// marks the file for skipping: the first attempt plus 21 retries.
        /// </summary>
        public const int MaxRetryCount = 20;

        public TransferFile TransferFile
        {
            get;
            set;
        }

        public RemoteCheckSums LocalCheckSums
        {
            get;
            set;
        }

        public string ZippedFile
        {
            get;
            set;
        }

        public ResourceFileType ResourceFileType
        {
            get;
            set;
        }

        public CustomFileInfo LocalFile
        {
            get;
            set;
        }

        public int IsZipped
        {
            get;
            set;
        }

        public int RetryCount
        {
            get;
            set;
        }

        public BackupMode CurrentFileBackupMode
        {
            get;
            set;
        }
    } 
}
