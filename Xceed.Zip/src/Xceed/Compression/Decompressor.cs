/*
 * Defines the contract CompressedStream uses to decompress input in slices, including reporting
 * where the compressed data ends and how many input bytes follow that end. Every new decompressor
 * passes the license check from the base constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.Compression
{
	/// <summary>
	/// Base class for all decompressors.
	/// </summary>
	/// <remarks>
	/// This class must be inherited; any classes you create must inherit this class.
	/// You can also use existing classes derived from this class.
	/// </remarks>
  [ComVisible( false )]
	public abstract class Decompressor
	{
		/// <summary>
		/// Decompresses the specified data.
		/// </summary>
		/// <param name="buffer">The buffer containing the uncompressed data.</param>
		/// <param name="offset">The offset within buffer where the data to be uncompressed starts.</param>
		/// <param name="count">The number of bytes of the data in buffer to be uncompressed.</param>
		/// <param name="endOfData">
		/// A Boolean flag that indicates whether the data in the buffer is the final data to be decompressed.
		/// This value can be modified if the end of the compressed data is located within the buffer.
		/// </param>
		/// <param name="decompressed">The uncompressed data.</param>
		/// <param name="remaining">The number of bytes remaining in buffer after the end of the compressed data.</param>
		/// <returns>Returns the number of bytes in the array in buffer containing uncompressed data.</returns>
    [ComVisible( false )]
		abstract public int Decompress( byte[] buffer, int offset, int count,
			ref bool endOfData, out byte[] decompressed, out int remaining );

		/// <summary>
		/// Initializes an instance of a third-party class inherited from Decompressor.
		/// </summary>
    protected Decompressor()
    {
      // Runs before any derived constructor body, so the managed decompressors that
      // CompressedStream builds lazily are also checked at creation.
      Licenser.VerifyLicense();
    }
	}
}
