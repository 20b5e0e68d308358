/*
 * Restores each requested server item to its original location or to a chosen destination, and
 * counts the items that fail. For each FileVersionParameters entry, RestoreItem first classifies
 * the path as file, folder, computer or wildcard file. It then attaches a console observer to the
 * shared BackupService subject, builds and runs one or more RestoreTask objects, and finally
 * detaches the observer. A wildcard path is resolved by listing its containing folder and
 * filtering the file names. A request for all versions of a file runs one task per version and
 * gives the observer a callback that renames each restored file with its version number.
 */
using System;
using System.Collections.Generic;
using GarneVio.ConsoleHelper.Base;
using GarneVio.Business.ResourceModel;
using GarneVio.Business.Backuper.Service;
using GarneVio.Business.RestoreTask;
using System.Text.RegularExpressions;
using System.IO;
using GarneVio.ConsoleHelper.Exceptions;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.Interfaces;
using System.Threading;

namespace GarneVio.ConsoleHelper.Commands.Restore
{
    /// <summary>
    /// Controls the process of restoring resources from the server.
    /// </summary>
    public class RestoreCommand : AbstractCommand
    {
        /// <summary>
        /// Characters that mark a path as a wildcard pattern, checked by
        /// DoesStringContainWildcards.
        /// </summary>
        private static readonly char[] WildCards = { '?', '*' };
      
        #region IVerifier Members
        /// <summary>
        /// Each item adds 0 or 1 failures. If all items fail the result is 'Restore failed', if
        /// some fail it is the partial result, and if none fail the result has no exception; for
        /// example, 1 failure out of 3 is partial. An empty list would count as all failed because
        /// 0 equals 0, but RestoreParameters.Validate rejects an empty list.
        /// </summary>
        protected override ICommandResult DoExecute()
        {
            var param = (RestoreParameters) CommandParameters;

            int countResourceFailed = 0;


            for (int i = 0; i < param.Resources.Count; i++)
            {
                // The cast requires every element of Resources to be a FileVersionParameters.
                FileVersionParameters version = (FileVersionParameters) param.Resources[i];

                countResourceFailed += RestoreItem(param.Destionation, version);
            }


            if (countResourceFailed == param.Resources.Count)
            {
                return new RestoreCommandResult(new Exception("Restore failed, no resources could be restored."));
            }
            else
            {
                if (countResourceFailed != 0)
                {
                    return new RestoreCommandResult(new Exception("Restore partially completed, some resources could not be restored"));
                }
                return new RestoreCommandResult(null);
            }

        }

        protected override void VerifyParameterns()
        {
            var param = CommandParameters as IVerifier;
            param.Validate();
        }
        #endregion

        #region private methods

