/*
 * Serializable record of a file's name, a backed-up flag, an id and a size, shown by its name in
 * ToString.
 */
using System;
using System.ComponentModel;

namespace GarneVio.Business.Backuper.Plugins.ExchangeVss
{
    [Serializable]
    public class BackupedVssExchangeFile
    {
        public string FileName;

        public bool  Backuped;

        public long FileId;

        [DefaultValue(long.MinValue)]
        public long  Size;

        public override string ToString()
        {
            return FileName;
        }
    }
}
