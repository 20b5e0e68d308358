using GarneVio.ZipLib;
using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;

using Xceed.FileSystem;

using GarneVio.Interfaces;
using GarneVio.KnownObjects;
using GarneVio.KnownObjects.Framework;
using GarneVio.GarneVioWebService;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities;
using GarneVio.Entities.Logging;
using GarneVio.Entities.Settings;
using GarneVio.Plugins.Enums;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.Backuper.CheckSum;
using GarneVio.Business.Backuper.Transfer;
using GarneVio.Business.Backuper.LocalTransfer;
using GarneVio.Business.Backuper.ProducerConsumer;
using GarneVio.Business.Backuper.LocalTransfer.Metadata;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.Backuper.Cryptor;
using GarneVio.Business.Backuper.Patching;
using GarneVio.Business.Backuper.Versioning;
using GarneVio.Business.Exceptions;
using GarneVio.Business.Common;
using GarneVio.Service.Communication;

using GarneVio.Diagnostics.Interfaces;

using GarneVio.Client.Shared.IO;
using GarneVio.Client.Shared.Text;
using GarneVio.Client.Shared.Exceptions;
using GarneVio.Client.Shared.Generic;
using GarneVio.Client.Shared.SystemCore.Win32;

using GarneVio.ZipLib.Common;

using GarneVio.Resources;

using GarneVio.Logging;

using FileVersionType = GarneVio.Business.Backuper.LocalTransfer.Metadata.FileVersionType;

namespace GarneVio.Business.Backuper.Stategies
{
    /// <summary>
    /// BackupInformation, ProcessState, Subject and CurrentFileBackupMode come from
    /// BackupStrategyBase and are changed by almost every method here. CurrentFileBackupMode in
    /// particular is set while a file is worked on and reset to None at the end of each path, so
    /// concurrent calls on one instance would share and overwrite it.
    /// </summary>
    public class PatchingBackupStrategy: BackupStrategyBase
    {
        /// <summary>
        /// Read by SendSourceFile and DoBackupFile. PatchIfPossible makes SendSourceFile report its
        /// upload as Diff mode, and it makes DoBackupFile pick Diff instead of Patch for changed
        /// files.
        /// </summary>
        private PluginBackupMethod backupMethod;
        
        public virtual PluginBackupMethod BackupMethod
        {
            get
            {
                return backupMethod;
            }
            set
            {
                backupMethod = value;
            }
        }

        /// <summary>
        /// These three statics form one cache shared by every instance. SetFileMetadata fills them
        /// for one folder and one computer, and GetFileMetadata answers from the table only while a
        /// file's path and computer name equal the cached pair.
        /// </summary>
        private static string lastProcessedFileDir = null;
        private static string dirComputerName = null;
        /// <summary>
        /// Keyed by the source file name of each FileMetadata. A missing key yields null from the
        /// Hashtable indexer, and DoBackupFile treats null as a file with no stored source.
        /// </summary>
        private static Hashtable filesMetadata = null;

        public PatchingBackupStrategy(INotifier subject, BackupProcessState processState, ISkipResouresCollector collector)
            : base(subject, processState, collector)
        {

        }

        #region Versioning

        /// <summary>
        /// Converts the service's file type to a store type and tests it against the mask 252. The
        /// result is true when any bit from the third lowest upward is set, so a store type using
        /// only the two lowest bits gives false. DoBackupFile uses the result to decide whether the
        /// previous version allows patching.
        /// </summary>
        private bool IsNewFileVersion(GarneVioWebService.GarneVioServiceReference.FileVersionType fileType)
        {
            return ((int)FileVersioningHelper.GetFileStoreType(fileType) & 252) > 0;
        }
        #endregion Versioning

        #region CheckSum

        /// <summary>
        /// Compresses the serialized checksum index in memory and uploads it as a new "cs" version
        /// of the file. The version is registered with the service first, and the request and
        /// response sizes are added to the bandwidth counters. Only a non-null version gets the
        /// data; a null version is logged and nothing is sent.
        /// </summary>
        protected void SendCheckSumFileUsingMemory(TransferFile transferFile, RemoteCheckSums localCheckSums, bool isPluginBackup)
        {
            using (Stream memStream = new MemoryStream())
            {
                using (Stream csStream = localCheckSums.GetMemoryStream())
                {
                    //Keep track of the bytes being sent.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = csStream.Length;
                    // ZipStream64 writes into memStream, so the whole compressed index is held in
                    // memory. SendCheckSumFile picks this path only for files at or below the size
                    // threshold.
                    ZipHelper.ZipStream64(csStream, String.Empty, memStream, ZipHelper.CompressionLevelIndex, 32768);

                    //adjust bandwidth if it's being throttled
                    BackupInformation.AdjustBandwidth();

                    //Get version number
                    long bytesSent = 0;
                    // The version is registered before any bytes are sent; the returned version is
                    // wrapped in a FileMetadata as the upload target, and bytesSent reports the
                    // request size for the bandwidth totals.
                    var version = CommunicationService.Service.AddVersionExWithByteInformation(out bytesSent, transferFile.LocalInfo, ComputerName,
                        "cs", 1, 0, 0, 0, 1, Application.ProductVersion, BackupService.Instance.Retention.ServerBackupStartTime, BackupService.Instance.Retention.RetentionValue);

                    BackupInformation.Bandwidth_ByteSend += bytesSent;
                    // Reads the response size of the AddVersionExWithByteInformation call just
                    // made and adds it to the received-bytes total.
                    BackupInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("AddVersionExWithByteInformation");
                    if (null != version)
                    {
                        //Scale Encrypt and then transfer

                        EncryptAndTransferFile(memStream, new FileMetadata(version), string.Empty, false, null, false);                        
                    }
                    else
                    {
                        // The memory path logs a missing version as an error event, while the
                        // temp-file path below only traces the stack.
                        LoggerService.LogEvent("CANNOT SENDCHECKSUMFILE: " + transferFile.LocalInfo.Name, Severity.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the memory variant, but staged through two temp files: "&lt;name&gt;.cs"
        /// holds the raw index and "&lt;name&gt;.zipcs" the compressed copy. Both are deleted in
        /// the finally block whether or not the upload worked. Any exception is reported and
        /// rethrown as an IOException wrapping the original, and a null version only produces a
        /// stack trace.
        /// </summary>
        protected void SendCheckSumFileUsingFileSystem(TransferFile transferFile, RemoteCheckSums localCheckSums, bool isPluginBackup)
        {
            // Both paths sit directly in the configured temp directory; only the base file name
            // goes into them, not the file's folder.
            var csZippedFile = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath + "\\" + transferFile.LocalInfo.Name + ".zipcs";
            var csFile = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath + "\\" + transferFile.LocalInfo.Name + ".cs";

            try
            {
                // The index is written to disk completely and then reopened for reading, so the
                // zip step works on the finished file.
                localCheckSums.WriteToFile(csFile);
                
                //Open the file and zip to a temp file
                using (FileStream zippedCS = new FileStream(csZippedFile, FileMode.Create, FileAccess.Write))
                {
                    using (FileStream inputFS = new FileStream(csFile, FileMode.Open, FileAccess.Read))
                    {
                        //Keep track of the bytes being sent.
                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputFS.Length;

                        // The using blocks close both streams before the upload reopens the
                        // compressed file for reading.
                        ZipHelper.ZipStream64(inputFS, String.Empty, zippedCS, ZipHelper.CompressionLevelIndex, 32768);
                    }
                }

                // Find out if we need to adjust the bandwidth
                BackupInformation.AdjustBandwidth();

                long length;
                //Get version number
                var version = CommunicationService.Service.AddVersionExWithByteInformation(out length, transferFile.LocalInfo, ComputerName,
                    "cs", 1, 0, 0, 0, 1, Application.ProductVersion, BackupService.Instance.Retention.ServerBackupStartTime, BackupService.Instance.Retention.RetentionValue);

                BackupInformation.Bandwidth_ByteSend += length;
                BackupInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("AddVersionExWithByteInformation");
                if (version != null)
                {
                    //Scale Encrypt and then transfer
                    using (FileStream inputFS = new FileStream(csZippedFile, FileMode.Open, FileAccess.Read))
                    {
                        EncryptAndTransferFile(inputFS, new FileMetadata(version), string.Empty, false, null, false);
                    }
                }
                else
                {
                    Tracing.Instance.TraceStack("CANNOT SENDCHECKSUMFILE: " + transferFile.LocalInfo.Name);
                }
            }
            catch (Exception e)
            {
                // Reports the checksum object lazily through the lambda, then rethrows as
                // IOException, so callers see one exception type for any failure in this path.
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localCheckSums,
                                                  "While attempting to create/transfer checksum file", e.Message, e.StackTrace);
                throw new IOException(e.Message, e);
            }
            finally
            {
                FileSystemHelper.DeleteFile(csFile);
                FileSystemHelper.DeleteFile(csZippedFile);
            }
        }

        /// <summary>
        /// Chooses the staging method by the size of the file being backed up, not by the size of
        /// the checksum data. With ThresholdFileSystemUsageForCS_MB = 50 the limit is 50 × 1024 ×
        /// 1024 = 52,428,800 bytes: a 60 MB file goes through temp files and a 10 MB file is zipped
        /// in memory. UploadFile calls this before every data upload.
        /// </summary>
        public void SendCheckSumFile(TransferFile transferFile, RemoteCheckSums localCheckSums, bool pluginBackup)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => transferFile, () => localCheckSums);

            // Memory stream usage must be limited to files that aren't big because of memory usage
            if (transferFile.LocalInfo.Size > ServiceSettingsEngine.Instance.Settings.ThresholdFileSystemUsageForCS_MB*1024L*1024L)
            {
                SendCheckSumFileUsingFileSystem(transferFile, localCheckSums, pluginBackup);
            }
            else
            {
                SendCheckSumFileUsingMemory(transferFile, localCheckSums, pluginBackup);
            }
        }

        #endregion CheckSum

        #region Backup

        #region Utils
        /// <summary>
        /// Returns true only when VSS is enabled in settings and opening the file read-only through
        /// CustomStream without the VSS flag throws Win32Exception; any other exception type
        /// propagates. Callers pass the result straight to CreateCustomStream as its VSS flag, so
        /// VSS is used only for files that cannot be opened directly.
        /// </summary>
        private bool UseVss(string fileName)
        {
            bool setNoVss = false;
            if (ServiceSettingsEngine.Instance.Settings.VSSEnabled)
            {
                try
                {
                    CustomStream cs = new CustomStream(fileName, CustomStreamMode.Backup,
                        ServiceSettingsEngine.Instance.Settings.UsePrivileges,
                        false,
                        ServiceSettingsEngine.Instance.Settings.TempDirectoryPath);
                    cs.FileStream.Close();
                }
                catch (Win32Exception)
                {
                    setNoVss = true;
                }
            }
            return setNoVss;
        }

        /// <summary>
        /// Returns the data stream of a plugin item from its PluginData when present. Otherwise it
        /// returns the FileStream of a read-only CustomStream opened with the given VSS flag and
        /// the configured privilege and temp settings. IOExceptions are reported with the file name
        /// and rethrown wrapped in a new IOException; other exceptions pass through unchanged. The
        /// caller owns and must dispose the returned stream.
        /// </summary>
        private Stream CreateCustomStream(CustomFileInfo customFileInfo, bool useVSS)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => customFileInfo.FullName);

            try
            {
                Stream inputStream;
                if (null != customFileInfo.PluginData)
                {
                    inputStream = customFileInfo.PluginData.GetDataInputStream();
                }
                else
                {
                    inputStream = new CustomStream(customFileInfo.FullName, CustomStreamMode.Backup,
                                                   ServiceSettingsEngine.Instance.Settings.UsePrivileges,
                                                   useVSS,
                                                   ServiceSettingsEngine.Instance.Settings.TempDirectoryPath).FileStream;
                }

                return inputStream;
            }
            catch (IOException e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => customFileInfo.FullName, String.Empty, e.Message, e.StackTrace);
                throw new IOException(e.Message, e);
            }
        }
        #endregion Utils

        #region Backup Local

        /// <summary>
        /// Local-folder counterpart of SendCheckSumFile for the metadata-writer path. The same size
        /// threshold, applied to the local file's length, picks temp-file or in-memory staging.
        /// Both variants append a CheckSum MetadataInfo to the writer and write the compressed
        /// index into the writer's folder.
        /// </summary>
        protected void WriteCheckSumFileLocallyEx(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState, LocalMetadataWriter metadata)
        {
            if (localFile.Length > ServiceSettingsEngine.Instance.Settings.ThresholdFileSystemUsageForCS_MB*1024L*1024L)
            {
                WriteCheckSumFileLocallyExUsingFileSystem(localFile, localCheckSums, information, processState, metadata);
            }
            else
            {
                WriteCheckSumFileLocallyExUsingMemory(localFile, localCheckSums, information, processState, metadata);
            }
        }

