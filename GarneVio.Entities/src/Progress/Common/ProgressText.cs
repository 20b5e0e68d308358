/*
 * Immutable progress captions: a state and a name, plus a SharedAction for file progress. Empty
 * stands for no text, and a SharedAction converts implicitly to a FileProgressText named after the
 * action.
 */
using System;

namespace GarneVio.Entities.Progress
{
    [Serializable]
    public class ProgressText
    {
        public static readonly ProgressText Empty = new ProgressText(string.Empty, string.Empty);

        public ProgressText(string state, string name)
        {
            State = state;
            Name = name;
        }

        public string State { get; private set; }

        public string Name { get; private set; }
    }

    [Serializable]
    public class FileProgressText : ProgressText
    {
        /// <summary>
        /// Hides the base Empty so that FileProgressText.Empty has the derived type.
        /// </summary>
        public new static readonly FileProgressText Empty = new FileProgressText(string.Empty, string.Empty);

        public FileProgressText(string state, string name) : base(state, name)
        {
        }

        /// <summary>
        /// State stays empty and Name is the enum name: SharedAction.CrcCheck gives Name
        /// "CrcCheck".
        /// </summary>
        public FileProgressText(SharedAction action) : base(string.Empty, action.ToString())
        {
            Action = action;
        }

        public SharedAction Action { get; private set; }

        public static implicit operator FileProgressText(SharedAction action)
        {
            return new FileProgressText(action);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FileProgressText;
            // Action counts too, and the string constructor leaves it at None, so new
            // FileProgressText("", "CrcCheck") doesn't equal the text converted from
            // SharedAction.CrcCheck; any non-FileProgressText gives false.
            return other != null && other.Action == Action && other.State == State && other.Name == Name;
        }

        public override int GetHashCode()
        {
            // Built from the same three fields Equals compares, so equal texts get equal hashes.
            return (State + "|" + Name).GetHashCode() ^ (int)Action;
        }
    }

    public enum SharedAction
    {
        None,
        NEW_FILE,
        SpaceCheck,
        CrcCheck,
        ShadowCopy,
        PreScriptRunning,
        PostScriptRunning,
        MapNetworkSource,
        UnmapNetworkSource,
        VssServiceStart,
        VssSnapshotCreate,
        VssSnapshotDelete,
        RepatchingResource,
        UnzippingFile,
        PreparingData,
        UploadingBatchFiles,
        DownloadingBatchFiles
    }
}
