// Managed part of MAPI33's binding layer: property tags, entry ids and the small structures its calls pass.
using System;
using System.Linq;

namespace MAPI33
{
    /// <summary>
    /// Each value is a 32-bit property tag with the property id in the high 16 bits and the type in
    /// the low 16 bits. For example, PR_SUBJECT 0x0037001E has id 0x0037 and type 0x001E, which is
    /// PT_STRING8.
    /// </summary>
    public enum Tags : uint
    {
        /// <summary>
        /// ANDing a full tag with TYPEMASK leaves only its type half. For example, 0x0E080014 &amp;
        /// 0xFFFF gives 0x14, which is PT_I8.
        /// </summary>
        TYPEMASK = 0xFFFF, PT_UNSPECIFIED = 0, PT_NULL = 1, PT_SHORT = 2, PT_LONG = 3, PT_FLOAT = 4, PT_DOUBLE = 5,
        PT_CURRENCY = 6, PT_APPTIME = 7, PT_ERROR = 0xA, PT_BOOLEAN = 0xB, PT_OBJECT = 0xD, PT_I8 = 0x14,
        PT_STRING8 = 0x1E, PT_UNICODE = 0x1F, PT_SYSTIME = 0x40, PT_GUID = 0x48, PT_RESTRICTION = 0xFD, PT_ACTIONS = 0xFE,
        /// <summary>
        /// Each multi-valued type is its single-valued type with bit 0x1000 added. For example,
        /// PT_MV_LONG 0x1003 is PT_LONG 0x3 | 0x1000.
        /// </summary>
        PT_BINARY = 0x102, PT_FILE_HANDLE = 0x103, PT_FILE_EA = 0x104, PT_MV_SHORT = 0x1002, PT_MV_LONG = 0x1003,
        PT_MV_FLOAT = 0x1004, PT_MV_DOUBLE = 0x1005, PT_MV_I8 = 0x1014, PT_MV_STRING8 = 0x101E, PT_MV_UNICODE = 0x101F,
        PT_MV_CLSID = 0x1048, PT_MV_BINARY = 0x1102,
        PR_IMPORTANCE = 0x00170003, PR_MESSAGE_CLASS = 0x001A001E, PR_SUBJECT = 0x0037001E, PR_PROVIDER_SUBMIT_TIME = 0x00480040,
        PR_RECIPIENT_TYPE = 0x0C150003, PR_SENDER_ENTRYID = 0x0C190102, PR_SENDER_NAME = 0x0C1A001E,
        PR_SENDER_ADDRTYPE = 0x0C1E001E, PR_SENDER_EMAIL_ADDRESS = 0x0C1F001E, PR_DISPLAY_BCC = 0x0E02001E,
        PR_MESSAGE_DELIVERY_TIME = 0x0E060040, PR_MESSAGE_FLAGS = 0x0E070003, PR_MESSAGE_SIZE = 0x0E080003,
        /// <summary>
        /// PR_MESSAGE_SIZE and PR_MESSAGE_SIZE_EXTENDED share id 0x0E08 and differ only in type:
        /// PT_LONG against PT_I8.
        /// </summary>
        PR_MESSAGE_SIZE_EXTENDED = 0x0E080014, PR_PARENT_ENTRYID = 0x0E090102, PR_MESSAGE_RECIPIENTS = 0x0E12000D,
        PR_MESSAGE_ATTACHMENTS = 0x0E13000D, PR_HASATTACH = 0x0E1B000B, PR_ATTACH_SIZE = 0x0E200003, PR_ATTACH_NUM = 0x0E210003,
        PR_INSTANCE_KEY = 0x0FF60102, PR_STORE_ENTRYID = 0x0FFB0102, PR_ENTRYID = 0x0FFF0102, PR_BODY = 0x1000001E,
        /// <summary>
        /// PR_DISPLAY_NAME and PR_DISPLAY_NAME_A hold the same number, so they compare equal.
        /// PR_DISPLAY_NAME_W keeps id 0x3001 but uses type 0x1F, PT_UNICODE.
        /// </summary>
        PR_DISPLAY_NAME = 0x3001001E, PR_DISPLAY_NAME_A = 0x3001001E, PR_DISPLAY_NAME_W = 0x3001001F, PR_ADDRTYPE_A = 0x3002001E,
        PR_EMAIL_ADDRESS = 0x3003001E, PR_EMAIL_ADDRESS_A = 0x3003001E, PR_COMMENT = 0x3004001E, PR_PROVIDER_DISPLAY = 0x3006001E,
        PR_CREATION_TIME = 0x30070040, PR_LAST_MODIFICATION_TIME = 0x30080040, PR_RESOURCE_FLAGS = 0x30090003,
        PR_STORE_SUPPORT_MASK = 0x340D0003, PR_MDB_PROVIDER = 0x34140102, PR_IPM_SUBTREE_ENTRYID = 0x35E00102,
        PR_IPM_OUTBOX_ENTRYID = 0x35E20102, PR_IPM_WASTEBASKET_ENTRYID = 0x35E30102, PR_IPM_SENTMAIL_ENTRYID = 0x35E40102,
        PR_CONTENT_COUNT = 0x36020003, PR_SUBFOLDERS = 0x360A000B, PR_CONTAINER_HIERARCHY = 0x360E000D,
        PR_CONTAINER_CONTENTS = 0x360F000D, PR_IPM_APPOINTMENT_ENTRYID = 0x36D00102, PR_IPM_CONTACT_ENTRYID = 0x36D10102,
        PR_IPM_JOURNAL_ENTRYID = 0x36D20102, PR_IPM_NOTE_ENTRYID = 0x36D30102, PR_IPM_TASK_ENTRYID = 0x36D40102,
        /// <summary>
        /// The type half 0x1102 of PR_ADDITIONAL_REN_ENTRYIDS is PT_MV_BINARY, a list of binary
        /// values.
        /// </summary>
        PR_IPM_DRAFTS_ENTRYID = 0x36D70102, PR_ADDITIONAL_REN_ENTRYIDS = 0x36D81102, PR_IPM_INBOX_ENTRYID = 0x36DA0102,
        /// <summary>
        /// Both tags use id 0x3701: type 0x0102 reads the attachment data as binary, and type
        /// 0x000D reads it as an object.
        /// </summary>
        PR_ATTACH_DATA_BIN = 0x37010102, PR_ATTACH_DATA_OBJ = 0x3701000D, PR_ATTACH_EXTENSION = 0x3703001E,
        PR_ATTACH_FILENAME = 0x3704001E, PR_ATTACH_METHOD = 0x37050003, PR_ATTACH_LONG_FILENAME = 0x3707001E,
        PR_ATTACH_PATHNAME = 0x3708001E, PR_ATTACH_RENDERING = 0x37090102, PR_ATTACH_TAG = 0x370A0102,
        PR_ATTACH_LONG_PATHNAME = 0x370D001E, PR_SMTP_ADDRESS_A = 0x39FE001E, PR_DEFAULT_PROFILE = 0x3D04000B,
        PR_SERVICE_NAME = 0x3D09001E, PR_SERVICE_UID = 0x3D0C0102, PR_RESOURCE_TYPE = 0x3E030003,
        PR_MSG_EDITOR_FORMAT = 0x59090003, PR_PROFILE_UNRESOLVED_NAME = 0x6607001E, PR_PROFILE_UNRESOLVED_SERVER = 0x6608001E,
        PR_LAST_LOGON_TIME = 0x66120040, PR_LAST_LOGOFF_TIME = 0x66130040, PR_FOLDER_CHILD_COUNT = 0x66380003,
        PR_STORAGE_LIMIT_INFORMATION = 0x66690003, PR_NT_USER_NAME = 0x66A0001E, PR_CHANGE_KEY = 0x65E20102, PR_PST_PATH = 0x6700001E,
    }

