/*
 * Defines named reasons for skipping a resource. Each reason is identified by a key that is
 * translated through ResourceStrings for display, and equality rests only on that key.
 */
using GarneVio.Resources;
using System;

namespace GarneVio.Entities.Logging.Groups
{
    public class SkipGroup : ISkipGroup, IEquatable<ISkipGroup>
    {
        public SkipGroup(string reasonStr)
        {
            ReasonStr = reasonStr;
        }

        public string ReasonStr { get; private set; }

        /// <summary>
        /// Shared predefined instances; the Junctions key is a full sentence, which is shown as it
        /// stands when no resource string exists for it.
        /// </summary>
        public static ISkipGroup Unknown = new SkipGroup("UNKNOWN");
        public static ISkipGroup NotExists = new SkipGroup("RESOURCE_DOESNT_EXIST");
        public static ISkipGroup VerifyUploadFailed = new SkipGroup("VERIFY_UPLOAD_FAILED");
        public static ISkipGroup IoException = new SkipGroup("IO_EXCEPTION");
        public static ISkipGroup Exception = new SkipGroup("EXCEPTION");
        public static ISkipGroup SkippedByServer = new SkipGroup("SKIPPED_BY_SERVER");
        public static ISkipGroup BackupAborted = new SkipGroup("BACKUP_ABORTED");
        public static ISkipGroup FailedToUploadBatch = new SkipGroup("FAILED_TO_UPLOAD_BATCH");
        public static ISkipGroup UploadExchangeStore = new SkipGroup("FAILED_TO_UPLOAD_EXCHANGE_STORE");
        public static ISkipGroup NoDataToBackupInExchange = new SkipGroup("NO_DATA_TO_BACKUP_IN_EXCHANGE");
        public static ISkipGroup ZipFailed = new SkipGroup("ZIP_FAILED");
        public static ISkipGroup AccessNotAuthorized = new SkipGroup("ACCESS_NOT_AUTHORIZED");
        public static ISkipGroup RestorePathTooLong = new SkipGroup("RESTORE_PATH_TOO_LONG");
        public static ISkipGroup Junctions = new SkipGroup("Currently backup of junctions is turned off!");

        public string TranslatedReason
        {
            get
            {                
                // Falls back to the raw key when the lookup gives null or empty text, so a missing
                // translation still shows something readable.
                string message = ResourceStrings.GetString(ReasonStr);
                
                if(string.IsNullOrEmpty(message))
                {
                    message = ReasonStr;
                }
                return message;
            }
        }

        public bool Equals(ISkipGroup other)
        {
            if (other == null)
            {
                return false;
            }
            // Compares keys with ordinal string equality, so a new SkipGroup("ZIP_FAILED") equals
            // ZipFailed, while a difference in case makes two groups unequal.
            return  other.ReasonStr == ReasonStr;
        }
    }
}
