/*
 * Records a skipped resource with its path, optional type and message, and the skip group that
 * explains why.
 */
using GarneVio.Entities.Logging.Groups;
using Alphaleonis.Win32.Filesystem;
using System;

namespace GarneVio.Entities.Logging
{
    [Serializable]
    public class SkipInfo
    {
        [Obsolete]
        public SkipInfo(string resourceName, ISkipGroup group)
        {
            this.Group = group;
            // The name is corrected once here; ResourceType stays null with the obsolete
            // constructors.
            this.ResourceName = VssNameCorrector.CorrectName(resourceName);
        }

        public SkipInfo(string resourceName, Type resourceType, ISkipGroup group)
        {
            this.Group = group;
            this.ResourceName = VssNameCorrector.CorrectName(resourceName);
            this.ResourceType = resourceType;
        }

        [Obsolete]
        public SkipInfo(string resourceName, string message, ISkipGroup group)
            : this(resourceName, group)
        {
            this.Message = message;
        }

        public SkipInfo(string resourceName, Type resourceType, string message, ISkipGroup group)
            : this(resourceName, resourceType, group)
        {
            this.Message = message;
        }

        private string resourceName;
        public string ResourceName 
        { 
            get
            {
                // The stored value stays as corrected; each read passes it through
                // Path.GetRegularPath.
                return Path.GetRegularPath(resourceName);
            }
            private set
            {
                resourceName = value;
            }
        }
        
        public Type ResourceType { get; private set; }

        public string Message { get; private set; }

        public ISkipGroup Group { get; private set; }

        public override string ToString()
        {
            // Example: "C:\a.txt" with message "locked" prints "C:\a.txt - locked"; an empty or
            // null message prints only the path.
            if (!string.IsNullOrEmpty(Message))
            {
                return ResourceName + " - " + Message;
            }
            return ResourceName;
        }
    }
}
