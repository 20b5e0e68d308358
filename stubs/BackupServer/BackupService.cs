/*
 * Stand-in for the backup web service's operations: only those the programs call, working on the
 * accounts of AccountStore. A file version's blocks are kept as uploaded; a download's block 0
 * only tells the block count, and block i (from 1) is the i-th block uploaded.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using GarneVio.GarneVioWebService.ExceptionHelpers;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Stubs.BackupServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class BackupService : IGarneVioService
    {
        private const int MaxSizeMB = 10240;
        private static readonly StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;
        private readonly AccountStore store;

        public BackupService(AccountStore store)
        {
            this.store = store;
        }

        private static string UserName
        {
            get
            {
                var token = OperationContext.Current.IncomingMessageProperties.Security.IncomingSupportingTokens
                    .Select(t => t.SecurityToken).OfType<UserNameSecurityToken>().First();
                return token.UserName;
            }
        }

        private T Use<T>(Func<Account, T> action)
        {
            return store.Use(UserName, action);
        }

        private void Use(Action<Account> action)
        {
            store.Use(UserName, action);
        }

        #region Paths and versions

        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, IgnoreCase);
        }

        /// <summary>A folder path as stored: backslashes, no outer slashes, no leading computer name.</summary>
        private static string Normalize(string path, string computer)
        {
            var result = (path ?? string.Empty).Replace('/', '\\').Trim('\\');
            if (Same(result, computer))
                return string.Empty;
            return result.StartsWith(computer + "\\", IgnoreCase) ? result.Substring(computer.Length + 1) : result;
        }

        private static string FolderKey(string computer, string path)
        {
            return path.Length == 0 ? computer : computer + "\\" + path;
        }

        private static void AddFolder(Account account, string computer, string path)
        {
            if (!account.Computers.Any(c => Same(c, computer)))
                account.Computers.Add(computer);
            var key = computer;
            foreach (var part in path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                key += "\\" + part;
                if (!account.Folders.Any(f => Same(f, key)))
                    account.Folders.Add(key);
            }
        }

        private static bool IsUnder(StoredVersion version, string computer, string path)
        {
            return Same(version.Computer, computer) &&
                   (path.Length == 0 || Same(version.Version.Path, path) || version.Version.Path.StartsWith(path + "\\", IgnoreCase));
        }

        /// <summary>Versions of one file, oldest first.</summary>
        private static List<StoredVersion> VersionsOf(Account account, string computer, FileInformation file)
        {
            var path = Normalize(file.Path, computer);
            return account.Versions.Where(v => Same(v.Computer, computer) && Same(v.Version.Path, path) && Same(v.Version.Name, file.Name))
                          .OrderBy(v => v.Version.versionNumber).ThenBy(v => v.Version.FileID).ToList();
        }

        private static StoredVersion Find(Account account, string fullName)
        {
            return account.Versions.FirstOrDefault(v => Same(v.Version.fullName, fullName));
        }

        private static string BlockFile(Account account, StoredVersion version, long block)
        {
            return Path.Combine(account.Folder, "blocks", version.Version.FileID.ToString(), block.ToString());
        }

        private static byte[] ReadAll(Account account, StoredVersion version)
        {
            return version.Blocks.SelectMany(b => File.ReadAllBytes(BlockFile(account, version, b))).ToArray();
        }

        private static void Complete(Account account, StoredVersion version)
        {
            version.Version.isPending = false;
            version.Version.SizeOnServer = version.Blocks.Sum(b => new FileInfo(BlockFile(account, version, b)).Length);
        }

        private static void Remove(Account account, IEnumerable<StoredVersion> versions)
        {
            foreach (var version in versions.ToList())
            {
                account.Versions.Remove(version);
                var blocks = Path.GetDirectoryName(BlockFile(account, version, 0));
                if (Directory.Exists(blocks))
                    Directory.Delete(blocks, true);
            }
        }

        private static StoredVersion AddVersion(Account account, FileInformation file, string computer, string backupMode, int retention, DateTime backupDate)
        {
            var path = Normalize(file.Path, computer);
            AddFolder(account, computer, path);
            var type = backupMode == "cs" ? FileVersionType.CheckSum
                     : backupMode == "patch" ? FileVersionType.Patch
                     : backupMode == "diff" ? FileVersionType.Diff
                     : FileVersionType.Source;
            var previous = VersionsOf(account, computer, file).LastOrDefault(v => v.Type != FileVersionType.CheckSum);
            int previousNumber = previous == null ? 0 : previous.Version.versionNumber;
            // A checksum index belongs to the version it describes and shares its number.
            int number = type == FileVersionType.CheckSum ? Math.Max(previousNumber, 1) : previousNumber + 1;
            var stored = new StoredVersion
            {
                Computer = computer,
                Type = type,
                Retention = retention,
                BackupDate = backupDate == DateTime.MinValue ? DateTime.UtcNow : backupDate,
                Version = new FileVersion
                {
                    Name = file.Name,
                    Path = path,
                    Size = file.Size,
                    dateCreated = file.dateCreated,
                    dateChanged = file.dateChanged,
                    FileID = ++account.LastId,
                    versionNumber = number,
                    sourceVersionOfPatch = type == FileVersionType.Patch ? previousNumber : 0,
                    isPending = true,
                    fullName = string.Format("{0}.{1}{2}", FolderKey(computer, path) + "\\" + file.Name, number,
                                             string.IsNullOrEmpty(backupMode) ? string.Empty : "." + backupMode)
                }
            };
            account.Versions.Add(stored);
            return stored;
        }

        private static FileMetadataInfo MetadataInfo(StoredVersion version)
        {
            return version == null ? null : new FileMetadataInfo
            {
                FileId = version.Version.FileID,
                FileName = version.Version.Name,
                FileType = version.Type,
                Size = version.Version.Size,
                CreationDate = version.Version.dateCreated,
                ModificatinDate = version.Version.dateChanged,
                Retention = version.Retention
            };
        }

        private static FileMetadata Metadata(List<StoredVersion> versions)
        {
            var complete = versions.Where(v => !v.Version.isPending).ToList();
            return new FileMetadata
            {
                Source = MetadataInfo(complete.LastOrDefault(v => v.Type != FileVersionType.CheckSum)),
                Checksum = MetadataInfo(complete.LastOrDefault(v => v.Type == FileVersionType.CheckSum))
            };
        }

        private static FileVersion[] FileVersions(Account account, FileInformation file, string computer)
        {
            return VersionsOf(account, computer, file).Where(v => v.Type != FileVersionType.CheckSum).Select(v => v.Version).ToArray();
        }

        private static void DeleteByCriteria(Account account, IEnumerable<StoredVersion> versions, DeleteCriteria criteria)
        {
            var selected = versions.ToList();
            if (criteria != null && criteria.DeleteAllBefore.HasValue)
                selected = selected.Where(v => v.BackupDate < criteria.DeleteAllBefore.Value).ToList();
            if (criteria != null && criteria.KeepLatestVersion)
                selected = selected.Where(v => v.Version.versionNumber < account.Versions.Where(o => Same(o.Computer, v.Computer) &&
                    Same(o.Version.Path, v.Version.Path) && Same(o.Version.Name, v.Version.Name)).Max(o => o.Version.versionNumber)).ToList();
            Remove(account, selected);
        }

        private static AccountInfo Info(Account account)
        {
            long used = account.Versions.Sum(v => v.Version.SizeOnServer);
            return new AccountInfo
            {
                accountInfoID = 1,
                userInfoID = 1,
                status = used >= MaxSizeMB * 1048576L ? AccountStatus.Full : 0,
                active = true,
                usedSize = used,
                maxSize = MaxSizeMB,
                accountTypeName = "Professional",
                accountType = (int)UserProfileTypes.Professional,
                userProfile = UserProfileTypes.Professional,
                maxVersions = 30,
                startDate = DateTime.Today,
                endDate = DateTime.Today.AddYears(10),
                hasEncryptionKey = account.KeyHash != null,
                hasDigiNotarKey = account.KeyHash != null ? 1 : 0,
                restoreActive = true,
                BlockSizeBytes = 1048576
            };
        }

        #endregion

        #region Accounts and keys

        public bool CheckServer(string clientVersion) => true;

        public AccountInfo GetAccountInfoEx(string computerName) => Use(Info);

        public AccountInfo GetAccountInfoAdmin(string userName) => Use(Info);

        public UserInfo GetUserInfo() => GetUserInfoFull(false);

        public UserInfo GetUserInfoFull(bool withEncryptionKeyState)
        {
            var user = store.FindUser(UserName);
            return new UserInfo
            {
                ID = 1,
                firstName = user[0],
                lastName = string.Empty,
                email = user.Length > 2 ? user[2] : string.Empty,
                hasEncryptionKey = Use(a => a.KeyHash != null)
            };
        }

        public ComputerInfoEx[] GetUserComputersInfo(string userName) =>
            Use(a => a.Computers.Select((c, i) => new ComputerInfoEx { Id = i + 1, Name = c }).ToArray());

        public LicenseInfo GetLicenseInfo() => new LicenseInfo { isValid = true, isActive = true, productName = "GarneVio backup server stand-in", registeredDNS = "127.0.0.1", SubLicenseHosts = new string[0], serverType = ServerLicenseTypes.Standard };

        public ResellerInfo GetResellerInfo(string resellerName) => new ResellerInfo { ResellerUserName = resellerName, serviceName = "GarneVio", isAllowedRestore = true };

        public string GetWebserviceVersion() => "4.5.0.0";

        public int ChangePassword(string oldPassword, string newPassword)
        {
            if (store.FindUser(UserName)[1] != oldPassword)
                return 0;
            store.ChangePassword(UserName, newPassword);
            return 1;
        }

        public void ChangeDefaultLaungage(ClientLanguageType language) => Use(a => { a.Language = language; });

        public bool SetEncryptionKey_Question(string question) => Use(a => { a.KeyQuestion = question; return true; });

        public bool DepositDigiNotarKey(Key key)
        {
            return Use(a =>
            {
                if (a.KeyHash != null)
                    throw ServerFault.Create((int)ServerExceptionType.UserAdminLimits, 904, "The encryption key is already stored.");
                a.KeyHash = key.HashData;
                return true;
            });
        }

        public DigiNotarKeyVerification ManageDigiNotarKey(byte[] hashData) =>
            Use(a => a.KeyHash == null || a.KeyHash.SequenceEqual(hashData) ? DigiNotarKeyVerification.Success : DigiNotarKeyVerification.Failed);

        public DigiNotarKeyVerification VerifyExistenceOfCylaLixKey(byte[] hashData) =>
            Use(a => a.KeyHash == null || a.KeyHash.SequenceEqual(hashData) ? DigiNotarKeyVerification.Success : DigiNotarKeyVerification.InvalidKey);

        public ClientMessage GetClientMessage(ClientLanguageType language) => new ClientMessage { Message = string.Empty, Link = string.Empty };

        public long GetRequestSize(byte[] data) => data == null ? 0 : data.Length;

        public string GetServerFileLocation(string userName) => Use(a => a.Folder);

        public DownloadInfo GetDownloadInfoByGuid(Guid downloadGuid) => null;

        #endregion

        #region Computers and folders

        public int AddComputer(string computerName) => Use(a => { AddFolder(a, computerName, string.Empty); return 1; });

        public void RemoveComputer(string computerName)
        {
            Use(a =>
            {
                Remove(a, a.Versions.Where(v => Same(v.Computer, computerName)));
                a.Folders.RemoveAll(f => f.StartsWith(computerName + "\\", IgnoreCase));
                a.Computers.RemoveAll(c => Same(c, computerName));
            });
        }

        public string[] GetComputerNames() => Use(a => a.Computers.ToArray());

        public string[] GetComputerNamesWithByteInformation(out long byteSend)
        {
            byteSend = 0;
            return GetComputerNames();
        }

        public void CreateFolder(string folderName, string path, string computerName) =>
            Use(a => AddFolder(a, computerName, Normalize(Normalize(path, computerName) + "\\" + folderName, computerName)));

        public RemoteMap GetFolderObject(string path, string computerName)
        {
            return Use(a =>
            {
                var folder = Normalize(path, computerName);
                var prefix = FolderKey(computerName, folder) + "\\";
                var files = a.Versions.Where(v => Same(v.Computer, computerName) && Same(v.Version.Path, folder) && v.Type != FileVersionType.CheckSum)
                             .GroupBy(v => v.Version.Name, StringComparer.OrdinalIgnoreCase).ToList();
                if (!a.Computers.Any(c => Same(c, computerName)) || folder.Length > 0 && !a.Folders.Any(f => Same(f, FolderKey(computerName, folder))) && files.Count == 0)
                    return null;
                return new RemoteMap
                {
                    Path = folder,
                    listOfSubDirs = a.Folders.Where(f => f.StartsWith(prefix, IgnoreCase))
                                     .Select(f => f.Substring(prefix.Length).Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray(),
                    objFolderFiles = files.Select(g =>
                    {
                        var last = g.OrderBy(v => v.Version.versionNumber).Last();
                        return new RemoteMapFile
                        {
                            fileName = last.Version.Name,
                            fileIsPending = last.Version.isPending,
                            fileSize_LastVersion = last.Version.Size,
                            fileVersionCount = g.Count(),
                            RetentionValue = last.Retention
                        };
                    }).ToArray()
                };
            });
        }

        public RemoteMap GetFolderObjectWithByteInformation(out long byteSend, string path, string computerName)
        {
            byteSend = 0;
            return GetFolderObject(path, computerName);
        }

        public FileMetadata[] GetFolderFilesMetadata(out long byteSend, string computerName, string clientPath)
        {
            byteSend = 0;
            return Use(a =>
            {
                var folder = Normalize(clientPath, computerName);
                return a.Versions.Where(v => Same(v.Computer, computerName) && Same(v.Version.Path, folder))
                        .GroupBy(v => v.Version.Name, StringComparer.OrdinalIgnoreCase)
                        .Select(g => Metadata(g.OrderBy(v => v.Version.versionNumber).ToList()))
                        .Where(m => m.Source != null).ToArray();
            });
        }

        public void DeleteFolder(RemoteMap folder, string computerName) => RetentionDeleteFolder(folder, computerName, null);

        private readonly Dictionary<string, SerializableKeyValuePairOfstringlong[]> folderSizes = new Dictionary<string, SerializableKeyValuePairOfstringlong[]>();

        public void StartFolderSizeCalculation(string folderPath, string computerName)
        {
            var sizes = Use(a =>
            {
                var root = Normalize(folderPath, computerName);
                var folders = a.Folders.Select(f => Normalize(f, computerName))
                               .Where(f => root.Length == 0 || Same(f, root) || f.StartsWith(root + "\\", IgnoreCase)).ToList();
                return folders.Select(f => new SerializableKeyValuePairOfstringlong
                {
                    Key = f + "\\",
                    Value = a.Versions.Where(v => IsUnder(v, computerName, f)).Sum(v => v.Version.SizeOnServer)
                }).ToArray();
            });
            lock (folderSizes)
                folderSizes[UserName + "\\" + computerName] = sizes;
        }

        public FolderSizeCalculationResult GetFolderSizeCalculationResult(string computerName)
        {
            lock (folderSizes)
            {
                SerializableKeyValuePairOfstringlong[] sizes;
                folderSizes.TryGetValue(UserName + "\\" + computerName, out sizes);
                return new FolderSizeCalculationResult { State = FolderSizeCalculationJobState.Finished, Result = sizes ?? new SerializableKeyValuePairOfstringlong[0] };
            }
        }

        public void StopFolderSizeCalculation(string computerName)
        {
            lock (folderSizes)
                folderSizes.Remove(UserName + "\\" + computerName);
        }

        #endregion

        #region Files, versions and blocks

        public FileVersion[] GetFileObject(FileInformation fileOnClient, string computerName) => Use(a => FileVersions(a, fileOnClient, computerName));

        public FileVersion[] GetFileObjectForBackup(FileInformation fileOnClient, string computerName) => GetFileObject(fileOnClient, computerName);

        public FileVersion[] GetFileObjectWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName)
        {
            byteSend = 0;
            return GetFileObject(fileOnClient, computerName);
        }

        public FileMetadata GetFileMetadata(out long byteSend, FileInformation fileOnClient, string computerName, string clientPath)
        {
            byteSend = 0;
            return Use(a => Metadata(VersionsOf(a, computerName, fileOnClient)));
        }

        public FileVersion AddVersionExWithByteInformation(out long byteSend, FileInformation fileOnClient, string computerName, string backupMode,
            int keyUsedType, int compressed, int compressionType, int compressionLevel, int encryptionType, string clientVersion, DateTime backupStartTime, int retentionValue)
        {
            byteSend = 0;
            return Use(a =>
            {
                var version = AddVersion(a, fileOnClient, computerName, backupMode, retentionValue, backupStartTime).Version;
                version.KeyUsed = keyUsedType;
                version.Compressed = compressed;
                version.CompressionType = compressionType;
                version.CompressionLevel = compressionLevel;
                version.EncryptionType = encryptionType;
                version.ClientVersion = clientVersion;
                return version;
            });
        }

        /// <summary>
        /// Stores one uploaded block. Block numbers run from 0 to blockCount; the last one completes
        /// the version, as does a single block sent whole (block count -1). A resuming first call
        /// carries no data and learns the last block stored.
        /// </summary>
        public long UploadFileWithByteInformation(out long byteSend, FileBlock block, bool resume)
        {
            byteSend = block.Data == null ? 0 : block.Data.Length;
            return Use(a =>
            {
                var version = Find(a, block.fullName);
                if (version == null)
                    throw ServerFault.Create((int)ServerExceptionType.InvalidFile, 1, "Unknown file " + block.fullName);
                if (resume && block.blockNumber == 0)
                    return version.Blocks.Count == 0 ? 0 : version.Blocks.Max();
                long number = Math.Max(block.blockNumber, 0);
                if (block.Data != null && (block.blockCount < 0 || number <= block.blockCount))
                {
                    var file = BlockFile(a, version, number);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, block.Data);
                    if (!version.Blocks.Contains(number))
                        version.Blocks.Add(number);
                    version.Blocks.Sort();
                }
                if (block.blockCount < 0 || number >= block.blockCount)
                    Complete(a, version);
                return number;
            });
        }

        public BatchFileResult[] UploadBatchWithRetentionValueEx(out long byteSend, BatchFileItem[] files, bool retryBatch, int retentionValue, DateTime backupStartTime)
        {
            byteSend = files.Sum(f => (long)(f.DataSource ?? new byte[0]).Length + (f.DataChecksum ?? new byte[0]).Length);
            return Use(a => files.Select(item =>
            {
                foreach (var part in new[] { Tuple.Create("src", item.DataSource), Tuple.Create("cs", item.DataChecksum) }.Where(p => p.Item2 != null))
                {
                    var version = AddVersion(a, item.fileOnClient, item.ComputerName, part.Item1, retentionValue, backupStartTime);
                    version.Version.Compressed = item.Compressed;
                    version.Version.CompressionType = item.CompressionType;
                    version.Version.CompressionLevel = item.CompressionLevel;
                    version.Version.EncryptionType = item.EncryptionType;
                    version.Version.KeyUsed = item.KeyUsedType;
                    version.Version.ClientVersion = item.ClientVersion;
                    var file = BlockFile(a, version, 0);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, part.Item2);
                    version.Blocks.Add(0);
                    Complete(a, version);
                }
                return new BatchFileResult
                {
                    Result = BatchFileResultType.SUCCESS,
                    FileInfo = item.fileOnClient.Path + "\\" + item.fileOnClient.Name,
                    FileSize = item.fileOnClient.Size,
                    NbRetries = item.Retries
                };
            }).ToArray());
        }

        public FileBlock DownloadFile(string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock)
        {
            return Use(a =>
            {
                var version = Find(a, fullName);
                if (version == null || blockNumber > version.Blocks.Count)
                    return null;
                var data = blockNumber == 0 ? null : File.ReadAllBytes(BlockFile(a, version, version.Blocks[(int)blockNumber - 1]));
                return new FileBlock
                {
                    fullName = fullName,
                    blockNumber = blockNumber,
                    blockCount = version.Blocks.Count,
                    blockSize = data == null ? blockSize : data.Length,
                    Data = data
                };
            });
        }

        public FileBlock DownloadFileWithByteInformation(out long byteSend, string fullName, long blockNumber, int blockSize, bool compress, bool lastBlock)
        {
            byteSend = 0;
            return DownloadFile(fullName, blockNumber, blockSize, compress, lastBlock);
        }

        public RestoreBatchFileDataResult[] DownloadBatchWithByteInformationEx(out long byteSend, FileInformation[] files, string computerName, DateTime restoreDate)
        {
            byteSend = 0;
            return Use(a => files.Select(file =>
            {
                // The batch names each file's computer as the first part of its path.
                var computer = (file.Path ?? string.Empty).Trim('\\').Split('\\')[0];
                var versions = VersionsOf(a, computer, file).Where(v => v.Type != FileVersionType.CheckSum && !v.Version.isPending).ToList();
                var version = versions.LastOrDefault(v => restoreDate == DateTime.MinValue || v.BackupDate <= restoreDate) ?? versions.LastOrDefault();
                return version == null
                    ? new RestoreBatchFileDataResult { Result = RestoreBatchFileResultType.FileNotFound }
                    : new RestoreBatchFileDataResult { Result = RestoreBatchFileResultType.Success, FileVersion = version.Version, Data = ReadAll(a, version) };
            }).ToArray());
        }

        public FileVersion GetSourceVersion(FileVersion patchVersion)
        {
            return Use(a =>
            {
                var patch = Find(a, patchVersion.fullName);
                return patch == null ? null : VersionsOf(a, patch.Computer, patch.Version)
                    .FirstOrDefault(v => v.Type != FileVersionType.CheckSum && v.Version.versionNumber == patch.Version.sourceVersionOfPatch)?.Version;
            });
        }

        public fileCheckSumBlock GetCheckSums(string fullName, int blockNumber, int bufferSize) =>
            new fileCheckSumBlock { blockCount = 1, blockSize = 0, fileCheckSums = new fileCheckSums { CS = new fileCheckSum[0] } };

        public bool VerifyUpload(long oldSize, long newSize)
        {
            long used;
            return VerifyUploadEx(out used, oldSize, newSize);
        }

        public bool VerifyUploadEx(out long usedAccountSize, long oldSize, long newSize)
        {
            var info = Use(Info);
            usedAccountSize = info.usedSize;
            return info.usedSize - oldSize + newSize <= info.maxSize * 1048576L;
        }

        public ChecksumInfo StartFileChecksumCalculationTask(string fullName) => CalculateChecksum(fullName, true);

        public ChecksumInfo GetFileChecksumCalculationResult(string sessionKey) => CalculateChecksum(sessionKey, true);

        /// <summary>The MD5 of the stored blocks, as the client writes its own; asking for it also completes the upload.</summary>
        public ChecksumInfo CalculateChecksum(string fullName, bool wait)
        {
            return Use(a =>
            {
                var version = Find(a, fullName);
                if (version == null)
                    return new ChecksumInfo { SessionKey = fullName, State = ChecksumInfoState.Failed };
                Complete(a, version);
                using (var md5 = MD5.Create())
                    return new ChecksumInfo
                    {
                        SessionKey = fullName,
                        State = ChecksumInfoState.OK,
                        ChecksumValue = BitConverter.ToString(md5.ComputeHash(ReadAll(a, version))).Replace("-", string.Empty)
                    };
            });
        }

        public string GetUploadChecksumForFile(string fullName) => CalculateChecksum(fullName, true).ChecksumValue;

        public void DeleteVersionEx(FileVersion version, bool deleteRelated)
        {
            Use(a =>
            {
                var stored = Find(a, version.fullName);
                if (stored == null)
                    return;
                var others = VersionsOf(a, stored.Computer, stored.Version);
                if (others.Any(v => v.Type == FileVersionType.Patch && v.Version.sourceVersionOfPatch == stored.Version.versionNumber))
                    throw ServerFault.Create((int)ServerExceptionType.InvalidFile, 4, "The version is the source of a later patch.");
                Remove(a, others.Where(v => v == stored || deleteRelated && v.Type == FileVersionType.CheckSum && v.Version.versionNumber == stored.Version.versionNumber));
            });
        }

        #endregion

        #region Retention and delete

        public void RetentionDeleteFile(FileInformation file, string computerName, DeleteCriteria criteria) =>
            Use(a => DeleteByCriteria(a, VersionsOf(a, computerName, file), criteria));

        public void RetentionDeleteFolder(RemoteMap folder, string computerName, DeleteCriteria criteria)
        {
            Use(a =>
            {
                var path = Normalize(folder == null ? null : folder.Path, computerName);
                DeleteByCriteria(a, a.Versions.Where(v => IsUnder(v, computerName, path)), criteria);
                if (criteria == null && path.Length > 0)
                    a.Folders.RemoveAll(f => Same(f, FolderKey(computerName, path)) || f.StartsWith(FolderKey(computerName, path) + "\\", IgnoreCase));
            });
        }

        public void RetentionDeleteComputer(string computerName, DeleteCriteria criteria)
        {
            if (criteria == null)
                RemoveComputer(computerName);
            else
                Use(a => DeleteByCriteria(a, a.Versions.Where(v => Same(v.Computer, computerName)), criteria));
        }

        public DeleteJobProgress[] GetDeleteJobsStatus() => new DeleteJobProgress[0];

        public void ResetRetentionValue(ServerResource[] resources, int retentionValue)
        {
            Use(a =>
            {
                foreach (var resource in resources)
                {
                    var path = Normalize(resource.Path, resource.ComputerName);
                    foreach (var version in a.Versions.Where(v =>
                        resource.Type == ServerResourceType.Computer ? Same(v.Computer, resource.Name)
                        : resource.Type == ServerResourceType.Folder ? IsUnder(v, resource.ComputerName, path)
                        : Same(v.Computer, resource.ComputerName) && Same(v.Version.Path, path) && Same(v.Version.Name, resource.Name)))
                        version.Retention = retentionValue;
                }
            });
        }

        public void UpdateRetentionInfo(RetentionRecord[] records, int retentionValue, DateTime backupStartTime)
        {
            Use(a =>
            {
                foreach (var id in records.Where(r => r.FileIds != null).SelectMany(r => r.FileIds))
                {
                    var version = a.Versions.FirstOrDefault(v => v.Version.FileID == id);
                    if (version == null)
                        throw ServerFault.Create(8, 910, "The retention data is out of date.");
                    version.Retention = retentionValue;
                }
            });
        }

        #endregion

        #region E-mail and logs

        private string MailAddress(string userName)
        {
            var user = store.FindUser(userName);
            return user == null ? userName : user.Length > 2 ? user[2] : user[0];
        }

        public void SendEMail(string subject, string userName, string body)
        {
            var user = store.FindUser(userName);
            if (subject == "ForgotPassword" && user != null)
                body = "Your password: " + user[1];
            store.RecordMail(MailAddress(userName), subject, body);
        }

        public void SendEMailAdmin(ResellerEmailTypes type, ClientLanguageType language, string userName, string text)
        {
            if (type == ResellerEmailTypes.Email_ForgotEncryptionKey && store.FindUser(userName) != null)
                text = "Your encryption key reminder: " + store.Use(userName, a => a.KeyQuestion);
            store.RecordMail(MailAddress(userName), type.ToString(), text);
        }

        public void SendStatusReportEMail(BackupReportInfo report, ClientLanguageType language, string userName) =>
            store.RecordMail(MailAddress(userName), "Status report", string.Empty);

        public bool SendStatusReportEMail_Ex(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates)
        {
            store.RecordMail(MailAddress(userName), "Status report", string.Join("\n", logMessages ?? new string[0]));
            return true;
        }

        public bool SendEMailAdminWithLogs(BackupReportInfo report, ClientLanguageType language, string userName, string[] logMessages, DateTime[] logDates) =>
            SendStatusReportEMail_Ex(report, language, userName, logMessages, logDates);

        public void AddClientLogs(string userName, string computerName, ClientLog[] logs)
        {
            Use(a => File.AppendAllLines(Path.Combine(a.Folder, "clientlogs.txt"),
                logs.Select(l => string.Format("{0:u} {1} {2} {3}", l.Date, computerName, l.Severity, l.Message))));
        }

        #endregion
    }
}
