using System;
using System.IO;
using Xceed.Utils.Strings;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
	[ComVisible( false )]
	public class IsolatedFolder : AbstractFolder
	{
		public IsolatedFolder( string folderName )
		{
			// Explicitely initialize string member attributes to string.Empty
			// to eliminate their null values since they will be used to access
			// their length.
			m_name = string.Empty;
			m_fullName = string.Empty;

			if( folderName == null )
				throw new ArgumentNullException( "folderName" );

			// Note that we do not test for '*' and '?' since they are used
			// for wildcard pattern matching
			folderName = folderName.TrimEnd( new char[] { } );
			if( folderName.IndexOfAny( this.InvalidChars ) != -1 )
				throw new ArgumentException( "The folder name contains invalid characters.", "folderName" );

			// Convert all alternative directory separator characters (as defined
			// by the System.IO.Path.AltDirectorySeparatorChar field) into
			// directory separator characters.
			folderName = folderName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

			if( folderName.StartsWith( Path.DirectorySeparatorChar.ToString() ) == false )
				folderName = Path.DirectorySeparatorChar + folderName;

			// Ensure that the folder name ends with a directory separator character.
			if( folderName.EndsWith( Path.DirectorySeparatorChar.ToString() ) == false )
				folderName += Path.DirectorySeparatorChar;

			m_fullName = folderName;

			// Check for the root folder.
			if( m_fullName == Path.DirectorySeparatorChar.ToString() )
			{
				m_name = string.Empty;
				m_isRoot = true;
				return;
			}
			else
			{
				m_name = StringCheck.ReplaceNull( Path.GetFileName( m_fullName.TrimEnd( Path.DirectorySeparatorChar ) ) );
			}
		}

		#region protected methods

		protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
		{
			try
			{
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				string[] asTempFile = isoStoreFile.GetFileNames( this.FullName + "*" );
				string[] asTempFolder = isoStoreFile.GetDirectoryNames( this.FullName + "*" );

				FileSystemItem[] returnItems = new FileSystemItem[asTempFolder.Length + asTempFile.Length];
				// Put the folders at the beginning of the returned array
				for( int i = 0; i < asTempFolder.Length; i++ )
					returnItems[i] = new IsolatedFolder( this.FullName + asTempFolder[i] );
				for( int i = 0; i < asTempFile.Length; i++ )
					returnItems[asTempFolder.Length + i] = new IsolatedFile( this.FullName + asTempFile[i] );


				return returnItems;
			}
			catch( IsolatedStorageException except )
			{
				throw new FileSystemException( "The list of child items could not be retrieved from the folder.", this, except );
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
					IsolatedFolder newFolder = new IsolatedFolder( parentFolder + value );
					newFolder.Create();

					// Move the folder's content
					FileSystemItem[] items = this.GetItems( false );
					foreach( FileSystemItem item in items )
						item.MoveTo( newFolder, true );

					// Delete the old one (to respect behavior with MemoryFolder)
					this.Delete();

					m_fullName = newFolder.FullName;
					m_name = newFolder.Name;
				}
				else
				{
					m_fullName = ParentFolder.FullName + value + Path.DirectorySeparatorChar;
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
				throw new FileSystemInternalException( "DoLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); // should never happen, since DoHasLastAccessDateTime is always false
			}
			set
			{
				throw new FileSystemInternalException( "DoLastAccessDateTime should never be called since DoHasLastAccessDateTime returns false." ); // should never happen, since DoHasLastAccessDateTime is always false
			}
		}

		protected override AbstractFolder DoParentFolder
		{
			get
			{
				// We always need to get here the full parent path.
				// Trim the DirectorySeparatorChar from the end
				string folderNameNotTrailing= this.FullName.TrimEnd( Path.DirectorySeparatorChar );
				if(folderNameNotTrailing.Length > 0)
				{
					//Create the IsolatedFolder:
					string  parentName= string.Empty;
					try
					{
						parentName = StringCheck.ReplaceNull( Path.GetDirectoryName( folderNameNotTrailing ) );
					}
					catch(System.IO.PathTooLongException exception)
					{
						throw new FileSystemIOException( "The parent folder's full name is too long for folder : " + this.FullName, null, exception );
					}

					if(parentName != null)
					{
						if(parentName.Length > 0)
							return new IsolatedFolder( parentName );
					}
				}
				return null;
			}
		}

		protected override AbstractFolder DoRootFolder
		{
			get 
			{ 
				// There is only one isolated storage root folder, so every IsolatedFolder is in it.
				return new IsolatedFolder( string.Empty ); 
			}
		}

		protected override Boolean DoExists
		{
			get
			{
				// The root folder always exists.
				if( this.IsRoot == true )
					return true;

				// We have to get the full path without the last char, since IsolatedStorageFile.GetDirectories doesn't match the 
				// trailing char.
				string FolderNameNotTrailing = this.FullName.TrimEnd( Path.DirectorySeparatorChar );
				try
				{
					IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
					return ( isoStoreFile.GetDirectoryNames( FolderNameNotTrailing ).Length > 0 );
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

		protected internal override void DoCreate( FileSystemEventsSession session )
		{
			// Throw the exception: AlreadyExists instead of IOException if a directory with the same name exists.
			if( this.Exists == true )
				throw new ItemAlreadyExistsException( this );

			if( this.ParentFolder != null )
			{
				if( this.ParentFolder.Exists == false )
					throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );
			}

			try
			{
				// We have to get the full path without the last char, since `Directory.CreateDirectory' fails if the last char is a '\'
				string folderNameNotTrailing = this.FullName.TrimEnd( Path.DirectorySeparatorChar );

				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				isoStoreFile.CreateDirectory( folderNameNotTrailing );
			}
			catch( IsolatedStorageException except )
			{
				throw new FileSystemException( "The physical folder represented by the item could not be created.", this, except );
			}
		}

		protected override void DoRefresh( FileSystemEventsSession session )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );
		}

		protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
		{
			return new IsolatedFile( this.FullName + fileName );
		}

		protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
		{
			return new IsolatedFolder( this.FullName + folderName );
		}

		protected override bool IsSameAs( FileSystemItem target )
		{
			if( target == null )
				return false;

			if( target is IsolatedFolder )
				return this.FullName == target.FullName;

			return false;
		}

		protected override bool IsPathRooted( string path )
		{
			// Always refuse paths starting with a directory separator char
			return false;
		}

		protected internal override void DoDelete( FileSystemEventsSession session )
		{
			if( this.Exists == false )
				throw new ItemDoesNotExistException( this );

			try
			{
				string folderNameNotTrailing = this.FullName.TrimEnd( Path.DirectorySeparatorChar );
				IsolatedStorageFile isoStoreFile = Xceed.FileSystem.IsolatedFolder.m_domainStore;
				isoStoreFile.DeleteDirectory( folderNameNotTrailing );
			}
			catch( IsolatedStorageException except )
			{
				throw new FileSystemException( "The physical folder represented by the item could not be deleted.", this, except );
			}
		}

		#endregion

		internal static IsolatedStorageFile m_domainStore = IsolatedStorageFile.GetUserStoreForDomain();

		private string       m_name;
		private string       m_fullName;
	}
}
