/*
 * Drives Mapi33Wrapper against a mail store that Node builds in a temporary directory. The store
 * holds one server named after the machine, a system mailbox, and a mailbox with an Inbox of two
 * messages. Each test gets a fresh store and wrapper, logged on in the constructor after the
 * system account fields are written by reflection. Private fields, the _g settings struct and
 * private methods are reached through reflection helpers, so the tests call the per-folder steps
 * that backup and restore use. The Alice, Inbox and Subjects properties re-read the store through
 * the wrapper on every access, so they show its current state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using MAPI33;
using MAPIPlugin.Wrapper;
using __MAPI33__INTERNALS__;
using Xunit;

// Exchange and MAPI32 are MAPI33's stand-in store here. Active Directory is not (Mono reaches no serverless
// LDAP path), so the system account the wrapper reads from it is handed to the wrapper directly.
public class Mapi33WrapperTests : IDisposable
{
    /// <summary>
    /// Covers public and private instance members, which the helpers need to reach the wrapper's
    /// private fields and methods.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    readonly string dir = Path.Combine(Path.GetTempPath(), "Mapi33WrapperTests." + Guid.NewGuid().ToString("N"));
    readonly Mapi33Wrapper wrapper = new Mapi33Wrapper("Administrator", 10);
    readonly Node inbox;

    public Mapi33WrapperTests()
    {
        // Node.Directory is static, so it is set before the store is built; each test instance
        // uses its own Guid-named directory.
        Node.Directory = dir;
        var server = Node.Server(Environment.MachineName);
        // The system mailbox is created for the account set below; the listing test still expects
        // only the Alice mailbox to be enumerated.
        server.Mailbox("SystemMailbox{1}");
        inbox = server.Mailbox("Alice").Folders[0].Folder("Top of Information Store").Folder("Inbox");
        inbox.AddMessage("Hello", "First");
        inbox.AddMessage("Again", "Second").Save();
        Set(wrapper, "userSystemAccountDN", "CN=SystemMailbox{1}");
        Set(wrapper, "userSystemAccountName", "SystemMailbox{1}");
        // Runs only after both account fields are set, so the wrapper starts with that system
        // account.
        wrapper.InitializeNoCheck();
        wrapper.Logon(Environment.MachineName);
    }

    public void Dispose()
    {
        // Uninitialised before the directory is deleted, so the store files are released first.
        wrapper.Uninitialize(true);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Sets a field by name on the object's runtime type. GetField returns null for an unknown
    /// name, so a misspelt field ends in a NullReferenceException.
    /// </summary>
    static void Set(object o, string field, object value) { o.GetType().GetField(field, Fields).SetValue(o, value); }
    void SetGlobal(string field, object value)
    {
        // _g is a struct: read a copy, change the field in it, write the copy back.
        var globals = typeof(Mapi33Wrapper).GetField("_g", Fields);
        object g = globals.GetValue(wrapper);
        Set(g, field, value);
        globals.SetValue(wrapper, g);
    }
    /// <summary>
    /// Looks the method up by exact parameter types so overloads are told apart, then invokes it on
    /// the wrapper; a by-ref parameter needs MakeByRefType in types.
    /// </summary>
    object Call(string method, Type[] types, params object[] args) { return typeof(Mapi33Wrapper).GetMethod(method, Fields, null, types, null).Invoke(wrapper, args); }
    /// <summary>
    /// Single fails unless exactly one mailbox has that name.
    /// </summary>
    MAILBOX Alice { get { return wrapper.MailboxesEnumerate().Single(m => m.Name == "Alice"); } }
    FOLDER Inbox { get { return wrapper.MailboxFoldersEnumerate(Alice.ID).Folders.Single(f => f.Name == "Inbox"); } }
    /// <summary>
    /// Tests compare these subjects in order, so they rely on the store returning messages in the
    /// order they were added.
    /// </summary>
    string[] Subjects { get { return wrapper.FoldersEnumerate(Alice.ID, Inbox.ID, true).Messages.Select(m => m.Subject).ToArray(); } }

    [Fact]
    public void LogsOnAndListsMailboxesFoldersAndMessages()
    {
        Assert.True(wrapper.IsLogged);
        Assert.Equal(new[] { "Alice" }, wrapper.MailboxesEnumerate().Select(m => m.Name));
        Assert.Equal(FOLDER_TYPE.INBOX, Inbox.Type);
        Assert.Equal(new[] { "Hello", "Again" }, Subjects);
    }

    [Fact]
    public void BacksUpAFolderToAPstFileAndRestoresItsMessages()
    {
        // The steps Backup and Restore take for each folder, once the mailbox's user is found in Active Directory.
        SetGlobal("FoldersDirectory", dir + Path.DirectorySeparatorChar);
        SetGlobal("Overwrite", true);
        // FolderSaveToPst returns the path of the pst file it wrote.
        var pst = (string)Call("FolderSaveToPst", new[] { typeof(FOLDER), typeof(ENTRYID) }, Inbox, ENTRYID.Create(Alice.ID));
        Assert.True(File.Exists(pst));

        // Empties the Inbox in the store so the subjects seen after the restore can only have come
        // from the pst.
        inbox.Messages.Clear();
        inbox.Save();
        Assert.Empty(Subjects);

        // The mailbox's subtree folder is opened, the pst is loaded into it as the Inbox folder,
        // and the using block disposes the folder afterwards.
        using (var subtree = (IMAPIFolder)Call("GetStoreSubtreeFolder", new[] { typeof(ENTRYID), typeof(bool) }, ENTRYID.Create(Alice.ID), true))
            Call("FolderLoadFromPst", new[] { typeof(IMAPIFolder), typeof(string), typeof(string), typeof(bool) }, subtree, pst, "Inbox", false);
        // The restored messages are expected in their original order.
        Assert.Equal(new[] { "Hello", "Again" }, Subjects);
    }

    [Fact]
    public void BacksUpACheckedFolderThatAnEarlierBackupListedWithoutAPstFile()
    {
        // A folder left unchecked in an earlier selection backup is in the catalog without a FileName.
        SetGlobal("FoldersDirectory", dir + Path.DirectorySeparatorChar);
        // TemplatesDirectory is created under dir and given a trailing separator, like
        // FoldersDirectory.
        SetGlobal("TemplatesDirectory", Directory.CreateDirectory(Path.Combine(dir, "Templates")).FullName + Path.DirectorySeparatorChar);
        SetGlobal("Overwrite", true);
        var catalog = new XmlDocument();
        XmlNode mailbox = catalog.AppendChild(catalog.CreateElement("mailbox"));
        var known = (XmlElement)mailbox.AppendChild(catalog.CreateElement("folder"));
        // The entry carries only the ID, with no FileName attribute.
        known.SetAttribute("ID", Inbox.ID);

        // Inbox is passed by ref, hence MakeByRefType; the call is expected to add a FileName
        // attribute to the existing entry.
        Call("FolderBackupAsPst_Complete", new[] { typeof(FOLDER).MakeByRefType(), typeof(ENTRYID), typeof(XmlNode) }, Inbox, ENTRYID.Create(Alice.ID), mailbox);
        // FileName is relative to dir, the FoldersDirectory set above.
        Assert.True(File.Exists(Path.Combine(dir, known.GetAttribute("FileName"))));
    }

    [Fact]
    public void RestoresAFolderAsPstBesideAnEarlierRestore()
    {
        // The step Restore takes when the mailbox's user is not found in Active Directory: each folder becomes a pst.
        string folders = Path.Combine(dir, "Folders") + Path.DirectorySeparatorChar, target = Path.Combine(dir, "Restored");
        Directory.CreateDirectory(folders);
        Directory.CreateDirectory(target);
        // The catalog below points at this file through FileName 1.pst inside FoldersDirectory.
        File.WriteAllText(Path.Combine(folders, "1.pst"), "backup");
        // An Inbox.pst already in the target must be kept, so the restore has to pick another name
        // for the new one.
        File.WriteAllText(Path.Combine(target, "Inbox.pst"), "earlier restore");
        SetGlobal("FoldersDirectory", folders);
        var catalog = new XmlDocument();
        catalog.LoadXml("<store><mailbox Name='Alice'><folder Name='Inbox' FileName='1.pst' IsTop='False'/></mailbox></store>");
        // Each folder's pst goes to the target under the folder's Name. On a clash a counter in
        // parentheses is expected, giving Inbox (1).pst here.
        Call("RestoreMailboxToPsts", new[] { typeof(XmlDocument), typeof(string) }, catalog, target);
        Assert.Equal("earlier restore", File.ReadAllText(Path.Combine(target, "Inbox.pst")));
        Assert.Equal("backup", File.ReadAllText(Path.Combine(target, "Inbox (1).pst")));
    }
}
