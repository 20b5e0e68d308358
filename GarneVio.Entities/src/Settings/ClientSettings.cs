/*
 * Client settings stored in ClientSettings.xml through the BaseSettings storage attributes,
 * alongside values taken at run time from the command line. The settings-folder constructor
 * records the machine name, points FilePathProvider at the folder and parses command-line flags.
 * Load then pushes the stored Language into ResourceStrings so that text lookups follow it. Save
 * writes through the base class and then reloads and rewrites the same XML file.
 */
namespace GarneVio.Entities.Settings
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using GarneVio.Client.Shared.Generic;
    using GarneVio.Client.Shared.IO;
    using GarneVio.Reflection.Facade;
    using GarneVio.Reflection.Serialization;
    using GarneVio.Reflection.Serialization.Specific;
    using GarneVio.Reflection.Settings;
    using GarneVio.Resources;

    [XmlClassStorage("ClientSettings.xml", "GarneVio/Settings", RelativePerProject = false)]
    [ClassStorage(ReflectingMembers.Public | ReflectingMembers.Fields, Placement = StoragePlacement.FileSystem)]
    [ClassReflectable(ReflectingMembers.Public | ReflectingMembers.Fields)]
    public class ClientSettings : BaseSettings
    {
        /// <summary>
        /// Arguments are upper-cased and matched as whole entries, so "/update" counts but
        /// "/UPDATE:1" does not; the trace flags carry no leading slash.
        /// </summary>
        private const string CommandLineArgUpdate = "/UPDATE";
        private const string CommandLineArgRestart = "/RESTART";
        private const string CommandLineArgTraceAll = "TRACEALL";

        private const string CommandLineArgTraceObjects = "TRACEOBJECTS";

        public bool ShowAcountTooSmallWarning = true;

        public bool MinimizeToTray;
        public bool MinimizeToTrayOnStart;
        public bool ShowHiddenFiles;
        public string Language;

        [MemberStorage(false)]
        public readonly string ComputerName;

        [MemberStorage(false)]
        public bool UpdateInCommandLine;

        [MemberStorage(false)]
        public bool RestartInCommandLine;

        [MemberStorage(false)]
        private TraceModes traceMode;

        [MemberStorage(false)]
        public bool LanguageChanged;

        [MemberStorage(false)]
        private IList<string> cmdArgs = new List<string>();

        [MemberStorage(false)]
        private bool launchOnStartup;
        
        public ClientSettings()
            : base("GarneVio.Entities.Settings.ClientSettings") 
        {
            // Only this constructor defaults the language to EN; the settings-folder constructor
            // leaves Language unset until Load fills it.
            ResourceStrings.Language = "EN";
            Language = "EN";
        }

        public ClientSettings(string settingsFolder)
            : base("GarneVio.Entities.Settings.ClientSettings")
        {
            ComputerName = System.Environment.MachineName;
            
            // Save reads FilePathProvider.ClientSettingsFilePath, so the provider has to be
            // initialised with the folder first.
            FilePathProvider.Init(settingsFolder);

            AnalyzeCommandLine();
        }

        public bool LaunchOnStartup
        {
            get
            {
                return this.launchOnStartup;
            }

            set
            {
                if (this.launchOnStartup != value)
                {
                    this.launchOnStartup = value;
                }
            }
        }

        [MemberStorage(false)]
        public TraceModes TraceMode
        {
            get
            {
                return traceMode;
            }
        }

        [MemberStorage(false)]
        public CultureInfo CultureInfo
        {
            get
            {
                // Builds a new CultureInfo on each read, from the name that ClientCulture maps
                // Language to.
                return new CultureInfo(GarneVio.Resources.ClientCulture.GetCultureInfo(Language));
            }
        }

        protected override void Load()
        {
            base.Load();
            ResourceStrings.Language = this.Language;
        }

        protected override void Save()
        {
            base.Save();

            var xmlDocument = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities; the file saved by
            // base.Save is then written back as parsed.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(FilePathProvider.ClientSettingsFilePath);
            xmlDocument.Save(FilePathProvider.ClientSettingsFilePath);
        }

        private void AnalyzeCommandLine()
        {
            // GetCommandLineArgs includes the executable path as its first entry, which is
            // upper-cased and stored along with the rest.
            foreach (string str in System.Environment.GetCommandLineArgs())
            {
                this.cmdArgs.Add(str.ToUpper());
            }

            UpdateInCommandLine = this.IsCommandLineArg(CommandLineArgUpdate);
            RestartInCommandLine = this.IsCommandLineArg(CommandLineArgRestart);
            // TRACEALL wins when both trace flags are given; with neither, tracing stays off.
            if (this.IsCommandLineArg(CommandLineArgTraceAll))
            {
                traceMode = TraceModes.OneFile;
            }
            else if (this.IsCommandLineArg(CommandLineArgTraceObjects))
            {
                traceMode = TraceModes.FilePerObject;
            }
            else
            {
                traceMode = TraceModes.None;
            }
        }

        private bool IsCommandLineArg(string argument)
        {
            return this.cmdArgs.IndexOf(argument) >= 0;
        }
    }
}
