/*
 * Serializable description of an Exchange store and its databases, filled by ExchangeVssBrowser
 * from the Exchange writer's components.
 */
using System;
using System.Collections.Generic;

namespace GarneVio.ExchangeVssHelper
{
    [Serializable]
    public class ExchangeStoreMetadata
    {
        public string Name { get; set; }
        public string LogicalPath { get; set; }
        /// <summary>
        /// Logs and Mailboxes start non-null, so items can be added at once; SystemsFiles stays
        /// null until set.
        /// </summary>
        public ExchangeStoreMetadataItem Logs { get; set; } = new ExchangeStoreMetadataItem();
        public ExchangeStoreMetadataItem SystemsFiles { get; set; }
        public List<ExchangeStoreMetadataItem> Mailboxes { get; set; } = new List<ExchangeStoreMetadataItem>();
    }

    [Serializable]
    public class ExchangeStoreMetadataItem
    {
        public string Name { get; set; }
        /// <summary>
        /// Path and Volume are the component's affected path and volume.
        /// </summary>
        public string Path { get; set; }
        public string Volume { get; set; }
        public bool Selected { get; set; }
    }
}
