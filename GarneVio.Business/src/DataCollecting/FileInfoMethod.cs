using System;

namespace GarneVio.Business.DataCollecting
{
    /// <summary>
    /// Contains values indicating if item process was successfull when collecting files info
    /// </summary> 
    [Flags]
    public enum ProcessResult
    {
        /// <summary>
        /// Unprocessed
        /// </summary>
        Unprocessed = 0,
        /// <summary>
        /// Succesful process
        /// </summary>
        Succesful = 0x01,
        /// <summary>
        /// Access denied for process item
        /// </summary>
        AccessDenied = 0x02,
        /// <summary>
        /// Process item not found
        /// </summary>
        NotFound = 0x03,
        /// <summary>
        /// Process item not changed
        /// </summary>
        NotChanged = 0x04,
        /// <summary>
        /// Process item throws exception
        /// </summary>
        ExceptionOccured = 0x05
    }

    /// <summary>
    /// Method of performed backup operation
    /// </summary>
    public enum BackupMethod
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Full
        /// </summary>
        Full,
        /// <summary>
        /// Difference
        /// </summary>
        Batch,
        /// <summary>
        /// Patch
        /// </summary>
        Patch
    }
}
