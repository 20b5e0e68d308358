/*
 * Tracks one volume's change journal between runs. The constructor compares the stored state with
 * the live journal to decide whether the volume changed. CreateSnapshot reads every matching entry
 * since the stored position and moves State to the new position. ProcessDirectory and
 * IsFileChanged match those entries to file-system objects by reference number, so CreateSnapshot
 * must succeed before either is called. Refresh updates State only when no snapshot was taken, so
 * the state the caller saves is current either way.
 */
using System.Collections.Generic;
using System.Linq;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Client.Shared.Technologies.UsnJournal.NativeWin32;
using GarneVio.DomainObjects.UserJournal;

namespace GarneVio.Client.Shared.Technologies.UsnJournal
{
  /// <summary>
  /// Process volume changes
  /// </summary>
  public class VolumeProcessor
  {
    /// <summary>
    /// The default reason mask
    /// </summary>
    private const UsnReasonCode DefaultReasonMask = UsnReasonCode.USN_REASON_DATA_OVERWRITE
      | UsnReasonCode.USN_REASON_DATA_EXTEND
      | UsnReasonCode.USN_REASON_DATA_TRUNCATION
      | UsnReasonCode.USN_REASON_NAMED_DATA_OVERWRITE
      | UsnReasonCode.USN_REASON_NAMED_DATA_TRUNCATION
      | UsnReasonCode.USN_REASON_FILE_CREATE
      | UsnReasonCode.USN_REASON_FILE_DELETE
      | UsnReasonCode.USN_REASON_RENAME_OLD_NAME
      | UsnReasonCode.USN_REASON_RENAME_NEW_NAME
      | UsnReasonCode.USN_REASON_STREAM_CHANGE
      | UsnReasonCode.USN_REASON_CLOSE;
    
    /// <summary>
    /// The current usn state
    /// </summary>
    private Win32Api.USN_JOURNAL_DATA currentUsnState;

    /// <summary>
    /// The changed usn entries
    /// </summary>
    private List<UsnEntry> changedUsnEntries;

    /// <summary>
    /// Initializes a new instance of the <see cref="VolumeProcessor"/> class.
    /// </summary>
    /// <param name="volumeName">Name of the volume.</param>
    /// <param name="journalState">State of the journal.</param>    
    public VolumeProcessor(string volumeName, UsnJournalVolumeStateDo journalState)
    {
      VolumeName = volumeName;
      State = journalState;

      // The journal wrapper is built for this volume name and used for every later journal call.
      UsnJournal = new NtfsUsnJournal(volumeName);

      // An empty stored name means no saved state existed, so the volume counts as changed.
      if (string.IsNullOrEmpty(State.VolumeName))
      {
        IsChanged = true;
      }
      else
      {
        // A different journal id means the stored NextUsn belongs to another journal instance and
        // can't be used as a starting point.
        var volumeState = GetState();
        if (State.UsnJournalId != volumeState.UsnJournalId)
        {
          IsChanged = true;
        }
      }
    }

    /// <summary>
    /// Gets or sets the name of the volume.
    /// </summary>
    /// <value>
    /// The name of the volume.
    /// </value>
    public string VolumeName { get; private set; }

