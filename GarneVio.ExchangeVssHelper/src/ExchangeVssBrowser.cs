/*
 * Asks VSS for its writers and, when the Exchange writer is present, groups its components into
 * stores. Component data arrives as parallel arrays indexed by component number.
 */
using System;
using System.Collections.Generic;
using GarneVio.ExchangeVssHelper.Wrappers;

namespace GarneVio.ExchangeVssHelper
{
    public class ExchangeVssBrowser
    {
        public const string ExchangeWriter = "Microsoft Exchange Writer";

        /// <summary>Stores (storage groups or databases at server level) with their databases, from the Exchange writer's components.</summary>
        public List<ExchangeStoreMetadata> GetStores()
        {
            var stores = new List<ExchangeStoreMetadata>();
            IVssWrapper vss = new VssXpWrapper();
            string[] writers;
            // A failing query, no writer list or no Exchange writer all give an empty list rather
            // than an error.
            if (vss.QueryWriters(out writers) != 0 || writers == null || Array.IndexOf(writers, ExchangeWriter) < 0) return stores;

            VssExchangeMetadata md = vss.GetExchangeMetadata();
            // Keys compare case-insensitively.
            var byPath = new Dictionary<string, ExchangeStoreMetadata>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < md.n_components; i++)
            {
                var item = new ExchangeStoreMetadataItem { Name = md.component_captions[i], Path = md.component_affected_paths[i], Volume = md.component_affected_volumes[i] };
                ExchangeStoreMetadata store;
                // A component whose logical path is already a key joins that store's Mailboxes;
                // one with a three-part logical path, such as "a\b\c", starts a store; any other
                // is dropped.
                if (byPath.TryGetValue(md.component_logicalpaths[i], out store))
                {
                    store.Mailboxes.Add(item);
                }
                else if (md.component_logicalpaths[i].Split('\\').Length == 3)
                {
                    // The new store takes the caption as its name and the component itself as both
                    // Logs and SystemsFiles.
                    store = new ExchangeStoreMetadata { Name = item.Name, LogicalPath = md.component_logicalpaths[i], Logs = item, SystemsFiles = item };
                    // Registered under the component's full path, the key that later lookups by
                    // logical path use.
                    byPath[md.component_fullpaths[i]] = store;
                    stores.Add(store);
                }
            }
            return stores;
        }
    }
}
