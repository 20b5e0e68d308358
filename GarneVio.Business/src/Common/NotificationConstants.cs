/*
 * Groups the data objects passed to hosting, client and web service callback notifications. Each
 * nested class derives from MarshalByRefObject, so an instance sent across an application-domain
 * boundary is reached through a proxy. A receiver that sets a writable field such as Accept, Skip,
 * Overwrite, Answer or SecretKey therefore changes the sender's object. Read-only fields describe
 * the request and are fixed in the constructor, while mutable fields carry the answer or a preset
 * default.
 */
using System;
using GarneVio.Entities;
using GarneVio.Business.Backuper;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Business.Common
{
    public class NotificationConstants
    {
        #region hosting callback notifications

        /// <summary>
        /// Asks for a yes/no decision about a resource; Accept starts as true, so a receiver that
        /// never writes it leaves the operation accepted.
        /// </summary>
        public class RequestData : MarshalByRefObject
        {
            public readonly string Resource;
            /// <summary>
            /// Contains the user choose for accepting or canceling operation
            /// </summary>
            public bool Accept = true;

            public RequestData(string resource)
            {
                Resource = resource;
            }
        }

        public class GiveVersionsData : MarshalByRefObject
        {
            public readonly FileVersion[] Versions;
            /// <summary>
            /// Container of the index of the version  selected by the user.
            /// </summary>
            public int CurrentVersion = 0;
            /// <summary>
            /// If the most recent files are selected by the user, the flag value is set to TRUE
            /// </summary>
            public bool MostRecentFiles = false;

            /// <summary>
            /// currentVersion is an index into versions; nothing here checks that versions is
            /// non-null or that the index lies within its bounds.
            /// </summary>
            public GiveVersionsData(FileVersion [] versions, int currentVersion, bool mostRecentFiles)
            {
                Versions = versions;
                CurrentVersion = currentVersion;
                MostRecentFiles = mostRecentFiles;
            }
        }

        public class ResourceNotExistData : MarshalByRefObject
        {
            public readonly string ResourceType;
            public readonly string ResourceName;
            /// <summary>
            /// Skip is writable so the handler can return its decision in the same object that
            /// reported the missing resource.
            /// </summary>
            public SkipStatus Skip;
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="resourceType">contains type of resource that has been not found</param>
            /// <param name="resourceName">contains name of resoure that has been not found</param>
            /// <param name="skip">parametr for containing buchup processor answer</param>
            public ResourceNotExistData(string resourceType, string resourceName, SkipStatus skip)
            {
                ResourceName = resourceName;
                ResourceType = resourceType;
                Skip = skip;
            }
        }

        /// <summary>
        /// Overwrite and ResourceFileType stay writable so a handler can answer; FileName
        /// identifies the file and cannot change after construction.
        /// </summary>
        public class OverwriteData : MarshalByRefObject
        {
            public readonly string FileName;
            public OverwriteState Overwrite;
            public ResourceFileType ResourceFileType;

            public OverwriteData(string fileName, OverwriteState overwrite, ResourceFileType resourceFileType)
            {
                FileName = fileName;
                Overwrite = overwrite;
                ResourceFileType = resourceFileType;
            }
        }

        public class BackupRunAnswerData : MarshalByRefObject
        {
            public readonly string TaskName;
            public BackupRunAnswers Answer;

            /// <summary>
            /// Answer starts at BackupRunAnswers.None, so a receiver that gives no answer leaves
            /// None for the caller to read.
            /// </summary>
            public BackupRunAnswerData(string taskName)
            {
                TaskName = taskName;
                Answer = BackupRunAnswers.None;
            }
        }

        public class IntervalData : MarshalByRefObject
        {
            /// <summary>
            /// Defaults to AppConstants.FirstAutoStartInterval until a receiver assigns a different
            /// span.
            /// </summary>
            public TimeSpan Interval = AppConstants.FirstAutoStartInterval;
        }

        #endregion hosting callback notifications

        #region client callback notification

        /// <summary>
        /// SecretKey is left null by the constructor; only an assignment by the receiver gives it a
        /// value for the named file.
        /// </summary>
        public class SecretKeyData : MarshalByRefObject
        {
            public string SecretKey;
            public readonly string FileName;

            public SecretKeyData(string fileName)
            {
                FileName = fileName;
            }
        }

        #endregion client callback notification

        #region WebService callback notification
        /// <summary>
        /// Reports the progress of a block upload: block CurrentBlock of TotalBlocks, each
        /// BlockSize long, with an arbitrary Data payload.
        /// </summary>
        [Serializable]
        public class BlockUploadedData : MarshalByRefObject
        {
            public int CurrentBlock;
            public int TotalBlocks;
            public int BlockSize;
            public object Data;
            public int ticks;

            public BlockUploadedData()
            {
            }

            public BlockUploadedData(int currentBlock, int totalBlocks, int blockSize, object data, int ticks)
            {
                CurrentBlock = currentBlock;
                TotalBlocks = totalBlocks;
                BlockSize = blockSize;
                Data = data;
                this.ticks = ticks;
            }

            /// <summary>
            /// Leaves ticks at its default of zero; use the five-argument constructor when a tick
            /// count should travel with the block.
            /// </summary>
            public BlockUploadedData(int currentBlock, int totalBlocks, int blockSize, object data)
            {
                CurrentBlock = currentBlock;
                TotalBlocks = totalBlocks;
                BlockSize = blockSize;
                Data = data;
            }
        }
        #endregion WebService callback notification
    }
}
