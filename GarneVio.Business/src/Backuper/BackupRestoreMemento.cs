/*
 * Base state shared by backup and restore runs: counters for files, bytes and retries, VSS path
 * mappings, MAPI name lookups, per-file progress and bandwidth figures. Most counters are public
 * fields that callers update directly. When throttling, the class itself reads only the sent and
 * received byte counts, StartTime and the limits. AdjustBandwidth blocks the calling thread for
 * the time GetBandwidthWaitTime computes, so the transfer since StartTime takes at least as long
 * as the allowed rate demands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using GarneVio.Business.Backuper.ProducerConsumer;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Entities.Settings;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Business.Backuper
{
    public abstract class BackupRestoreMemento : IBackupRestoreMemento
    {
        #region Constructors, Destructor

        /// <summary>
        /// ForMAPI is still false here and the bool is passed by value, so
        /// CurrentFileBeingProcessed keeps ForMapi false even if ForMAPI is set later. It does
        /// share this mapiFileNames table until the field is reassigned.
        /// </summary>
        protected BackupRestoreMemento(string rootResource)
        {
            VssMappings = new Dictionary<string, string>();
            IsVssEnabled = false;
            ForMAPI = false;
            TotalFiles = 0;
            RootResource = rootResource;
            mapiFileNames = new Hashtable();
            CurrentFileBeingProcessed = new FileProgressInfo(mapiFileNames, ForMAPI);
        }
        #endregion

        #region Public Properties
        public long TotalFiles { get; set; }

        public long TotalBytes;

        public long FullFileProcessedBytes;

        public long FullFileProcessedFiles;

        public long SkippedFileProcessedBytes;

        public long SkippedFileProcessedFiles;

        public long TotalFileRetries;

        public string RootResource;

        public bool ForMAPI { get; set; }

        public bool IsVssEnabled { get; set; }

        public Dictionary<string, string> VssMappings { get; set; }

        public FileMetadata FileVersion { get; set; }

        /// <summary>
        /// Set when the instance is created; GetBandwidthWaitTime measures elapsed time from it.
        /// </summary>
        public DateTime StartTime = DateTime.Now;

        public DateTime ForcedDate = DateTime.MinValue;

        private bool skipInitialNotifications;

        public bool SkipProgressNotifications;

        /// <summary>
        /// Reads true while ProducerConsumerUploader reports an upload in progress, whatever value
        /// was set.
        /// </summary>
        public bool SkipInitialNotifications
        {
            get
            {
                return ProducerConsumerUploader.IsUploadInProgress || skipInitialNotifications;
            }
            set
            {
                skipInitialNotifications = value;
            }
        }

        public long FullFileSendBytes;

        public long Ticks;

        public float Bandwidth_Bpms;

        public long Bandwidth_ByteSend;

        public long Bandwidth_ByteReceived;

        public int maxUserBandwidthServerSetting;

        public Hashtable mapiFileNames;

        public bool forceNoEncryption;

        public bool forceNoCompression;

        public bool useUnzippingNotifications;

        public FileProgressInfo CurrentFileBeingProcessed { get; set; }
        #endregion

        #region Public Methods

        public void AdjustBandwidth()
        {
            var adjustedTime = GetBandwidthWaitTime();
            if (adjustedTime > 0)
            {
                Thread.Sleep(adjustedTime);
            }
        }

        /// <summary>
        /// Example: Bandwidth_Bpms 100 with BandwidthUsage 50 gives 50. A server setting of 20
        /// gives 20.48, which is lower and wins. With 20480 bytes sent plus received the target is
        /// 1000 ms, so if 400 ms have passed since StartTime it returns 600. With no positive rate,
        /// or once elapsed time exceeds the target, it returns 0.
        /// </summary>
        public int GetBandwidthWaitTime()
        {
            var bytesToBpms = 0.0f;

            if (Singleton<ServiceSettingsEngine>.Instance.Settings.IsBandwidthUsageLimited)
            {
                bytesToBpms = Bandwidth_Bpms * Singleton<ServiceSettingsEngine>.Instance.Settings.BandwidthUsage / 100.0f;
            }
            if (maxUserBandwidthServerSetting > 0)
            {
                var maxUserScheduleBandwidth = maxUserBandwidthServerSetting * 1024 / 1000.0f;
                // A zero rate here means no percentage limit applied, so the server limit is used
                // alone; otherwise the lower of the two is kept.
                if (bytesToBpms.Equals(0.0f))
                {
                    bytesToBpms = maxUserScheduleBandwidth;
                }
                else if (maxUserScheduleBandwidth < bytesToBpms)
                {
                    bytesToBpms = maxUserScheduleBandwidth;
                }
            }


            if (bytesToBpms > 0)
            {
                var bandwidthMs = (Bandwidth_ByteReceived + Bandwidth_ByteSend) / bytesToBpms;
                var adjustedTime = (int)(bandwidthMs - ((DateTime.Now.Ticks - StartTime.Ticks) / TimeSpan.TicksPerMillisecond));
                return adjustedTime > 0 ? adjustedTime : 0;
            }
            return 0;
        }

        public Version WebServiceVersion { get; set; }

        #endregion
    }
}
