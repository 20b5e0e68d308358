/*
 * Defines the folder record, plus the XML reader and writer used for folder.xml. The reader moves
 * forward element by element and stops on each "folder" element so its attributes can be taken.
 * The writer opens the "folders" root when it is built, writes one empty "folder" element per
 * record, and closes the root once, either explicitly or on Dispose.
 */
using System;
using System.IO;
using System.Xml;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using GarneVio.Service.Communication;

namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public class FolderMetadataInfo
    {
        public string Name { get; set; }
        public string FolderId { get; set; }

        public FolderMetadataInfo()
        {
        }

        public FolderMetadataInfo(string name, string folderId)
        {
            Name = name;
            FolderId = folderId;
        }
    }

    public class FolderMetadataXmlReader : IDisposable
    {
        private XmlTextReader reader;

        public FolderMetadataXmlReader(FileStream fs)
        {
            reader = new XmlTextReader(fs);
            // With a null resolver, external DTDs and entities referenced by the file are not
            // fetched.
            reader.XmlResolver = null;
        }

        public void Dispose()
        {
            if (reader != null)
                reader.Close();
            reader = null;
        }

        /// <summary>
        /// Skips every node that is not an element named "folder" and leaves the reader positioned
        /// on the next match. It returns false at the end of the document. Matches are made by name
        /// alone, at any depth.
        /// </summary>
        public bool Read()
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "folder")
                        return true;
                }
            }
            return false;
        }

        public FolderMetadataInfo GetMetadata()
        {
            FolderMetadataInfo metadataInfo = new FolderMetadataInfo();

            // A missing attribute becomes an empty string. An element without folderID therefore
            // matches a record whose FolderId is empty.
            metadataInfo.Name = reader.GetAttribute("name") ?? string.Empty;
            metadataInfo.FolderId = reader.GetAttribute("folderID") ?? string.Empty;

            return metadataInfo;
        }
    }

    class FolderMetadataXmlWriter : IDisposable
    {
        private XmlTextWriter writer;
        private bool endElementWritten;
        public FolderMetadataXmlWriter(Stream outputStream)
        {
            writer = new XmlTextWriter(outputStream, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            // The root start tag is written at construction, so every Write call must come before
            // WriteEndElement or Dispose.
            writer.WriteStartElement("folders");
        }

        public void WriteEndElement()
        {
            // The flag makes closing the root idempotent, so calling WriteEndElement and then
            // Dispose produces a single end tag.
            if (!endElementWritten)
            {
                writer.WriteEndElement();
                writer.Flush();
                endElementWritten = true;
            }
        }

        public void Dispose()
        {
            WriteEndElement();
            if (writer != null)
                writer.Close();
            writer = null;
        }

        public void Write(FolderMetadataInfo folderMetadataInfo)
        {
            writer.WriteStartElement("folder");
            writer.WriteAttributeString("name", folderMetadataInfo.Name);
            writer.WriteAttributeString("folderID", folderMetadataInfo.FolderId);
            writer.WriteEndElement();
        }
    }
}
