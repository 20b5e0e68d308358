/*
 * Class attribute naming where in the registry an object is persisted: a root hive picked from an
 * enum and a path joined from RootPath and ProjectPath. The static helpers look up the attribute
 * on an instance's type and return null when it is absent. RegistrySerializer uses their results
 * to open or create the key.
 */
using System;
using Microsoft.Win32;

namespace GarneVio.Reflection.Serialization.Specific
{
    /// <summary>
    /// Determines the way of serialization for a class specifing in which root registry key the object will be placed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class RegistryStorageAttribute : Attribute
    {
        #region Defaults

        /// <summary>
        /// Used when no rootPath argument is given; LocalMachine is the default hive.
        /// </summary>
        public const string DefaultRootPath = @"Software\GarneVio";
        public const RootRegistryKey DefaultRootKey = RootRegistryKey.LocalMachine;

        #endregion

        #region Fields
        private readonly RootRegistryKey rootKey = DefaultRootKey;
        public readonly string RootPath = DefaultRootPath;
        public readonly string ProjectPath;
        #endregion
        
        #region Properties
        public string StoragePath
        {
            get
            {
                // Joined with a backslash; for example, RootPath "Software\App" and ProjectPath
                // "Editor" give "Software\App\Editor".
                return this.RootPath + @"\" + this.ProjectPath;
            }
        }
        public RegistryKey RootKey
        {
            get
            {
                // Maps the enum to the static hive keys; LocalMachine and any value not listed
                // take the default branch.
                switch (this.rootKey)
                {
                    case RootRegistryKey.ClassesRoot:
                        return Registry.ClassesRoot;
                    case RootRegistryKey.CurrentConfig:
                        return Registry.CurrentConfig;
                    case RootRegistryKey.CurrentUser:
                        return Registry.CurrentUser;
                    case RootRegistryKey.DynData:
                        return Registry.DynData;
                    case RootRegistryKey.PerformanceData:
                        return Registry.PerformanceData;
                    case RootRegistryKey.Users:
                        return Registry.Users;
                    default:
                        return Registry.LocalMachine;
                }
            }
        }
        #endregion

        public RegistryStorageAttribute(string projectPath)
        {
            this.ProjectPath = projectPath;
        }

        public RegistryStorageAttribute(string projectPath, string rootPath) : this(projectPath)
        {
            this.RootPath = rootPath;
        }

        /// <summary>
        /// Each constructor chains to the shorter one, so the fields left unset keep their
        /// defaults.
        /// </summary>
        public RegistryStorageAttribute(string projectPath, string rootPath, RootRegistryKey rootKey) : this(projectPath, rootPath)
        {
            this.rootKey = rootKey;
        }

        /// <summary>
        /// Checks only attributes declared on the runtime type itself, not on base classes;
        /// instance is dereferenced, so it must not be null.
        /// </summary>
        public static RegistryStorageAttribute GetRegistryStorageAttribute(object instance)
        {
            var xAttributes = instance.GetType().GetCustomAttributes(typeof(RegistryStorageAttribute), false);
            if (xAttributes.Length > 0)
                return xAttributes[0] as RegistryStorageAttribute;

            return null;
        }

        public static Microsoft.Win32.RegistryKey GetObjectStorageKey(object instance)
        {
            RegistryStorageAttribute xAttribute = GetRegistryStorageAttribute(instance);
            if (xAttribute == null)
                return null;

            return xAttribute.RootKey;
        }

        public static string GetObjectStoragePath(object instance)
        {
            RegistryStorageAttribute xAttribute = GetRegistryStorageAttribute(instance);
            if (xAttribute != null)
                return xAttribute.StoragePath;

            return null;
        }
    }
}
