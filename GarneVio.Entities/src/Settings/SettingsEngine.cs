/*
 * Holds one lazily created settings object per engine type and drives its loading and saving.
 * Subclasses decide how the object is built through CreateInstance. The settings type must declare
 * parameterless non-public Load and Save instance methods, which are invoked by reflection.
 * Settings loads the object on first access, Save is skipped when read-only, and UseDefault makes
 * Load succeed without touching the object.
 */
using System;
using System.Reflection;

using GarneVio.KnownObjects.Framework;

namespace GarneVio.Entities.Settings
{
    public abstract class SettingsEngine<TSettingsEngineType, TSettingsType> : Singleton<TSettingsEngineType>, ISettingsEngine<TSettingsType>
          where TSettingsEngineType : class
          where TSettingsType : class, new()
    {
        // instance that stores settings
        protected TSettingsType settingsInstance;

        /// <summary>
        /// Optional; when it is null, the subclasses' CreateInstance falls back to a parameterless
        /// constructor.
        /// </summary>
        protected SettingLocationProviderHandler settingsLocation;

        protected bool isLoaded = false;

        protected abstract TSettingsType CreateInstance();

        protected SettingsEngine()
            : base()
        {
            IsReadOnly = false;
        }

        public TSettingsType Settings
        {
            get
            {
                // Only a null instance triggers Load. With UseDefault set, Load leaves the
                // instance null, so this getter then returns null.
                if (settingsInstance == null)
                {
                    Load();
                }

                return settingsInstance;
            }
        }

        public SettingLocationProviderHandler SettingsLocation
        {
            get
            {
                return settingsLocation;
            }

            set
            {
                settingsLocation = value;
            }
        }

        public void Load()
        {
            if (UseDefault)
            {
                isLoaded = true;
                return;
            }

            if (settingsInstance == null)
            {
                settingsInstance = CreateInstance();
            }

            // Runs even when the instance was just created, so a freshly constructed object is
            // still loaded.
            GetMethod("Load").Invoke(settingsInstance, new object[] { });
            isLoaded = true;
        }

        public bool IsReadOnly { get; set; }

        public bool UseDefault { get; set; }

        public void Save()
        {
            if (IsReadOnly)
            {
                return;
            }

            if (settingsInstance == null)
            {
                settingsInstance = CreateInstance();
            }

            GetMethod("Save").Invoke(settingsInstance, new object[] { });
        }

        /// <summary>
        /// Unlike Load, this ignores UseDefault. A newly created instance is only constructed and
        /// not loaded, while an existing one is reloaded.
        /// </summary>
        public void Reset()
        {
            if (settingsInstance == null)
            {
                settingsInstance = CreateInstance();
            }
            else
            {
                GetMethod("Load").Invoke(settingsInstance, new object[] { });
            }

            isLoaded = true;
        }

        public bool IsLoaded { get { return isLoaded; } }

        /// <summary>
        /// Looks up a non-public, parameterless instance method on the settings type. It throws
        /// NotSupportedException when the method is missing, so a settings class without Load or
        /// Save fails on the first call that needs it.
        /// </summary>
        private MethodInfo GetMethod(string methodName)
        {
            MethodInfo method = typeof(TSettingsType)
                .GetMethod(
                    methodName,
                    BindingFlags.Instance | BindingFlags.NonPublic,
                    Type.DefaultBinder,
                    Type.EmptyTypes,
                    null);

            if (method == null)
            {
                throw new NotSupportedException(String.Format("Class has not non-public method with name \"{0}\"", methodName));
            }

            return method;
        }
    }
}
