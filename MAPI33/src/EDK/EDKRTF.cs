namespace MAPI33.EDK
{
    using System;

    /// <summary>
    /// Describes functions supporting RTF message bodies.
    /// </summary>
    abstract public class RTF
    {
        #region "Flags"
        /// <summary>
        /// flags used by message sync functions
        /// </summary>
        [Flags]
        public enum FLAGS : uint
        {
            RtfSyncBodyChanged = 0x00000002,
            RtfSyncRtfChanged = 0x00000001,
            StoreUncompressedRtf = 0x00008000,
            RtfAppendEnd = 0x00000000,
            RtfAppendBegin = 0x00000002,
            RtfAppendPlainText = 0x00000000,
            RtfAppendRtfText = 0x00000001,
            Modify = 0x00000001
        }
        #endregion

        public static uint WinCpidFromCpid(uint cpid) { return Module1.WinCpidFromCpid(cpid); }
        public static uint CharsetFromCpid(uint cpid) { return Module1.CharsetFromCpid(cpid); }
        public static uint CpidFromCharset(uint charset) { return Module1.CpidFromCharset(charset); }
        public static uint FontIDFromCharset(uint charset) { return Module1.FontIDFromCharset(charset); }
    }

    /// <summary>
    /// Describes functions  supporting MAPI storage.
    /// </summary>
    abstract public partial class STORAGE
    {
        #region "Flags"
        /// <summary>
        /// Options to control how the storage is opened 
        ///     and how its encapsulated messages are handled
        /// </summary>
        [Flags]
        public enum FLAGS : uint
        {
            IMSGNoISTGCommit = 0x00000001,
            Default = 0x00000000
        }

        /// <summary>
        /// Property attributes
        /// </summary>
        [Flags]
        public enum PropAttributes : uint
        {
            NotPresent = 0x00000008,
            Writeable = 0x00000004,
            Readable = 0x00000002,
            Mandatory = 0x00000001
        }
        #endregion

      public unsafe static void CloseIMsgSession(System.IntPtr MsgSession)
      {
          Module1.CloseIMsgSession(MsgSession.ToPointer());
      }
    }

    /// <summary>
    /// Describes functions and structures supporting TNEF encoding.
    /// </summary>
    abstract public class TNEF
    {
        #region "Flags/Structures"
        /// <summary>
        /// Flags applying to the entire TNEF encoding operation.
        /// </summary>
        [Flags]
        public enum FLAGS : uint
        {
            ComponentEncoding = 0x80000000,
            BestData = 0x00040000,
            Compatibility = 0x00020000,
            Pure = 0x00010000,
            Encode = 0x00000002,
            Decode = 0x00000000
        }
        #endregion
    }
}
