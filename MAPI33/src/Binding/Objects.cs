// Binding layer of MAPI33: the interface classes and the MAPI entry points. MAPI33's native part (over MAPI32) is
// not here; these forward to the stand-in store in Store.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using MAPI33;
using MAPI33.MapiTypes;
using MAPI33.MapiRestrictions;
using __MAPI33__INTERNALS__;

namespace MAPI33.MapiErrors { }
namespace MAPI33.MapiAllocators { }
namespace MAPI33.MapiStreams { }
namespace MAPI33.MapiProperties { }
namespace MAPI33.MapiStructures { }
namespace MAPI33.MapiTags { }
namespace MAPI33.MapiActions { }
namespace MAPI33.MapiRules { }
namespace MAPI33.MapiObjects { }
namespace MAPI33.MapiNotifications { }
namespace MAPI33.MapiCodePage { }
namespace MAPI33.Clsid { }
namespace MAPI33.Extended { }
namespace MAPI33.NamedProps.Exchange { }

namespace MAPI33
{
    public abstract partial class MAPI
    {
        public const uint IMAPI_ATTACH_BY_VALUE = 1, IMAPI_ATTACH_EMBEDDED_MSG = 5, IMAPI_ATTACH_OLE = 6;

        public static Error Initialize(MAPIINIT init) { return Error.Success; }

        /// <summary>
        /// Looks up the profile in Node.Profiles, whose keys ignore case, and wraps a new Session
        /// over that profile's own service list. ui, password and flags are not read.
        /// </summary>
        public static unsafe Error LogonEx(IntPtr ui, string profile, string password, FLAGS flags, ref IMAPISession session)
        {
            List<Node> services;
            if (profile == null || !Node.Profiles.TryGetValue(profile, out services)) return Error.NotFound;
            // The Session constructor opens or creates each service's store file, so a logon can
            // write files to disk.
            session = new IMAPISession(null) { N = new Session(services) };
            return Error.Success;
        }

        /// <summary>
        /// The admin object carries no state; every ProfAdmin call works on the static
        /// Node.Profiles.
        /// </summary>
        public static unsafe Error AdminProfiles(FLAGS flags, out IProfAdmin admin) { admin = new IProfAdmin(null); return Error.Success; }
    }

    public sealed partial class IUnknown
    {
        /// <summary>
        /// Of wraps any backing object without a type check, and the explicit casts below only
        /// rewrap it. A wrong cast therefore fails later, when the target class casts N.
        /// </summary>
        internal static unsafe IUnknown Of(object n) { return new IUnknown(null) { N = n }; }
        public static implicit operator IUnknown(IMAPIFolder o) { return Of(o.N); }
        public static implicit operator IUnknown(IMessage o) { return Of(o.N); }
        public static unsafe explicit operator IMAPIFolder(IUnknown o) { return new IMAPIFolder(null) { N = o.N }; }
        public static unsafe explicit operator IMessage(IUnknown o) { return new IMessage(null) { N = o.N }; }
        public static unsafe explicit operator IMAPITable(IUnknown o) { return new IMAPITable(null) { N = o.N }; }
        public static unsafe explicit operator IStream(IUnknown o) { return new IStream(null) { N = o.N }; }
    }
}

namespace MAPI33.MapiRestrictions
{
    [Serializable]
    public abstract class Restriction
    {
        internal abstract bool Match(Node row);
        internal unsafe void ToNative(uint value, void* LastAllocatedBuffer) { }
    }

