// Stand-in for MAPI32 and the Exchange information store, which are not here. Profiles and their message services
// live in memory; message stores (each Exchange server's mailboxes and public folders, and pst files) are trees of
// property bags kept in files: <MAPI33_STORE or ./MapiStore>/<server>.edb, and the pst file's own path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using MAPI33;

namespace __MAPI33__INTERNALS__
{
    /// <summary>
    /// Each object in a store file is a Node: a property bag with four child lists. A file holds
    /// one Node graph written with BinaryFormatter; Parent is not serialized, so Fix rebuilds it
    /// after loading.
    /// </summary>
    [Serializable]
    public class Node
    {
        public Dictionary<uint, object> P = new Dictionary<uint, object>();
        public List<Node> Folders = new List<Node>(), Messages = new List<Node>(), Attachments = new List<Node>(), Recipients = new List<Node>();
        public MAPI.TYPE Type;
        /// <summary>
        /// Set only on a file's root node; FileRoot climbs to the nearest node with a Path to find
        /// the file Save writes.
        /// </summary>
        public string Path;
        public Dictionary<string, uint> Names;
        /// <summary>
        /// The 16 bytes of a random GUID serve as entry id and instance key; CopyTo gives copies
        /// new ones.
        /// </summary>
        public byte[] Id = Guid.NewGuid().ToByteArray();
        [NonSerialized] public Node Parent;

        /// <summary>
        /// Loaded files by path, so within a process each file has one Node graph that every
        /// session shares.
        /// </summary>
        static readonly Dictionary<string, Node> open = new Dictionary<string, Node>();
        internal static readonly Dictionary<string, List<Node>> Profiles = new Dictionary<string, List<Node>>(StringComparer.OrdinalIgnoreCase);
        public static string Directory = Environment.GetEnvironmentVariable("MAPI33_STORE") ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MapiStore");
        internal static readonly byte[] Private = MAPI33.WellKnownValues.PR_MDB_PROVIDER.PrimaryUserGuid, Public = MAPI33.WellKnownValues.PR_MDB_PROVIDER.PublicGuid;

        /// <summary>
        /// Folds a PT_UNICODE tag onto its PT_STRING8 form so both share one slot in P: 0x0037001F
        /// becomes 0x0037001E. The multi-valued 0x101F type, whose low 12 bits are also 0x01F,
        /// becomes 0x101E.
        /// </summary>
        static uint K(uint tag) { return (tag & 0xFFF) == 0x1F ? tag - 1 : tag; }
        /// <summary>
        /// Reads fall back to values computed in Get. Writes always store, and a stored value then
        /// shadows the computed one.
        /// </summary>
        public object this[Tags tag] { get { return Get((uint)tag); } set { P[K((uint)tag)] = value; } }
        internal Node Store { get { return Type == MAPI.TYPE.MessageStore ? this : Parent == null ? null : Parent.Store; } }
        internal Node FileRoot { get { return Path != null ? this : Parent.FileRoot; } }
        /// <summary>
        /// Yields this node, then every descendant depth first. It is rebuilt on each use, so Find,
        /// Size and the store's content count walk the whole subtree.
        /// </summary>
        internal IEnumerable<Node> All { get { return new[] { this }.Concat(Folders.Concat(Messages).Concat(Attachments).Concat(Recipients).SelectMany(n => n.All)); } }
        internal Node Find(byte[] id) { return All.FirstOrDefault(n => n.Id.SequenceEqual(id)); }
        internal Node Child(string name) { return Folders.FirstOrDefault(f => string.Equals((string)f[Tags.PR_DISPLAY_NAME], name, StringComparison.OrdinalIgnoreCase)); }

        internal object Get(uint tag)
        {
            object v;
            if (P.TryGetValue(K(tag), out v)) return v;
            switch ((Tags)tag)
            {
                case Tags.PR_ENTRYID: case Tags.PR_INSTANCE_KEY: return Id;
                case Tags.PR_PARENT_ENTRYID: return Parent == null ? null : Parent.Id;
                case Tags.PR_STORE_ENTRYID: return Store == null ? null : Store.Id;
                case Tags.PR_IPM_SUBTREE_ENTRYID: return Type == MAPI.TYPE.Folder ? Id : null;
                // On a store node every Message node below it is counted; on any other node only
                // its direct messages.
                case Tags.PR_CONTENT_COUNT: return Type == MAPI.TYPE.MessageStore ? All.Count(n => n.Type == MAPI.TYPE.Message) : Messages.Count;
                case Tags.PR_SUBFOLDERS: return Folders.Count > 0;
                case Tags.PR_FOLDER_CHILD_COUNT: return Folders.Count;
                case Tags.PR_HASATTACH: return Attachments.Count > 0;
                case Tags.PR_ATTACH_NUM: return Parent.Attachments.IndexOf(this);
                case Tags.PR_MESSAGE_SIZE: return (int)Size;
                case Tags.PR_MESSAGE_SIZE_EXTENDED: return Size;
            }
            return null;
        }

