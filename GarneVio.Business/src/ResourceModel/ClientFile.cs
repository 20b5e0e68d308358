/*
 * A single file selected for backup. It records the volume root of its path and can carry a VSS
 * path with the drive letter swapped.
 */
using System;
using System.IO;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using System.Xml.Serialization;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;


namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientFile : Resource
    {
        public ClientFile()
        { }

        public ClientFile(string fileName)
            : base(fileName)
        {
            SetVolume(fileName);
        }

        public override void Delete(DeleteCriteria criteria)
        {
            new FileInfo(Name).Delete();
        }

        public string LocalVolume { get; set; }

        private void SetVolume(string filePath)
        {
            string[] path = filePath.Split('\\');
            // C:\dir\a.txt gives LocalVolume C:\, while a UNC path or a path without a backslash
            // leaves it null.
            if (path.Length > 1 && !string.IsNullOrEmpty(path[0]))
            {
                LocalVolume = path[0] + "\\";
            }
        }

        public void ChangeDriveLetter(string originalDrive, string newDrive)
        {
            if (string.IsNullOrEmpty(VssName))
            {
                VssName = Name;
            }
            // VssName is seeded from Name on first use and cleared by ResetVssName. Replace
            // changes every occurrence, so replacing C: with X: turns C:\data into X:\data.
            VssName = VssName.Replace(originalDrive, newDrive);
        }

        public void ResetVssName()
        {
            VssName = null;
        }

    }
}
