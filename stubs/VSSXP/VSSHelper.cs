// Stand-in for GarneVio.VSSXP.VSSHelper, the native helper over Windows' Volume Shadow Copy service and its Microsoft
// Exchange Writer. The Exchange store is a folder (EXCHANGE_STANDIN_STORE, else ExchangeStore beside this assembly):
// each subfolder is a storage group holding its logs (*.log) and checkpoint (*.chk), each *.edb in it a database.
// A volume is a path's first three characters, as "C:\" is on Windows; a shadow copy is the live volume itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GarneVio.VSSXP
{
    public class VSSHelper
    {
        public const string ExchangeWriter = "Microsoft Exchange Writer";
        public string[] writers = new string[0], shadow_volumes = new string[0];
        public string[] exch_comp_caption, exch_comp_name, exch_comp_fullpath, exch_comp_logicpath, exch_comp_affected_volumes, exch_comp_affected_paths;
        public int n_exch_components;
        private readonly List<string> volumes = new List<string>();
        private int current = -1;

        public static string StoreFolder
        {
            get { return Environment.GetEnvironmentVariable("EXCHANGE_STANDIN_STORE") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExchangeStore"); }
        }

        public static string VolumeOf(string path) { return path.Substring(0, Math.Min(3, path.Length)); }

        public uint AddVolume(string volume) { if (!volumes.Contains(volume)) volumes.Add(volume); return 0; }
        public uint CreateVssVolume() { current = 0; return 0; }
        public int CreateVSSCopy(string volume, ref int index, ref string vssVolume) { index = 1; vssVolume = volume; return 0; }
        public bool GetCurrentVolume(ref string orginalVolume, ref string vssVolume)
        {
            if (current < 0 || current >= volumes.Count) return false;
            orginalVolume = vssVolume = volumes[current];
            return true;
        }
        public bool NextVolume() { return ++current < volumes.Count; }
        /// <summary>
        /// Releasing does nothing and reports success, since no shadow copy was ever made.
        /// </summary>
        public int ReleaseVSSCopy(int index) { return 0; }
        public int ReleaseVSSCopy(int index, bool success) { return 0; }
        public uint ReleaseVssVolume(bool success) { return 0; }
        public void Reset() { volumes.Clear(); current = -1; }

        public int QueryWriters(ref int writerCount)
        {
            var componentRows = new List<string[]>(); // caption, name, logical path, folder
            string root = StoreFolder, logical = @"Microsoft Exchange Server\Microsoft Information Store\" + Environment.MachineName;
            if (Directory.Exists(root))
                foreach (string group in Directory.GetDirectories(root).OrderBy(d => d))
                {
                    string name = Path.GetFileName(group);
                    componentRows.Add(new[] { name, name, logical, group });
                    foreach (string edb in Directory.GetFiles(group, "*.edb").OrderBy(f => f))
                        componentRows.Add(new[] { Path.GetFileNameWithoutExtension(edb), Path.GetFileNameWithoutExtension(edb), logical + @"\" + name, group });
                }
            writers = componentRows.Count > 0 ? new[] { ExchangeWriter } : new string[0];
            writerCount = writers.Length;
            n_exch_components = componentRows.Count;
            exch_comp_caption = componentRows.Select(x => x[0]).ToArray();
            exch_comp_name = componentRows.Select(x => x[1]).ToArray();
            exch_comp_logicpath = componentRows.Select(x => x[2]).ToArray();
            exch_comp_fullpath = componentRows.Select(x => x[2] + @"\" + x[1]).ToArray();
            exch_comp_affected_paths = componentRows.Select(x => x[3]).ToArray();
            exch_comp_affected_volumes = componentRows.Select(x => VolumeOf(x[3])).ToArray();
            return 0;
        }

        public uint CreateVssExchangeCopy(string volume, ref int index, ref string vssVolume, int backupType, string backupComponentsXml, string writerMetadataXml)
        {
            int writerCount = 0;
            QueryWriters(ref writerCount);
            if (writerCount == 0) return 0x800423F3; // VSS_E_WRITER_NOT_RESPONDING
            AddVolume(volume);
            index = 1;
            vssVolume = volume;
            shadow_volumes = volumes.ToArray();
            var components = exch_comp_fullpath.Select((p, i) => new XElement("Component", new XAttribute("logicalPath", exch_comp_logicpath[i]),
                new XAttribute("name", exch_comp_name[i]), new XAttribute("caption", exch_comp_caption[i]), new XAttribute("path", exch_comp_affected_paths[i])));
            new XElement("BackupComponents", new XAttribute("backupType", backupType), new XElement("Writer", new XAttribute("name", ExchangeWriter), components)).Save(backupComponentsXml);
            new XElement("WriterMetadata", new XAttribute("name", ExchangeWriter), components).Save(writerMetadataXml);
            return 0;
        }

        public uint VssExchangeRestore(ref int index, string backupComponentsXml, string writerMetadataXml, string volume)
        {
            index = 1;
            // Only checks that both XML files exist; nothing is restored and no writer takes part.
            return File.Exists(backupComponentsXml) && File.Exists(writerMetadataXml) ? 0 : 0x80042302; // VSS_E_OBJECT_NOT_FOUND
        }

        public uint VssExchangePostRestore(int index) { return 0; }
    }
}
