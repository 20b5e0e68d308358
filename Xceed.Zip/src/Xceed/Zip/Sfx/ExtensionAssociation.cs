/*
 * Stores one file extension together with an application and a description, and raises a change
 * event whenever a property setter runs. The event is implemented explicitly, so subscribers must
 * go through INotifyChanges. NotifyListBase attaches that way when the object is inserted into a
 * list.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
    [ComVisible( false )]
    public class ExtensionAssociation : INotifyChanges
    {
        #region Constructors / Destructor

        #region ExtensionAssociation Constructors
        /// <summary>
        /// No argument is checked. Null values are stored as given and replace the empty defaults.
        /// </summary>
        public ExtensionAssociation( string extension, string application, string description )
        {
            m_extension = string.Empty;
            m_application = string.Empty;
            m_description = string.Empty;

            m_extension = extension;
            m_application = application;
            m_description = description;
        }
        #endregion

        #endregion

        #region Properties

        private string m_extension;
        private string m_application;
        private string m_description;

        [ComVisible( false )]
        public string Extension
        {
            [ComVisible( false )]
            get
            {
                return m_extension;
            }
            [ComVisible( false )]
            set
            {
                // Notification is raised on every set, even when the new value equals the old one.
                m_extension = value;
                OnChanged();
            }
        }

        [ComVisible( false )]
        public string Application
        {
            [ComVisible( false )]
            get
            {
                return m_application;
            }
            [ComVisible( false )]
            set
            {
                m_application = value;
                OnChanged();
            }
        }

        [ComVisible( false )]
        public string Description
        {
            [ComVisible( false )]
            get
            {
                return m_description;
            }
            [ComVisible( false )]
            set
            {
                m_description = value;
                OnChanged();
            }
        }

        #endregion

        #region INotifyChanges Members
        /// <summary>
        /// The explicit implementation keeps Changed off the public surface, and handlers live in
        /// the private ChangedStorage event.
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
            // With no subscribers the event is null and nothing is raised. Otherwise listeners
            // receive this object as sender and empty arguments.
            if( ChangedStorage != null )
                ChangedStorage( this, new EventArgs() );
        }
        #endregion
    }
}
