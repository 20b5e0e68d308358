/*
 * Defines the contract CompressedStream uses to turn plain bytes into compressed output one buffer
 * at a time. It also makes every new compressor pass the license check, because that check sits in
 * the base constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Compression
{
	/// <summary>
	/// Base class for all compressors.
	/// </summary>
	/// <remarks>
	/// This class must be inherited; any classes you create must inherit this class.
	/// You can also use existing classes derived from this class.
	/// </remarks>
  [ComVisible( false )]
	public abstract class Compressor
	{
		/// <summary>
		/// Compresses the specified data.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to be compressed.</param>
		/// <param name="offset">The offset within buffer where the data to be compressed starts.</param>
		/// <param name="count">The number of bytes of data in buffer to be compressed.</param>
		/// <param name="endOfData">A Boolean flag that indicates whether this is the final buffer to be compressed.</param>
		/// <param name="compressed">The buffer containing the compressed data.</param>
		/// <returns>Returns the number of bytes in buffer contain compressed data.</returns>
    [ComVisible( false )]
		abstract public int Compress( byte[] buffer, int offset, int count,
			bool endOfData, out byte[] compressed );

		/// <summary>
		/// Initializes an instance of a third-party class inherited from Compressor.
		/// </summary>
    protected Compressor()
    {
      // Runs before any derived constructor body, for built-in and third-party subclasses alike.
      Licenser.VerifyLicense();
    }
	}
}
