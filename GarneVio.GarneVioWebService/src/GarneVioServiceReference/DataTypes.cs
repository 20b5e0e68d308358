/*
 * Declares the data contracts that GarneVioServiceClient sends to and receives from the backup
 * service: file and version records, transfer and checksum blocks, folder maps, account and user
 * records, batch results, and job and report types. Only [DataMember] properties are serialized.
 * They go under their property names, and within each class in alphabetical order after any base
 * class members. Renaming one, even a misspelled one like ModificatinDate, therefore changes the
 * message. No contract sets Name or Namespace, so its namespace comes from this CLR namespace, and
 * the attribute-free enums here travel by member name.
 */
using System;
using System.Runtime.Serialization;

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    /// <summary>
    /// Base contract of FileVersion, so a FileVersion carries these members ahead of its own;
    /// BatchFileItem and the file lookups of the client take it to name a client file.
    /// </summary>
    [DataContract]
    public class FileInformation
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public long Size { get; set; }
        [DataMember] public DateTime dateCreated { get; set; }
        [DataMember] public DateTime dateChanged { get; set; }
    }

    /// <summary>
    /// KeyUsed, Compressed, CompressionType, CompressionLevel and EncryptionType are plain int
    /// codes with no enum type, matching the same-named int parameters of
    /// AddVersionExWithByteInformation and the fields of BatchFileItem (where KeyUsed is called
    /// KeyUsedType).
    /// </summary>
    [DataContract]
    public class FileVersion : FileInformation
    {
        [DataMember] public string fullName { get; set; }
        [DataMember] public long FileID { get; set; }
        [DataMember] public bool isPending { get; set; }
        [DataMember] public int versionNumber { get; set; }
        [DataMember] public long SizeOnServer { get; set; }
        [DataMember] public int KeyUsed { get; set; }
        [DataMember] public int Compressed { get; set; }
        [DataMember] public int CompressionType { get; set; }
        [DataMember] public int CompressionLevel { get; set; }
        [DataMember] public int EncryptionType { get; set; }
        [DataMember] public string ClientVersion { get; set; }
        [DataMember] public long sourceVersionOfPatch { get; set; }
    }

    /// <summary>
    /// blockNumber and blockCount are long while blockSize is int; Data travels inside the message,
    /// so its length counts against the binding's message size limits.
    /// </summary>
    [DataContract]
    public class FileBlock
    {
        [DataMember] public string fullName { get; set; }
        [DataMember] public long blockNumber { get; set; }
        [DataMember] public long blockCount { get; set; }
        [DataMember] public int blockSize { get; set; }
        [DataMember] public byte[] Data { get; set; }
    }

    [DataContract]
    public class FileMetadataInfo
    {
        [DataMember] public long FileId { get; set; }
        [DataMember] public string FileName { get; set; }
        [DataMember] public FileVersionType FileType { get; set; }
        [DataMember] public long Size { get; set; }
        [DataMember] public DateTime CreationDate { get; set; }
        [DataMember] public DateTime ModificatinDate { get; set; }
        [DataMember] public int Retention { get; set; }
    }

    /// <summary>
    /// Sent by name, so the implicit values 0 (Source) to 4 (Diff) never reach the wire and
    /// reordering members changes only their in-memory numbers.
    /// </summary>
    public enum FileVersionType
    {
        Source,
        CheckSum,
        Patch,
        Full,
        Diff
    }

    /// <summary>
    /// One folder level, with subfolders as strings and files as RemoteMapFile entries;
    /// DeleteFolder and RetentionDeleteFolder take a whole map back.
    /// </summary>
    [DataContract]
    public class RemoteMap
    {
        [DataMember] public string Path { get; set; }
        [DataMember] public string[] listOfSubDirs { get; set; }
        [DataMember] public RemoteMapFile[] objFolderFiles { get; set; }
    }

    [DataContract]
    public class RemoteMapFile
    {
        [DataMember] public string fileName { get; set; }
        [DataMember] public bool fileIsPending { get; set; }
        [DataMember] public long fileSize_LastVersion { get; set; }
        [DataMember] public int fileVersionCount { get; set; }
        [DataMember] public int RetentionValue { get; set; }
    }

    /// <summary>
    /// DeleteAllBefore is nullable, so it can be sent as nil instead of a date.
    /// </summary>
    [DataContract]
    public class DeleteCriteria
    {
        [DataMember] public DateTime? DeleteAllBefore { get; set; }
        [DataMember] public bool KeepLatestVersion { get; set; }
    }

    /// <summary>
    /// GetCheckSums returns this; its fileCheckSums.CS array holds fileCheckSum entries of a long
    /// weakCS and a byte-array strongCS, and here blockSize is long, unlike the int of FileBlock.
    /// </summary>
    [DataContract]
    public class fileCheckSumBlock
    {
        [DataMember] public long blockCount { get; set; }
        [DataMember] public long blockSize { get; set; }
        [DataMember] public fileCheckSums fileCheckSums { get; set; }
    }

    [DataContract]
    public class fileCheckSums
    {
        [DataMember] public fileCheckSum[] CS { get; set; }
    }

    [DataContract]
    public class fileCheckSum
    {
        [DataMember] public long weakCS { get; set; }
        [DataMember] public byte[] strongCS { get; set; }
    }

    public enum ChecksumInfoState
    {
        InProgress,
        OK,
        Failed
    }

    /// <summary>
    /// Returned by all three checksum calls of the client; State is InProgress, OK or Failed, and
    /// ChecksumValue is a string.
    /// </summary>
    [DataContract]
    public class ChecksumInfo
    {
        [DataMember] public string SessionKey { get; set; }
        [DataMember] public ChecksumInfoState State { get; set; }
        [DataMember] public string ChecksumValue { get; set; }
    }

    /// <summary>
    /// A plain int constant rather than an enum member, so it compares with int fields such as
    /// AccountInfo.status without a cast.
    /// </summary>
    public static class AccountStatus
    {
        public const int Full = 2;
    }

    [DataContract]
    public class AccountInfo
    {
        [DataMember] public int accountInfoID { get; set; }
        [DataMember] public int userInfoID { get; set; }
        [DataMember] public int status { get; set; }
        [DataMember] public bool active { get; set; }
        [DataMember] public long usedSize { get; set; }
        [DataMember] public int maxSize { get; set; }
        [DataMember] public string accountTypeName { get; set; }
        [DataMember] public int accountType { get; set; }
        [DataMember] public bool trialUser { get; set; }
        [DataMember] public int ownerID { get; set; }
        [DataMember] public string changedBy { get; set; }
        [DataMember] public int hasDigiNotarKey { get; set; }
        [DataMember] public int maxVersions { get; set; }
        [DataMember] public DateTime startDate { get; set; }
        [DataMember] public DateTime endDate { get; set; }
        [DataMember] public bool hasEncryptionKey { get; set; }
        [DataMember] public bool freeAccount { get; set; }
        [DataMember] public UserProfileTypes userProfile { get; set; }
        [DataMember] public int maxBandWidthUsage { get; set; }
        [DataMember] public int period { get; set; }
        [DataMember] public bool restoreActive { get; set; }
        [DataMember] public int BlockSizeBytes { get; set; }
    }

    [DataContract]
    public class UserInfo
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string ParentReseller { get; set; }
        [DataMember] public string firstName { get; set; }
        [DataMember] public string lastName { get; set; }
        [DataMember] public string email { get; set; }
        [DataMember] public bool hasEncryptionKey { get; set; }
    }

    [DataContract]
    public class ComputerInfoEx
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    /// <summary>
    /// One file of an UploadBatchWithRetentionValueEx call; both byte arrays, DataChecksum and
    /// DataSource, are carried inside the same batch message.
    /// </summary>
    [DataContract]
    public class BatchFileItem
    {
        [DataMember] public FileInformation fileOnClient { get; set; }
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public int KeyUsedType { get; set; }
        [DataMember] public int Compressed { get; set; }
        [DataMember] public int CompressionType { get; set; }
        [DataMember] public int CompressionLevel { get; set; }
        [DataMember] public int EncryptionType { get; set; }
        [DataMember] public string ClientVersion { get; set; }
        [DataMember] public int NbVersionsToDelete { get; set; }
        [DataMember] public int Retries { get; set; }
        [DataMember] public byte[] DataChecksum { get; set; }
        [DataMember] public byte[] DataSource { get; set; }
    }

    public enum BatchFileResultType
    {
        SUCCESS,
        STORED_OK,
        QUOTA_EXCEEDED
    }

    [DataContract]
    public class BatchFileResult
    {
        [DataMember] public BatchFileResultType Result { get; set; }
        [DataMember] public string FileInfo { get; set; }
        [DataMember] public long FileSize { get; set; }
        [DataMember] public int NbRetries { get; set; }
    }

    /// <summary>
    /// Result uses RestoreBatchFileResultType, whose members are Success (0) and FileNotFound (1).
    /// </summary>
    [DataContract]
    public class RestoreBatchFileDataResult
    {
        [DataMember] public RestoreBatchFileResultType Result { get; set; }
        [DataMember] public FileVersion FileVersion { get; set; }
        [DataMember] public byte[] Data { get; set; }
    }

    [DataContract]
    public class ServerResource
    {
        [DataMember] public string ComputerName { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public ServerResourceType Type { get; set; }
    }

    [DataContract]
    public class DeleteJobProgress
    {
        [DataMember] public int Percent { get; set; }
        [DataMember] public int ProcessedFiles { get; set; }
        [DataMember] public string ProcessingFile { get; set; }
        [DataMember] public string ProcessingFolder { get; set; }
    }

    [DataContract]
    public class Key
    {
        [DataMember] public byte[] Data { get; set; }
        [DataMember] public byte[] HashData { get; set; }
    }

    public enum DigiNotarKeyVerification
    {
        Success,
        Failed,
        InvalidKey,
        ValidKey,
        Timeout
    }

    /// <summary>
    /// Values for the code argument of ServerFault.Create, e.g. code 15 (InvalidAccount) with sub
    /// code 2 gives a message starting BAWS015002.
    /// </summary>
    public enum ServerExceptionType
    {
        InvalidFile = 9,
        UserAdminLimits = 11,
        InvalidSession = 13,
        InvalidAccount = 15
    }

    public enum InvalidAccountExceptionType
    {
        InvalidCredentials = 2
    }

    [DataContract]
    public class ClientMessage
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public string Link { get; set; }
    }

    public enum FolderSizeCalculationJobState
    {
        Received,
        Finished
    }

    /// <summary>
    /// State is Received or Finished; Result holds string/long pairs as
    /// SerializableKeyValuePairOfstringlong objects with Key and Value members.
    /// </summary>
    [DataContract]
    public class FolderSizeCalculationResult
    {
        [DataMember] public FolderSizeCalculationJobState State { get; set; }
        [DataMember] public SerializableKeyValuePairOfstringlong[] Result { get; set; }
    }

    [DataContract]
    public class SerializableKeyValuePairOfstringlong
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public long Value { get; set; }
    }

    /// <summary>
    /// Declares no members, so it serializes with no content; BackupReportInfo below is the same.
    /// </summary>
    [DataContract]
    public class DownloadInfo
    {
    }

    [DataContract]
    public class BackupReportInfo
    {
    }

    /// <summary>
    /// Severity is a plain int with no enum; AddClientLogs sends an array of these.
    /// </summary>
    [DataContract]
    public class ClientLog
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public int Severity { get; set; }
        [DataMember] public DateTime Date { get; set; }
    }

    public enum EmailFormat
    {
        Text,
        Html
    }
}
