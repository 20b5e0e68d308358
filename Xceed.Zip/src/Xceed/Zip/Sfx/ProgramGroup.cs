/*
 * Represents a titled group whose entries live in a ProgramGroupItemList. Any change to the title,
 * to the list, or to an item inside the list is raised as this group's Changed event. The
 * constructor subscribes to the list, and since Items has no setter, that subscription covers the
 * one list for the group's lifetime.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Collections;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class ProgramGroup : INotifyChanges
    {
        #region Constructors / Destructor
        public ProgramGroup( string title )
        {
            m_title = string.Empty;
            m_itemList = new ProgramGroupItemList();

            // The title is stored as given. The subscription that follows needs the cast because
            // the list implements Changed explicitly.
            m_title = title;

            ( ( INotifyChanges )m_itemList ).Changed += new ChangedEventHandler( this.ListChanged );
        }
        #endregion

        #region Properties

        private string m_title;
        private ProgramGroupItemList m_itemList;

        [ComVisible( false )]
        public string Title
        {
            [ComVisible( false )]
            get
            {
                return m_title;
            }
            [ComVisible( false )]
            set
            {
                m_title = value;
                OnChanged();
            }
        }

        [ComVisible( false )]
        public ProgramGroupItemList Items
        {
            [ComVisible( false )]
            get
            {
                return m_itemList;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Relays a list change, including one bubbled up from an item, as a change of the group.
        /// </summary>
        private void ListChanged( object sender, EventArgs e )
        {
            OnChanged();
        }
        #endregion

        #region INotifyChanges Members
        event ChangedEventHandler INotifyChanges.Changed
        {
            add
            {
                ChangedStorage += value;
            }
            remove
            {
                ChangedStorage -= value;
            }
        }

        private event ChangedEventHandler ChangedStorage;

        #endregion

        #region Private Methods

        private void OnChanged()
        {
            if( ChangedStorage != null )
                ChangedStorage( this, new EventArgs() );
        }
        #endregion
    }
}