    [Serializable]
    public class Compare : Restriction
    {
        public enum TYPES : uint { Less, LessOrEqual, Greater, GreaterOrEqual, Equal, NotEqual }
        public Tags Tag; public TYPES Relop; public Value Value;
        public Compare(Tags tag, TYPES relop, Value value) { Tag = tag; Relop = relop; Value = value; }
        internal override bool Match(Node row)
        {
            // The row side goes through the Node indexer, so computed values such as PR_ENTRYID or
            // PR_CONTENT_COUNT can be compared as well as stored ones.
            object a = row[Tag], b = Value.Get();
            // Byte arrays compare element by element, strings ordinally ignoring case, and
            // anything else with object.Equals, where boxed int 5 and long 5 differ. A string row
            // value needs a string or null restriction value, or the cast throws.
            bool eq = a is byte[] && b is byte[] ? ((byte[])a).SequenceEqual((byte[])b) : a is string ? string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase) : Equals(a, b);
            return Relop == TYPES.NotEqual ? !eq : eq;
        }
    }

    /// <summary>
    /// With no sub-restrictions And matches every row, since All over an empty array is true.
    /// Evaluation stops at the first failing one.
    /// </summary>
    [Serializable]
    public class And : Restriction { public Restriction[] Res; public And(params Restriction[] r) { Res = r; } internal override bool Match(Node row) { return Res.All(r => r.Match(row)); } }

    /// <summary>
    /// With no sub-restrictions Or matches no row. Evaluation stops at the first match.
    /// </summary>
    [Serializable]
    public class Or : Restriction { public Restriction[] Res; public Or(params Restriction[] r) { Res = r; } internal override bool Match(Node row) { return Res.Any(r => r.Match(row)); } }
}

namespace __MAPI33__INTERNALS__
{
    public abstract partial class Unknown
    {
        /// <summary>
        /// Several names share a bit because each belongs to a different call. Modify, NoAdvance,
        /// Async, OPENIFEXISTS and others are all 1, so a test for one is a test for all.
        /// </summary>
        [Flags]
        public enum FLAGS : int
        {
            None = 0, Modify = 1, NoAdvance = 1, Async = 1, BATCH = 2, CREATE = 2, ForceSave = 4, BestAccess = 0x10,
            CopySubfolders = 0x10, DelMessages = 8, DelFolders = 4, DelAssociated = 8, DeleteHardDelete = 0x10, FORCE = 8,
            RECURSIVE = 4, OPENIFEXISTS = 1, MDB_NO_DIALOG = 1, MDB_NO_MAIL = 0x80, LOGOFF_NO_WAIT = 1, TAKE_OWNERSHIP = 8,
            USE_ADMIN_PRIVILEGE = 1, EMS_AB_ADDRESS_LOOKUP = 1, STORE_MAILBOX_ENTRYID = 2, ReplicationEnumerator = 0x200,
            Unicode = int.MinValue,
        }

        /// <summary>
        /// N is the backing object: a Node for property objects, a Table, a Session, or a
        /// List&lt;Node&gt; of services, depending on the wrapper class.
        /// </summary>
        internal object N;
        internal Node Node { get { return (Node)N; } }
        internal unsafe Unknown(void* p) { inside = p; }
        bool disposed;
        /// <summary>
        /// Disposing only sets the flag read by NATIVEOBJECT; calls that work on N keep working
        /// afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing) { disposed = true; }
        public unsafe IntPtr NATIVEOBJECT { get { if (disposed) throw new ObjectDisposedException(GetType().Name); return (IntPtr)inside; } }
        public void Finalize() { }
        /// <summary>
        /// TableOf copies the sequence into a new list, so later changes to the source list do not
        /// reach the table, though its Node rows are shared.
        /// </summary>
        internal static unsafe IMAPITable TableOf(IEnumerable<Node> rows) { return new IMAPITable(null) { N = new Table(rows) }; }
    }

    public abstract class MAPIProp : Unknown
    {
        internal unsafe MAPIProp(void* p) : base(p) { }

        public Error GetProps(Tags[] tags, FLAGS flags, out Value[] values)
        {
            var n = Node;
            // A null tags array asks for every stored key, which after K folding lists a string
            // property under its PT_STRING8 tag. A missing property becomes an error value that
            // keeps the id in the upper 16 bits and puts PT_ERROR in the lower: 0x0037001F gives
            // 0x00370000 | PT_ERROR.
            values = (tags ?? n.P.Keys.Select(k => (Tags)k).ToArray()).Select(t => n[t] == null ? new MapiError((Tags)(((uint)t & 0xFFFF0000) | (uint)Tags.PT_ERROR), Error.NotFound) : Value.Create(t, n[t])).ToArray();
            return values.Any(v => v is MapiError) ? Error.ErrorsReturned : Error.Success;
        }

