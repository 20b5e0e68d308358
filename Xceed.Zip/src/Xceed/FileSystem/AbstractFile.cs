using System;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;



namespace Xceed.FileSystem
{
	/// <summary>
	/// Represents a .NET Framework file system item that stores and saves data. This class must be inherited.
	/// </summary>
	[
	ComVisible( false ),
	]
	public abstract class AbstractFile : FileSystemItem
	{
		#region Abstract Members

		protected abstract long DoSize
		{
			get;
		}

		protected abstract Stream DoOpenRead( FileSystemEventsSession session, FileShare share );

		protected abstract Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share );

		#endregion

		#region Size Property

		/// <summary>
		/// Gets the size of the current file.
		/// </summary>
		/// <returns>
        /// Returns the size of the current file, in bytes.
        /// </returns>
		[
		ComVisible( false ),
		]
		public long Size
		{
			[ComVisible( false )]
			get
			{
				try
				{
                    return this.DoSize;
				}
				catch( Exception except )
				{
                    throw this.PrepareException( except );
				}
			}
		}

        #endregion

		#region OpenRead Method Group

		/// <summary>
		/// Opens the file in a read-only mode.
		/// </summary>
		/// <returns>
        /// The <see cref="System.IO.Stream"/> used to read data from the file. 
        /// </returns>
		[
		ComVisible( false ),
		]
		public Stream OpenRead()
		{
            return this.OpenRead( FileSystemEvents.Empty, null, FileShare.Read );
		}

		/// <summary>
		/// Opens the file in a read-only mode, using the specified <see cref="System.IO.FileShare"/> mode.
		/// </summary>
        /// <param name="share">One of the <see cref="System.IO.FileShare"/> values that specifies the type of access that other threads have to the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to read data from the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenRead( FileShare share )
		{
            return this.OpenRead( FileSystemEvents.Empty, null, share );
		}

		/// <summary>
		/// Opens the file in a read-only mode, with the specified <see cref="FileSystemEvents"/> and userData.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to read data from the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenRead( FileSystemEvents events, object userData )
		{
            return this.OpenRead( events, userData, FileShare.Read );
		}