    /// <summary>
    /// Gets or sets the usn journal.
    /// </summary>
    /// <value>
    /// The usn journal.
    /// </value>
    public NtfsUsnJournal UsnJournal { get; private set; }

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>
    /// The state.
    /// </value>
    public UsnJournalVolumeStateDo State { get; private set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is changed.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is changed; otherwise, <c>false</c>.
    /// </value>
    public bool IsChanged { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is snapshot created.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is snapshot created; otherwise, <c>false</c>.
    /// </value>
    public bool IsSnapshotCreated
    {
      // The journal id is zero until CreateSnapshot succeeds and stores the journal data.
      get { return currentUsnState.UsnJournalID != 0; }
    }

    /// <summary>
    /// Creates the usn journal snapshot.
    /// </summary>
    /// <returns>The usn journal return code.</returns>
    public UsnJournalReturnCode CreateSnapshot()
    {
      // Get information about changed files.
      List<UsnEntry> usnEntries;
      Win32Api.USN_JOURNAL_DATA newUsnState;
      // Reads entries from the stored NextUsn under the stored journal id, keeping only reasons in
      // DefaultReasonMask.
      var retCode = UsnJournal.GetUsnJournalEntries(State.NextUsn, State.UsnJournalId, (uint)DefaultReasonMask, out usnEntries, out newUsnState);
      if (retCode == UsnJournalReturnCode.ERROR_SUCCESS)
      {
        // On failure the entry list and journal data are left untouched, so IsSnapshotCreated
        // stays false and a later call can retry.
        changedUsnEntries = usnEntries; // assigned only on success
        currentUsnState = newUsnState;

        // Create new state - WITHOUT ID.
        State = new UsnJournalVolumeStateDo(VolumeName, newUsnState.NextUsn, newUsnState.UsnJournalID);
      }

      return retCode;
    }

    /// <summary>
    /// Determines whether the specified file changed.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <returns>.</returns>
    public bool IsFileChanged(string file)
    {
      // Reads the list filled by CreateSnapshot, so a snapshot must exist first.
      return ProcessFile(file, UsnJournal, changedUsnEntries);
    }

    /// <summary>
    /// Processes the directory with sub directories.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="changedUsnEntries">The changed usn entries.</param>
    /// <param name="changedFiles">The changed files.</param>
    /// <returns></returns>
    public bool ProcessDirectory(DirectoryInfo directory, bool processSubDirectories, ref List<string> changedFiles, ref List<string> missedFiles)
    {
      // Maps each full path to the OR of every reason recorded for it.
      var itemsToProcess = new Dictionary<string, UsnReasonCode>();

      // Search for files and directories.
      var result = ProcessDirectory(directory, changedUsnEntries, ref itemsToProcess);
      // The inner overload always returns true, so this branch always runs.
      if (result)
      {
        foreach (var item in itemsToProcess)
        {
          // Each path is sorted once, using its merged reasons, into missed or changed.
          if (IsItemMissed(item.Value))
          {
            missedFiles.Add(item.Key);
          }
          else
          {
            changedFiles.Add(item.Key);
          }
        }
      }

      // With recursion each subdirectory gets its own map and is processed on its own; the result
      // is false if any call returns false.
      if (processSubDirectories)
      {
        // Search for sub directories.
        var subDirectories = directory.GetDirectories();
        foreach (var item in subDirectories)
        {
          result &= ProcessDirectory(item, true, ref changedFiles, ref missedFiles);
        }
      }

      return result;
    }

    /// <summary>
    /// Processes the directory.
    /// </summary>
    /// <param name="directory">The parent directory.</param>
    /// <param name="usnEntries">The usn entries.</param>
    /// <param name="changedFiles">The changed files.</param>
    /// <returns>true, if successfull; otherwise, false</returns>
    protected bool ProcessDirectory(DirectoryInfo directory, List<UsnEntry> usnEntries, ref Dictionary<string, UsnReasonCode> changedFiles)
    {
      // Entries are matched on their parent reference, so the directory's own file id is the key.
      ulong directoryReferenceNumber = Win32Api.GetFileId(directory.FullName);
      // A zero id is treated as a failed lookup; the directory contributes nothing but the method
      // still reports success.
      if (directoryReferenceNumber != 0)
      {
        // Search for all changed files in changes list.
        var itemsToProcess = usnEntries.FindAll(item => item.ParentFileReferenceNumber == directoryReferenceNumber);
        foreach (var item in itemsToProcess)
        {
          // Build file full name.
          var itemName = Path.Combine(directory.FullName, item.Name);
          // The raw reason field is cast to the reason-code enum so it can be merged and tested.
          var reasonCode = (UsnReasonCode)item.Reason;

          // Check if file already in changes list (may happen if file changed multiple times).
          if (!changedFiles.ContainsKey(itemName))
          {
            // First entry seen for this path.
            changedFiles.Add(itemName, reasonCode);
          }
          else
          {
            // Repeated entries are OR-merged: a file created and then deleted ends with
            // CREATE|DELETE, which IsItemMissed treats as changed, not missed.
            changedFiles[itemName] |= reasonCode;
          }
        }
      }

      // Always true, whatever was found.
      return true;
    }

    /// <summary>
    /// Determines whether the specified file path is changed.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="usnJournal">The usn journal.</param>
    /// <returns>True if changed, false otherwise.</returns>
    protected bool ProcessFile(string filePath, NtfsUsnJournal usnJournal, List<UsnEntry> usnEntries)
    {
      // If the file can't be looked up in the journal, it counts as changed.
      var result = true;

      var fileInfo = usnJournal.GetFileInfoDir(filePath);
      if (fileInfo != null)
      {
        // Entries are matched by the file's own reference number, not its name.
        var itemsToProcess = usnEntries.FindAll(e => e.FileReferenceNumber == fileInfo.FileReferenceNumber);
        if (itemsToProcess.Count > 0)
        {
          // Any single entry that marks the file as missing makes the result false.
          if (itemsToProcess.Any(usnEntry => IsItemMissed((UsnReasonCode)usnEntry.Reason)))
          {
            result = false;
          }
        }
        else
        {
          // No entries means nothing happened to the file since the stored position, so it counts
          // as unchanged.
          result = false;
        }
      }

      return result;
    }

    /// <summary>
    /// Refreshes this instance.
    /// </summary>
    public void Refresh()
    {
      if (!IsSnapshotCreated)
      {
        // Without a snapshot, the live journal position becomes the state to persist.
        State = GetState();
      }
    }

    /// <summary>
    /// Gets the state.
    /// </summary>
    /// <returns>The Journal Volume State.</returns>
    protected UsnJournalVolumeStateDo GetState()
    {
      Win32Api.USN_JOURNAL_DATA journalData = new Win32Api.USN_JOURNAL_DATA();
      // The struct is passed by ref for the journal call to fill in; the call's return value is
      // not checked.
      UsnJournal.GetUsnJournalState(ref journalData);
      return new UsnJournalVolumeStateDo(VolumeName, journalData.NextUsn, journalData.UsnJournalID);
    }

    /// <summary>
    /// Determines whether the specified code is missed.
    /// </summary>
    /// <param name="code">The code.</param>
    /// <returns>True, if item missed, false - otherwise.</returns>
    protected bool IsItemMissed(UsnReasonCode code)
    {
      // An item is missed when DELETE or RENAME_OLD_NAME is set, unless both rename flags, DELETE
      // with CREATE, or DELETE with RENAME_NEW_NAME are also set. For example, DELETE alone or
      // RENAME_OLD_NAME alone is missed, while RENAME_OLD_NAME|RENAME_NEW_NAME and DELETE|CREATE
      // are not.
      return !((code & UsnReasonCode.USN_REASON_RENAME_OLD_NAME) == UsnReasonCode.USN_REASON_RENAME_OLD_NAME &&
                (code & UsnReasonCode.USN_REASON_RENAME_NEW_NAME) == UsnReasonCode.USN_REASON_RENAME_NEW_NAME) 
                 && !((code & UsnReasonCode.USN_REASON_FILE_DELETE) == UsnReasonCode.USN_REASON_FILE_DELETE && (code & UsnReasonCode.USN_REASON_FILE_CREATE) == UsnReasonCode.USN_REASON_FILE_CREATE) 
                 && !((code & UsnReasonCode.USN_REASON_FILE_DELETE) == UsnReasonCode.USN_REASON_FILE_DELETE && (code & UsnReasonCode.USN_REASON_RENAME_NEW_NAME) == UsnReasonCode.USN_REASON_RENAME_NEW_NAME) 
                 && ((code & UsnReasonCode.USN_REASON_FILE_DELETE) == UsnReasonCode.USN_REASON_FILE_DELETE || (code & UsnReasonCode.USN_REASON_RENAME_OLD_NAME) == UsnReasonCode.USN_REASON_RENAME_OLD_NAME);
    }
  }
}
