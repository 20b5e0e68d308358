/*
 * Plugin task that keeps its settings in a CommonPluginTaskDo data object. The Description,
 * PluginId and VendorName properties read and write that object. System-state resources arrive as
 * JSON through Set, build up in its PluginResourcesScope.StoreItems list, and leave again as one
 * serialized list through Get. ClearResources and HasResources work on the same list.
 * SetPluginTaskDo can swap in another data object, after which every property and resource call
 * uses the new one.
 */
using System;
using GarneVio.DomainObjects.SchedultTasks;
using Newtonsoft.Json;

namespace GarneVio.Business.BackupPluginTasks.SystemState
{
    /// <summary>
    /// Common plugin
    /// Generate general plugin-attributes
    /// </summary>
    [Serializable()]
    public class CommonPluginTask : AbstractPluginTask
    {
        #region Overrides of AbstractPluginTask

        public CommonPluginTask()
        {
            // Created here so the forwarding properties and resource methods have an object to
            // work on from the start.
            CommonPluginTaskDo = new CommonPluginTaskDo();
        }

        public override sealed string Description
        {
            get { return CommonPluginTaskDo.Description; }
            set { CommonPluginTaskDo.Description = value; }
        }

        public override sealed string PluginId
        {
            get { return CommonPluginTaskDo.PluginId; }
            set { CommonPluginTaskDo.PluginId = value; }
        }

        public override sealed string VendorName
        {
            get { return CommonPluginTaskDo.VendorName; }
            set { CommonPluginTaskDo.VendorName = value; }
        }

        public CommonPluginTaskDo CommonPluginTaskDo { get; set; }

        public override void Set(string type, string jsonObject)
        {
            switch (type)
            {
                case "Systemstates":
                    // Each call appends one deserialized resource, so repeated calls with the same
                    // JSON add duplicates; any other type string is ignored.
                    CommonPluginTaskDo.PluginResourcesScope.StoreItems.Add(DeserializeObject<DomainObjects.Plugins.PluginResourceDo>(jsonObject));
                    break;
            }
        }

        public override string Get(string type)
        {
            switch (type)
            {
                case "Systemstates":
                    // Returns the whole list as one serialized value; any type other than
                    // "Systemstates" falls through to null.
                    return SerializeObject(CommonPluginTaskDo.PluginResourcesScope.StoreItems);
            }

            return null;
        }

        public override void ClearResources()
        {
            CommonPluginTaskDo.PluginResourcesScope.StoreItems.Clear();
        }

        public override void Execute(string functionName, string jsonObject)
        {
        }

        public override bool HasResources()
        {
            return CommonPluginTaskDo.PluginResourcesScope.StoreItems.Count > 0;
        }

        public override AbstractPluginTaskDo GetPluginTaskDo()
        {
            return CommonPluginTaskDo;
        }

        public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
        {
            // A null or differently typed object fails the is-check, so the current data object is
            // kept.
            if (pluginTaskDo is CommonPluginTaskDo)
                CommonPluginTaskDo = (CommonPluginTaskDo)pluginTaskDo;

        }

        #endregion
    }
}
