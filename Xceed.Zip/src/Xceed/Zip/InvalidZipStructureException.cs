/*
 * Defines the exception for a zip file whose internal layout cannot be parsed, such as a corrupted
 * or non-zip file. Its overloads mirror the other zip exceptions and forward to ZipException.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	[ComVisible( false )]
	public class InvalidZipStructureException : ZipException
	{
		/// <summary>
		/// The two literals are joined into one message. Constructors given no message use it, and
		/// the others keep the caller's text unchanged.
		/// </summary>
		private static readonly string m_defaultMessage =
			"The internal structure of the zip file is invalid. " +
			"The file may be corrupted, or it may not be a zip file.";

		public InvalidZipStructureException()
			: base( m_defaultMessage )
		{
		}

		public InvalidZipStructureException( string message )
			: base( message )
		{
		}

		public InvalidZipStructureException( AbstractFile zipFile )
			: base( m_defaultMessage, zipFile )
		{
		}

		public InvalidZipStructureException( string message, AbstractFile zipFile )
			: base( message, zipFile )
		{
		}

		public InvalidZipStructureException( AbstractFile zipFile, Exception inner )
			: base( m_defaultMessage, zipFile, inner )
		{
		}

		public InvalidZipStructureException( string message, AbstractFile zipFile, Exception inner )
			: base( message, zipFile, inner )
		{
		}
	}
}
