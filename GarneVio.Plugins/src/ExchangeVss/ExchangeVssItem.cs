/*
 * Node of the VSS browse tree. It keeps links to its parent and children and, for store-level
 * nodes, the store metadata. Setting CheckBoxState cascades to the children and raises
 * CheckBoxStateChanged.
 */
using System.Collections.Generic;
using GarneVio.ExchangeVssHelper;
using GarneVio.Client.Shared.Common;
using GarneVio.Plugins.Enums;

namespace GarneVio.Plugins.ExchangeVss
{
    public class ExchangeVssItem : PluginBackupItem
    {

        public delegate void ExchangeVssItemChangeEventHandler(ExchangeVssItem item);
        /// <summary>
        /// Raised once for every node whose state is set, including each child reached by the
        /// cascade.
        /// </summary>
        public event ExchangeVssItemChangeEventHandler CheckBoxStateChanged;

        public bool Loaded { get; set; }

        public ExchangeStoreMetadata Metadata { get; set; }

        /// <summary>
        /// Indicates if this is a store level node
        /// </summary>
        public override bool IsBackupable
        {
            get
            {
            // Relies on the enum order: any type at or above ExchangeVssMailbox counts as
            // backupable, and the intermediate base-level nodes do not.
            return this.Type >= PluginBackupItemType.ExchangeVssMailbox;
            }
        }

        //Some logic for checkbox status

        public ExchangeVssItem Parent { get; set; }

        public List<ExchangeVssItem> Children = new List<ExchangeVssItem>();

        /// <summary>
        /// Declared with new, so a write made through a PluginBackupItem reference sets only the
        /// base value, with no cascade and no event. Checked and Unchecked spread recursively to
        /// all descendants, and any other state changes only this node. Children raise their events
        /// before this node raises its own.
        /// </summary>
        public new CheckBoxStates CheckBoxState
        {
            set
            {
                base.CheckBoxState = value;
            
            if(value == CheckBoxStates.Checked || value == CheckBoxStates.Unchecked){

            foreach (ExchangeVssItem store in Children)
            {
                store.CheckBoxState = value;
            }
            
            }
            if (CheckBoxStateChanged !=null){
            CheckBoxStateChanged(this);
            }
            }
            get { return base.CheckBoxState; }
        }

       
    }
}
