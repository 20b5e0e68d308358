/*
 * Describes a VHD file and maps it to XML, with Path and ParentPath as elements, sizes and flags
 * as attributes, and a nested Parent of the same type. Two factory methods build instances from
 * XML text that holds PROPERTY elements keyed by a NAME attribute. LoadFromXml reads every field,
 * while LoadFromSettingDataXml reads only the maximum size, type and parent path. Both look up
 * values through GetXmlNodeValue. Equality and hashing depend on Path alone.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace GarneVio.Plugins.HyperV
{
    [XmlRoot("VHD"), Serializable()]
    public class VMDiskInformation
    {
        /// <summary>
        /// Full path to vhd file
        /// </summary>
        [XmlElement("Path")]
        public String Path { get; set; }

        /// <summary>
        /// Size of vhd file
        /// </summary>
        [XmlAttribute("Size")]
        public UInt64 FileSize { get; set; }

        /// <summary>
        /// Max internal size of vhd file
        /// </summary>
        [XmlAttribute("MaxInternalSize")]
        public UInt64 MaxInternalSize { get; set; }

        /// <summary>
        /// Type indicator
        /// </summary>
        [XmlAttribute("Type")]
        public UInt16 Type { get; set; }

        /// <summary>
        /// In use flag
        /// </summary>
        [XmlAttribute("InUse")]
        public Boolean InUse { get; set; }

        /// <summary>
        /// Is in saved state flag
        /// </summary>
        [XmlAttribute("InSavedState")]
        public Boolean InSavedState { get; set; }

        /// <summary>
        /// Path to parent vhd file
        /// </summary>
        [XmlElement("ParentPath")]
        public String ParentPath { get; set; }

        /// <summary>
        /// Information about the parent vhd file
        /// </summary>
        [XmlElement("Parent", Type = typeof(VMDiskInformation))]
        public VMDiskInformation Parent { get; set; }

        /// <summary>
        /// Two disks are equal when their Path strings match exactly (ordinal, case-sensitive);
        /// sizes, flags and parents are ignored. Path must be set on this instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            VMDiskInformation disk = obj as VMDiskInformation;
            return disk != null && Path.Equals(disk.Path);
        }

        /// <summary>
        /// Hashes Path only, to stay consistent with Equals, so disks sharing a path land in the
        /// same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }


        /// <summary>
        /// Path comes from the argument, not the XML. Each numeric and Boolean property must be
        /// present, since Parse throws on null. Boolean.Parse accepts "True" or "false" in any
        /// case.
        /// </summary>
        public static VMDiskInformation LoadFromXml(string imagePath, string xml)
        {
            var xDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xml);
            
            return new VMDiskInformation
            {
                Path = imagePath,
                FileSize = UInt64.Parse(GetXmlNodeValue(xDoc, "FileSize")),
                MaxInternalSize = UInt64.Parse(GetXmlNodeValue(xDoc, "MaxInternalSize")),
                Type = UInt16.Parse(GetXmlNodeValue(xDoc, "Type")),
                InUse = Boolean.Parse(GetXmlNodeValue(xDoc, "InUse")),
                InSavedState = Boolean.Parse(GetXmlNodeValue(xDoc, "InSavedState")),
                ParentPath = GetXmlNodeValue(xDoc, "ParentPath"),
            };
        }

        /// <summary>
        /// FileSize stays 0 and both flags stay false. A missing MaxInternalSize or Type property
        /// makes Parse throw.
        /// </summary>
        public static VMDiskInformation LoadFromSettingDataXml(string imagePath, string xml)
        {
            var xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.LoadXml(xml);

            var diskInformation = new VMDiskInformation();
            {
                diskInformation.Path = imagePath;
                diskInformation.FileSize = 0;
                diskInformation.MaxInternalSize = 0;
                diskInformation.Type = 0;
                diskInformation.InUse = false;
                diskInformation.InSavedState = false;
                // This empty default is overwritten below, so ParentPath ends up null when the XML
                // has no ParentPath property.
                diskInformation.ParentPath = "";
                diskInformation.Path = imagePath;
                diskInformation.MaxInternalSize = UInt64.Parse(GetXmlNodeValue(xDoc, "MaxInternalSize"));
                diskInformation.Type = UInt16.Parse(GetXmlNodeValue(xDoc, "Type"));
                diskInformation.ParentPath = GetXmlNodeValue(xDoc, "ParentPath");
            };

            return diskInformation;
        }

        private static String GetXmlNodeValue(XmlDocument document, String nodeName)
        {
            string xmlPath = "//PROPERTY[@NAME = '" + nodeName + "']/VALUE/child::text()";

            var xmlNode = document.SelectSingleNode(xmlPath);

            // Returns null when the property is absent or its VALUE element has no text.
            if (xmlNode == null) return null;

            return xmlNode.Value;
        }
    }
}
