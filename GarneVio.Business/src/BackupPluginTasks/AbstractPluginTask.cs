/*
 * Base for the plug-in part of a scheduled task. Derived classes map string keys to their
 * resources through Set and Get with JSON payloads. They convert to and from a domain object
 * through GetPluginTaskDo and SetPluginTaskDo. The protected helpers route all JSON through
 * ObjectSerializer, so derived classes share one format.
 */
using System;
using GarneVio.DomainObjects.SchedultTasks;

namespace GarneVio.Business.BackupPluginTasks
{
    /// <summary>
    /// The plug-in part of a scheduled task: its resources and settings, read and written as JSON by property name.
    /// </summary>
    [Serializable]
    public abstract class AbstractPluginTask
    {
        public virtual string Description { get; set; }

        public virtual string PluginId { get; set; }

        public virtual string VendorName { get; set; }

        public abstract void Set(string type, string jsonObject);

        public abstract string Get(string type);

        public abstract void ClearResources();

        public abstract void Execute(string functionName, string jsonObject);

        public abstract bool HasResources();

        public abstract AbstractPluginTaskDo GetPluginTaskDo();

        public abstract void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo);

        protected string SerializeObject(object o)
        {
            return ObjectSerializer.SerializeObject(o);
        }

        protected T DeserializeObject<T>(string o)
        {
            return ObjectSerializer.DeserializeObject<T>(o);
        }
    }
}