        /// <summary>
        /// When Helper.IsContainsData reports data in dest, the task restores to that alternative
        /// path; otherwise it restores to the original location with an empty path.
        /// </summary>
        private void SetTaskLocationType(string dest, RestoreTask task)
        {
            if(Helper.IsContainsData(dest))
            {
                task.LocationType = RestoreLocation.Alternative;
                task.LocationPath = dest;
            }
            else
            {
                task.LocationType = RestoreLocation.Original;
                task.LocationPath = String.Empty;
            }
        }
        /// <summary>
        /// Inserts _version before the last extension. For example, 'report.final.doc' with 3
        /// splits into three parts, rejoins to 'report.final', becomes 'report.final_3' and then
        /// 'report.final_3.doc'. A name with no dot, such as 'readme' with 2, becomes 'readme_2'.
        /// </summary>
        private string GetVersionedFileName(string fileName, int version)
        {
            string[] file = fileName.Split('.');
            string versionedFileName = file[0];
            for (int i = 1; i < file.Length - 1; i++)
            {
                versionedFileName += "." + file[i];
            }
            versionedFileName = String.Format("{0}_{1}", versionedFileName, version);
            if(file.Length > 1)
            {
                versionedFileName = String.Format("{0}.{1}",versionedFileName, file[file.Length-1]);
            }
            return versionedFileName;
        }
        /// <summary>
        /// Renames a restored file in its own directory to the versioned name and returns the new
        /// full path. Any file already at that path is deleted first, because FileInfo.MoveTo fails
        /// when the target exists. A missing restored file throws.
        /// </summary>
        private string RenameVersionFile(string restoredFile, int fileVersion)
        {
            string resultFileName;
            if (File.Exists(restoredFile))
            {
                var info = new FileInfo(restoredFile);
                string versionFileName = GetVersionedFileName(info.Name, fileVersion);
                string versionFilePath = Path.Combine(info.DirectoryName, versionFileName);
                if(File.Exists(versionFilePath))
                {
                    File.Delete(versionFilePath);
                }
                info.MoveTo(versionFilePath);
                resultFileName = versionFilePath;
            }
            else
            {
                throw new Exception("Cannot find restored file");
            }
            return resultFileName;
        }
        /// <summary>
        /// Builds a task with the fixed console settings (minimum date, default method, overwrite
        /// rules, console requestor). SetTaskLocationType sets the location afterwards, and
        /// GetResources may switch the method to a specific version.
        /// </summary>
        private RestoreTask CreateRestoreTask(string dest)
        {
            RestoreTask task = new RestoreTask();
            
            task.RestoreDate = DateTime.MinValue;
            task.RestoreType = RestoreMethod.Default;
            task.Rules = Business.Common.OverwriteStatus.Overwrite;
            task.RestoreRequestor = RestoreRequestor.Console;

            return task;
        }
        /// <summary>
        /// Copies the size of the latest version onto the wrapper when a latest version exists;
        /// otherwise the size is left unchanged.
        /// </summary>
        private void SetFileSize(ServerFile file)
        {
            if (file.LatestVersion != null)
            {
                file.Size = file.LatestVersion.Size;
            }
        }
        /// <summary>
        /// Wraps the path in the server object that matches the type and returns it in a new
        /// collection; for any other type the collection stays empty. For a numbered file version
        /// it also changes the task passed in, so resources must be added to that same task.
        /// </summary>
        private Business.ResourceModel.Resources GetResources(RestoreTask task, ServerItemType type, FileVersionParameters v)
        {
            var resources = new Business.ResourceModel.Resources();

            switch (type) 
            {
                case ServerItemType.WildCardFile:
                    {
                        ServerFile wildCardResource = new ServerFile(v.FullPath, 0, null);
                        SetFileSize(wildCardResource);
                        resources.Add(wildCardResource);
                        break;
                    }
                case ServerItemType.File:
                    {
                        ServerFile file = new ServerFile(v.FullPath, 0, null);
                        // Version numbers are one-based: number 2 with 3 versions picks
                        // versions[1], and 4 throws. Validate requires a positive number for this
                        // type, which keeps the index from going below zero.
                        if (v.VersionType == VersionType.Number)
                        {
                            var versions = new List<GarneVioWebService.GarneVioServiceReference.FileVersion>(file.Versions);
                            if (v.VersionNumder <= versions.Count)
                            {
                                task.RestoreFileVersion = versions[v.VersionNumder - 1];
                                task.RestoreType = RestoreMethod.SpecificVersion;
                            }
                            else
                            {
                                throw new Exception("the file has no version " + v.VersionNumder);
                            }
                        }
                        else
                        {
                            SetFileSize(file);
                        }
                        resources.Add(file);
                        break;
                    }
                case ServerItemType.Folder:
                    {
                        var folder = new ServerFolder(v.FullPath);
                        resources.Add(folder);
                        break;
                    }
                case ServerItemType.Computer:
                    {
                        var computer = new Computer(v.FullPath);           
                        resources.Add(computer);
                        break;
                    }
            }

            return resources;
        }
        private bool DoesStringContainWildcards(string s)
        {
            return s.IndexOfAny(WildCards) >= 0;
        }
        private string GetWildCard(string fullPath)
        {
            var folders = fullPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (folders.Length > 1)
            {
                var lastFolder = folders[folders.Length - 1];
                if (DoesStringContainWildcards(lastFolder))
                {
                    return lastFolder;
                }
            }
            throw new CantGetParentFolderException(fullPath);
        }
        /// <summary>
        /// Drops the last segment and rejoins the rest with DirectorySeparatorChar, so
        /// 'PC\Docs\*.txt' gives 'PC\Docs' when that separator is a backslash. A path with only one
        /// segment throws.
        /// </summary>
        private string GetContainingFolder(string fullPath)
        {
            var folders = fullPath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (folders.Length > 1)
            {
                return String.Join(Path.DirectorySeparatorChar.ToString(), folders, 0, folders.Length - 1);
            }
            throw new CantGetParentFolderException(fullPath);
        }
        /// <summary>
        /// Runs one restore task per server version, numbered from 1. Before each task the observer
        /// gets the current number and the rename callback, so the file restored for version i is
        /// renamed with the suffix _i. Each task calls GetResources with a Number request for i +
        /// 1, which picks versions[i].
        /// </summary>
        private void RestoreAllFileVersions(string dest, FileVersionParameters v, ServerItemType type, RestoreVersionMessageObserver observer)
        {
            var file = new ServerFile(v.FullPath, 0, null);
            var versions = new List<GarneVioWebService.GarneVioServiceReference.FileVersion>(file.Versions);
            for (int i = 0; i < versions.Count; i++)
            {
                observer.CurrentFileVersion = i + 1;
                observer.RestoredEvent = this.RenameVersionFile;
                RestoreTask task = CreateRestoreTask(dest);
                SetTaskLocationType(dest, task);
                var versionParameters = new FileVersionParameters(v.FullPath, VersionType.Number, i + 1);
                task.AddResources(GetResources(task, type, versionParameters));
                BackupService.Instance.RestoreTask(task);                     
            }
        }
        private void RestoreResource(string dest, FileVersionParameters v, ServerItemType type)
        {
            RestoreTask task = CreateRestoreTask(dest);
            SetTaskLocationType(dest, task);
            task.AddResources(GetResources(task, type, v));
            BackupService.Instance.RestoreTask(task);       
        }
        /// <summary>
        /// Refreshes the folder up to three times on ServerFileException, logging each failure and
        /// waiting 1.5 seconds between attempts. The third failure is rethrown, so a folder that
        /// fails twice and then succeeds still returns its files.
        /// </summary>
        private ServerFiles BrowseFolder(string folderPath)
        {
            var folder = new ServerFolder(folderPath);
            for (int attempts = 0; attempts < 3; attempts++)
            {
                try
                {
                    folder.Refresh(false, null);
                }
                catch (ServerFileException e)
                {
                    var diagnostics = DiagnosticsService.Instance;

                    diagnostics.Log(DiagnosticLevel.Warn, string.Format("Path : '{0}'", folderPath));
                    diagnostics.ReportDiagnosticsInfo(DiagnosticLevel.Warn, new object[0], e);

                    if (attempts == 2)
                    {
                        throw;
                    }
                    Thread.Sleep(1500);
                    continue;
                }
                break;
            }
            return folder.Files;
        }
        /// <summary>
        /// Keeps files whose names match the converted pattern, ignoring case. A match that is as
        /// long as the name must span the whole name, so a pattern that matches only part of a name
        /// does not count.
        /// </summary>
        private List<ServerFile> FilterFilesMatchingWildcard(ServerFiles files, string wildcardMask)
        {
            var regex = new Regex(RegexConverter.ConvertToRegularExpression(wildcardMask), RegexOptions.IgnoreCase);
            var filtered = new List<ServerFile>();
            foreach (ServerFile file in files)
            {
                Match m = regex.Match(file.FileName);
                if (m.Success && m.Length == file.FileName.Length)
                {
                    filtered.Add(file);
                }
            }
            return filtered;
        }
        /// <summary>
        /// Restores, in a single task, every file in the containing folder whose name matches the
        /// last path segment; each match is added as a wildcard file with a last-version request.
        /// If nothing matches, the task still runs with no resources. A path with no wildcards, or
        /// whose containing folder is not a folder, is skipped without output.
        /// </summary>
        private void RestoreFilesWithWildCards(string dest, FileVersionParameters v)
        {
            if (DoesStringContainWildcards(v.FullPath))
            {
                string folder = GetContainingFolder(v.FullPath);
                ServerItemType serverItemType = ServerHelper.GetItemType(folder);
                if (serverItemType == ServerItemType.Folder)
                {
                    ServerFiles files = BrowseFolder(folder);
                    List<ServerFile> filtered = FilterFilesMatchingWildcard(files, GetWildCard(v.FullPath));
                    RestoreTask task = CreateRestoreTask(dest);
                    SetTaskLocationType(dest, task);
                    foreach (ServerFile file in filtered)
                    {

                        task.AddResources(GetResources(task, ServerItemType.WildCardFile, new FileVersionParameters(file.Name)));
                    }
                    BackupService.Instance.RestoreTask(task);       
                }
            }
        }
        /// <summary>
        /// Returns 1 when the item fails and 0 when it succeeds. The first block only decides the
        /// item type, and accepts a wildcard path only when its containing folder is a folder. A
        /// classification error is printed and ends the item here, before any observer is attached.
        /// </summary>
        private int RestoreItem(string dest, FileVersionParameters v) 
        {
            ServerItemType type;

            try
            {
                string fixedPath = v.FullPath;
                if (DoesStringContainWildcards(v.FullPath))
                {
                    string folder = GetContainingFolder(fixedPath);
                    ServerItemType serverItemType = ServerHelper.GetItemType(folder);
                    if (serverItemType == ServerItemType.Folder)
                    {
                        type = ServerItemType.WildCardFile;
                    }
                    else
                    {
                        throw new Exception("Wildcards can be applyed only to folders!");
                    }
                }
                else
                {
                    type = ServerHelper.GetItemType(fixedPath);
                }

            }
            catch (PathNotFoundException)
            {
                Console.WriteLine("Error: \"" + v.FullPath + "\": file or folder not found.");
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: \"" + v.FullPath + "\": could not restore file or folder (" + ex.Message + ")");
                return 1;
            }