        /// <summary>
        /// The checksum entry takes the writer's next file id and is added to the metadata before
        /// the data is written, so the metadata lists it even if EncryptAndWriteFileEx then throws.
        /// Exceptions are not wrapped here; the finally block only removes the two temp files.
        /// </summary>
        protected void WriteCheckSumFileLocallyExUsingFileSystem(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState, LocalMetadataWriter metadata)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => processState, () => metadata);

            var csZippedFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".zipcs");
            var csFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".cs");

            try
            {
                localCheckSums.WriteToFile(csFile);

                //Open the file and zip to a temp file
                FileStream zipStream = new FileStream(csZippedFile, FileMode.Create, FileAccess.Write);
                using (FileStream inputStream = new FileStream(csFile, FileMode.Open, FileAccess.Read))
                {
                    //Keep track of the bytes being sent.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputStream.Length;
                    // Closing zipStream here flushes the compressed file before it is reopened for
                    // reading further down.
                    try
                    {
                        ZipHelper.ZipStream64(inputStream, string.Empty, zipStream, ZipHelper.CompressionLevelIndex, 32768);
                    }
                    finally
                    {
                        zipStream.Close();
                        inputStream.Close();
                    }
                }

                //No version number (it's a cs file)
                const FileVersionType fileVersionType = FileVersionType.CheckSum;
                const int version = 1;
                // The checksum entry always carries version 1 together with the local file's size
                // and timestamps, not the size of the index itself.
                var metaInfo = new MetadataInfo(metadata.NextFileId, fileVersionType, version, localFile.Name,
                                         Application.ProductVersion, localFile.Length,
                                         localFile.CreationTimeUtc, localFile.LastWriteTimeUtc, System.DateTime.Now, metadata.RetentionValue,
                                         false, 0, 0, true, 1, false);

                //add meta-data to existing bunch
                metadata.AddMetadata(metaInfo);

                //Scale Encrypt and then transfer
                zipStream = new FileStream(csZippedFile, FileMode.Open, FileAccess.Read);
                // The compressed temp file is reopened read-only as the write source; this finally
                // closes it before the outer finally deletes the temp files.
                try
                {
                    LocalBackupService.EncryptAndWriteFileEx(zipStream, metadata.FolderPath, metaInfo, processState, BackupInformation, Subject, false);
                }
                finally
                {
                    zipStream.Close();
                }
            }
            finally
            {
                FileSystemHelper.DeleteFile(csFile);
                FileSystemHelper.DeleteFile(csZippedFile);
            }
        }

        /// <summary>
        /// Keeps both the raw index and its compressed copy in memory streams and writes the
        /// compressed stream directly; used for files at or below the size threshold. The metadata
        /// entry is built exactly as in the temp-file variant.
        /// </summary>
        protected void WriteCheckSumFileLocallyExUsingMemory(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState, LocalMetadataWriter metadata)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => processState, () => metadata);
            
            using (var csStream = localCheckSums.GetMemoryStream())
            {
                //Keep track of the bytes being sent.
                BackupInformation.CurrentFileBeingProcessed.TotalBytes = csStream.Length;

                using (MemoryStream zipMemStream = new MemoryStream())
                {
                    ZipHelper.ZipStream64(csStream, String.Empty, zipMemStream, ZipHelper.CompressionLevelIndex, 32768);

                    //No version number (it's a cs file)
                    const FileVersionType fileVersionType = FileVersionType.CheckSum;
                    const int version = 1;

                    var metaInfo = new MetadataInfo(metadata.NextFileId, fileVersionType, version, localFile.Name,
                               Application.ProductVersion, localFile.Length,
                               localFile.CreationTimeUtc, localFile.LastWriteTimeUtc, System.DateTime.Now, metadata.RetentionValue,
                               false, 0, 0, true, 1, false);

                    //add meta-data to existing bunch
                    metadata.AddMetadata(metaInfo);

                    LocalBackupService.EncryptAndWriteFileEx(zipMemStream, metadata.FolderPath, metaInfo, processState, BackupInformation, Subject, false);
                }
            }
        }
        #endregion Backup Local

        #region Backup Local Old

        /// <summary>
        /// Older local path without a metadata writer, with the same size threshold. Each checksum
        /// index is registered as its own "cs" version through LocalBackupService.AddVersion, using
        /// the resource type from processState. A null version only leaves a stack trace.
        /// </summary>
        protected void WriteCheckSumFileLocally(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState)
        {
            if (localFile.Length > ServiceSettingsEngine.Instance.Settings.ThresholdFileSystemUsageForCS_MB * 1024L * 1024L)
            {
                WriteCheckSumFileLocallyUsingFileSystem(localFile, localCheckSums, information, processState);
            }
            else
            {
                WriteCheckSumFileLocallyUsingMemory(localFile, localCheckSums, information, processState);
            }            
        }

        /// <summary>
        /// Temp-file staging as in the service variant, but streams are closed explicitly in
        /// finally blocks rather than by using blocks. The compressed temp file is reopened for the
        /// write only after AddVersion has returned a version.
        /// </summary>
        protected void WriteCheckSumFileLocallyUsingFileSystem(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => processState);

            var csZippedFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".zipcs");
            var csFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".cs");

            try
            {
                localCheckSums.WriteToFile(csFile);

                //Open the file and zip to a temp file
                FileStream zippedCS = new FileStream(csZippedFile, FileMode.Create, FileAccess.Write);
                FileStream inputFS = new FileStream(csFile, FileMode.Open, FileAccess.Read);

                //Keep track of the bytes being sent.
                BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputFS.Length;
                
                try
                {
                    ZipHelper.ZipStream64(inputFS, string.Empty, zippedCS, ZipHelper.CompressionLevelIndex, 32768);
                }
                finally
                {
                    zippedCS.Close();
                    inputFS.Close();
                }

                //No version number (it's a cs file)
                FileVersionType fileVersionType = FileVersionType.CheckSum;
                const int version = 1;

                // Versioning
                // Add a file version object
                var fileVersion = LocalBackupService.AddVersion(information, localFile, ComputerName,
                       "cs", (int)fileVersionType, 0, 0, 0, version, Application.ProductVersion, 
                       BackupInformation.LocalBackupLocation, processState.ResourceFileType);

                // With a null version nothing is written, and the outer finally still removes both
                // temp files.
                if (null != fileVersion)
                {
                    //Scale Encrypt and then transfer
                    zippedCS = new FileStream(csZippedFile, FileMode.Open, FileAccess.Read);
                    try
                    {
                        LocalBackupService.EncryptAndWriteFile(zippedCS, fileVersion, ComputerName, BackupInformation, processState, Subject, false);
                    }
                    finally
                    {
                        zippedCS.Close();
                    }
                }
                else
                {
                    Tracing.Instance.TraceStack("CANNOT SENDCHECKSUMFILE: " + localFile.FullName);
                }
            }
            finally
            {
                FileSystemHelper.DeleteFile(csFile);
                FileSystemHelper.DeleteFile(csZippedFile);
            }
        }

        /// <summary>
        /// In-memory staging for the same older path; the compressed stream is written only when
        /// AddVersion returns a version.
        /// </summary>
        protected void WriteCheckSumFileLocallyUsingMemory(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  BackupProcessState processState)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => processState);
             
            using (Stream memStream = new MemoryStream())
            {
                using (var csStream = localCheckSums.GetMemoryStream())
                {
                    //Keep track of the bytes being sent.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = csStream.Length;

                    ZipHelper.ZipStream64(csStream, string.Empty, memStream, ZipHelper.CompressionLevelIndex, 32768);

                    //No version number (it's a cs file)
                    FileVersionType fileVersionType = FileVersionType.CheckSum;
                    const int version = 1;

                    // Versioning
                    // Add a file version object
                    var fileVersion = LocalBackupService.AddVersion(information, localFile, ComputerName,
                           "cs", (int)fileVersionType, 0, 0, 0, version, Application.ProductVersion,
                           BackupInformation.LocalBackupLocation, processState.ResourceFileType);

                    if (null != fileVersion)
                    {
                        LocalBackupService.EncryptAndWriteFile(memStream, fileVersion, ComputerName, BackupInformation, processState, Subject, false);
                    }
                    else
                    {
                        Tracing.Instance.TraceStack("CANNOT SENDCHECKSUMFILE: " + localFile.FullName);
                    }
                }
            }
        }
        #endregion Local Backup

        #region Backup Old

        /// <summary>
        /// Overload that takes the server-side FileInformation, whose dates may already have been
        /// replaced by a forced date. It registers the index against that record instead of the
        /// local file.
        /// </summary>
        protected void WriteCheckSumFileLocally(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
            FileInformation backupedFile)
        {         
            if (localFile.Length > ServiceSettingsEngine.Instance.Settings.ThresholdFileSystemUsageForCS_MB * 1024L * 1024L)
            {
                WriteCheckSumFileLocallyUsingFileSystem(localFile, localCheckSums, information, backupedFile);
            }
            else
            {
                WriteCheckSumFileLocallyUsingMemory(localFile, localCheckSums, information, backupedFile);
            }
        }

        /// <summary>
        /// Same as the processState variant, except that AddVersion receives backupedFile and no
        /// resource type, and the write uses the strategy's own ProcessState.
        /// </summary>
        protected void WriteCheckSumFileLocallyUsingFileSystem(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
            FileInformation backupedFile)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => backupedFile);

            var csZippedFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".zipcs");
            var csFile = String.Format("{0}\\{1}", ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, localFile.Name + ".cs");

            try
            {
                localCheckSums.WriteToFile(csFile);

                //Open the file and zip to a temp file
                FileStream zippedCS = new FileStream(csZippedFile, FileMode.Create, FileAccess.Write);
                FileStream inputFS = new FileStream(csFile, FileMode.Open, FileAccess.Read);

                //Keep track of the bytes being sent.
                BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputFS.Length;

                try
                {
                    ZipHelper.ZipStream64(inputFS, string.Empty, zippedCS, ZipHelper.CompressionLevelIndex, 32768);
                }
                finally
                {
                    zippedCS.Close();
                    inputFS.Close();
                }

                //No version number (it's a cs file)
                FileVersionType fileVersionType = FileVersionType.CheckSum;
                const int version = 1;

                // Versioning
                // Add a file version object
                var fileVersion = LocalBackupService.AddVersion(information, backupedFile, ComputerName,
                       "cs", (int)fileVersionType, 0, 0, 0, version, Application.ProductVersion,
                       BackupInformation.LocalBackupLocation);

                if (null != fileVersion)
                {
                    //Scale Encrypt and then transfer
                    zippedCS = new FileStream(csZippedFile, FileMode.Open, FileAccess.Read);
                    try
                    {
                        LocalBackupService.EncryptAndWriteFile(zippedCS, fileVersion, ComputerName, BackupInformation, ProcessState, Subject, false);
                    }
                    finally
                    {
                        zippedCS.Close();
                    }
                }
                else
                {
                    Tracing.Instance.TraceStack("CANNOT SENDCHECKSUMFILE: " + localFile.FullName);
                }
            }
            finally
            {
                FileSystemHelper.DeleteFile(csFile);
                FileSystemHelper.DeleteFile(csZippedFile);
            }
        }

        /// <summary>
        /// In-memory counterpart of the variant above, with the same version registration and the
        /// same stack trace on a null version.
        /// </summary>
        protected void WriteCheckSumFileLocallyUsingMemory(CustomFileInfo localFile, RemoteCheckSums localCheckSums, BackupMemento information,
                                                  FileInformation backupedFile)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => localCheckSums, () => information, () => backupedFile);

            using (Stream memStream = new MemoryStream())
            {
                using (var csStream = localCheckSums.GetMemoryStream())
                {
                    //Keep track of the bytes being sent.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = csStream.Length;

                    ZipHelper.ZipStream64(csStream, string.Empty, memStream, ZipHelper.CompressionLevelIndex, 32768);

                    FileVersionType fileVersionType = FileVersionType.CheckSum;
                    const int version = 1;

                    // Versioning
                    // Add a file version object
                    var fileVersion = LocalBackupService.AddVersion(information, backupedFile, ComputerName,
                           "cs", (int)fileVersionType, 0, 0, 0, version, Application.ProductVersion,
                           BackupInformation.LocalBackupLocation);

                    if (null != fileVersion)
                    {
                        LocalBackupService.EncryptAndWriteFile(memStream, fileVersion, ComputerName, BackupInformation, ProcessState, Subject, false);
                    }
                    else
                    {
                        Tracing.Instance.TraceStack("CANNOT SENDCHECKSUMFILE: " + localFile.FullName);
                    }
                }
            }
        }

        #endregion Backup Local Old

        /// <summary>
        /// Returns 1 to compress or 0 to store as is. The size rules apply only when compression is
        /// enabled: the file must reach both MinimumSize and 300 × 1024 bytes, and must not exceed
        /// MaximumSize when that is positive. An extension on the blacklist, compared
        /// case-insensitively, then turns compression off. Exchange, SQL and system-state plugin
        /// items are compressed regardless, even with compression disabled. Example: with
        /// compression on and both limits 0, a 200 KB local file gives 0 because 204,800 &lt;
        /// 307,200, while a 200 KB PluginSQL item gives 1.
        /// </summary>
        private int IsFileShouldBeZipped(CustomFileInfo sourceFile, ResourceFileType resourceFileType)
        {
            var compressionSetting = ServiceSettingsEngine.Instance.Settings.CompressionSettings;
            var shouldZip = compressionSetting.Enabled;
            
            if (shouldZip)
            {
                shouldZip = sourceFile.Length >= compressionSetting.MinimumSize && sourceFile.Length >= 300 * 1024;
                if (shouldZip && compressionSetting.MaximumSize > 0)
                {
                    shouldZip = sourceFile.Length <= compressionSetting.MaximumSize;
                }
            }

            if (shouldZip)
            {
                var upperFileExtension = sourceFile.Extension.ToUpper();

                var blacklist = compressionSetting.GetExtensionsBlackList();
                foreach (var of in blacklist)
                {
                    if (of.Equals(upperFileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        shouldZip = false;
                        break;
                    }
                }
            }

            var alwaysZippedPlugins = ResourceFileType.PluginExchange == resourceFileType ||
                    ResourceFileType.PluginSQL == resourceFileType || ResourceFileType.PluginSystemstate == resourceFileType;
            if (alwaysZippedPlugins)
            {
                shouldZip = true;
            }

            if (shouldZip)
            {
                return 1;
            }

            return 0;
        }

        /*
         * Returns fileID if item was uploaded (sent). returns -1 if nothing was sent because
         * backup process possibly was aborted
         * */
        public long SendSourceFile(CustomFileInfo localFile, TransferFile transferFile, 
                                    FileMetadata fileMetadata, BackupMemento information, ResourceFileType resourceFileType)
        {
            // Ordinary files are staged and queued to ProducerConsumerUploader, and the method
            // returns -1 for them. Only the retry plugin types listed below are uploaded
            // synchronously and return the new file id. The fileMetadata argument is used here
            // only in diagnostics.
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => transferFile, 
                () => fileMetadata, () => information,
                                                "Entered function");

            long result = -1;
            
            // An unset plugin method on the shared memento is recorded as Source; later calls
            // leave it as it is. SendPatchFile records PatchIfPossible the same way.
            if (information.currentPluginMethod == PluginBackupMethod.MethodNotSpecified)
            {
                information.currentPluginMethod = PluginBackupMethod.Source;
            }

            CurrentFileBackupMode = BackupMode.Source;

            // With PatchIfPossible this whole-file upload is reported as Diff; the finally block
            // below resets the mode to None.
            if (backupMethod == PluginBackupMethod.PatchIfPossible)
            {
                CurrentFileBackupMode = BackupMode.Diff;
            }

            int isZipped = 0;

            // forceNoCompression bypasses the size and extension rules and leaves isZipped at 0,
            // even for the plugin types that are otherwise always compressed.
            if (!information.forceNoCompression)
            {
                isZipped = IsFileShouldBeZipped(localFile, resourceFileType);
            }

            // Checked before any temp file is created, so a missing file throws IOException with
            // nothing to clean up.
            if (!localFile.Exists)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => transferFile, () => fileMetadata, () => information,
                    "!localFile.Exists" + MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), localFile.FullName));
                throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), localFile.FullName));
            }

            var dirPath = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath;
            FileSystemHelper.CreateDirectory(dirPath);
            
            // A GUID suffix keeps the staged copy unique even for files with the same name. This
            // method never deletes the staged file itself; Upload removes it after a successful
            // transfer.
            var zippedFile = String.Format("{0}\\{1}_{2}", dirPath, localFile.Name, Guid.NewGuid());

            try
            {
                Stream inputStream = null;
                // CreateCustomStream makes the same PluginData check, so this branch only bypasses
                // its VSS open and diagnostics.
                if (localFile.PluginData != null)
                {
                    inputStream = localFile.PluginData.GetDataInputStream();
                }
                else
                {
                    inputStream = CreateCustomStream(localFile, information.IsVssEnabled);
                }

                using (inputStream)
                {
                    // The checksum index is computed first because UploadFile sends it ahead of
                    // the data. System-state items get a one-entry placeholder index from
                    // CalculateLocalCheckSum.
                    var localCheckSums = CalculateLocalCheckSum(inputStream, resourceFileType);

                    ZipFile(zippedFile, isZipped, localFile, inputStream);

                    // These resource types are uploaded synchronously on this thread and return
                    // the new file id; all others are queued and leave result at -1.
                    var isRetryPlugins = resourceFileType == ResourceFileType.PluginExchange ||
                               resourceFileType == ResourceFileType.PluginMAPI ||
                               resourceFileType == ResourceFileType.PluginSQL || resourceFileType == ResourceFileType.PluginSystemstate ||
                               resourceFileType == ResourceFileType.ExchangeStoreFile ||
                               resourceFileType == ResourceFileType.PluginVssExchange;

                    if (isRetryPlugins)
                    {
                        result = UploadFile(transferFile, localCheckSums, zippedFile, resourceFileType, localFile, isZipped, true, CurrentFileBackupMode);
                    }
                    else
                    {
                        ProducerConsumerUploader.QueueFileToBeUploaded(transferFile, localCheckSums, zippedFile, resourceFileType, localFile, isZipped, CurrentFileBackupMode);
                    }
                }

                // Progress is reported even when the file was only queued.
                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                }
            }
            finally
            {
                CurrentFileBackupMode = BackupMode.None;
            }

            return result;
        }

        /// <summary>
        /// Runs the upload of an already staged file again. A non-null memento replaces
        /// BackupInformation before UploadFile runs, so that memento's counters and bandwidth
        /// totals are the ones updated.
        /// </summary>
        public long RetryUploadFile(TransferFile transferFile, RemoteCheckSums localCheckSums, string zippedFile, 
            ResourceFileType resourceFileType, CustomFileInfo localFile, int isZipped, bool isPlugin, BackupMode backupMode, BackupMemento backupMemento)
        {
            if (backupMemento != null)
            {
                BackupInformation = backupMemento;
            }
            return this.UploadFile(transferFile, localCheckSums, zippedFile,
                resourceFileType, localFile, isZipped, isPlugin, backupMode);
        }

        /// <summary>
        /// Always sends the checksum index as its own "cs" version before the data version, then
        /// uploads the staged file through Upload. The whole local file length is counted as
        /// processed even when Upload skipped the data because VerifyUpload failed. Returns the
        /// FileID of the version registered in Upload.
        /// </summary>
        public long UploadFile(TransferFile transferFile, RemoteCheckSums localCheckSums, string zippedFile,
            ResourceFileType resourceFileType, CustomFileInfo localFile, int isZipped, bool isPlugin, BackupMode backupMode)
        {
            BackupInformation.CurrentFileBeingUploaded.TotalBytes = localFile.Length;
            BackupInformation.CurrentFileBeingUploaded.ProcessedBytes = 0;

            BackupInformation.CurrentFileBeingUploaded.Name = VssNameCorrector.GetFriendlyName(localFile.FullName);

            SendCheckSumFile(transferFile, localCheckSums, isPlugin);

            CurrentFileBackupMode = backupMode;

            long version = Upload(zippedFile, resourceFileType, localFile, transferFile, 
                isZipped, backupMode);

            BackupInformation.FullFileProcessedFiles++;
            BackupInformation.FullFileProcessedBytes += localFile.Length;

            Subject.Notify("backuped-newfile", localFile.OriginalPath);

            return version;
        }

        /// <summary>
        /// Writes the staged copy of inputStream to zippedFile: compressed with Zip64 when isZipped
        /// is 1, otherwise copied in chunks of BackupService's block size. Streaming.Zipping and
        /// the ZipHelper observer registration are undone in finally even on failure, and any
        /// exception is rethrown as BackupFailedException. Detach also runs on the copy path, where
        /// Attach was never called.
        /// </summary>
        private void ZipFile(string zippedFile, long isZipped, CustomFileInfo localFile, Stream inputStream)
        {
            try
            {
                using (FileStream zippedFileStream = new FileStream(zippedFile, FileMode.Create, FileAccess.Write))
                {
                    Streaming.Zipping = true;

                    if (isZipped == 1)
                    {
                        if (!BackupInformation.SkipInitialNotifications) Subject.Notify("zipping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                        ZipHelper.Subject.Attach(this);

                        //Keep track of the bytes being sent.
                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = localFile.Length;

                        ZipHelper.ZipStream64(inputStream, string.Empty, zippedFileStream, ZipHelper.CompressionLevelIndex, 32768);
                    }
                    else
                    {
                        //Keep track of the bytes being sent.
                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = localFile.Length;

                        Streaming.CopyStream(inputStream, zippedFileStream, BackupService.Instance.GetBlockSizeByte());
                    }
                }
            }
            catch (IOException e)
            {
                throw new BackupFailedException(e);
            }
            catch (Exception e)
            {
                throw new BackupFailedException(e);
            }
            finally
            {
                Streaming.Zipping = false;
                ZipHelper.Subject.Detach(this);
            }
        }

        #region Upload

        /// <summary>
        /// Registers a "diff" or "src" version depending on backupMode, passing isZipped as the
        /// compressed flag, then checks the staged file's size with VerifyUpload. Only when that
        /// check passes is the file encrypted, transferred and deleted; otherwise the file is
        /// counted as skipped and the staged file stays on disk. The registered version's FileID is
        /// returned in both cases.
        /// </summary>
        public long Upload(string zippedFile, ResourceFileType resourceFileType, CustomFileInfo localFile, 
                            TransferFile transferFile,
                            int isZipped, BackupMode backupMode)
        {
            long bytesSent = 0;
            string tempBackupMode = backupMode == BackupMode.Diff ? "diff" : "src";

            var version = CommunicationService.Service.AddVersionExWithByteInformation(out bytesSent, transferFile.LocalInfo, ComputerName, tempBackupMode, 1, 
                isZipped, 0, 0, 1, Application.ProductVersion,
                BackupService.Instance.Retention.ServerBackupStartTime, BackupService.Instance.Retention.RetentionValue);

            BackupInformation.AdjustBandwidth();

            var serverFile = new FileMetadata(version);
            BackupInformation.Bandwidth_ByteSend += bytesSent;
            BackupInformation.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("AddVersionExWithByteInformation");

            if (VerifyUpload(new FileInfo(zippedFile).Length))
            {
                using (Stream inputStream = new FileStream(zippedFile, FileMode.Open, FileAccess.Read))
                {
                    Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => transferFile, () => serverFile, () => "Calculate step coefficient to backup normal file instead temp zip file");
                    // A zero-length staged file falls back to the local file's length as the
                    // progress total.
                    BackupInformation.CurrentFileBeingUploaded.TotalBytes = inputStream.Length == 0 ? localFile.Length : inputStream.Length;
                    BackupInformation.CurrentFileBeingUploaded.ProcessedBytes = 0;

                    EncryptAndTransferFile(inputStream, serverFile, string.Empty, false, null, true);

                    // Deleted only after EncryptAndTransferFile returned; an exception from the
                    // transfer leaves the staged file on disk.
                    FileSystemHelper.DeleteFile(zippedFile);
                }
            }
            else
            {
                NotifyVerifyUploadFailed(new FileInfo(zippedFile).Length, resourceFileType);
            }
            return version.FileID;
        }
        #endregion Upload

        /// <summary>
        /// Deletes the leading run of this file's versions, in the order
        /// RetryProcessHelper.GetFileObject returns them, whose store type includes the Patch flag,
        /// and stops at the first version that lacks it. A failed delete is logged as a warning and
        /// the loop goes on to the next version.
        /// </summary>
        private void CleanInvalidPatchFiles(FileInformation fileInfo)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => fileInfo);

            var fileVersions = RetryProcessHelper.GetFileObject(fileInfo, ComputerName);

            int count = fileVersions.Length;
            for (int i = 0; i < count; i++)
            {
                var type = FileVersioningHelper.GetFileStoreType(fileVersions[i].fullName);
                if (BackupFileStoreType.Patch != (type & BackupFileStoreType.Patch))
                {
                    break;
                }

                try
                {
                    // Delete corrupted file yet
                    CommunicationService.Service.DeleteVersionEx(fileVersions[i], false);
                }
                catch (Exception ex)
                {
                    Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => fileInfo, ex);

                    // Only log warning message, error is not fatal for backup
                    EventLogWriter.WriteWarning(ResourceStrings.GetString("DELETE_VERSION_FAILED"), ex, LogAction.PatchingCS, LogType.Versioning);
                }
            }
        }

        /// <summary>
        /// Downloads and decrypts the checksum version set in restoreState through this class's
        /// UnTransferAndDecriptFile, unzips it in memory and parses the result. The RemoteCheckSums
        /// is built while decompressed is still open, since both memory streams are disposed on
        /// return.
        /// </summary>
        private RemoteCheckSums GetRemoteCheckSumsObjectUsingMemory(RestoreFileState restoreState, BackupRestoreMemento information)
        {
            using (MemoryStream compressed = new MemoryStream())
            {
                UnTransferAndDecriptFile(compressed, restoreState, information);

                using (MemoryStream decompressed = new MemoryStream())
                {
                    ZipHelper.UnzipStream64(compressed, decompressed, restoreState.FileVersion.ClientVersion, -1);
                    decompressed.Position = 0;

                    return new RemoteCheckSums(decompressed);
                }
            }
        }

        /// <summary>
        /// Same as the memory variant, but the compressed and decompressed data go into two
        /// GUID-named temp files, "&lt;guid&gt;.zipcs" and "&lt;guid&gt;.cs". Both are deleted in
        /// finally after the checksums have been parsed.
        /// </summary>
        private RemoteCheckSums GetRemoteCheckSumsObjectUsingFileSystem(RestoreFileState restoreState, BackupRestoreMemento information)
        {
            var guid = Guid.NewGuid();
            var unzippedPath = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath + "\\" + guid + ".cs";
            var zippedPath = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath + "\\" + guid + ".zipcs";

            try
            {
                using (FileStream compressed = new FileStream(zippedPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    UnTransferAndDecriptFile(compressed, restoreState, information);

                    using (FileStream decompressed = new FileStream(unzippedPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        ZipHelper.UnzipStream64(compressed, decompressed, restoreState.FileVersion.ClientVersion, -1);
                        decompressed.Position = 0;

                        return new RemoteCheckSums(decompressed);
                    }
                }
            }
            finally
            {
                FileSystemHelper.DeleteFile(unzippedPath);
                FileSystemHelper.DeleteFile(zippedPath);
            }
        }

        /// <summary>
        /// Finds the file's current checksum version on the server and loads it, using temp files
        /// when that version's own size exceeds the threshold. Returns null when no checksum
        /// version exists, when it is reported empty, or when its content fails to parse as XML;
        /// SendPatchFile then falls back to a full upload. A file missing on the server becomes
        /// BackupFailedException, and any other exception is rethrown.
        /// </summary>
        private RemoteCheckSums GetRemoteCheckSums(TransferFile transferFile, RestoreFileState restoreState, BackupRestoreMemento information)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => transferFile, () => restoreState, () => information);

            try
            {
                var csFileVersion = PatchingUtils.GetCheckSumFileVersion(transferFile.LocalInfo, ComputerName);

                if (null == csFileVersion)
                {
                    return null;
                }

                // SendPatchFile passes a fresh state, so this sets the version that
                // UnTransferAndDecriptFile downloads below.
                restoreState.FileVersion = csFileVersion;

                // A key already on the state is kept; otherwise one is selected for this checksum
                // version.
                if (restoreState.SecretKey == null)
                {
                    restoreState.SecretKey = SelectSecretKey(csFileVersion);
                }

                if (restoreState.FileVersion.Size > ServiceSettingsEngine.Instance.Settings.ThresholdFileSystemUsageForCS_MB*1024L*1024L)
                {
                    return GetRemoteCheckSumsObjectUsingFileSystem(restoreState, information);
                }

                return GetRemoteCheckSumsObjectUsingMemory(restoreState, information);
            }
            catch (ChecksumIsEmptyException)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, (string[])null, restoreState.FileVersion.fullName +
                    " missing on server. Patching not applicable. Full backup will be done.");
                return null;
            }
            catch (FileMissedOnServerException e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => transferFile, () => restoreState, () => information, () => String.Empty, e.Message, e.StackTrace);
                throw new BackupFailedException("Failed to download checksum file: " + e.Message, e); 
            }
            catch (XmlException ex)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => transferFile, () => restoreState, () => information, ex);
                EventLogWriter.WriteWarning(ResourceStrings.GetString("FILE_TRANSFER_ERROR"), ex, LogAction.PatchingCS, LogType.Patching);
                return null;
            }
            catch (Exception ex)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => transferFile, () => restoreState, () => information, ex);
                throw;
            }
        }

        /*
           Temp files must be zipped. This is also applicable to index file for
           source backup after patching process completeness
         */
        public long SendPatchFile(CustomFileInfo localFile, TransferFile transferFile, FileVersion patchFile, BackupMemento information, bool isPluginBackup, 
                                    FileInformation backupedFile, FileMetadata versions, ResourceFileType resourceType = ResourceFileType.LocalFile)
        {
            // Returns the id of the version that now represents the file. That is the new patch
            // version, the last stored version when the blocks prove unchanged, or whatever
            // SendSourceFile or SendSourceFileVerifyUpload returns on a fallback. It stays -1 when
            // a MAPI patch had no changes or the patch failed VerifyUpload.
            long result = -1;
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => transferFile, () => patchFile, () => information);

            // Change backup methodwhen we having some trouble with backup current file
            if (information.currentPluginMethod == PluginBackupMethod.MethodNotSpecified)
            {
                information.currentPluginMethod = PluginBackupMethod.PatchIfPossible;
            }

            // Pctching Rolling Process Starts
            PatchingSystem patchingSystem = new PatchingSystem(40960);
            try
            {
                // Patching is tried only when the stored size and the current size are within the
                // 0.66 ratio of each other. Example: a stored size of 100 with a current size of
                // 120 passes the first clause (100 > 79.2 and 100 <= 120). A current size of 200
                // fails both clauses (100 > 132 is false, 100 >= 200 is false), so the whole file
                // goes through SendSourceFileVerifyUpload.
                if (transferFile.LastVersion.Size > backupedFile.Size * 0.66 && transferFile.LastVersion.Size <= backupedFile.Size 
                    || transferFile.LastVersion.Size * 0.66 < backupedFile.Size && transferFile.LastVersion.Size >= backupedFile.Size)
                {
                    // Patch mode is the state CreatePatchFile checks when it switches progress to
                    // ZipPatch on the first unmatched block.
                    CurrentFileBackupMode = BackupMode.Patch;
                    patchingSystem.Subject.Attach(this);

                    bool isCheckSumFileCorrupt = false;
                    RemoteCheckSums remoteCheckSum = null;
                    // The whole remote index is loaded before any comparison. A
                    // DecryptionFailedException marks the index as corrupt, which skips the
                    // cleanup of earlier patch versions below; any other exception from
                    // GetRemoteCheckSums ends the method through the outer catch.
                    try
                    {
                        // need to load ALL Checksum items before sending them to Server!
                        remoteCheckSum = GetRemoteCheckSums(transferFile, new RestoreFileState(), information); // download checksumfile for compare it with localy!
                    }
                    catch (DecryptionFailedException ex)
                    {
                        Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, null,
                                                          String.Format("Get checksum file '{0}' failed, block {1} is corrupted",
                                                                        transferFile.ServerInfo.Checksum.FileName, ex.BlockNumber));
                        isCheckSumFileCorrupt = true;
                    }

                    if (null != remoteCheckSum) // checksum file was restored successfully for patching!
                    {
                        // A separate stream on the file, opened with the memento's VSS flag, feeds
                        // both the identity check and the patch.
                        using (Stream cs = CreateCustomStream(localFile, information.IsVssEnabled))
                        {
                            if (!BackupInformation.SkipInitialNotifications) Subject.Notify("patching-file", BackupInformation.CurrentFileBeingProcessed.Name);

                            cs.Position = 0;

                            bool fileFull = true;
                            // When metadata says the files match, the local blocks are indexed
                            // again and 16 bytes of each block's strong checksum are compared with
                            // the remote index. A differing byte or a different block count clears
                            // fileFull, and a patch is built instead.
                            if (transferFile.AreClientAndServerFilesIdentical) // checkummsums are identical we can exit for this file
                            {
                                RemoteCheckSums localCheckSumFile = ChecksumCounter.GetLocalCheckSums(BackupInformation, cs, 40960);
                                if (localCheckSumFile.Count == remoteCheckSum.Count) // The same number of Checkandum objects?
                                {
                                    for (int i = 0; i < localCheckSumFile.Count; i++)
                                        for (int j = 0; j < 16; j++)
                                        {
                                            if (localCheckSumFile[i].CheckSum.strongCS[j] != remoteCheckSum[i].CheckSum.strongCS[j])
                                            {
                                                fileFull = false;
                                                // Setting i and j past their bounds leaves both
                                                // loops after the first mismatch.
                                                i = localCheckSumFile.Count;
                                                j = 16;
                                            } 
                                        }
                                }
                                else
                                {
                                    fileFull = false;
                                }
                                if (fileFull)
                                {
                                    result = transferFile.LastVersion.FileId;
                                }
                            }
                            else
                            {
                                fileFull = false;
                            }

                            if (!fileFull)
                            {
                                // Local File, Remote CheckSums, destination DataTransfer inetrface class, PluginState packing system parametes!
                                CreatePatchFile(null, remoteCheckSum, patchingSystem, null, cs, 40960); // create patch file !
                                long patchFileLength = 0;
                                // The on-disk length is preferred; if the patch file cannot be
                                // inspected, the length PatchingSystem tracked is used instead.
                                try
                                {
                                    FileInfo patchFileInfo = new FileInfo(patchingSystem.PatchFile.FileName);
                                    patchFileLength = patchFileInfo.Length;
                                }
                                catch
                                {
                                    patchFileLength = patchingSystem.PatchFile.Length;
                                }
                                // A patch that fails VerifyUpload is counted as skipped, no
                                // version is registered and result stays -1.
                                if (!VerifyUpload(patchFileLength))
                                {
                                    NotifyVerifyUploadFailed(patchingSystem.PatchFile.Length, ResourceFileType.LocalFile);
                                }
                                else
                                {
                                    // For non-MAPI items the patch is uploaded even when it holds
                                    // no changes; a MAPI item whose patch holds none is reported
                                    // as unchanged without a new version.
                                    if (patchingSystem.PatchContainsChanges || !information.ForMAPI)
                                    {
                                        //Patch file bigger then 0.66 originalFile then clean it and send original cuz it's more faster
                                        if (patchingSystem.PatchFile.Length >= PatchingConstants.PatchSizeBoundary * localFile.Length)
                                        {
                                            // Example: for a 10 MB local file, a patch of 6.6 MB
                                            // or more is deleted and the whole file is sent
                                            // through SendSourceFile, whose result is returned
                                            // directly; the finally block still disposes
                                            // patchingSystem.
                                            CurrentFileBackupMode = BackupMode.None;
                                            FileSystemHelper.DeleteFile(patchingSystem.PatchFile.FileName);

                                            result = SendSourceFile(localFile, transferFile, null, information, resourceType);
                                            return result;
                                        }

                                        information.AdjustBandwidth();

                                        long length = 0;
                                        // The patch is registered as a "patch" version with the
                                        // compressed flag 0, and its FileID becomes the result
                                        // just before the transfer starts.
                                        patchFile = CommunicationService.Service.AddVersionExWithByteInformation(out length, transferFile.LocalInfo, ComputerName,
                                            "patch", 1, 0, 0,
                                            0, 1, Application.ProductVersion, BackupService.Instance.Retention.ServerBackupStartTime, BackupService.Instance.Retention.RetentionValue);

                                        information.Bandwidth_ByteSend += length;

                                        information.Bandwidth_ByteReceived += CommunicationService.Service.GetResponseLength("AddVersionExWithByteInformation");

                                        using (FileStream patchStream = new FileStream(patchingSystem.PatchFile.FileName, FileMode.Open, FileAccess.Read))
                                        {
                                            BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
                                            BackupInformation.CurrentFileBeingProcessed.TotalBytes = patchStream.Length;

                                            if (!BackupInformation.SkipInitialNotifications) Subject.Notify("backuping-file", BackupInformation.CurrentFileBeingProcessed.Name);

                                            // UploadPatch mode drives progress for the transfer of
                                            // the patch bytes; the totals were reset to the patch
                                            // size just above.
                                            CurrentFileBackupMode = BackupMode.UploadPatch;

                                            result = patchFile.FileID;

                                            EncryptAndTransferFile(patchStream, new FileMetadata(patchFile), string.Empty, false, null, true);

                                            BackupInformation.PatchFileProcessedFiles++;
                                            // Processed bytes count the full local file length,
                                            // not the patch size.
                                            BackupInformation.PatchFileProcessedBytes += localFile.Length;

                                            if (!BackupInformation.SkipProgressNotifications)
                                            {
                                                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                                            }
                                        }

                                        Subject.Notify("backuped-patchfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                                    }
                                    else
                                    {
                                        Subject.Notify("backuped-unchangedfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                                    }
                                }
                            }
                            else
                            {
                                // An unchanged file still gets a retention entry from the existing
                                // metadata, as the identical-file branch in DoBackupFile does.
                                BackupService.Instance.Retention.AddItem(backupedFile, versions);

                                Subject.Notify("backuped-unchangedfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                            }
                        }
                        return result;
                    }

                    // Reached when GetRemoteCheckSums returned null or decryption failed. Unless
                    // the index was corrupt, the leading patch versions of the file are deleted
                    // first; then the whole file is uploaded.
                    CurrentFileBackupMode = BackupMode.None;

                    if (!isCheckSumFileCorrupt)
                    {
                        // Backup failed for some unknown reason, so first try to delete backeup invalid version
                        CleanInvalidPatchFiles(transferFile.LocalInfo);
                    }

                    // Backup file like the whole file!
                    result = SendSourceFileVerifyUpload(localFile, transferFile, information, resourceType);
                    return result;
                }
                else
                {
                    result = SendSourceFileVerifyUpload(localFile, transferFile, information, resourceType);
                    return result;
                }
            }
            catch (Exception ex)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => transferFile, () => patchFile, () => information, () => String.Empty, ex.Message, ex.StackTrace);
                throw;
            }
            finally
            {
                patchingSystem.Subject.Detach(this);

                CurrentFileBackupMode = BackupMode.None;

                patchingSystem.Dispose();
            }
        }

        /// <summary>
        /// Checks the local file's own length with VerifyUpload before calling SendSourceFile. A
        /// rejected file is counted as skipped and -1 is returned; SendSourceFile itself also
        /// returns -1 for queued files.
        /// </summary>
        private long SendSourceFileVerifyUpload(CustomFileInfo localFile, TransferFile transferFile, BackupMemento information,
                                                ResourceFileType resourceType = ResourceFileType.LocalFile)
        {
            long result = -1;
            
            if (VerifyUpload(localFile.Length))
            {
                result = SendSourceFile(localFile, transferFile, null, information, resourceType);
            }
            else
            {
                NotifyVerifyUploadFailed(localFile.Length, resourceType);
            }
            return result;
        }
        #endregion Backup

        #region Backup Local

        /// <summary>
        /// Overload that keeps only the first two parts and discards the third and fourth.
        /// </summary>
        private void GetClientVersion(string version, out int v1, out int v2)
        {
            int v3, v4;
            GetClientVersion(version, out v1, out v2, out v3, out v4);
        }

        /// <summary>
        /// Splits a dotted version string and parses up to four parts, leaving -1 for absent parts
        /// and ignoring any beyond four. Parsing stops at the first part int.Parse rejects: earlier
        /// parts keep their values and the rest stay -1, so "3.x.1" gives v1 = 3 and v2 = v3 = v4 =
        /// -1. A null string also leaves all four at -1, because the failure on the null array is
        /// caught and reported.
        /// </summary>
        private void GetClientVersion(string version, out int v1, out int v2, out int v3, out int v4)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => version, () => "v1", () => "v2", () => "v3", () => "v4");

            string[] arrVersion = null;
            if (version != null)
            {
                arrVersion = version.Split(new char[] { '.' });
            }

            v1 = -1;
            v2 = -1;
            v3 = -1;
            v4 = -1;

            try
            {
                if (0 < arrVersion.Length)
                {
                    v1 = int.Parse(arrVersion[0]);
                }

                if (1 < arrVersion.Length)
                {
                    v2 = int.Parse(arrVersion[1]);
                }

                if (2 < arrVersion.Length)
                {
                    v3 = int.Parse(arrVersion[2]);
                }

                if (3 < arrVersion.Length)
                {
                    v4 = int.Parse(arrVersion[3]);
                }
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => version, () => "v1", () => "v2", () => "v3", () => "v4",
                                                  String.Empty, e.Message, e.StackTrace);
            }
        }

        #region Backup File Locally With Metadata

        /// <summary>
        /// Saves a single file info (data and metadata) in a local directory (for saving to a tape drive for instance)
        /// </summary>
        /// <param name="localFile">This describes the file and contains the path and other pertinent bits, like date created and last modified</param>
        /// <param name="metadata">This contains info as to the metadata file and the directory to write the files to</param>
        /// <param name="resourceFileType">Type of the resource being backed up</param>
        /// <returns></returns>
        protected override bool DoBackupFileLocallyWithExistingMetada(CustomFileInfo localFile, LocalMetadataWriter metadata, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile, () => metadata);

            if (null == metadata)
            {
                // if nothing provided, we can't be saving metadata so we just save the basic file
                return DoBackupFileLocally(localFile, resourceFileType);
            }

            if (!localFile.Exists)
            {
                throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), localFile.FullName));
            }

            // UseVss returns true only when a direct open failed, and only then is the "Creating
            // VSS Copy" notification sent.
            bool useVSS = UseVss(localFile.FullName);
            if (useVSS)
            {
                Subject.Notify("Creating VSS Copy", null);
            }

            CalculateChecksumAndBackup(localFile, metadata, resourceFileType, useVSS);

            return true;
        }

        /// <summary>
        /// Writes one file into a metadata-managed folder in a fixed order. It computes the
        /// checksum index from the open stream and writes it as a CheckSum entry, then adds a
        /// Source entry with the next file id and the compressed flag. Finally it writes either a
        /// zipped temp copy or the raw stream. The checksum entry is appended to the metadata
        /// before the source entry, and localCopy is closed in finally whichever branch produced
        /// it.
        /// </summary>
        private void CalculateChecksumAndBackup(CustomFileInfo localFile, LocalMetadataWriter metadata, ResourceFileType resourceFileType, bool useVSS)
        {
            Stream localCopy = null;
            
            try
            {
                int isZipped = IsFileShouldBeZipped(localFile, resourceFileType);

                //Lets get the file and then get the checksums

                using (Stream inputStream = CreateCustomStream(localFile, useVSS))
                {
                    // Get the local checksum
                    var localCheckSums = CalculateLocalCheckSum(inputStream, resourceFileType);

                    // Progress is zeroed so the checksum write starts from an empty total.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = 0;
                    BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

                    // saves checkusum info to the checksum file, along with the file metadata collected
                    WriteCheckSumFileLocallyEx(localFile, localCheckSums, BackupInformation, ProcessState, metadata);

                    int version = 1;

                    var metaInfo = new MetadataInfo(metadata.NextFileId, FileVersionType.Source, version, localFile.Name,
                                         Application.ProductVersion, localFile.Length, localFile.CreationTimeUtc,
                                         localFile.LastWriteTimeUtc, System.DateTime.Now,
                                         metadata.RetentionValue, isZipped > 0, 0, 0, true, 1, false);

                    // Add meta-data to existing bunch
                    metadata.AddMetadata(metaInfo);

                    if (isZipped == 1)
                    {
                        if (!BackupInformation.SkipInitialNotifications)
                        {
                            Subject.Notify("zipping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                        }
                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = localFile.Length;
                        
                        localCopy = CreateZippedStream(inputStream);
                    }
                    else
                    {
                        localCopy = inputStream;
                    }

                    // TotalBytes is set again from the stream actually written, which for
                    // compressed items is the zipped size.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = localCopy.Length;
                    LocalBackupService.EncryptAndWriteFileEx(localCopy, metadata.FolderPath, metaInfo, ProcessState, BackupInformation, Subject, true);

                    BackupInformation.FullFileProcessedFiles++;
                    BackupInformation.FullFileProcessedBytes += localFile.Length;

                    if (!BackupInformation.SkipProgressNotifications)
                    {
                        BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                    }
                }
            }
            catch(Exception)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, ()=>localFile, ()=>metadata);
                throw;
            }
            finally
            {
                if (localCopy != null)
                    localCopy.Close();

                CurrentFileBackupMode = BackupMode.None;
            }
        }


        /// <summary>
        /// System-state items skip indexing and get a placeholder index with one default
        /// RemoteCheckSum. For everything else this attaches as an observer to ChecksumCounter's
        /// subject for progress, computes block checksums with the 40960 block size, and detaches
        /// again. The outer finally clears ChecksumCounter.Subject even when indexing throws.
        /// </summary>
        private RemoteCheckSums CalculateLocalCheckSum(Stream inputStream, ResourceFileType resourceFileType)
        {
            try
            {
                if (resourceFileType == ResourceFileType.PluginSystemstate)
                {
                    return new RemoteCheckSums(new[] { new RemoteCheckSum() });
                }

                if (!BackupInformation.SkipInitialNotifications) Subject.Notify("indexing-file", BackupInformation.CurrentFileBeingProcessed.Name);

                //Keep track of the bytes being sent.
                BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputStream.Length;

                //Collect the local checksums for the cs file (A Nice intro!!)
                ChecksumCounter.Subject = Subject;
                ((ISubject)ChecksumCounter.Subject).Attach(this);
                try
                {
                    return ChecksumCounter.GetLocalCheckSums(BackupInformation, inputStream, 40960);
                }
                finally
                {
                    ((ISubject)ChecksumCounter.Subject).Detach(this);
                }
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, (string[])null, String.Empty, e.Message, e.StackTrace);
                throw;
            }
            finally
            {
                ChecksumCounter.Subject = null;
            }
        }

        /// <summary>
        /// Compresses inputStream into a GUID-named file in the temp directory and closes it so the
        /// zip is complete. It then returns a new read/write stream opened on that file; the caller
        /// owns and closes that stream. Streaming.Zipping and the ZipHelper observer are reset in
        /// finally.
        /// </summary>
        private Stream CreateZippedStream(Stream inputStream)
        {
            Stream outputStream;
            var tempOriginalFile = String.Empty;
             
            try
            {
                Streaming.Zipping = true;
                ZipHelper.Subject.Attach(this);

                FileSystemHelper.CreateDirectory(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath);
                tempOriginalFile = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath + "\\" + System.Guid.NewGuid();

                using (var fs = new FileStream(tempOriginalFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    outputStream = fs;
                    ZipHelper.ZipStream64(inputStream, string.Empty, outputStream, ZipHelper.CompressionLevelIndex, 32768);

                    //Keep track of the bytes being zipped.
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = new CustomFileInfo(tempOriginalFile).Length;
                }

                outputStream = new FileStream(tempOriginalFile, FileMode.Open, FileAccess.ReadWrite,
                                              FileShare.Read | FileShare.Delete, 4096, FileOptions.DeleteOnClose);
            }
            catch (Exception e)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, (string[])null, String.Empty, e.Message, e.StackTrace);
                throw;
            }
            finally
            {
                Streaming.Zipping = false;
                ZipHelper.Subject.Detach(this);

                FileSystemHelper.SafeDeleteFile(tempOriginalFile, null);
            }

            return outputStream;
        }

        /// <summary>
        /// Older local path without a metadata writer. It indexes the file, writes the index as its
        /// own "cs" version, and registers a "src" version. It then stages the data, zipped or
        /// copied, in a temp file, encrypts and writes it, and records the version's FileID in
        /// BackupedFileId. The staged file is deleted in finally, and a null version leaves
        /// BackupedFileId unchanged.
        /// </summary>
        protected override bool DoBackupFileLocally(CustomFileInfo localFile, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile);

            FileVersion fileVersion;
            int isZipped = IsFileShouldBeZipped(localFile, resourceFileType);

            if (!localFile.Exists)
            {
                throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), localFile.OriginalPath));
            }

            var tempDirPath = ServiceSettingsEngine.Instance.Settings.TempDirectoryPath;
            FileSystemHelper.CreateDirectory(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath);
            // The staged path is the temp directory plus the bare file name, with no GUID suffix
            // as in SendSourceFile.
            string zippedFile = Path.Combine(tempDirPath, localFile.Name);

            try
            {
                bool useVSS = UseVss(localFile.FullName);
                if (useVSS)
                {
                    Subject.Notify("Creating VSS Copy", null);
                }

                using (Stream inputStream = CreateCustomStream(localFile, useVSS))
                {
                    RemoteCheckSums localCheckSums;

                    Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, ()=>localFile, () => "If no zip file is present or if there is NOT resumed.");
                    try
                    {
                        if (!BackupInformation.SkipInitialNotifications) Subject.Notify("indexing-file", BackupInformation.CurrentFileBeingProcessed.Name);

                        //Keep track of the bytes being sent.
                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = inputStream.Length;

                        //Collect the local checksums for the cs file (A Nice intro!!)
                        ChecksumCounter.Subject = Subject;
                        ((ISubject)ChecksumCounter.Subject).Attach(this);
                        try
                        {
                            localCheckSums = ChecksumCounter.GetLocalCheckSums(BackupInformation, inputStream, 40960);
                        }
                        finally
                        {
                            ((ISubject)ChecksumCounter.Subject).Detach(this);
                        }
                        // Cleared here on success; the finally below clears it again when indexing
                        // or staging fails.
                        ChecksumCounter.Subject = null;

                        BackupInformation.CurrentFileBeingProcessed.TotalBytes = 0;
                        BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

                        WriteCheckSumFileLocally(localFile, localCheckSums, BackupInformation, ProcessState);

                        // The version is registered before the data is staged, with isZipped
                        // passed as the compressed flag.
                        fileVersion = LocalBackupService.AddVersion(BackupInformation, localFile, ComputerName,
                                "src", 1, isZipped, 0,
                                0, 1, Application.ProductVersion,
                                BackupInformation.LocalBackupLocation, resourceFileType);

                        try
                        {
                            using (var fst = new FileStream(zippedFile, FileMode.Create, FileAccess.Write))
                            {
                            // If the file is of a given type, don't zip it
                            Streaming.Zipping = true;
                            if (1 == isZipped)
                            {
                                if (!BackupInformation.SkipInitialNotifications)
                                {
                                    Subject.Notify("zipping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                                }
                                ZipHelper.Subject.Attach(this);

                                //Keep track of the bytes being zipped.
                                BackupInformation.CurrentFileBeingProcessed.TotalBytes = localFile.Length;

                                ZipHelper.ZipStream64(inputStream, string.Empty, fst, ZipHelper.CompressionLevelIndex, 32768);
                            }
                            else
                            {
                                //Keep track of the bytes being zipped.
                                BackupInformation.CurrentFileBeingProcessed.TotalBytes = localFile.Length;

                                Streaming.CopyStream(inputStream, fst, BackupService.Instance.GetBlockSizeByte());
                            }
                            }
                        }
                        catch (Exception)
                        {
                            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile);
                            throw;
                        }
                        finally
                        {
                            Streaming.Zipping = false;
                            // Detach is called whether or not the zip branch attached.
                            ZipHelper.Subject.Detach(this);
                        }
                    }
                    catch (Exception)
                    {
                        Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => localFile);
                        throw;
                    }
                    finally
                    {
                        if (ChecksumCounter.Subject != null)
                        {
                            ChecksumCounter.Subject = null;
                        }
                    }
                }

                using (Stream zippedStream = new FileStream(zippedFile, FileMode.Open, FileAccess.Read))
                {
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = zippedStream.Length == 0 ? localFile.Length : zippedStream.Length;
                    BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

                    Subject.Notify("backuping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                    if (null != fileVersion)
                    {
                        LocalBackupService.EncryptAndWriteFile(zippedStream, fileVersion, ComputerName, BackupInformation, ProcessState, Subject, true);
                        BackupedFileId = fileVersion.FileID;
                    }
                    else
                    {
                        zippedStream.Close();
                        Tracing.Instance.TraceStack("CANNOT SENDSOURCEFILE: " + localFile.FullName);
                    }
                }
                
                BackupInformation.FullFileProcessedFiles++;
                BackupInformation.FullFileProcessedBytes += localFile.Length;

                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                }
            }
            catch(Exception)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, ()=>localFile);
                throw;
            }
            finally
            {
                CurrentFileBackupMode = BackupMode.None;
                FileSystemHelper.DeleteFile(zippedFile);
            }
            return true;
        }

        

        #endregion Backup File Locally With Metadata

        /// <summary>
        /// Compresses a file in place. The original is renamed to "_&lt;name&gt;" in the same
        /// directory, zipped back into the original path, and the renamed copy is deleted, so
        /// localFile.FullName then holds Zip64 data. Does nothing when forceNoCompression is set.
        /// An exception from zipping skips the delete, leaving the renamed original beside the
        /// partial output.
        /// </summary>
        protected void CompressFile(CustomFileInfo localFile, BackupRestoreMemento information)
        {
            if (!information.forceNoCompression)
            {
                string tempOriginalFile = string.Format("{0}\\_{1}", localFile.Directory.FullName, localFile.Name);

                File.Move(localFile.FullName, tempOriginalFile);
                
                using (FileStream inputStream = new FileStream(tempOriginalFile, FileMode.Open, FileAccess.Read))
                {
                    using (FileStream outputStream = new FileStream(localFile.FullName, FileMode.Create, FileAccess.Write))
                    {
                        Streaming.Zipping = true;
                        if (!information.SkipInitialNotifications) Subject.Notify("zipping-file", information.CurrentFileBeingProcessed.Name);

                        ZipHelper.Subject.Attach(this);
                        try
                        {
                            //Keep track of the bytes being sent.
                            information.CurrentFileBeingProcessed.TotalBytes = localFile.Length;

                            ZipHelper.ZipStream64(inputStream, string.Empty, outputStream, ZipHelper.CompressionLevelIndex, 32768);
                        }
                        finally
                        {
                            Streaming.Zipping = false;
                            ZipHelper.Subject.Detach(this);    
                        }
                    }
                }
                File.Delete(tempOriginalFile);
            }
        }

        /// <summary>
        /// Maps the memento's forceNoEncryption flag to the encryption type recorded on the local
        /// version: Services unless encryption is forced off.
        /// </summary>
        protected EncryptionTypeDefinition GetEncryptionTypeDefinition(bool forceNoEncryption)
        {
            if (!forceNoEncryption)
            {
                return EncryptionTypeDefinition.Services;
            }
            else
            {
                return EncryptionTypeDefinition.None;
            }
        }

        /// <summary>
        /// System-state resources, judged by ProcessState rather than the resourceFileType
        /// argument, go to the base implementation. Otherwise a placeholder one-entry checksum
        /// index is written and the file is compressed in place by CompressFile. A "src" version is
        /// then registered with compressed and encryption flags from the memento, and the file at
        /// file.FullName is written and then deleted, whether or not a version was created.
        /// </summary>
        protected override bool DoBackupFileLocally(CustomFileInfo file, FileInformation backupedFile, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => file, () => backupedFile);

            if (ResourceFileType.PluginSystemstate == ProcessState.ResourceFileType)
            {
                // special handle for system state - call parent call
                base.DoBackupFileLocally(file, resourceFileType);
                return true;
            }

            CurrentFileBackupMode = BackupMode.Source;

            if (!file.Exists)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => file, () => backupedFile, () => String.Format("{0}: {1}", ResourceStrings.GetString("FILE_NOT_EXISTS"), file.FullName));
                throw new IOException(MessageFormat.DoFormat(ResourceStrings.GetString("FILE_NOT_EXISTS"), file.FullName));
            }

            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => file, () => backupedFile, () => "Handle versioning");
            
            // Versioning,nothing to handle in local backup plugin
            RemoteCheckSums checksum = new RemoteCheckSums(new[] { new RemoteCheckSum() });

            BackupInformation.CurrentFileBeingProcessed.TotalBytes = 0;
            BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

            // A forced date replaces both timestamps on the server record before the checksum
            // version and the data version are registered, so both carry it.
            if (BackupInformation.ForcedDate != DateTime.MinValue)
            {
                backupedFile.dateCreated = BackupInformation.ForcedDate;
                backupedFile.dateChanged = BackupInformation.ForcedDate;
            }

            WriteCheckSumFileLocally(file, checksum, BackupInformation, backupedFile);
            CompressFile(file, BackupInformation);

            var encryptionTypeDefinition = GetEncryptionTypeDefinition(BackupInformation.forceNoEncryption);

            // Add a file version object
            var fileVersion = LocalBackupService.AddVersion(BackupInformation, backupedFile, ComputerName,
                    "src", 1, BackupInformation.forceNoCompression?0:1, 0,
                    0, (int)encryptionTypeDefinition, Application.ProductVersion,
                    BackupInformation.LocalBackupLocation);

            if (fileVersion != null)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => file, () => backupedFile, () => "Try & send file (EncryptAndTransferFile)");
                using (Stream inputStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                {
                    BackupInformation.CurrentFileBeingProcessed.TotalBytes = file.Length;
                    BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;

                    Subject.Notify("backuping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                    LocalBackupService.EncryptAndWriteFile(inputStream, fileVersion, ComputerName, BackupInformation, ProcessState, Subject, true);
                }
            }
            FileSystemHelper.DeleteFile(file.FullName);
            
            BackupInformation.FullFileProcessedFiles++;
            BackupInformation.FullFileProcessedBytes += file.Length;

            if (!BackupInformation.SkipProgressNotifications)
            {
                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
            }

            return true;
        }

        /// <summary>
        /// Id of the version written for the current file. DoBackupFile first sets it to -1, then
        /// to the identical version's id or to what SendSourceFile or SendPatchFile returned. The
        /// older local path sets it after a successful write.
        /// </summary>
        public long BackupedFileId { get; set; }

        #endregion Backup Local

        #region Backup File
        /// <summary>
        /// Replaces the static cache with the metadata of one folder for one computer, keyed by
        /// each entry's source file name; entries without a Source are skipped. A null array leaves
        /// an empty table, so every lookup for that folder then yields null. Hashtable.Add throws
        /// ArgumentException if two entries share a source file name.
        /// </summary>
        public static void SetFileMetadata(FileMetadata[] files, string folderPath, string computerName)
        {
            lastProcessedFileDir = folderPath;
            dirComputerName = computerName;

            filesMetadata = new Hashtable();
            if (files != null)
            {
                foreach (var metadata in files)
                {
                    if (null != metadata.Source)
                    {
                        filesMetadata.Add(metadata.Source.FileName, metadata);
                    }
                }
            }
        }

        /// <summary>
        /// Answers from the cache only when the file's path and the computer name equal those last
        /// passed to SetFileMetadata. Otherwise it asks the server through RetryProcessHelper; a
        /// failure there is reported at Watchdog level and yields null, which DoBackupFile handles
        /// as a file with no stored source.
        /// </summary>
        private static FileMetadata GetFileMetadata(FileInformation backupedFile, string computerName)
        {
            FileMetadata fileMetadata = null;
            if (lastProcessedFileDir == backupedFile.Path && computerName == dirComputerName)
            {
                fileMetadata = filesMetadata[backupedFile.Name] as FileMetadata;
            }
            else
            {
                try
                {
                    long bytesSent;
                    fileMetadata = RetryProcessHelper.GetFileMetadata(backupedFile, computerName, backupedFile.Path, out bytesSent);
                }
                catch (Exception e)
                {
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Watchdog, null, e);
                }
            }
            return fileMetadata;
        }

        /// <summary>
        /// Decides how one file reaches the service. With no stored metadata or a zero-size stored
        /// source, the store type is Source. When metadata says client and server files are
        /// identical, nothing is sent and the existing version is kept for retention. Otherwise
        /// Patch is chosen when the previous version allows it and the file is over 300 × 1024
        /// bytes or is a MAPI item with forced patching; else Diff, and PatchIfPossible always
        /// forces Diff. Returns true when something was sent or queued and false for an unchanged
        /// file.
        /// </summary>
        protected override bool DoBackupFile(CustomFileInfo file, bool isFirstTry, long originalSize, ResourceFileType resourceFileType)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => file, () => isFirstTry, () => originalSize);

            if (file.Length == 0)
            {
                throw new ApplicationException("Zero length file should go as batch");
            }

            bool result = false;
            BackupedFileId = -1;
            ProcessState.ResourceFileType = resourceFileType;

            // On a retry the full path is recorded in BackupedFiles; the Contains check keeps the
            // list free of duplicates.
            if (!isFirstTry && !BackupedFiles.Contains(file.FullName))
            {
                BackupedFiles.Add(file.FullName);
            }

            // Create band new file version
            BackupFileStoreType fileStoreType = BackupFileStoreType.Normal;

            FileInformation backupedFile = FormServerFileInformation(file, ProcessState.ResourceFileType);

            BackupInformation.AdjustBandwidth(); // This is a point for sending a request to a server!

            FileMetadata fileMetadata = GetFileMetadata(backupedFile, ComputerName);
            TransferFile transferFile = new TransferFile(backupedFile, fileMetadata);

            // A forced date overrides both timestamps on the transfer record before any version is
            // registered.
            if (BackupInformation.ForcedDate != DateTime.MinValue)
            {
                transferFile.LocalInfo.dateChanged = BackupInformation.ForcedDate;
                transferFile.LocalInfo.dateCreated = BackupInformation.ForcedDate;
            }

            bool isFileChanged = true;
            FileMetadata versions = null;

            if (fileMetadata != null && fileMetadata.Source != null && fileMetadata.Source.Size > 0) // file size isn't zero to check patching possible or not
            {
                bool patchSupport = IsNewFileVersion(transferFile.LastVersion.FileType );
                if (transferFile.AreClientAndServerFilesIdentical)
                {
                    isFileChanged = false;
                    BackupedFileId = transferFile.LastVersion.FileId;

                    // Identical files keep their stored version id and are added to retention with
                    // the stored metadata; no bytes are sent.
                    BackupService.Instance.Retention.AddItem(backupedFile, fileMetadata);
                }
                else
                {
                    // Example: a changed 500 KB file whose last version supports patching gives
                    // Patch, since 512,000 > 307,200. A 100 KB file gives Diff unless it is a MAPI
                    // item with ForcePatchingForMAPIFile set.
                    fileStoreType = patchSupport && (transferFile.LocalInfo.Size > 300*1024 || 
                        (BackupInformation.ForMAPI && BackupInformation.ForcePatchingForMAPIFile)) 
                        ? BackupFileStoreType.Patch : BackupFileStoreType.Diff;

                    if (BackupMethod == PluginBackupMethod.PatchIfPossible)
                    {
                        // So BACKUP MODE is SEPECIFIED!
                        fileStoreType = BackupFileStoreType.Diff;
                    }
                }
            }
            else
            {
                fileStoreType = BackupFileStoreType.Source;
            }

            /* fix bandwidth levels created because of vss */
            if (originalSize > 0)
            {
                // The size is replaced only after the store type was chosen, so the identity and
                // patching decisions above used the size FormServerFileInformation produced.
                backupedFile.Size = originalSize;
            }

            if (isFileChanged)
            {
                switch (fileStoreType)
                {
                    case BackupFileStoreType.Source:
                    case BackupFileStoreType.Diff:

                        // SendSourceFile returns -1 for queued uploads, so BackupedFileId stays -1
                        // for those files.
                        BackupedFileId = SendSourceFile(file, transferFile, versions, BackupInformation, resourceFileType);

                        /* fix bandwidth levels due to vss */
                        if (!ProcessState.ProcessInformation.SkipInitialNotifications && originalSize > -1 && !BackupInformation.UseOriginalSize)
                        {
                            // Adds the difference between the caller's original size and the
                            // length read now. For example, originalSize 1,000,000 with
                            // file.Length 1,200,000 adds -200,000. The > -1 test lets an
                            // originalSize of 0 through, unlike the > 0 test above.
                            ProcessState.ProcessInformation.FullFileProcessedBytes += originalSize - file.Length;
                        }

                        result = true;
                        break;
                    case BackupFileStoreType.Patch:

                        // The same set of resource types that SendSourceFile uploads
                        // synchronously; here it becomes SendPatchFile's isPluginBackup flag.
                        var isRetry = resourceFileType == ResourceFileType.ExchangeStoreFile ||
                            resourceFileType == ResourceFileType.PluginExchange || resourceFileType == ResourceFileType.PluginVssExchange ||
                            resourceFileType == ResourceFileType.PluginMAPI || resourceFileType == ResourceFileType.PluginSQL || resourceFileType == ResourceFileType.PluginSystemstate;

                        // fileMetadata is passed as versions, so a patch run that finds the blocks
                        // unchanged can add the stored metadata to retention.
                        BackupedFileId = SendPatchFile(file, transferFile, null, BackupInformation, isRetry, backupedFile, fileMetadata, resourceFileType);

                        /* fix bandwidth levels due to vss */
                        if (!ProcessState.ProcessInformation.SkipInitialNotifications && originalSize > -1 && !BackupInformation.UseOriginalSize)
                        {
                            ProcessState.ProcessInformation.FullFileProcessedBytes += originalSize - file.Length;
                        }
                        
                        result = true;

                        break;
                }
            }
            else
            {
                // Unchanged files are counted here. The backuped-unchangedfile notification is
                // sent only together with the progress update, so SkipProgressNotifications
                // suppresses both.
                BackupInformation.NoNeedFileProcessedFiles++;
                BackupInformation.NoNeedFileProcessedBytes += file.Length;

                if (!BackupInformation.SkipProgressNotifications)
                {
                    BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
                    Subject.Notify("backuped-unchangedfile", BackupInformation.CurrentFileBeingProcessed.Fullname);
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the file as skipped and raises a backup-warning with the FILE_TOO_LARGE text. A
        /// PluginVssExchange item marks the whole process Failed; any other type only turns a
        /// SuccessfullyCompleted status into Completed and leaves other states unchanged.
        /// </summary>
        private void NotifyVerifyUploadFailed(long fileSize, ResourceFileType resourceFileType)
        {
            BackupInformation.SkippedFileProcessedFiles++;
            BackupInformation.SkippedFileProcessedBytes += fileSize;
            if (!BackupInformation.SkipProgressNotifications)
            {
                BackupService.Instance.OnProgressUpdate(new BackupService.ProgressUpdateNotificationArgs(BackupInformation, true, BackupService.ProcessType.Backup));
            }

            if (ResourceFileType.PluginVssExchange == resourceFileType && ProcessState.Status != BackuperStateStatus.Failed)
            {
                ProcessState.Status = BackuperStateStatus.Failed;
            }
            else if (ProcessState.Status == BackuperStateStatus.SuccessfullyCompleted)
            {
                ProcessState.Status = BackuperStateStatus.Completed;
            }

            Subject.Notify("backup-warning", new SkipInfo(BackupInformation.CurrentFileBeingProcessed.Fullname,
                EventLogHelper.GetResourceType(resourceFileType), ResourceStrings.GetString("FILE_TOO_LARGE"),
                Entities.Logging.Groups.SkipGroup.VerifyUploadFailed));
        }

        #region File Restore

        /// <summary>
        /// Downloads and decrypts the stored bytes of state.FileVersion into a new temp file and
        /// returns its path; the caller deletes it. It calls the base UnTransferAndDecriptFile
        /// directly, because the override in this class calls back here for Source, Diff and Patch
        /// versions and would otherwise recurse.
        /// </summary>
        public string DownloadTemporaryFile(RestoreFileState state, BackupRestoreMemento information)
        {
            FileSystemHelper.CreateDirectory(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath);

            string tempFileName = BackupHelper.GetTemporaryFileName();

            var filePath = Win32Helper.MapPath(ServiceSettingsEngine.Instance.Settings.TempDirectoryPath, tempFileName);

            using (FileStream outputStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                base.UnTransferAndDecriptFile(outputStream, state, information);
            }

            return filePath;
        }

        /// <summary>
        /// Dispatches on the store type encoded in the version name. Normal versions go straight to
        /// the base download. Source and Diff versions are downloaded to a temp file and then
        /// unzipped or copied into outputStream. Patch versions are rebuilt from their source, Full
        /// writes nothing, and any other type falls back to the base download.
        /// </summary>
        protected override void UnTransferAndDecriptFile(Stream outputStream, RestoreFileState state, BackupRestoreMemento information)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => outputStream, () => state, () => information);

            BackupFileStoreType fileType = FileVersioningHelper.GetFileStoreType(state.FileVersion.fullName);

            if (BackupFileStoreType.Normal == fileType)
            {
                base.UnTransferAndDecriptFile(outputStream, state, information);
                return;
            }

            string sourceFile = null;

            switch (fileType & BackupFileStoreType.Special) // Cut normal or special PST/OST, if any
            {
                case BackupFileStoreType.Source:
                case BackupFileStoreType.Diff:

                    sourceFile = DownloadTemporaryFile(state, information);
                    try
                    {
                        using (FileStream inputStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
                        {
                            // Zip64 is used for data written by client 3.5 or newer and the older
                            // unzip for earlier clients; uncompressed data is copied in block-size
                            // chunks. The temp file is deleted in finally.
                            if (state.FileVersion.Compressed == 1)
                            {
                                var useZip64 = DoUseZip64(state.FileVersion.ClientVersion);
                                if (useZip64)
                                {
                                    if (null != information && information.useUnzippingNotifications)
                                    {
                                        Subject.Notify("unzipping-notification", (object)null);
                                    }
                                    ZipHelper.UnzipStream64(inputStream, outputStream, state.FileVersion.ClientVersion, state.FileVersion.Size);
                                }
                                else
                                {
                                    ZipHelper.UnzipStream(inputStream, outputStream, 32768);
                                }
                            }
                            else
                            {
                                Streaming.CopyStream(inputStream, outputStream, BackupService.Instance.GetBlockSizeByte());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => outputStream, () => state, () => information, () => String.Empty, ex.Message, ex.StackTrace);
                        throw;
                    }
                    finally
                    {
                        File.Delete(sourceFile);
                    }
                    break;
                case BackupFileStoreType.Patch:
                    {
                        // The current file name and NullProgressOnNewFile are saved so the finally
                        // block can restore them after the downloads have changed restore
                        // progress.
                        bool currentFileStateValue = RestoreInformation.NullProgressOnNewFile;
                        string currentFileName = this.RestoreInformation.CurrentFileBeingProcessed.Name;

                        string patchingFile = null;

                        try
                        {
                            FileVersion currentFileVersion = state.FileVersion;
                            bool sourceFileCompressed = false;
                            long sourceFileLength = -1;

                            // Non-plugin patches need their source. state.FileVersion is switched
                            // to the source version, whose compressed flag and size are
                            // remembered, and the progress totals are widened to both server sizes
                            // before the source download. Example: a 2 MB patch over an 8 MB
                            // source gives a per-file total of 10 MB and adds 8 MB to the restore
                            // total. state.FileVersion is then set back to the patch version
                            // before the patch itself is downloaded.
                            if (!state.IsPlugin)
                            {
                                state.FileVersion = PatchingUtils.GetSourceFileVersion(state.FileVersion);
                                sourceFileCompressed = (state.FileVersion.Compressed == 1);
                                sourceFileLength = state.FileVersion.Size;
                                RestoreInformation.NullProgressOnNewFile = false;
                                RestoreInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
                                RestoreInformation.CurrentFileBeingProcessed.TotalBytes = currentFileVersion.SizeOnServer + state.FileVersion.SizeOnServer;
                                RestoreInformation.TotalBytes += state.FileVersion.SizeOnServer;
                                sourceFile = DownloadTemporaryFile(state, information);
                            }
                            state.FileVersion = currentFileVersion;
                            patchingFile = DownloadTemporaryFile(state, information);
                            // Get info about patch file

                            if (state.IsPlugin)
                            {
                                // For plugin items no source is downloaded; the downloaded patch
                                // version is unzipped or copied straight into outputStream, with
                                // -1 passed as the size to UnzipStream64.
                                using (FileStream patchStream = new FileStream(patchingFile, FileMode.Open, FileAccess.Read))
                                {
                                    if (state.FileVersion.Compressed == 1)
                                    {
                                        var useZip64 = DoUseZip64(state.FileVersion.ClientVersion);
                                        if (useZip64)
                                        {
                                            if (null != information && information.useUnzippingNotifications)
                                            {
                                                Subject.Notify("unzipping-notification", (object)null);
                                            }
                                            ZipHelper.UnzipStream64(patchStream, outputStream, state.FileVersion.ClientVersion, -1);
                                        }
                                        else
                                        {
                                            ZipHelper.UnzipStream(patchStream, outputStream, 32768);
                                        }

                                    }
                                    else
                                    {
                                        Streaming.CopyStream(patchStream, outputStream, BackupService.Instance.GetBlockSizeByte());
                                    }
                                }                                
                            }
                            else
                            {
                                Subject.Notify("repatching-file", "");

                                // The patch is applied to the downloaded source. sourceFile is
                                // passed by ref, so the finally deletes whatever path it holds
                                // after ApplyPatch returns.
                                PatchFile patch = new PatchFile(patchingFile);

                                PatchingUtils.ApplyPatch(ref sourceFile, patch, outputStream, sourceFileCompressed, state.FileVersion.ClientVersion, sourceFileLength);
                            }
                        }
                        catch (ExchangeVersionException)
                        {
                            // ExchangeVersionException is rethrown without the diagnostic report
                            // that other exceptions get.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => outputStream, () => state, () => information, () => String.Empty, ex.Message, ex.StackTrace);
                            throw;
                        }
                        finally
                        {
                            RestoreInformation.CurrentFileBeingProcessed.Name = currentFileName;
                            RestoreInformation.NullProgressOnNewFile = currentFileStateValue;
                            FileSystemHelper.DeleteFile(sourceFile);
                            FileSystemHelper.DeleteFile(patchingFile);
                        }

                        break;
                    }
                case BackupFileStoreType.Full:
                    break;
                default:
                    base.UnTransferAndDecriptFile(outputStream, state, information);
                    break;
            }
        }

        /// <summary>
        /// True for client versions 3.5 and later: "3.5" and "4.0" give true and "3.4" gives false.
        /// A null or unparsable major part leaves clientV1 at -1 and gives false.
        /// </summary>
        private bool DoUseZip64(string clientVersion)
        {
            bool result = false;

            int clientV1 = -1;
            int clientV2 = -1;

            if (clientVersion != null)
            {
                GetClientVersion(clientVersion, out clientV1, out clientV2);
            }

            // Now Decide from versions!

            if (clientV1 > 3)
            {
                result = true;
            }

            if (clientV1 == 3 && clientV2 >= 5)
            {
                result = true;
            }

            return result;
        }

        #endregion File Restore

        /// <summary>
        /// Creates Patch for Desired file
        /// </summary>
        /// <param name="serverFileName">Server file full name</param>
        /// <param name="remoteChecksum">Checksums in server side</param>
        /// <param name="transfer">Object to send data to server</param>
        /// <param name="encryptor">File Encryptor</param>
        /// <param name="inputStream">Local file stream</param>
        protected void CreatePatchFile(string serverFileName, RemoteCheckSums remoteChecksum, TransferSystem transfer, 
            BackupEncryptor encryptor, Stream inputStream)
        {
            // The block size defaults to BackupService's configured block size; SendPatchFile
            // calls the other overload and passes 40960.
            CreatePatchFile(serverFileName, remoteChecksum, transfer, encryptor, inputStream, BackupService.Instance.GetBlockSizeByte());
        }

        /// <summary>
        /// Creates Patch for Desired file
        /// </summary>
        /// <param name="serverFileName">Server file full name</param>
        /// <param name="remoteChecksum">Checksums in server side</param>
        /// <param name="transfer2">Object to send data to server</param>
        /// <param name="encryptor">File Encryptor</param>
        /// <param name="inputStream">Local file stream</param>
        /// <param name="transferBufferSize">size of hash block</param>
        protected void CreatePatchFile(string serverFileName, RemoteCheckSums remoteChecksum, TransferSystem transfer2,
            BackupEncryptor encryptor, Stream inputStream, int transferBufferSize)
        {
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => serverFileName, () => remoteChecksum, 
                () => transfer2, () => encryptor, () => inputStream, () => transferBufferSize);

            // Callers pass a PatchingSystem, since every later call goes through this cast.
            PatchingSystem transfer = transfer2 as PatchingSystem;
            
            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => serverFileName, () => remoteChecksum,
                () => transfer2, () => encryptor, () => inputStream, () => transferBufferSize, () => "Some initialization");

            // Exactly one source is allowed: either the encryptor supplies the bytes or
            // inputStream does.
            System.Diagnostics.Trace.Assert((encryptor == null) ^ (inputStream == null));

            bool useEncryptor = encryptor != null;

            int remoteBlockSize = transferBufferSize;
            long localLengthToRead = useEncryptor ? encryptor.Length : inputStream.Length;
            int prependSlotsCount = 0;
            // Example: 100,000 bytes with 40,960-byte blocks gives an estimate of 2, the integer
            // quotient.
            int estimatedBlocksCount = (int)(localLengthToRead / remoteBlockSize);
            // counter starts at 0, so skipperPosition below is 0 and the source is read from its
            // beginning. counter only grows when whole blocks are sent in the single-window
            // branch.
            int counter = 0;

            bool isWeakRolling = true;

            // The working buffer holds two blocks, so a window of one block can slide across a
            // full block of positions. prependSlotsCount counts the bytes carried over at the
            // buffer's front from the previous round.
            byte[] localBlocks = new byte[remoteBlockSize * 2];

            Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => serverFileName, () => remoteChecksum,
                () => transfer2, () => encryptor, () => inputStream, () => transferBufferSize, () => "TRY&CATCH Read blocks & send / patch");
            try
            {
                // InitializeSend receives the estimated block count and the memento before any
                // block is written; EndSend closes the sequence after the loop.
                transfer.InitializeSend(serverFileName, null, estimatedBlocksCount, true, true, BackupInformation);
                
                long skipperPosition = (counter) * remoteBlockSize;

                if (useEncryptor)
                {
                    encryptor.Seek(skipperPosition);
                }
                else
                {
                    inputStream.Seek(skipperPosition, SeekOrigin.Begin);
                }


                localLengthToRead -= skipperPosition;

                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => serverFileName, () => remoteChecksum,
                    () => transfer2, () => encryptor, () => inputStream, () => transferBufferSize, () => "Outer rolling loop: read sequential blocks from stream until finished.");

                int maxBufferLength = remoteBlockSize * 2;

                // start hash all segments of source file
                while (!(localLengthToRead + prependSlotsCount <= 0))
                {
                    // The loop runs while unread or carried-over bytes remain. Each round fills
                    // the buffer after the carried-over bytes, up to its full two-block size when
                    // enough input is left. Otherwise the buffer is shrunk to exactly carried plus
                    // remaining bytes, keeping the carried bytes at its front.
                    int lenToRead;

                    long CSCalculateWeakRS = 0;
                    byte[] strip = new byte[remoteBlockSize];

                    /* first time reading & all further reads happen here */
                    if (localLengthToRead > maxBufferLength - prependSlotsCount)
                    {
                        lenToRead = maxBufferLength - prependSlotsCount;
                    }
                    else
                    {
                        lenToRead = (int)localLengthToRead;

                        /* This is a logical place for proper increase of Buffer size 
                         * due to the fact that max size is now changed
                         * Actually local maxBufferLength variable is used for 
                         * slots counting algorithm of checksum blcoks */
                        var old = localBlocks;
                        // Example with 40,960-byte blocks and a 100,000-byte file: the first round
                        // reads 81,920 bytes, leaving 18,080. If no block matched, 40,960 bytes
                        // are carried, so the second round reads the last 18,080 into a buffer
                        // resized to 59,040.
                        localBlocks = new byte[localLengthToRead + prependSlotsCount];
                        Array.Copy(old, 0, localBlocks, 0, Math.Min(old.Length, localBlocks.Length));
                    }

                    /* read block from stream */
                    if (useEncryptor)
                    {
                        using (var memStream = encryptor.EncryptDataBlockRSA())
                        {
                            memStream.Seek(0, SeekOrigin.Begin);
                            // The encryptor yields a fresh memory stream each round, and lenToRead
                            // bytes of it are copied after the carried-over bytes.
                            memStream.Read(localBlocks, prependSlotsCount, lenToRead);
                        }
                    }
                    else
                    {
                        inputStream.Read(localBlocks, prependSlotsCount, lenToRead);
                    }

                    /* adjust with readied values */
                    localLengthToRead -= lenToRead;

                    /* view if weak checksum should be calculated here */
                    if (isWeakRolling)
                    {
                        // In the most cases H bytes will be read so it should be enough for checksum calculation
                        int counterToRememberTheLasttProcessedPosition
                            = Math.Min(remoteBlockSize, localBlocks.Length);
                        

                        /* if it's small file (< remoteBlockSize) E.g. < 128K and we need to calculate that weak checksum */
                        strip = new byte[counterToRememberTheLasttProcessedPosition];
                        // With rolling enabled, the weak checksum of the first window is computed
                        // from scratch; for a buffer shorter than a block the window is the whole
                        // buffer.
                        Array.Copy(localBlocks, 0, strip, 0, counterToRememberTheLasttProcessedPosition);
                        CSCalculateWeakRS = ChecksumCounter.CalculateWeakChecksum(strip);
                    }

                    // When the buffer is longer than the current window there are positions to
                    // slide over; otherwise the buffer is compared once as a whole in the else
                    // branch.
                    if (localBlocks.Length != strip.Length)
                    {
                        /* in this way we find very close block if it exists. 
                         * after that we don't have to calculate weak checksum again
                         * but instead calculating we "Rolling" it so it's next checksum rapidly */
                        int maximumBlockShiftsTill = (lenToRead + prependSlotsCount) - remoteBlockSize;
                        int i;

                        for (i = 0; i <= maximumBlockShiftsTill; i++)
                        {
                            // Position 1 recomputes the weak checksum from scratch. From position
                            // 2 on it is rolled forward, dropping the byte that left the window
                            // and adding the one that entered, instead of rehashing the whole
                            // window.
                            if (i > 0)
                            {
                                if (i == 1)
                                {
                                    strip = new byte[remoteBlockSize];
                                    Array.Copy(localBlocks, i, strip,
                                        0,
                                        remoteBlockSize);
                                    CSCalculateWeakRS = ChecksumCounter.CalculateWeakChecksum(strip);
                                }
                                else
                                {
                                    CSCalculateWeakRS = ChecksumCounter.CalculateRollingChecksum(
                                        CSCalculateWeakRS,
                                        localBlocks[i - 1],
                                        localBlocks[i + remoteBlockSize - 1], remoteBlockSize);
                                }
                            }

                            int lastLocalBlockIndex;

                            int lastServerBlockIndex = -1;
                            
                            // On a match, lastLocalBlockIndex receives the index of the matching
                            // block in the remote index; lastServerBlockIndex is passed as -1 on
                            // every call.
                            if (ChecksumCounter.CompareRollingChecksum(
                                    localBlocks, CSCalculateWeakRS, i, remoteBlockSize,
                                    remoteChecksum, out lastLocalBlockIndex, lastServerBlockIndex))
                            {
                                // Bytes before the matched window go out as literal data first.
                                // The match is then recorded as a reference to that block, and the
                                // bytes after the window are shifted to the front as the carry for
                                // the next round. Example: a match at i = 100 in a full two-block
                                // buffer sends 100 literal bytes and carries 81,920 - 40,960 - 100
                                // = 40,860 bytes.
                                if (i > 0)
                                {
                                    strip = new byte[i];
                                    Array.Copy(localBlocks, 0, strip, 0, i);
                                    transfer.SendBlock(strip, BackupInformation);
                                }

                                // The last argument is true only when no input remains unread.
                                transfer.SkipBlock(lastLocalBlockIndex, remoteBlockSize, BackupInformation, localLengthToRead == 0);

                                prependSlotsCount = localBlocks.Length - remoteBlockSize - i;

                                Array.Copy(localBlocks, remoteBlockSize + i, localBlocks, 0, prependSlotsCount);

                                isWeakRolling = true;

                                break;
                            }
                        }

                        // No window matched, so the first block is sent as literal data and the
                        // rest carried forward. isWeakRolling becomes false only when
                        // maximumBlockShiftsTill equalled the block size, which is the full
                        // two-block case.
                        if (i > maximumBlockShiftsTill)
                        {
                            // The first unmatched block switches a Patch-mode file to ZipPatch and
                            // resets its progress, so the zipping-file notification is sent once.
                            if (CurrentFileBackupMode == BackupMode.Patch)
                            {
                                CurrentFileBackupMode = BackupMode.ZipPatch;

                                BackupInformation.CurrentFileBeingProcessed.ProcessedBytes = 0;
                                BackupInformation.CurrentFileBeingProcessed.TotalBytes = 0;
                                if (!BackupInformation.SkipInitialNotifications)
                                {
                                    Subject.Notify("zipping-file", BackupInformation.CurrentFileBeingProcessed.Name);
                                }
                            }

                            strip = new byte[remoteBlockSize];

                            Array.Copy(localBlocks, 0, strip, 0, remoteBlockSize);

                            transfer.SendBlock(strip, BackupInformation);

                            prependSlotsCount = localBlocks.Length - remoteBlockSize;

                            Array.Copy(localBlocks, remoteBlockSize, localBlocks, 0, prependSlotsCount);

                            isWeakRolling = maximumBlockShiftsTill != remoteBlockSize;
                        }
                    }
                    else
                    {
                        // Whole-buffer comparison. A match records a skip covering the buffer's
                        // length; otherwise the buffer is sent as block number counter, and the
                        // connection-lost time and retry count are reset after that send. No bytes
                        // are carried into another round.
                        int lastLocalBlockIndex;
                        /* could be some place where we can read fewer stream blocks and make patching faster */
                        if (ChecksumCounter.CompareRollingChecksum(localBlocks, CSCalculateWeakRS,
                                                                    0,
                                                                    remoteBlockSize,
                                                                    remoteChecksum, out lastLocalBlockIndex))
                        {
                            transfer.SkipBlock(lastLocalBlockIndex, localBlocks.Length, BackupInformation, localLengthToRead == 0);
                        }
                        else
                        {

                            /* we read whole block and it's a normal one or a last one and smaller then others */
                            transfer.SendBlock(serverFileName, localBlocks, counter, estimatedBlocksCount, true, BackupInformation);

                            ProcessState.ConnectionLostTime = DateTime.MinValue;
                            ProcessState.RetryCount = 0;
                            counter++; 
                        }
                        prependSlotsCount = 0;
                    }
                }

                transfer.EndSend(true, BackupInformation);
            }
            catch (Exception ex)
            {
                Diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Trace, () => serverFileName, () => remoteChecksum, 
                    () => transfer2, () => encryptor, () => inputStream, () => transferBufferSize, String.Empty, ex.Message, ex.StackTrace);
                throw;
            }
        }
        #endregion Backup File
    }
}
