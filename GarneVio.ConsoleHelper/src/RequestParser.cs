/*
 * Turns console arguments into a task type and parameter objects for each command. The constructor
 * clones the arguments, reads the task from the first one, and consumes the shared /LOGIN, /PASS,
 * /SERVER and /KEY switches. Each consumed switch and its value are overwritten with empty strings
 * in the copy. Later GetSpecial*Params calls consume their own switches the same way, so whatever
 * stays non-empty is read as a path or file argument. Call order therefore matters: switches must
 * be consumed before the remaining arguments are read as paths.
 */
using System;
using System.Collections;
using GarneVio.ConsoleHelper.Commands;
using GarneVio.ConsoleHelper.Commands.Backup;
using GarneVio.ConsoleHelper.Commands.Delete;
using GarneVio.ConsoleHelper.Commands.Dir;
using GarneVio.ConsoleHelper.Commands.Login;
using GarneVio.ConsoleHelper.Commands.Register;
using GarneVio.ConsoleHelper.Commands.Restore;
using GarneVio.ConsoleHelper.Commands.Signin;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper
{
    public class RequestParser
    {
        /// <summary>
        /// Maps upper-case command words to task types; lookups upper-case the first argument, so
        /// command words are case-insensitive.
        /// </summary>
        private Hashtable taskHash;
        /// <summary>
        /// Private copy of the arguments that parsing changes by blanking the entries it has
        /// consumed.
        /// </summary>
        private string[] args;

        private void BaseParse()
        {
            Task = GetRequestType();
            
            Login = GetParamValue("/LOGIN");
            Password = GetParamValue("/PASS");
            Server = GetParamValue("/SERVER");

            EncryptionKey = GetParamValue("/KEY");
        }

        private const int TaskTypePosition = 0;

        public RequestParser(string[] arguments)
        {
            taskHash = new Hashtable();
            taskHash.Add("BACKUP", TaskType.Backup);
            taskHash.Add("RESTORE", TaskType.Restore);
            taskHash.Add("DIR", TaskType.Dir);
            taskHash.Add("DELETE", TaskType.Delete);
            taskHash.Add("PING", TaskType.Ping);
            taskHash.Add("/?", TaskType.Help);
            taskHash.Add("/HELP", TaskType.Help);
            taskHash.Add("REGISTER", TaskType.Register);
            taskHash.Add("SIGNIN", TaskType.Signin);
            args = (string[])arguments.Clone();
            // BaseParse runs here so the shared switches are already blanked before any
            // command-specific method looks for trailing paths.
            BaseParse();
        }

        #region Special params

        public  DirParameters GetSpecialDirParams()
        {
            ShowType showMode = ShowType.BrowseLong;

            // /L is checked after /S, so when both are given the long view wins; long is also the
            // default.
            if (IsParamExists("/S"))
            {
                showMode = ShowType.BrowseShort;
                ClearParam("/S", false);
            }

            if (IsParamExists("/L"))
            {
                showMode = ShowType.BrowseLong;
                ClearParam("/L", false);
            }

            // The view and depth switches are blanked before the last argument is inspected, so a
            // trailing /S or /R is not taken for the remote path.
            int browseDepth = GetBrowseDepth();
            string remotePath = string.Empty;
            if (IsLastParameterPath())
            {
                remotePath = args[args.Length - 1];
            }

            return new DirParameters(browseDepth, showMode, remotePath);
        }

        public LoginParameters GetSpecialLoginParams()
        {
            return new LoginParameters(Login, Password, Server);
        }

        public BackupParameters GetSpecialBackupParams()
        {           
            string taskName = GetParamValue("/TASK");
            string uid = GetParamValue("/UID");
            return new BackupParameters(taskName, EncryptionKey, uid);
        }

        public RegisterParameters GetSpecialRegisterParams()
        {
            string keyReminder = GetParamValue("/KEYREMINDER");

            return new RegisterParameters(Login, Password, Server, EncryptionKey, keyReminder);
        }

        private SigninParameters GetSpecialSigninParams()
        {
            return new SigninParameters(Login, Password, Server, EncryptionKey);
        }

        public CommandParameters GetCommandParams(TaskType type)
        {
            CommandParameters cmdParams = null;
         
            // Task types without a case here, such as Ping and Help, get null.
            switch (type)
            {
                case TaskType.Backup:
                    cmdParams = GetSpecialBackupParams();
                    break;
                case TaskType.Delete:
                    cmdParams = GetSpecialDeleteParams();
                    break;
                case TaskType.Dir:
                    cmdParams = GetSpecialDirParams();
                    break;
                case TaskType.Restore:
                    cmdParams = GetSpecialRestoreParams();
                    break;
                case TaskType.Register:
                    cmdParams = GetSpecialRegisterParams();
                    break;
                case TaskType.Signin:
                    cmdParams = GetSpecialSigninParams();
                    break;
            }
            
            return cmdParams;
        }

        public RestoreParameters GetSpecialRestoreParams()
        {
            string destination = string.Empty;
            // /DEST is consumed before the file list is built, so neither it nor its value is read
            // as a file to restore.
            if (IsParamExists("/DEST"))
            {
                destination =  GetParamValue("/DEST");
            }

            ArrayList inputFiles = GetInputFilesInformation(VersionType.Last);
            return new RestoreParameters(inputFiles, destination, EncryptionKey);
        }

        public DeleteParameters GetSpecialDeleteParams()
        {
            ArrayList inputFiles = GetInputFilesInformation(VersionType.All);
            
            return new DeleteParameters(inputFiles);

        }

        #endregion

        public string Login { get; private set; }

        public string Password { get; private set; }

        public string Server { get; private set; }

        public string EncryptionKey { get; private set; }

        public TaskType Task { get; private set; }

        public bool IsRequiredParamsPresent
        {
            get
            {
                bool baseParams = Helper.IsContainsData(Login) 
                    && Helper.IsContainsData(Password) && Helper.IsContainsData(Server) && Task != TaskType.Unknown;
                
                // Dir command execute w/o the encryption key;
                // Ping command execute w/o the encryption key;
                if (Task != TaskType.Dir && Task != TaskType.Ping)
                {
                    baseParams &= Helper.IsContainsData(EncryptionKey);
                }
                
                return baseParams;
            }
        }

        /// <summary>
        /// Only tests for presence, ignoring case; it does not blank the argument, so the caller
        /// must consume it afterwards.
        /// </summary>
        private bool IsParamExists(string paramName)
        {
            bool isFound = false;
            paramName = paramName.ToUpper();

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToUpper() == paramName)
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }

        /// <summary>
        /// Blanks the first match, ignoring case, and with isPaired also the value that follows it;
        /// later matches stay untouched.
        /// </summary>
        private void ClearParam(string param, bool isPaired)
        {
            param = param.ToUpper();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToUpper() == param)
                {
                    args[i] = string.Empty;
                    if ((isPaired) && (i + 1 < args.Length))
                    {
                        args[i + 1] = string.Empty;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike the methods above, this does not upper-case the name, so callers must pass it in
        /// upper case. The first match and its value are blanked and the value is returned. A
        /// switch in the last position has no value, so null is returned and the switch stays in
        /// place.
        /// </summary>
        private string GetParamValue(string paramName)
        {
            string paramValue = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToUpper() == paramName)
                {
                    if (i + 1 >= args.Length)
                    {
                        break;
                    }
                    paramValue = args[i+1];
                    args[i+1] = string.Empty;
                    args[i] = string.Empty;
                    break;
                }
            }
            return paramValue;
        }

        private TaskType GetRequestType()
        {
            TaskType type;
            // Only the first argument names the task; an empty argument list or an unknown word
            // throws CommandNotSpecifiedException.
            if (args.Length > 0 && taskHash.ContainsKey(args[TaskTypePosition].ToUpper()))
            {
               type = (TaskType)taskHash[args[TaskTypePosition].ToUpper()];
            }
            else
            {
                throw new CommandNotSpecifiedException();
            }
            return type;
        }

        /// <summary>
        /// Any argument starting with /R sets the depth: /R alone means Int32.MaxValue, /R:3 means
        /// 3, and with no /R the default stays 1. Every such argument is blanked, and a later one
        /// overrides an earlier one.
        /// </summary>
        private int GetBrowseDepth()
        {
            int depth = 1;

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToUpper().IndexOf("/R") == 0)
                {
                    // By default use infinite depth
                    depth = Int32.MaxValue;
                    string[] parts = args[i].Split(':');
                    if (parts.Length == 2)
                    {
                       depth = Int32.Parse(parts[1]);
                    }
                    args[i] = string.Empty;

                }
            }
            return depth;
        }

        /// <summary>
        /// Treats a non-blank last entry as the path; a blank means no path was given or the last
        /// entry was consumed as a switch value.
        /// </summary>
        private bool IsLastParameterPath()
        {
            return (args[args.Length - 1] != string.Empty);
        }

        /// <summary>
        /// Items start after the last blanked argument, scanning from index 1. For DELETE, blank,
        /// blank, PC\a.txt, PC\b.txt the separator is 2 and both paths are taken. With no blanks,
        /// every argument after the command word is an item.
        /// </summary>
        private ArrayList GetItemsFromCommandLine(VersionType type, int versionNumber)
        {
            ArrayList files = new ArrayList();
            int separator = 0;
            for (int i = 1; i < this.args.Length; i++)
            {
                if (args[i].Length == 0)
                {
                    separator = i;
                }
            }
            for (int i = separator + 1; i < this.args.Length; i++)
            {
                files.Add(new FileVersionParameters(args[i], type, versionNumber));
            }
            return files;
        }

        private ArrayList GetInputFilesInformation(VersionType defaultValue)
        {
            ArrayList files = new ArrayList();          
            // An /INPUT file replaces the command-line list entirely, and /VERSION is not read in
            // that case.
            if (IsParamExists("/INPUT"))
            {
                FileParser parser = new FileParser();
                files = parser.GetItemsFromFile(GetParamValue("/INPUT"));
            }
            else
            {
                // Without /VERSION, every item gets the caller's default type and number 0.
                // /VERSION is consumed before the items are collected, so it is not taken as a
                // path.
                int versionNumber = 0;
                VersionType versionType = defaultValue;
                string version = GetParamValue("/VERSION");             
                if (Helper.IsContainsData(version))
                {
                    Helper.GetVersion(version, out versionType, out versionNumber);
                }

                files = GetItemsFromCommandLine(versionType, versionNumber);
            }
            return files;
        }
    }
}
