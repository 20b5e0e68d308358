/*
 * Wraps input/output failures on the zip file. The overloads pass a message, the zip file and an
 * inner exception to ZipException, using a fixed default text where no message is given.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	[ComVisible( false )]
	public class ZipIOException : ZipException
	{
		private static readonly string m_defaultMessage =
			"An IO exception occurred while reading from or writing to the zip file.";

		public ZipIOException()
			: base( m_defaultMessage )
		{
		}

		public ZipIOException( string message )
			: base( message )
		{
		}

		public ZipIOException( AbstractFile zipFile )
			: base( m_defaultMessage, zipFile )
		{
		}

		public ZipIOException( string message, AbstractFile zipFile )
			: base( message, zipFile )
		{
		}

		/// <summary>
		/// Pass the caught I/O exception as inner so that its details stay attached.
		/// </summary>
		public ZipIOException( AbstractFile zipFile, Exception inner )
			: base( m_defaultMessage, zipFile, inner )
		{
		}

		public ZipIOException( string message, AbstractFile zipFile, Exception inner )
			: base( message, zipFile, inner )
		{
		}
	}
}
