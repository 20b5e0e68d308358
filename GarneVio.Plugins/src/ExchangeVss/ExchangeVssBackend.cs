/*
 * Builds a lazily expanded browse tree of the Exchange stores that ExchangeVssBrowser reports.
 * GetRoot loads the store list into Stores and returns a base node named after the first segment
 * of the first store's logical path. LoadNodes then expands one node at a time by grouping the
 * stores under it on the next logical-path segment. GetRoot, or an assignment to Stores, must come
 * first, because IsStoreExist and LoadNodes iterate Stores.
 */
using System.Collections.Generic;
using GarneVio.ExchangeVssHelper;
using GarneVio.Plugins.Enums;
using System;

namespace GarneVio.Plugins.ExchangeVss
{
    public class ExchangeVssBackend
    {

        //Used to split strings on "/" and "\" just in case one goes missing
        readonly char[] splitters = { '\\', '/' };

        public IList<ExchangeStoreMetadata> Stores { get; set; }



        /// <summary>
        /// Returns null when no stores are found. Only Stores[0] is used to name the root. For
        /// example, a logical path "A\B\C" gives a root whose Text and FullPath are both "A".
        /// </summary>
        public ExchangeVssItem GetRoot()
        {
            
           
            ExchangeVssItem result = null;
            ExchangeVssBrowser browser = new ExchangeVssBrowser();
            // Every call queries the stores again and replaces the cached list.
            Stores = browser.GetStores();
            
            if (Stores !=null && Stores.Count > 0 )
            {
                var splitPath = Stores[0].LogicalPath.Split(splitters);
                result = new ExchangeVssItem
                {
                    Text = splitPath[0],
                    FullPath = splitPath[0],
                    
                    Type = PluginBackupItemType.ExchangeVssBaseNode
                };

               

          
            }

      
         

          return result;
        }

        /// <summary>
        /// Compares paths segment by segment and case-sensitively, treating "\" and "/" alike. An
        /// equal path counts as below. For example, "A\B\C" is below "A/B", but "A\BC" is not below
        /// "A\B" because the second segments differ.
        /// </summary>
        private bool IsPathBelow(string path, string parentPath)
        {
            string[] pathParts = path.Split(splitters);
            string[] parentParts = parentPath.Split(splitters);
            if (pathParts.Length < parentParts.Length)
                return false;
            for (int i = 0; i < parentParts.Length; i++)
            {
                if (pathParts[i] != parentParts[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Exact, case-sensitive comparison against store names. It throws NullReferenceException
        /// if Stores was never loaded.
        /// </summary>
        public bool IsStoreExist(string name)
        {
            bool exists = false;
            foreach (var store in Stores)
            {
                if (store.Name == name)
                {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Adds one level of children to parent. A store whose logical path has as many segments as
        /// the parent's FullPath becomes a leaf carrying its metadata. A deeper store yields only
        /// an intermediate node for the next segment. Loaded is set at the end, but the method
        /// appends to Children without checking it.
        /// </summary>
        public void LoadNodes (ExchangeVssItem parent)
        {
            List<ExchangeStoreMetadata> storesCopy = new List<ExchangeStoreMetadata>();
           
            //collect the stores below the parent into a new list
            foreach (var store in Stores)
            {
                if (IsPathBelow(store.LogicalPath, parent.FullPath))
                {
                    storesCopy.Add(store);
                }
            }
            
            //whenever we get a new item we add it to the list

            List<ExchangeVssItem> nodes = new List<ExchangeVssItem>();
            foreach (var store in storesCopy){

            string[] parentParts = parent.FullPath.Split(splitters);
            string[] storeParts = store.LogicalPath.Split(splitters);
            int index = parentParts.Length;

                ExchangeVssItem newItem = null;

                ExchangeVersionHelper versionHelper = new ExchangeVersionHelper();
                
                #region exchange 2007
                //split the sections, compare
                //if parent level == store level then we want that
                if (((int) versionHelper.InstalledExchangeVersion >= (int) EVssExchangeVersion.EVssExchangeVersion2007) && storeParts.Length == parentParts.Length)
                {
                   // On Exchange 2007 or later, a store at exactly the parent's level becomes a
                   // mailbox leaf named after the store.
                   newItem = new ExchangeVssItem
                    {
                        Text = store.Name,
                        Type = PluginBackupItemType.ExchangeVssMailbox,
                        FullPath = parent.FullPath + "\\" + store.Name,
                        Metadata = store
                    };
                }
               
                #endregion
                #region exchange 2003
                else if (((int) versionHelper.InstalledExchangeVersion < (int) EVssExchangeVersion.EVssExchangeVersion2007) && storeParts.Length == parentParts.Length)
                {
                    // Below 2007, the same kind of leaf is typed as a storage group instead.
                    newItem = new ExchangeVssItem
                    {
                        Text = store.Name,
                        Type = PluginBackupItemType.ExchangeVssStorageGroup,
                        FullPath = parent.FullPath + "\\" + store.Name,
                        Metadata = store
                    };
                }
                
                #endregion
                else
                {
                    // The store lies deeper, so only the next segment becomes a node. The deeper
                    // segments are created when that node is loaded in turn. These nodes have no
                    // Metadata.
                    if (storeParts.Length > parentParts.Length)
                    {
                        // The type counts up from ExchangeVssBaseNode by depth. For example,
                        // parent "A" (1 segment) and store path "A\B\C" give Text "B", FullPath
                        // "A\B" and type ExchangeVssBaseNode + 1.
                        newItem = new ExchangeVssItem
                        {
                            Text = storeParts[index],
                            Type = (PluginBackupItemType) ((int) PluginBackupItemType.ExchangeVssBaseNode + index),
                            FullPath = parent.FullPath + "\\" + storeParts[index]
                        };
                    }
                    
                }
                if (newItem != null){
                    // Stores that share the next segment collapse into one node: the first node
                    // with a given Text is kept and later ones are dropped.
                    if (nodes.Find(item => item.Text == newItem.Text) == null){
                        newItem.Parent = parent;
                        nodes.Add(newItem);
                    }
                }
            }

        


            parent.Loaded = true;
            parent.Children.AddRange(nodes);
        }
        
    }
}
