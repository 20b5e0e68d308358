/*
 * Stores a description and a file to open for one group entry, raising a change event from each
 * setter so the containing list and group hear of edits. Subscribing is possible only through the
 * explicit INotifyChanges member.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
	[ComVisible(false)]
	public class ProgramGroupItem : INotifyChanges
	{
		#region Constructors / Destructor

		#region ProgramGroupItem Constructors
		/// <summary>
		/// Both strings are stored as given, including null, and replace the empty defaults.
		/// </summary>
		public ProgramGroupItem(string description, string fileToOpen)
		{
            m_description = string.Empty;
            m_fileName = string.Empty;

			m_description = description;
			m_fileName = fileToOpen;
		}
		#endregion

		#endregion

		#region Properties

        private string m_description;
        private string m_fileName;
		
		[ComVisible(false)]
		public string Description
		{
			[ComVisible(false)]
			get
			{
				return m_description;
			}
			[ComVisible(false)]
			set
			{
				m_description = value;
				OnChanged();
			}
		}

		[ComVisible(false)]
		public string FileToOpen
		{
			[ComVisible(false)]
			get
			{
				return m_fileName;
			}
			[ComVisible(false)]
			set
			{
				// Raises the event on every assignment, whether or not the value differs.
				m_fileName = value;
				OnChanged();
			}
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
            // With no handler, no event is raised. Otherwise handlers get this item as sender.
            if( ChangedStorage != null )
                ChangedStorage( this, new EventArgs() );
        }
        #endregion
	}
}