            int failedItemsCount = 0;

            IObserver observer = null;

            try
            {
                // Only a plain file with VersionType.All takes the per-version path. All on a
                // folder or computer falls through to a single restore, and a wildcard path
                // restores the last versions.
                if (type == ServerItemType.File && v.VersionType == VersionType.All)
                {
                    observer = new RestoreVersionMessageObserver();
                    BackupService.Instance.Subject.Attach(observer);
                    RestoreAllFileVersions(dest, v, type, (RestoreVersionMessageObserver)observer);
                }
                else
                {
                    if (type == ServerItemType.WildCardFile)
                    {
                        observer = new RestoreMessageObserver();
                        BackupService.Instance.Subject.Attach(observer);
                        RestoreFilesWithWildCards(dest, v);
                    }
                    else
                    {
                        observer = new RestoreMessageObserver();
                        BackupService.Instance.Subject.Attach(observer);
                        RestoreResource(dest, v, type);
                    }
                }
            }
            catch (Business.Backuper.NotVerifiedEncryptionKeyException)
            {
                Console.WriteLine("Encryption key is incorrect or not set. Please verify if the encryption key is correct or run the registration wizard from within the Home screen in the client.");
                failedItemsCount = 1;
            }
            catch (Exception ex)
            {
				Console.WriteLine("Error: \"" + v.FullPath + "\": could not restore file or folder (" + ex.Message + ")");
                
                // failedItemsCount starts at 0 and only one catch block runs, so this also gives
                // 1.
                failedItemsCount++;
            }
            finally
            {
                // The observer is detached even after a failure; BackupService.Instance is shared,
                // so an observer left attached could print again for later items.
                if (observer != null)
                {
                    BackupService.Instance.Subject.Detach(observer);
                }
            }
            return failedItemsCount;
        }
        #endregion

    }
}
