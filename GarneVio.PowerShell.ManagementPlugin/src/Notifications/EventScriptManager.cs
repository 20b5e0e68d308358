using System.Collections.Generic;
using System.Linq;

namespace GarneVio.PowerShell.ManagementPlugin.Notifications
{
    using KnownObjects.Framework;
    using System;
    using System.IO;
    using System.Text;

    internal class EventScriptManager : Singleton<EventScriptManager>
    {
        private const string ScriptsFolderPath = "Scripts";
        private const string ScriptExtension = ".ps1";

        private string scriptsFolder;

        #region Constructors

        private EventScriptManager()
        {
            scriptsFolder = Path.Combine(Singleton<PowerShellPlugin>.Instance.ServiceHelper.ServiceSettingsFolder, ScriptsFolderPath);
            if (!Directory.Exists(scriptsFolder))
            {
                Directory.CreateDirectory(scriptsFolder);
            }
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Sets the script for the specified event ID.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <param name="script">The script.</param>
        /// <exception cref="System.ArgumentException">Script argument is empty.</exception>
        public void SetScript(int eventId, string script)
        {
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new ArgumentException("Script argument is empty!");
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(scriptsFolder, eventId + ScriptExtension), false, Encoding.UTF8))
            {
                sw.Write(script);
            }
        }

        /// <summary>
        /// Gets the script for the specified event id.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns>
        /// Returns the script or empty string if none is found.
        /// </returns>
        public string GetScript(int eventId)
        {
            string script = string.Empty;
            string filePath = BuildScriptPath(eventId);
            if (File.Exists(filePath))
            {
                using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
                {
                    script = reader.ReadToEnd();
                }
            }

            return script;
        }

        /// <summary>
        /// Gets all scripts from all events.
        /// </summary>
        /// <returns>
        /// A dictionary holding all the scripts for every event registered.
        /// </returns>
        public Dictionary<int, string> GetAllScripts()
        {
            Dictionary<int, string> eventScripts = new Dictionary<int, string>();
            var scriptFiles = Directory.EnumerateFiles(scriptsFolder, "*" + ScriptExtension);
            int eventId;
            foreach (var scriptFile in scriptFiles)
            {
                if (int.TryParse(Path.GetFileNameWithoutExtension(scriptFile), out eventId))
                {
                    try
                    {
                        eventScripts.Add(eventId, File.ReadAllText(scriptFile));
                    }
                    catch (Exception ex)
                    {
                        eventScripts.Add(eventId, ex.Message);
                        Singleton<PowerShellPlugin>.Instance.ServiceHelper.Diagnostics.Log(Diagnostics.Interfaces.DiagnosticLevel.Error, "Error reading script file " + scriptFile + " Error message: " + ex.Message);
                    }
                }
            }

            return eventScripts;
        }

        /// <summary>
        /// Removes the script associated with the specified event ID.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns>
        /// True if the script was found and removed. Or false if no script was found.
        /// </returns>
        public bool RemoveScript(int eventId)
        {
            string scriptPath = BuildScriptPath(eventId);
            if (File.Exists(scriptPath))
            {
                File.Delete(scriptPath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes all scripts from all event IDs.
        /// </summary>
        /// <param name="stopOnError">if set to <c>true</c> stops the script removal when an error occurs.</param>
        public bool RemoveAllScripts(bool stopOnError = false)
        {
            bool hasScripts = false;
            var errors = new List<Exception>(0);
            var scriptFiles = Directory.EnumerateFiles(scriptsFolder, "*" + ScriptExtension);
            if(scriptFiles.Any())
            {
                hasScripts = true;
                int eventId;
                foreach (var scriptFile in scriptFiles)
                {
                    if (int.TryParse(Path.GetFileNameWithoutExtension(scriptFile), out eventId))
                    {
                        try
                        {
                            File.Delete(scriptFile);
                        }
                        catch (Exception ex)
                        {
                            if (stopOnError)
                            {
                                throw;
                            }

                            errors.Add(ex);
                        }
                    }
                }
            }

            if (errors.Count > 0)
            {
                throw new AggregateException(errors);
            }

            return hasScripts;
        }

        /// <summary>
        /// Gets the script file for the specified event ID.
        /// </summary>
        /// <param name="eventId">The event ID.</param>
        internal string GetScriptFileForEvent(int eventId)
        {
            string scriptPath = BuildScriptPath(eventId);
            if (!File.Exists(scriptPath))
            {
                return string.Empty;
            }

            return scriptPath;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds the script path for the specified event ID.
        /// </summary>
        /// <param name="eventId">The event identifier.</param>
        /// <returns>The full script path for the specified event.</returns>
        private string BuildScriptPath(int eventId)
        {
            return Path.Combine(scriptsFolder, eventId.ToString() + ScriptExtension);
        }

        #endregion Private methods
    }
}
