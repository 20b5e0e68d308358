/*
 * Classifies a server path as a file, folder or computer by querying the remote service.
 * GetItemType tries the checks in that order and the first match wins, so a path that qualifies as
 * both a file and a folder is reported as a file. When none match it throws PathNotFoundException,
 * which the overload taking suppresException can turn into Unknown.
 */
using System;
using System.ServiceProcess;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.ConsoleHelper.Exceptions;

namespace GarneVio.ConsoleHelper
{
    public class ServerHelper
    {
        private static bool IsFolder(string s)
        {
            RemoteMap folder;
            try
            {
                ServerFolder remoteFolder = new ServerFolder(s);
                // The folder lookup gets the full path with its first computer-name-length
                // characters removed, plus the computer name. Any exception, including one from a
                // path shorter than the name, counts as not a folder.
                string remotePath = remoteFolder.FullPath.Substring(remoteFolder.ComputerName.Length);
                folder = Service.Communication.RetryProcessHelper.GetFolderObject(remotePath, remoteFolder.ComputerName);
            }
            catch (Exception)
			{
				folder = null;
			}
			return (folder != null);
        }
            
        /// <summary>
        /// Splits on the platform directory separator, a backslash on Windows. PC\Docs\a.txt gives
        /// computer PC, path Docs and file a.txt, while PC\a\b\c.txt gives path a\b. Fewer than
        /// three parts leaves all three outputs empty.
        /// </summary>
        private static void ParsePath(string source, out string computer, out string path, out string file)
        {
            string[] parts = source.Split(System.IO.Path.DirectorySeparatorChar);
            if (parts.Length < 3)
            {
                computer = path = file = string.Empty;
                return;
            }

            file = parts[parts.Length - 1];
            computer = parts[0];
            parts[0] = string.Empty;
            parts[parts.Length - 1] = string.Empty;

            path = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), parts, 1, parts.Length - 2);
        }

        private static bool IsFile(string name)
        {
            string computer;
            string path;
            string file;
            FileVersion[] versions = null;
            ParsePath(name, out computer, out path, out file);
            if (file != string.Empty)
            {
                FileInformation remoteFileInfo = new FileInformation();
                remoteFileInfo.Name = file;
                remoteFileInfo.Path = path;
                try
                {
                    versions = Service.Communication.RetryProcessHelper.GetFileObject(remoteFileInfo, computer);
                }
                catch (Exception)
                {
                }
            }
            // Lookup failures are swallowed; only a non-empty version array counts as a file.
            return (versions != null) && (versions.Length > 0);
        }

        /// <summary>
        /// Compares, ignoring case, against every computer name the service returns; exceptions
        /// from that call are not caught here.
        /// </summary>
        private static bool IsComputer(string name)
        {
            bool isFound = false;
            name = name.ToUpper();
            string[] computers = Service.Communication.CommunicationService.Service.GetComputerNames();
            
            foreach (string item in computers)
            {
                if (item.ToUpper() == name)
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }


        public static ServerItemType GetItemType(string path, bool suppresException)
        {
            ServerItemType type = ServerItemType.Unknown;
            try
            {
                type = GetItemType(path);
            }
            catch (System.Exception)
            {
                if (!suppresException)
                {
                    throw;
                }
            }

            return type;
        }
        public static ServerItemType GetItemType(string path)
        {
            ServerItemType type = ServerItemType.Unknown;
            if (IsFile(path))
            {
                type = ServerItemType.File;
            }
            else if (IsFolder(path))
            {
                type = ServerItemType.Folder;
            }
            else if (IsComputer(path))
            {
                type = ServerItemType.Computer;
            }
            
            if (ServerItemType.Unknown == type)
            {
                throw new PathNotFoundException(path);
            }
            return type;
        }
    }
}
