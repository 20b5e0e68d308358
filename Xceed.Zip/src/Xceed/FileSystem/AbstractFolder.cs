using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;


namespace Xceed.FileSystem
{
	
	/// <summary>
	/// Represents a .NET Framework file system folder. This class must be inherited.
	/// </summary>
	[
	ComVisible( false ),
	]
	public abstract class AbstractFolder : FileSystemItem
	{
		protected bool m_isRoot = false;

		#region Abstract Members

		protected abstract FileSystemItem[] DoGetChildItems( FileSystemEventsSession session );

		protected abstract AbstractFile DoGetFile( FileSystemEventsSession session, string fileName );

		protected abstract AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName );

		#endregion

		#region IsRoot Property

		/// <summary>
		/// Gets a value that indicates whether the folder is a root folder.
		/// </summary>
		/// <returns>
		/// Returns true if the folder is a root folder. Returns false if the folder is not a root folder.
		/// </returns>
		[
		ComVisible( false ),
		]
		public bool IsRoot
		{
			[ComVisible( false )]
			get
			{
				try
				{
					return this.DoIsRoot;
				}
				catch( Exception except )
				{
                    throw this.PrepareException( except );
				}
			}
		}

		#endregion IsFolder Property

		#region CreateFile Method

		/// <summary>
		/// Creates a new file within the folder.
		/// </summary>
		/// <param name="relativeName">The new file's name. This can be a relative path to a file in a subfolder.</param>
		/// <returns>The new <see cref="AbstractFile"/>.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile CreateFile( string relativeName, bool replaceIfExists )
		{
			return this.CreateFile( FileSystemEvents.Empty, null, relativeName, replaceIfExists );
		}

		
		/// <summary>
		/// Creates a new file within the folder, using the specified <see cref="FileSystemEvents"/> and userData.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
		/// <param name="relativeName">The new file's name. This can be a relative path to a file in a subfolder.</param>
		/// <returns>The new <see cref="AbstractFile"/>.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile CreateFile( FileSystemEvents events, object userData, string relativeName, bool replaceIfExists )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

            // Retrieve an item using the pathRelativeName specified.
			AbstractFile newFile = this.GetFile( relativeName );

			try
			{
                
                FileSystemEventsSession session = events.CreateSession( this, userData );
                
                // Raising events using this FileSystemEventsSession object should not trigger the CompletionResultEventArgs.
                session.CurrentItem = this;    

                using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
				{

                    if( newFile.Exists )
                    {
						// If we have to overwrite it, consider it deleted.
                        if( ! replaceIfExists )
                            throw new ItemAlreadyExistsException( newFile );
                        
                        // Overwrite the file.
                        bool retry = false;

                        do
                        {
                            try
                            {
                                newFile.DoDelete(session);
                            }
                            catch( Exception exception )
                            {
                                retry = session.OnException( exception );

                                if( ! retry )
                                    return null;
                            }
                        }
                        while( retry );
                    }

                    newFile.Create(session.Events, session.UserData);

                return newFile;
                
                
                }

			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}

		#endregion

		#region CreateFolder Method

		/// <summary>
		/// Creates a new subfolder within the folder.
		/// </summary>
		/// <param name="relativeName">The new subfolder's name. This can be a relative path to a subfolder in a subfolder.</param>
		/// <returns>The new <see cref="AbstractFolder"/>.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder CreateFolder( string relativeName )
		{
			return this.CreateFolder( FileSystemEvents.Empty, null, relativeName );
		}

		
		/// <summary>
		/// Creates a new subfolder within the folder, using the specified <see cref="FileSystemEvents"/> and userData.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
		/// <param name="relativeName">The new subfolder's name. This can be a relative path to a subfolder in a subfolder.</param>
		/// <returns>The new <see cref="AbstractFolder"/>.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder CreateFolder( FileSystemEvents events, object userData, string relativeName )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

