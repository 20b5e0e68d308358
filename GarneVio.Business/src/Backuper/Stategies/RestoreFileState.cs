/*
 * Carries one file version and its secret key to a download thread. It also derives from the
 * version's server path whether the version belongs to a SQL Server plugin resource.
 */
using System;
using GarneVio.Business.Common;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Logging;

namespace GarneVio.Business.Backuper.Stategies
{
    // Container for File and SecretKey for sending to download thread
    public class RestoreFileState
    {
        public FileVersion FileVersion { get; set; }

        public byte[] SecretKey { get; set; }

        /// <summary>
        /// Reads the second backslash-separated segment of FileVersion.Path. "\MS SQL
        /// Server\db.bak" splits into "", "MS SQL Server", "db.bak" and yields Sql; any other
        /// segment, or a path without a backslash, yields Unknown. A failure such as a null
        /// FileVersion is logged as a warning and also yields Unknown.
        /// </summary>
        public PluginType PluginType
        {
            get
            {
                var type = PluginType.Unknown;
                try
                {
                    var path = this.FileVersion.Path.Split('\\');
                    var pluginType = string.Empty;
                    if (path.Length > 1)
                    {
                        pluginType = path[1];
                    }

                    switch (pluginType)
                    {
                        case "MS SQL Server":
                            type = PluginType.Sql;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    EventLogWriter.WriteWarning(
                        string.Format("Failed to get resource type {0}", this.FileVersion.Path), ex, KnownObjects.LogAction.Restore, KnownObjects.LogType.Restore);
                }
                return type;
            }
        }

        /// <summary>
        /// Not derived from PluginType; both constructors start it at false and callers set it.
        /// </summary>
        public bool IsPlugin { get; set; }

        public RestoreFileState()
        {
            this.IsPlugin = false;
            // empty constructor for administrator "Version History" forms
        }

        public RestoreFileState(FileVersion fileVersion, byte[] secretKey)
        {
            this.IsPlugin = false;
            this.FileVersion = fileVersion;
            this.SecretKey = secretKey;
        }
    }

}
