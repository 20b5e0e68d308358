/*
 * Deletes each resource in DeleteParameters from the server, printing what was removed and
 * collecting what was not. For every resource, ServerHelper decides whether the path is a
 * computer, folder or file, and the matching method deletes it. Computers and folders are emptied
 * depth-first before the container itself is removed. The two fields are reset at the start of
 * each execution and shared by all helpers, which record failures instead of throwing, so one bad
 * item does not stop the rest. ProcessDeleteResult turns the counts into a failed, partial or
 * successful result.
 */
using System;
using System.Collections.Generic;
using GarneVio.Business.Backuper;
using GarneVio.Business.ResourceModel;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.ConsoleHelper.Base;
using GarneVio.ConsoleHelper.Exceptions;
using GarneVio.Service.Communication;

namespace GarneVio.ConsoleHelper.Commands.Delete
{
    public class DeleteCommand : AbstractCommand
    {
        /// <summary>
        /// Collects every path, file name or computer name that could not be removed; the helpers
        /// append here instead of throwing.
        /// </summary>
        private List<string> notDeletedItems;
        /// <summary>
        /// Number of top-level resources that added at least one entry to notDeletedItems.
        /// </summary>
        private int failedResources;

        protected override ICommandResult DoExecute()
        {

            this.notDeletedItems = new List<string>();
            this.failedResources = 0;

            DeleteParameters param = CommandParameters as DeleteParameters;
            foreach (object it in param.Resources)
            {
                FileVersionParameters item = it as FileVersionParameters;
                // With exceptions suppressed, a path that matches nothing, or a lookup that
                // throws, comes back as Unknown instead of ending the loop.
                ServerItemType type = ServerHelper.GetItemType(item.FullPath, true);
                int before = this.notDeletedItems.Count;
                switch (type)
                {
                    case ServerItemType.Computer:
                        DeleteComputer(item.FullPath);
                        break;
                    case ServerItemType.Folder:
                        DeleteFolder(item.FullPath);
                        break;
                    case ServerItemType.File:
                        DeleteFile(item);
                        break;
                    case ServerItemType.Unknown:
                        Console.WriteLine("Error: \"" + item.FullPath + "\": file or folder not found.");
                        this.notDeletedItems.Add(item.FullPath);
                        break;
                }
                // Comparing the counts before and after counts each resource once, however many of
                // its children failed: a folder with two undeletable files adds 2 items but 1
                // failed resource.
                if (this.notDeletedItems.Count > before)
                {
                    this.failedResources++;
                }
            }
            return ProcessDeleteResult();
        }

        private DeleteCommandResult ProcessDeleteResult()
        {
            Exception exc = null;

            DeleteParameters param = CommandParameters as DeleteParameters;
            // When every resource failed, the result is a total failure; otherwise any leftover
            // item means partial. With 3 resources where one folder leaves 2 files behind,
            // failedResources is 1 and the result is partial.
            if (this.failedResources == param.Resources.Count)
            {
                exc = new Exception("Delete failed, no resources could be deleted.");
            }
            else if (this.notDeletedItems.Count > 0)
            {
                exc = new Exception("Delete partially completed, some resources could not be deleted");
            }

            return new DeleteCommandResult(exc, this.notDeletedItems);
        }

        protected override void VerifyParameterns()
        {
            IVerifier verifier = CommandParameters as IVerifier;
            verifier.Validate();
        }

        private void DeleteFiles(ServerFiles files)
        {
            foreach (ServerFile file in files)
            {
                try
                {
                    file.Delete(null);
                    Console.WriteLine(file.Name);
                }
                catch (Exception)
                {
                    this.notDeletedItems.Add(file.Name);
                }
            }
        }

        private void DeleteComputer(string name)
        {
            Computer computer = new Computer(name);
            // Refresh loads the computer's folder list before it is enumerated.
            computer.Folders.Refresh(false, null);
            ServerFolders folders = computer.Folders;
            foreach (ServerFolder folder in folders)
            {
                DeleteFolder(folder.FullPath);
            }

            try
            {
                // Removing the computer is attempted even when some of its folders could not be
                // deleted.
                CommunicationService.Service.RemoveComputer(computer.Name);
                Console.WriteLine(computer.Name);
            }
            catch (Exception)
            {
                this.notDeletedItems.Add(computer.Name);
            }
        }

        private void DeleteFolder(string folder)
        {
            ServerFolder serverFolder = new ServerFolder(folder);

            serverFolder.Refresh(false, null);
            ServerFiles files = serverFolder.Files;
            ServerFolders folders = serverFolder.Folders;

            // Files are deleted first, then subfolders recursively, then the folder itself, so it
            // is as empty as possible when its own delete runs; that delete is still attempted if
            // children failed.
            DeleteFiles(files);
            foreach (ServerFolder item in folders)
            {
                DeleteFolder(item.FullPath);
            }
            try
            {
                serverFolder.Delete(null);
                Console.WriteLine(serverFolder.FullPath);
            }
            catch (Exception)
            {
                this.notDeletedItems.Add(serverFolder.FullPath);
            }
        }

        private void DeleteFile(FileVersionParameters p)
        {
            try
            {
                ServerFile file = new ServerFile(p.FullPath, 0, null);

                switch (p.VersionType)
                {
                    case VersionType.All:
                        file.Delete(null);
                        break;
                    case VersionType.Last:
                        List<FileVersion> versions = new List<FileVersion>(file.Versions);
                        if (versions.Count > 0)
                        {
                            // The last element of the Versions list is taken as the latest
                            // version.
                            FileVersion version = versions[versions.Count - 1];
                            CommunicationService.Service.DeleteVersionEx(version, true);
                        }
                        else
                        {
                            this.notDeletedItems.Add(p.FullPath);
                            return;
                        }
                        break;
                    case VersionType.Number:
                        versions = new List<FileVersion>(file.Versions);
                        // VersionNumder is 1-based, so 2 selects versions[1]. A number larger than
                        // the version count records the path and returns before the path is
                        // printed.
                        if (versions.Count >= p.VersionNumder)
                        {
                            FileVersion version = versions[p.VersionNumder - 1];
                            GarneVio.Service.Communication.CommunicationService.Service.DeleteVersionEx(version, true);
                        }
                        else
                        {
                            this.notDeletedItems.Add(p.FullPath);
                            return;
                        }
                        break;
                }
                Console.WriteLine(p.FullPath);
            }
            catch (Exception)
            {
                this.notDeletedItems.Add(p.FullPath);
            }
        }
    }
}
