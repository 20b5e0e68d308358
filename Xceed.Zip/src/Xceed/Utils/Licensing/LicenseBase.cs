/*
 * Base of the licences that the Compression, FileSystem and Zip licensers keep. A licence is made
 * from a key: an empty key, which the licensers use when none was set, is refused at once. No key
 * format is known here, so no key names a product or version among AllowedVersions: a key that is
 * set keeps product and version unset, and every feature that a licenser gates on them refuses.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Xceed.Utils.Licensing
{
  internal enum Product
  {
    None,
    XceedZipNET,
    XceedZipNETCF,
    XceedFtpNET,
    XceedCompressNET
  }

  internal abstract class LicenseBase : License
  {
    internal class ProductVersion
    {
      public ProductVersion( Product product, int major, int minor )
      {
        this.Product = product;
        this.Major = major;
        this.Minor = minor;
      }

      public readonly Product Product;
      public readonly int Major;
      public readonly int Minor;
    }

    protected LicenseBase( string licenseKey, Type licenserType )
    {
      if( licenseKey == null )
        throw new ArgumentNullException( "licenseKey" );

      if( licenseKey.Length == 0 )
        throw new LicenseException( licenserType, null, "No license key was set. Set Licenser.LicenseKey before using the library." );

      m_licenseKey = licenseKey;
    }

    protected abstract ProductVersion[] AllowedVersions { get; }
    protected abstract ProductVersion[] LatestVersions { get; }
    protected abstract Type LicenseeType { get; }

    public override string LicenseKey { get { return m_licenseKey; } }
    public Product Product { get { return m_product; } }
    public int VersionMajor { get { return m_versionMajor; } }
    public int VersionMinor { get { return m_versionMinor; } }
    public bool IsTrial { get { return false; } }

    public void DisplayFeatureRequireUpgrade( int versionMajor, int versionMinor, Product product, string feature )
    {
      Trace.TraceWarning( "{0} license v{1}.{2}: the {3}.", product, versionMajor, versionMinor, feature );
    }

    public override void Dispose()
    {
    }

    private string m_licenseKey;
    private Product m_product = Product.None;
    private int m_versionMajor;
    private int m_versionMinor;
  }
}