		/// <summary>
		/// Opens the file in a read-only mode, with the specified <see cref="FileSystemEvents"/>, userData, and <see cref="System.IO.FileShare"/> mode.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="share">One of the <see cref="System.IO.FileShare"/> values that specifies the type of access that other threads have to the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to read data from the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenRead( FileSystemEvents events, object userData, FileShare share )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );
            
			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );
                session.CurrentItem = this;
                return this.DoOpenRead( session, share );
			}
			catch( Exception except )
			{
                throw this.PrepareException( except );
			}
		}

        #endregion

		#region OpenWrite Method Group

		/// <summary>
		/// Opens the file in a write-only mode.
		/// </summary>
        /// <param name="overwrite">A Boolean value.  Set this value to true to overwrite the value of the current file if one exists with the same name. Set this value to false to write to the end of the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to write data to the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenWrite( bool overwrite )
		{
            return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, FileShare.None );
		}

		/// <summary>
		/// Opens the file in a write-only mode, using the specified <see cref="System.IO.FileShare"/> mode.
		/// </summary>
        /// <param name="overwrite">A Boolean value.  Set this value to true to overwrite the value of the current file if one exists with the same name. Set this value to false to write to the end of the file.</param>
        /// <param name="share">One of the <see cref="System.IO.FileShare"/> values that specifies the type of access that other threads have to the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to write data to the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenWrite( bool overwrite, FileShare share )
		{
            return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, share );
		}

		/// <summary>
		/// Opens the file in a write-only mode, with the specified <see cref="FileSystemEvents"/>, user data, and overwrite mode.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="overwrite">A Boolean value. Set this value to true to overwrite the value of the current file if one exists with the same name. Set this value to false to write to the end of the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to write data to the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite )
		{
            return this.OpenWrite( events, userData, overwrite, FileShare.None );
		}

		/// <summary>
		/// Opens the file in a write-only mode, with the specified <see cref="FileSystemEvents"/>, user data, overwrite mode, and <see cref="System.IO.FileShare"/> mode.
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation. Please note that the events.ReportRecursionAsCompleted property is ignored for this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
        /// <param name="overwrite">A Boolean value. Set this value to true to overwrite the value of the current file if one exists with the same name. Set this value to false to write to the end of the file.</param>
        /// <param name="share">One of the <see cref="System.IO.FileShare"/> values that specifies the type of access that other threads have to the file.</param>
		/// <returns>The <see cref="System.IO.Stream"/> used to write data to the file.</returns>
		[
		ComVisible( false ),
		]
		public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );
            
			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );
                session.CurrentItem = this;
                return this.DoOpenWrite( session, overwrite, share );
			}
			catch( Exception except )
			{
                throw this.PrepareException( except );
			}
		}


        #endregion Write Method

        #region CreateWrite Method Group
		[
		ComVisible( false ),
		]
		public Stream CreateWrite()
		{
            return this.CreateWrite( FileSystemEvents.Empty, null, FileShare.None );
		}

		[
		ComVisible( false ),
		]
		public Stream CreateWrite( FileShare share )
		{
            return this.CreateWrite( FileSystemEvents.Empty, null, share );
		}

		[
		ComVisible( false ),
		]
		public Stream CreateWrite( FileSystemEvents events, object userData )
		{
            return this.CreateWrite( events, userData, FileShare.None );
		}

		[
		ComVisible( false ),
		]
		public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share )
		{
			if( events == null )
				throw new ArgumentNullException( "events" );
            
			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );

				// Raising events using this FileSystemEventsSession object should not trigger the CompletionResultEventArgs.
                using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
				{
                    // Raise the new item event for this item.
                    session.OnNewItemToProcess( null, null );

					// Raise the creating folders events.
                    AbstractFolder parentFolder = this.ParentFolder;

                    if( !parentFolder.Exists )
                        parentFolder.BuildAndListCreate( session );

                    // Raise the start processing item event for this item.
                    session.OnProcessingNewItem( this, null, false );

					// Create the file. 	
					try
					{
                        return this.DoCreateWrite( session, share );
					}
					finally
					{
						// Raise the completion event for this item.	
                        session.OnCompletion();
					}
				}
			}
			catch( Exception except )
			{
                throw this.PrepareException( except );
			}
		}

        #endregion

        #region CopyTo Method Group

		[
		ComVisible( false ),
		]
		public FileSystemItem CopyTo( AbstractFile destinationFile, bool replaceIfExists )
		{
			return this.CopyTo( FileSystemEvents.Empty, null, destinationFile, replaceIfExists );
		}

		[
		ComVisible( false ),
		]
        public FileSystemItem CopyTo( FileSystemEvents events, object userData, AbstractFile destinationFile, bool replaceIfExists )
		{
            if( destinationFile == null )
                throw new ArgumentNullException( "destinationFile" );

			if( events == null )
				throw new ArgumentNullException( "events" );

            FileSystemEventsSession session = events.CreateSession( this, userData );

			try
			{
                using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
				{
                    // Raise the file system event for this item.
                    session.OnNewItemToProcess( this, destinationFile );
                    
                    return this.ListCopyTo( session, replaceIfExists );
				}
			}
			catch( System.Exception exception )
			{
                throw this.PrepareException( exception );
			}
		}

        #endregion


        #region MoveTo Method Group

		/// <summary>
		/// Moves the item to a new item at the specified location or with the specified name.
		/// </summary>
		/// <param name="destinationFile">The new location and name for the item.</param>
		[
		ComVisible( false ),
		]
		public FileSystemItem MoveTo( AbstractFile destinationFile, bool replaceIfExists )
		{
			return this.MoveTo( FileSystemEvents.Empty, null, destinationFile, replaceIfExists );
		}

		/// <summary>
		/// Moves the item to a new item at the specified location or with the specified name, using the specified file system events. 
		/// </summary>
		/// <param name="events">The file system events to raise in response to this operation.</param>
		/// <param name="userData">The user data to be included with all file system events raised during the pending operation.</param>
		/// <param name="destinationFile">The new location and name for the item.</param>
		[
		ComVisible( false ),
		]
        public FileSystemItem MoveTo( FileSystemEvents events, object userData, AbstractFile destinationFile, bool replaceIfExists )
		{
            if( destinationFile == null )
                throw new ArgumentNullException( "destinationFile" );

			if( events == null )
				throw new ArgumentNullException( "events" );
            
			try
			{
                FileSystemEventsSession session = events.CreateSession( this, userData );

                using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
				{
                    using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
                    {
                        // Raise the file system event for this item.
                        session.OnNewItemToProcess( this, destinationFile );

                        return this.ListMoveTo( session, replaceIfExists );
                    }
				}
			}
			catch( System.Exception exception )
			{
                throw this.PrepareException( exception );
			}
		}

        #endregion



		#region DoCopyTo Method

        protected override void DoCopyTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
		{
            if( ! this.Exists )
                throw new ItemDoesNotExistException( this );

            if( this.IsSameAs( destination ) )
                throw new FileSystemNotSupportedException( "Cannot copy a file onto itself.", this );

			if( destination.Exists )
			{
				// If the user doesn't want to overwrite existing files, consider this an error.
                if( ! replaceExistingFiles )
					throw new ItemAlreadyExistsException( destination );

				if( ( destination.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
					throw new ItemIsReadOnlyException( destination );
			}

			FileSystemEvents events = session.Events;

			AbstractFile destinationFile = ( AbstractFile )destination;

			// Copy the file's properties.
			events.BeginSubOperation();

			try
			{
                destinationFile.ApplyPropertiesFrom( session.Events, session.UserData, this );
			}
			finally
			{
				events.EndSubOperation();
			}

			// Copy the file's data.
			bool deleteOnException = false;

			try
			{
                using( Stream sourceStream = OpenRead( session.Events, session.UserData ) )
				{
                    Stream destinationStream = null;

                    // Open the destination file.
					events.BeginSubOperation();
                    
					try
					{
						if( destinationFile.Exists )
                            destinationStream = destinationFile.OpenWrite( session.Events, session.UserData, true );
						else
						{
                            destinationStream = destinationFile.CreateWrite( session.Events, session.UserData );
							deleteOnException = true;
						}
					}
					finally
					{
						events.EndSubOperation();
					}

					// Copy the data.
					try
					{
                        byte[] readBuffer = new byte[8192];
						int bytesRead = 0;
						int bytesToProcess = 0;

						while( ( bytesToProcess = sourceStream.Read( readBuffer, 0, readBuffer.Length ) ) > 0 )
						{
							if( bytesRead > 0 )
                                session.OnBytesProcessed( bytesRead );

							bytesRead = bytesToProcess;

                            destinationStream.Write( readBuffer, 0, bytesToProcess );
						}
					}
					catch( System.IO.IOException exception )
					{
					    throw new FileSystemIOException( "An I/O exception occurred while copying the data from the item to its destination.", this, exception );
					}
					finally
					{
						destinationStream.Close();
					}
				}
			}
			catch
			{
				if( deleteOnException )
				{
					// The file is left dirty, maybe we should try to delete it.
					try
					{
                        destinationFile.Delete();
					}
					catch
					{
					}
				}

				throw;
			}

      // Copy the file's properties for the last time.
			events.BeginSubOperation();

			try
			{
                this.ApplyPropertiesTo( session.Events, session.UserData, destinationFile );
			}
			finally
			{
				events.EndSubOperation();
			}
		}

        #endregion

		#region DoCreateWrite Method

        protected virtual Stream DoCreateWrite( FileSystemEventsSession session, FileShare share )
		{
            if( this.Exists )
                throw new ItemAlreadyExistsException( this );

            session.Events.BeginSubOperation();

			try
			{
                
                // Create the file and its parent folders.
                this.DoCreate( session );

				// Open and return a Stream.
                return this.DoOpenWrite( session, true, share );
			}
			finally
			{
                session.Events.EndSubOperation();
			}
		}

		#endregion

		#region BuildList Method

        protected internal override void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeFolders, Filter[] filters )
		{
            if( destination is AbstractFolder )
                destination = ((AbstractFolder)destination).GetFile( this.Name );

            if( Filter.IsItemMatchingAll( this, filters ) )
                session.OnNewItemToProcess( this, destination );
		}

		#endregion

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
