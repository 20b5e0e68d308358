/*
 * Base class for nodes of the in-memory file tree. Each node holds a link to its parent folder
 * handler, its own name, attributes and timestamps, plus an existence flag that only subclasses
 * change. Renames go through the parent, and the root is found by walking up the parent chain.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
	internal abstract class MemoryHandler
	{
		#region public properties

		[ComVisible( false )]
		public MemoryFolderHandler Parent
		{
			[ComVisible( false )]
			get { return m_parent; }
		}

		[ComVisible( false )]
		public virtual MemoryRootHandler Root
		{
			[ComVisible( false )]
			get { return m_parent.Root; }
		}

		[ComVisible( false )]
		public abstract string FullName
		{
			[ComVisible( false )]
			get;
		}

		[ComVisible( false )]
		public string Name
		{
			[ComVisible( false )]
			get { return m_name; }

			[ComVisible( false )]
			set
			{
				if( m_parent == null )
					throw new FileSystemInternalException( "Attempting to rename root MemoryFolder." );

				// The parent is updated first. If RenameItem throws, the stored name stays
				// unchanged.
				m_parent.RenameItem( this, value );
				m_name = value;
			}
		}

		[ComVisible( false )]
		public virtual System.IO.FileAttributes Attributes
		{
			[ComVisible( false )]
			get { return m_attributes; }

			[ComVisible( false )]
			set { m_attributes = value; }
		}

		[ComVisible( false )]
		public System.DateTime CreationDateTime
		{
			[ComVisible( false )]
			get { return m_creation; }

			[ComVisible( false )]
			set { m_creation = value; }
		}

		[ComVisible( false )]
		public System.DateTime LastWriteDateTime
		{
			[ComVisible( false )]
			get { return m_lastWrite; }

			[ComVisible( false )]
			set { m_lastWrite = value; }
		}

		[ComVisible( false )]
		public System.DateTime LastAccessDateTime
		{
			[ComVisible( false )]
			get { return m_lastAccess; }

			[ComVisible( false )]
			set { m_lastAccess = value; }
		}

		[ComVisible( false )]
		public bool Exists
		{
			[ComVisible( false )]
			get { return m_exists; }
		}

		#endregion

		#region public methods

		public MemoryHandler( MemoryFolderHandler parent, string name )
		{
			m_parent = parent;
			m_name = name;
		}

		[ComVisible( false )]
		public abstract void Create();

		[ComVisible( false )]
		public abstract void Delete();

		[ComVisible( false )]
		public void ForceName( string newName )
		{
			// A name can be forced only while it is still empty. Naming a node twice this way is
			// an internal error.
			if( m_name.Length > 0 )
				throw new FileSystemInternalException( "Attempting to force a name when the item already has one." );

			m_name = newName;
		}

		#endregion

		#region private fields
		
		MemoryFolderHandler m_parent      = null;
		string              m_name        = string.Empty;
		System.IO.FileAttributes    m_attributes  = System.IO.FileAttributes.Normal;
		/// <summary>
		/// Field initializers run at construction, so all three timestamps start at the moment the
		/// handler is built.
		/// </summary>
		System.DateTime             m_creation    = System.DateTime.Now;
		System.DateTime             m_lastWrite   = System.DateTime.Now;
		System.DateTime             m_lastAccess  = System.DateTime.Now;
		/// <summary>
		/// Starts false. Only subclasses, through Create and Delete, change it.
		/// </summary>
		protected bool      m_exists      = false;

		#endregion
	}
}
