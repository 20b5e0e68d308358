/*
 * Represents one Exchange store chosen for backup, keeping its path in Name and, for VSS backups,
 * parsed ExchangeStoreMetadata in Data. The path constructor and the metadata constructor convert
 * between the backslash path and the metadata's logical path and name. The backup settings live in
 * an ExchangeResourceDo that GetResourceDo hands out.
 */
using System;
using System.IO;
using GarneVio.DomainObjects;
using GarneVio.DomainObjects.Resources;
using GarneVio.ExchangeVssHelper;
using System.Xml.Serialization;
using GarneVio.Diagnostics.Interfaces;
using GarneVio.KnownObjects.Framework;
using GarneVio.Entities.Settings;

namespace GarneVio.Business.ResourceModel
{
    [Serializable]
    public class ClientExchangeStore : Resource
    {
        public const string ExchangeVssStoreName = "Microsoft Information Store";

        /// <summary>
        /// XmlIgnore keeps Data out of XML serialization, so an object restored that way has Data
        /// left null.
        /// </summary>
        [XmlIgnore]
        public ExchangeStoreMetadata Data { get; set; }

        protected readonly ExchangeResourceDo ExchangeResourceDo = new ExchangeResourceDo();

        public ClientExchangeStore()
        {}

        public ClientExchangeStore(string path)
        {
            Name = path;
        }

        public override ResourceDo GetResourceDo()
        {
            // Name is copied in on every call, so the returned object reflects renames made after
            // construction. The same instance is returned each time.
            ExchangeResourceDo.Name = Name;
            return ExchangeResourceDo;
        }

        public ForceFullBackupType ForeBackupMethod
        {
            get { return ExchangeResourceDo.ForceBackupMethod; }
            set { ExchangeResourceDo.ForceBackupMethod = value; }
        }

        public ClientExchangeStore(string path, bool useVss)
        {
            Name = path;
            if (useVss)
            {
                Data = new ExchangeStoreMetadata();
                char separator = '\\';
                // The path needs at least one backslash, or path1[1] throws. For SRV\SG1\DB1 the
                // logical path becomes SRV\Microsoft Information Store\SG1 and Data.Name becomes
                // DB1. With four segments, the fourth is taken as a selected mailbox and dropped
                // from Name.
                string[] path1 = path.Split(separator);
                Data.LogicalPath = String.Format("{1}{0}{2}{0}{3}", separator, path1[0], ClientExchangeStore.ExchangeVssStoreName, path1[1]);
                if (path1.Length == 2)
                {
                    Data.Name = path1[1];
                }
                else if (path1.Length == 3)
                {
                    Data.Name = path1[2];
                }
                else if (path1.Length == 4)
                {
                    Data.Name = path1[2];
                    Data.Mailboxes.Add(new ExchangeStoreMetadataItem { Name = path1[3], Selected = true });
                    Name = String.Format("{1}{0}{2}{0}{3}", separator, path1[0], path1[1], path1[2]);
                }
            }
            
        }

        public ClientExchangeStore(ExchangeStoreMetadata data)
        {
            char separator = '\\';
            // Reverses the three-segment case above: logical path SRV\Microsoft Information
            // Store\SG1 with Data.Name DB1 gives Name SRV\SG1\DB1. The logical path must have at
            // least three segments.
            string[] path1 = data.LogicalPath.Split(separator);
            Name = String.Format("{1}{0}{2}{0}{3}", separator, path1[0], path1[2], data.Name);
            Data = data;
        }

        public void SetDo(ExchangeResourceDo exchangeTaskDo)
        {
            ForeBackupMethod = exchangeTaskDo.ForceBackupMethod;
        }
    }
}