        public Error SetProps(Value[] props, out SPropProblem[] problems)
        {
            // Null entries are skipped and each value goes through the indexer. Changes stay in
            // memory until SaveChanges writes the file.
            foreach (var v in props.Where(v => v != null)) Node[v.PropTag] = v.Get();
            problems = new SPropProblem[0];
            return Error.Success;
        }

        public Error DeleteProps(Tags[] tags, out SPropProblem[] problems)
        {
            // These three are never deleted: each one asked for is reported as a Computed problem,
            // and the other tags are removed. Nothing is saved here.
            var required = new[] { Tags.PR_DISPLAY_NAME, Tags.PR_CREATION_TIME, Tags.PR_LAST_MODIFICATION_TIME };
            problems = tags.Where(required.Contains).Select(t => new SPropProblem { PropTag = t, Error = Error.Computed }).ToArray();
            foreach (var t in tags.Except(required)) Node.P.Remove((uint)t);
            return Error.Success;
        }

        public Error GetPropList(FLAGS flags, out Tags[] tags) { tags = Node.P.Keys.Select(k => (Tags)k).ToArray(); return Error.Success; }
        /// <summary>
        /// Writes the entire file holding this node through Node.Save, not just this object.
        /// </summary>
        public Error SaveChanges(FLAGS flags) { Node.Save(); return Error.Success; }
        public Error GetLastError(Error hr, out MAPIERROR error) { error = new MAPIERROR { Error = hr.ToString() }; return Error.Success; }

        public Error OpenProperty(Tags tag, Guid iid, uint options, FLAGS flags, out IUnknown obj)
        {
            var n = Node;
            // Only these four tags open a table, built over a snapshot of the matching child list,
            // so children added later do not show in it. Any other tag gives NoSupport with obj
            // null.
            var rows = tag == Tags.PR_CONTAINER_HIERARCHY ? n.Folders : tag == Tags.PR_CONTAINER_CONTENTS ? n.Messages
                : tag == Tags.PR_MESSAGE_ATTACHMENTS ? n.Attachments : tag == Tags.PR_MESSAGE_RECIPIENTS ? n.Recipients : null;
            obj = rows == null ? null : IUnknown.Of(new Table(rows));
            return rows == null ? Error.NoSupport : Error.Success;
        }

        public Error CopyTo(Guid[] excludeIids, Tags[] excludeProps, IntPtr ui, object progress, Guid iid, IUnknown dest, FLAGS flags, out SPropProblem[] problems)
        {
            var d = (Node)dest.N;
            // Copies only this object's own properties, value by value, so byte arrays and other
            // reference values are shared rather than duplicated. Child lists are not copied and
            // nothing is saved.
            foreach (var p in Node.P.Where(p => excludeProps == null || !excludeProps.Contains((Tags)p.Key))) d.P[p.Key] = p.Value;
            problems = new SPropProblem[0];
            return Error.Success;
        }

        public Error GetIDsFromNames(MAPINAMEID[] names, FLAGS flags, out Tags[] tags)
        {
            // Node.Store climbs to the store node, whose Names map gives ids per store. New
            // entries are written only when that file is next saved.
            var map = Node.Store.Names ?? (Node.Store.Names = new Dictionary<string, uint>());
            tags = names.Select(m =>
            {
                uint id;
                // Every name must be a MAPINAMEIDString; any other MAPINAMEID kind makes this cast
                // throw.
                var key = ((MAPINAMEIDString)m).name;
                // A new name gets 0x8000 plus the map's size at that moment: the first gets
                // 0x8000, the next 0x8001, and so on.
                if (!map.TryGetValue(key, out id)) map[key] = id = 0x8000u + (uint)map.Count;
                // The id fills the upper 16 bits and m.type the lower: id 0x8001 with type 0x001F
                // gives 0x8001001F.
                return (Tags)((id << 16) | (uint)m.type);
            }).ToArray();
            return Error.Success;
        }
    }

