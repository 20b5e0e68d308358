/*
 * Coordinates change-journal lookups across every valid volume for one backup run. Initialize
 * takes the persisted journal data and builds a VolumeProcessor for each volume that supports a
 * journal, keyed by its root path, creating a journal where none is active. It also records
 * whether any volume's stored state no longer matches its live journal. ProcessDirectory and
 * ProcessFile send a path to its volume's processor, which takes that volume's journal snapshot
 * the first time it is used; when the journal can't be read they return false and set
 * IsStateOutOfDate. Initialize must be called first, because VolumeInstances is null until then,
 * and Done comes last, writing fresh per-volume states back into the same UsnJournalData object.
 */
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;

using GarneVio.DomainObjects.UserJournal;
using GarneVio.KnownObjects.Framework;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
  /// <summary>
  /// Signleton for clinet UsnJournalReader
  /// </summary>
  public class UsnJournalProcessor : Singleton<UsnJournalProcessor>
  {
    /// <summary>
    /// Default constructor 
    /// </summary>
    protected UsnJournalProcessor()
    {
      // The instance starts uninitialized, so IsInitialized stays false until Initialize supplies
      // journal data.
      UsnJournalData = null;
      IsStateOutOfDate = false;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is initialized.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
    /// </value>
    public bool IsInitialized
    {
      // This turns true after Initialize even if no volume was added to VolumeInstances.
      get { return UsnJournalData != null; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is any volume changed.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is any volume changed; otherwise, <c>false</c>.
    /// </value>
    public bool IsAnyVolumeChanged { get; private set; }

    /// <summary>
    /// Gets the usn journal data.
    /// </summary>
    /// <value>
    /// The usn journal data.
    /// </value>
    public UsnJournalDataDo UsnJournalData { get; private set; }

    /// <summary>
    /// Gets the volumes.
    /// </summary>
    /// <value>
    /// The volumes.
    /// </value>
    public Dictionary<string, VolumeProcessor> VolumeInstances { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is state out of date.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is state out of date; otherwise, <c>false</c>.
    /// </value>
    public bool IsStateOutOfDate { get; set; }

    /// <summary>
    /// Processes the directory.
    /// </summary>
    /// <param name="path">The directory full name.</param>
    /// <param name="changedFiles">The changed and created files.</param>
    /// <param name="missedFiles">The missed files.</param>
    /// <returns>true, if successfull; otherwise, false</returns>
    public bool ProcessDirectory(string path, ref List<string> changedFiles, ref List<string> missedFiles)
    {
      // Stays true unless the snapshot reports deleted journal entries or anything in the try
      // block throws.
      var result = true;
      // The volume indexer throws KeyNotFoundException for a root that is not in VolumeInstances,
      // such as one without journal support; the catch below turns that into a false result.
      try
      {
        // Get volume by path.
        var volume = VolumeInstances[GetVolumeName(path)];

        // Ensure that snapshot is collected for volume.
        if (!volume.IsSnapshotCreated)
        {
          // A volume's snapshot is taken only once after Initialize; later directories on the same
          // volume reuse its entry list.
          var retCode = volume.CreateSnapshot();
          // Only ERROR_JOURNAL_ENTRY_DELETED marks the stored state stale and skips the search.
          if (retCode == UsnJournalReturnCode.ERROR_JOURNAL_ENTRY_DELETED)
          {
            IsStateOutOfDate = true;
            result = false;
          }
        }

        // Search for changes.
        if (result)
        {
          var dir = new DirectoryInfo(path);
          // Passing false limits the search to the directory's direct children, not its
          // subdirectories.
          result = volume.ProcessDirectory(dir, false, ref changedFiles, ref missedFiles);
        }
      }
      catch
      {
        // For compatibility mode.
        IsStateOutOfDate = true;
        // Any exception gives the caller false together with IsStateOutOfDate set.
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Determines whether the file changed.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>true if changed, false - otherwise.</returns>
    public bool ProcessFile(string path)
    {
      // If the parent directory can't be processed, the file counts as changed.
      var result = true;

      var changedFiles = new List<string>();
      var missedFiles = new List<string>();
      // Get volume by path.
      if (ProcessDirectory(Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(path), ref changedFiles, ref missedFiles))
      {
        // The match is exact and case-sensitive against names built with
        // Path.Combine(directory.FullName, entry name), so the path must be spelled the same way.
        result = changedFiles.Contains(path);
      }

      return result;
    }

    /// <summary>
    /// Gets the name of the volume from path.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <returns>The name of the volume.</returns>
    public string GetVolumeName(string path)
    {
      // Alphaleonis path library don't want to process paths longer than 260 characters without this snippet.
      var regularPath = Alphaleonis.Win32.Filesystem.Path.IsLongPath(path) ? Alphaleonis.Win32.Filesystem.Path.GetRegularPath(path) : path;
      // For "C:\Data\a.txt" this gives "C:\", the key used to look up VolumeInstances; long-path
      // input is converted to its regular form first.
      return Alphaleonis.Win32.Filesystem.Path.GetPathRoot(regularPath);
    }

    /// <summary>
    /// Initializes the specified usn data.
    /// </summary>
    /// <param name="usnData">The usn data.</param>
    public void Initialize(UsnJournalDataDo usnData)
    {
      UsnJournalData = usnData;
      // Replaces any earlier table, so processors and snapshots from a previous Initialize are
      // dropped.
      VolumeInstances = new Dictionary<string, VolumeProcessor>();

      IsAnyVolumeChanged = false;

      foreach (var volumeName in VolumeHelper.GetValidVolumes())
      {
        // Get existing or create new state.
        var state = GetStateByVolumeName(UsnJournalData, volumeName) ?? new UsnJournalVolumeStateDo();

        // Create volume reader.
        var volume = new VolumeProcessor(volumeName, state);

        // Volumes without journal support are never added, so paths on them fail in
        // ProcessDirectory.
        if (volume.UsnJournal.IsSupported)
        {
          // Check if volume has journal enabled.
          if (!volume.UsnJournal.IsActive())
          {
            // A journal is created when none is active; the two numbers are passed to
            // CreateUsnJournal as given.
            volume.UsnJournal.CreateUsnJournal(1000, 100);
          }

          VolumeInstances.Add(volumeName, volume);
         
          // OR-accumulation means one changed volume is enough to set the flag.
          IsAnyVolumeChanged |= volume.IsChanged;
        }
      }
    }

    /// <summary>
    /// Dones the specified success.
    /// </summary>
    /// <param name="success">if set to <c>true</c> [success].</param>
    public void Done(bool success)
    {
      // On failure the stored states are left as they were, so the next run reads from the same
      // journal positions.
      if (success)
      {
        // The list is cleared and rebuilt, so a volume missing from VolumeInstances drops out of
        // the persisted data.
        UsnJournalData.Volumes.Clear();

        foreach (var volumeReader in VolumeInstances.Values)
        {
          // Refresh re-reads the live journal only for volumes that were never snapshotted;
          // snapshotted volumes keep the state set by CreateSnapshot.
          volumeReader.Refresh();
          UsnJournalData.Volumes.Add(volumeReader.State);
        }

        // Local time, not UTC.
        UsnJournalData.LastAccessTime = System.DateTime.Now;
      }

      if (VolumeInstances != null)
      {
        // The table is emptied whatever the success flag, so Initialize must run again before more
        // processing.
        VolumeInstances.Clear();
      }
    }

    /// <summary>
    /// Gets the state by name of the volume.
    /// </summary>
    /// <param name="usnJournalData">The usn journal data.</param>
    /// <param name="volumeName">Name of the volume.</param>
    /// <returns>The Usn volume state by volume name.</returns>
    private UsnJournalVolumeStateDo GetStateByVolumeName(UsnJournalDataDo usnJournalData, string volumeName)
    {
      // Names compare case-insensitively; the first match wins on duplicates, and null means no
      // saved state, which Initialize replaces with a new empty state.
      return usnJournalData.Volumes.FirstOrDefault(item => item.VolumeName.Equals(volumeName, System.StringComparison.OrdinalIgnoreCase));
    }
  }
}
