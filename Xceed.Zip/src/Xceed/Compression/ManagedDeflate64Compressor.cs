/*
 * Produces deflate64 output by reusing the deflate compressor with different engine parameters. It
 * refuses creation unless a registered license allows deflate64.
 */
using System.Runtime.InteropServices;
using Xceed.Compression.CompressionEngine.Managed;

namespace Xceed.Compression
{
  /// <summary>
  /// Implements a deflate64 compressor that can be used compress the data in a CompressionStream object.
  /// </summary>
  [ComVisible( false )]
  class ManagedDeflate64Compressor : ManagedDeflateCompressor
  {
    /// <summary>
    /// Creates a new instance of the ManagedDeflateCompressor class with the specified compression level.
    /// </summary>
    /// <param name="compressionLevel">The compression level used to compress data.</param>
    /// <exception cref="CompressionException">An exception occurred while attempting to initialize the managed deflate compression engine.</exception>
    public ManagedDeflate64Compressor(int compressionLevel)
      : base(compressionLevel)
    {
      // The check runs after the base constructor has already set up the engine, so a refused
      // license throws from a fully built base.
      Licenser.VerifyLicense(FeatureID.Deflate64);
    }

    public ManagedDeflate64Compressor(int compressionLevel, bool useZlibHeaders)
      : base(compressionLevel, useZlibHeaders)
    {
      Licenser.VerifyLicense(FeatureID.Deflate64);
    }
    
    #region Public methods
    [ComVisible(false)]
    public override int Method
    {
      [ComVisible(false)]
      get
      {
        // The base constructor reads this value as the method it passes to DeflateInit2.
        return (int) CompressionMethod.Deflated64;
      }
    }

    [ComVisible(false)]
    public override int MaxWindowBits
    {
      [ComVisible(false)]
      get
      {
        // Sets a 16-bit window, which the base constructor negates for raw output just as with the
        // deflate value.
        return 16;
      }
    }

    #endregion
  }
}
