using System;
using System.Collections.Generic;
using System.Management;

namespace GarneVio.Plugins.HyperV.FailoverCluster.Implementation
{
    /// <summary>
    /// A class wich implements IResourceGroup
    /// </summary>
    public class WmiResourceGroup : WmiResource, IResourceGroup
    {
        /// <summary>
        /// List of resources
        /// </summary>
        private IList<IResource> resources;

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiResourceGroup"/> class.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="object">The object.</param>
        /// <param name="parentType">Type of the parent.</param>
        protected internal WmiResourceGroup(ManagementScope scope, ManagementObject @object, String parentType = "ResourceGroup")
            : base(scope, @object)
        {
            this.ParentType = parentType;
        }

        /// <summary>
        /// Gets or sets the type of the parent.
        /// </summary>
        /// <value>
        /// The type of the parent.
        /// </value>
        protected String ParentType { get; set; }

        /// <summary>
        /// Loads the resources.
        /// </summary>
        /// <param name="parentType">Type of the parent.</param>
        protected void LoadResources(String parentType)
        {
            using (ManagementObjectCollection resourceObjects = this.GetResourceCollection(parentType))
            foreach (ManagementObject resourceObject in resourceObjects)
            {
                String path = resourceObject[PartComponentPropertyName].ToString().Split(new[] { '=' }, 2)[1];
                String resourceName = path.Trim(' ', '\"');

                SelectQuery resourceQuery = new SelectQuery("MSCluster_Resource", String.Format("Name='{0}'", resourceName.Replace("'", "\\'")));
                using (ManagementObjectSearcher resourceSearcher = new ManagementObjectSearcher(this.ManagementScope, resourceQuery))
                using (ManagementObjectCollection resourceCollection = resourceSearcher.Get())

                foreach (ManagementObject resourceItem in resourceCollection)
                {
                    this.resources.Add(new WmiResource(this.ManagementScope, resourceItem));
                }
            }
        }

        /// <summary>
        /// Loads the properties.
        /// </summary>
        /// <param name="parentType">Type of the parent.</param>
        protected void LoadProperties(String parentType)
        {
            using (ManagementObject groupObject = new ManagementObject(this.ManagementScope, new ManagementPath(string.Format("MSCluster_{0}.Name=\"{1}\"", parentType, this.Name)), null))
            {
                this.LoadCollection(groupObject.Properties, out this.properties);
                this.LoadCollection(groupObject.SystemProperties, out this.systemProperties);
                this.LoadCollection(groupObject.Qualifiers, out this.qualifiers);
            }
        }

        /// <summary>
        /// Loads the properties.
        /// </summary>
        /// <param name="object">The object.</param>
        protected void LoadProperties(ManagementObject @object)
        {
            LoadCollection(@object.Properties, out this.properties);
            LoadCollection(@object.SystemProperties, out this.systemProperties);
            LoadCollection(@object.Qualifiers, out this.qualifiers);
        }

        /// <summary>
        /// Gets the resource collection.
        /// </summary>
        /// <param name="parentType">Type of the parent.</param>
        /// <returns></returns>
        protected ManagementObjectCollection GetResourceCollection(String parentType)
        {
            SelectQuery query = new SelectQuery(
                string.Format("MSCluster_{0}ToResource", parentType),
                string.Format("GroupComponent='MSCluster_{0}.Name=\"{1}\"'", parentType, this.Name));

            using (var objectSearcher = new ManagementObjectSearcher(this.ManagementScope, query))
            {
                return objectSearcher.Get();
            }
        }

        #region IResourceGroup Members

        /// <summary>
        /// Gets the resources of the group.
        /// </summary>
        public virtual IList<IResource> Resources
        {
            get
            {
                if (this.resources == null)
                {
                    this.resources = new List<IResource>();
                    this.LoadResources(this.ParentType);
                }

                return this.resources;
            }
        }

        /// <summary>
        /// Gets the resource properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public override IDictionary<string, object> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    this.LoadProperties(this.ParentType);
                }

                return this.properties;
            }
        }

        /// <summary>
        /// Gets the resource system properties.
        /// </summary>
        /// <value>
        /// The system properties.
        /// </value>
        public override IDictionary<string, object> SystemProperties
        {
            get
            {
                if (this.systemProperties == null)
                {
                    this.LoadProperties(this.ParentType);
                }

                return this.systemProperties;
            }
        }

        /// <summary>
        /// Gets the resource private properties (usually contains id or path).
        /// </summary>
        /// <value>
        /// The private properties.
        /// </value>
        public override IDictionary<string, object> PrivateProperties
        {
            get
            {
                if (this.privateProperties == null)
                {
                    this.privateProperties = new Dictionary<String, Object>();
                }

                return this.privateProperties;
            }
        }

        /// <summary>
        /// Gets the resource qualifiers.
        /// </summary>
        /// <value>
        /// The qualifiers.
        /// </value>
        public override IDictionary<string, object> Qualifiers
        {
            get
            {
                if (this.qualifiers == null)
                {
                    this.LoadProperties(this.ParentType);
                }

                return this.qualifiers;
            }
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
            return "ResourceGroup: " + this.Name;
        }
    }
}
