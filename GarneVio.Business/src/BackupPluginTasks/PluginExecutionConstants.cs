/*
 * String names of the actions that the plugin tasks' Execute methods switch on.
 */
namespace GarneVio.Business.BackupPluginTasks
{
    public class PluginExecutionConstants
    {
        public const string ResetVssName = "ResetVssName";

        public const string ResetUsnJournal = "ResetUsnJournal";

        public const string ChangeDriveLetter = "ChangeDriveLetter";

        public const string ClearVssMapping = "ClearVssMapping";
    }
}
