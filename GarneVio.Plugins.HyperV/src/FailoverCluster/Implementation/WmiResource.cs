using System;
using System.Collections.Generic;
using System.Management;

namespace GarneVio.Plugins.HyperV.FailoverCluster.Implementation
{
    /// <summary>
    /// A class witch impements IResource
    /// </summary>
    public class WmiResource : IResource
    {
        internal const String NamePropertyName = "Name";
        internal const String PrivatePropertiesPropertyName = "PrivateProperties";
        internal const String PartComponentPropertyName = "PartComponent";
        internal const String StatePropertyName = "State";
        internal const String TypePropertyName = "Type";
        internal const String VmIdPropertyName = "VmID";

        /// <summary>
        /// The management scope
        /// </summary>
        protected ManagementScope managementScope;

        /// <summary>
        /// The management object
        /// </summary>
        protected ManagementObject managementObject;

        /// <summary>
        /// The properties
        /// </summary>
        protected IDictionary<String, Object> properties;

        /// <summary>
        /// The system properties
        /// </summary>
        protected IDictionary<String, Object> systemProperties;

        /// <summary>
        /// The private properties
        /// </summary>
        protected IDictionary<String, Object> privateProperties;

        /// <summary>
        /// The qualifiers
        /// </summary>
        protected IDictionary<String, Object> qualifiers;

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiResource"/> class.
        /// </summary>
        /// <param name="scope">The scope.</param>
        /// <param name="object">The object.</param>
        protected internal WmiResource(ManagementScope scope, ManagementObject @object)
        {
            this.managementScope = scope;
            this.managementObject = @object;

            if (@object != null)
            {
                this.Name = @object[NamePropertyName].ToString();
            }
        }

        /// <summary>
        /// Gets the management scope.
        /// </summary>
        /// <value>
        /// The management scope.
        /// </value>
        protected virtual ManagementScope ManagementScope
        {
            get
            {
                return this.managementScope;
            }
        }

        /// <summary>
        /// Gets the management object.
        /// </summary>
        /// <value>
        /// The management object.
        /// </value>
        protected virtual ManagementObject ManagementObject
        {
            get
            {
                return this.managementObject;
            }
        }

        /// <summary>
        /// Loads the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="dataContainer">The data container.</param>
        protected internal void LoadCollection(PropertyDataCollection collection, out IDictionary<String, object> dataContainer)
        {
            dataContainer = new Dictionary<String, object>();

            foreach (PropertyData propertyData in collection)
            {
                dataContainer.Add(propertyData.Name, propertyData.Value);
            }
        }

        /// <summary>
        /// Loads the collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        /// <param name="dataContainer">The data container.</param>
        protected internal void LoadCollection(QualifierDataCollection collection, out IDictionary<String, object> dataContainer)
        {
            dataContainer = new Dictionary<String, object>();

            foreach (QualifierData qualifierData in collection)
            {
                dataContainer.Add(qualifierData.Name, qualifierData.Value);
            }
        }

        #region IResource Members

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public String Name { get; protected set; }

        /// <summary>
        /// Gets the resource properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public virtual IDictionary<String, Object> Properties
        {
            get
            {
                if (this.properties == null)
                {
                    LoadCollection(this.ManagementObject.Properties, out this.properties);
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
        public virtual IDictionary<String, Object> SystemProperties
        {
            get
            {
                if (this.systemProperties == null)
                {
                    LoadCollection(this.ManagementObject.SystemProperties, out this.systemProperties);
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
        public virtual IDictionary<String, Object> PrivateProperties
        {
            get
            {
                if (this.privateProperties == null)
                {
                    LoadCollection(((ManagementBaseObject)(this.ManagementObject[PrivatePropertiesPropertyName])).Properties, out this.privateProperties);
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
        public virtual IDictionary<String, Object> Qualifiers
        {
            get
            {
                if (this.qualifiers == null)
                {
                    LoadCollection(this.ManagementObject.Qualifiers, out this.qualifiers);
                }

                return this.qualifiers;
            }
        }

        /// <summary>
        /// Gets the resource property value.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public Object GetPropertyValue(String propertyName)
        {
            return this.ManagementObject.GetPropertyValue(propertyName);
        }

        /// <summary>
        /// Resets underlying management object.
        /// </summary>
        public virtual void Reset()
        {
            this.properties = null;
            this.systemProperties = null;
            this.privateProperties = null;
            this.qualifiers = null;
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
            return "Resource: " + this.Name;
        }
    }
}
