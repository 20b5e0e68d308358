/*
 * Holds a serializable record of one Exchange shadow-copy backup. It keeps the list of backed-up
 * files and the trimmed log, system and selected mailbox-store paths, and XML serialization writes
 * each mailbox path as a MailboxPath element with name and path attributes.
 */
using System;
using System.Collections.Generic;

namespace GarneVio.Business.Backuper.Plugins.ExchangeVss
{
    [Serializable]
    public class BackupedVssExchangeFiles
    {
        /// <summary>
        /// Both lists are created here, so a new record can be filled with Add and serializes as
        /// empty lists rather than null.
        /// </summary>
        public BackupedVssExchangeFiles()
        {
            Files = new List<BackupedVssExchangeFile>();
            MailboxesPaths = new List<NamePathPair>();
        }

        public List<BackupedVssExchangeFile> Files;

        /// <summary>
        /// Mailboxes database path.
        /// </summary>        
        public string DbPath;


        /// <summary>
        /// Logs path.
        /// </summary>
        public string LogsPath;

        /// <summary>
        /// Whole backup store system path.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public string SystemPath;

        /// <summary>
        /// Paths of the selected mailbox stores.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "MailboxPath", Type = typeof(NamePathPair))]
        public List<NamePathPair> MailboxesPaths;
    }

    [Serializable]
    public class NamePathPair
    {
        /// <summary>
        /// The parameterless constructor lets XML deserialization create an instance and then set
        /// Name and Path through their setters.
        /// </summary>
        public NamePathPair()
        {
        }
        
        public NamePathPair(string name, string path)
        {
            Name = name;
            Path = path;
        }

        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("path")]
        public string Path { get; set; }
    }
}