    public abstract class MAPIContainer : MAPIProp
    {
        internal unsafe MAPIContainer(void* p) : base(p) { }

        public Error OpenEntry(ENTRYID id, Guid iid, FLAGS flags, ref MAPI.TYPE type, ref IUnknown obj)
        {
            // A null id opens this container itself. Otherwise Find walks only this node's
            // subtree, so ids elsewhere in the store give NotFound.
            var n = id == null ? Node : Node.Find(id.ab);
            return Entry(n, ref type, ref obj);
        }

        /// <summary>
        /// Shared by the container, store and session OpenEntry. On NotFound, type and obj keep
        /// what the caller passed.
        /// </summary>
        internal static Error Entry(Node n, ref MAPI.TYPE type, ref IUnknown obj)
        {
            if (n == null) return Error.NotFound;
            type = n.Type;
            obj = IUnknown.Of(n);
            return Error.Success;
        }
    }

    public abstract class MAPIFolder : MAPIContainer
    {
        public enum FOLDERTYPE : uint { ROOT, GENERIC, SEARCH }
        internal unsafe MAPIFolder(void* p) : base(p) { }

        public unsafe Error CreateFolder(FOLDERTYPE type, string name, string comment, Guid iid, FLAGS flags, out IMAPIFolder folder)
        {
            var f = Node.Child(name);
            folder = null;
            // Without OPENIFEXISTS an existing name, matched ignoring case among direct
            // subfolders, is a Collision with folder null. With the flag, the existing folder is
            // returned.
            if (f != null && (flags & FLAGS.OPENIFEXISTS) == 0) return Error.Collision;
            folder = new IMAPIFolder(null) { N = (f ?? Node.Folder(name)).Save() };
            return Error.Success;
        }

        public Error CopyFolder(ENTRYID id, Guid iid, Unknown dest, string newName, IntPtr ui, object progress, FLAGS flags)
        {
            var d = (Node)dest.N;
            var f = Node.Folders.FirstOrDefault(c => c.Id.SequenceEqual(id.ab));
            if (f == null) return Error.NotFound;
            // With newName null the source's own name is checked, so copying 'Inbox' into a folder
            // holding 'inbox' is a Collision.
            if (d.Child(newName ?? (string)f[Tags.PR_DISPLAY_NAME]) != null) return Error.Collision;
            // The copy is a deep clone with new ids throughout (see Node.CopyTo). Only dest's file
            // is saved, since the source is unchanged.
            var c2 = f.CopyTo(d, d.Folders);
            if (newName != null) c2[Tags.PR_DISPLAY_NAME] = newName;
            d.Save();
            return Error.Success;
        }

        public Error CopyMessages(ENTRYID[] ids, Guid iid, Unknown dest, IntPtr ui, object progress, FLAGS flags)
        {
            var d = (Node)dest.N;
            // Only messages directly in this folder whose ids are listed are cloned; unknown ids
            // are passed over. ToList takes the matches first, so copying into this same folder
            // does not change the list being enumerated.
            foreach (var m in Node.Messages.Where(m => ids.Any(i => i.ab.SequenceEqual(m.Id))).ToList()) m.CopyTo(d, d.Messages);
            d.Save();
            return Error.Success;
        }

        public Error DeleteFolder(ENTRYID id, IntPtr ui, object progress, FLAGS flags)
        {
            // Removes the direct subfolder with that id together with its whole subtree. The file
            // is saved even when nothing matched.
            var removed = Node.Folders.RemoveAll(c => c.Id.SequenceEqual(id.ab));
            Node.Save();
            return removed > 0 ? Error.Success : Error.NotFound;
        }

        public Error DeleteMessages(ENTRYID[] ids, IntPtr ui, object progress, FLAGS flags)
        {
            Node.Messages.RemoveAll(m => ids.Any(i => i.ab.SequenceEqual(m.Id)));
            Node.Save();
            return Error.Success;
        }

        public Error EmptyFolder(IntPtr ui, object progress, FLAGS flags)
        {
            Node.Messages.Clear(); Node.Folders.Clear();
            Node.Save();
            return Error.Success;
        }
    }

