/*
 * Stores the backup command's task name, encryption key and optional uid in the keyed parameter
 * store and checks them before execution. Validate requires a task name and a key. Only when a uid
 * is given does it limit that uid to a fixed character set.
 */
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper.Commands.Backup
{
    public class BackupParameters : CommandParameters, IVerifier
    {
        public BackupParameters(string taskName, string key, string uid)
        {
            this[BackupConstants.TaskName] = taskName;
            this[BackupConstants.Key] = key;
            this[BackupConstants.Uid] = uid;
        }

        public string TaskName
        {
            get
            {
                return (this[BackupConstants.TaskName] as string);
            }
        }

        public string Key
        {
            get
            {
                return (this[BackupConstants.Key] as string);
            }
        }

        public string Uid
        {
            get
            {
                return (this[BackupConstants.Uid] as string);
            }
        }


        /// <summary>
        /// Accepts only ASCII letters, digits, underscore and hyphen, stopping at the first other
        /// character: job_01-A passes, while job 1 fails at the space. An empty string would pass,
        /// but Validate calls this only when the uid has data.
        /// </summary>
        private bool IsUidGood(string uid)
        {
            bool isGood = true;
            foreach (char symbol in uid)
            {
                bool isCurrentSymbolGood = ( symbol >= 'A' && symbol <= 'Z' ) ||
                                           ( symbol >= 'a' && symbol <= 'z' ) ||
                                           ( symbol >= '0' && symbol <= '9' ) ||
                                           ( symbol == '_' || symbol == '-' );
                if ( ! isCurrentSymbolGood )
                {
                    isGood = false;
                    break;
                }
            }
            return isGood;
        }

        public void Validate()
        {
            if (!Helper.IsContainsData(TaskName))
            {
                // The exception carries the command-line switch name, so the user sees which
                // argument is missing.
                throw new VerifyException("/TASK");
            }
            if (!Helper.IsContainsData(Key))
            {
                throw new VerifyException("/KEY");
            }
            if (Helper.IsContainsData(Uid) && !IsUidGood(Uid))
            {
                throw new WrongUidException(Uid);
            }
        }
    }
}
