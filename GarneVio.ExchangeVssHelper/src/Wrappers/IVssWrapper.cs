/*
 * Declares the shadow-copy operations a backend must supply. Volume-level snapshot calls come
 * first, then Exchange calls that query writers, back up using XML description files, and restore
 * from those files. It also holds the backup-type values passed to the Exchange backup call.
 */
using System;


namespace GarneVio.ExchangeVssHelper.Wrappers
{
    internal interface IVssWrapper
    {
        #region File System Functions
        UInt32 AddVolume(string volume);
        int CreateVSSCopy(string volume, ref int index, ref string vssVolume);
        UInt32 CreateVssVolume();
        bool GetCurrentVolume(ref string originalVolume, ref string vssVolume);
        bool NextVolume();
        int ReleaseVSSCopy(int index);
        int ReleaseVSSCopy(int index, bool success);
        UInt32 ReleaseVssVolume(bool success);
        void Reset();
        #endregion

        #region Exchange Functions
        /// <summary>
        /// In VssXpWrapper this object is filled only by a successful QueryWriters call.
        /// </summary>
        VssExchangeMetadata GetExchangeMetadata();
        int QueryWriters(out string[] writers);

        UInt32 CreateVssExchangeCopy(string volume, ref int index, out string[] vssVolumes, VSS_BACKUP_TYPE backupType, string backupComponentsXmlFilename, string writerMetadataXmlFilename);
        UInt32 VssExchangeRestore(out int index, string backupComponentsXml, string writerMetadataXml, out string volume);
        UInt32 VssExchangePostRestore(int index);
        #endregion

    }

    /// <summary>
    /// Each value is one more than the previous, starting from VSS_BT_UNDEFINED at zero, so
    /// VSS_BT_COPY is 5; VssXpWrapper casts the value to int before passing it on.
    /// </summary>
    public enum VSS_BACKUP_TYPE
    {
        VSS_BT_UNDEFINED = 0,
        VSS_BT_FULL = VSS_BT_UNDEFINED + 1,
        VSS_BT_INCREMENTAL = VSS_BT_FULL + 1,
        VSS_BT_DIFFERENTIAL = VSS_BT_INCREMENTAL + 1,
        VSS_BT_LOG = VSS_BT_DIFFERENTIAL + 1,
        VSS_BT_COPY = VSS_BT_LOG + 1,
        VSS_BT_OTHER = VSS_BT_COPY + 1
    }
}
