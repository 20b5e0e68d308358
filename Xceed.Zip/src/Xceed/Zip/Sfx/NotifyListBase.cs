/*
 * Adds change notification to ListBase by raising its own Changed event after each insert, remove,
 * set or clear. Items that implement INotifyChanges are subscribed when inserted or set, and
 * unsubscribed when removed, replaced or cleared. An edit to a contained item is therefore
 * forwarded as a change of the list itself.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Collections;

namespace Xceed.Zip.Sfx
{
    [ComVisible(false)]
    public class NotifyListBase : ListBase, INotifyChanges
    {
        #region INotifyChanges Members
        /// <summary>
        /// This is an explicit implementation, so subscribers cast the list to INotifyChanges, as
        /// ProgramGroup does with its item list.
        /// </summary>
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

        #region Constructors / Destructor

        internal NotifyListBase()
        {
        }

        internal NotifyListBase( NotifyListBase template )
            : base( template )
        {
        }
        #endregion

        #region Private Methods

        private void OnChanged()
        {
            if( ChangedStorage != null )
                ChangedStorage( this, new EventArgs() );
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// This handler is attached to every notifying item. It drops the item's sender and
        /// arguments and raises the list's event with the list as sender.
        /// </summary>
        internal void OnItemChanged( object sender, EventArgs e )
        {
            this.OnChanged();
        }

        #endregion

        #region Protected Methods

        protected override void OnInsertComplete( int index, object value )
        {
            INotifyChanges inotify = value as INotifyChanges;
            if( inotify != null )
                inotify.Changed += new ChangedEventHandler( this.OnItemChanged );

            this.OnChanged();
        }

        protected override void OnRemoveComplete( int index, object value )
        {
            INotifyChanges inotify = value as INotifyChanges;
            if( inotify != null )
                inotify.Changed -= new ChangedEventHandler( this.OnItemChanged );

            this.OnChanged();
        }

        protected override void OnClear( ref bool cancel )
        {
            // Detaches every current item so that items being cleared no longer report into this
            // list.
            foreach( object obj in this.Array )
            {
                INotifyChanges inotify = obj as INotifyChanges;
                if( inotify != null )
                    inotify.Changed -= new ChangedEventHandler( this.OnItemChanged );
            }
            this.OnChanged();
        }

        protected override void OnSetComplete( int index, object oldValue, object newValue )
        {
            INotifyChanges oldNotify = oldValue as INotifyChanges;
            if( oldNotify != null )
                oldNotify.Changed -= new ChangedEventHandler( this.OnItemChanged );

            // The variable is reused for the new value. Because the old item is detached first, an
            // item set over itself ends up subscribed exactly once.
            oldNotify = newValue as INotifyChanges;
            if( oldNotify != null )
                oldNotify.Changed += new ChangedEventHandler( this.OnItemChanged );

            this.OnChanged();
        }
        #endregion
    }
}