    public abstract class MsgStore : MAPIProp
    {
        internal unsafe MsgStore(void* p) : base(p) { }

        public Error OpenEntry(ENTRYID id, Guid iid, FLAGS flags, ref MAPI.TYPE type, ref IUnknown obj)
        {
            // A null id opens the store's first folder, which NewStore makes the unnamed root, not
            // the IPM subtree. Find searches the whole store.
            return MAPIContainer.Entry(id == null ? Node.Folders[0] : Node.Find(id.ab), ref type, ref obj);
        }

        public Error StoreLogoff(ref FLAGS flags) { return Error.Success; }

        /// <summary>
        /// Every message class maps to the inbox id stored on the store node. The public store has
        /// no inbox entry, so null is passed to ENTRYID.Create there.
        /// </summary>
        public Error GetReceiveFolder(string messageClass, FLAGS flags, out ENTRYID id, out string explicitClass)
        {
            id = ENTRYID.Create((byte[])Node[Tags.PR_IPM_INBOX_ENTRYID]);
            explicitClass = messageClass;
            return Error.Success;
        }
    }

    public abstract class Message : MAPIProp
    {
        internal unsafe Message(void* p) : base(p) { }

        public unsafe Error OpenAttach(uint number, Guid iid, FLAGS flags, out IAttachment attachment)
        {
            // number is the zero-based position in the attachment list; one past the end or more
            // gives NotFound with attachment null.
            attachment = number < Node.Attachments.Count ? new IAttachment(null) { N = Node.Attachments[(int)number] } : null;
            return attachment == null ? Error.NotFound : Error.Success;
        }

        public unsafe Error CreateAttach(Guid iid, FLAGS flags, out int number, out IAttachment attachment)
        {
            // The new attachment is appended, so number is the last index: 0 for a message's first
            // attachment. It is written only on SaveChanges.
            var a = Node.Add(Node.Attachments, MAPI.TYPE.Attachment, null);
            number = Node.Attachments.Count - 1;
            attachment = new IAttachment(null) { N = a };
            return Error.Success;
        }
    }

    public abstract class Attachment : MAPIProp { internal unsafe Attachment(void* p) : base(p) { } }

    public abstract class MAPITable : Unknown
    {
        public enum RESTRICT : uint { SET_SEARCH_FLAG = 1 }
        internal unsafe MAPITable(void* p) : base(p) { }
        Table T { get { return (Table)N; } }

        /// <summary>
        /// Passing null clears the columns, so QueryRows picks them again from each page.
        /// </summary>
        public Error SetColumns(Tags[] tags, FLAGS flags) { T.Cols = tags; return Error.Success; }
        /// <summary>
        /// Filters the original rows in All, so a new restriction replaces the last one instead of
        /// narrowing it and drops any sort. A null restriction keeps every row, and the cursor goes
        /// back to the start.
        /// </summary>
        public Error Restrict(Restriction restriction, FLAGS flags) { T.Rows = T.All.Where(r => restriction == null || restriction.Match(r)).ToList(); T.Pos = 0; return Error.Success; }
        public Error GetRowCount(out int count) { count = T.Rows.Count; return Error.Success; }

        public Error SortTable(SortOrderSet sort, FLAGS flags)
        {
            // Segments are applied from the last to the first, and OrderBy is stable, so the first
            // segment ends up as the primary key.
            foreach (var s in sort.Segments.Reverse())
            {
                // Values compare as case-insensitive text, so 10 sorts before 9. A missing value
                // becomes an empty string and sorts first when ascending.
                var rows = T.Rows.OrderBy(r => Convert.ToString(r[s.Tag]), StringComparer.OrdinalIgnoreCase).ToList();
                if (s.Order == SortOrder.TYPE.Descending) rows.Reverse();
                T.Rows = rows;
            }
            return Error.Success;
        }

