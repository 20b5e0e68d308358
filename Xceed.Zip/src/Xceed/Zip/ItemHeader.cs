/*
 * Holds the fields of one zip entry and reads and writes them as a central directory record, a
 * local header or a data descriptor. ReadCentralHeader fills the object first. ReadLocalHeader and
 * ReadDescriptorHeader then check their records against those values and return false on a
 * mismatch, and the descriptor's CRC and sizes replace the stored ones. Each write method builds
 * its record in a MemoryStream, sends it to the ZipStream in one WriteNoBreak call, and returns
 * the stream offset where the record starts. Extra fields are parsed and rebuilt through
 * ZipHandler's list of known extra headers. Names are held with a leading directory separator and
 * platform separators, and turned back into '/' paths when written.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace Xceed.Zip
{
	/// <summary>
	/// Sizes and the local header offset are held as Int64, but the fixed record fields are 32-bit.
	/// The write methods clamp them with SafeUInt32, so any value of 0xFFFFFFFF or more is written
	/// as 0xFFFFFFFF in those fields.
	/// </summary>
	[ComVisible( false )]
	internal class ItemHeader
	{
		// Central File Header Signature
		[ComVisible( false )]
		public const UInt32 CentralSignature = 0x02014B50;

		// Local File Header Signature
		[ComVisible( false )]
		public const UInt32 LocalSignature = 0x04034B50;

		// Data Descriptor Signature
		[ComVisible( false )]
		public const UInt32 DescriptorSignature = 0x08074B50;

		/// <summary>
		/// Unlike the filename constructor, this one adds no default extra headers.
		/// DescriptorHeader starts set, so by default CRC and sizes are carried by a trailing data
		/// descriptor and are not checked in the local header.
		/// </summary>
		public ItemHeader()
		{
			// Set the default value of all data members.
			m_versionMadeBy = ZipVersionField.VerZip64;
			m_versionNeeded = ZipVersionField.VerRecent;
			m_generalBitFlags = ZipGeneralBitFlags.DescriptorHeader;
			m_compressionMethod = ZipCompressionMethod.Stored;
			m_lastModifiedDateTime = DateTime.MinValue;
			m_lastAccessedDateTime = DateTime.MinValue;
			m_creationDateTime = DateTime.MinValue;
			m_externalFileAttribs = ZipDOSAttributes.Normal;
			m_fileName = string.Empty;
			m_fileComment = string.Empty;

			m_extraHeaders = new ExtraHeaderList();
   
			m_canChangeDates = true;
			m_encryptionMethod = EncryptionMethod.Compatible;
			m_encryptionStrength = 256;
		}

		#region Private Members

		private ZipVersionField m_versionMadeBy;
		private ZipVersionField m_versionNeeded;
		private ZipGeneralBitFlags m_generalBitFlags;
		private ZipCompressionMethod m_compressionMethod;
		private UInt32 m_crc32;
		private Int64 m_compressedSize;
		private Int64 m_uncompressedSize;
		private ZipInternalFlags m_internalFileAttribs;
		private ZipDOSAttributes m_externalFileAttribs;
		private UInt32 m_diskNumberStart;
		private Int64 m_localHeaderOffset;
		private DateTime m_lastModifiedDateTime;
		private DateTime m_lastAccessedDateTime;
		private DateTime m_creationDateTime;
		private string m_fileName;
		private string m_fileComment;
		/// <summary>
		/// Raw DOS time word from the central record, kept apart from LastModifiedDateTime. Only
		/// ReadCentralHeader sets it, so it stays 0 on headers built for writing.
		/// </summary>
		private UInt16 m_originalLastModFileTime;
		private ExtraHeaderList m_extraHeaders;
		/// <summary>
		/// When false, the three date setters silently ignore new values. ReadExtraHeaders sets it
		/// back to true both before and after parsing.
		/// </summary>
		private bool m_canChangeDates;
		private EncryptionMethod m_encryptionMethod;
		private Int32 m_encryptionStrength;

		#endregion Private Members

		/// <summary>
		/// Repeats the default constructor's values and then applies the name. The filename must
		/// not be null, because EndsWith is called on it.
		/// </summary>
		public ItemHeader( string filename )
		{
			// Set the default values of the data members.
			m_versionMadeBy = ZipVersionField.VerZip64;
			m_versionNeeded = ZipVersionField.VerRecent;
			m_generalBitFlags = ZipGeneralBitFlags.DescriptorHeader;
			m_compressionMethod = ZipCompressionMethod.Stored;
			m_lastModifiedDateTime = DateTime.MinValue;
			m_lastAccessedDateTime = DateTime.MinValue;
			m_creationDateTime = DateTime.MinValue;
			m_externalFileAttribs = ZipDOSAttributes.Normal;
			m_fileName = string.Empty;
			m_fileComment = string.Empty;
			m_extraHeaders = new ExtraHeaderList();
			
			m_canChangeDates = true;
			m_encryptionMethod = EncryptionMethod.Compatible;
			m_encryptionStrength = 256;


			// Set the properties.
			m_fileName = filename;
			// Only a trailing separator marks a folder here. Folders are named like "\dir\", while
			// "\dir" counts as a file.
			IsFolder = filename.EndsWith( Path.DirectorySeparatorChar.ToString() );

			// Add all the default extra headers
			foreach( ExtraHeader header in ZipHandler.DefaultExtraHeaders )
				m_extraHeaders.Add( header.CreateInstance( this ));
		}

		#region Public Properties

		[ComVisible( false )]
		public ZipVersionField VersionMadeBy
		{
			[ComVisible( false )]
			get { return m_versionMadeBy; }
			[ComVisible( false )]
			set { m_versionMadeBy = value; }
		}

		[ComVisible( false )]
		public ZipVersionField VersionNeeded
		{
			[ComVisible( false )]
			get { return m_versionNeeded; }
			[ComVisible( false )]
			set { m_versionNeeded = value; }
		}

		[ComVisible( false )]
		public ZipGeneralBitFlags GeneralBitFlags
		{
			[ComVisible( false )]
			get { return m_generalBitFlags; }
			[ComVisible( false )]
			set { m_generalBitFlags = value; }
		}

		[ComVisible( false )]
		public ZipCompressionMethod CompressionMethod
		{
			[ComVisible( false )]
			get { return m_compressionMethod; }
			[ComVisible( false )]
			set { m_compressionMethod = value; }
		}

		[ComVisible( false )]
		public UInt32 Crc32
		{
			[ComVisible( false )]
			get { return m_crc32; }
			[ComVisible( false )]
			set { m_crc32 = value; }
		}

		[ComVisible( false )]
		public Int64 CompressedSize
		{
			[ComVisible( false )]
			get { return m_compressedSize; }
			[ComVisible( false )]
			set { m_compressedSize = value; }
		}

		[ComVisible( false )]
		public Int64 UncompressedSize
		{
			[ComVisible( false )]
			get { return m_uncompressedSize; }
			[ComVisible( false )]
			set { m_uncompressedSize = value; }
		}

		[ComVisible( false )]
		public ZipInternalFlags InternalFileAttribs
		{
			[ComVisible( false )]
			get { return m_internalFileAttribs; }
			[ComVisible( false )]
			set { m_internalFileAttribs = value; }
		}

		[ComVisible( false )]
		public ZipDOSAttributes ExternalFileAttribs
		{
			[ComVisible( false )]
			get { return m_externalFileAttribs; }
			[ComVisible( false )]
			set{ m_externalFileAttribs = value; }
		}

		/// <summary>
		/// Kept as UInt32 but read as 16 bits and written through SafeUInt16, so a value above
		/// 65535 is written as 65535.
		/// </summary>
		[ComVisible( false )]
		public UInt32 LocalHeaderDisk
		{
			[ComVisible( false )]
			get { return m_diskNumberStart; }
			[ComVisible( false )]
			set { m_diskNumberStart = value; }
		}

		[ComVisible( false )]
		public Int64 LocalHeaderOffset
		{
			[ComVisible( false )]
			get { return m_localHeaderOffset; }
			[ComVisible( false )]
			set { m_localHeaderOffset = value; }
		}

		/// <summary>
		/// This setter and the other two date setters drop the value while CanChangeDates is false,
		/// so a read-back can differ from what was set.
		/// </summary>
		[ComVisible( false )]
		public DateTime LastModifiedDateTime
		{
			[ComVisible( false )]
			get { return m_lastModifiedDateTime; }
			[ComVisible( false )]
			set
			{
				if( CanChangeDates )
					m_lastModifiedDateTime = value;
			}
		}

		[ComVisible( false )]
		public DateTime LastAccessedDateTime
		{
			[ComVisible( false )]
			get { return m_lastAccessedDateTime; }
			[ComVisible( false )]
			set
			{
				if( CanChangeDates )
					m_lastAccessedDateTime = value;
			}
		}

		[ComVisible( false )]
		public DateTime CreationDateTime
		{
			[ComVisible( false )]
			get { return m_creationDateTime; }
			[ComVisible( false )]
			set
			{
				if( CanChangeDates )
					m_creationDateTime = value;
			}
		}

		[ComVisible( false )]
		public bool CanChangeDates
		{
			[ComVisible( false )]
			get { return m_canChangeDates; }
			[ComVisible( false )]
			set { m_canChangeDates = value; }
		}

		[ComVisible( false )]
		public string FileName
		{
			[ComVisible( false )]
			get { return m_fileName; }
			[ComVisible( false )]
			set { m_fileName = value; }
		}

		[ComVisible( false )]
		public ExtraHeaderList ExtraHeaders
		{
			[ComVisible( false )]
			get { return m_extraHeaders; }
		}

		[ComVisible( false )]
		public string FileComment
		{
			[ComVisible( false )]
			get { return m_fileComment; }
			[ComVisible( false )]
			set { m_fileComment = value; }
		}

		[ComVisible( false )]
		public bool Encrypted
		{
			[ComVisible( false )]
			get { return ( m_generalBitFlags & ZipGeneralBitFlags.Encrypted ) != 0; }
			[ComVisible( false )]
			set
			{
				if( value == true )
					m_generalBitFlags |= ZipGeneralBitFlags.Encrypted;
				else
					m_generalBitFlags &= ~ZipGeneralBitFlags.Encrypted;
			}
		}

		[ComVisible( false )]
		public bool HasDescriptorHeader
		{
			[ComVisible( false )]
			get { return ( m_generalBitFlags & ZipGeneralBitFlags.DescriptorHeader ) != 0; }
			[ComVisible( false )]
			set
			{
				if( value == true )
					m_generalBitFlags |= ZipGeneralBitFlags.DescriptorHeader;
				else
					m_generalBitFlags &= ~ZipGeneralBitFlags.DescriptorHeader;
			}
		}

		[ComVisible( false )]
		public Xceed.Compression.CompressionLevel CompressionLevel
		{
			[ComVisible( false )]
			get
			{
				// A Stored entry reports None whatever the level bits say. Otherwise the bits
				// under the LowestCompLevel mask pick the level, and both LowCompLevel and
				// LowestCompLevel read back as Lowest.
				if( m_compressionMethod == ZipCompressionMethod.Stored )
					return Xceed.Compression.CompressionLevel.None;
				switch( m_generalBitFlags & ZipGeneralBitFlags.LowestCompLevel )
				{
					case ZipGeneralBitFlags.LowestCompLevel:
						return Xceed.Compression.CompressionLevel.Lowest;
					case ZipGeneralBitFlags.LowCompLevel:
						return Xceed.Compression.CompressionLevel.Lowest;
					case ZipGeneralBitFlags.MaxCompLevel:
						return Xceed.Compression.CompressionLevel.Highest;
					default:
						return Xceed.Compression.CompressionLevel.Normal;
				}
			}
			[ComVisible( false )]
			set
			{
				// Clears the level bits, then picks them by range: Highest sets MaxCompLevel,
				// Normal up to Highest leaves them clear, Lowest up to Normal sets LowCompLevel,
				// other positive values set LowestCompLevel, and 0 or less switches the method to
				// Stored. Setting a positive level never changes the method away from Stored, so
				// the getter keeps returning None until CompressionMethod is set.
				m_generalBitFlags &= ~ZipGeneralBitFlags.LowestCompLevel;
				if( value == Xceed.Compression.CompressionLevel.Highest )
				{
					m_generalBitFlags |= ZipGeneralBitFlags.MaxCompLevel;
				}
				else if( (int) value < (int) Xceed.Compression.CompressionLevel.Highest && (int) value >= (int) Xceed.Compression.CompressionLevel.Normal )
				{
				}
				else if( (int) value < (int) Xceed.Compression.CompressionLevel.Normal && (int) value >= (int) Xceed.Compression.CompressionLevel.Lowest )
				{
					m_generalBitFlags |= ZipGeneralBitFlags.LowCompLevel;
				}
				else if( (int) value > 0 ) // (int)CompressionLevel.None.
				{
					m_generalBitFlags |= ZipGeneralBitFlags.LowestCompLevel;
				}
				else
				{
					m_compressionMethod = ZipCompressionMethod.Stored;
				}
			}
		}

		/// <summary>
		/// Write-only. It toggles just the TextFile bit in the internal attributes and leaves the
		/// other bits as they are.
		/// </summary>
		[ComVisible( false )]
		public bool IsTextFile
		{
			[ComVisible( false )]
			set
			{
				if( value == true )
					m_internalFileAttribs |= ZipInternalFlags.TextFile;
				else
					m_internalFileAttribs &= ~ZipInternalFlags.TextFile;
			}
		}

		[ComVisible( false )]
		public bool IsFolder
		{
			[ComVisible( false )]
			get
			{
				return ( ( m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 );
			}
			[ComVisible( false )]
			set
			{
				if( value == true )
					m_externalFileAttribs |= ZipDOSAttributes.Directory;
				else
					m_externalFileAttribs &= ~ZipDOSAttributes.Directory;
            }
		}

		/// <summary>
        /// Converts the ZipDOSAttributes into FileAttributes for convenience.
		/// </summary>
		[ComVisible( false )]
		public FileAttributes FileAttributes
		{
			[ComVisible( false )]
			get
			{
				// Maps six DOS bits one by one. If none is set the result is FileAttributes.Normal
				// rather than 0, so a folder reads back as Directory and a plain file as Normal.
				FileAttributes attr = 0;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.ReadOnly ) != 0 ) attr |= FileAttributes.ReadOnly;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.Hidden ) != 0 ) attr |= FileAttributes.Hidden;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.System ) != 0 ) attr |= FileAttributes.System;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 ) attr |= FileAttributes.Directory;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.Archive ) != 0 ) attr |= FileAttributes.Archive;
				if( ( this.m_externalFileAttribs & ZipDOSAttributes.Compressed ) != 0 ) attr |= FileAttributes.Compressed;
				if( (int)attr == 0 )
					return FileAttributes.Normal;
				return attr;
			}
			[ComVisible( false )]
			set
			{
				// Only the six mapped flags cross over. Other FileAttributes bits, such as
				// Temporary, are dropped, and the new low bits start from ZipDOSAttributes.Normal.
				ZipDOSAttributes attr = ZipDOSAttributes.Normal;
				if( ( value & FileAttributes.ReadOnly ) != 0 ) attr |= ZipDOSAttributes.ReadOnly;
				if( ( value & FileAttributes.Hidden ) != 0 ) attr |= ZipDOSAttributes.Hidden;
				if( ( value & FileAttributes.System ) != 0 ) attr |= ZipDOSAttributes.System;
				if( ( value & FileAttributes.Directory ) != 0 ) attr |= ZipDOSAttributes.Directory;
				if( ( value & FileAttributes.Archive ) != 0 ) attr |= ZipDOSAttributes.Archive;
				if( ( value & FileAttributes.Compressed ) != 0 ) attr |= ZipDOSAttributes.Compressed;
				// Reset the low attributes while keeping the high 16 bits.
				m_externalFileAttribs &= ( ZipDOSAttributes ) 0xFFFF0000;
				m_externalFileAttribs |= attr;
			}
		}

		/// <summary>
		/// The key used to encrypt a file based on the original algorithm used for WinZip and PKZip. This property
		/// is read only because it is calculated from the LastModifiedDateTime. 
		/// </summary>
		[ComVisible( false )]
		public ushort EncryptionKey
		{
			[ComVisible( false )]
			get
			{
				// Only the DOS time word of the current LastModifiedDateTime is returned, and the
				// date word is discarded. It can differ from OriginalEncryptionKey when the date
				// was changed or could not be converted on read.
				UInt16 modTime;
				UInt16 modDate;
				DateTime modifDateTime = this.m_lastModifiedDateTime;
				Xceed.Utils.Dates.Dates.ToDosDateTime( modifDateTime, out modDate, out modTime );
				return modTime;
			}
		}

		/// <summary>
		/// Retrieves the last modified time that was in the DOS format from the lastmodtime/lastmoddate
		/// central header while reading the zip file.
		/// </summary>
		[ComVisible( false )]
		public ushort OriginalEncryptionKey
		{
			[ComVisible( false )]
			get { return m_originalLastModFileTime; }
		}

		[ComVisible( false )]
		public EncryptionMethod EncryptionMethod
		{
			[ComVisible( false )]
			get  { return m_encryptionMethod; }
			[ComVisible( false )]
			set { m_encryptionMethod = value; }
		}

		[ComVisible( false )]
		public Int32 EncryptionStrength
		{
			[ComVisible( false )]
			get { return m_encryptionStrength; }
			[ComVisible( false )]
			set { m_encryptionStrength = value; }
		}

		#endregion Public Properties

		#region GlobalHelperMethods

		/// <summary>
		/// Turns '/' into the platform separator and prefixes one separator. On Windows, "a/b.txt"
		/// becomes "\a\b.txt", and a name that already starts with a separator gets a "." segment:
		/// "/a" becomes "\.\a".
		/// </summary>
		[ComVisible( false )]
		public static string FixFilename( string filename )
		{
			filename = filename.Replace( '/', Path.DirectorySeparatorChar );
			if( filename.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
				return Path.DirectorySeparatorChar + "." + filename;
			else
				return Path.DirectorySeparatorChar + filename;
		}

		/// <summary>
		/// Removes one leading separator and turns separators into '/'. "\a\b.txt" gives "a/b.txt",
		/// and "\.\a" gives "./a", not the "/a" it was built from.
		/// </summary>
		[ComVisible( false )]
		public static string UnfixFilename( string filename )
		{
			if( filename.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
				return filename.Substring( 1 ).Replace( Path.DirectorySeparatorChar, '/' );
			else
				return filename.Replace( Path.DirectorySeparatorChar, '/' );
		}

		/// <summary>
		/// Clamps instead of wrapping: 5,000,000,000 becomes 4294967295 (0xFFFFFFFF). The
		/// SafeUInt16 overloads below clamp to 65535 in the same way.
		/// </summary>
		[ComVisible( false )]
		public static uint SafeUInt32( Int64 value )
		{
			return ( value > ( 0xFFFFFFFF ) ) ? ( 0xFFFFFFFF ) : ( uint ) value;
		}

		[ComVisible( false )]
		public static uint SafeUInt32( UInt64 value )
		{
			return ( value > ( 0xFFFFFFFF ) ) ? ( 0xFFFFFFFF ) : ( uint ) value;
		}

		[ComVisible( false )]
		public static ushort SafeUInt16( Int64 value )
		{
			return ( value > ( 0xFFFF ) ) ? ( (ushort) (0xFFFF) ) : ( ushort ) value;
		}

		[ComVisible( false )]
		public static ushort SafeUInt16( UInt64 value )
		{
			return ( value > ( 0xFFFF ) ) ? ( ( ushort ) ( 0xFFFF ) ) : ( ushort ) value;
		}

		[ComVisible( false )]
		public static ushort SafeUInt16( UInt32 value )
		{
			return ( value > ( 0xFFFF ) ) ? ( ( ushort ) ( 0xFFFF ) ) : ( ushort ) value;
		}
		#endregion GlobalHelperMethods

		#region IO Methods

		/// <summary>
		/// Expects the reader to be positioned just after the central signature, which this method
		/// does not read. Fields are read in their fixed record order, with sizes and offset as
		/// 32-bit values.
		/// </summary>
		[ComVisible( false )]
		public void ReadCentralHeader( BinaryReader reader )
		{
			if( reader == null )
				throw ( new ArgumentNullException( "reader" ) );

			this.VersionMadeBy = ( ZipVersionField ) reader.ReadUInt16();
			this.VersionNeeded = ( ZipVersionField ) reader.ReadUInt16();
			this.GeneralBitFlags = ( ZipGeneralBitFlags ) reader.ReadUInt16();
			this.CompressionMethod = ( ZipCompressionMethod ) reader.ReadUInt16();

			// Construct the datetime object...
			UInt16 modTime = reader.ReadUInt16();
			UInt16 modDate = reader.ReadUInt16();
			try
			{
				// Goes through the property, so while CanChangeDates is false the converted date
				// is not stored either.
				this.LastModifiedDateTime = Xceed.Utils.Dates.Dates.FromDosDateTime( modDate, modTime );
			}
			catch
			{
				// Do nothing, in order to keep the default last modified date.
			}

			this.Crc32 = reader.ReadUInt32();
			// A 0xFFFFFFFF size field is stored as 4294967295. That value is at least 0xFFFFFFFF,
			// so unless it is changed later it selects the 8-byte sizes in ReadDescriptorHeader
			// and the Zip64 version in WriteLocalHeader.
			this.CompressedSize = reader.ReadUInt32();
			this.UncompressedSize = reader.ReadUInt32();

			ushort fileNameLength = reader.ReadUInt16();
			ushort extraFieldLength = reader.ReadUInt16();
			ushort fileCommentLength = reader.ReadUInt16();

			this.LocalHeaderDisk = reader.ReadUInt16();
			this.InternalFileAttribs = ( ZipInternalFlags ) reader.ReadUInt16();
			// External attributes are set before the name is parsed, so the folder bit from a
			// trailing separator is ORed into the read attributes instead of being overwritten by
			// them.
			this.ExternalFileAttribs = ( ZipDOSAttributes ) reader.ReadUInt32();
			this.LocalHeaderOffset = reader.ReadUInt32();

			if( fileNameLength == 0 )
				this.FileName = string.Empty;
			else
			{
				byte[] fileNameField = reader.ReadBytes( fileNameLength );
				if( fileNameField.Length != fileNameLength )
					throw ( new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." ) );
				// The name is decoded with the OEM encoding, which WriteCentralHeader and
				// WriteLocalHeader also use, so a name makes the round trip with the same bytes.
				string filename = Xceed.Utils.Strings.Encoding.OEMEncoding.GetString( fileNameField, 0, fileNameField.Length ).Replace( '/', Path.DirectorySeparatorChar );
				filename = FixFilename( filename );
				if( filename.EndsWith( Path.DirectorySeparatorChar.ToString() ) == true )
					this.IsFolder = true;
				this.FileName = filename;
			}

			// Dropping the existing list discards constructor defaults. With fromCentralHeader
			// true, every known non-volatile id and every unknown id found is added again.
			this.ExtraHeaders.Clear();
			if( extraFieldLength > 0 )
			{
				byte[] extraField = reader.ReadBytes( extraFieldLength );
				if( extraField.Length != extraFieldLength )
					throw ( new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." ) );
				this.ReadExtraHeaders( ZipHandler.AvailableExtraHeaders, extraField, true );
			}

			if( fileCommentLength == 0 )
				this.FileComment = string.Empty;
			else
			{
				byte[] fileCommentField = reader.ReadBytes( fileCommentLength );
				if( fileCommentField.Length != fileCommentLength )
					throw ( new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." ) );
				// The comment uses the system default encoding rather than the OEM encoding used
				// for names, and WriteCentralHeader encodes it the same way.
				this.FileComment = System.Text.Encoding.Default.GetString( fileCommentField, 0, fileCommentField.Length );
			}

			// Set last, so it is not updated when a short read throws above, but it is set even
			// when the date conversion failed.
			m_originalLastModFileTime = modTime;
		}

		[ComVisible( false )]
		public Int64 WriteCentralHeader( ZipStream stream, out int size )
		{
			if( stream == null )
				throw new ArgumentNullException( "stream" );

			// All three variable fields are encoded before anything is written, because their byte
			// lengths go into the fixed part of the record.
			string filename = UnfixFilename( this.FileName );
			byte[] fileNameField = Xceed.Utils.Strings.Encoding.OEMEncoding.GetBytes( filename );
			byte[] extraField = this.WriteExtraHeaders( ZipHandler.AvailableExtraHeaders, true );
			byte[] fileCommentField = System.Text.Encoding.Default.GetBytes( this.FileComment );

			MemoryStream memStream = new MemoryStream();
			BinaryWriter memWriter = new BinaryWriter( memStream );
			try
			{
				memWriter.Write( ItemHeader.CentralSignature );
				memWriter.Write( ( ushort ) this.VersionMadeBy );
				memWriter.Write( ( ushort ) this.VersionNeeded );
				memWriter.Write( ( ushort ) this.GeneralBitFlags );

				// from ZipAppInfo.txt : For WinZip-generated files made by PKZIP version 2.51 or greater,
				// for AES encrypted zip files, you should store the value 99 in the compression method field.
				if( ( ( this.GeneralBitFlags & ZipGeneralBitFlags.Encrypted ) != 0 ) && ( EncryptionMethod == EncryptionMethod.WinZipAes ) ) 
					memWriter.Write( ( ushort ) 99 );
				else
					memWriter.Write( ( ushort ) this.CompressionMethod );

				UInt16 modTime = 0;
				UInt16 modDate = 0;
				Xceed.Utils.Dates.Dates.ToDosDateTime( this.LastModifiedDateTime, out modDate, out modTime );

				memWriter.Write( modTime );
				memWriter.Write( modDate );
				memWriter.Write( this.Crc32 );
				memWriter.Write( SafeUInt32( this.CompressedSize ) );
				memWriter.Write( SafeUInt32( this.UncompressedSize ) );

				// Checked casts: a name, extra field or comment longer than 65535 bytes throws
				// OverflowException while the record is still in memory, so nothing reaches the
				// stream.
				memWriter.Write( checked( ( ushort ) fileNameField.Length ) );
				memWriter.Write( checked( ( ushort ) extraField.Length ) );
				memWriter.Write( checked( ( ushort ) fileCommentField.Length ) );

				// This is used so we can archive zip files in disk spans.
				memWriter.Write( SafeUInt16( this.LocalHeaderDisk ) );

				memWriter.Write( ( ushort ) this.InternalFileAttribs );
				memWriter.Write( ( uint ) this.ExternalFileAttribs );
				memWriter.Write( SafeUInt32( this.LocalHeaderOffset ) );

				if( fileNameField.Length > 0 )
					memWriter.Write( fileNameField );
				if( extraField.Length > 0 )
					memWriter.Write( extraField );
				if( fileCommentField.Length > 0 )
					memWriter.Write( fileCommentField );
			}
			finally
			{
				memWriter.Close();
			}

			// ToArray still works after closing the writer has closed the MemoryStream. The
			// returned value is the position after writing minus the record size, which is the
			// record's start.
			byte[] headerBytes = memStream.ToArray();
			size = headerBytes.Length;
			stream.WriteNoBreak( headerBytes, 0, size );
			return checked( stream.Position - size );
		}

		/// <summary>
		/// Expects the reader to be positioned just after the local signature, with the central
		/// values already loaded. Returns false on a mismatch. Only GeneralBitFlags and extra
		/// headers already in the list take values from the local record.
		/// </summary>
		[ComVisible( false )]
		public bool ReadLocalHeader( BinaryReader reader )
		{
			if( reader == null )
				throw ( new ArgumentNullException( "reader" ) );

			ZipVersionField versionNeeded = ( ZipVersionField ) reader.ReadUInt16();
			ZipGeneralBitFlags generalBitFlags = ( ZipGeneralBitFlags ) reader.ReadUInt16();
			ZipCompressionMethod compressionMethod = ( ZipCompressionMethod ) reader.ReadUInt16();

			// Construct the datetime...
			UInt16 modTime = reader.ReadUInt16();
			UInt16 modDate = reader.ReadUInt16();
			DateTime modifiedDateTime = DateTime.MinValue;

			try
			{
				modifiedDateTime = Xceed.Utils.Dates.Dates.FromDosDateTime( modDate, modTime );
			}
			catch
			{
				// Do nothing... just keep the default last modified time for the local header.
			}

			uint crc32 = reader.ReadUInt32();
			Int64 compressedSize = reader.ReadUInt32();
			Int64 uncompressedSize = reader.ReadUInt32();

			ushort fileNameLength = reader.ReadUInt16();
			ushort extraFieldLength = reader.ReadUInt16();

			// The name bytes have to be consumed so that the reader reaches the extra field. The
			// name in the central record stays the one in use.
			if( fileNameLength > 0 )
			{
				byte[] filenameField = reader.ReadBytes( fileNameLength );
				if( filenameField.Length != fileNameLength )
					throw ( new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." ) );
				Xceed.Utils.Strings.Encoding.OEMEncoding.GetString( filenameField, 0, filenameField.Length ).Replace( '/', Path.DirectorySeparatorChar );
			}

			// With fromCentralHeader false, values go into the matching instances already held,
			// and ids with no held instance are parsed but not kept.
			if( extraFieldLength > 0 )
			{
				byte[] extraField = reader.ReadBytes( extraFieldLength );
				if( extraField.Length != extraFieldLength )
					throw ( new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." ) );
				this.ReadExtraHeaders( ZipHandler.AvailableExtraHeaders, extraField, false );
			}

			// Update the general purpose bits when they differ.
			if( ( (ushort) generalBitFlags & 0x1FFF ) != ( (ushort) this.GeneralBitFlags & 0x1FFF ) )
			{
				this.GeneralBitFlags = generalBitFlags;
				return false;
			}

			// The version must match exactly. A local compression method of Unknown is accepted,
			// and any other value must equal the central one.
			if( ( versionNeeded != this.VersionNeeded ) ||
				( compressionMethod != ZipCompressionMethod.Unknown && compressionMethod != this.CompressionMethod ) )
				return false;

			// CRC and sizes are compared only when no descriptor follows. A local size field of
			// 0xFFFFFFFF is accepted without comparison.
			if( ( this.GeneralBitFlags & ZipGeneralBitFlags.DescriptorHeader ) == 0 )
				if( crc32 != this.Crc32 ||
				   ( compressedSize != 0xFFFFFFFF && compressedSize != this.CompressedSize ) ||
				   ( uncompressedSize != 0xFFFFFFFF && uncompressedSize != this.UncompressedSize ) )
					return false;

			return true;
		}

		/// <summary>
		/// Sets VersionNeeded on this object before writing it, so the value a later central record
		/// or ReadLocalHeader comparison sees is the one chosen here: Zip64 when either size is at
		/// least 0xFFFFFFFF, otherwise Deflate64 for Deflated64, otherwise the recent version.
		/// </summary>
		[ComVisible( false )]
		public Int64 WriteLocalHeader( ZipStream stream, out int size )
		{
			if( stream == null )
				throw new ArgumentNullException( "stream" );

			// Get the filename and extraheaders bytes.
			string filename = UnfixFilename( this.FileName );
			byte[] fileNameField = Xceed.Utils.Strings.Encoding.OEMEncoding.GetBytes( filename );
			byte[] extraField = this.WriteExtraHeaders( ZipHandler.AvailableExtraHeaders, false );

			// Figure out what we will need to extract this file.
			if( this.CompressedSize >= 0xFFFFFFFF || this.UncompressedSize >= 0xFFFFFFFF )
				this.VersionNeeded = ZipVersionField.VerZip64;
			else if( this.CompressionMethod == ZipCompressionMethod.Deflated64 )
				this.VersionNeeded = ZipVersionField.VerDeflate64;
			else
				this.VersionNeeded = ZipVersionField.VerRecent;

			MemoryStream memStream = new MemoryStream();
			BinaryWriter memWriter = new BinaryWriter( memStream );
			try
			{
				memWriter.Write( ItemHeader.LocalSignature );
				memWriter.Write( ( ushort ) this.VersionNeeded );
				memWriter.Write( ( ushort ) this.GeneralBitFlags );

				// from ZipAppInfo.txt : For WinZip-generated files made by PKZIP version 2.51 or greater,
				// for AES encrypted zip files, you should store the value 99 in the compression method field.
				if( ( ( this.GeneralBitFlags & ZipGeneralBitFlags.Encrypted ) != 0 ) && ( EncryptionMethod == EncryptionMethod.WinZipAes ) ) 
					memWriter.Write( ( ushort ) 99 );
				else
					memWriter.Write( ( ushort ) this.CompressionMethod );

				UInt16 modTime = 0;
				UInt16 modDate = 0;
				// A date of DateTime.MinValue is written as zero in both the time and date words
				// instead of being converted.
				if( this.LastModifiedDateTime != DateTime.MinValue )
				{
					Xceed.Utils.Dates.Dates.ToDosDateTime( this.LastModifiedDateTime, out modDate, out modTime );
				}

				memWriter.Write( modTime );
				memWriter.Write( modDate );
				memWriter.Write( this.Crc32 );
				memWriter.Write( SafeUInt32( this.CompressedSize ) );
				memWriter.Write( SafeUInt32( this.UncompressedSize ) );

				memWriter.Write( checked( ( ushort ) fileNameField.Length ) );
				memWriter.Write( checked( ( ushort ) extraField.Length ) );

				if( fileNameField.Length > 0 )
					memWriter.Write( fileNameField );
				if( extraField.Length > 0 )
					memWriter.Write( extraField );
			}
			finally
			{
				memWriter.Close();
			}

			byte[] headerBytes = memStream.ToArray();
			size = headerBytes.Length;
			stream.WriteNoBreak( headerBytes, 0, headerBytes.Length );
			return checked( stream.Position - size );
		}

		/// <summary>
		/// Expects the reader to be positioned past any descriptor signature, because none is read
		/// here. The stored sizes set the field width: if either is at least 0xFFFFFFFF, both sizes
		/// are read as 8 bytes, otherwise as 4.
		/// </summary>
		[ComVisible( false )]
		public bool ReadDescriptorHeader( BinaryReader reader )
		{
			if( reader == null )
				throw ( new ArgumentNullException( "reader" ) );

			UInt32 crc32 = reader.ReadUInt32();
			Int64 compressedSize;
			Int64 uncompressedSize;
			if( this.CompressedSize >= 0xFFFFFFFF || this.UncompressedSize >= 0xFFFFFFFF )
			{
				// Checked cast: a 64-bit size above Int64.MaxValue throws OverflowException
				// instead of turning negative.
				compressedSize = checked( ( Int64 ) reader.ReadUInt64() );
				uncompressedSize = checked( ( Int64 ) reader.ReadUInt64() );
			}
			else
			{
				compressedSize = reader.ReadUInt32();
				uncompressedSize = reader.ReadUInt32();
			}

			// On any difference, all three descriptor values replace the stored ones before false
			// is returned, so later steps use the descriptor's figures.
			if( crc32 != this.Crc32 ||
				compressedSize != this.CompressedSize ||
				uncompressedSize != this.UncompressedSize )
			{
				this.Crc32 = crc32;
				this.CompressedSize = compressedSize;
				this.UncompressedSize = uncompressedSize;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Always writes the signature. The record is 16 bytes (signature, CRC, two 4-byte sizes),
		/// or 24 bytes with two 8-byte sizes when either size is at least 0xFFFFFFFF. The checked
		/// casts throw on a negative size.
		/// </summary>
		[ComVisible( false )]
		public Int64 WriteDescriptorHeader( ZipStream stream, out int size )
		{
			if( stream == null )
				throw new ArgumentNullException( "stream" );

			MemoryStream byteStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( byteStream );
			try
			{
				writer.Write( ItemHeader.DescriptorSignature );
				writer.Write( this.Crc32 );
				if( this.CompressedSize >= 0xFFFFFFFF || this.UncompressedSize >= 0xFFFFFFFF )
				{
					writer.Write( checked( ( UInt64 ) this.CompressedSize ) );
					writer.Write( checked( ( UInt64 ) this.UncompressedSize ) );
				}
				else
				{
					writer.Write( checked( ( UInt32 ) this.CompressedSize ) );
					writer.Write( checked( ( UInt32 ) this.UncompressedSize ) );
				}
			}
			finally
			{
				writer.Close();
			}

			byte[] headerBytes = byteStream.ToArray();
			size = headerBytes.Length;
			stream.WriteNoBreak( headerBytes, 0, headerBytes.Length );
			return checked( stream.Position - size );
		}
		#endregion IO Methods

		#region Private Methods

		/// <summary>
		/// Walks blocks of a 2-byte id and a 2-byte length, read with BitConverter in machine byte
		/// order, each followed by that many data bytes. It stops without error on a tail shorter
		/// than 4 bytes, on a length past the end, or when a header throws
		/// InvalidZipStructureException, and headers parsed before that stay in place.
		/// </summary>
		private void ReadExtraHeaders( ExtraHeaderList availableExtraHeaders, byte[] extraField, bool fromCentralHeader )
		{
			if( extraField == null )
				throw ( new ArgumentNullException( "extraField" ) );

			int offset = 0;
			int extraFieldLength = extraField.Length;
			try
			{
				this.CanChangeDates = true;
				while( offset < extraFieldLength )
				{
					// With 10 bytes holding id, length 4 and 4 data bytes, offset reaches 8 after
					// the first block, and the 2 bytes left are fewer than 4, so the loop ends.
					int unprocessedNum = checked( extraFieldLength - offset );
					if( unprocessedNum < 4 )
					{
						// There is extra data at the end of the extra field, but there is not
						// enough of it to construct a valid extraheader.
						break;
					}

					// Read the ID and the length of the block.
					short id = BitConverter.ToInt16( extraField, offset );
					int length = BitConverter.ToUInt16( extraField, checked( offset + 2 ) );
					offset = checked( offset + 4 );

					if( checked( extraFieldLength - offset ) < length )
					{
						// The length of the extra field exceeds the end of the extra field, so it can't be valid.
						break;
					}

					bool addHeader = false;
					ExtraHeader header = null;
					// Local parsing first looks for an instance already held, so that local data
					// merges into it. Central parsing always starts from a new instance.
					if( !fromCentralHeader )
						header = m_extraHeaders.Find( id );
					if( header == null )
					{
						header = availableExtraHeaders.Find( id );
						if( header != null )
						{
							header = header.CreateInstance( this );
							// Volatile headers are not kept, because WriteExtraHeaders creates a
							// new one for every write.
							addHeader = !header.Volatile;
						}
					}

					// If still not found.
					if( header == null )
					{
						header = new UnknownExtraHeader( id );
						addHeader = true;
					}

					try
					{
						header.Read( this, extraField, offset, length, fromCentralHeader );
					}
					catch( InvalidZipStructureException )
					{
						// Stop reading and keep the values read so far.
						break;
					}

					offset = checked( offset + length );

					// Only central parsing grows the list. For a local record, new and unknown
					// headers are read and then discarded.
					if( ( addHeader ) && ( fromCentralHeader ) )
						m_extraHeaders.Add( header );
				}
			}
			finally
			{
				// Whatever a header's Read does to CanChangeDates lasts only while parsing, and
				// the date setters work normally afterwards.
				this.CanChangeDates = true;
			}
		}

		/// <summary>
		/// Held headers are written first, in list order. Then each volatile header in the
		/// available list is written from a new instance, so its bytes reflect the current state.
		/// Callers cast the array length to ushort with a checked cast.
		/// </summary>
		private byte[] WriteExtraHeaders( ExtraHeaderList availableExtraHeaders, bool forCentralHeader )
		{
			using( MemoryStream byteStream = new MemoryStream() )
			{
				BinaryWriter writer = new BinaryWriter( byteStream );
				try
				{
					// First write the headers set specifically for this header.
					foreach( ExtraHeader header in m_extraHeaders )
						header.Write( this, writer, forCentralHeader );

					// Now, write all the volatile extra headers.
					foreach( ExtraHeader extraHeader in availableExtraHeaders )
						if( extraHeader.Volatile )
						{
							ExtraHeader header = extraHeader.CreateInstance( this );
							header.Write( this, writer, forCentralHeader );
						}
				}
				finally
				{
					writer.Close();
				}

				// ToArray is called after the writer has closed the MemoryStream, which a
				// MemoryStream allows.
				return byteStream.ToArray();
			}
		}

		#endregion Private Methods
	}
}
