using System;

namespace GarneVio.Updater.Shared.XmlPatcher
{
    /// <summary>
    /// The patches (XML text) for one file, and the versions between which they apply.
    /// </summary>
    public sealed class XmlPatchSet
    {
        public XmlPatchSet(string filePath, string patches, Version oldVersion, Version newVersion)
        {
            FilePath = filePath;
            Patches = patches;
            OldVersion = oldVersion;
            NewVersion = newVersion;
        }

        public string FilePath { get; private set; }

        public string Patches { get; private set; }

        public Version OldVersion { get; private set; }

        public Version NewVersion { get; private set; }
    }
}
