/*
 * Adds to the caller's running size and count the bytes and the number of files that lie directly
 * in each store's log folder, in its system-files folder when one is set, and in its selected
 * mailbox paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarneVio.Business.ResourceModel;

namespace GarneVio.Business.Backuper.Plugins.ExchangeVss
{
    /// <summary>
    /// Size and number of the files an Exchange VSS backup of a store takes: its logs, system files and selected mailbox databases.
    /// </summary>
    public class ExchangeVssSizeCounting
    {
        public void CountExchangeSize(IEnumerable<ClientExchangeStore> stores, ref long size, ref long count)
        {
            foreach (var store in stores)
            {
                // All stores add into the same two values, so a path shared by two stores is
                // counted once for each of them.
                CountExchangeSize(store, ref size, ref count);
            }
        }

        public void CountExchangeSize(ClientExchangeStore store, ref long size, ref long count)
        {
            var data = store.Data;
            var paths = new List<string> { data.Logs.Path };
            if (data.SystemsFiles != null)
            {
                paths.Add(data.SystemsFiles.Path);
            }

            paths.AddRange(data.Mailboxes.Where(m => m.Selected).Select(m => m.Path));
            // Trailing slashes are trimmed and duplicates are dropped without regard to case, so
            // C:\Logs\ and c:\logs count once; missing folders are skipped and subfolders are
            // never read.
            foreach (var path in paths.Select(p => p.TrimEnd('\\', '/')).Distinct(StringComparer.OrdinalIgnoreCase).Where(Directory.Exists))
            {
                foreach (var file in new DirectoryInfo(path).GetFiles())
                {
                    size += file.Length;
                    count++;
                }
            }
        }
    }
}