        /// <summary>
        /// Rough size of this node and everything below it: string lengths in characters,
        /// byte-array lengths, and 8 for any other value. A subject 'Hi', a 16-byte id and one date
        /// give 2 + 16 + 8 = 26.
        /// </summary>
        long Size { get { return All.Sum(n => n.P.Values.Sum(v => v is string ? ((string)v).Length : v is byte[] ? ((byte[])v).Length : 8)); } }

        internal Node Add(List<Node> list, MAPI.TYPE type, string name)
        {
            var n = new Node { Type = type, Parent = this };
            n[Tags.PR_CREATION_TIME] = n[Tags.PR_LAST_MODIFICATION_TIME] = DateTime.UtcNow;
            if (name != null) n[Tags.PR_DISPLAY_NAME] = name;
            list.Add(n);
            return n;
        }

        public Node Folder(string name) { return Child(name) ?? Add(Folders, MAPI.TYPE.Folder, name); }

        public Node AddMessage(string subject, string body)
        {
            var m = Add(Messages, MAPI.TYPE.Message, null);
            m[Tags.PR_SUBJECT] = subject; m[Tags.PR_BODY] = body; m[Tags.PR_MESSAGE_CLASS] = "IPM.Note";
            m[Tags.PR_MESSAGE_FLAGS] = 1; m[Tags.PR_IMPORTANCE] = 1;
            return m;
        }

        /// <summary>
        /// Lays out a store: an unnamed root folder with the named top folder under it. Non-public
        /// stores also get the default folders, with the main ids kept on the store node and the
        /// others on the root folder.
        /// </summary>
        internal static Node NewStore(Node parent, string name, byte[] provider, string top)
        {
            var s = new Node { Type = MAPI.TYPE.MessageStore, Parent = parent };
            s[Tags.PR_DISPLAY_NAME] = name; s[Tags.PR_MDB_PROVIDER] = provider;
            var sub = s.Add(s.Folders, MAPI.TYPE.Folder, "").Folder(top);
            s[Tags.PR_IPM_SUBTREE_ENTRYID] = sub.Id;
            // A reference test against the Public field, so any other array, even one with equal
            // bytes, gets the private folder set.
            if (provider != Public)
            {
                s[Tags.PR_IPM_INBOX_ENTRYID] = sub.Folder("Inbox").Id;
                s[Tags.PR_IPM_OUTBOX_ENTRYID] = sub.Folder("Outbox").Id;
                s[Tags.PR_IPM_SENTMAIL_ENTRYID] = sub.Folder("Sent Items").Id;
                s[Tags.PR_IPM_WASTEBASKET_ENTRYID] = sub.Folder("Deleted Items").Id;
                var root = sub.Parent;
                root[Tags.PR_IPM_APPOINTMENT_ENTRYID] = sub.Folder("Calendar").Id;
                root[Tags.PR_IPM_CONTACT_ENTRYID] = sub.Folder("Contacts").Id;
                root[Tags.PR_IPM_DRAFTS_ENTRYID] = sub.Folder("Drafts").Id;
                root[Tags.PR_IPM_JOURNAL_ENTRYID] = sub.Folder("Journal").Id;
                root[Tags.PR_IPM_NOTE_ENTRYID] = sub.Folder("Notes").Id;
                root[Tags.PR_IPM_TASK_ENTRYID] = sub.Folder("Tasks").Id;
                root[Tags.PR_ADDITIONAL_REN_ENTRYIDS] = new Array[] { sub.Folder("Junk E-mail").Id };
            }
            else sub.Folder("All Public Folders");
            return s;
        }

        /// <summary>The Exchange server of that name, with its public folder store.</summary>
        public static Node Server(string name)
        {
            // The factory runs only when the file is absent. A new server holds just its public
            // store, and Mailbox adds the rest.
            return Open(System.IO.Path.Combine(Directory, name + ".edb"), () => { var s = new Node(); s.Folders.Add(NewStore(s, "Public Folders", Public, "IPM_SUBTREE")); return s; });
        }

        /// <summary>The mailbox of that name on this server, created with the standard folders if missing.</summary>
        public Node Mailbox(string name)
        {
            var m = Folders.FirstOrDefault(s => (string)s[Tags.PR_DISPLAY_NAME] == name);
            if (m != null) return m;
            Folders.Add(m = NewStore(this, name, Private, "Top of Information Store"));
            m[Tags.PR_EMAIL_ADDRESS] = "/o=GarneVio/ou=First Administrative Group/cn=Recipients/cn=" + name;
            m[Tags.PR_NT_USER_NAME] = name; m[(Tags)0x67070102] = Guid.NewGuid().ToByteArray();
            Save();
            return m;
        }

