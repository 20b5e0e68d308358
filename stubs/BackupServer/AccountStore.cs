/*
 * Stand-in for the backup server's storage: users in <data>/users.txt, and for each account an
 * account.xml (key, computers, folders, file versions) with the uploaded blocks beside it under
 * blocks/<file id>/<block number>. E-mails are recorded as files under <data>/mail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Stubs.BackupServer
{
    [DataContract]
    public class StoredVersion
    {
        [DataMember] public FileVersion Version { get; set; }
        [DataMember] public string Computer { get; set; }
        [DataMember] public FileVersionType Type { get; set; }
        [DataMember] public int Retention { get; set; }
        [DataMember] public DateTime BackupDate { get; set; }
        [DataMember] public List<long> Blocks { get; set; } = new List<long>();
    }

    [DataContract]
    public class Account
    {
        [DataMember] public string KeyQuestion { get; set; }
        [DataMember] public byte[] KeyHash { get; set; }
        [DataMember] public ClientLanguageType Language { get; set; }
        [DataMember] public long LastId { get; set; }
        [DataMember] public List<string> Computers { get; set; } = new List<string>();
        [DataMember] public List<string> Folders { get; set; } = new List<string>();
        [DataMember] public List<StoredVersion> Versions { get; set; } = new List<StoredVersion>();

        public string Folder { get; set; }
    }

    public class AccountStore
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Account));
        private readonly object sync = new object();

        public AccountStore(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; private set; }

        private string UsersFile
        {
            get { return Path.Combine(Folder, "users.txt"); }
        }

        /// <summary>The users.txt fields of a user: name, password and, if given, e-mail.</summary>
        public string[] FindUser(string userName)
        {
            lock (sync)
                return ReadUsers().FirstOrDefault(u => u[0] == userName);
        }

        public void AddUser(string[] user)
        {
            lock (sync)
                WriteUsers(ReadUsers().Where(u => u[0] != user[0]).Concat(new[] { user }));
        }

        private IEnumerable<string[]> ReadUsers()
        {
            return File.Exists(UsersFile)
                ? File.ReadAllLines(UsersFile).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(u => u.Length >= 2).ToList()
                : new List<string[]>();
        }

        private void WriteUsers(IEnumerable<string[]> users)
        {
            File.WriteAllLines(UsersFile, users.Select(u => string.Join(" ", u)).ToArray());
        }

        /// <summary>Runs an action on a user's account under the store lock and saves the account afterwards.</summary>
        public T Use<T>(string userName, Func<Account, T> action)
        {
            lock (sync)
            {
                string folder = Path.Combine(Folder, userName), file = Path.Combine(folder, "account.xml");
                Directory.CreateDirectory(folder);
                Account account;
                if (File.Exists(file))
                    using (var stream = File.OpenRead(file))
                        account = (Account)Serializer.ReadObject(stream);
                else
                    account = new Account();
                account.Folder = folder;
                var result = action(account);
                using (var stream = File.Create(file))
                    Serializer.WriteObject(stream, account);
                return result;
            }
        }

        public void Use(string userName, Action<Account> action)
        {
            Use(userName, a => { action(a); return 0; });
        }

        public void ChangePassword(string userName, string password)
        {
            lock (sync)
                WriteUsers(ReadUsers().Select(u => u[0] == userName ? new[] { u[0], password }.Concat(u.Skip(2)).ToArray() : u));
        }

        /// <summary>
        /// The message is written to a file under mail and never sent, where the real backup server
        /// mails it.
        /// </summary>
        public void RecordMail(string to, string subject, string body)
        {
            lock (sync)
            {
                var folder = Path.Combine(Folder, "mail");
                Directory.CreateDirectory(folder);
                var name = string.Format("{0:yyyyMMddHHmmssfff}-{1}.txt", DateTime.Now, Guid.NewGuid().ToString("N").Substring(0, 6));
                File.WriteAllText(Path.Combine(folder, name), string.Format("To: {0}\nSubject: {1}\n\n{2}\n", to, subject, body));
            }
        }
    }
}
