/*
 * Declares a uint-backed list of Windows operating system versions; UNKNOWN comes first and so has
 * value zero, which is what a default-initialized field of this type holds.
 */
namespace MAPIPlugin.Helpers
{
     using System;  //  .NET
     using System.Diagnostics;  //  .NET
     using System.ServiceProcess;  //  .NET
     using System.Net.NetworkInformation; //  .NET
     using System.Reflection;  //  .NET
     using System.Runtime.InteropServices;  //  .NET
     using System.Text;  //  .NET
     using global::Microsoft.Win32;  //  .NET

     internal enum OS_TYPE : uint
     {
          UNKNOWN,
          WINDOWS_95,
          WINDOWS_98,
          WINDOWS_ME,
          WINDOWS_XP,
          WINDOWS_NT4,
          WINDOWS_2000,
          WINDOWS_2003,
          WINDOWS_VISTA,
          WINDOWS_2008
     }
}