        /// <summary>
        /// Runs under a lock on the cache. A cached graph is reused only while its file still
        /// exists; otherwise the file is read, or built by create, then given its path, its Parent
        /// links and a fresh write, and cached.
        /// </summary>
        internal static Node Open(string path, Func<Node> create)
        {
            lock (open)
            {
                Node n;
                if (open.TryGetValue(path, out n) && File.Exists(path)) return n;
                if (File.Exists(path)) using (var f = File.OpenRead(path)) n = (Node)new BinaryFormatter().Deserialize(f);
                else n = create();
                n.Path = path; n.Fix();
                return open[path] = n.Save();
            }
        }

        /// <summary>
        /// Always rewrites the whole file holding this node, creating its directory first, and
        /// returns this node for chaining.
        /// </summary>
        public Node Save()
        {
            var root = FileRoot;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(root.Path)));
            using (var f = File.Create(root.Path)) new BinaryFormatter().Serialize(f, root);
            return this;
        }

        void Fix() { foreach (var l in new[] { Folders, Messages, Attachments, Recipients }) foreach (var c in l) { c.Parent = this; c.Fix(); } }

        /// <summary>
        /// Deep clone by an in-memory BinaryFormatter round trip; since Parent is not serialized,
        /// only this subtree is copied. The clone loses Path so it saves into its new parent's
        /// file, and every node in it gets a new Id so ids stay unique.
        /// </summary>
        internal Node CopyTo(Node parent, List<Node> list)
        {
            var s = new MemoryStream();
            new BinaryFormatter().Serialize(s, this);
            s.Position = 0;
            var c = (Node)new BinaryFormatter().Deserialize(s);
            c.Path = null;
            foreach (var n in c.All) n.Id = Guid.NewGuid().ToByteArray();
            c.Parent = parent; c.Fix();
            list.Add(c);
            return c;
        }
    }

    /// <summary>
    /// All keeps the rows the table was made with, Rows is the current filtered and sorted view,
    /// Cols the columns from SetColumns or null, and Pos the cursor into Rows.
    /// </summary>
    internal class Table
    {
        public List<Node> All, Rows;
        public Tags[] Cols;
        public int Pos;
        public Table(IEnumerable<Node> rows) { All = Rows = rows.ToList(); }
    }

    internal class Session
    {
        public List<Node> Services, Roots = new List<Node>(), StoreRows = new List<Node>();

        public Session(List<Node> services)
        {
            Services = services;
            foreach (var svc in services)
            {
                // An MSEMS service opens its server file and the mailbox named by
                // PR_PROFILE_UNRESOLVED_NAME without leading '=', creating it if missing. It lists
                // two stores: the mailbox and the public folders.
                if ((string)svc[Tags.PR_SERVICE_NAME] == "MSEMS")
                {
                    var server = Node.Server((string)svc[Tags.PR_PROFILE_UNRESOLVED_SERVER]);
                    Roots.Add(server);
                    Row(svc, server.Mailbox(((string)svc[Tags.PR_PROFILE_UNRESOLVED_NAME]).TrimStart('=')), "Microsoft Exchange Message Store");
                    Row(svc, server.Folders.First(s => ((byte[])s[Tags.PR_MDB_PROVIDER]).SequenceEqual(Node.Public)), "Microsoft Exchange Public Folders");
                }
                else if (svc[Tags.PR_PST_PATH] != null)
                {
                    // Other services need PR_PST_PATH; those with neither are skipped.
                    var pst = Pst(svc);
                    Roots.Add(pst);
                    Row(svc, pst.Folders[0], "Personal Folders");
                }
            }
        }

        internal static Node Pst(Node svc)
        {
            return Node.Open((string)svc[Tags.PR_PST_PATH], () =>
            {
                var f = new Node();
                f.Folders.Add(Node.NewStore(f, (string)svc[Tags.PR_DISPLAY_NAME] ?? "Personal Folders", MAPI33.WellKnownValues.PR_MDB_PROVIDER.PersonalGuid, "Top of Personal Folders"));
                return f;
            });
        }

        void Row(Node svc, Node store, string provider)
        {
            // The row takes the store's Id array, so an entry id read from the stores table opens
            // that store through OpenMsgStore.
            var r = new Node { Id = store.Id };
            foreach (var t in new[] { Tags.PR_DISPLAY_NAME, Tags.PR_MDB_PROVIDER }) r[t] = store[t];
            r[Tags.PR_RESOURCE_TYPE] = 33; r[Tags.PR_RESOURCE_FLAGS] = 0;
            r[Tags.PR_SERVICE_UID] = svc[Tags.PR_SERVICE_UID]; r[Tags.PR_PROVIDER_DISPLAY] = provider;
            StoreRows.Add(r);
        }

        /// <summary>
        /// Every MessageStore directly under each root, so a server root contributes every mailbox
        /// on it, not only the profile's own.
        /// </summary>
        internal IEnumerable<Node> Stores { get { return Roots.SelectMany(r => r.Folders).Where(s => s.Type == MAPI.TYPE.MessageStore); } }
        internal Node Find(ENTRYID id) { return id == null ? null : Roots.Select(r => r.Find(id.ab)).FirstOrDefault(n => n != null); }
    }
}