        public Error QueryRows(int count, FLAGS flags, out Value[,] rows)
        {
            var t = T;
            // Returns up to count rows from the cursor. At the end, or with count zero or less,
            // the array has no rows.
            var page = t.Rows.Skip(t.Pos).Take(count).ToList();
            // Without SetColumns the columns are every stored key on this page plus PR_ENTRYID and
            // PR_INSTANCE_KEY, so two pages can come back with different columns.
            var cols = t.Cols ?? page.SelectMany(r => r.P.Keys).Distinct().Select(k => (Tags)k).Concat(new[] { Tags.PR_ENTRYID, Tags.PR_INSTANCE_KEY }).ToArray();
            rows = new Value[page.Count, cols.Length];
            for (int r = 0; r < page.Count; r++)
                for (int c = 0; c < cols.Length; c++)
                {
                    var v = page[r][cols[c]];
                    // A missing value becomes an error value whose tag keeps the id and carries
                    // PT_ERROR, as in GetProps.
                    rows[r, c] = v == null ? new MapiError((Tags)(((uint)cols[c] & 0xFFFF0000) | (uint)Tags.PT_ERROR), Error.NotFound) : Value.Create(cols[c], v);
                }
            t.Pos += page.Count;
            return Error.Success;
        }
    }

    public abstract class MAPISession : Unknown
    {
        internal unsafe MAPISession(void* p) : base(p) { }
        Session S { get { return (Session)N; } }

        public unsafe Error OpenMsgStore(IntPtr ui, ENTRYID id, Guid iid, FLAGS flags, ref IMsgStore store)
        {
            // Only stores directly under the session's roots are found. A null or unknown id gives
            // InvalidEntryId and leaves store as passed.
            var s = S.Stores.FirstOrDefault(x => id != null && x.Id.SequenceEqual(id.ab));
            if (s == null) return Error.InvalidEntryId;
            store = new IMsgStore(null) { N = s };
            return Error.Success;
        }

        /// <summary>
        /// The rows were built at logon, one per store, and carry the store's own id, so an id read
        /// from this table opens that store through OpenMsgStore.
        /// </summary>
        public Error GetMsgStoresTable(FLAGS flags, out IMAPITable table) { table = TableOf(S.StoreRows); return Error.Success; }
        public Error OpenEntry(ENTRYID id, Guid iid, FLAGS flags, ref MAPI.TYPE type, ref IUnknown obj) { return MAPIContainer.Entry(S.Find(id), ref type, ref obj); }
        public Error Logoff(IntPtr ui, FLAGS flags) { return Error.Success; }
    }

    public abstract class ProfAdmin : Unknown
    {
        internal unsafe ProfAdmin(void* p) : base(p) { }

        public Error CreateProfile(string name, string password, IntPtr ui, FLAGS flags)
        {
            // Profile names ignore case, so an existing name in any case gives NoAccess. The new
            // profile starts with no services.
            if (Node.Profiles.ContainsKey(name)) return Error.NoAccess;
            Node.Profiles[name] = new List<Node>();
            return Error.Success;
        }

        public Error DeleteProfile(string name, FLAGS flags) { return Node.Profiles.Remove(name) ? Error.Success : Error.NotFound; }

        public Error GetProfileTable(FLAGS flags, ref IMAPITable table)
        {
            // Each row is a fresh Node holding just the name and PR_DEFAULT_PROFILE false, so its
            // PR_ENTRYID is a new random id on every call.
            table = TableOf(Node.Profiles.Keys.Select(k => { var r = new Node(); r[Tags.PR_DISPLAY_NAME] = k; r[Tags.PR_DEFAULT_PROFILE] = false; return r; }));
            return Error.Success;
        }

        public unsafe Error AdminServices(string name, string password, IntPtr ui, FLAGS flags, out IMsgServiceAdmin admin)
        {
            List<Node> services;
            // The admin wraps the profile's own service list, not a copy, so services added or
            // removed through it apply at the next LogonEx.
            admin = name != null && Node.Profiles.TryGetValue(name, out services) ? new IMsgServiceAdmin(null) { N = services } : null;
            return admin == null ? Error.NotFound : Error.Success;
        }
    }

