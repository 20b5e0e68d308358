using System.Collections.Generic;
using GarneVio.Plugins.ExchangeVss;
using GarneVio.Plugins.ExchangeServer;
using GarneVio.Plugins.MAPI;
using GarneVio.Plugins.SystemState;
using GarneVio.Client.Shared.SystemCore.Enums;
using GarneVio.Client.Shared.SystemCore.Win32;

namespace GarneVio.Business.Common
{
    /// <summary>
    /// Provides access to the plugins objects
    /// </summary>
    public class PluginConstants
    {
        // Exchange2007VSSPlugin var
        public static ExchangeVssBackend ExchangeVssBackend;
        
        // ExchangeServerPlugin variables
        public static int [] ExchImgIndexes;
        public static ExchangeServerBackend ExchServBackend;
        public static ExchangeServerConfig ExchServConf;

        // MapiPlugin var
        public static MAPIBackend MapiBackend;
        public static int[] MAPIImgIndexes;
        public static int[] MAPIImgIndexesForRestore;
        public static int[] OutlookImgIndexes;
        public static bool restoreImagesSet;

        // SqlServerPlugin
        public static int [] SQLServerImgIndexes;

        // SystemStatePlugin
        public static int[] SysStateImgIndexes;

        // SysStatePlugin
        public static SystemStateBackend SystemStateBackend;
        public static SystemStateConfig SystemStateConf;

        public static Dictionary<string, SqlServerPlugin> SqlServerPluginList { get; set; } 


        public static bool SupportVssSystemState
        {
            get
            {
                OSVersion osVersion = Win32Helper.GetOSVersion();
                return osVersion == OSVersion.WinVista || osVersion == OSVersion.Win2008 ||
                       osVersion == OSVersion.Win7 || osVersion == OSVersion.Win2008R2 ||
                       osVersion == OSVersion.Win8 || osVersion == OSVersion.Win2012 ||
                       osVersion == OSVersion.Win8Dot1 || osVersion == OSVersion.Win2012R2;
            }
        }
    }
}
