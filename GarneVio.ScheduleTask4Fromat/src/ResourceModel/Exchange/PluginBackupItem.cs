/*
 * Abstract base for plugin backup items, holding display text, path, type, length, backup method,
 * temporary file data and check box state. Most members are plain get/set properties over private
 * fields. BackupMethod, TempDirectoryBase, ZipFileName and IsBackupable are virtual, so subclasses
 * can change how they behave.
 */
using System;
using System.Collections;
using GarneVio.Client.Shared.Common;
using GarneVio.Plugins.Enums;

namespace GarneVio.ScheduleTask4Fromat.ResourceModel.Exchange
{
    /// <summary>
    /// Summary description for PluginBackupItem.
    /// </summary>
    [Serializable]
    public abstract class PluginBackupItem
    {
        private string text;
        private string fullPath;
        private PluginBackupItemType type;
        /// <summary>
        /// Length starts at zero and is not computed here; it holds whatever a caller sets.
        /// </summary>
        private long length;

        private PluginBackupMethod backupMethod;
        private string tempDirectoryBase;
        /// <summary>
        /// Has no initializer, so TempFiles is null until a caller assigns a list.
        /// </summary>
        private ArrayList tempFiles;

        private CheckBoxStates checkBoxState;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public string FullPath
        {
            get
            {
                return fullPath;
            }
            set
            {
                fullPath = value;
            }
        }

        public PluginBackupItemType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public long Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        public virtual PluginBackupMethod BackupMethod
        {
            get
            {
                return backupMethod;
            }
            set
            {
                backupMethod = value;
            }
        }

        public virtual string TempDirectoryBase
        {
            get
            {
                return tempDirectoryBase;
            }
            set
            {
                tempDirectoryBase = value;
            }
        }

        public ArrayList TempFiles
        {
            get
            {
                return tempFiles;
            }
            set
            {
                tempFiles = value;
            }
        }

        /// <summary>
        /// The base has no zip file name and returns null, so callers must handle null unless a
        /// subclass overrides this property.
        /// </summary>
        public virtual string ZipFileName
        {
            get { return null; }
        }

        public virtual bool IsBackupable
        {
            get { return true; }
            // The setter discards the value, so assigning false through this base property leaves
            // IsBackupable true.
            set { }
        }

        public CheckBoxStates CheckBoxState
        {
            get { return checkBoxState; }
            set { checkBoxState = value; }
        }
    }
}
