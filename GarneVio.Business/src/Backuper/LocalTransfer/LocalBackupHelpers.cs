/*
 * Derives a source file name from a backup metadata name by dropping its last two dot-separated
 * parts.
 */
using System.Xml;

namespace GarneVio.Business.Backuper.LocalTransfer
{
    public class LocalBackupHelpers
    {
        public LocalBackupHelpers()
        {
        }

        public static string GetOriginalFileNameFromMetadata(XmlNode metaDataNode)
        {
            return GetOriginalFileNameFromName(metaDataNode.Attributes.GetNamedItem("name").InnerText);
        }

        public static string GetOriginalFileNameFromName(string metadataName)
        {
            var sourceFileNameParts = metadataName.Split('.');
            var sourceFileName = "";
            // Names with fewer than three parts give an empty string.
            if (sourceFileNameParts.Length > 2)
            {
                sourceFileName = sourceFileNameParts[0];
                // Joins every part except the last two. For example, "a.b.txt.1.meta" gives
                // "a.b.txt".
                for (int i = 1; i < sourceFileNameParts.Length - 2; i++)
                {
                    sourceFileName += "." + sourceFileNameParts[i];
                }

            }

            return sourceFileName;
        }
    }
}
