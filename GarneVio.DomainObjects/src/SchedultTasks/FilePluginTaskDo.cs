/*
 * Describes a scheduled file plugin task: which files and folders to take, the include and exclude
 * filters, journal data and mapped drives. The constructor fills the inherited identity fields and
 * creates every collection and the journal object, so a new task holds no null members.
 * XmlSerializer writes all properties except VssMappings under the FilePluginTask type name.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Runtime.InteropServices;

using GarneVio.DomainObjects.Filters;
using GarneVio.DomainObjects.MapDrives;
using GarneVio.DomainObjects.Plugins;
using GarneVio.DomainObjects.Resources;
using GarneVio.DomainObjects.UserJournal;

namespace GarneVio.DomainObjects.SchedultTasks
{
    [Serializable]
    [XmlType(TypeName = "FilePluginTask")]
    [ComVisible(false)]
    public class FilePluginTaskDo : AbstractPluginTaskDo
    {
        public FilePluginTaskDo( )
        {
            Description            = "File plugin";
            VendorName             = String.Empty;
            PluginId               = "FE6F48F4-DA1B-4F68-872F-6D4ADD3816E5";
            Files                  = new List<ResourceDo>( );
            Folders                = new List<ResourceDo>( );
            ExceptFilesFilter      = new List<FilterItemDo>( );
            OnlyFilesFilter        = new List<FilterItemDo>( );
            // Starts on, unlike the bool default, so a caller must clear it to turn it off.
            VssEnabled             = true;
            VssMappings            = new Dictionary<string, string>( );
            UsnJournalData         = new UsnJournalDataDo( );
            // -1 lies outside any list index, so it cannot be mistaken for a valid position.
            FailedMapDriveIndex    = -1;
            MappedDrives           = new List<MapDriveInfoDo>( );
        }

        [ComVisible(false)]
        public List<ResourceDo> Files { get; set; }

        [ComVisible(false)]
        public List<ResourceDo> Folders { get; set; }

        [ComVisible(false)]
        public DataFilterType FilterType { get; set; }

        [ComVisible(false)]
        public List<FilterItemDo> ExceptFilesFilter { get; set; }

        [ComVisible(false)]
        public List<FilterItemDo> OnlyFilesFilter  { get; set; }

        /// <summary>
        /// XmlSerializer cannot handle a Dictionary, so this map is kept out of the XML. After
        /// deserialization it holds only the empty map the constructor made.
        /// </summary>
        [XmlIgnore]
        [ComVisible(false)]
        public Dictionary<String, String> VssMappings { get; set; }

        [ComVisible(false)]
        public UsnJournalDataDo UsnJournalData { get; set; }

        [ComVisible(false)]
        public Boolean VssEnabled { get; set; }

        [ComVisible(false)]
        public Int32 FailedMapDriveIndex { get; set; }

        [ComVisible(false)]
        public List<MapDriveInfoDo> MappedDrives { get; set; }
    }
}
