/*
 * Holds a pair of source and destination file names and raises a change event from each setter, so
 * a FileCopyList holding it learns of edits. Subscribers attach through the explicit
 * INotifyChanges implementation.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class FileCopy : INotifyChanges
    {
        #region Constructors / Destructor

        #region FileCopy Constructors
        /// <summary>
        /// Arguments are stored as given, null included. No path check or file access happens here.
        /// </summary>
        public FileCopy( string sourceFileName, string destinationFileName )
        {
            m_sourceFileName = string.Empty;
            m_destFileName = string.Empty;

            m_sourceFileName = sourceFileName;
            m_destFileName = destinationFileName;
        }
        #endregion

        #endregion

        #region Properties

        private string m_sourceFileName;
        private string m_destFileName;

        [ComVisible( false )]
        public string SourceFileName
        {
            [ComVisible( false )]
            get
            {
                return m_sourceFileName;
            }
            [ComVisible( false )]
            set
            {
                m_sourceFileName = value;
                OnChanged();
            }
        }

        [ComVisible( false )]
        public string DestinationFileName
        {
            [ComVisible( false )]
            get
            {
                return m_destFileName;
            }
            [ComVisible( false )]
            set
            {
                // Any assignment raises the event, even one that leaves the value unchanged.
                m_destFileName = value;
                OnChanged();
            }
        }

        #endregion

        #region INotifyChanges Members
        /// <summary>
        /// Only callers holding an INotifyChanges reference can subscribe, as NotifyListBase does
        /// when the item is inserted.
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

        #region Private Methods

        private void OnChanged()
        {
            // Nothing happens when no handler is attached. Each raise creates a fresh EventArgs
            // with this object as sender.
            if( ChangedStorage != null )
                ChangedStorage( this, new EventArgs() );
        }
        #endregion
    }
}
