using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GarneVio.Entities
{
    /// <summary>
    /// Finds where a local backup keeps a folder whose path was too long: under "[Truncated]\folderID" of the computer
    /// folder, the folder.xml of its nearest existing parent naming the folder ID.
    /// </summary>
    public class TruncatedDirectoriesPool
    {
        private readonly string computerFolder;

        public TruncatedDirectoriesPool(string computerFolder)
        {
            this.computerFolder = computerFolder;
        }

        public string this[string path]
        {
            get
            {
                var rest = new Stack<string>();
                var current = path.TrimEnd('\\', '/');
                while (!Directory.Exists(current))
                {
                    rest.Push(Path.GetFileName(current));
                    current = Path.GetDirectoryName(current);
                    if (string.IsNullOrEmpty(current))
                    {
                        return path;
                    }
                }

                var folderXml = Path.Combine(current, "folder.xml");
                if (rest.Count == 0 || !File.Exists(folderXml))
                {
                    return path;
                }

                var name = rest.Pop();
                var folderId = XDocument.Load(folderXml).Descendants("folder")
                    .Where(f => (string)f.Attribute("name") == name).Select(f => (string)f.Attribute("folderID")).FirstOrDefault();
                return folderId == null ? path : Path.Combine(new[] { computerFolder + "[Truncated]", folderId }.Concat(rest).ToArray());
            }
        }
    }
}
