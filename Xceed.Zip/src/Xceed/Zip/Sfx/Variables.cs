/*
 * Defines the variable tokens a user can place in self-extractor text, as public constants in
 * angle-bracket form. Each one is paired with an internal two-character code of the form "%x" with
 * the same name plus "ForSfx". The class has only constants and is sealed.
 */
using System.Runtime.InteropServices;

namespace Xceed.Zip.Sfx
{
  [ComVisible( false )]
    public sealed class Variables
    {
      [ComVisible( false )]
      public const string ErrorNumber = "<ErrorNumber>";
      internal const string ErrorNumberForSfx = "%e";  // <ErrorNumber>

      [ComVisible( false )]
      public const string DiskNumber = "<DiskNumber>";
      internal const string DiskNumberForSfx = "%n";  // <DiskNumber>

      [ComVisible( false )]
      public const string DestinationFile = "<DestinationFile>";
      internal const string DestinationFileForSfx = "%f"; // <DestinationFile>

      [ComVisible( false )]
      public const string DestinationFolder = "<DestinationFolder>";
      internal const string DestinationFolderForSfx = "%d"; // <DestinationFolder>

      [ComVisible( false )]
      public const string SfxFolder = "<SfxFolder>";
      /// <summary>
      /// Holds the same code text as ErrorNumberForSfx.
      /// </summary>
      internal const string SfxFolderForSfx = "%e"; // <SfxFolder>

      [ComVisible( false )]
      public const string WindowsFolder = "<WindowsFolder>";
      internal const string WindowsFolderForSfx = "%w"; // <WindowsFolder>

      [ComVisible( false )]
      public const string SystemFolder = "<SystemFolder>";
      internal const string SystemFolderForSfx = "%s"; // <SystemFolder>

      [ComVisible( false )]
      public const string TempFolder = "<TempFolder>";
      internal const string TempFolderForSfx = "%t"; // <TempFolder>

      [ComVisible( false )]
      public const string RandomFolder = "<RandomFolder>";
      internal const string RandomFolderForSfx = "%r"; // <RandomFolder>

      [ComVisible( false )]
      public const string ProgramFilesFolder = "<ProgramFilesFolder>";
      internal const string ProgramFilesFolderForSfx = "%p"; // <ProgramFilesFolder>

      [ComVisible( false )]
      public const string SystemDrive = "<SystemDrive>";
      internal const string SystemDriveForSfx = "%v"; // <SystemDrive>
    }
}