    public abstract class MsgServiceAdmin : Unknown
    {
        internal unsafe MsgServiceAdmin(void* p) : base(p) { }
        List<Node> Services { get { return (List<Node>)N; } }
        /// <summary>
        /// Matches on the 16 bytes in PR_SERVICE_UID, which CreateMsgService always sets; a service
        /// node lacking it makes the Guid constructor throw.
        /// </summary>
        Node Service(Guid uid) { return Services.FirstOrDefault(s => new Guid((byte[])s[Tags.PR_SERVICE_UID]) == uid); }

        public Error CreateMsgService(string service, string displayName, IntPtr ui, FLAGS flags)
        {
            // Only the exact names MSEMS and MSPST MS are accepted. The new service has a fresh
            // uid and needs ConfigureMsgService before a logon opens a store for it.
            if (service != "MSEMS" && service != "MSPST MS") return Error.NotFound;
            var s = new Node();
            s[Tags.PR_SERVICE_NAME] = service; s[Tags.PR_DISPLAY_NAME] = displayName ?? service; s[Tags.PR_SERVICE_UID] = Guid.NewGuid().ToByteArray();
            Services.Add(s);
            return Error.Success;
        }

        public Error DeleteMsgService(Guid uid) { return Services.Remove(Service(uid)) ? Error.Success : Error.NotFound; }
        public Error GetMsgServiceTable(FLAGS flags, out IMAPITable table) { table = TableOf(Services); return Error.Success; }

        public Error ConfigureMsgService(Guid uid, IntPtr ui, FLAGS flags, Value[] props)
        {
            var s = Service(uid);
            if (s == null) return Error.NotFound;
            // Every value is stored before the check below, so an Unconfigured result still leaves
            // them on the service. props and its entries must not be null.
            foreach (var v in props) s[v.PropTag] = v.Get();
            if ((string)s[Tags.PR_SERVICE_NAME] == "MSEMS")
            {
                var name = ((string)s[Tags.PR_PROFILE_UNRESOLVED_NAME] ?? "").TrimStart('=');
                // The name, with leading '=' dropped ('=box1' becomes 'box1'), must already be a
                // mailbox on that server, matched with case. Node.Server creates the server file
                // if it is missing.
                if (!Node.Server((string)s[Tags.PR_PROFILE_UNRESOLVED_SERVER]).Folders.Any(m => name.Equals(m[Tags.PR_DISPLAY_NAME]))) return Error.Unconfigured;
            }
            else if (s[Tags.PR_PST_PATH] != null) Session.Pst(s);
            return Error.Success;
        }
    }

    public abstract class ExchangeManageStore : Unknown
    {
        internal unsafe ExchangeManageStore(void* p) : base(p) { }
        /// <summary>
        /// The server root is the store node's parent, so the wrapper must come from a store opened
        /// on an Exchange server.
        /// </summary>
        Node Server { get { return Node.Parent; } }

        public Error GetMailboxTable(string serverDN, out IMAPITable table, FLAGS flags)
        {
            // Stores without PR_EMAIL_ADDRESS, such as the public store made by Server, are left
            // out. serverDN and flags are not read.
            table = TableOf(Server.Folders.Where(m => m[Tags.PR_EMAIL_ADDRESS] != null));
            return Error.Success;
        }

        public Error CreateStoreEntryID(string storeDN, string mailboxDN, FLAGS flags, ref ENTRYID id)
        {
            // Matches the mailbox address ignoring case and returns that store's own id.
            // OpenMsgStore accepts it when the session has this server among its roots.
            var m = Server.Folders.FirstOrDefault(x => string.Equals((string)x[Tags.PR_EMAIL_ADDRESS], mailboxDN, StringComparison.OrdinalIgnoreCase));
            if (m == null) return Error.NotFound;
            id = ENTRYID.Create(m.Id);
            return Error.Success;
        }
    }

