/*
 * The licence kept by the Zip licenser; product and version checks live in Licenser.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Zip
{
  /// <summary>
  /// Licence whose accepted product versions are fixed by the three overrides below; the key and
  /// licenser type pass unchanged to LicenseBase.
  /// </summary>
  internal class ZipLicense : LicenseBase
  {
    /// <summary>
    /// The constructor is private, so instances come only through this factory.
    /// </summary>
    public static ZipLicense CreateLicense( string licenseKey, Type licenserType )
    {
      return new ZipLicense( licenseKey, licenserType );
    }

    private ZipLicense( string licenseKey, Type licenserType )
      : base( licenseKey, licenserType )
    {
    }

    /// <summary>
    /// Accepted versions: Zip 3.2 back to 1.0, with 1.0 the only 1.x, and Ftp 3.0 to 3.2. A new
    /// array is built on each read, so changing a returned array does not affect later reads.
    /// </summary>
    protected override ProductVersion[] AllowedVersions
    {
      get
      {
        return new ProductVersion[]
        {
          new ProductVersion( Product.XceedZipNET, 3, 2 ),
          new ProductVersion( Product.XceedZipNET, 3, 1 ),
          new ProductVersion( Product.XceedZipNET, 3, 0 ),
          new ProductVersion( Product.XceedZipNET, 2, 3 ),
          new ProductVersion( Product.XceedZipNET, 2, 2 ),
          new ProductVersion( Product.XceedZipNET, 2, 1 ),
          new ProductVersion( Product.XceedZipNET, 2, 0 ),
          new ProductVersion( Product.XceedZipNET, 1, 0 ),
          new ProductVersion( Product.XceedFtpNET, 3, 2 ),
          new ProductVersion( Product.XceedFtpNET, 3, 1 ),
          new ProductVersion( Product.XceedFtpNET, 3, 0 )
        };
      }
    }

    /// <summary>
    /// One newest version per product; each is also in AllowedVersions.
    /// </summary>
    protected override ProductVersion[] LatestVersions
    {
      get
      {
        return new ProductVersion[]
        {
          new ProductVersion( Product.XceedZipNET, 3, 2 ),
          new ProductVersion( Product.XceedFtpNET, 3, 2 )
        };
      }
    }

    /// <summary>
    /// Reports the Licenser type as the licensee, not this class.
    /// </summary>
    protected override Type LicenseeType
    {
      get { return typeof( Licenser ); }
    }
  }
}
