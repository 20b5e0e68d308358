/*
 * Builds a throwaway store on disk and marks it as present for the process and the machine. The
 * constructor creates a storage group folder that holds a 100000-byte zero-filled database, an
 * older log generation, the current log and a checkpoint. It then points EXCHANGE_STANDIN_STORE at
 * the Store folder and creates the VersionKey registry key. Dispose undoes all three.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace GarneVio.Plugins.Legacy.Tests
{
    /// <summary>An Exchange 2007 store of the stand-ins: a storage group folder with a database, logs and checkpoint.</summary>
    public sealed class StandInStore : IDisposable
    {
        public const string VersionKey = @"SOFTWARE\Microsoft\Exchange\v8.0";
        /// <summary>
        /// The temp folder is named exs plus the first 8 hex digits of a new GUID, so separate
        /// instances get separate folders.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "exs" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public string Group { get { return Path.Combine(Root, "Store", "First Storage Group"); } }

        public StandInStore()
        {
            Directory.CreateDirectory(Group);
            File.WriteAllBytes(Path.Combine(Group, "Mailbox Database.edb"), new byte[100000]);
            File.WriteAllText(Path.Combine(Group, "E0000000001.log"), "old generation");
            File.WriteAllText(Path.Combine(Group, "E00.log"), "current generation");
            File.WriteAllText(Path.Combine(Group, "E00.chk"), "checkpoint");
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_STORE", Path.Combine(Root, "Store"));
            Registry.LocalMachine.CreateSubKey(VersionKey).Close();
        }

        public void Dispose()
        {
            // Passing false makes a missing key no error, so Dispose still completes if the key is
            // already gone.
            Registry.LocalMachine.DeleteSubKeyTree(VersionKey, false);
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_STORE", null);
            Directory.Delete(Root, true);
        }
    }
}
