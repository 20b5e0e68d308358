/*
 * The compression methods (numbered as in the zip format, so they cast to and from the zip
 * headers' method field), the compression levels (the zlib levels 0 to 9) and the zlib strategy.
 */
using System.Runtime.InteropServices;

namespace Xceed.Compression
{
  [ComVisible( false )]
  public enum CompressionMethod
  {
    Stored = 0,
    Deflated = 8,
    Deflated64 = 9
  }

  [ComVisible( false )]
  public enum CompressionLevel
  {
    None = 0,
    Lowest = 1,
    Normal = 6,
    Highest = 9
  }

  [ComVisible( false )]
  public enum CompressionStrategy
  {
    Z_DEFAULT_STRATEGY = 0
  }
}
