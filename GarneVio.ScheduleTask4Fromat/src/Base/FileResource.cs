/*
 * Resource entry for a file, built either empty for the serializer or from Data with an optional
 * Description.
 */
using System;

namespace GarneVio.ScheduleTask4Fromat.Base
{
    [Serializable]
    public class FileResource : BaseResource
    {
        public FileResource()
        { }

        public FileResource(string data, string description = null)
        {
            Data = data;
            Description = description;
        }
    }

}
