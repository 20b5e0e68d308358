/*
 * Wraps a WCF ClientBase channel to IGarneVioService behind IGarneVioServiceClient. The
 * constructor sets the expected DNS identity to the URL's host and sets up peer-trust checking of
 * the service certificate, with a certificate found in the current user's TrustedPeople store.
 * Settings like these take effect only if made before the channel is first created, which happens
 * on the first call or the first use of InnerChannel. Each service operation is a one-line forward
 * to Channel. Timeout, response tracking and Dispose work on InnerChannel or on a
 * LoggingEndpointBehavior if the endpoint has one.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace GarneVio.GarneVioWebService.GarneVioServiceReference
{
    /// <summary>
    /// The proxy of the backup web service: each operation goes to the channel.
    /// </summary>
    public class GarneVioServiceClient : ClientBase<IGarneVioService>, IGarneVioServiceClient
    {
        /// <summary>
        /// The server is known by its certificate, named after the server's host and trusted when
        /// it stands in the user's TrustedPeople store.
        /// </summary>
        public GarneVioServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
            // Host is the bare host name, e.g. a URI with host server1 and port 8443 gives
            // server1.
            var host = remoteAddress.Uri.Host;
            // The new address keeps the URI but replaces any identity or headers of remoteAddress,
            // so WCF expects the service certificate to be issued to the host name.
            Endpoint.Address = new EndpointAddress(remoteAddress.Uri, new DnsEndpointIdentity(host));
            // PeerTrust accepts a service certificate only if it is present in the TrustedPeople
            // store, without chain checks.
            ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerTrust;
            // Current user's store, opened read-only because it is only searched.
            var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // FindBySubjectName matches substrings, and validOnly false also returns expired
            // certificates; FirstOrDefault takes the first hit or sets null when none is found,
            // e.g. host srv also matches a certificate for srv2.
            ClientCredentials.ServiceCertificate.DefaultCertificate =
                store.Certificates.Find(X509FindType.FindBySubjectName, host, false).OfType<X509Certificate2>().FirstOrDefault();
            store.Close();
        }

        /// <summary>
        /// Reflects the address built in the constructor from remoteAddress.
        /// </summary>
        public string Url => Endpoint.Address.Uri.ToString();

        /// <summary>
        /// Milliseconds cut to int, e.g. a one-minute timeout gives 60000.
        /// </summary>
        public int Timeout => (int)InnerChannel.OperationTimeout.TotalMilliseconds;

        /// <summary>
        /// Applies to later calls on this channel; SetTimeout(2500) makes Timeout return 2500.
        /// </summary>
        public void SetTimeout(int milliseconds)
        {
            InnerChannel.OperationTimeout = TimeSpan.FromMilliseconds(milliseconds);
        }

        /// <summary>
        /// Find returns the first behavior of that type or null; without one, tracking is not set
        /// up and nothing is reported.
        /// </summary>
        public void InitResponseTracking(string logsFolderPath, bool shouldTrack)
        {
            Endpoint.Behaviors.Find<LoggingEndpointBehavior>()?.InitResponseTracking(logsFolderPath, shouldTrack);
        }

        /// <summary>
        /// 0 means either no LoggingEndpointBehavior or a length of 0 from it; callers cannot tell
        /// these apart.
        /// </summary>
        public long GetResponseLength(string actionName)
        {
            var logging = Endpoint.Behaviors.Find<LoggingEndpointBehavior>();
            return logging == null ? 0 : logging.GetResponceLength(actionName);
        }

        /// <summary>
        /// A faulted channel cannot be closed, so it is aborted; Close may still throw
        /// CommunicationException or TimeoutException while shutting down, and then Abort releases
        /// the channel instead, while any other exception from Close propagates.
        /// </summary>
        public void Dispose()
        {
            if (State == CommunicationState.Faulted)
                Abort();
            else
                try { Close(); } catch (CommunicationException) { Abort(); } catch (TimeoutException) { Abort(); }
        }

        /// <summary>
        /// Every forward from here on calls the operation of the same name on Channel with its
        /// arguments in order, adding no logic, so results, out values and faults pass through
        /// unchanged.
        /// </summary>
        public bool CheckServer(string clientVersion) => Channel.CheckServer(clientVersion);
        public AccountInfo GetAccountInfoEx(string computerName) => Channel.GetAccountInfoEx(computerName);
        public AccountInfo GetAccountInfoAdmin(string userName) => Channel.GetAccountInfoAdmin(userName);
        public UserInfo GetUserInfo() => Channel.GetUserInfo();
        public UserInfo GetUserInfoFull(bool withEncryptionKeyState) => Channel.GetUserInfoFull(withEncryptionKeyState);
        public ComputerInfoEx[] GetUserComputersInfo(string userName) => Channel.GetUserComputersInfo(userName);
        public LicenseInfo GetLicenseInfo() => Channel.GetLicenseInfo();
        public ResellerInfo GetResellerInfo(string resellerName) => Channel.GetResellerInfo(resellerName);
        public string GetWebserviceVersion() => Channel.GetWebserviceVersion();
        public int ChangePassword(string oldPassword, string newPassword) => Channel.ChangePassword(oldPassword, newPassword);
        public void ChangeDefaultLaungage(ClientLanguageType language) => Channel.ChangeDefaultLaungage(language);
        public bool SetEncryptionKey_Question(string question) => Channel.SetEncryptionKey_Question(question);
        public bool DepositDigiNotarKey(Key key) => Channel.DepositDigiNotarKey(key);
        public DigiNotarKeyVerification ManageDigiNotarKey(byte[] hashData) => Channel.ManageDigiNotarKey(hashData);
        public DigiNotarKeyVerification VerifyExistenceOfCylaLixKey(byte[] hashData) => Channel.VerifyExistenceOfCylaLixKey(hashData);
        public ClientMessage GetClientMessage(ClientLanguageType language) => Channel.GetClientMessage(language);
        public long GetRequestSize(byte[] data) => Channel.GetRequestSize(data);
        public string GetServerFileLocation(string userName) => Channel.GetServerFileLocation(userName);
        public DownloadInfo GetDownloadInfoByGuid(Guid downloadGuid) => Channel.GetDownloadInfoByGuid(downloadGuid);
        public int AddComputer(string computerName) => Channel.AddComputer(computerName);
        public void RemoveComputer(string computerName) => Channel.RemoveComputer(computerName);
        public string[] GetComputerNames() => Channel.GetComputerNames();
        /// <summary>
        /// Out values such as byteSend are assigned from the service reply before the call returns.
        /// </summary>
        public string[] GetComputerNamesWithByteInformation(out long byteSend) => Channel.GetComputerNamesWithByteInformation(out byteSend);
        public void CreateFolder(string folderName, string path, string computerName) => Channel.CreateFolder(folderName, path, computerName);
        public RemoteMap GetFolderObject(string path, string computerName) => Channel.GetFolderObject(path, computerName);
        public RemoteMap GetFolderObjectWithByteInformation(out long byteSend, string path, string computerName) => Channel.GetFolderObjectWithByteInformation(out byteSend, path, computerName);
        public FileMetadata[] GetFolderFilesMetadata(out long byteSend, string computerName, string clientPath) => Channel.GetFolderFilesMetadata(out byteSend, computerName, clientPath);
        public void DeleteFolder(RemoteMap folder, string computerName) => Channel.DeleteFolder(folder, computerName);
        /// <summary>
        /// Start, get and stop are keyed only by computerName, and the result's State is Received
        /// or Finished.
        /// </summary>
        public void StartFolderSizeCalculation(string folderPath, string computerName) => Channel.StartFolderSizeCalculation(folderPath, computerName);
        public FolderSizeCalculationResult GetFolderSizeCalculationResult(string computerName) => Channel.GetFolderSizeCalculationResult(computerName);
        public void StopFolderSizeCalculation(string computerName) => Channel.StopFolderSizeCalculation(computerName);
        public FileVersion[] GetFileObject(FileInformation fileOnClient, string computerName) => Channel.GetFileObject(fileOnClient, computerName);
        public FileVersion[] GetFileObjectForBackup(FileInformation fileOnClient, string computerName) => Channel.GetFileObjectForBackup(fileOnClient, computerName);
        public FileVersion[] GetFileObjectWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName) => Channel.GetFileObjectWithByteInformation(out byteSend, fileOnClient, computerName);
        public FileMetadata GetFileMetadata(out long byteSend, FileInformation fileOnClient, string computerName, string clientPath) => Channel.GetFileMetadata(out byteSend, fileOnClient, computerName, clientPath);
        /// <summary>
        /// Many adjacent int parameters: swapping keyUsedType, compressed, compressionType,
        /// compressionLevel or encryptionType still compiles, so keep the order.
        /// </summary>
        public FileVersion AddVersionExWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName, string backupMode, int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion, DateTime backupStartTime, int retentionValue) => Channel.AddVersionExWithByteInformation(out byteSend, fileOnClient, computerName, backupMode, keyUsedType, compressed, compressionType, compressionLevel, encryptionType, clientVersion, backupStartTime, retentionValue);
        /// <summary>
        /// The whole FileBlock, Data included, travels in one request message.
        /// </summary>
        public long UploadFileWithByteInformation(out long byteSend, FileBlock block, bool resume) => Channel.UploadFileWithByteInformation(out byteSend, block, resume);
        public BatchFileResult[] UploadBatchWithRetentionValueEx(out long byteSend, BatchFileItem[] files, bool retryBatch, int retentionValue, DateTime backupStartTime) => Channel.UploadBatchWithRetentionValueEx(out byteSend, files, retryBatch, retentionValue, backupStartTime);
        public FileBlock DownloadFile(string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock) => Channel.DownloadFile(fullName, blockNumber, blockSize, compress, lastBlock);
        public FileBlock DownloadFileWithByteInformation(out long byteSend, string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock) => Channel.DownloadFileWithByteInformation(out byteSend, fullName, blockNumber, blockSize, compress, lastBlock);
        /// <summary>
        /// Each entry's Result is Success or FileNotFound.
        /// </summary>
        public RestoreBatchFileDataResult[] DownloadBatchWithByteInformationEx(out long byteSend, FileInformation[] files, string computerName, DateTime restoreDate) => Channel.DownloadBatchWithByteInformationEx(out byteSend, files, computerName, restoreDate);
        public FileVersion GetSourceVersion(FileVersion patchVersion) => Channel.GetSourceVersion(patchVersion);
        public fileCheckSumBlock GetCheckSums(string fullName, int blockNumber, int bufferSize) => Channel.GetCheckSums(fullName, blockNumber, bufferSize);
        public bool VerifyUpload(long oldSize, long newSize) => Channel.VerifyUpload(oldSize, newSize);
        public bool VerifyUploadEx(out long usedAccountSize, long oldSize, long newSize) => Channel.VerifyUploadEx(out usedAccountSize, oldSize, newSize);
        /// <summary>
        /// The returned ChecksumInfo carries a SessionKey string, the same type
        /// GetFileChecksumCalculationResult takes, and a State to poll.
        /// </summary>
        public ChecksumInfo StartFileChecksumCalculationTask(string fullName) => Channel.StartFileChecksumCalculationTask(fullName);
        public ChecksumInfo GetFileChecksumCalculationResult(string sessionKey) => Channel.GetFileChecksumCalculationResult(sessionKey);
        public ChecksumInfo CalculateChecksum(string fullName, bool wait) => Channel.CalculateChecksum(fullName, wait);
        public string GetUploadChecksumForFile(string fullName) => Channel.GetUploadChecksumForFile(fullName);
        public void DeleteVersionEx(FileVersion version, bool deleteRelated) => Channel.DeleteVersionEx(version, deleteRelated);
        public void RetentionDeleteFile(FileInformation file, string computerName, DeleteCriteria criteria) => Channel.RetentionDeleteFile(file, computerName, criteria);
        public void RetentionDeleteFolder(RemoteMap folder, string computerName, DeleteCriteria criteria) => Channel.RetentionDeleteFolder(folder, computerName, criteria);
        public void RetentionDeleteComputer(string computerName, DeleteCriteria criteria) => Channel.RetentionDeleteComputer(computerName, criteria);
        public DeleteJobProgress[] GetDeleteJobsStatus() => Channel.GetDeleteJobsStatus();
        public void ResetRetentionValue(ServerResource[] resources, int retentionValue) => Channel.ResetRetentionValue(resources, retentionValue);
        public void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupStartTime) => Channel.UpdateRetentionInfo(records, retentionValue, backupStartTime);
        public void SendEMail(string subject, string userName, string body) => Channel.SendEMail(subject, userName, body);
        public void SendEMailAdmin(ResellerEmailTypes type, ClientLanguageType language, string userName, string text) => Channel.SendEMailAdmin(type, language, userName, text);
        public void SendStatusReportEMail(BackupReportInfo report, ClientLanguageType language, string userName) => Channel.SendStatusReportEMail(report, language, userName);
        /// <summary>
        /// logMessages and logDates are sent as given; their lengths are not compared here.
        /// </summary>
        public bool SendStatusReportEMail_Ex(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates) => Channel.SendStatusReportEMail_Ex(report, language, userName, logMessages, logDates);
        public bool SendEMailAdminWithLogs(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates) => Channel.SendEMailAdminWithLogs(report, language, userName, logMessages, logDates);
        public void AddClientLogs(string userName, string computerName, ClientLog[] logs) => Channel.AddClientLogs(userName, computerName, logs);
    }
}
