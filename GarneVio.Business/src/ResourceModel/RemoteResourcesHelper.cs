/*
 * Turns a remote path into a flat list of RemoteResourceData entries describing the computers,
 * folders and files known to the server. ListRemoteResources picks the starting level from the
 * path: an empty path lists computer names, a bare computer name lists that computer's folders,
 * and a deeper path lists the contents of that folder. The Browse methods walk downward and push
 * each item through a handler delegate, which here is the result list's Add. They recurse while
 * the remaining depth is above zero. The Convert overloads map computer names, ServerFolder
 * objects and ServerFile objects onto the transfer types.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using GarneVio.Client.Shared.Text;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Logging;
using GarneVio.DomainObjects.Resources;
using GarneVio.Resources;
using MsgFormat = GarneVio.Client.Shared.Text.MessageFormat;

#endregion

namespace GarneVio.Business.ResourceModel
{
    /// <summary>
    /// Derives from Singleton&lt;RemoteResourcesHelper&gt;, and the private constructor leaves no
    /// public way to create further instances here.
    /// </summary>
    public class RemoteResourcesHelper : Singleton<RemoteResourcesHelper>
    {
        #region C~

        private RemoteResourcesHelper()
        {
        }

        #endregion

        /// <summary>
        /// Shorthand for the overload below, passing a null destination id.
        /// </summary>
        public IEnumerable<RemoteResourceData> ListRemoteResources(string path, int depth)
        {
            return ListRemoteResources(null, path, depth);
        }

        /// <summary>
        /// depth counts the levels returned below the starting point, and the starting level uses
        /// up one. So depth 1 on "PC1" lists only PC1's top folders, while depth 2 also lists the
        /// direct subfolders and files of each of those folders. An empty path ignores depth and
        /// returns only computer names.
        /// </summary>
        public IEnumerable<RemoteResourceData> ListRemoteResources(string destinationId, string path, int depth)
        {
            List<RemoteResourceData> resources = new List<RemoteResourceData>();

            if (String.IsNullOrEmpty(path))
            {
                // Depth 0 means only the computer names are reported; no computer is opened.
                BrowseRoots(0, resources.Add);
                return resources;
            }

            int directorySeparatorPos = path.IndexOf(Path.DirectorySeparatorChar);

            // A path with no separator, or whose first separator is its last character (for
            // example "PC1" or "PC1\"), is treated as a computer name and passed on unchanged.
            if (directorySeparatorPos == -1 || directorySeparatorPos == path.Length - 1)
            {
                BrowseComputer(path, depth - 1, resources.Add);
                return resources;
            }

            // Anything longer, such as "PC1\Data", becomes a ServerFolder whose contents are
            // listed.
            ServerFolder rootFolder = new ServerFolder(path);
            BrowseFolder(rootFolder, depth - 1, resources.Add);

            return resources;
        }

        /// <summary>
        /// Refreshes rootFolder from the server, then reports its subfolders before its files. Each
        /// subfolder is reported before the method recurses into it, while depth &gt; 0, so a
        /// folder entry comes before its contents.
        /// </summary>
        private void BrowseFolder(ServerFolder rootFolder, int depth, Action<RemoteResourceData> handler)
        {
            // Makes up to three refresh attempts, 1.5 seconds apart. Only ServerFileException is
            // retried, and the third failure is rethrown to the caller; any other exception
            // propagates at once.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    rootFolder.Refresh(false, null);
                }
                catch (ServerFileException e)
                {
                    // Each failed attempt logs the folder path and depth at debug level.
                    DiagnosticsService.Instance.Log(DiagnosticLevel.Debug, String.Format("Path : '{0}'    Depth : '{1}'", rootFolder.FullPath, depth));
                    DiagnosticsService.Instance.ReportDiagnosticsInfo(DiagnosticLevel.Debug, new object[0], e);
                    if (i == 2)
                        throw;
                    Thread.Sleep(1500);
                    continue;
                }

                break;
            }

            foreach (ServerFolder folder in rootFolder.Folders)
            {
                handler(Convert(folder));

                if (depth > 0)
                    BrowseFolder(folder, depth - 1, handler);
            }

            // Files have no depth check, since they are only ever listed for the folder being
            // browsed.
            foreach (ServerFile file in rootFolder.Files)
            {
                handler(Convert(file));
            }
        }

        /// <summary>
        /// Lists a computer's top-level folders after a single refresh, without BrowseFolder's
        /// retries, and descends into each folder while depth &gt; 0.
        /// </summary>
        private void BrowseComputer(string name, int depth, Action<RemoteResourceData> handler)
        {
            Computer computer = new Computer(name);

            computer.Folders.Refresh(false, null);

            foreach (ServerFolder folder in computer.Folders)
            {
                handler(Convert(folder));

                if (depth > 0)
                    BrowseFolder(folder, depth - 1, handler);
            }
        }

        private void BrowseRoots(int depth, Action<RemoteResourceData> handler)
        {
            // A null reply from the service yields an empty result rather than an error.
            string[] computerNames = CommunicationService.Service.GetComputerNames();
            if (computerNames == null)
                return;

            foreach (string name in computerNames)
            {
                handler(Convert(name));

                if (depth > 0)
                    BrowseComputer(name, depth - 1, handler);
            }
        }

        /// <summary>
        /// Computer entries carry an empty Path and Name and the type "Computer".
        /// </summary>
        private RemoteResourceData Convert(string computerName)
        {
            return new RemoteResourceData
                       {
                           Computer = computerName,
                           Path = String.Empty,
                           Name = String.Empty,
                           Type = "Computer"
                       };
        }

        /// <summary>
        /// Folders are containers of type "D", and their Path is the parent folder's path.
        /// </summary>
        private RemoteResourceData Convert(ServerFolder serverFolder)
        {
            return new RemoteResourceData
                       {
                           Computer = serverFolder.ComputerName,
                           Type = "D",
                           Path = serverFolder.ParentFolderPath,
                           Name = serverFolder.Name,
                           IsContainer = true
                       };
        }

        /// <summary>
        /// Files get type "F" plus their version count and retention. Reading serverFile.Versions
        /// may trigger a server call through ServerFile's lazy Versions getter.
        /// </summary>
        private RemoteResourceWithVersionsData Convert(ServerFile serverFile)
        {
            RemoteResourceWithVersionsData resource = new RemoteResourceWithVersionsData
                       {
                           Computer = serverFile.Computer,
                           Type = "F",
                           Path = serverFile.Directory,
                           Name = serverFile.Name,
                           IsContainer = false,
                           VersionsCount = serverFile.NumberOfVersions,
                           Retention = serverFile.RetentionValue
                       };

            if (serverFile.Versions != null)
            {
                // Copies the first NumberOfVersions entries, using the count stored on the file
                // rather than the array length. When Versions is null, resource.Versions is left
                // unset.
                List<RemoteResourceVersionData> versions = new List<RemoteResourceVersionData>((int)serverFile.NumberOfVersions);
                for (int i = 0; i < serverFile.NumberOfVersions; i++)
                {
                    FileVersion version = serverFile.Versions[i];
                    versions.Add(new RemoteResourceVersionData
                                     {
                                         Size = version.Size,
                                         Created = version.dateCreated,
                                         Changed = version.dateChanged,
                                         Number = version.versionNumber
                                     });
                }
                resource.Versions = versions;
            }

            return resource;
        }
    }
}
