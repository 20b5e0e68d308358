using System;
using System.Collections;
using GarneVio.Common.XML;
using GarneVio.Plugins.Enums;

namespace GarneVio.Plugins.ExchangeServer
{
    ///<summary>
    /// Contains Exchange Information Store Database Information
    ///</summary>
    public struct ExchangeDatabaseInformation
    {
        /// <summary>
        /// Database Configration XML document
        /// </summary>
		public PlainXmlDocument databaseXml;

        /// <summary>
        /// Size of Database
        /// </summary>
        public long filesize;

        /// <summary>
        /// Location of file used during backup process
        /// </summary>
		public String xmlFileLocation;
        
        /// <summary>
        /// Method of Backup ( Full, Differential, Incremental, Copy )
        /// </summary>
        public PluginBackupMethod method;

        /// <summary>
        /// A collections of Files included with this Database Backup
        /// </summary>
        public ArrayList files;
    };

    /// <summary>
    /// Contains the information about a particular file
    /// </summary>
    public struct ExchangeFileInformation
    {
        ///<summary>
        /// Name of the file
        ///</summary>
        public String filename;

        ///<summary>
        /// Size of the file
        ///</summary>
        public long filesize;

        ///<summary>
        /// Method of backup used with this file
        ///</summary>
        public PluginBackupMethod method;
    };

    /// <summary>
    /// Contains Information about a collection of Files and a collection of Databases
    /// </summary> 
    public struct ExchangeFilesInfo
    {
        ///<summary>
        /// ArrayList of serialized files(ExchangeFileInformation)
        ///</summary>
        public ArrayList files;

        ///<summary>
        /// ArrayList of serilized databases(ExchangeDatabaseInformation)
        ///</summary>
        public ArrayList databases;
    };

    /// <summary>
    /// Flags used to restore databases
    /// </summary>
    public enum RestoreCompleteFlags : int
    {
        /// <summary>
        /// Attaches databases if possible to the storage group
        /// </summary>
        RESTORE_COMPLETE_ATTACH_DBS = 0x00000001,

        /// <summary>
        /// Does not wait for the restore operation to complete
        /// </summary>
        RESTORE_COMPLETE_NO_WAIT = 0x00010000,

        /// <summary>
        /// Does not delete log files recovered from backup
        /// </summary>
        RESTORE_KEEP_LOG_FILES = 0x00020000
    };

    /// <summary>
    /// Process Closing Status
    /// </summary>
    public enum RestoreCloseStatus : int
    {
        /// <summary>
        /// Normal process ending
        /// </summary>
        RESTORE_CLOSE_NORMAL = 0,

        /// <summary>
        /// Process for abandoned get stuck or otherwise not terminating on a call to ESEBackupEnd()
        /// </summary>
        RESTORE_CLOSE_ABORT = 1
    };
}
