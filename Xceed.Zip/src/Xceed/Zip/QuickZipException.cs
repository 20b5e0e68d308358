/*
 * Carries a message and an optional inner exception; it derives from ApplicationException rather
 * than ZipException, so handlers catching ZipException do not catch it.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Zip
{
	[ComVisible( false )]
	public class QuickZipException : ApplicationException
	{
		public QuickZipException( string message )
			: base( message )
		{
		}

		public QuickZipException( string message, Exception inner )
			: base( message, inner )
		{
		}
	}//QuickZipException
}
