using System;
using GarneVio.Business.ResourceModel;

namespace GarneVio.Client.Views.Main
{
    internal class ResourceHash // stores files and folders for given folder to compare/restore
    {           
        private TimeSpan expire = new TimeSpan(0, 0, 0, 10); // don't try to take snapshot again within specified interval of last snapshot

        private string NodePath { get; set; } // path of "folder"
        private ServerFiles Files { get; set; }
        private ServerFolders Folders { get; set; }
        private ServerFolders Drives { get; set; }
        private Computers Computers { get; set; }
        private ServerMAPIResources MapiResources { get; set; }    
        private bool MapiOnly { get; set; }

        private DateTime SnapshotTime { get; set; }
        private bool SnapshotTaken { get; set; }

        public void TakeSnapshot(string nodePath, ServerFiles files, ServerFolders folders, ServerFolders drives, Computers computers, ServerMAPIResources mapiResources, bool mapiOnly)
        {
            // save NodePath, TreeView.SelectedNode.FullPath
            NodePath = nodePath;
            Files = files;
            Folders = folders;
            Drives = drives;
            Computers = computers;
            MapiResources = mapiResources;
            MapiOnly = mapiOnly;
            SnapshotTime = DateTime.Now;
            SnapshotTaken = true;
        }

        public bool CanUseSnapshot(string nodePath, bool mapiOnly)
        {
            if (SnapshotTaken && NodePath == nodePath && MapiOnly == mapiOnly)
            {
                return (DateTime.Now.Subtract(SnapshotTime) < expire); // don't try to take snapshot again if it's taken in less than specific interval
            }
            return false;
        }

        public void RestoreSnapshot
            (
                ref ServerFiles files,
                ref ServerFolders folders,
                ref ServerFolders drives,
                ref Computers computers,
                ref ServerMAPIResources mapiResources
            )
        {        
            files = Files;
            folders = Folders;
            drives= Drives;
            computers= Computers;
            mapiResources = MapiResources;
        }
    }
}