    public abstract class ExchangeManageStore2 : ExchangeManageStore { internal unsafe ExchangeManageStore2(void* p) : base(p) { } }
    public abstract class ExchangeManageStore3 : ExchangeManageStore2 { internal unsafe ExchangeManageStore3(void* p) : base(p) { } }
    public abstract class ExchangeManageStore4 : ExchangeManageStore3
    {
        internal unsafe ExchangeManageStore4(void* p) : base(p) { }
        public static unsafe IExchangeManageStore4 FromIMsgStore(IMsgStore store) { return new IExchangeManageStore4(null) { N = store.N }; }
    }
    public abstract class ExchangeManageStore5 : ExchangeManageStore4
    {
        internal unsafe ExchangeManageStore5(void* p) : base(p) { }
        public static new unsafe IExchangeManageStore5 FromIMsgStore(IMsgStore store) { return new IExchangeManageStore5(null) { N = store.N }; }
    }

    public abstract class SequentialStream : Unknown { internal unsafe SequentialStream(void* p) : base(p) { } }

    public abstract class Stream : SequentialStream
    {
        internal unsafe Stream(void* p) : base(p) { }
        public Error Stat(out STATSTG stat, STATFLAG flags) { stat = new STATSTG(); return Error.NoSupport; }
        public Error CopyTo(IStream dest, ulong size, out ulong read, out ulong written) { read = written = 0; return Error.NoSupport; }
        public Error Commit(STGC flags) { return Error.NoSupport; }
    }

    public abstract class Storage : Unknown { internal unsafe Storage(void* p) : base(p) { } public Error Commit(STGC flags) { return Error.NoSupport; } }
    public abstract class ProfSect : MAPIProp { internal unsafe ProfSect(void* p) : base(p) { } }
    public abstract class ABContainer : MAPIContainer { internal unsafe ABContainer(void* p) : base(p) { } }
    public abstract class DistList : ABContainer { internal unsafe DistList(void* p) : base(p) { } }
    public abstract class MailUser : MAPIProp { internal unsafe MailUser(void* p) : base(p) { } }
    public abstract class AddrBook : MAPIProp { internal unsafe AddrBook(void* p) : base(p) { } }
    public abstract class ProviderAdmin : Unknown { internal unsafe ProviderAdmin(void* p) : base(p) { } }
    public abstract class MAPIStatus : MAPIProp { internal unsafe MAPIStatus(void* p) : base(p) { } }
    public abstract class StreamTnef : Stream { internal unsafe StreamTnef(void* p) : base(p) { } }
    public abstract class StreamDocfile : Stream { internal unsafe StreamDocfile(void* p) : base(p) { } }
    public abstract class Tnef : Unknown { internal unsafe Tnef(void* p) : base(p) { } }
    public abstract class ExchangeModifyTable : Unknown { internal unsafe ExchangeModifyTable(void* p) : base(p) { } }
    public abstract class ExchangeFavorites : Unknown { internal unsafe ExchangeFavorites(void* p) : base(p) { } }
    public abstract class ExchangeExportChanges : Unknown { internal unsafe ExchangeExportChanges(void* p) : base(p) { } }
    public abstract class ExchangeExportChanges2 : ExchangeExportChanges { internal unsafe ExchangeExportChanges2(void* p) : base(p) { } }
    public abstract class ExchangeExportChanges3 : ExchangeExportChanges2 { internal unsafe ExchangeExportChanges3(void* p) : base(p) { } }
    public abstract class ExchangeImportHierarchyChanges : Unknown { internal unsafe ExchangeImportHierarchyChanges(void* p) : base(p) { } }
    public abstract class ExchangeImportContentsChanges : Unknown { internal unsafe ExchangeImportContentsChanges(void* p) : base(p) { } }
    public abstract class ExchangeImportContentsChanges2 : ExchangeImportContentsChanges { internal unsafe ExchangeImportContentsChanges2(void* p) : base(p) { } }
    public abstract class ExchangeNntpNewsfeed : Unknown { internal unsafe ExchangeNntpNewsfeed(void* p) : base(p) { } }
    public abstract class ExchangeMessageConversion : Unknown { internal unsafe ExchangeMessageConversion(void* p) : base(p) { } }
    public abstract class ExchangeChangeAdvisor : Unknown { internal unsafe ExchangeChangeAdvisor(void* p) : base(p) { } }
}
