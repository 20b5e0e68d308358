/*
 * Works out where a server file is restored on disk under a chosen root directory. FullPath keeps
 * the file's own path when it already starts with the root, compared case-insensitively, and
 * otherwise places it below the root.
 */
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.Backuper.BackupEntities;
using GarneVio.Business.ResourceModel;
using GarneVio.DomainObjects;

namespace GarneVio.Business.Backuper
{
    public class BatchRestoreFileInfo
    {
        public BatchRestoreFileInfo(ServerFile serverFile, CustomDirectoryInfo rootDir)
        {
            ServerFile = serverFile;
            RootDir = rootDir;
        }

        public ServerFile ServerFile { get; private set; }

        public CustomDirectoryInfo RootDir { get; private set; }
        
        public string FullPath
        {
            get
            {

                string path;

                if (ServerFile.LocalFullPath.ToLower().StartsWith(RootDir.FullName.ToLower()))
                {
                    path = ServerFile.LocalFullPath;
                }
                else
                {
                    // The colon becomes "_Root" so the absolute path is appended to the root as a
                    // relative one: root "D:\Restore" with "C:\Data\a.txt" gives
                    // "D:\Restore\C_Root\Data\a.txt".
                    path = Path.Combine(RootDir.FullName, ServerFile.LocalFullPath.Replace(":", "_Root"));
                }

                return path;
            }
        }        
    }
}
