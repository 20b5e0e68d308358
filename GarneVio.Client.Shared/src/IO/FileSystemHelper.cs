/*
 * Static helpers around the AlphaFS file system API for deleting files and directories, creating
 * directories, producing names that do not yet exist, and splitting paths. Most methods check for
 * a null or empty path and for existence first, so a missing target is a no-op rather than an
 * error. Only GetFileName is an instance member, serving the IFileSystemHelper interface; the rest
 * are static.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace GarneVio.Client.Shared.IO
{
    public class FileSystemHelper : IFileSystemHelper
    {
        public static void DeleteFile(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (Alphaleonis.Win32.Filesystem.File.Exists(path))
                {
                    Alphaleonis.Win32.Filesystem.File.Delete(path);
                }
            }
        }

        #region IFileSystemHelper Members

        public string GetFileName(string path)
        {
            return Alphaleonis.Win32.Filesystem.Path.GetFileName(path);
        }

        #endregion

        /// <summary>
        /// Unlike DeleteFile, a failed delete never escapes: the exception goes to exceptionHandler
        /// when one is given and is otherwise dropped.
        /// </summary>
        public static void SafeDeleteFile(string path, Action<Exception> exceptionHandler = null)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (Alphaleonis.Win32.Filesystem.File.Exists(path))
                {
                    try
                    {
                        Alphaleonis.Win32.Filesystem.File.Delete(path);
                    }
                    catch (Exception e)
                    {
                        if (exceptionHandler != null)
                        {
                            exceptionHandler(e);
                        }
                    }
                }
            }
        }

        public static void CreateDirectory(string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (!Alphaleonis.Win32.Filesystem.Directory.Exists(path))
                {
                    Alphaleonis.Win32.Filesystem.Directory.CreateDirectory(path);
                }
            }
        }

        public static void DeleteDirectory(string path)
        {
            DeleteDirectory(path, false);
        }

        public static void DeleteDirectory(string path, bool recursive)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (Alphaleonis.Win32.Filesystem.Directory.Exists(path))
                {
                    Alphaleonis.Win32.Filesystem.Directory.Delete(path, recursive);
                }
            }
        }

        /// <summary>
        /// Deletes files one at a time so a locked file is handed to lockedItemHandler by full path
        /// instead of stopping the walk, then recurses into subdirectories when asked.
        /// </summary>
        public static void DeleteDirectory(string path, bool recursive, Action<string> lockedItemHandler)
        {
            if (!String.IsNullOrEmpty(path))
            {
                if (Alphaleonis.Win32.Filesystem.Directory.Exists(path))
                {
                    Alphaleonis.Win32.Filesystem.DirectoryInfo di = new Alphaleonis.Win32.Filesystem.DirectoryInfo(path);
                    foreach (Alphaleonis.Win32.Filesystem.FileInfo fi in di.GetFiles())
                    {
                        try
                        {
                            Alphaleonis.Win32.Filesystem.File.Delete(fi.FullName);
                        }
                        catch (Exception)
                        {
                            if (lockedItemHandler != null)
                            {
                                lockedItemHandler(fi.FullName);
                            }
                        }
                    }

                    if (recursive)
                    {
                        foreach (Alphaleonis.Win32.Filesystem.DirectoryInfo sdi in di.GetDirectories())
                        {
                            DeleteDirectory(sdi.FullName, true, lockedItemHandler);
                        }
                    }

                    // Refresh updates the DirectoryInfo after the deletions; the final Delete is
                    // non-recursive, so any item left behind makes it fail and the directory path
                    // itself is reported, which also happens for each parent above a locked file.
                    di.Refresh();
                    try
                    {
                        Alphaleonis.Win32.Filesystem.Directory.Delete(path);
                    }
                    catch
                    {
                        if (lockedItemHandler != null)
                        {
                            lockedItemHandler(path);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Appends a counter starting at 2 before the extension until no file has that name: if
        /// C:\a\report.txt and C:\a\report (2).txt exist, the result is C:\a\report (3).txt. A name
        /// that does not exist is returned unchanged.
        /// </summary>
        public static string CreateUniqueFileName(string fileName)
        {
            string resultName = fileName;

            if (Alphaleonis.Win32.Filesystem.File.Exists(fileName))
            {
                int i = 2;
                string dPath = Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(fileName); 
                string nameWOExt = Alphaleonis.Win32.Filesystem.Path.GetFileNameWithoutExtension(fileName);
                string ext = Alphaleonis.Win32.Filesystem.Path.GetExtension(fileName);
                string name = Alphaleonis.Win32.Filesystem.Path.Combine(dPath, nameWOExt);

                resultName = String.Format("{0} ({1}){2}", name, i, ext);

                while (Alphaleonis.Win32.Filesystem.File.Exists(resultName))
                {
                    resultName = String.Format("{0} ({1}){2}", name, ++i, ext);
                }
            }

            return resultName;
        }

        /// <summary>
        /// Same numbering as CreateUniqueFileName, but applied to the whole path with no extension,
        /// so Backup becomes Backup (2), Backup (3) and so on.
        /// </summary>
        public static string CreateUniqueDirectoryName(string directory)
        {
            string resultDirectory = directory;

            if (IsPathExist(directory))
            {
                int i = 2;

                resultDirectory = String.Format("{0} ({1})", directory, i);

                while (IsPathExist(resultDirectory))
                {
                    resultDirectory = String.Format("{0} ({1})", directory, ++i);
                }
            }


            return resultDirectory;
        }

        /// <summary>
        /// Only directories count here; a file at that path gives false.
        /// </summary>
        public static bool IsPathExist(string path)
        {
            return Alphaleonis.Win32.Filesystem.Directory.Exists(NormalizePath(path));
        }


        /// <summary>
        /// Appends one directory separator when the path does not already end with one; a path
        /// already ending with one is returned as is.
        /// </summary>
        public static string NormalizePath(string path)
        {
            if (!path.EndsWith(Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar.ToString()))
            {
                path += Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar;
            }

            return path;
        }

        /// <summary>
        /// The root is normalized first so its trailing separator is removed along with it: root
        /// C:\data and path C:\data\x\y.txt give x\y.txt. The check only asks whether the root
        /// occurs somewhere in the path, ignoring case, and the removal always takes the first
        /// root-length characters.
        /// </summary>
        public static string GetRelativePath(string rootFolder, string path)
        {
            rootFolder = NormalizePath(rootFolder);

            if (rootFolder.Length > path.Length)
            {
                throw new ArgumentException("Root folder path longer than child one");
            }

            if (path.IndexOf(rootFolder, StringComparison.OrdinalIgnoreCase) == -1)
            {
                throw new ArgumentException("Can't get relative path cause of different roots");
            }

            return path.Remove(0, rootFolder.Length);
        }

        /// <summary>
        /// Trailing separators are trimmed first, so a folder path such as C:\a\b\ yields b rather
        /// than an empty name.
        /// </summary>
        public static string GetName(string path)
        {
            return Alphaleonis.Win32.Filesystem.Path.GetFileName(path.TrimEnd(Convert.ToChar(Alphaleonis.Win32.Filesystem.Path.DirectorySeparatorChar)));
        }
    }
}
