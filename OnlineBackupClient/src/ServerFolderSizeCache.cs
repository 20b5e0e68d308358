/*
 * Keeps a thread-safe map from computer-qualified folder paths to the sizes reported by the backup
 * service, and runs the server-side calculation that fills it. CalculateFolderSize starts a job
 * and a timer that polls for its result every five seconds. A finished result replaces the cached
 * sizes along that branch and raises FolderSizeCalculationFinished. Cache access locks the
 * dictionary itself, while a separate lock keeps timer ticks from overlapping. Callers should
 * check ContainsKey before using the indexer.
 */
using System;
using System.Collections.Generic;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.KnownObjects.Framework;
using GarneVio.Service.Communication;
using GarneVio.Business;
namespace GarneVio.Client
{
    public class ServerFolderSizeCache : Singleton<ServerFolderSizeCache>
    {
        /// <summary>
        /// Only one poll timer exists at a time: a new calculation replaces it, and
        /// FinalizeCalculation disposes it and sets it to null.
        /// </summary>
        private System.Threading.Timer calculationResultTimer;
        private readonly Dictionary<string, long> cachedFoldersSize = new Dictionary<string, long>();
        /// <summary>
        /// Guards only the polling callback, so a slow service call makes later ticks skip instead
        /// of queueing; cache access locks cachedFoldersSize instead.
        /// </summary>
        private readonly object syncRoot = new object();
        public event EventHandler FolderSizeCalculationFinished;
        public event EventHandler CacheResetted;

        private ServerFolderSizeCache()
        {
        }

        public long this[string key]
        {
            // Throws KeyNotFoundException for an absent key.
            get { lock (cachedFoldersSize) { return cachedFoldersSize[key]; } }
        }

        public void Remove(string key)
        {
            lock (cachedFoldersSize)
            {
                cachedFoldersSize.Remove(key);
            }
        }

        public void Reset()
        {
            lock (cachedFoldersSize)
            {
                cachedFoldersSize.Clear();
            }
            if (CacheResetted != null)
            {
                CacheResetted(this, EventArgs.Empty);
            }
        }

        public bool ContainsKey(string key)
        {
            lock (cachedFoldersSize)
            {
                return cachedFoldersSize.ContainsKey(key);
            }
        }

        public void CalculateFolderSize(string folderPath, string computerName)
        {
            CommunicationService.Service.StartFolderSizeCalculation(folderPath, computerName);
            // Disposing the earlier timer keeps a single timer polling at a time.
            if (calculationResultTimer != null)
            {
                calculationResultTimer.Dispose();
            }
            var callbackDelegate = new System.Threading.TimerCallback(GetFolderSizeCalculationResult);
            // Due time 0 runs the first poll at once on a thread-pool thread, then every 5000 ms,
            // with computerName passed as the timer state.
            this.calculationResultTimer = new System.Threading.Timer(callbackDelegate, computerName, 0, 5000);
        }

        public void StopFolderSizeCalculation(string computerName)
        {
            CommunicationService.Service.StopFolderSizeCalculation(computerName);
            // Listeners are told of the stop before the timer is disposed.
            if (FolderSizeCalculationFinished != null)
            {
                FolderSizeCalculationFinished(this, EventArgs.Empty);
            }
            FinalizeCalculation();
        }

        public void CleanCacheForFolderAndParentFolders(string folderPath)
        {
            lock (cachedFoldersSize)
            {
                // Walks from the path up to its first segment, e.g. PC1\C:\Data removes
                // PC1\C:\Data, PC1\C: and PC1; null or empty input does nothing.
                while (!string.IsNullOrEmpty(folderPath))
                {
                    cachedFoldersSize.Remove(folderPath);
                    folderPath = GetParentFolderOrRemoveLastSlash(folderPath);
                }
            }
        }

        private string GetParentFolderOrRemoveLastSlash(string folderPath)
        {
            // Returns the text before the last backslash: C:\Data\ gives C:\Data, C:\Data gives
            // C:, and C: gives null.
            if (folderPath.IndexOf("\\") == -1)
            {
                return null;
            }
            return folderPath.Remove(folderPath.LastIndexOf("\\"));
        }

        private void AddCalculationResults(string computerName, SerializableKeyValuePairOfstringlong[] calculationResult)
        {
            if (calculationResult.Length > 0)
            {
                // The last entry's parent names the branch that is cleared before the new sizes
                // are written.
                var parentFolderPath = GetParentFolderOrRemoveLastSlash(calculationResult[calculationResult.Length - 1].Key);
                lock (cachedFoldersSize)
                {
                    // This call takes the same lock again, which Monitor locks allow on the same
                    // thread.
                    CleanCacheForFolderAndParentFolders(computerName + "\\" + parentFolderPath);
                    foreach (var item in calculationResult)
                    {
                        // Each size is stored under its key's parent, prefixed by the computer:
                        // key C:\Data\x on PC1 becomes PC1\C:\Data, and a key without a backslash
                        // gives PC1\.
                        var fullPath = computerName + "\\" + GetParentFolderOrRemoveLastSlash(item.Key);
                        if (cachedFoldersSize.ContainsKey(fullPath))
                        {
                            cachedFoldersSize[fullPath] = item.Value;
                        }
                        else
                        {
                            cachedFoldersSize.Add(fullPath, item.Value);
                        }
                    }
                }
            }
        }

        private void FinalizeCalculation()
        {
            if (calculationResultTimer != null)
            {
                calculationResultTimer.Dispose();
            }
            calculationResultTimer = null;
        }

        private void GetFolderSizeCalculationResult(object computerName)
        {
            // A tick that finds another poll still running returns without doing anything.
            if (System.Threading.Monitor.TryEnter(syncRoot))
            {
                var calculationResult = new FolderSizeCalculationResult();
                try
                {
                    calculationResult = CommunicationService.Service.GetFolderSizeCalculationResult(computerName.ToString());
                    if (calculationResult.State == FolderSizeCalculationJobState.Finished)
                    {
                        AddCalculationResults((string)computerName, calculationResult.Result);
                        if (FolderSizeCalculationFinished != null)
                        {
                            FolderSizeCalculationFinished(this, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception)
                {
                    // A failed poll must not end the process.
                }
                finally
                {
                    // Polling continues only while the job reports Received; any other state,
                    // including Finished, disposes the timer.
                    if (calculationResult.State != FolderSizeCalculationJobState.Received)
                    {
                        FinalizeCalculation();
                    }
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
    }
}
