using System;
using System.ComponentModel;
using System.IO;
using Xceed.Utils.Strings;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
	[ComVisible( false )]
	public class IsolatedFile : AbstractFile
	{
		public IsolatedFile( string fileName )
		{
			// Explicitely initialize string member attributes to string.Empty
			// to eliminate their null values since they will be used to access
			// their length.
			m_name = string.Empty;
			m_fullName = string.Empty;
			m_size = -1;

			if( fileName == null )
				throw new ArgumentNullException( "fileName" );

			fileName = fileName.TrimEnd( new char[] { } );

			if( fileName.Length == 0 )
				throw new ArgumentException( "The file name is empty or contains only whitespace.", "fileName" );

			// Note that we do not test for '*' and '?' since they are used
			// for wildcard pattern matching
			if( fileName.IndexOfAny( this.InvalidChars ) != -1 )
				throw new ArgumentException( "The file name contains invalid characters.", "fileName" );

			// Convert all alternative directory separator characters (as defined
			// by the System.IO.Path.AltDirectorySeparatorChar field) into
			// directory separator characters.
			fileName = fileName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

			if( fileName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				throw new ArgumentException( "The fileName is not a file", "fileName" );

			if( fileName.StartsWith( Path.DirectorySeparatorChar.ToString() ) == false )
				fileName = Path.DirectorySeparatorChar + fileName;

			m_fullName = fileName;

			m_name = StringCheck.ReplaceNull( Path.GetFileName( fileName ) );
			if( m_name.Length == 0 )
				throw new ArgumentException( "The file name represents a folder name.", "fileName" );

			try
			{
				this.RefreshSize();
			}
			catch
			{
				// Nothing here since file doesn't exist
			}
		}

		#region protected properties

		// Note that the attribute [TypeConverterAttribute( typeof( ExpandableObjectConverter ) )] 
		// is not applied to this property since it does not expose any private sub-members.
		protected override Int64 DoSize
		{
			get
			{
				if( this.Exists == false )
					throw new ItemDoesNotExistException( this );

				return m_size;
			}
		}

		protected override String DoName
		{
			get
			{
				return m_name;
			}

			set
			{
				if( value == this.Name )
					return;

				if( this.Exists == true )
				{
					// Create the new one
					string parentFolder = ParentFolder.FullName;
					IsolatedFile newFile = new IsolatedFile( parentFolder + value );
					newFile.Create();
					bool bSucceeded = false;

					try
					{
						using( Stream oldStream = this.OpenRead() )
						{
						using( Stream newStream = newFile.OpenWrite( true ) )
						{
							byte[] buffer = new byte[ 64 * 1024 ];
							int nBytes = 0;

							//Read 64 KB at a time and copy it to the other side
							while( ( nBytes = oldStream.Read( buffer, 0, buffer.Length ) ) > 0 )
								newStream.Write( buffer, 0, nBytes );
						}
						}

												// Delete the old one
						Delete();
						bSucceeded = true;

						m_fullName = newFile.FullName;
						m_name = newFile.Name;
						RefreshSize();
					}
					catch(System.Exception e)
					{
						if( !bSucceeded )
						{
							// Try to cancel the copy
							try {
								newFile.Delete();
							} 
							catch 
							{
							}
						}

						if( ( e is FileSystemIOException ) || ( e is System.IO.IOException ) )
							throw new FileSystemException( "An I/O exception occurred while renaming the item.", this, e );

						throw;
					}
				}
				else
				{
					string parentFolder = this.ParentFolder.FullName;
					m_fullName = parentFolder + value;
					m_name = value;
				}
			}
		}

		protected override String DoFullName
		{
			get
			{
				return m_fullName;
			}
		}

		protected override bool DoHasAttributes
		{
			get
			{
				return false;
			}
		}

		protected override FileAttributes DoAttributes
		{
			get
			{
				throw new FileSystemInternalException( "DoAttributes should never be called since DoHasAttributes returns false." ); // should never happen, since DoHasAttributes is always false
			}

			set
			{
				throw new FileSystemInternalException( "DoAttributes should never be called since DoHasAttributes returns false." ); // should never happen, since DoHasAttributes is always false
			}
		}

		protected override bool DoHasCreationDateTime
		{
			get
			{
				return false;
			}
		}

		protected override DateTime DoCreationDateTime
		{
			get
			{
				throw new FileSystemInternalException( "DoCreationDateTime should never be called since DoHasCreationDateTime returns false." ); // should never happen, since DoHasCreationDateTime is always false
			}
			set
			{
				throw new FileSystemInternalException( "DoCreationDateTime should never be called since DoHasCreationDateTime returns false." ); // should never happen, since DoHasCreationDateTime is always false
			}
		}

		protected override bool DoHasLastWriteDateTime
		{
			get
			{
				return  false;
			}
		}

		protected override DateTime DoLastWriteDateTime
		{
			get
			{
				throw new FileSystemInternalException( "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false." ); // should never happen, since DoHasLastWriteDateTime is always false
			}
			set
			{
				throw new FileSystemInternalException( "DoLastWriteDateTime should never be called since DoHasLastWriteDateTime returns false." ); // should never happen, since DoHasLastWriteDateTime is always false
			}
		}

		protected override bool DoHasLastAccessDateTime
		{
			get
			{
				return false;
			}
		}

		protected override DateTime DoLastAccessDateTime
		{
			get
			{
				throw new FileSystemInternalException( "DoHasLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); // should never happen, since DoHasLastAccessDateTime is always false
			}
			set
			{
				throw new FileSystemInternalException( "DoHasLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); // should never happen, since DoHasLastAccessDateTime is always false
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				try
				{
					return new IsolatedFolder( StringCheck.ReplaceNull( Path.GetDirectoryName( this.FullName ) ) );
				}
				catch(System.IO.PathTooLongException exception)
				{
					throw new FileSystemIOException( "The parent folder's full name is too long for file : " + this.FullName, null, exception );
				}
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get 
			{ 
				// There is only one isolated storage root folder, so IsolatedFile is always in it.
				return new IsolatedFolder( string.Empty ); 
			}
		}

		protected override Boolean DoExists
		{
			get
			{ 
				try
				{
					IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
					return ( isoStoreFile.GetFileNames( FullName ).Length > 0 );
				}
				catch( DirectoryNotFoundException )
				{
					return false;
				}
				catch( IsolatedStorageException )
				{
					return false;
				}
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
			// Throw the exception: AlreadyExists instead of IOException if a directory with the same name exists.
			if( this.Exists == true )
				throw new ItemAlreadyExistsException( this );

			if( this.ParentFolder.Exists == false )
				throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				IsolatedStorageFileStream stream = new IsolatedStorageFileStream( FullName, FileMode.CreateNew, isoStoreFile );
				// flush data and clean up resources by closing, because
				// that simply maps to Dispose()
				stream.Close();

				m_size = 0;
			}
			catch( IsolatedStorageException except )
			{
				throw new FileSystemException( "The physical file represented by the item could not be created.", this, except );
			}
		}

		protected override void DoRefresh( FileSystemEventsSession session )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );

			RefreshSize();
		}

		protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );

			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				return new IsolatedStorageFileStream( FullName, FileMode.Open, FileAccess.Read, share, isoStoreFile );
			}
			catch(IsolatedStorageException except)
			{
				throw new FileSystemIOException( "The file item could not be opened for reading.", this, except );
			}
		}

		protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, System.IO.FileShare share )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );

			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				//We create a new one
				if( overwrite == true )
					return new IsolatedStorageFileStream( FullName, FileMode.Create, FileAccess.Write, share, isoStoreFile );
				else
					return new IsolatedStorageFileStream( FullName, FileMode.Append, FileAccess.Write, share, isoStoreFile );
			}
			catch(IsolatedStorageException except)
			{
				throw new FileSystemIOException( "The file item could not be opened for writing.", this, except );
			}
		}

		protected override bool IsSameAs( FileSystemItem target )
		{
			if( target == null )
				return false;

			if( target is IsolatedFile )
				return this.FullName == target.FullName;

			return false;
		}

		protected override bool IsPathRooted( string path )
		{
			return false;
		}

		protected internal override void DoDelete( FileSystemEventsSession session )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );

			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				isoStoreFile.DeleteFile( this.FullName );
				m_size = 0;
			}
			catch( IsolatedStorageException except )
			{
				throw new FileSystemException( "The item could not be deleted.", this, except );
			}
		}

		#endregion

		#region private methods

		private void RefreshSize()
		{
			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				
				using( IsolatedStorageFileStream stream = new IsolatedStorageFileStream( FullName, FileMode.Open, isoStoreFile ) )
				{
					m_size = stream.Length;
				}
				// Is closed at end of using block
			}
			catch
			{
				m_size = -1;
			}
		}
		#endregion private methods

		private string       m_name;
		private string       m_fullName;
		private long		m_size;
	}
}