    /// <summary>
    /// Long is 0, so a new ENTRYID's Flag starts as Long. Short sets bits 24 to 27.
    /// </summary>
    [Flags] public enum EntryIDFlag : uint { Long = 0, Short = 0x0F000000 }

    [Serializable]
    public class ENTRYID
    {
        /// <summary>
        /// Create, Equals, GetHashCode and ToString never read or set Flag, so two ids that differ
        /// only in Flag are equal.
        /// </summary>
        public EntryIDFlag Flag;
        public byte[] ab;
        /// <summary>
        /// Shared instance with a zero-length byte array. Because equality compares bytes, any
        /// ENTRYID whose array is empty equals INVALID.
        /// </summary>
        public static readonly ENTRYID INVALID = new ENTRYID { ab = new byte[0] };
        /// <summary>
        /// The array is cloned, so later writes to the caller's array do not change the id. A null
        /// argument throws.
        /// </summary>
        public static ENTRYID Create(byte[] b) { return new ENTRYID { ab = (byte[])b.Clone() }; }
        /// <summary>
        /// Reads hex digit pairs, upper or lower case. An odd trailing digit is dropped because the
        /// pair count uses integer division: "ABC" yields the single byte 0xAB. A non-hex digit
        /// makes Convert.ToByte throw.
        /// </summary>
        public static ENTRYID Create(string hex) { return Create(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray()); }
        /// <summary>
        /// BitConverter gives "0A-FF" and removing the dashes gives "0AFF". That uppercase form
        /// parses back through Create(string).
        /// </summary>
        public override string ToString() { return BitConverter.ToString(ab).Replace("-", ""); }
        public override bool Equals(object o) { return o is ENTRYID && ((ENTRYID)o).ab.SequenceEqual(ab); }
        /// <summary>
        /// Hashes the hex text, so equal byte arrays always give equal hashes, which keeps this
        /// consistent with Equals.
        /// </summary>
        public override int GetHashCode() { return ToString().GetHashCode(); }
        /// <summary>
        /// Two nulls are equal. A null on the right gives false through the type test in Equals.
        /// </summary>
        public static bool operator ==(ENTRYID a, ENTRYID b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ENTRYID a, ENTRYID b) { return !(a == b); }
    }

    /// <summary>
    /// The string fields start as empty strings rather than null.
    /// </summary>
    [Serializable] public class MAPIERROR { public string Error = "", Component = ""; public uint LowLevelError, Context; }
    [Serializable] public class SPropProblem { public uint Index; public Tags PropTag; public Error Error; }

    public class SortOrder
    {
        public enum TYPE : uint { Ascending = 0, Descending = 1 }
        public Tags Tag;
        public TYPE Order;
    }

    public class SortOrderSet
    {
        public SortOrder[] Segments;
        /// <summary>
        /// Allocates count slots that all start null, and each must be filled before use. A
        /// negative count throws.
        /// </summary>
        public SortOrderSet(int count) { Segments = new SortOrder[count]; }
    }
}
