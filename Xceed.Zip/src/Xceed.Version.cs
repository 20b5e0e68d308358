/*
 * Version constants; Version begins with BaseVersion and adds two more segments.
 */
using System;
using System.Runtime.InteropServices;

class VersionInfo
{
  [ComVisible( false )]
  public const string BaseVersion = "3.2";

  [ComVisible( false )]
  public const string Version = "3.2.8115.0";
}
