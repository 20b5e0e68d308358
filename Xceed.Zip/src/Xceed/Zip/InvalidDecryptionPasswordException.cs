/*
 * Defines the exception thrown when data cannot be decrypted with the password given. Every
 * constructor forwards to ZipException, and the overloads that take no message use the fixed
 * default text.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.FileSystem;

namespace Xceed.Zip
{
	[ComVisible( false )]
	public class InvalidDecryptionPasswordException : ZipException
	{
		/// <summary>
		/// This default text is used by each overload that takes no message argument.
		/// Caller-supplied messages replace it entirely.
		/// </summary>
		private static readonly string m_defaultMessage =
			"The data could not be decrypted with the supplied decryption password.";

		public InvalidDecryptionPasswordException()
			: base( m_defaultMessage )
		{
		}

		public InvalidDecryptionPasswordException( string message )
			: base( message )
		{
		}

		public InvalidDecryptionPasswordException( AbstractFile zipFile )
			: base( m_defaultMessage, zipFile )
		{
		}

		public InvalidDecryptionPasswordException( string message, AbstractFile zipFile )
			: base( message, zipFile )
		{
		}

		public InvalidDecryptionPasswordException( AbstractFile zipFile, Exception inner )
			: base( m_defaultMessage, zipFile, inner )
		{
		}

		public InvalidDecryptionPasswordException( string message, AbstractFile zipFile, Exception inner )
			: base( message, zipFile, inner )
		{
		}
	}//InvalidDecryptionPasswordException
}
