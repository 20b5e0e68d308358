using System.IO;
using GarneVio.Plugins.Common.Interfaces;

namespace GarneVio.Business.Backuper.BackupEntities
{
    /// <summary>
    /// A file whose data a plug-in supplies: where it stands locally, the prefix of its server path and its content.
    /// </summary>
    public class PluginData
    {
        public PluginData(IPluginData data)
        {
            Data = data;
        }

        public IPluginData Data { get; private set; }

        public string PluginPrefix { get { return Data.PluginPrefix; } }

        public string LocalPath { get { return Data.LocalPath; } }

        public Stream GetDataInputStream()
        {
            return Data.GetDataInputStream();
        }
    }
}
