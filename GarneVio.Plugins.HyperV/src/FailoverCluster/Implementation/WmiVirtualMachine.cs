using System;
using System.Management;
using System.Linq;

namespace GarneVio.Plugins.HyperV.FailoverCluster.Implementation
{
    /// <summary>
    /// WmiVirtualMachine
    /// </summary>
    public class WmiVirtualMachine : WmiResourceGroup, IVirtualMachine
    {
        /// <summary>
        /// The id property name
        /// </summary>
        private const String IdPropertyName = "VmID";

        /// <summary>
        /// The store root path property name
        /// </summary>
        private const String StoreRootPathPropertyName = "VmStoreRootPath";

        /// <summary>
        /// The owner node property name
        /// </summary>
        private const String OwnerNodePropertyName = "OwnerNode";

        /// <summary>
        /// The default type value
        /// </summary>
        private const String DefaultTypeValue = "Virtual Machine";

        /// <summary>
        /// The configuration type value
        /// </summary>
        private const String ConfigurationTypeValue = "Virtual Machine Configuration";

        /// <summary>
        /// Bring online method name
        /// </summary>
        private const String BringOnlineMethodName = "BringOnline";

        /// <summary>
        /// Take offline method name
        /// </summary>
        private const String TakeOfflineMethodName = "TakeOffline";

        /// <summary>
        /// Move to new node method name
        /// </summary>
        private const String MoveToNewNodeMethodName = "MoveToNewNode";

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiVirtualMachine"/> class.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="object">The object.</param>
        protected internal WmiVirtualMachine(ManagementScope scope, ManagementObject @object)
            : base(scope, @object, "ResourceGroup")
        {
        }

        #region IVirtualMachine Members

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public ResourceState State
        {
            get
            {
                var resourceState = ResourceState.StateUnknown;

                var resource = this.Resources.FirstOrDefault(item => item.Properties[TypePropertyName].ToString().Equals(DefaultTypeValue));

                if (resource != null && resource.Properties.ContainsKey(StatePropertyName))
                {
                    Enum.TryParse(resource.Properties[StatePropertyName].ToString(), true, out resourceState);
                }

                return resourceState;
            }
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public Guid Id
        {
            get
            {
                var id = Guid.Empty;

                var resource = this.Resources.FirstOrDefault(item => item.Properties[TypePropertyName].ToString().Equals(DefaultTypeValue));

                if (resource != null && resource.PrivateProperties.ContainsKey(IdPropertyName))
                {
                    Guid.TryParse(resource.PrivateProperties[IdPropertyName].ToString(), out id);
                }

                return id;
            }
        }

        /// <summary>
        /// Gets the store root path.
        /// </summary>
        /// <value>
        /// The store root path.
        /// </value>
        public String StoreRootPath
        {
            get
            {
                String storeRootPath = null;

                var resource = this.Resources.FirstOrDefault(item => item.Properties[TypePropertyName].ToString().Equals(ConfigurationTypeValue));

                if (resource != null && resource.PrivateProperties.ContainsKey(StoreRootPathPropertyName))
                {
                    storeRootPath = resource.PrivateProperties[StoreRootPathPropertyName].ToString();
                }

                return storeRootPath;
            }
        }

        /// <summary>
        /// Gets the owner node.
        /// </summary>
        /// <value>
        /// The owner node.
        /// </value>
        public String OwnerNode
        {
            get
            {
                String ownerNode = null;

                var resource = this.Resources.FirstOrDefault(item => item.Properties[TypePropertyName].ToString().Equals(ConfigurationTypeValue));

                if (resource != null && resource.Properties.ContainsKey(OwnerNodePropertyName))
                {
                    ownerNode = resource.Properties[OwnerNodePropertyName].ToString();
                }

                return ownerNode;
            }
        }


        /// <summary>
        /// Brings the online.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        public Boolean BringOnline(Int32 timeout = 60)
        {
            var result = true;

            try
            {
                this.ManagementObject.InvokeMethod(BringOnlineMethodName, new Object[] { timeout });
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Takes the offline.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns></returns>
        public Boolean TakeOffline(Int32 timeout = 60)
        {
            var result = true;

            try
            {
                this.ManagementObject.InvokeMethod(TakeOfflineMethodName, new Object[] { timeout });
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Moves to new node.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="timeout">The timeout.</param>
        public void MoveToNewNode(String nodeName, Int32 timeout = 60)
        {
            this.ManagementObject.InvokeMethod(MoveToNewNodeMethodName, new Object[] { nodeName, timeout });
        }
        #endregion

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return "VirtualMachine: " + this.Name;
        }
    }
}
