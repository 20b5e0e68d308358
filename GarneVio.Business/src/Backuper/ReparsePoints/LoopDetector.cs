/*
 * Tracks directories already visited during a folder walk, so that a junction or symlink leading
 * back to a seen location is reported instead of walked again. Paths are stored upper-cased with a
 * trailing backslash, so matching ignores case and trailing-slash form. IsResourceProcessed both
 * tests and records a path, and it follows a reparse point to its target and records that too. The
 * delete methods let a caller forget entries, and Clear discards the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneVio.Client.Shared.Generic;
using Alphaleonis.Win32.Filesystem;
using FileAttributes = System.IO.FileAttributes;

namespace GarneVio.Business.Backuper.ReparsePoints
{
  /// <summary>
  /// Represents a class that detects an infinite loop for a symlink directory paths.
  /// </summary>
  public class LoopDetector
  {
    /// <summary>
    /// Upper-cased, backslash-terminated paths in the order they were recorded;
    /// DeleteLastProcessedFolder depends on that order.
    /// </summary>
    private List<string> browsedSources;
    public LoopDetector()
    {
      browsedSources = new List<string>();
    }

    private bool IsPathHasParent(string upcasedPath)
    {
      var parentPath = browsedSources.Find(item => upcasedPath.IndexOf(item) >= 0);
      return !string.IsNullOrEmpty(parentPath);
    }

    private void AddToProcessedResources(string path)
    {
      var upper = path.ToUpper();
      browsedSources.Add(upper);
    }

    private bool IsExistInBrowsed(string path)
    {
      return browsedSources.Contains(path.ToUpper());
    }

    /// <summary>
    /// Example: "C:\Data" becomes "C:\Data\", and "C:/Data/" becomes "C:/Data\"; only the final
    /// character is normalized. An empty string would index out of range, but IsResourceProcessed
    /// rejects it first.
    /// </summary>
    private string CorrectPath(string path)
    {
      if (path[path.Length - 1] == '\\')
      {
        return path;
      }
      else if (path[path.Length - 1] == '/')
      {
        return path.Remove(path.Length - 1) + "\\";
      }
      else
        return path + "\\";
    }

    /// <summary>
    /// Returns true when the path, or a junction's target, was seen before; otherwise it records
    /// the path and returns false. Null or empty input returns false and records nothing.
    /// </summary>
    public bool IsResourceProcessed(string directoryPath)
    {
      if(string.IsNullOrEmpty(directoryPath))
      {
        return false;
      }

      string path = CorrectPath(directoryPath);
      var isDirectoryExist = IsExistInBrowsed(path);

      // Only unseen, existing directories are tested for a reparse point.
      if(!isDirectoryExist && Directory.Exists(path))
      {
        var dirInfo = new DirectoryInfo(path);
        if(IsJunction(dirInfo))
        {
          // Trace: junction J pointing to unseen T records T and returns false, so J is recorded
          // as well; a later visit to T then returns true.
          isDirectoryExist = IsJunctionProcessed(path);
        }
      }
      if (!isDirectoryExist)
      {
        AddToProcessedResources(path);
      }

      return isDirectoryExist;
    }

    public void DeleteLastProcessedFolder()
    {
      if (browsedSources.Count > 0)
      {
        // After a new junction this removes the junction path itself, since it is recorded after
        // its target.
        browsedSources.RemoveAt(browsedSources.Count - 1);
      }
    }

    public void DeleteAllResourcesWithParent(string parentFolder)
    {
      var resourcesToDelete = new List<string>();
      foreach (var item in browsedSources)
      {
        // The parent is matched as a raw upper-cased prefix with no trailing separator, so
        // "C:\DATA" also removes entries under "C:\DATABASE\".
        if(item.StartsWith(parentFolder.ToUpper()))
        {
          resourcesToDelete.Add(item);
        }
      }

      // Removal happens in a second pass because changing a List inside its own foreach throws.
      foreach (var item in resourcesToDelete)
      {
        browsedSources.Remove(item);
      }
    }

    private bool IsJunction(DirectoryInfo dir)
    {
      // The ReparsePoint attribute is set for both junctions and symbolic links.
      return (dir.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
    }

    private bool IsJunctionProcessed(string path)
    {
      var target = JunctionPoint.GetTarget(path);
      return IsResourceProcessed(target);
    }

    public void Clear()
    {
      if (browsedSources != null)
      {
        browsedSources.Clear();
        // After Clear the list is null, so any further call that uses it throws
        // NullReferenceException.
        browsedSources = null;
      }
    }
  }
}
