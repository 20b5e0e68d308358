/*
 * Reports a binary not recognized as the expected self-extractor module. It has no zip-file
 * constructors, so its ZipFile stays null and Message adds no file name.
 */
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
	[ComVisible( false )]
	public class InvalidSfxModuleException : ZipException
	{
		private static readonly string m_defaultMessage =
			"The binary could was not recognized as an Xceed SFX binary.";

		public InvalidSfxModuleException()
			: base( m_defaultMessage )
		{
		}

		public InvalidSfxModuleException( string message )
			: base( message )
		{
		}
	}
}
