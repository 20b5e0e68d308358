/*
 * Deletes DefaultFilters.xml from the given settings folder. File.Delete does nothing when the
 * file is absent but throws when the folder does not exist.
 */
using System.IO;

namespace ClientUpdater.Tasks
{
    public class DeleteDefaultFiltersTask : ITask
    {
        public string SettingsFolder { get; set; }

        public DeleteDefaultFiltersTask(string settingsFolder)
        {
            SettingsFolder = settingsFolder;
        }

        public void Execute()
        {
            File.Delete(Path.Combine(SettingsFolder, "DefaultFilters.xml"));
        }
    }
}
