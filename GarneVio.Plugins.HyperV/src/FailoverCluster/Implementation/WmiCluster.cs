using System;
using System.Collections.Generic;
using System.Management;
using System.Linq;

namespace GarneVio.Plugins.HyperV.FailoverCluster.Implementation
{
    /// <summary>
    /// A class wich impements ICluster.
    /// </summary>
    public class WmiCluster : WmiResourceGroup, ICluster
    {
        internal const String GetGroupTypeMethodName = "GetGroupType";

        /// <summary>
        /// List of resource groups
        /// </summary>
        private IList<IResourceGroup> resourceGroups;

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiCluster"/> class.
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        public WmiCluster(String machineName = null)
            : base(null, null, "Cluster")
        {
            this.MachineName = machineName ?? System.Environment.MachineName;
            this.Name = this.MachineName;

            this.Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            this.managementScope = new ManagementScope(String.Format(@"\\{0}\root\MSCluster", this.MachineName));
            this.managementScope.Connect();

            var path = new ManagementPath("MSCluster_Cluster");

            using (ManagementClass managementClass = new ManagementClass(this.managementScope, path, null))
            using (ManagementObjectCollection instances = managementClass.GetInstances())
            {
                this.LoadProperties(instances.Cast<ManagementObject>().FirstOrDefault());
                this.Name = this.Properties[NamePropertyName] as String;
            }
        }

        /// <summary>
        /// Gets the name of the machine.
        /// </summary>
        /// <value>
        /// The name of the machine.
        /// </value>
        public String MachineName { get; private set; }

        #region ICluster Members

        /// <summary>
        /// Gets the cluster resource groups.
        /// </summary>
        /// <value>
        /// The resource groups.
        /// </value>
        public IList<IResourceGroup> ResourceGroups
        {
            get
            {
                if (this.resourceGroups == null)
                {
                    this.resourceGroups = new List<IResourceGroup>();

                    var path = new ManagementPath("MSCluster_ResourceGroup");

                    using (ManagementClass managementClass = new ManagementClass(this.ManagementScope, path, null))
                    {
                        managementClass.Get();

                        using (ManagementObjectCollection instances = managementClass.GetInstances())
                        foreach (ManagementObject managementObject in instances)
                        {
                            managementObject.Get();
                            var groupType = (ResourceGroupType)Convert.ToInt32(managementObject.InvokeMethod(GetGroupTypeMethodName, new Object[0]));

                            if (groupType == ResourceGroupType.VirtualMachine)
                            {
                                this.resourceGroups.Add(new WmiVirtualMachine(this.ManagementScope, managementObject));
                            }
                            else
                            {
                                this.resourceGroups.Add(new WmiResourceGroup(this.ManagementScope, managementObject));
                            }
                        }
                    }
                }

                return this.resourceGroups;
            }
        }
        #endregion

        /// <summary>
        /// Resets underlying management object.
        /// </summary>
        public override void Reset()
        {
            foreach (IResourceGroup resourceGroup in this.ResourceGroups)
            {
                resourceGroup.Reset();
            }

            base.Reset();
            this.resourceGroups = null;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return String.Format("Cluster: {0}", this.MachineName);
        }
    }
}
