/*
 * Resource entry for a folder; like the file and computer entries, it only sets the inherited Data
 * and Description.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.Base
{
    [Serializable]
    public class FolderResource : BaseResource
    {
        public FolderResource()
        { }

        public FolderResource(string data, string description = null)
        {
            Data = data;
            Description = description;
        }
    }

}
