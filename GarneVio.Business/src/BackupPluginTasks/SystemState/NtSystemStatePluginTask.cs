/*
 * Plug-in task for system state backups. It keeps the selected system state names in a
 * ClientSystemstates list beside a domain object. Description, PluginId and VendorName read and
 * write the domain object directly. The name list is copied into the object on each
 * GetPluginTaskDo and rebuilt from it on SetPluginTaskDo. Set and Get use the key NtSystemstates;
 * other keys are ignored or return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Business.ResourceModel;
using GarneVio.DomainObjects.SchedultTasks;
using Newtonsoft.Json;

namespace GarneVio.Business.BackupPluginTasks.SystemState
{
    /// <summary>
    /// Systemstate is the system state of the computer.
    /// </summary>
    [Serializable()]
    public class NtSystemStatePluginTask : AbstractPluginTask
    {
        #region Fields

        /// <summary>
        /// Its description fields are always current, but its NtSystemStates list matches
        /// Systemstates only right after a get or set of NtSystemStatePluginTaskDo.
        /// </summary>
        private DomainObjects.SchedultTasks.NtSystemStatePluginTaskDo ntSystemStatePluginTaskDo;

        #endregion

        #region Overrides of AbstractPluginTask

        public NtSystemStatePluginTask()
        {
            Systemstates = new ClientSystemstates();
            ntSystemStatePluginTaskDo = new NtSystemStatePluginTaskDo();
        }

        public override sealed string Description
        {
            get { return ntSystemStatePluginTaskDo.Description; }
            set { ntSystemStatePluginTaskDo.Description = value; }
        }

        public override sealed string PluginId
        {
            get { return ntSystemStatePluginTaskDo.PluginId; }
            set { ntSystemStatePluginTaskDo.PluginId = value; }
        }

        public override sealed string VendorName
        {
            get { return ntSystemStatePluginTaskDo.VendorName; }
            set { ntSystemStatePluginTaskDo.VendorName = value; }
        }

        protected NtSystemStatePluginTaskDo NtSystemStatePluginTaskDo
        {
            get
            {
                // The old list is cleared, then replaced by a new one built by calling
                // GetResourceDo on each entry of Systemstates. A caller still holding the earlier
                // list sees it empty.
                ntSystemStatePluginTaskDo.NtSystemStates.Clear();
                ntSystemStatePluginTaskDo.NtSystemStates = new List<DomainObjects.Resources.ResourceDo>(from t in Systemstates
                                                                                                            select t.GetResourceDo());
                return ntSystemStatePluginTaskDo;
            }
            set
            {
                // Adopts the given object, then rebuilds Systemstates from the Name of each of its
                // resources. Only the names carry over.
                ntSystemStatePluginTaskDo = value;
                Systemstates.Clear();
                Systemstates.AddRange((from file in ntSystemStatePluginTaskDo.NtSystemStates
                                       select new ClientSystemstate(file.Name)).ToList());
            }
        }

        public ClientSystemstates Systemstates { get; set; }

        public override void Set(string type, string jsonObject)
        {
            switch (type)
            {
                case "NtSystemstates":
                    // The payload is one JSON string, which is deserialized and appended.
                    // Duplicates are not checked.
                    Systemstates.Add(DeserializeObject<string>(jsonObject));
                    break;
            }
        }

        public override string Get(string type)
        {
            switch (type)
            {
                case "NtSystemstates":
                    return SerializeObject(Systemstates);
            }

            return null;
        }

        public override void ClearResources()
        {
            Systemstates.Clear();
        }

        public override void Execute(string functionName, string jsonObject)
        {
        }

        public override bool HasResources()
        {
            return Systemstates.Count > 0;
        }

        public override AbstractPluginTaskDo GetPluginTaskDo()
        {
            return NtSystemStatePluginTaskDo;
        }

        public override void SetPluginTaskDo(AbstractPluginTaskDo pluginTaskDo)
        {
            // An object of any other type is ignored and the current state is kept.
            if (pluginTaskDo is NtSystemStatePluginTaskDo)
                NtSystemStatePluginTaskDo = (NtSystemStatePluginTaskDo)pluginTaskDo;
        }

        #endregion
    }
}
