/*
 * Offers one-call static operations on zip files on disk: listing entries, adding files,
 * extracting them and removing them, each built on ZipArchive, DiskFile and DiskFolder. Each
 * operation checks its arguments, opens the archive, splits every path argument into a folder part
 * and a wildcard pattern, and then copies or deletes the matching items. Operations that change
 * the archive wrap their work between BeginUpdate and an EndUpdate in a finally block, so the
 * update is closed even when a copy throws. FileSystemException from the library is rethrown as
 * QuickZipException, while argument and NotSupported exceptions reach the caller unchanged. A
 * caller's DiskRequiredCallback and its userParams travel as a two-item array in the archive's
 * event user data and are unpacked by OnDiskRequired.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using Xceed.FileSystem;
using Xceed.Utils.Collections;
using Xceed.Zip.Sfx;

namespace Xceed.Zip
{
	/// <summary>
	/// Only static members are used; the private constructor keeps instances from being created.
	/// </summary>
	[ComVisible( false )]
	public class QuickZip
	{
		#region Public Methods

		// Static GetZipContents methods -------------------------------
		[ComVisible( false )]
		public static QuickZipItem[] GetZipContents( string zipFileName, params string[] fileMasks )
		{
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				DiskFile archiveFile = new DiskFile( zipFileName );

				// Listing needs an archive that already exists, so a missing file is reported as
				// an argument error.
				if( !archiveFile.Exists )
					throw new ArgumentException( "The zip file must exist.", "zipFileName" );

				ZipArchive archive = new ZipArchive( archiveFile );
				AbstractFile[] files = null;
				if( fileMasks.Length > 1 )
					files = archive.GetFiles( true, new object[] { new OrFilter( fileMasks ) } );
				else
					files = archive.GetFiles( true, fileMasks );

				QuickZipItem[] items = new QuickZipItem[ files.Length ];

				for( int i = 0; i < files.Length; i++ )
					items[ i ] = new QuickZipItem( ( ZippedFile )files[ i ] );

				return items;
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while getting the contents of the zip file.", ex );
			}
		}

		// Static Zip methods ------------------------------------------
		[ComVisible( false )]
		public static void Zip( string zipFileName, params string[] filesToZip )
		{
			// Defaults: empty password, Compatible method, replace existing entries, recurse into
			// subfolders and keep paths.
			Zip( zipFileName, String.Empty, EncryptionMethod.Compatible, true, true, true, filesToZip );
		}

		[ComVisible( false )]
		public static void Zip( string zipFileName, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToZip )
		{
			Zip( zipFileName, String.Empty, EncryptionMethod.Compatible, replaceExistingFiles, recursive, preservePaths, filesToZip );
		}

		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, EncryptionMethod.Compatible, replaceExistingFiles, recursive, preservePaths, filesToZip );
		}

		/// <summary>
		/// Adds files without splitting or disk prompts. Unlike GetZipContents, it makes no
		/// existence check on the archive file. Each string in filesToZip is a disk path whose last
		/// part may be a wildcard.
		/// </summary>
		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, EncryptionMethod encryptionMethod, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToZip )
		{
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				if( encryptionPassword == null )
					throw new ArgumentNullException( "encryptionPassword" );

				if( !Enum.IsDefined( typeof( EncryptionMethod ), encryptionMethod ) )
					throw new ArgumentException( "Unknown encryption method." );

				if( filesToZip == null )
					throw new ArgumentNullException( "filesToZip" );

				DiskFile archiveFile = new DiskFile( zipFileName );
				ZipArchive archive = new ZipArchive( archiveFile );
				archive.DefaultEncryptionPassword = encryptionPassword;
				archive.DefaultEncryptionMethod = encryptionMethod;
				archive.DefaultEncryptionStrength = 256;

				// Everything between here and the EndUpdate in the finally block forms one update
				// of the archive.
				archive.BeginUpdate();

				// Excludes the archive file itself from the sources, so zipping the folder that
				// holds the zip does not add the zip into itself.
				FullNameFilter archiveFullNameFilter = new FullNameFilter( archiveFile.FullName );
				NotFilter notArchiveFilter = new NotFilter( archiveFullNameFilter );

				try
				{
					// Each item is split into a folder and a file pattern: C:\data\*.txt gives
					// folder C:\data and pattern *.txt; C:\data\ gives an empty pattern, replaced
					// by *; notes.txt has no folder, so "." is used and isFullPath is set.
					foreach( string fileToZip in filesToZip )
					{
						bool isFullPath = false;
						string fileDirectory = string.Empty;

						try
						{
							fileDirectory = System.IO.Path.GetDirectoryName( fileToZip );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileToZip, null, ex );
						}

						string filePattern = System.IO.Path.GetFileName( fileToZip );

						if( ( fileDirectory == null ) || ( fileDirectory == string.Empty ) )
						{
							isFullPath = true;
							fileDirectory = ".";
						}

						if( ( filePattern == null ) || ( filePattern == string.Empty ) )
							filePattern = "*";

						string fullFileDirectory = string.Empty;
						try
						{
							// The folder is made absolute against the current directory, so
							// relative items such as sub\*.doc depend on where the process runs.
							fullFileDirectory = System.IO.Path.GetFullPath( fileDirectory );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent folder full name is too long for item : " + fileDirectory, null, ex );
						}

						DiskFolder sourceFolder = new DiskFolder( fullFileDirectory );

						// A missing source folder aborts the whole call, but items already handled
						// in this loop stay part of the update that the finally block closes.
						if( !sourceFolder.Exists )
							throw new ArgumentException( "The source folder does not exist: " + fullFileDirectory, "filesToZip" );

						// With preservePaths the entries go under an archive folder named after
						// the item's folder part as typed, minus any drive prefix: C:\data gives
						// \data, sub\dir stays sub\dir, and an item with no folder goes to the
						// archive root.
						if( preservePaths )
						{
							string destinationFolderName;

							if( isFullPath )
								destinationFolderName = string.Empty;
							else
							{
								int drivePos = fileDirectory.IndexOf( ':' );
								destinationFolderName = ( drivePos == -1 ) ? fileDirectory : fileDirectory.Substring( drivePos + 1 );
							}

							// An empty name selects the archive itself as the root folder instead
							// of asking GetFolder for a named folder.
							AbstractFolder destinationFolder = ( destinationFolderName == string.Empty ) ? ( AbstractFolder )archive : archive.GetFolder( destinationFolderName );
							sourceFolder.CopyFilesTo( destinationFolder, recursive, replaceExistingFiles, filePattern, notArchiveFilter );
						}
						else
						{
							// Without preservePaths every matched file, including those found in
							// subfolders when recursive is set, is copied straight into the
							// archive root; replaceExistingFiles is passed on for name clashes.
							AbstractFile[] files = sourceFolder.GetFiles( recursive, filePattern, notArchiveFilter ); // Not Archive

							foreach( AbstractFile fileToAdd in files )
								fileToAdd.CopyTo( archive, replaceExistingFiles );
						}
					}
				}
				finally
				{
					archive.EndUpdate();
				}
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while adding files to the zip file.", ex );
			}
		}

		/// <summary>
		/// Passes a null callback and userParams, so the shared implementation leaves AllowSpanning
		/// false.
		/// </summary>
		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, long splitSize, SplitNameFormat splitNameFormat, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, EncryptionMethod.Compatible, replaceExistingFiles, recursive, preservePaths, splitSize, splitNameFormat, null, null, filesToZip );
		}

		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, EncryptionMethod encryptionMethod, bool replaceExistingFiles, bool recursive, bool preservePaths, long splitSize, SplitNameFormat splitNameFormat, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, encryptionMethod, replaceExistingFiles, recursive, preservePaths, splitSize, splitNameFormat, null, null, filesToZip );
		}

		/// <summary>
		/// Spanning variant: splitSize 0 and SplitNameFormat.None mean no splitting, and the
		/// non-null callback turns AllowSpanning on.
		/// </summary>
		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, DiskRequiredCallback diskRequiredCallback, object userParams, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, EncryptionMethod.Compatible, replaceExistingFiles, recursive, preservePaths, 0, SplitNameFormat.None, diskRequiredCallback, userParams, filesToZip );
		}

		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, EncryptionMethod encryptionMethod, bool replaceExistingFiles, bool recursive, bool preservePaths, DiskRequiredCallback diskRequiredCallback, object userParams, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, encryptionMethod, replaceExistingFiles, recursive, preservePaths, 0, SplitNameFormat.None, diskRequiredCallback, userParams, filesToZip );
		}

		// NOTE: QuickZip can't update spanned or split zip files. QuickZip only supports creating those types of files.
		internal static void Zip( string zipFileName, string encryptionPassword, EncryptionMethod encryptionMethod, bool replaceExistingFiles, bool recursive, bool preservePaths, long splitSize, SplitNameFormat splitNameFormat, DiskRequiredCallback diskRequiredCallback, object userParams, params string[] filesToZip )
		{
			// Shared implementation behind the split and spanning overloads. After the extra
			// checks its steps mirror the plain Zip overload, with events and callbackData passed
			// to the archive and to EndUpdate.
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				if( encryptionPassword == null )
					throw new ArgumentNullException( "encryptionPassword" );

				if( !Enum.IsDefined( typeof( EncryptionMethod ), encryptionMethod ) )
					throw new ArgumentException( "Unknown encryption method." );

				if( filesToZip == null )
					throw new ArgumentNullException( "filesToZip" );

				// Splitting needs a name format: splitSize 0 with None is accepted, while any
				// positive size with None is rejected.
				if( splitSize > 0 && splitNameFormat == SplitNameFormat.None )
					throw new ArgumentException( "The splitNameFormat cannot be None if splitSize is greater than 0.", "splitNameFormat" );

				ZipEvents events = new ZipEvents();
				object[] callbackData = null;

				// callbackData holds the delegate at index 0 and userParams at index 1, and
				// OnDiskRequired reads them back by those positions. Without a callback no handler
				// is attached and the user data stays null.
				if( diskRequiredCallback != null )
				{
					events.DiskRequired += QuickZip.OnDiskRequired;
					callbackData = new object[] { diskRequiredCallback, userParams };
				}

				DiskFile archiveFile = new DiskFile( zipFileName );
				ZipArchive archive = new ZipArchive( events, callbackData, archiveFile );

				// Checked on the opened archive before any update starts, so a multi-part archive
				// is left untouched.
				if( archive.DiskNumber > 1 )
					throw new NotSupportedException( "QuickZip does not support updating spanned or split zip files." );

				// For QuickZip, always do spanning when the diskRequiredCallback is provided!!!
				archive.AllowSpanning = !( diskRequiredCallback == null );

				archive.DefaultEncryptionPassword = encryptionPassword;
				archive.DefaultEncryptionMethod = encryptionMethod;
				archive.DefaultEncryptionStrength = 256;

				archive.BeginUpdate();
				// Split settings are applied once the update has begun, before any file is added.
				archive.SplitNameFormat = splitNameFormat;
				archive.SplitSize = splitSize;

				FullNameFilter archiveFullNameFilter = new FullNameFilter( archiveFile.FullName );
				NotFilter notArchiveFilter = new NotFilter( archiveFullNameFilter );

				try
				{
					foreach( string fileToZip in filesToZip )
					{
						bool isFullPath = false;
						string fileDirectory = string.Empty;

						try
						{
							fileDirectory = System.IO.Path.GetDirectoryName( fileToZip );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileToZip, null, ex );
						}

						string filePattern = System.IO.Path.GetFileName( fileToZip );

						if( ( fileDirectory == null ) || ( fileDirectory == string.Empty ) )
						{
							isFullPath = true;
							fileDirectory = ".";
						}

						if( ( filePattern == null ) || ( filePattern == string.Empty ) )
							filePattern = "*";

						string fullFileDirectory = string.Empty;
						try
						{
							fullFileDirectory = System.IO.Path.GetFullPath( fileDirectory );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileDirectory, null, ex );
						}

						DiskFolder sourceFolder = new DiskFolder( fullFileDirectory );

						if( !sourceFolder.Exists )
							throw new ArgumentException( "The source folder does not exist: " + fullFileDirectory, "filesToZip" );

						if( preservePaths )
						{
							string destinationFolderName;

							if( isFullPath )
								destinationFolderName = string.Empty;
							else
							{
								int drivePos = fileDirectory.IndexOf( ':' );
								destinationFolderName = ( drivePos == -1 ) ? fileDirectory : fileDirectory.Substring( drivePos + 1 );
							}

							AbstractFolder destinationFolder = ( destinationFolderName == string.Empty ) ? ( AbstractFolder )archive : archive.GetFolder( destinationFolderName );
							sourceFolder.CopyFilesTo( destinationFolder, recursive, replaceExistingFiles, filePattern, notArchiveFilter );
						}
						else
						{
							AbstractFile[] files = sourceFolder.GetFiles( recursive, filePattern, notArchiveFilter );

							foreach( AbstractFile fileToAdd in files )
								fileToAdd.CopyTo( archive, replaceExistingFiles );
						}
					}
				}
				finally
				{
					// Passing events and callbackData lets disk requests raised while the archive
					// is written reach OnDiskRequired.
					archive.EndUpdate( events, callbackData );
				}
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while adding files to the zip file.", ex );
			}
		}

		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, XceedSfxPrefix sfx, params string[] filesToZip )
		{
			Zip( zipFileName, encryptionPassword, replaceExistingFiles, recursive, preservePaths, sfx, null, null, filesToZip );
		}

		/// <summary>
		/// Self-extracting variant: sfx becomes the archive's prefix. Only the password is set as
		/// an encryption default here; method and strength stay as the archive has them.
		/// </summary>
		[ComVisible( false )]
		public static void Zip( string zipFileName, string encryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, XceedSfxPrefix sfx, DiskRequiredCallback diskRequiredCallback, object userParams, params string[] filesToZip )
		{
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				if( encryptionPassword == null )
					throw new ArgumentNullException( "encryptionPassword" );

				if( sfx == null )
					throw new ArgumentNullException( "sfx" );

				if( filesToZip == null )
					throw new ArgumentNullException( "filesToZip" );

				ZipEvents events = new ZipEvents();
				object[] callbackData = null;

				if( diskRequiredCallback != null )
				{
					events.DiskRequired += QuickZip.OnDiskRequired;
					callbackData = new object[] { diskRequiredCallback, userParams };
				}

				DiskFile archiveFile = new DiskFile( zipFileName );
				ZipArchive archive = new ZipArchive( events, callbackData, archiveFile );
				archive.AllowSpanning = !( diskRequiredCallback == null );
				archive.DefaultEncryptionPassword = encryptionPassword;

				archive.BeginUpdate();
				archive.SfxPrefix = sfx;

				FullNameFilter archiveFullNameFilter = new FullNameFilter( archiveFile.FullName );
				NotFilter notArchiveFilter = new NotFilter( archiveFullNameFilter );

				try
				{
					foreach( string fileToZip in filesToZip )
					{
						bool isFullPath = false;
						string fileDirectory = string.Empty;

						try
						{
							fileDirectory = System.IO.Path.GetDirectoryName( fileToZip );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileToZip, null, ex );
						}

						string filePattern = System.IO.Path.GetFileName( fileToZip );

						if( ( fileDirectory == null ) || ( fileDirectory == string.Empty ) )
						{
							isFullPath = true;
							fileDirectory = ".";
						}

						if( ( filePattern == null ) || ( filePattern == string.Empty ) )
							filePattern = "*";

						string fullFileDirectory = string.Empty;
						try
						{
							fullFileDirectory = System.IO.Path.GetFullPath( fileDirectory );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileDirectory, null, ex );
						}

						DiskFolder sourceFolder = new DiskFolder( fullFileDirectory );

						if( !sourceFolder.Exists )
							throw new ArgumentException( "The source folder does not exist: " + fullFileDirectory, "filesToZip" );

						if( preservePaths )
						{
							string destinationFolderName;

							if( isFullPath )
								destinationFolderName = string.Empty;
							else
							{
								int drivePos = fileDirectory.IndexOf( ':' );
								destinationFolderName = ( drivePos == -1 ) ? fileDirectory : fileDirectory.Substring( drivePos + 1 );
							}

							AbstractFolder destinationFolder = ( destinationFolderName == string.Empty ) ? ( AbstractFolder )archive : archive.GetFolder( destinationFolderName );
							sourceFolder.CopyFilesTo( destinationFolder, recursive, replaceExistingFiles, filePattern, notArchiveFilter );
						}
						else
						{
							AbstractFile[] files = sourceFolder.GetFiles( recursive, filePattern, notArchiveFilter );

							foreach( AbstractFile fileToAdd in files )
								fileToAdd.CopyTo( archive, replaceExistingFiles );
						}
					}
				}
				finally
				{
					archive.EndUpdate( events, callbackData );
				}
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while adding files to the zip file.", ex );
			}
		}

		// Static Unzip methods ----------------------------------------
		[ComVisible( false )]
		public static void Unzip( string zipFileName, string destinationFolder, params string[] filesToUnzip )
		{
			// Defaults: empty password, replace existing files, recurse, keep paths and no
			// disk-required callback.
			Unzip( zipFileName, destinationFolder,
				String.Empty/*decryptionPassword*/,
				true/*replaceExistingFiles*/,
				true/*recursive*/,
				true/*preservePaths*/,
				null/*diskRequiredCallback*/,
				null/*userparams*/,
				filesToUnzip );
		}

		[ComVisible( false )]
		public static void Unzip( string zipFileName, string destinationFolder, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToUnzip )
		{
			Unzip( zipFileName, destinationFolder,
				String.Empty/*decryptionPassword*/,
				replaceExistingFiles,
				recursive,
				preservePaths,
				null/*diskRequiredCallback*/,
				null/*userparams*/,
				filesToUnzip );
		}

		[ComVisible( false )]
		public static void Unzip( string zipFileName, string destinationFolder, string decryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, params string[] filesToUnzip )
		{
			Unzip( zipFileName, destinationFolder,
				decryptionPassword,
				replaceExistingFiles,
				recursive,
				preservePaths,
				null/*diskRequiredCallback*/,
				null/*userparams*/,
				filesToUnzip );
		}

		/// <summary>
		/// Extracts the entries matching each item, an archive path with an optional wildcard, into
		/// destinationFolder. The archive is only read, so there is no BeginUpdate; events and
		/// callbackData go to every copy call, so disk requests during extraction reach
		/// OnDiskRequired.
		/// </summary>
		[ComVisible( false )]
		public static void Unzip( string zipFileName, string destinationFolder, string decryptionPassword, bool replaceExistingFiles, bool recursive, bool preservePaths, DiskRequiredCallback diskRequiredCallback, object userParams, params string[] filesToUnzip )
		{
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				if( decryptionPassword == null )
					throw new ArgumentNullException( "decryptionPassword" );

				// An empty list is rejected like a null one, both with ArgumentNullException; a
				// single * extracts everything from the root.
				if( ( filesToUnzip == null ) || ( filesToUnzip.Length == 0 ) )
					throw new ArgumentNullException( "filesToUnzip" );

				DiskFile archiveFile = new DiskFile( zipFileName );

				if( !archiveFile.Exists )
					throw new ArgumentException( "The zip file must exist.", "zipFileName" );

				ZipEvents events = new ZipEvents();
				object[] callbackData = null;

				if( diskRequiredCallback != null )
				{
					events.DiskRequired += QuickZip.OnDiskRequired;
					callbackData = new object[] { diskRequiredCallback, userParams };
				}

				ZipArchive archive = new ZipArchive( events, callbackData, archiveFile );
				archive.DefaultDecryptionPassword = decryptionPassword;

				DiskFolder destinationFolderObject = new DiskFolder( destinationFolder );

				foreach( string fileToUnzip in filesToUnzip )
				{
					string fileDirectory = string.Empty;

					try
					{
						fileDirectory = System.IO.Path.GetDirectoryName( fileToUnzip );
					}
					catch( PathTooLongException ex )
					{
						throw new FileSystemIOException( "The parent's full name is too long for item : " + fileToUnzip, null, ex );
					}

					string filePattern = System.IO.Path.GetFileName( fileToUnzip );

					if( ( fileDirectory == null ) || ( fileDirectory == string.Empty ) )
						fileDirectory = "/";

					// A trailing separator is added unless one is present, so GetFolder always
					// receives a folder path such as docs/ rather than docs.
					if( !fileDirectory.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString() ) && !fileDirectory.EndsWith( System.IO.Path.AltDirectorySeparatorChar.ToString() ) )
						fileDirectory += "/";

					if( ( filePattern == null ) || ( filePattern == string.Empty ) )
						filePattern = "*";

					AbstractFolder srcFolder = archive.GetFolder( fileDirectory );

					// A missing folder aborts the call, and files already extracted for earlier
					// items stay on disk.
					if( !srcFolder.Exists )
						throw new ArgumentException( "The source folder does not exist in the zip file: " + fileDirectory, "filesToUnzip" );

					// With preservePaths the folder's CopyFilesTo handles the matched set;
					// otherwise each matched file, from any depth when recursive, is copied
					// directly into the destination folder.
					if( preservePaths )
						srcFolder.CopyFilesTo( events, callbackData, destinationFolderObject, recursive, replaceExistingFiles, filePattern );
					else
					{
						AbstractFile[] files = srcFolder.GetFiles( recursive, filePattern );

						foreach( AbstractFile fileToExtract in files )
							fileToExtract.CopyTo( events, callbackData, destinationFolderObject, replaceExistingFiles );
					}
				}
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while extracting files from the zip file.", ex );
			}
		}

		// Static Remove methods ---------------------------------------
		[ComVisible( false )]
		public static void Remove( string zipFileName, params string[] filesToRemove )
		{
			// Defaults to recursive, so matches in subfolders of the item's folder are deleted
			// too.
			Remove( zipFileName, true, filesToRemove );
		}

		/// <summary>
		/// Deletes the matching entries. Items are parsed as in Unzip, relative to the archive
		/// root, and all deletions happen inside one update that the finally block closes even
		/// after a failure.
		/// </summary>
		[ComVisible( false )]
		public static void Remove( string zipFileName, bool recursive, params string[] filesToRemove )
		{
			try
			{
				if( zipFileName == null )
					throw new ArgumentNullException( "zipFileName" );

				if( ( filesToRemove == null ) || ( filesToRemove.Length == 0 ) )
					throw new ArgumentNullException( "filesToRemove" );

				DiskFile archiveFile = new DiskFile( zipFileName );

				if( !archiveFile.Exists )
					throw new ArgumentException( "The zip file must exist.", "zipFileName" );

				ZipArchive archive = new ZipArchive( archiveFile );

				// Multi-part archives are refused before the update begins.
				if( archive.DiskNumber > 1 )
					throw new NotSupportedException( "QuickZip does not support removing files from a spanned or split zip file." );

				archive.BeginUpdate();

				try
				{
					foreach( string fileToRemove in filesToRemove )
					{
						string fileDirectory = string.Empty;

						try
						{
							fileDirectory = System.IO.Path.GetDirectoryName( fileToRemove );
						}
						catch( PathTooLongException ex )
						{
							throw new FileSystemIOException( "The parent's full name is too long for item : " + fileToRemove, null, ex );
						}

						string filePattern = System.IO.Path.GetFileName( fileToRemove );

						if( ( fileDirectory == null ) || ( fileDirectory == string.Empty ) )
							fileDirectory = "/";

						if( !fileDirectory.EndsWith( System.IO.Path.DirectorySeparatorChar.ToString() ) && !fileDirectory.EndsWith( System.IO.Path.AltDirectorySeparatorChar.ToString() ) )
							fileDirectory += "/";

						if( ( filePattern == null ) || ( filePattern == string.Empty ) )
							filePattern = "*";

						AbstractFolder srcFolder = archive.GetFolder( fileDirectory );

						if( !srcFolder.Exists )
							throw new ArgumentException( "The folder does not exist in the zip file: " + fileDirectory, "filesToRemove" );

						AbstractFile[] files = srcFolder.GetFiles( recursive, filePattern );

						foreach( AbstractFile fileToDelete in files )
						{
							try
							{
								fileToDelete.Delete();
							}
							catch( ItemDoesNotExistException )
							{
								// When recursive is true, deleting a folder also deletes its children,
								// so a child may no longer be found when its own deletion is attempted.
							}
						}
					}
				}
				finally
				{
					archive.EndUpdate();
				}
			}
			catch( FileSystemException ex )
			{
				throw new QuickZipException( "An error occurred while removing files from the zip file.", ex );
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Runs for every disk request of an archive opened with a callback. Deleting requests are
		/// never passed on; otherwise the user's callback is asked only when the library proposes
		/// Fail or the reason is Updating. True maps to Continue and false to Fail; in every other
		/// case e.Action keeps the value the library set.
		/// </summary>
		private static void OnDiskRequired( object sender, DiskRequiredEventArgs e )
		{
			if( e.Reason != DiskRequiredReason.Deleting && ( e.Action == DiskRequiredAction.Fail || e.Reason == DiskRequiredReason.Updating ) )
			{
				// UserData is the two-item array built by the operation that attached this
				// handler.
				object[] callbackData = ( object[] )e.UserData;

				DiskRequiredCallback callback = ( DiskRequiredCallback )callbackData[ 0 ];
				object userParams = callbackData[ 1 ];
				// The callback gets the full name of the requested part and its disk number, for
				// example so it can prompt for disk 3 of the archive.
				e.Action = callback( e.ZipFile.FullName, e.DiskNumber, userParams ) ? DiskRequiredAction.Continue : DiskRequiredAction.Fail;
			}
		}
		#endregion

		#region Constructors

		private QuickZip()
		{
		}
		#endregion

		#region DiskRequiredCallback delegate

		/// <summary>
		/// Return true when the requested disk is ready and the operation should continue, or false
		/// to make it fail; userParams comes back unchanged from the call that supplied the
		/// callback.
		/// </summary>
		[ComVisible( false )]
		public delegate bool DiskRequiredCallback( string zipFileName, int diskNumber, object userParams );

		#endregion
	}
}
