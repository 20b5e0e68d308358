/*
 * Declares the WCF service contract of the backup web service, which IGarneVioServiceClient
 * extends with channel state and timeout control, so a program's calls to the server go through
 * these operations. Each OperationContract is a request and reply exchange, and no operation is
 * marked one-way, so void operations still wait for the server's reply and its faults. Many
 * operations come in variants that add an out long byteSend parameter, which WCF carries back in
 * the reply next to the return value. WCF takes operation and parameter names from these
 * signatures, so renaming one here changes the messages the server must accept. The fixed
 * ConfigurationName is the contract name the client configuration's endpoint must use, whatever
 * the interface's namespace.
 */
using System;
using System.ServiceModel;

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    /// <summary>
    /// The backup web service's operations, as far as the programs call them.
    /// </summary>
    [ServiceContract(ConfigurationName = "GarneVioServiceReference.IGarneVioService")]
    public interface IGarneVioService
    {
        // Accounts and keys
        [OperationContract] bool CheckServer(string clientVersion);
        /// <summary>
        /// Looks the account up by computer name, while GetAccountInfoAdmin below takes a user
        /// name; both return AccountInfo.
        /// </summary>
        [OperationContract] AccountInfo GetAccountInfoEx(string computerName);
        [OperationContract] AccountInfo GetAccountInfoAdmin(string userName);
        [OperationContract] UserInfo GetUserInfo();
        [OperationContract] UserInfo GetUserInfoFull(bool withEncryptionKeyState);
        [OperationContract] ComputerInfoEx[] GetUserComputersInfo(string userName);
        [OperationContract] LicenseInfo GetLicenseInfo();
        [OperationContract] ResellerInfo GetResellerInfo(string resellerName);
        [OperationContract] string GetWebserviceVersion();
        /// <summary>
        /// Returns an int rather than a bool, so the caller reads the outcome as a code whose
        /// values this contract does not define.
        /// </summary>
        [OperationContract] int ChangePassword(string oldPassword, string newPassword);
        [OperationContract] void ChangeDefaultLaungage(ClientLanguageType language);
        [OperationContract] bool SetEncryptionKey_Question(string question);
        [OperationContract] bool DepositDigiNotarKey(Key key);
        [OperationContract] DigiNotarKeyVerification ManageDigiNotarKey(byte[] hashData);
        [OperationContract] DigiNotarKeyVerification VerifyExistenceOfCylaLixKey(byte[] hashData);
        [OperationContract] ClientMessage GetClientMessage(ClientLanguageType language);
        [OperationContract] long GetRequestSize(byte[] data);
        [OperationContract] string GetServerFileLocation(string userName);
        [OperationContract] DownloadInfo GetDownloadInfoByGuid(Guid downloadGuid);

        // Computers and folders
        [OperationContract] int AddComputer(string computerName);
        [OperationContract] void RemoveComputer(string computerName);
        [OperationContract] string[] GetComputerNames();
        /// <summary>
        /// The names come back as the return value and byteSend comes back through the out
        /// parameter of the same reply.
        /// </summary>
        [OperationContract] string[] GetComputerNamesWithByteInformation(out long byteSend);
        [OperationContract] void CreateFolder(string folderName, string path, string computerName);
        [OperationContract] RemoteMap GetFolderObject(string path, string computerName);
        [OperationContract] RemoteMap GetFolderObjectWithByteInformation(out long byteSend, string path, string computerName);
        /// <summary>
        /// Returns the metadata of a whole folder in one reply, addressed by the client-side path
        /// rather than by a RemoteMap.
        /// </summary>
        [OperationContract] FileMetadata[] GetFolderFilesMetadata(out long byteSend, string computerName, string clientPath);
        [OperationContract] void DeleteFolder(RemoteMap folder, string computerName);
        /// <summary>
        /// Starting, polling and stopping a folder size calculation all name the computer, but only
        /// this call names a folder, so the result and stop calls find the calculation by computer
        /// name alone.
        /// </summary>
        [OperationContract] void StartFolderSizeCalculation(string folderPath, string computerName);
        [OperationContract] FolderSizeCalculationResult GetFolderSizeCalculationResult(string computerName);
        [OperationContract] void StopFolderSizeCalculation(string computerName);

        // Files, versions and blocks
        [OperationContract] FileVersion[] GetFileObject(FileInformation fileOnClient, string computerName);
        [OperationContract] FileVersion[] GetFileObjectForBackup(FileInformation fileOnClient, string computerName);
        [OperationContract] FileVersion[] GetFileObjectWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName);
        [OperationContract] FileMetadata GetFileMetadata(out long byteSend, FileInformation fileOnClient, string computerName, string clientPath);
        /// <summary>
        /// Describes the new version with plain int codes for key type, compression, compression
        /// level and encryption, plus client version, backup start time and retention value; the
        /// contract gives these ints no enum types, so client and server must agree on their
        /// values.
        /// </summary>
        [OperationContract] FileVersion AddVersionExWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName, string backupMode,
            int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion, DateTime backupStartTime, int retentionValue);
        /// <summary>
        /// Sends one FileBlock; the long result and byteSend both travel back in the same reply,
        /// and resume is passed to the server as a flag.
        /// </summary>
        [OperationContract] long UploadFileWithByteInformation(out long byteSend, FileBlock block, bool resume);
        [OperationContract] BatchFileResult[] UploadBatchWithRetentionValueEx(out long byteSend, BatchFileItem[] files, bool retryBatch, int retentionValue, DateTime backupStartTime);
        /// <summary>
        /// Addresses a block by a long number and an int size, while GetCheckSums uses an int block
        /// number, so a block number above Int32.MaxValue fits here but not there.
        /// </summary>
        [OperationContract] FileBlock DownloadFile(string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock);
        [OperationContract] FileBlock DownloadFileWithByteInformation(out long byteSend, string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock);
        /// <summary>
        /// Restores a batch of files of one computer as they stood at restoreDate, returning one
        /// result per file together with byteSend.
        /// </summary>
        [OperationContract] RestoreBatchFileDataResult[] DownloadBatchWithByteInformationEx(out long byteSend, FileInformation[] files, string computerName, DateTime restoreDate);
        [OperationContract] FileVersion GetSourceVersion(FileVersion patchVersion);
        [OperationContract] fileCheckSumBlock GetCheckSums(string fullName, int blockNumber, int bufferSize);
        [OperationContract] bool VerifyUpload(long oldSize, long newSize);
        /// <summary>
        /// Same check as VerifyUpload, but also returns the account's used size through the out
        /// parameter.
        /// </summary>
        [OperationContract] bool VerifyUploadEx(out long usedAccountSize, long oldSize, long newSize);
        /// <summary>
        /// Checksums can run as a server task: this call returns a ChecksumInfo, and the result is
        /// fetched later by a session key string; CalculateChecksum instead takes a wait flag.
        /// </summary>
        [OperationContract] ChecksumInfo StartFileChecksumCalculationTask(string fullName);
        [OperationContract] ChecksumInfo GetFileChecksumCalculationResult(string sessionKey);
        [OperationContract] ChecksumInfo CalculateChecksum(string fullName, bool wait);
        [OperationContract] string GetUploadChecksumForFile(string fullName);
        [OperationContract] void DeleteVersionEx(FileVersion version, bool deleteRelated);

        // Retention and delete
        [OperationContract] void RetentionDeleteFile(FileInformation file, string computerName, DeleteCriteria criteria);
        [OperationContract] void RetentionDeleteFolder(RemoteMap folder, string computerName, DeleteCriteria criteria);
        [OperationContract] void RetentionDeleteComputer(string computerName, DeleteCriteria criteria);
        [OperationContract] DeleteJobProgress[] GetDeleteJobsStatus();
        [OperationContract] void ResetRetentionValue(ServerResource[] resources, int retentionValue);
        [OperationContract] void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupStartTime);

        // E-mail and logs
        [OperationContract] void SendEMail(string subject, string userName, string body);
        [OperationContract] void SendEMailAdmin(ResellerEmailTypes type, ClientLanguageType language, string userName, string text);
        [OperationContract] void SendStatusReportEMail(BackupReportInfo report, ClientLanguageType language, string userName);
        /// <summary>
        /// Log lines go as two separate arrays of messages and dates, whose lengths the contract
        /// does not tie together; this variant returns a bool where SendStatusReportEMail returns
        /// nothing.
        /// </summary>
        [OperationContract] bool SendStatusReportEMail_Ex(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates);
        [OperationContract] bool SendEMailAdminWithLogs(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates);
        [OperationContract] void AddClientLogs(string userName, string computerName, ClientLog[] logs);
    }
}
