/*
 * Exposes a file held in an in-memory tree as an AbstractFile. Each instance keeps only its root
 * handler and its path relative to that root. Every property and operation looks up a fresh
 * MemoryFileHandler with m_root.GetFile(m_fileName), so each call sees the tree's current state.
 * Existence and read-only checks come first. Failures from the handler are then mapped by
 * PrepareException into the file-system exception types, with this item attached.
 */
using System;
using System.ComponentModel;
using System.IO;
using Xceed.Utils.Strings;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
	[ComVisible( false )]
	public class MemoryFile : AbstractFile
	{
		public MemoryFile()
		{
			// A new root handler is created for each instance, so this file sits in a tree of its
			// own and is named by whatever the handler reports.
			m_root     = new MemoryRootHandler();
			MemoryFileHandler handler = m_root.GetFile();
			m_fileName = handler.Name;
		}

		public MemoryFile( string fullName )
		{
			if( fullName == null )
				throw new ArgumentNullException( "fullName" );
			if( fullName.Length == 0 )
				throw new ArgumentException( "The memory file name cannot be empty.", "fullName" );

			fullName = fullName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

			// GetRoot takes fullName by ref, so GetFile receives whatever GetRoot leaves in it,
			// not the caller's original string.
			m_root              = MemoryRootHandler.GetRoot( ref fullName );
			MemoryFileHandler handler = m_root.GetFile( fullName );
			// The stored name is relative to the root. If the handler's full name is the root's
			// full name followed by "a\b.txt", m_fileName becomes "a\b.txt". DoFullName rebuilds
			// the full name by concatenating the two again.
			m_fileName          = handler.FullName.Substring( m_root.FullName.Length );
		}

		public MemoryFile( string rootName, string fullName )
		{
			if( rootName == null )
				throw new ArgumentNullException( "rootName" );
			if( fullName == null )
				throw new ArgumentNullException( "fullName" );
			if( rootName.Length == 0 )
				throw new ArgumentException( "The virtual memory drive name cannot be empty.", "rootName" );
			if( fullName.Length == 0 )
				throw new ArgumentException( "The memory file name cannot be empty.", "fullName" );

			fullName = fullName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

			m_root              = MemoryRootHandler.GetRoot( rootName );
			MemoryFileHandler handler = m_root.GetFile( fullName );
			m_fileName          = handler.FullName.Substring( m_root.FullName.Length );
		}
		
		internal MemoryFile( MemoryFileHandler handler )
		{
			m_root     = handler.Root;
			m_fileName = handler.FullName.Substring( m_root.FullName.Length );
		}

		#region protected properties

		protected override String DoName
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.Name;
			}

			set
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				handler.Name        = value;
				// The relative path is recomputed after the rename. Without this, later GetFile
				// lookups would still use the old name.
				m_fileName          = handler.FullName.Substring( m_root.FullName.Length );
			}
		}

		protected override String DoFullName
		{
			get
			{
				return m_root.FullName + m_fileName;
			}
		}

		protected override FileAttributes DoAttributes
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.Attributes;
			}

			set
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				handler.Attributes = value;
			}
		}

		protected override DateTime DoCreationDateTime
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.CreationDateTime;
			}

			set
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				handler.CreationDateTime = value;
			}
		}

		protected override DateTime DoLastWriteDateTime
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.LastWriteDateTime;
			}

			set
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				handler.LastWriteDateTime = value;
			}
		}

		protected override DateTime DoLastAccessDateTime
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.LastAccessDateTime;
			}
			set
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				handler.LastAccessDateTime = value;
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return new MemoryFolder( handler.Parent );
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get 
			{ 
				// The root folder is EXCLUSIVELY made of a MemoryRootHandler, so the MemoryRootHandler == MemoryFolderHandler
				return new MemoryFolder( m_root );
			}
		}

		protected override Boolean DoExists
		{
			get 
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				return handler.Exists;
			}
		}

		protected override IBatchUpdateable BatchUpdateable
		{
			get
			{
				// We return null since thoses FileSystemItems are not enumerable by batch.
				return null;
			}
		}

		#endregion

		#region protected methods

		protected internal override void DoCreate( FileSystemEventsSession session )
		{
			MemoryFileHandler handler = m_root.GetFile( m_fileName );
			if( handler.Exists == true )
				throw new ItemAlreadyExistsException( this );

			// The parent is checked first, so creating into a missing folder reports an internal
			// error instead of whatever the handler would do.
			if( handler.Parent.Exists == false )
				throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

			try
			{
				handler.Create();
			}
			catch( Exception except )
			{
				throw PrepareException( except );
			}
		}

		protected internal override void DoDelete( FileSystemEventsSession session )
		{
			MemoryFileHandler handler = m_root.GetFile( m_fileName );
			if( handler.Exists == false )
				throw new ItemDoesNotExistException( this );

			// Read-only files are refused here, before the handler is asked to delete. DoOpenWrite
			// applies the same rule.
			if( ( handler.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
				throw new ItemIsReadOnlyException( this );

			try
			{
				handler.Delete();
			}
			catch( Exception except )
			{
				throw PrepareException( except );
			}
		}

		protected override void DoRefresh( FileSystemEventsSession session )
		{
			// Nothing needs to be done
		}

		protected override bool IsSameAs( FileSystemItem target )
		{
			// Only another MemoryFile can match. The == comparison on full names is ordinal and
			// case-sensitive.
			if( ( target == null ) || !( target is MemoryFile ) )
				return false;

			return this.FullName == target.FullName;
		}

		protected override bool IsPathRooted( string path )
		{
			// A path that starts with a separator is treated as not rooted. Otherwise it is rooted
			// only when Path.GetPathRoot finds a root: "C:\x" gives "C:\" and so true, while "a\b"
			// gives "" and so false.
			path = path.Replace( System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar );

			if( path.StartsWith( System.IO.Path.DirectorySeparatorChar.ToString() ) )
				return false;

			string pathRoot = String.Empty;
			try
			{
				pathRoot = System.IO.Path.GetPathRoot( path );
			}
			catch( System.IO.PathTooLongException exception )
			{
				throw new FileSystemIOException( "The root's full name is too long for item : " + path, null, exception );
			}

			if( pathRoot != null )
				return ( pathRoot.Length > 0 );

			return false;
		}

		protected override Int64 DoSize
		{
			get 
			{
				MemoryFileHandler handler = m_root.GetFile( m_fileName );
				if( handler.Exists == false )
					throw new ItemDoesNotExistException( this );

				return handler.Size; 
			}
		}

		protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share )
		{
			MemoryFileHandler handler = m_root.GetFile( m_fileName );
			if( handler.Exists == false )
				throw new ItemDoesNotExistException( this );

			try
			{
				// The share mode is passed straight to the handler, which decides whether other
				// open streams conflict.
				return handler.OpenRead( share );
			}
			catch( Exception except )
			{
				throw PrepareException( except );
			}
		}

		protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share )
		{
			MemoryFileHandler handler = m_root.GetFile( m_fileName );
			if( handler.Exists == false )
				throw new ItemDoesNotExistException( this );

			if( ( handler.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
				throw new ItemIsReadOnlyException( this );

			try
			{
				return handler.OpenWrite( overwrite, share );
			}
			catch( Exception except )
			{
				throw PrepareException( except );
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Checks are made in a set order. A FileSystemException is returned as is, with this file
		/// filled in when it has no item. A NotSupportedException is wrapped as not supported.
		/// Exceptions that ExceptionHelper accepts as public pass through. Anything else becomes an
		/// internal exception.
		/// </summary>
		private Exception PrepareException( Exception except )
		{
			FileSystemException fse = except as FileSystemException;
			if( fse != null )
			{
				// Ensure that there is an item assiciated with this exception.
				if( fse.Item == null )
					fse.Item = this;

				return fse;
			}

			if( except is NotSupportedException )
				return new FileSystemNotSupportedException( this, except );

			if( Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException( except ) )
				return except;

			return new FileSystemInternalException( this, except );
		}

		#endregion

		#region private fields

		/// <summary>
		/// Root handler shared by every lookup this instance makes.
		/// </summary>
		private MemoryRootHandler m_root;
		/// <summary>
		/// Path relative to m_root, never including the root's own name.
		/// </summary>
		private string m_fileName;

		#endregion
	}
}
