using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GarneVio.Resources
{
    /// <summary>
    /// Provides access to predefined string resources that can be localized.
    /// </summary>
    public sealed class ResourceManager
    {
        #region Fields
        /// <summary>
        /// The resource library name.
        /// </summary>
        internal const string ResourceLibraryName = "Resources.dll";
        // A singleton instance of this type.
        static ResourceManager instance;

        // The resource set used as the core data store of the application.
        private readonly System.Resources.ResourceSet resourceSet;

        // The assembly which contains this type.
        private static Assembly executingAssembly = Assembly.GetExecutingAssembly();
        #endregion

        #region Properties
        /// <summary>
        /// Gets the singleton instance of the resource manager.
        /// </summary>
        public static ResourceManager Instance
        {
            get
            {
                System.IO.DirectoryInfo applicationFolder = new FileInfo(executingAssembly.Location).Directory;
                DirectoryInfo parentFolder = System.IO.Directory.GetParent(applicationFolder.FullName);
                string parentFolderPath = parentFolder.FullName;
                string resourceLibraryPath = System.IO.Path.Combine(parentFolderPath, ResourceLibraryName);

                if (instance == null && System.IO.File.Exists(resourceLibraryPath))
                    instance = new ResourceManager(resourceLibraryPath);
                return instance;
            }
        }
        #endregion

        #region Constructor
        private ResourceManager(string resourceAssemblyFullPath)
        {
            System.Reflection.AssemblyName.GetAssemblyName(resourceAssemblyFullPath);
            Assembly resourceAssembly = Assembly.LoadFrom(resourceAssemblyFullPath);
            IList<string> names = resourceAssembly.GetManifestResourceNames();
            if (names.Count == 1 && names[0].Equals("Resources.resources", StringComparison.OrdinalIgnoreCase))
            {
                Stream resourceStream = resourceAssembly.GetManifestResourceStream(names[0]);
                if (resourceStream != null) resourceSet = new System.Resources.ResourceSet(resourceStream);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Finds the specified resource by its key.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns></returns>
        internal object FindResourceByKey(string key)
        {
            try
            {
                return resourceSet.GetObject(key);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the object which is referenced by the specified resource key.
        /// </summary>
        /// <param name="key">The resource key.</param>
        internal object GetResource(string key)
        {
            return FindResourceByKey(key);
        }

        /// <summary>
        /// Gets the string value of the resource defined by its identifier.
        /// </summary>
        /// <param name="resourceName">
        /// A string, the identifier of the resource.
        /// </param>
        /// <returns>
        /// A string value with the specified identifier. If the identifier
        /// is not found it returns an empty string.
        /// </returns>
        internal string GetResourceString(string resourceName)
        {
            string resourceString = string.Empty;
            object resource = GetResource(resourceName);
            if (resource != null) resourceString = resource.ToString();
            return resourceString;
        }

        /// <summary>
        /// Gets the string value of the resource defined by its identifier 
        /// or empty string if none is found.
        /// </summary>
        /// <param name="resourceName">
        /// A string, the identifier of the resource.
        /// </param>
        /// <returns>
        /// A string resource dependant on the current culture with the identifier
        /// <paramref name="resourceName"/> if the string is found, otherwise
        /// it returns the empty string.
        /// </returns>
        internal string GetResourceStringOrEmpty(string resourceName)
        {
            object resourceValue = GetResource(resourceName);
            if (resourceValue == null)
                return string.Empty;

            return resourceValue.ToString();
        }
        #endregion
    }
}
