/*
 * Runs file uploads on one long-running background task fed by producer threads. Initialize sets
 * up the shared static state. QueueFileToBeUploaded starts the task on first use, adds a file, and
 * blocks the caller while the queue is full. The task sends each queued file through the patching
 * strategy and puts failures on a retry queue. Once adding is completed, it works through the
 * retry queue. WaitForBackupIsFinished or TerminateUploaderTask closes the queue. All state is
 * static and shared by every caller.
 */
namespace GarneVio.Business.Backuper.ProducerConsumer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using GarneVio.Business.Backuper.BackupEntities;
    using GarneVio.Business.Backuper.CheckSum;
    using GarneVio.Business.Backuper.Stategies;
    using GarneVio.Business.Backuper.Transfer;
    using GarneVio.Logging;

    public class ProducerConsumerUploader
    {
        /// <summary>
        /// The producer blocks once the queue holds this many items, since the check is a count
        /// above 29.
        /// </summary>
        public const int MaxFilesInQueue = 30;

        /// <summary>
        /// A blocked producer is released when the uploader finishes a file with fewer than this
        /// many items left. With 30 queued, it waits until 21 have been taken.
        /// </summary>
        public const int MaxFilesInQueueToContinue = 10;

        public static bool IsUploadInProgress
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Manual-reset gate the producer waits on. It is reset when the queue fills and set by the
        /// uploader, after any upload failure, and on termination.
        /// </summary>
        public static ManualResetEventSlim FilesQueueAvailable { get; set; }

        public static object Locker { get; private set; }

        /// <summary>
        /// Failed files awaiting another attempt. Filled only inside UploadFile on the uploader
        /// thread, and drained after the main queue ends.
        /// </summary>
        private static Queue<ProducerConsumerStructure> RetryFilesQueue
        {
            get;
            set;
        }

        private static BlockingCollection<ProducerConsumerStructure> BlockingCollection
        {
            get;
            set;
        }

        private static Task UploaderTask
        {
            get;
            set;
        }

        private static PatchingBackupStrategy Strategy
        {
            get;
            set;
        }

        private static BackupMemento BackupInformation
        {
            get;
            set;
        }

        /// <summary>
        /// When set, the main pass still drains the queue but discards each item instead of
        /// uploading it.
        /// </summary>
        private static bool IsTaskCanceled 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Must run before the first queue call. Clearing the task reference makes the next
        /// QueueFileToBeUploaded start a new uploader, which replaces the collection created here.
        /// </summary>
        public static void Initialize(PatchingBackupStrategy patchingBackupStrategy, BackupMemento backupInformation)
        {
            Strategy = patchingBackupStrategy;
            UploaderTask = null;
            BlockingCollection = new BlockingCollection<ProducerConsumerStructure>();
            BackupInformation = backupInformation;
            RetryFilesQueue = new Queue<ProducerConsumerStructure>();
            FilesQueueAvailable = new ManualResetEventSlim();
            Locker = new object();
            IsTaskCanceled = false;
        }

        public static void QueueFileToBeUploaded(TransferFile transferFile, RemoteCheckSums localCheckSums, string zippedFile, ResourceFileType resourceFileType, CustomFileInfo localFile, int isZipped, BackupMode backupMode)
        {
            CheckUploaderTask();

            var producerConsumerStructure = new ProducerConsumerStructure
            {
                IsZipped = isZipped,
                LocalCheckSums = localCheckSums,
                LocalFile = localFile,
                ResourceFileType = resourceFileType,
                TransferFile = transferFile,
                ZippedFile = zippedFile,
                CurrentFileBackupMode = backupMode
            };

            BlockingCollection.Add(producerConsumerStructure);
            // Adding before checking means the call that brings the count to 30 is the one that
            // blocks.
            SuspendProcessingFiles();
        }

        private static void CheckUploaderTask()
        {
            if (UploaderTask == null)
            {
                BlockingCollection = new BlockingCollection<ProducerConsumerStructure>();
                // LongRunning asks for a dedicated thread, since the job blocks in
                // GetConsumingEnumerable for the whole backup.
                UploaderTask = new Task(UploaderJob, TaskCreationOptions.LongRunning);
                UploaderTask.Start();
            }
        }

        public static void TerminateUploaderTask()
        {
            // The flag makes the main pass skip the remaining items. Setting the gate frees a
            // producer blocked in SuspendProcessingFiles, and CompleteAdding lets the consuming
            // loop end. Any later Add on this collection throws InvalidOperationException.
            IsTaskCanceled = true;
            ResumeProcessingFiles();
            BlockingCollection.CompleteAdding();
        }

        private static void UploaderJob()
        {
            // The retry pass starts only after the main queue has been completed for adding and
            // emptied.
            PerformUploadJob();
            PerformRetryUploadJob();
        }

        private static void PerformUploadJob()
        {
            // Blocks while the queue is empty, and ends only after CompleteAdding once the last
            // item has been taken.
            foreach (var structure in BlockingCollection.GetConsumingEnumerable())
            {
                if (!IsTaskCanceled)
                {
                    UploadFile(structure);
                }
            }
        }

        private static void PerformRetryUploadJob()
        {
            // A failure inside UploadFile requeues the item, so this loop runs until each file
            // succeeds or passes the retry limit.
            while (RetryFilesQueue != null && RetryFilesQueue.Count > 0)
            {
                var structureToRetry = RetryFilesQueue.Dequeue();
                structureToRetry.RetryCount += 1;
                // Unlike the main pass, retries hand the backup memento to the strategy.
                UploadFile(structureToRetry, BackupInformation);
            }
        }

        private static void UploadFile(ProducerConsumerStructure structure, BackupMemento backupMemento = null)
        {
            lock (Locker)
            {
                IsUploadInProgress = true;
                try
                {
                    Strategy.RetryUploadFile(structure.TransferFile, structure.LocalCheckSums, structure.ZippedFile, structure.ResourceFileType, structure.LocalFile, structure.IsZipped, false, structure.CurrentFileBackupMode, backupMemento);
                }
                catch (Exception ex)
                {
                    var exception = new UploadException(string.Format("Failed to upload: {0} mark file for retry.", structure.LocalFile), ex);
                    // RetryCount stays 0 during the main pass and is raised only by the retry
                    // pass, so a first failure is always requeued.
                    if (structure.RetryCount > ProducerConsumerStructure.MaxRetryCount)
                    {
                        Logging.EventLogWriter.WriteWarning(string.Format("Failed to upload: {0}. Max boundary for retries reached, mark file for skipping.", structure.LocalFile), ex, KnownObjects.LogAction.Backup, KnownObjects.LogType.Backup);
                        exception.SkipFile = true;
                    }
                    else
                    {
                        RetryFilesQueue.Enqueue(structure);
                    }

                    // The strategy is told of every failure, including ones that will be retried;
                    // SkipFile is set only when the retry limit was passed.
                    ProcessException(exception, structure);
                    // Releases a waiting producer after any failure, whatever the queue length.
                    ResumeProcessingFiles();
                }
                finally
                {
                    IsUploadInProgress = false;
                    if (!FilesQueueAvailable.IsSet && 
                        BlockingCollection.Count < MaxFilesInQueueToContinue)
                    {
                        ResumeProcessingFiles();
                    }
                }
            }
        }

        private static void ProcessException(Exception exception, ProducerConsumerStructure structure)
        {
            Strategy.ProcessException(exception, structure.LocalFile, structure.LocalFile.Length.ToString(CultureInfo.InvariantCulture), BackupInformation, structure.ResourceFileType);
        }

        public static void WaitForBackupIsFinished()
        {
            try
            {
                // Closing the queue lets the main pass finish and the retry pass run, so the wait
                // below covers both passes.
                BlockingCollection.CompleteAdding();

                if (UploaderTask != null)
                {
                    if (!UploaderTask.IsCompleted)
                    {
                         // If the task faulted, WaitAll throws an AggregateException. The catch
                         // below handles it the same way as the Exception rethrown for an already
                         // completed task.
                         Task.WaitAll(UploaderTask);
                    }

                    if (UploaderTask.Exception != null)
                    {
                        throw UploaderTask.Exception;
                    }
                }
            }
            catch (AggregateException ex)
            {
                // Inner exceptions whose own inner exception is UserCancelException are skipped.
                // The first other one is logged and the whole aggregate is rethrown, so a run
                // cancelled only by the user returns normally.
                foreach (var innerEx in ex.InnerExceptions)
                {
                    if (innerEx.InnerException != null && innerEx.InnerException.GetType() == typeof(UserCancelException))
                    {
                        continue;
                    }
                    
                    LoggerService.LogError(innerEx.Message, innerEx);
                    throw;
                }
            }
        }

        private static void SuspendProcessingFiles()
        {
            if (BlockingCollection.Count > MaxFilesInQueue - 1)
            {
                // Reset followed by Wait blocks the calling producer until the uploader or a
                // terminate call sets the gate again.
                FilesQueueAvailable.Reset();
                FilesQueueAvailable.Wait();
            }
        }

        private static void ResumeProcessingFiles()
        {
            FilesQueueAvailable.Set();
        }
    }
}
