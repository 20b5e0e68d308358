using System.IO;

namespace ClientUpdater.Tasks
{
    public class DeleteDefaultFiltersTask : ITask
    {
        public string ApplicationFolder { get; set; }

        public DeleteDefaultFiltersTask(string applicationFolder)
        {
            ApplicationFolder = applicationFolder;
        }

        public void Execute()
        {
            File.Delete(Path.Combine(ApplicationFolder, "DefaultFilters.xml"));
        }
    }
}
