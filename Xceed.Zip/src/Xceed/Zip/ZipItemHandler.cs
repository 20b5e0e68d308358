/*
 * Keeps one archive entry in memory: its header, whether it exists, a case-insensitive list of
 * child entries keyed by full name, and an optional temp file holding new or extracted data.
 * Metadata setters run inside a modify session on the owning ZipHandler, and they mark the archive
 * dirty only when the entry already exists. Reading stacks streams upward: raw stored bytes from
 * the archive or the temp file, a NotifyStream that counts open readers, then decryption,
 * decompression and a CRC check. Writing goes the other way into the temp file, and closing that
 * stream finalizes the header and releases the modify session. When the archive is rebuilt,
 * WriteLocalHeader copies the raw bytes out and then patches the local header or appends a
 * descriptor. WriteCentralHeader adds each entry's totals into the end header.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal sealed class ZipItemHandler
  {
    /// <summary>
    /// Wraps an entry read from an existing archive, so it counts as existing from the start.
    /// </summary>
    public ZipItemHandler( ZipHandler zipHandler, ItemHeader header )
    {
      if( zipHandler == null )
        throw new ArgumentNullException( "zipHandler" );

      if( header == null )
        throw new ArgumentNullException( "header" );

      m_zipHandler = zipHandler;
      m_header = header;
      m_exists = true;
    }

    /// <summary>
    /// Builds a handler for a name that is not yet in the archive. Only a one-character name (the
    /// root) starts out existing. Other names exist after Create, or once an existing child is
    /// added under them.
    /// </summary>
    public ZipItemHandler( ZipHandler zipHandler, string fullName )
    {
      if( zipHandler == null )
        throw new ArgumentNullException( "zipHandler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_zipHandler = zipHandler;
      m_header     = new ItemHeader( fullName );
      m_exists     = ( fullName.Length == 1 ); // <root>

      // A name that ends with the directory separator starts with FolderPersistent false. Changing
      // the folder's metadata, or calling Create, sets it back to true.
      if( fullName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
        m_folderPersistent = false;
    }


    // Properties
    [ComVisible( false )]
    public string FullName
    {
      [ComVisible( false )]
      get { return m_header.FileName; }

      [ComVisible( false )]
      set
      {
        // If no change needed, keep the invariants and do nothing
        string oldFullName = this.FullName;

        if( value == oldFullName )
          return;

        // Each mutation holds a modify reference on the handler until it finishes. The finally
        // block keeps AddRefModify and ReleaseModify paired even when the rename throws partway
        // through.
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          // If another item with the same name already exists, throw an exception
          if( m_zipHandler.ItemExists( value ) )
            throw new ItemAlreadyExistsException( null ); // null: we don't know the source here

          // Keep a copy of the item's children
          SortedList children = this.m_children.Clone() as SortedList;

          // Remove the items with the old and the new name.
          m_zipHandler.RemoveItemHandler( oldFullName );
          // ItemExists has already passed, so any handler registered under the new name is not an
          // existing item. It is dropped so that AddItemHandler can register this handler under
          // that key.
          m_zipHandler.RemoveItemHandler( value );

          // Rename the current item
          this.m_header.FileName = value;

          // Re-add the item. Do this before recursion to increase speed
          m_zipHandler.AddItemHandler( this );

          string childRelativeName;
          // The loop runs over the copy because each child's rename removes that child's old key
          // from this item's m_children. Enumerating the live list while that happens would fail.
          foreach( ZipItemHandler child in children.Values )
          {
            // Do the recursion
            childRelativeName = child.FullName.Substring( oldFullName.Length );
            // Example: renaming "a\" to "b\" with the child "a\x.txt" takes Substring(2), which is
            // "x.txt", and renames the child to "b\x.txt". The child's own setter then recurses
            // into its children.
            child.FullName    = value + childRelativeName;
          }

          // Get the parent
          ZipItemHandler parent = m_zipHandler.GetItemHandler( ZipHandler.GetParentFullName( value ) );

          // Remove the path from the parent
          parent.m_children.Remove( oldFullName );

          // Correct the dirtyness of the zip
          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public ZipHandler ZipHandler
    {
      [ComVisible( false )]
      get { return m_zipHandler; }
    }

    [ComVisible( false )]
    public bool IsFolder
    {
      [ComVisible( false )]
      get { return m_header.IsFolder; }
    }

    [ComVisible( false )]
    public System.IO.FileAttributes FileAttributes
    {
      [ComVisible( false )]
      get { return m_header.FileAttributes; }

      [ComVisible( false )]
      set                  
      {
        // If the user is changing the nature of the item (folder turned into file or the opposite), throw an exception
        if( ( value & FileAttributes.Directory ) == 0 && this.IsFolder )
          throw new ArgumentException( "A folder can't be turned into a file." );

        // Both checks look only at the Directory bit. For example, passing FileAttributes.ReadOnly
        // on a folder throws above because the bit is clear, while ReadOnly | Directory is
        // accepted.
        if( ( value & FileAttributes.Directory ) != 0 && !this.IsFolder )
          throw new ArgumentException( "A file can't be turn into a folder." );

        // If no change needed, keep the invariants and do nothing
        if( m_header.FileAttributes == value )
          return;

        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          // Change the attributes
          m_header.FileAttributes = value;

          // Changing a folder's metadata marks it persistent, the same as Create does for folders.
          if( this.IsFolder )
            FolderPersistent = true;

          // An item that does not exist yet only records the value in its header. Create later
          // marks the archive dirty anyway.
          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public DateTime CreationDateTime
    {
      [ComVisible( false )]
      get { return m_header.CreationDateTime; }

      [ComVisible( false )]
      set
      {
        // If no change needed, keep the invariants and do nothing
        if( m_header.CreationDateTime == value )
          return;

        // Same session and dirtiness pattern as the attribute setter. It returns early when the
        // value is unchanged, so no session is opened in that case.
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          m_header.CreationDateTime = value;

          if( this.IsFolder )
            FolderPersistent = true;

          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public DateTime LastModifiedDateTime
    {
      [ComVisible( false )]
      get { return m_header.LastModifiedDateTime; }

      [ComVisible( false )]
      set                  
      {
        // Can't set the LastModifiedDateTime of a file encrypted with the compatible
        // method and having a descriptor header.
        if( !this.IsFolder && this.Encrypted
          && ( this.EncryptionMethod == EncryptionMethod.Compatible )
          && m_header.HasDescriptorHeader )
          return;

        // If no change needed, keep the invariants and do nothing
        if( m_header.LastModifiedDateTime == value )
          return;

        // The early return above is silent: the caller gets no error and the date stays as it was.
        // OnClosingWritingStreamEvent likewise leaves the dates alone under the compatible method.
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          m_header.LastModifiedDateTime = value;

          if( this.IsFolder )
            FolderPersistent = true;

          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public DateTime LastAccessDateTime
    {
      [ComVisible( false )]
      get { return m_header.LastAccessedDateTime; }

      [ComVisible( false )]
      set                  
      {
        // If no change needed, keep the invariants and do nothing
        if( m_header.LastAccessedDateTime == value )
          return;

        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          m_header.LastAccessedDateTime = value;

          if( this.IsFolder )
            FolderPersistent = true;

          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public bool Exists
    {
      [ComVisible( false )]
      get { return m_exists ; }
      
      [ComVisible( false )]
      set 
      { 
        // Forward the notion that the folder exists, from item to its parent
        // and keep propagating the notion up the tree.
        // Go until we find the root, or an item that already "Exists"
        if( !m_exists )
        {
          // Setting true on an item that does not exist yet walks up the tree. Example: for
          // "a\b\c.txt" with neither folder existing, "a\b\" is set, then "a\", then the root. The
          // walk stops there because the root exists from construction. Setting false never
          // touches the parents.
          if( value )
          {
            ZipItemHandler parent = m_zipHandler.GetItemHandler( ZipHandler.GetParentFullName( this.FullName ) );

            // Recursive call of this fonction. Carefull
            parent.Exists = true;
          }
        }

        m_exists = value; 
      }
    }

    [ComVisible( false )]
    public CompressionLevel CompressionLevel
    {
      [ComVisible( false )]
      get { return m_header.CompressionLevel; }

      // Unlike the metadata setters, these write straight to the header with no modify session and
      // no dirtiness change. OpenWrite overwrites them with its own arguments.
      [ComVisible( false )]
      set { m_header.CompressionLevel = value; }
    }

    [ComVisible( false )]
    public CompressionMethod CompressionMethod
    {
      // The cast maps by underlying numeric value, so CompressionMethod and ZipCompressionMethod
      // must keep matching values for each method.
      [ComVisible( false )]
      get { return ( CompressionMethod )m_header.CompressionMethod; }

      [ComVisible( false )]
      set 
      { 
        // The licence check runs before the header is changed.
        if( value == CompressionMethod.Deflated64 )
        {
          // Deflate64 is available in pro only.
          Licenser.VerifyLicense( FeatureID.Deflate64 );
        }

        m_header.CompressionMethod = ( ZipCompressionMethod ) value;
      }
    }

    [ComVisible( false )]
    public uint Crc32
    {
      [ComVisible( false )]
      get { return m_header.Crc32; }

      [ComVisible( false )]
      set { m_header.Crc32 = value; }
    }

    [ComVisible( false )]
    public long CompressedSize
    {
      [ComVisible( false )]
      get { return m_header.CompressedSize; }

      [ComVisible( false )]
      set { m_header.CompressedSize = value; }
    }

    [ComVisible( false )]
    public long UncompressedSize
    {
      [ComVisible( false )]
      get { return m_header.UncompressedSize; }

      [ComVisible( false )]
      set { m_header.UncompressedSize = value; }
    }

    [ComVisible( false )]
    public string FileComment
    {
      [ComVisible( false )]
      get { return m_header.FileComment; }

      [ComVisible( false )]
      set
      {
        // If no change needed, keep the invariants and do nothing
        if( m_header.FileComment == value )
          return;

        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        m_zipHandler.AddRefModify( session );
        try
        {
          m_header.FileComment = value;
          if( this.IsFolder )
            FolderPersistent = true;

          if( this.Exists )
            m_zipHandler.Dirty = Dirtiness.Dirty;
        }
        finally
        {
          m_zipHandler.ReleaseModify( session );
        }
      }
    }

    [ComVisible( false )]
    public bool Encrypted
    {
      [ComVisible( false )]
      get { return m_header.Encrypted; }
    }

    [ComVisible( false )]
    public EncryptionMethod EncryptionMethod
    {
      [ComVisible( false )]
      get { return m_header.EncryptionMethod; }
    }

    [ComVisible( false )]
    public int EncryptionStrength
    {
      [ComVisible( false )]
      get { return m_header.EncryptionStrength; }
    }

    [ComVisible( false )]
    public bool FolderPersistent
    {
      [ComVisible( false )]
      get { return m_folderPersistent; }

      [ComVisible( false )]
      set { m_folderPersistent = value; }
    }

    [ComVisible( false )]
    public ICollection ChildItems
    {
      // This is the live values view of the sorted list, ordered case-insensitively by full name.
      // Adding or removing children while enumerating it invalidates the enumeration.
      [ComVisible( false )]
      get { return m_children.Values; }
    }

    [ComVisible( false )]
    public uint DiskNumber
    {
      [ComVisible( false )]
      get { return m_header.LocalHeaderDisk; }
    }

    [ComVisible( false )]
    public bool UsesTempFile
    {
      // True after Create on a file, after OpenWrite or after MoveFromZipToTemp. WriteLocalHeader
      // and Delete clear it.
      [ComVisible( false )]
      get { return m_tempFile != null; }
    }

    [ComVisible( false )]
    public ExtraHeaderList ExtraHeaders
    {
      [ComVisible( false )]
      get { return m_header.ExtraHeaders; }
    }


    // Methods 
    private Stream OpenRawRead( FileSystemEventsSession session )
    {
      // Returns the entry's bytes still in stored form, meaning compressed and possibly encrypted,
      // with no checks applied.
      try
      {
        Stream rawStream = null;

        // The temp file holds the same stored form as the archive, because OpenWrite writes
        // compressed and encrypted output into it and MoveFromZipToTemp copies raw bytes into it.
        // Both branches therefore return the same kind of bytes.
        if( m_tempFile == null )
        {
          // Open the stream file (read)
          // Change the current zip file if the header is not on the current disk
          if( m_zipHandler.CurrentDiskNumber != m_header.LocalHeaderDisk )
            m_zipHandler.ChangeDisk( session as ZipEventsSession, m_header.LocalHeaderDisk, DiskRequiredReason.Reading );

          // This method owns zipStream until the WindowStream wraps it. Any failure before then
          // closes it in the catch.
          ZipStream zipStream = m_zipHandler.OpenRead( session );
          try
          {
            zipStream.Seek( m_header.LocalHeaderOffset, SeekOrigin.Begin );

            // Verify local header signature
            byte[] signature = new byte[ 4 ];
            zipStream.Read( signature, 0, signature.Length );
            Int32 signatureValue = BitConverter.ToInt32( signature, 0 );
            // The four bytes at the recorded offset must match the expected local header
            // signature. Otherwise the central directory does not point at this entry's local
            // header, and reading stops.
            if( signatureValue != 0x04034B50 )
              throw new InvalidZipStructureException( 
                "Could not find a local header where one was expected in the zip file.", m_zipHandler.LastZipFile );

            // Read local header to verify consistency with central header
            BinaryReader reader = new BinaryReader( new TransientStream( zipStream ) );
            // zipStream is still used after the reader is closed, so the reader sits on a
            // TransientStream rather than directly on zipStream.
            try
            {
              // A mismatch is reported only for a clean archive, because in a dirty one the
              // in-memory header may already differ from the disk, for example after a rename. The
              // mismatch goes to session.OnException rather than being thrown, so the session's
              // handling decides whether reading continues.
              if( !m_header.ReadLocalHeader( reader ) && ( m_zipHandler.Dirty == Dirtiness.Clean ) )
                session.OnException( new InvalidZipStructureException( 
                  "The information contained in the local header does not match the information of the central header.", 
                  m_zipHandler.LastZipFile ) );
            }
            finally
            {
              reader.Close();
            }

            // LAST opening stage
            zipStream.Lock( this.CompressedSize );
            // Exposes exactly CompressedSize bytes that start right after the local header, so
            // readers stop at the end of this entry's data.
            rawStream = new WindowStream( zipStream, this.CompressedSize );
          }
          catch
          {
            zipStream.Close();
            throw;
          }
        }
        else
        {
          // Open the temp file (read)
          rawStream = m_tempFile.OpenRead();
        }

        return rawStream;
      }
      catch( FileSystemIOException ex )
      {
        // Only I/O failures are rewrapped with the current zip file; other exception types pass
        // through unchanged.
        throw new ZipIOException( m_zipHandler.LastZipFile, ex );
      }
      catch( IOException ex )
      {
        throw new ZipIOException( m_zipHandler.LastZipFile, ex );
      }
    }


    [ComVisible( false )]
    public Stream OpenRead( FileSystemEventsSession session, FileShare share, string decryptionPassword )
    {
      if( !this.Exists )
        throw new ItemDoesNotExistException( null ); // null: we don't know the source here

      try
      {
        // Verify if everything is all right with the permission
        if( m_isOpenWrite )
          throw new FileSystemIOException( "The file is currently opened for writing.", null, null ); // null: we don't know the source here nor the exception here.

        // The FileShare of the opened streams and the requested one must allow sharing.
        if( m_openReadRefCount != 0 )
        {
          // Sharing is judged against the most recent reader's share flag. Example: if the first
          // reader opened with FileShare.Read, a second reader asking FileShare.None fails on the
          // next check. If the first opened with None, any second reader fails here.
          if( !m_isFileShareRead )
            throw new FileSystemIOException( "The file is already opened for reading, and FileShare.Read is denied.", null, null ); // null: we don't know the source here nor the exception here.

          if( share == FileShare.None )
            throw new FileSystemIOException( "The file is currently opened for reading.", null, null ); // null: we don't know the source here nor the exception here.
        }

        // From here, exception WILL release the lock on the physical file
        Stream readStream = null;
        // This reference is released by OnClosingReadingStreamEvent when the returned stream
        // closes. The catch below releases it instead if opening fails before a stream is
        // returned.
        m_zipHandler.AddRef( session );
        try
        {
          // Last stage of open 
          // readStream is return to the session
          readStream = this.OpenRawRead( session );
          try
          {
            // Increment the FileAccessCounter
            m_openReadRefCount ++;
            // Only the latest opener's share is kept. Closing any reader sets it back to true.
            m_isFileShareRead      = ( ( share & FileShare.Read ) != 0 );

            // Subscribe to the event to be notified when the stream will be closed
            NotifyStream notifyStream = new NotifyStream( readStream, this.m_header );
            // The NotifyStream carries m_header as user data, and its close event undoes the
            // counter and the AddRef above.
            notifyStream.ClosingStream += new ClosingStreamEventHandler( this.OnClosingReadingStreamEvent );

            readStream = notifyStream; // 1. Cheksum 2. Compression 3. Encryption 4. Part of zip file
          }
          catch
          {
            readStream.Close();
            throw;
          }
        }
        catch
        {
          m_zipHandler.Release( session );
          throw;
        }

        // From here, exception WILL release the lock on the physical file and CLOSE the Notifystream 
        try
        {
          // Decrypt
          bool checksumStreamNeeded = true;
          if( this.Encrypted )
          {
            // An empty password is rejected before any key setup. Unencrypted entries never look
            // at the password.
            if( decryptionPassword.Length == 0 )
              throw new InvalidDecryptionPasswordException( "The decryption password is empty.", m_zipHandler.LastZipFile );

            switch( m_header.EncryptionMethod )
            {
                case Xceed.Zip.EncryptionMethod.Compatible:
                    // Without a descriptor header the CRC is known before the data, so its upper
                    // 16 bits are passed (0x1234ABCD gives 0x1234). With a descriptor header the
                    // CRC follows the data, so the header's OriginalEncryptionKey is used instead.
                    long keyDerivation = ( m_header.HasDescriptorHeader ) ? m_header.OriginalEncryptionKey : this.Crc32 >> 16;
                    readStream = new ZCryptStream( readStream, decryptionPassword, keyDerivation, false );
                    break;

                case Xceed.Zip.EncryptionMethod.WinZipAes:
                    readStream = new AesEncryptionStream( readStream, decryptionPassword, m_header.EncryptionStrength, false );
                    // The AES method gets no CRC check here, matching OnWritingToStreamEvent,
                    // which never computes a CRC for it.
                    checksumStreamNeeded = false;
                    break;

                default:
                    throw new FileSystemInternalException( "Unexpected encryption method." );
            } 
          }

          // Decompress
          try
          {
            // Decompression sits above decryption, so it receives plaintext. An ArgumentException
            // from the constructor is reported as an unknown method.
            readStream = new CompressedStream( readStream, this.CompressionMethod, this.CompressionLevel );
          }
          catch( System.ArgumentException ex )
          {
            throw new InvalidZipStructureException( "The file is compressed with an unknown compression method.", 
              m_zipHandler.LastZipFile, ex );
          }

          // Verify Checksum
          if( checksumStreamNeeded )
            readStream = new ChecksumStream( readStream, ChecksumType.CRC32, ( int )this.Crc32 );

          return readStream;
        }
        catch
        {
          // This will call readStream.Close() since "notifystream" is on the top of the chain.
          readStream.Close();
          throw;
        }
      }
      catch( CompressionException ex )
      {
        throw new ZipIOException( "An exception occurred in the compression engine.", m_zipHandler.LastZipFile, ex );
      }
      catch( IOException ex )
      {
        // By this point any stream opened here has been closed by the inner catch, and the handler
        // reference released.
        throw new ZipIOException( null, ex );
      }      
    }

    [ComVisible( false )]
    public Stream OpenWrite( FileShare share,
      CompressionMethod compressionMethod, CompressionLevel compressionLevel,
      string encryptionPassword, EncryptionMethod encryptionMethod, int encryptionStrength )
    {
      // Cannot write on folder
      if( this.IsFolder )
        throw new FileSystemInternalException( "An unexpected attempt was made to open a folder for writing.", m_zipHandler.LastZipFile );

      // File must exist for writing
      if( !this.Exists )
        throw new ItemDoesNotExistException( null ); // null: we don't know the source here

      // Verify if file is not in used
      if( m_isOpenWrite )
        throw new FileSystemIOException( "The file is currently opened for writing.", null, null ); // null: we don't know the source here nor the exception here.

      // Readers and the writer exclude each other: any open reader blocks writing.
      if( m_openReadRefCount > 0 )
        throw new FileSystemIOException( "The file is currently opened for reading.", null, null ); // null: we don't know the source here nor the exception here.

      Stream finalStream  = null;
      NotifyStream notifyStream = null;
      AbstractFile currentTempFile = null;

      try
      {
        // Handle temp file stuff and encapsulate with a NotifyStream
        m_isOpenWrite = true;

        // An existing temp file, such as the empty one Create makes, is reused rather than
        // replaced.
        if( m_tempFile == null )
        {
          // Create the temporary storage
          m_tempFile = m_zipHandler.TempFolder.CreateTempFile();
          currentTempFile = m_tempFile;
        }
        FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
        // This modify reference stays held while the write stream is open, and
        // OnClosingWritingStreamEvent releases it with a fresh session. Only the failure path
        // releases it here.
        m_zipHandler.AddRefModify( session );
        try
        {
          // Now the stream gets open
          finalStream  = m_tempFile.OpenWrite( true, share );
          // Instruct the notifystream to call "OnWritingToStreamEvent" each time something is written
          notifyStream = new NotifyStream( this.OpenWrite( finalStream, compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength ), m_header );
          // The NotifyStream sits above compression, so the write event sees uncompressed bytes
          // and derives Crc32 and UncompressedSize from them. The temp file's size later gives
          // CompressedSize.
          notifyStream.WritingToStream += new WritingToStreamEventHandler( this.OnWritingToStreamEvent );
          notifyStream.ClosingStream   += new ClosingStreamEventHandler( this.OnClosingWritingStreamEvent );
        }
        catch
        {
          m_zipHandler.ReleaseModify( session );
          throw;
        }

        // Now let's tell to the current item how it was configured
        m_header.UncompressedSize   = 0;
        m_header.CompressedSize     = 0;
        // Zeroing these matters because each write event folds into the current Crc32 and adds to
        // the current UncompressedSize.
        m_header.Crc32              = 0;
        m_header.CompressionMethod  = ( ZipCompressionMethod ) compressionMethod;
        m_header.CompressionLevel   = compressionLevel;
        m_header.Encrypted          = ( encryptionPassword.Length != 0 );
        m_header.EncryptionMethod   = encryptionMethod;
        m_header.EncryptionStrength = encryptionStrength;
        // Sizes and CRC are unknown until the stream closes, so the entry starts with a descriptor
        // header. WriteLocalHeader later drops it for every entry except files using the
        // compatible method.
        m_header.HasDescriptorHeader = true;
      }
      catch( System.Exception exception )
      {
        // Cleanup closes the outermost stream first, then the temp file stream.
        if( notifyStream != null )
          notifyStream.Close();

        if( finalStream != null )
          finalStream.Close();

        if( currentTempFile != null )
        {
          try
          {
            currentTempFile.Delete();
          }
          catch
          {
          }
          m_tempFile = null;
        }

        m_isOpenWrite = false;

        // I/O failures are rewrapped with the current zip file; anything else is rethrown as is.
        if( ( exception is FileSystemIOException ) || ( exception is IOException ) )
          throw new ZipIOException( m_zipHandler.LastZipFile, exception );
        else
          throw;
      }

      return notifyStream;
    }

    /// <summary>
    /// Builds the chain compression over optional encryption over the given stream, so data is
    /// compressed first and then encrypted.
    /// </summary>
    private Stream OpenWrite( Stream stream,
      CompressionMethod compressionMethod, CompressionLevel compressionLevel,
      string encryptionPassword, EncryptionMethod encryptionMethod, int encryptionStrength )
    {
      if( !this.Exists )
        throw new ItemDoesNotExistException( null ); // null: we don't know the source here

      if( compressionMethod == CompressionMethod.Deflated64 )
      {
        // Deflate64 is available in pro only.
        Licenser.VerifyLicense( FeatureID.Deflate64 );
      }

      CompressedStream finalStream = null;
      Stream encryptedStream = stream;
      try
      {
        if( encryptionPassword.Length > 0 )
        {
          switch( encryptionMethod )
          {
              case Xceed.Zip.EncryptionMethod.Compatible:
                  // The compatible method takes its key derivation from the header's
                  // EncryptionKey. When reading, that pairs with OriginalEncryptionKey or the CRC.
                  encryptedStream = new ZCryptStream( stream, encryptionPassword, m_header.EncryptionKey, true );
                break;

              case Xceed.Zip.EncryptionMethod.WinZipAes:
                  encryptedStream = new AesEncryptionStream( stream, encryptionPassword, encryptionStrength, true ); 
                break;

              default:
                  throw new FileSystemInternalException( "Unexpected encryption method." );
          }
        }

        finalStream = new CompressedStream( encryptedStream, compressionMethod, compressionLevel );
      }
      catch( Exception ex )
      {
        // The outermost object that was built is closed. If the CompressedStream was never
        // created, the stream passed in is closed instead.
        if( finalStream != null )
          finalStream.Close();
        else if( stream != null )
          stream.Close();

        if( ex is CompressionException )
          throw new ZipIOException( "An exception occurred in the compression engine.", m_zipHandler.LastZipFile, ex );
        else
          throw;
      }

      return finalStream;
    }


    [ComVisible( false )]
    public void MoveFromZipToTemp( FileSystemEventsSession session )
    {
      if( this.IsFolder )
        throw new FileSystemInternalException( "Cannot move a folder's data to temp storage." );

      // Nothing to do if already in temp
      if( m_tempFile == null )
      {
        // Create AbstractFile to hold the unzipped temp file
        AbstractFile tempFile = m_zipHandler.TempFolder.CreateTempFile();

        // Set the progress engine up
        ZipEventsSession zipSession = session as ZipEventsSession;
        // Progress is sized in stored bytes, because the copy moves CompressedSize raw bytes.
        if( zipSession != null )
          zipSession.InitializeCurrentTotalBytes( this.CompressedSize );
        
        try
        {
          using( Stream inputStream = OpenRawRead( session ) )
          using( Stream outputStream = tempFile.OpenWrite( session.Events, session.UserData, true ) )
          {
            byte[] buffer = new byte[ 8192 ];
            int read = 0, lastRead = 0;

            // Each block is reported only once the next read returns data, so the last block is
            // covered by the completion call. Example: 20000 bytes with an 8192-byte buffer reads
            // 8192, 8192 and 3616, and reports 8192 twice before completing.
            while( ( read = inputStream.Read( buffer, 0, buffer.Length ) ) > 0 )
            {
              // Update the progress engine with the previously copied block
              if( ( zipSession != null ) && ( lastRead > 0 ) )
                zipSession.OnGatheringZipContentByteProgression( lastRead );

              lastRead = read;
              outputStream.Write( buffer, 0, read );
            }
          }

          if( zipSession != null )
            zipSession.OnGatheringZipContentByteCompletion();

          // m_tempFile is assigned only after the copy completes. A failure leaves the entry
          // reading from the archive and deletes the partial temp file.
          m_tempFile = tempFile;
        }
        catch
        {
          tempFile.Delete();
          throw;
        }
      }
    }

    [ComVisible( false )]
    public void WriteCentralHeader( ZipStream stream, EndHeader endHeader )
    {
      // Always called in a FileSystemInternalEvent context
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( endHeader == null )
        throw new ArgumentNullException( "endHeader" );

      // Write the header
      int headerSize;
      // The returned offset is where this central header starts. The first header written records
      // it as the central directory offset.
      uint saveCurrentDiskNumber  = m_zipHandler.CurrentDiskNumber;
      long centralDirectoryOffset = this.m_header.WriteCentralHeader( stream, out headerSize );

      // Update the end header accordingly
      if( endHeader.CentralHeadersTotal == 0 )
      {
        endHeader.CentralDirectoryOffset = centralDirectoryOffset;
        endHeader.CentralDiskNumber      = m_zipHandler.CurrentDiskNumber;
      }
      else if( m_zipHandler.CurrentDiskNumber != saveCurrentDiskNumber )
      {
        // The first central header ever written is the first item
        // If the central header's first item is the first item in the volume, 
        // CentralHeadersCurrentDisk have to be 0
        endHeader.CentralHeadersCurrentDisk = 0;
      }

      // Sizes and counts accumulate across calls. Example: three headers of 60, 70 and 80 bytes
      // leave CentralDirectorySize at 210 and CentralHeadersTotal at 3.
      endHeader.CentralDirectorySize      += ( UInt32 ) headerSize;

      endHeader.CentralHeadersCurrentDisk += 1;
      endHeader.CentralHeadersTotal       += 1;
    }

    [ComVisible( false )]
    public void WriteLocalHeader( FileSystemEventsSession session, ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      try
      {
        try
        {
          // Only files encrypted with the compatible method keep their descriptor header
          if( this.IsFolder )
            m_header.HasDescriptorHeader = false;
          else if( !this.Encrypted || ( this.EncryptionMethod != EncryptionMethod.Compatible ) )
            m_header.HasDescriptorHeader = false;

          // Remove non-compatible extra entries
          for( int i = m_header.ExtraHeaders.Count - 1; i >= 0; i-- )
          {
            // The loop walks backward so that RemoveAt does not shift entries not yet visited.
            // Unknown extra headers are always kept; recognized ones are kept only if
            // AvailableExtraHeaders still lists their signature.
            ExtraHeader extraHeader = m_header.ExtraHeaders[ i ];
            if( !( extraHeader is UnknownExtraHeader ) )
            {
              if( ZipHandler.AvailableExtraHeaders.Find( extraHeader.Signature ) == null )
                m_header.ExtraHeaders.RemoveAt( i );
            }
          }

          // Write local header
          int headerSize;
          // The new offset and disk are recorded so that WriteCentralHeader, and later reads
          // through OpenRawRead, find this local header.
          long localHeaderOffset         = m_header.WriteLocalHeader( stream, out headerSize );
          this.m_header.LocalHeaderOffset = localHeaderOffset;
          this.m_header.LocalHeaderDisk   = m_zipHandler.CurrentDiskNumber;

          if( !this.IsFolder )
          {
            // Data goes right after the local header, followed by the descriptor when one is still
            // required.
            WriteData( session, stream );
            WriteDescriptorHeader( stream );
          }
        }
        catch( FileSystemIOException ex )
        {
          throw new ZipIOException( m_zipHandler.LastZipFile, ex );
        }
        catch( IOException ex )
        {
          throw new ZipIOException( m_zipHandler.LastZipFile, ex );
        }
      }
      finally
      {
        // After writing, the temp file is deleted and cleared so that OpenRawRead goes back to the
        // archive. Errors from Delete are ignored.
        try
        {
          if( m_tempFile != null )
          {
            m_tempFile.Delete();
            m_tempFile = null;
          }
        }
        catch
        {
        }
      }
    }

    [ComVisible( false )]
    public void WriteData( FileSystemEventsSession session, Stream stream )
    {
      Stream inputStream = null;
      TransientStream transientStream = null;
      Stream outputStream = null;

      // zipSession is null when the session is not a ZipEventsSession, and progress is then
      // skipped.
      ZipEventsSession zipSession = session as ZipEventsSession;
      try
      {
        byte[] buffer = new byte[ 8192 ];
        int read = 0;

        // Input = compressed file with this item's total compressed size (uses the temp file if it exists).
        inputStream = OpenRawRead( session );  

        // Output = zip file = No need to seek in the zip file (if Initializ() was done correctly).
        transientStream = new TransientStream( stream );
        // The output goes through a TransientStream so that closing it in the finally block does
        // not end the caller's stream. WriteDescriptorHeader writes to that stream afterwards.
        outputStream = transientStream;  
        
        // Set the progress engine up
        if( m_tempFile == null )
        {
          // Input stream is the zip file
          if( zipSession != null )
            zipSession.InitializeCurrentTotalBytes( this.CompressedSize );
        }
        else
        {
          // Input stream is the temp file
          if( zipSession != null )
            zipSession.InitializeCurrentTotalBytes( m_tempFile.Size );
        }

        // Copy files
        try
        {
          // A zero-byte progression is sent first so that progress starts before any data moves.
          if( zipSession != null )
            zipSession.OnBuildingZipByteProgression( 0 );

          while( ( read = inputStream.Read( buffer, 0, buffer.Length ) ) > 0 )
          {
            outputStream.Write( buffer, 0, read );

            // Update the progress engine 
            if( zipSession != null )
              zipSession.OnBuildingZipByteProgression( read );
          }
        }
        catch
        {
          if( zipSession != null )
            zipSession.OnBuildingZipByteCompletion();

          throw;
        }
      }
      finally
      {
        if( inputStream != null )
          inputStream.Close();

        if( outputStream != null )
          outputStream.Close();
      }
    }

    [ComVisible( false )]
    public void WriteDescriptorHeader( ZipStream stream )
    {
      // No need to write a descriptor header. The local header was up to date.
      if( !m_header.HasDescriptorHeader )
        return;

      // If the stream is seekable, no disk number was changed and the compatible encryption
      // is not used, the local header is updated instead of writing a descriptor header.
      if( stream.CanSeek && ( m_zipHandler.CurrentDiskNumber == m_header.LocalHeaderDisk )
        && ( !this.Encrypted || ( this.EncryptionMethod != EncryptionMethod.Compatible ) ) )
      {
        // The flag is cleared before the rewrite so that WriteLocalHeader writes the final state.
        // The saved position is restored afterwards so the next entry follows this entry's data.
        m_header.HasDescriptorHeader = false;

        // Save the header position
        long saveOffset = stream.Position;

        // Move to the local header position
        stream.Seek( m_header.LocalHeaderOffset, SeekOrigin.Begin );

        // Rewrite the local header (with updated information)
        int headerSize;
        m_header.WriteLocalHeader( stream, out headerSize );

        // Go back to the previous position
        stream.Seek( saveOffset, SeekOrigin.Begin );

        return;
      }

      m_header.HasDescriptorHeader = true;

      // Just write in zip stream. This item will get holded once zip stream will get a disk change.
      int size;
      // The descriptor carries the CRC and sizes that were unknown when the local header was
      // written.
      m_header.WriteDescriptorHeader( stream, out size );
    }

    [ComVisible( false )]
    public void Create()
    {
      // If the file was just created (not loaded) dates are not yet initialized.
      // We initialize them here.
      DateTime now = DateTime.Now;
      // A MinValue modified date means the dates were never set, so all three get the same moment.
      // The setters do not dirty the archive here, because m_exists is still false when they run.
      if( this.LastModifiedDateTime == DateTime.MinValue )
      {
        this.LastModifiedDateTime = now;
        this.CreationDateTime = now;
        this.LastAccessDateTime = now;
      }

      // Create the temp file (it is empty for now)
      if( ( m_tempFile == null ) && !this.IsFolder )
        m_tempFile = m_zipHandler.TempFolder.CreateTempFile();

      // A folder gets no temp file, since it has no data, but it is marked persistent.
      if( this.IsFolder )
        this.FolderPersistent = true;

      m_zipHandler.Dirty = Dirtiness.Dirty;
      // m_exists is set directly, not through Exists, so parent folders are not marked as existing
      // by this call.
      m_exists = true;
    }

    [ComVisible( false )]
    public void Delete()
    {
      // To delete the item, we can't have references to the backing store

      try
      {
        if( m_tempFile != null )
        {
          m_tempFile.Delete();

          // Errors while deleting the temp file are ignored, so Delete always goes on to mark the
          // archive dirty and the item as not existing.
          m_tempFile = null;
        }
      }
      catch
      {
      }

      m_zipHandler.Dirty = Dirtiness.Dirty;

      // Too many problems if not marked as 'not existing'
      m_exists = false;
    }

    [ComVisible( false )]
    public void Replace( ZipItemHandler replaced )
    {
      // The replacing handler must be newly created: existing, with no children, no temp file, no
      // open streams and, if a folder, persistent.
      if( ( m_children.Count > 0 ) || !m_exists || ( this.IsFolder && !m_folderPersistent ) ||
        m_isOpenWrite || ( m_openReadRefCount > 0 ) || ( m_tempFile != null ) )
        throw new FileSystemInternalException( "Only a newly created ZipItemHandler can replace another ZipItemHandler." );

      if( replaced.m_isOpenWrite || ( replaced.m_openReadRefCount > 0 ) || ( replaced.m_tempFile != null ) )
        throw new FileSystemInternalException( "Only an idle ZipItemHandler can get replaced." );

      // The replaced handler's SortedList is shared by reference, not copied, so both handlers see
      // the same children afterwards.
      m_children = replaced.m_children;
    }

    [ComVisible( false )]
    public void AddChild( ZipItemHandler child )
    {
      // The old entry is removed first because SortedList.Add throws on a duplicate key. Keys
      // compare case-insensitively, so "A\x" replaces "a\x".
      if( this.m_children.Contains( child.FullName ) )
        this.m_children.Remove( child.FullName );

      this.m_children.Add( child.FullName, child );

      // An existing child makes this folder exist through the Exists setter, which propagates up
      // to the root.
      if( !m_exists && child.Exists )
        this.Exists = true;
    }

    [ComVisible( false )]
    public void IncrementFullName()
    {
      // 1- Detect automatically a file/folder copy by adding (|n| after
      // the file name and before its extensions.
      if( ++m_copyIndex == 1 )
      {
        string fileName = m_header.FileName;
        string ext = Path.GetExtension( fileName );

        // The template is built once, from the name at the first call. Example: "docs\report.txt"
        // gives the template "docs\report({0}).txt", the doubled braces keeping the placeholder
        // for the next Format.
        if( ext.Length > 0 )
          fileName = fileName.Substring( 0, fileName.Length - ext.Length );

        m_copyTemplate = string.Format( "{0}({{0}}){1}", fileName, ext );
      }

      // With that template, the first call gives "docs\report(1).txt" and the second
      // "docs\report(2).txt".
      m_header.FileName = string.Format( m_copyTemplate, m_copyIndex.ToString() );
    }

    // Event handlers
    private void OnReadingFromStreamEvent( object sender, DataNotifyStreamArgs args )
    {
    }

    private void OnWritingToStreamEvent( object sender, DataNotifyStreamArgs args )
    {
      // Update the cheksum and the size
      ItemHeader header = args.UserData as ItemHeader;

      // Doesn't calculate CRC for WinZip AES, irregardless of the config option.
      if( !( header.Encrypted && ( header.EncryptionMethod == EncryptionMethod.WinZipAes ) ) )
        header.Crc32 = ChecksumStream.CalculateCrc32( args.Buffer, args.Offset, args.Count, header.Crc32 );

      // Sizes accumulate per write, so writes of 100 and 50 bytes give 150. checked throws
      // OverflowException if the sum would exceed long.MaxValue.
      header.UncompressedSize = checked( header.UncompressedSize + args.Count );
    }

    private void OnClosingWritingStreamEvent( object sender, EventArgs args )
    {
      // This handler runs once per write stream and unsubscribes itself first, so a repeated close
      // event is not handled twice.
      NotifyStream notifyStream = sender as NotifyStream;

      // Unsubscribe from event since it is closing
      notifyStream.WritingToStream -= new WritingToStreamEventHandler( this.OnWritingToStreamEvent );
      notifyStream.ClosingStream   -= new ClosingStreamEventHandler( this.OnClosingWritingStreamEvent );

      // Final stage of OpenWrite
      m_header.CompressedSize = m_tempFile.Size;

      // An empty item is stored without compression nor encryption
      if( m_header.CompressedSize == 0 )
      {
        // A zero-byte output is stored with no compression and no encryption.
        m_header.CompressionMethod = ZipCompressionMethod.Stored;
        m_header.CompressionLevel  = CompressionLevel.None;
        m_header.Encrypted         = false;
      }

      // The dates are not updated when the compatible encryption is used
      if( !m_header.Encrypted || ( m_header.EncryptionMethod != EncryptionMethod.Compatible ) )
      {
        // Dates are refreshed on every write, except under the compatible method, which matches
        // the rule in the LastModifiedDateTime setter.
        m_header.LastModifiedDateTime = DateTime.Now;
        m_header.LastAccessedDateTime = m_header.LastModifiedDateTime;
      }

      m_zipHandler.Dirty = Dirtiness.Dirty;

      m_isOpenWrite = false;

      // Release the zipHandler to allow someone else to write again.
      FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
      // This releases the modify reference taken in OpenWrite. A fresh session is used because the
      // original one is not kept.
      m_zipHandler.ReleaseModify( session );
    }

    private void OnClosingReadingStreamEvent( object sender, EventArgs args )
    {
      NotifyStream notifyStream = sender as NotifyStream;

      // Unsubscribe from event since it is closing
      notifyStream.ClosingStream   -= new ClosingStreamEventHandler( this.OnClosingReadingStreamEvent  );

      // Decrement the FileAccessCounter
      m_openReadRefCount --;
      // The share flag is reset to true on every close, along with decrementing the reader count.
      m_isFileShareRead      = true;

      // Release the zipHandler to allow someone else to write again.
      FileSystemEventsSession session = FileSystemEvents.Empty.CreateSession( this, null );
      // This releases the AddRef taken in OpenRead.
      m_zipHandler.Release( session );
    }

    // Fields 
    private ZipHandler                  m_zipHandler        = null;
    /// <summary>
    /// Holds data in stored form. While it is set, every read comes from it instead of the archive.
    /// </summary>
    private AbstractFile                m_tempFile          = null;
    private ItemHeader                  m_header            = null;
    /// <summary>
    /// Cleared only by the constructor for names ending with the separator. Metadata changes and
    /// Create set it again.
    /// </summary>
    private bool                        m_folderPersistent  = true;
    private bool                        m_exists            = false; // A zip file has no root folder
    [ComVisible( false )]
    public SortedList                   m_children   = new SortedList( CaseInsensitiveComparer.DefaultInvariant );
    /// <summary>
    /// Counts readers opened by OpenRead. OpenWrite refuses while this is above zero.
    /// </summary>
    private int                         m_openReadRefCount = 0;
    private bool                        m_isFileShareRead = true;
    /// <summary>
    /// Set by OpenWrite and cleared only when the write stream closes.
    /// </summary>
    private bool                        m_isOpenWrite = false;
    private int                         m_copyIndex = 0; // Internal variable to keep the state and be able to rename a file automatically when copying.
    /// <summary>
    /// The Format template built on the first IncrementFullName call, reused for later numbers.
    /// </summary>
    private string                      m_copyTemplate = string.Empty;
  }


}