            // Retrieve an item using the pathRelativeName specified.
            AbstractFolder newSubFolder = this.GetFolder( relativeName );

			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );
                session.CurrentItem = this;

                // Raising events using this FileSystemEventsSession object should not trigger the CompletionResultEventArgs.
                using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
				{
                    
               	    if (newSubFolder.Exists)
                        return newSubFolder;

                    
                    newSubFolder.Create(session.Events, session.UserData);

                    return newSubFolder;
                
				
                }

			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}

		#endregion

		#region GetFile Method

		/// <summary>
		/// Gets the <see cref="AbstractFile"/> specified by the relative name from the folder.
		/// </summary>
		/// <param name="relativeName">The name of the item in the folder.</param>
		/// <returns>The <see cref="AbstractFile"/> specified by the relative name.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile GetFile( string relativeName )
		{
			return this.GetFile( FileSystemEvents.Empty, null, relativeName );
		}

		/// <summary>
		/// Gets the <see cref="AbstractFile"/> specified by the relative name from the folder, using the specified <see cref="FileSystemEvents"/> and userData.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param> 
		/// <param name="relativeName">The name and path of the item in the folder.</param>
		/// <returns>The <see cref="AbstractFile"/> specified by the relative name.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile GetFile( FileSystemEvents events, object userData, string relativeName )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			if( relativeName == null )
				throw new ArgumentNullException( "relativeName" );

			relativeName = relativeName.TrimEnd();
			
			if( relativeName.Length == 0 )
				throw new ArgumentException( "The relative name is empty or contains only whitespace.", "relativeName" );

            if( relativeName.IndexOfAny( InvalidChars ) != -1 )
				throw new ArgumentException( "The relative name contains invalid characters." , "relativeName" );

			if( relativeName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				throw new ArgumentException( "The relative name specifies a folder without a file name.", "relativeName" );

			if( IsPathRooted( relativeName ) )
				throw new ArgumentException( "The relative name cannot be an absolute path.", "relativeName" );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );
                session.CurrentItem = this;
                return this.GetFileFromRelativeName( session, relativeName );
			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}

		#endregion

		#region GetFolder Method

		/// <summary>
		/// Gets the subfolder of the folder.
		/// </summary>
		/// <param name="relativeName">The subfolder's name. This can be a relative path to a subfolder in a subfolder.</param>
		/// <returns>The subfolder of the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder GetFolder( string relativeName )
		{
			return this.GetFolder( FileSystemEvents.Empty, null, relativeName );
		}

		/// <summary>
		/// Gets the subfolder of the folder, using the specified <see cref="FileSystemEvents"/>, user data, and recursive option.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
		/// <param name="relativeName">The subfolder's name. This can be a relative path to a subfolder in a subfolder.</param>
		/// <returns>The subfolder of the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder GetFolder( FileSystemEvents events, object userData, string relativeName )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			if( relativeName == null )
				throw new ArgumentNullException( "relativeName" );

			relativeName = relativeName.TrimEnd();

			if( relativeName.Length == 0 )
				throw new ArgumentException( "The relative name is empty or contains only whitespace.", "relativeName" );

			if( relativeName.IndexOfAny( InvalidChars ) != -1 )
				throw new ArgumentException( "The relative name contains invalid characters.", "relativeName" );

			if( IsPathRooted( relativeName ) ) 
				throw new ArgumentException( "The relative name cannot be an absolute path.", "relativeName" );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );
                session.CurrentItem = this;
                return this.GetFolderFromRelativeName( session, relativeName );
			}
			catch( System.Exception exception )
			{
                throw this.PrepareException( exception );
			}
		}

		#endregion

		#region GetFiles Method

		/// <summary>
		/// Gets a list of all the files in the folder, using the specified recursion value.
		/// </summary>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <returns>An array of all the files in the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile[] GetFiles( bool recursive, params object[] filters )
		{
			return this.GetFiles( FileSystemEvents.Empty, null, recursive, filters );
		}

		/// <summary>
		/// Gets a list of all the files in the folder, using the specified recursion value, <see cref="FileSystemEvents"/>, and user data.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <returns>An array of all the files in the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile[] GetFiles( FileSystemEvents events, object userData, bool recursive, params object[] filters )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			if( ! this.Exists )
				throw new ItemDoesNotExistException( this );

			// Get an array of Filter objects from the object parameters. 
			Filter[] realFilters = Filter.GetFiltersFromParams( filters );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );

				// Raising events using this FileSystemEventsSession object should not trigger the CompletionResultEventArgs.
				return DoGetFiles( session, recursive, realFilters );
			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}

		#endregion

		#region GetFolders Method

		/// <summary>
		/// Gets a list of all the subfolders in the folder, using the specified recursion value.
		/// </summary>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		/// <returns>An array containing the subfolders in the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder[] GetFolders( bool recursive, params object[] filters )
		{
			return this.GetFolders( FileSystemEvents.Empty, null, recursive, filters );
		}

		/// <summary>
		/// Gets a list of all the subfolders in the folder, using the specified <see cref="FileSystemEvents"/> user data. 
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		/// <returns>An array containing the subfolders in the folder.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFolder[] GetFolders( FileSystemEvents events, object userData, bool recursive, params object[] filters )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );

			if( ! this.Exists )
				throw new ItemDoesNotExistException( this );

			// Get an array of Filter objects from the object parameters. 
			Filter[] realFilters = Filter.GetFiltersFromParams( filters );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );
                
				// Raising events using this FileSystemEventsSession object should not trigger the CompletionResultEventArgs.
				return DoGetFolders( session, recursive, realFilters );
			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}

		#endregion

		#region GetItems Method

		/// <summary>
		/// Gets a list of all the <see cref="FileSystemItem"/>'s in the folder, using the specified recursion value.
		/// </summary>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <returns>An array of all the child items in the folder.</returns>
		[
		ComVisible( false ),
		]
		public FileSystemItem[] GetItems( bool recursive )
		{
			return this.GetItems( FileSystemEvents.Empty, null, recursive );
		}

		/// <summary>
		/// Gets a list of all the <see cref="FileSystemItem"/>'s in the folder, using the specified recursion value, <see cref="FileSystemEvents"/>, and user data.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
		/// <returns>An array of all the child items in the folder.</returns>
		[
		ComVisible( false ),
		]
		public FileSystemItem[] GetItems( FileSystemEvents events, object userData, bool recursive )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );
            
			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );

                bool retry = false;

				do
				{
                    retry = false;

                    try
                    {
                        return this.DoGetItems( session, recursive );
                    }
                    catch( Exception exception )
                    {
                        retry = session.OnException( exception );
                    }
				}
				while( retry );

                return new FileSystemItem[0];
			}
			catch( System.Exception exception )
			{
                throw this.PrepareException( exception );
			}
		}

		#endregion

		#region CopyFilesTo Method

		/// <summary>
		/// Copies all the files in the folder to the specified folder.
		/// </summary>
		/// <param name="destinationFolder">The folder where the files are to be copied.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
        /// <param name="replaceExistingFiles">A Boolean value. Set this value to true to overwrite any existing files. Set this value to false to not overwrite any existing files.</param>
        /// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		[
		ComVisible( false ),
		]
        public void CopyFilesTo( AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
		{
            this.CopyFilesTo( FileSystemEvents.Empty, null, destinationFolder, recursive, replaceExistingFiles, filters );
		}

        /// <summary>
        /// Copies all the files in the folder to the specified folder, using the specified <see cref="FileSystemEvents"/>, user data, and recursive option.
        /// </summary>
        /// <param name="events">The file system events to raise in response to this operation.</param>
        /// <param name="userData">The user data to be raised in response to this operation.</param>
        /// <param name="destinationFolder">The folder where the files are to be copied.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
        /// <param name="replaceExistingFiles">A Boolean value. Set this value to true to overwrite any existing files. Set this value to false to not overwrite any existing files.</param>
        /// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		[
		ComVisible( false ),
		]
        public void CopyFilesTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
		{
            if( destinationFolder == null )
                throw new ArgumentNullException( "destinationFolder" );

			if( events == null )
				throw new ArgumentNullException( "events" );

            // Get an array of Filter objects from the object parameters. 
            Filter[] realFilters = Filter.GetFiltersFromParams( filters );

			try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );
                
                this.BuildList(session, destinationFolder, true, recursive, false, realFilters);
               
                using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData ) )
				{
					if( session.IsEmpty )
                        return;

                    // Copy the files.
                    this.ListCopyTo( session, replaceExistingFiles );
				}
			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}


        #endregion

		#region MoveFilesTo Method

        /// <summary>
        /// Moves the folder's files to a new folder at the specified location or with the specified name.
        /// </summary>
        /// <param name="destinationFolder">The folder the files are to be moved to.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
        /// <param name="replaceExistingFiles">A Boolean value. Set this value to true to overwrite any existing files. Set this value to false to not overwrite any existing files.</param>
        /// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		[
		ComVisible( false ),
		]
        public void MoveFilesTo(AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters)
		{
            this.MoveFilesTo(FileSystemEvents.Empty, null, destinationFolder, recursive, replaceExistingFiles, filters);
		}


		/// <summary>
		/// Moves the folder's files to a new folder at the specified location or with the specified name, using the specified <see cref="FileSystemEvents"/>, and user data, and recursive options.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation.</param>
		/// <param name="userData">The user data to be raised in response to this operation.</param>
        /// <param name="destinationFolder">The folder where the files are to be copied.</param>
        /// <param name="recursive">A Boolean value. Set this value to true to search child folders recursively while searching. Set this value to false to search only in the root folder.</param>
        /// <param name="replaceExistingFiles">A Boolean value. Set this value to true to overwrite any existing files. Set this value to false to not overwrite any existing files.</param>
        /// <param name="filters">A list of Filter objects that represent regular expressions and filters used to determine which items are returned.</param>
		[
		ComVisible( false ),
		]
        public void MoveFilesTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
		{
            if( destinationFolder == null )
				throw new ArgumentNullException( "destinationFolder" );

			if( events == null )
				throw new ArgumentNullException( "events" );
            
            // Get an array of Filter objects from the object parameters. 
            Filter[] realFilters = Filter.GetFiltersFromParams( filters );

            try
			{
				FileSystemEventsSession session = events.CreateSession( this, userData );

                this.BuildList(session, destinationFolder, false, recursive, false, realFilters);

                using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
				{
                    using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData ) )
                    {
                        if( session.IsEmpty )
                            return;

                        // Move the files.
                        this.ListMoveTo( session, replaceExistingFiles );
                    }
				}
			}
			catch( System.Exception exception )
			{
				throw this.PrepareException( exception );
			}
		}


        #endregion

        #region CreateTempFile
		/// <summary>
		/// Creates a temporary file within the folder.
		/// </summary>
		/// <returns>The new <see cref="AbstractFile"/>.</returns>
		[
		ComVisible( false ),
		]
		public AbstractFile CreateTempFile()
		{
            string xceedPrefix = "XFS";
            Guid guid = Guid.NewGuid();

            // Verify that the filename generated is unique.
            // Extremly unlikely to fail, but could occur on networked folders if two remote processes reach this point at the same time.
            AbstractFile destTempFile = this.GetFile( xceedPrefix + guid.ToString() + ".tmp" );

            while( destTempFile.Exists )
            {
                guid = Guid.NewGuid();
                destTempFile = this.GetFile( guid.ToString() + ".tmp" );
            }

            // Create the temporary file.
            try
            {
                destTempFile.Create();

				return destTempFile;
            }
			catch( System.Exception innerException )
			{
				throw new FileSystemInternalException( "Generated temporary filename was not unique.", destTempFile, innerException );
			}
		}
        #endregion CreateTempFile

        #region DoCopyTo Method

        protected override void DoCopyTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
		{
            if( ! this.Exists )
                throw new ItemDoesNotExistException( this );

			if( ! destination.Exists )
			{
				// Create the destination folder.

				FileSystemEvents events = session.Events;

				events.BeginSubOperation();

				try
				{
					// Create the destination folder if it doesn't exist.
                    destination.Create( events, session.UserData );
				}
				finally
				{
					events.EndSubOperation();
				}

				// Copy the folder's properties.
				events.BeginSubOperation();

				try
				{
                    this.ApplyPropertiesTo( session.Events, session.UserData, destination );
				}
				finally
				{
					events.EndSubOperation();
				}
			}
		}

		#endregion

        #region DoIsRoot Property

        protected virtual bool DoIsRoot
		{
			get
			{
				return m_isRoot;
			}
		}
		#endregion IsRoot Property

		#region GetFileFromRelativeName Method

		private AbstractFile GetFileFromRelativeName( FileSystemEventsSession session, string relativeName )
		{
			// Replace the microsoft filesystem standard for the specifc filesystem. 
			relativeName = relativeName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );


			if( relativeName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
			{
				// The path is absolute from the root. 
			    return RootFolder.GetFileFromRelativeName( session, relativeName.Remove( 0, Path.DirectorySeparatorChar.ToString().Length ) );
			}
            else if( relativeName.StartsWith( "." + Path.DirectorySeparatorChar ) )
			{
				// The path is relative, remove the first characters and continue from the current folder. 
                return this.GetFileFromRelativeName( session, relativeName.Remove( 0, ( "." + Path.DirectorySeparatorChar.ToString() ).Length ) );
			}
			else if( relativeName.StartsWith( ".." + Path.DirectorySeparatorChar ) )
			{
				// The path is relative to the parent folder, remove the first characters and continue from the parent folder.
				if( this.ParentFolder == null )
				throw new FileSystemException("GetFile was called with a relative name refering to the folder's parent (\"..\") on a folder that has no parent." , this);

                return this.ParentFolder.GetFileFromRelativeName( session, relativeName.Remove( 0, ("..").Length + Path.DirectorySeparatorChar.ToString().Length ) );
			}
			else
			{
				// The path is relative to the current folder.
                string directoryName = string.Empty;
                try
                {
					directoryName = Xceed.Utils.Strings.StringCheck.ReplaceNull(Path.GetDirectoryName(relativeName));
                }
                catch (System.IO.PathTooLongException exception)
                {
                    throw new FileSystemIOException("The folder's full name is too long for relative name : " + relativeName, null, exception);
                }
				
				if( ! ( directoryName.Length == 0 ) )
				{
					directoryName = directoryName.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? directoryName : directoryName + Path.DirectorySeparatorChar;
					string subFolderName = directoryName.Substring( 0, directoryName.IndexOf( Path.DirectorySeparatorChar ) );
					string subFolderRelativeName = relativeName.Remove( 0, relativeName.IndexOf( Path.DirectorySeparatorChar ) + 1 );

					if( ( ! subFolderRelativeName.StartsWith( ".." + Path.DirectorySeparatorChar ) ) && ( ! subFolderRelativeName.StartsWith( Path.DirectorySeparatorChar.ToString()) ) )
						session.OnScanningFolder( this );


					AbstractFolder subFolder = this.DoGetFolder( session, subFolderName );

					return subFolder.GetFileFromRelativeName( session, subFolderRelativeName );
				}
				else
				{
					session.OnScanningFolder( this );

					return DoGetFile( session, relativeName );
				}
			}
		}

		#endregion

		#region GetFolderFromRelativeName Method


		private AbstractFolder GetFolderFromRelativeName( FileSystemEventsSession session, string relativeName )
		{
			// Replace the microsoft filesystem standard for the specifc filesystem. 
			relativeName = relativeName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

			if( relativeName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
			{
				// The path is absolute from the root. 
				return RootFolder.GetFolderFromRelativeName( session, relativeName.Remove( 0, Path.DirectorySeparatorChar.ToString().Length ) );
			}
            else if( relativeName.StartsWith( "." + Path.DirectorySeparatorChar ) )
			{
				// The path is relative, remove the first characters and continue from the current folder. 
                return this.GetFolderFromRelativeName( session, relativeName.Remove( 0, ( "." + Path.DirectorySeparatorChar ).Length ) );
			}
			else if( relativeName.StartsWith( ".." + Path.DirectorySeparatorChar ) )
			{
				// The path is relative to the parent folder, remove the first characters and continue from the parent folder.
				if( this.ParentFolder == null )
				throw new FileSystemException("GetFolder was called with a relative name refering to the folder's parent (\"..\") on a folder that has no parent." , this);

			    return this.ParentFolder.GetFolderFromRelativeName( session, relativeName.Remove( 0, ( ".." ).Length + Path.DirectorySeparatorChar.ToString().Length ) );
			}
			else
			{
				// The path is relative to the current folder.
                relativeName = relativeName.EndsWith(Path.DirectorySeparatorChar.ToString()) ? relativeName : relativeName + Path.DirectorySeparatorChar;
                string subFolderRelativeName = relativeName.Remove(0, relativeName.IndexOf(Path.DirectorySeparatorChar) + 1);

                if (!(subFolderRelativeName.Length == 0))
				{
                    string subFolderName = relativeName.Substring(0, relativeName.IndexOf(Path.DirectorySeparatorChar));

					if( ( ! subFolderRelativeName.StartsWith( ".." + Path.DirectorySeparatorChar ) ) && ( ! subFolderRelativeName.StartsWith( Path.DirectorySeparatorChar.ToString()) ) )
						session.OnScanningFolder( this );


					AbstractFolder subFolder = this.DoGetFolder( session, subFolderName );

					return subFolder.GetFolderFromRelativeName( session, subFolderRelativeName );
				}
				else
				{
                    relativeName = relativeName.TrimEnd(Path.DirectorySeparatorChar);
                    session.OnScanningFolder(this);
                    return DoGetFolder(session, relativeName);
				}
			}
		}
        #endregion

        #region DoGetFiles Method

		protected virtual AbstractFile[] DoGetFiles( FileSystemEventsSession session, bool recursive, Filter[] filters )
		{
			FileSystemItem[] foundItems = this.GetItems( session.Events, session.UserData, false );

			ArrayList matchingFiles = new ArrayList();

			// Search through each item in the folder.			
			foreach( FileSystemItem item in foundItems )
			{
				if( item is AbstractFile )
				{
					// Check if the item match the filters.
					if( Filter.IsItemMatchingAll( item, filters ) )
						matchingFiles.Add( item );
				}
				else if( recursive )
				{
					AbstractFolder folder = item as AbstractFolder;

					// Search recursive folders for additional items.					
					if( Filter.IsItemMatchingAll( folder, FilterScope.Recurse, filters ) != 0 )
						matchingFiles.AddRange( folder.DoGetFiles( session, true, filters ) );
				}
			}

            // Return the combined ArrayList as an array of AbstractFile's.
			return (AbstractFile[])matchingFiles.ToArray( typeof( AbstractFile ) );
		}

		#endregion

		#region GetFolders Method

		protected virtual AbstractFolder[] DoGetFolders( FileSystemEventsSession session, bool recursive, Filter[] filters )
		{
			FileSystemItem[] foundItems = this.GetItems( session.Events, session.UserData, false );

			ArrayList matchingFolders = new ArrayList();

			// Search through each item in the folder.			
			foreach( FileSystemItem item in foundItems )
			{
				AbstractFolder folder = item as AbstractFolder;

				if( folder != null )
				{
					// Check if the item match the filters.
					if( Filter.IsItemMatchingAll( folder, filters ) )
						matchingFolders.Add( folder );

					// Search recursive folders for additional items.
					if( recursive && Filter.IsItemMatchingAll( folder, FilterScope.Recurse, filters ) != 0 )
						matchingFolders.AddRange( folder.DoGetFolders( session, true, filters ) );
				}
			}

            // Return the combined ArrayList as an array of AbstractFolder's.
			return (AbstractFolder[])matchingFolders.ToArray( typeof( AbstractFolder ) );
		}

		#endregion

		#region DoGetItems Method

		protected virtual FileSystemItem[] DoGetItems( FileSystemEventsSession session, bool recursive )
		{
			if( ! this.Exists )
				throw new ItemDoesNotExistException( this );

            // Raise the file system event for this folder.
            session.OnScanningFolder( this );

            FileSystemItem[] foundItems = DoGetChildItems( session );

			if( recursive )
			{
				// The folder and subfolder files array. 
				ArrayList foundItemsArray = new ArrayList();

				// Add all the the files to the Array.
				foundItemsArray.AddRange( foundItems );
                
				// Add recursively all the subfolders and files in their subfolders. 
				foreach( FileSystemItem item in foundItems )
				{	
					// Add all the subfolders of the items as well as the files contains in them.		
					if( item is AbstractFolder )
					{
						foundItemsArray.AddRange( ( (AbstractFolder)item ).DoGetItems( session, true ) );
					}
				}

				return (FileSystemItem[])foundItemsArray.ToArray( typeof( FileSystemItem ) );
			}
			else
			{
				return foundItems;
			}
		}

		#endregion BuildList Method

		#region BuildList Method

		protected internal override void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeFolders, Filter[] filters )
		{
            FileSystemItem[] foundItems = this.GetItems( session.Events, session.UserData, false );

			if( forward )
			{
				if( includeFolders && Filter.IsItemMatchingAll( this, filters ) )
					session.OnNewItemToProcess( this, destination );

				// Add all the files in the list.
				foreach( FileSystemItem item in foundItems)
				{
					if( item is AbstractFile )
					{
						if( destination != null )
							item.BuildList( session, ((AbstractFolder)destination).GetFile( item.Name ), false, false, false, filters );
						else 
							item.BuildList( session, null, false, false, false, filters );
					}
				}

				// Add the subfolders of current subfolder.
				foreach( FileSystemItem item in foundItems )
				{
					if( item is AbstractFolder )
					{
						if( recursive )
						{
							if( Filter.IsItemMatchingAll( item, FilterScope.Recurse, filters ) != 0 )
							{
								if( destination != null )
									item.BuildList( session, ((AbstractFolder)destination).GetFolder( item.Name ), true, true, includeFolders, filters );
								else
									item.BuildList( session, null, true, true, includeFolders, filters );
							}
						}
						else
						{
							if( includeFolders && Filter.IsItemMatchingAll( item, filters ) )
							{
								if( destination != null )
                                    session.OnNewItemToProcess( item, ((AbstractFolder)destination).GetFolder( item.Name ) );
								else
                                    session.OnNewItemToProcess( item, null );
							}
						}
					}
				}
			}
			else
			{
				// Add the subfolders of current subfolder.
				foreach( FileSystemItem item in foundItems )
				{
					if( item is AbstractFolder )
					{
					  if( recursive )
					  {
						  // Should we include the folders and their files in the search.
						  if( destination != null )
                              item.BuildList( session, ((AbstractFolder)destination).GetFolder( item.Name ), false, true, includeFolders, filters );
						  else
                              item.BuildList( session, null, false, true, includeFolders, filters );
					  }
					  else
					  {
						  if( includeFolders && Filter.IsItemMatchingAll( item, filters ) )
						  {
							  // Only add its files to the search. 
							  if( destination != null )
                                  session.OnNewItemToProcess( item, ((AbstractFolder)destination).GetFolder( item.Name ) );
							  else
                                  session.OnNewItemToProcess( item, null );
						  }
					  }
					}
				}


				// Add all the files in the current folder.
				foreach( FileSystemItem item in foundItems )
				{
					if( item is AbstractFile )
					{
						if( destination != null )
							item.BuildList( session, ((AbstractFolder)destination).GetFile( item.Name ), false, false, false, filters );
						else 
							item.BuildList( session, null, false, false, false, filters );
					}
				}

                // Add the actual folder listed if its name and attributes are valid.
                if (includeFolders && Filter.IsItemMatchingAll(this, filters))
                    session.OnNewItemToProcess(this, destination);

			}
		}

		#endregion BuildList Method

		#region PrepareException Method

		private Exception PrepareException( Exception except )
		{
			// Return the input exception if it already represents a public exception.							

			FileSystemException exception = except as FileSystemException;

			if( exception != null )
			{
				if( exception.Item == null )
					exception.Item = this;

				return exception;
			}

			if( Xceed.Utils.Exceptions.ExceptionHelper.IsPublicException(except) )
				return except;

			return new FileSystemInternalException( this, except );
		}

		#endregion
	}
}
