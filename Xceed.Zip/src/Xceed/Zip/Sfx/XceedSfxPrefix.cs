/*
 * Reads, validates, edits and writes the configuration that a self-extracting archive carries
 * after its extractor module. Loading a module checks its signature and version, copies the
 * encoded configuration into memory and decodes it into typed settings. Writing emits the base
 * prefix and then either the untouched configuration copy or a freshly encoded one built from the
 * settings. Any property setter or collection change goes through OnChanged and drops the copy, so
 * an edited object is always re-encoded. The configuration is a fixed sequence of words and
 * strings, each XOR-masked with a key that advances after every field, so reader and writer must
 * use the same field order.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;

using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Zip.Sfx
{
    [System.Runtime.InteropServices.ComVisible( false )]
  public class XceedSfxPrefix : SfxPrefix
  {
    #region Contructors

      /// <summary>
      /// Every setting is reset to its default, and then Init runs the licence check and hooks
      /// change tracking.
      /// </summary>
      public XceedSfxPrefix( AbstractFile sourceModule )
          : base( sourceModule )
      {
          // A null configuration makes WriteSfxPrefix encode from the settings instead of copying
          // stored bytes.
          m_configuration = null;
          m_keepConfig = false;

          m_defaultPassword = string.Empty;
          m_defaultDestinationFolder = string.Empty;

          // New collection instances replace the field-initialised ones before Init subscribes, so
          // the Changed handlers attach to the objects the properties actually return.
          m_executeAfter = new StringList( );
          m_existingFileBehavior = ExistingFileBehavior.Prompt;
          m_extensionsToAssociate = new ExtensionAssociationList( );
          m_filesToCopy = new FileCopyList( );
          m_dllsToRegister = new StringList( );
          m_icon = null;
          m_deleteUnzippedFiles = false;
          // The program group starts with an empty title, so it adds no title text to the written
          // configuration.
          m_programGroup = new ProgramGroup( "" );
          m_registryKeys = new RegistryKeyList( );
          m_buttonCaptions = new ButtonCaptionList( );
          m_dialogMessages = new DialogMessageList( );
          m_dialogStrings = new DialogStringList( );

          m_trialTitle = string.Empty;
          m_trialMessage = string.Empty;

          this.Init( );
      }

      /// <summary>
      /// Defaults come from the field initialisers, which run before the base constructor; the int
      /// argument goes to the base unchanged and is not used here.
      /// </summary>
      internal XceedSfxPrefix( MemoryFile storageFile, int dummy )
          : base( storageFile, dummy )
      {
          this.Init( );
      }

      /// <summary>
      /// Removes exactly the nine handlers that Init attached, one for each tracked member.
      /// </summary>
      ~XceedSfxPrefix( )
      {
          ( ( INotifyChanges )m_executeAfter ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_extensionsToAssociate ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_filesToCopy ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dllsToRegister ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_registryKeys ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_buttonCaptions ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dialogMessages ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dialogStrings ).Changed -= new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_programGroup ).Changed -= new ChangedEventHandler( this.MemberChanged );
      }

      /// <summary>
      /// Init must run after the members are assigned, because it subscribes to the instances
      /// stored at that moment. If the licence check throws, no handler is attached.
      /// </summary>
      void Init( )
      {
          // The licence check comes first, so an object that fails it never gets change tracking.
          Licenser.VerifyLicense( FeatureID.Sfx );

          ( ( INotifyChanges )m_executeAfter ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_extensionsToAssociate ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_filesToCopy ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dllsToRegister ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_registryKeys ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_buttonCaptions ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dialogMessages ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_dialogStrings ).Changed += new ChangedEventHandler( this.MemberChanged );
          ( ( INotifyChanges )m_programGroup ).Changed += new ChangedEventHandler( this.MemberChanged );
      }
    #endregion

    #region Public Properties

      [System.Runtime.InteropServices.ComVisible( false )]
      public string DefaultPassword
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_defaultPassword; }

          [System.Runtime.InteropServices.ComVisible( false )]
          set
          {
              // OnChanged clears any stored configuration, so the new password is encoded on the
              // next write.
              m_defaultPassword = value;
              this.OnChanged( );
          }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public string DefaultDestinationFolder
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_defaultDestinationFolder; }

          [System.Runtime.InteropServices.ComVisible( false )]
          set
          {
              m_defaultDestinationFolder = value;
              this.OnChanged( );
          }
      }

      /// <summary>
      /// Only a getter is exposed, so edits go through the list itself; its Changed event, wired in
      /// Init, clears the stored configuration.
      /// </summary>
      [System.Runtime.InteropServices.ComVisible( false )]
      public StringList ExecuteAfter
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_executeAfter; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public ExistingFileBehavior ExistingFileBehavior
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_existingFileBehavior; }

          [System.Runtime.InteropServices.ComVisible( false )]
          set
          {
              // An integer cast to the enum that names no member is rejected here, before it could
              // be written as an out-of-range word.
              if ( ! System.Enum.IsDefined( typeof( ExistingFileBehavior ), value ) )
              {
                  throw new System.ArgumentException( "Unknown enumeration value.", "value" );
              }

              m_existingFileBehavior = value;
              this.OnChanged( );
          }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public ExtensionAssociationList ExtensionsToAssociate
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_extensionsToAssociate; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public FileCopyList FilesToCopy
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_filesToCopy; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public StringList DllsToRegister
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_dllsToRegister; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public System.Drawing.Icon Icon
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_icon; }

          [System.Runtime.InteropServices.ComVisible( false )]
          set
          {
              // A null icon clears the replacement, and the module's own icon is then written
              // unchanged.
              if ( value == null )
              {
                  m_icon = null;
              }
              else
              {
                  // Only exact 32 by 32 icons are accepted; for example, a 16 by 16 or 48 by 48
                  // icon throws, and the stored icon is left as it was.
                  if ( value.Width != 32 || value.Height != 32 )
                  {
                      throw new ArgumentException( "The icon size must be 32 by 32.",
                          "Icon" );
                  }

                  // The icon is rebuilt from a new 32 by 32 bitmap's handle, so the stored Icon is
                  // a separate object from the caller's.
                  m_icon = System.Drawing.Icon.FromHandle(
                      new Bitmap( ( Image )value.ToBitmap( ), 32, 32 ).GetHicon( ) );
              }
              // Runs for null as well, so clearing the icon also invalidates a stored
              // configuration.
              this.OnChanged( );
          }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public bool DeleteUnzippedFiles
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_deleteUnzippedFiles; }

          [System.Runtime.InteropServices.ComVisible( false )]
          set
          {
              m_deleteUnzippedFiles = value;
              this.OnChanged( );
          }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public ProgramGroup ProgramGroup
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_programGroup; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public RegistryKeyList RegistryKeys
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_registryKeys; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public ButtonCaptionList ButtonCaptions
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_buttonCaptions; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public DialogMessageList DialogMessages
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_dialogMessages; }
      }

      [System.Runtime.InteropServices.ComVisible( false )]
      public DialogStringList DialogStrings
      {
          [System.Runtime.InteropServices.ComVisible( false )]
          get { return m_dialogStrings; }
      }

      #endregion

    #region Methods

      /// <summary>
      /// Validates a new extractor module, decodes any configuration it carries into the settings,
      /// truncates the module to end right after its version word, and only then hands it to the
      /// base class.
      /// </summary>
      protected override void SetInternalSourceModule( MemoryFile sourceModule )
      {
          try
          {
              // The stream is closed by the using block before the base class receives the module.
              using( Stream moduleStream = sourceModule.OpenRead( ) )
              {
                  // The signature search covers the whole module; a module with no signature is
                  // rejected before any version bytes are read.
                  if( !IsXceedSfx( moduleStream, sourceModule.Size ) )
                  {
                      throw new InvalidSfxModuleException(
                          "This module is not recognized as an Xceed Sfx Module." );
                  }

                  // The version is read from wherever the signature search left the stream, and
                  // the code relies on that being just past the signature.
                  int version = GetXceedSfxVersion( moduleStream );

                  // The top byte must be 0x10 or 0x20. For example, 0x10010300 masks to 0x10000000
                  // and passes, while 0x30010300 is rejected.
                  if( ( version & unchecked( ( int )0xFF000000 ) ) != 0x10000000 &&
                      ( version & unchecked( ( int )0xFF000000 ) ) != 0x20000000 )
                  {
                      throw new InvalidSfxModuleException( "This module is not recognized as an Xceed Sfx Module." );
                  }

                  // The mask 0xFFFF00 keeps the middle two bytes: 0x10010300 becomes 0x010300,
                  // which is 66304.
                  version &= VersionMask;

                  // The minimum and maximum are equal, so only one masked version is accepted.
                  if( version < MinimumVersion ||
                      version > MaximumVersion )
                  {
                      throw new InvalidSfxModuleException(
                          "The version of this Xceed Sfx Module is not supported." );
                  }

                  // After the version word, the stream position marks where the configuration
                  // begins and where the module code ends.
                  long configStart = moduleStream.Position;

                  // Bytes left after the version mean that a configuration is present; a module
                  // that ends exactly at the version keeps the default settings.
                  if( configStart < sourceModule.Size )
                  {
                      // While this flag is set, the collection changes made during decoding do not
                      // discard the configuration copy that ReadConfiguration has just stored.
                      m_keepConfig = true;
                      this.ReadConfiguration( moduleStream, sourceModule.Size - configStart );
                  }

                  // Cuts the configuration off the module, so that the base prefix written later
                  // holds only the code, and the configuration is appended separately.
                  moduleStream.SetLength( configStart );
              }

              base.SetInternalSourceModule( sourceModule );
          }
          finally
          {
              // The flag is reset in finally, after the base call, so any OnChanged raised inside
              // the base still keeps the loaded configuration, and a failed load cannot leave the
              // flag set.
              m_keepConfig = false;
          }
      }

      /// <summary>
      /// Writes the module prefix, with the icon patched when one is set, and then appends the
      /// configuration block. The block is either the stored copy or a new encoding of the current
      /// settings.
      /// </summary>
      protected internal override void WriteSfxPrefix( Stream stream )
      {
          MemoryFile tempModuleFile = null;

          // Patching works on a copy, so the module kept by the base class is never changed on
          // disk or in memory.
          if( m_icon != null )
          {
              // The real module is held aside and swapped back after the base has written the
              // patched copy.
              tempModuleFile = m_sourceModule;
              m_sourceModule = new MemoryFile( );
              tempModuleFile.CopyTo( m_sourceModule, true );

              MemoryStream tempStream = new MemoryStream( );

              try
              {
                  m_icon.Save( tempStream );
              }
              finally
              {
                  tempStream.Close( );
              }

              // MemoryStream.ToArray still returns the data after Close, so the saved icon bytes
              // remain available here.
              byte[ ] newResourceBytes = tempStream.ToArray( );

              // Only icon data exactly 766 bytes long is patched; any other size writes the module
              // with its original icon and raises no error.
              if( newResourceBytes.Length == 766 )
              {
                  // Offset 42 is index 20 of the 24-byte pattern copied next, so this changed byte
                  // is part of what the search looks for.
                  newResourceBytes[ 42 ] = 128;

                  byte[ ] iconHeader = new byte[ 24 ];
                  // The 24 bytes starting at offset 22 of the saved icon form the pattern that
                  // locates the matching block inside the module.
                  System.Array.Copy( newResourceBytes, 22, iconHeader, 0, iconHeader.Length );

                  long resourceStart = -1;

                  using( Stream moduleStream = m_sourceModule.OpenRead( ) )
                  {
                      StreamSearcher searcher = new StreamSearcher( moduleStream );

                      // The position after a successful Find is used as the place to overwrite, so
                      // the patch starts just past the matched pattern.
                      if( searcher.Find( iconHeader ) )
                      {
                          resourceStart = moduleStream.Position;
                      }
                  }

                  // If the pattern is not found, the copy stays identical to the original and the
                  // write continues without any error.
                  if( resourceStart != -1 )
                  {
                      using( Stream moduleStream = m_sourceModule.OpenWrite( false ) )
                      {
                          moduleStream.Seek( resourceStart, System.IO.SeekOrigin.Begin );
                          // Writes everything after the pattern: it starts at offset 46 and covers
                          // 766 − 46 = 720 bytes, over the module bytes that follow the match.
                          moduleStream.Write( newResourceBytes, 22 + iconHeader.Length, newResourceBytes.Length - 22 - iconHeader.Length );
                      }
                  }
              }
          }

          // The base writes from whatever m_sourceModule holds at this moment, which is the
          // patched copy if an icon was applied.
          base.WriteSfxPrefix( stream );

          if( tempModuleFile != null )
          {
              // The temporary copy is deleted and the original module restored, so later writes
              // start again from the unpatched module.
              m_sourceModule.Delete( );
              m_sourceModule = tempModuleFile;
          }

          // A null configuration means the settings changed or were never loaded, so the whole
          // block is encoded again from the members.
          if( m_configuration == null )
          {
              BinaryWriter writer = new BinaryWriter( new TransientStream( stream ) );

              try
              {
                  // The plain signature comes first, and ReadConfigSignature checks it byte for
                  // byte before any decoding begins.
                  WriteConfigSignature( writer );

                  // Writer and reader both start from this key and advance it identically after
                  // each field; adding, removing or reordering a field here must be mirrored in
                  // ReadConfiguration.
                  ushort keyValue = s_incrementalKeyInit;

                  // These eight flags record which dialog messages are non-empty. The reader
                  // consumes them only to keep its key in step.
                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.DestinationFolder ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Progress ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Password ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.CreateFolder ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Success ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Error ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.ErrorCreatingFolder ].Length > 0 ),
                      ref keyValue );

                  WriteEncodedBoolean( writer,
                      ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Introduction ].Length > 0 ),
                      ref keyValue );

                  // Writes one caption for each Buttons value from 0 to Close in numeric order;
                  // ReadConfiguration loops over the same range.
                  for( int i = 0; i <= ( int )Buttons.Close; i++ )
                  {
                      WriteEncodedString( writer, m_buttonCaptions[ ( Buttons )i ], ref keyValue );
                  }

                  WriteEncodedString( writer, m_defaultPassword, ref keyValue );
                  // The enum is written as its numeric value, and ReadConfiguration rejects any
                  // value above 3.
                  WriteEncodedWord( writer, ( ushort )m_existingFileBehavior, ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_defaultDestinationFolder ), ref keyValue );
                  // An empty placeholder string. On read, this slot is added to ExecuteAfter only
                  // if it is non-empty.
                  WriteEncodedString( writer, string.Empty, ref keyValue );

                  // Copy, register, registry and run entries are joined into one CRLF-separated
                  // text, and the prefix letter of each line tells the reader which list it
                  // belongs to.
                  string filesToExecute = string.Empty;

                  foreach( FileCopy fileCopy in m_filesToCopy )
                  {
                      if( filesToExecute.Length > 0 )
                      {
                          filesToExecute += "\r\n";
                      }

                      // For example, a copy of a.txt to b.txt becomes the line "#Ca.txt|b.txt";
                      // the reader expects exactly two fields separated by a bar.
                      filesToExecute += "#C" + fileCopy.SourceFileName + "|" +
                                        fileCopy.DestinationFileName;
                  }

                  foreach( string dllName in m_dllsToRegister )
                  {
                      if( filesToExecute.Length > 0 )
                      {
                          filesToExecute += "\r\n";
                      }

                      // A DLL entry is its name after "#R", with no other fields.
                      filesToExecute += "#R" + dllName;
                  }

                  foreach( RegistryKey key in m_registryKeys )
                  {
                      if( filesToExecute.Length > 0 )
                      {
                          filesToExecute += "\r\n";
                      }

                      // The line has the form "#K" key|value name|data; for example, an int value
                      // 5 gives "#KSoftware\App|Count|5".
                      string tempString = "#K" + key.KeyName + "|" +
                          key.ValueName + "|";

                      if( key.Value is int )
                      {
                          // An integer value is written as its decimal digits, unquoted; the
                          // reader treats any unquoted data as an int.
                          tempString += ( int )key.Value;
                      }
                      else if( key.Value is byte[ ] )
                      {
                          tempString += "X\"";

                          foreach( byte b in ( byte[ ] )key.Value )
                          {
                              // Each byte is written as \x plus three uppercase hex digits; for
                              // example, 10 becomes "\x00A".
                              tempString += @"\x" + b.ToString( "X3" );
                          }

                          tempString += "\"";
                      }
                      else
                      {
                          // Any other value is written as its ToString text inside double quotes,
                          // and the reader removes the quotes again.
                          tempString += "\"" + key.Value.ToString( ) + "\"";
                      }

                      filesToExecute += tempString;
                  }

                  // Plain run entries come last and have no prefix; the reader puts any line it
                  // does not recognise as C, R or K into ExecuteAfter.
                  foreach( string fileToExecute in m_executeAfter )
                  {
                      if( filesToExecute.Length > 0 )
                      {
                          filesToExecute += "\r\n";
                      }

                      filesToExecute += fileToExecute;
                  }

                  // The joined text is converted back to the short % tokens as a single unit,
                  // after all four lists have been combined.
                  WriteEncodedString( writer, ReplaceNewVariables( filesToExecute ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.DestinationFolder ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Password ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.InsertLastDisk ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.InsertDisk ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.AbortUnzip ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.CreateFolder ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Overwrite ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Progress ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.ProgressBar ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.Title ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.CurrentFolder ] ), ref keyValue );
                  // Two constant strings are written as they are, without token conversion; the
                  // reader reads them and discards them.
                  WriteEncodedString( writer, ShareNameDialogString, ref keyValue );
                  WriteEncodedString( writer, NetworkDialogString, ref keyValue );

                  // The title slot is always written, as the trial title or as empty, so the field
                  // sequence is the same in both cases.
                  if( Licenser.IsTrial )
                  {
                      WriteEncodedString( writer, TrialTitle, ref keyValue );
                  }
                  else
                  {
                      WriteEncodedString( writer, "", ref keyValue );
                  }

                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Success ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Error ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.ErrorCreatingFolder ] ), ref keyValue );
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Introduction ] ), ref keyValue );

                  // The message slot is likewise always present, so the reader's sequence stays
                  // the same with or without a trial licence.
                  if( Licenser.IsTrial )
                  {
                      WriteEncodedString( writer, TrialMessage, ref keyValue );
                  }
                  else
                  {
                      WriteEncodedString( writer, "", ref keyValue );
                  }

                  WriteEncodedString( writer, ReplaceNewVariables( m_programGroup.Title ), ref keyValue );

                  string programGroupEntries = string.Empty;

                  // Each program group item becomes "file|description", one per CRLF-separated
                  // line.
                  foreach( ProgramGroupItem item in m_programGroup.Items )
                  {
                      if( programGroupEntries.Length > 0 )
                      {
                          programGroupEntries += "\r\n";
                      }

                      // The reader splits on the bar and expects exactly two fields, so a bar
                      // inside either value makes the block unreadable.
                      programGroupEntries += item.FileToOpen + "|" +
                          item.Description;
                  }

                  WriteEncodedString( writer, ReplaceNewVariables( programGroupEntries ), ref keyValue );

                  string extensionAssociations = string.Empty;

                  // Each association becomes "extension|application|description", and the reader
                  // requires exactly three fields.
                  foreach( ExtensionAssociation item in m_extensionsToAssociate )
                  {
                      if( extensionAssociations.Length > 0 )
                      {
                          extensionAssociations += "\r\n";
                      }

                      extensionAssociations += item.Extension + "|" +
                          item.Application + "|" + item.Description;
                  }

                  WriteEncodedString( writer, ReplaceNewVariables( extensionAssociations ), ref keyValue );
                  WriteEncodedBoolean( writer, m_deleteUnzippedFiles, ref keyValue );
                  // The licence text comes first, followed by a flag telling whether it is
                  // non-empty; the reader stores the text and discards the flag.
                  WriteEncodedString( writer, ReplaceNewVariables( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.License ] ), ref keyValue );
                  WriteEncodedBoolean( writer, ( m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.License ].Length > 0 ), ref keyValue );
                  WriteEncodedString( writer, m_buttonCaptions[ Buttons.Agree ], ref keyValue );
                  WriteEncodedString( writer, m_buttonCaptions[ Buttons.Refuse ], ref keyValue );
                  
                  // Four zero words and a false flag end the block; ReadConfiguration reads and
                  // discards them to match.
                  WriteEncodedWord( writer, 0, ref keyValue );
                  WriteEncodedWord( writer, 0, ref keyValue );
                  WriteEncodedWord( writer, 0, ref keyValue );
                  WriteEncodedWord( writer, 0, ref keyValue );
                  WriteEncodedBoolean( writer, false, ref keyValue );
              }
              finally
              {
                  // Closing the writer also disposes the TransientStream that wraps the output
                  // stream.
                  writer.Close( );
              }
          }
          else
          {
              // The stored configuration is copied as raw bytes, so a module loaded and written
              // back without changes keeps its configuration exactly as it was.
              using( Stream confStream = m_configuration.OpenRead( ) )
              {
                  StreamCopy.Copy( confStream, stream, m_configuration.Size );
              }
          }
      }

      /// <summary>
      /// Drops the stored configuration whenever a setting changes, unless a load is in progress;
      /// the base notification runs in every case.
      /// </summary>
      protected override void OnChanged( )
      {
          if( !m_keepConfig )
          {
              m_configuration = null;
          }

          base.OnChanged( );
      }

      /// <summary>
      /// Searches for the module signature, reading no more than maxSize bytes from the stream's
      /// current position.
      /// </summary>
      internal static bool IsXceedSfx( Stream prefix, long maxSize )
      {
          using( Stream transientStream =
                     new WindowStream( new TransientStream( prefix ), maxSize ) )
          {
              StreamSearcher searcher = new StreamSearcher( transientStream );
              return searcher.Find( SfxSignature );
          }
      }

      /// <summary>
      /// Reads the four-byte version word, which is stored most significant byte first.
      /// </summary>
      internal static int GetXceedSfxVersion( Stream prefix )
      {
          byte[ ] versionBuffer = new byte[ 4 ];

          int totalBytesRead = 0;

          // Reads repeat until all four bytes have arrived, because a single Read call may return
          // fewer bytes than requested.
          while( totalBytesRead < 4 )
          {
              int bytesRead =
                  prefix.Read( versionBuffer, totalBytesRead, versionBuffer.Length - totalBytesRead );

              // A stream that ends before four bytes have been read throws, instead of returning a
              // partial version.
              if( bytesRead == 0 )
              {
                  throw new EndOfStreamException( "Premature end of stream reached." );
              }

              totalBytesRead += bytesRead;
          }

          // Big-endian assembly: the bytes 10 01 03 00 give 0x10010300.
          return
              ( versionBuffer[ 3 ] ) +
              ( versionBuffer[ 2 ] << 8 ) +
              ( versionBuffer[ 1 ] << 16 ) +
              ( versionBuffer[ 0 ] << 24 );
      }

      /// <summary>
      /// Copies the configuration bytes into memory, keeps that copy for writing back, and decodes
      /// it into the settings in exactly the order WriteSfxPrefix encodes them.
      /// </summary>
      private void ReadConfiguration( Stream moduleStream, long size )
      {
          // The size limit exists because the copy is kept in memory; anything larger than
          // int.MaxValue bytes is refused.
          if( size > int.MaxValue )
          {
              throw new System.OverflowException(
                  "Cannot handle configurations bigger than 2 gigs." );
          }

          MemoryFile tempFile = new MemoryFile( );

          if( !tempFile.Exists )
          {
              tempFile.Create( );
          }

          using( Stream configStream = tempFile.OpenWrite( true ) )
          {
              StreamCopy.Copy( moduleStream, configStream, size );
          }

          // Stored before decoding, so the raw bytes are kept even though the decoding below fires
          // change events.
          m_configuration = tempFile;

          BinaryReader reader = new BinaryReader( m_configuration.OpenRead( ) );

          try
          {
              // A signature mismatch throws before the key is used, so data that is not a
              // configuration is never decoded.
              ReadConfigSignature( reader );

              // This starts from the same key as the writer; every read below advances it exactly
              // as the matching write did.
              ushort keyValue = s_incrementalKeyInit;

              // The eight message-present flags are read only to advance the key; the message
              // texts themselves come later.
              bool temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );

              // Reads one caption for each Buttons value from 0 to Close, with each caption
              // limited to 30 bytes.
              for( int i = 0; i <= ( int )Buttons.Close; i++ )
              {
                  m_buttonCaptions[ ( Buttons )i ] =
                      ReadEncodedString( reader, MaximumCaptionSize, ref keyValue );
              }

              string tempString = ReadEncodedString( reader, MaximumPasswordSize, ref keyValue );
              ushort tempValue = ReadEncodedWord( reader, ref keyValue );

              // Only values 0 to 3 are accepted as an ExistingFileBehavior.
              if( tempValue < 0 || tempValue > 3 )
              {
                  throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
              }

              m_existingFileBehavior = ( ExistingFileBehavior )tempValue;

              tempString =
                  ReadEncodedString( reader, MaximumFileNameSize, ref keyValue );

              // Stored directly in the field, so no change notification fires for it.
              m_defaultDestinationFolder =
                  ReplaceOldVariables( tempString, false );

              // All four lists are cleared before the joined entries are parsed. The Clear calls
              // fire Changed, but m_keepConfig keeps the stored copy.
              m_executeAfter.Clear( );
              m_filesToCopy.Clear( );
              m_dllsToRegister.Clear( );
              m_registryKeys.Clear( );

              tempString = ReadEncodedString( reader, MaximumFileNameSize, ref keyValue );

              // The single placeholder slot becomes the first ExecuteAfter entry when it holds any
              // text.
              if( tempString.Length > 0 )
              {
                  m_executeAfter.Add(
                      ReplaceOldVariables( tempString, false ) );
              }

              // The joined copy/register/registry/run text may be up to 2000 bytes long.
              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              StringList tempStringList = new StringList(
                  ReplaceOldVariables( tempString, false ) );

              foreach( string fileToExecute in tempStringList )
              {
                  if( fileToExecute.Length > 0 )
                  {
                      bool addToExecuteAfter = true;

                      // A prefix is recognised only on lines longer than two characters, so "#C"
                      // alone is treated as a run entry.
                      if( fileToExecute[ 0 ] == '#' && fileToExecute.Length > 2 )
                      {
                          switch( fileToExecute[ 1 ] )
                          {
                              case 'C':
                              case 'c':
                                  // For example, "#Ca.txt|b.txt" gives a copy from a.txt to b.txt;
                                  // one bar too many or too few throws.
                                  string[ ] fileCouple = fileToExecute.Substring( 2, fileToExecute.Length - 2 ).Split( '|' );

                                  if( fileCouple.Length != 2 )
                                  {
                                      throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
                                  }

                                  m_filesToCopy.Add( fileCouple[ 0 ], fileCouple[ 1 ] );
                                  addToExecuteAfter = false;
                                  break;
                              case 'R':
                              case 'r':
                                  m_dllsToRegister.Add(
                                      fileToExecute.Substring( 2, fileToExecute.Length - 2 ) );
                                  addToExecuteAfter = false;
                                  break;
                              case 'K':
                              case 'k':
                                  // For example, "#KSoftware\App|Count|5" gives three fields, and
                                  // the third is parsed as data.
                                  string[ ] registryKey = fileToExecute.Substring( 2, fileToExecute.Length - 2 ).Split( '|' );
                                  object registryValue = null;

                                  if( registryKey.Length != 3 )
                                  {
                                      throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
                                  }

                                  // Data that starts with a quote must also end with one, and the
                                  // two quotes are removed to give a string value.
                                  if( registryKey[ 2 ].Length == 0 || registryKey[ 2 ].StartsWith( @"""" ) )
                                  {
                                      if( !registryKey[ 2 ].EndsWith( @"""" ) )
                                      {
                                          throw new InvalidSfxModuleException(
                                              InvalidSfxConfigMessage );
                                      }

                                      registryValue = registryKey[ 2 ].Substring(
                                          1, registryKey[ 2 ].Length - 2 );
                                  }
                                  else
                                  {
                                      try
                                      {
                                          // Unquoted data must be a decimal int; any parse failure
                                          // is reported as an invalid configuration.
                                          registryValue = int.Parse( registryKey[ 2 ] );
                                      }
                                      catch
                                      {
                                          throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
                                      }
                                  }

                                  m_registryKeys.Add( registryKey[ 0 ],
                                      registryKey[ 1 ], registryValue );

                                  addToExecuteAfter = false;
                                  break;
                          }
                      }

                      // Lines with no recognised prefix, including ones whose prefix letter is not
                      // C, R or K, are kept as run entries.
                      if( addToExecuteAfter )
                      {
                          m_executeAfter.Add( fileToExecute );
                      }
                  }
              }

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );
              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.DestinationFolder ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );
              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Password ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.InsertLastDisk ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              // The true argument lets %e and %n turn into the ErrorNumber and DiskNumber names in
              // this message.
              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.InsertDisk ] =
                  ReplaceOldVariables( tempString, true );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.AbortUnzip ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.CreateFolder ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Overwrite ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Progress ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.ProgressBar ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumTitleSize, ref keyValue );

              m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.Title ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              m_dialogStrings[ Xceed.Zip.Sfx.DialogStrings.CurrentFolder ] =
                  ReplaceOldVariables( tempString, false );

              // The two constant strings written by WriteSfxPrefix are read here only to advance
              // the key.
              ReadEncodedString( reader, MaximumStringSize, ref keyValue );
              ReadEncodedString( reader, MaximumStringSize, ref keyValue );

              // The trial title is stored as read, without token conversion.
              m_trialTitle = ReadEncodedString( reader, MaximumTitleSize, ref keyValue );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Success ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              // The error message also allows the number tokens, like InsertDisk.
              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Error ] =
                  ReplaceOldVariables( tempString, true );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.ErrorCreatingFolder ] =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.Introduction ] =
                  ReplaceOldVariables( tempString, false );

              m_trialMessage = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              // The items are cleared before parsing, so reloading does not add to earlier
              // entries.
              m_programGroup.Items.Clear( );

              tempString = ReadEncodedString( reader, MaximumTitleSize, ref keyValue );

              m_programGroup.Title =
                  ReplaceOldVariables( tempString, false );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              tempStringList = new StringList( ReplaceOldVariables(
                  tempString,
                  false ) );

              // For example, "app.exe|My App" splits into two fields, which are added second field
              // first: "My App", then "app.exe".
              foreach( string item in tempStringList )
              {
                  string[ ] itemsTemp = item.Split( '|' );

                  if( itemsTemp == null || itemsTemp.Length != 2 )
                  {
                      throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
                  }

                  // The argument order is the reverse of the written "file|description" order.
                  m_programGroup.Items.Add( itemsTemp[ 1 ], itemsTemp[ 0 ] );
              }

              m_extensionsToAssociate.Clear( );

              tempString = ReadEncodedString( reader, MaximumMessageSize, ref keyValue );

              tempStringList = new StringList( ReplaceOldVariables(
                  tempString,
                  false ) );

              foreach( string item in tempStringList )
              {
                  string[ ] itemsTemp = item.Split( '|' );

                  if( itemsTemp == null || itemsTemp.Length != 3 )
                  {
                      throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
                  }

                  // The three fields are added in the same order in which they were written.
                  m_extensionsToAssociate.Add( itemsTemp[ 0 ],
                      itemsTemp[ 1 ], itemsTemp[ 2 ] );
              }

              m_deleteUnzippedFiles = ReadEncodedBoolean( reader, ref keyValue );

              // The licence text has the largest limit, 8000 bytes.
              tempString = ReadEncodedString( reader, MaximumLicenseSize, ref keyValue );

              m_dialogMessages[ Xceed.Zip.Sfx.DialogMessages.License ] =
                  ReplaceOldVariables( tempString, false );

              // The licence-present flag is read and discarded; the text read above is what is
              // stored.
              temp = ReadEncodedBoolean( reader, ref keyValue );
              m_buttonCaptions[ Buttons.Agree ] = ReadEncodedString( reader, MaximumCaptionSize, ref keyValue );
              m_buttonCaptions[ Buttons.Refuse ] = ReadEncodedString( reader, MaximumCaptionSize, ref keyValue );

              // The trailing four words and flag are read only so that the whole block is consumed
              // in step.
              tempValue = ReadEncodedWord( reader, ref keyValue );
              tempValue = ReadEncodedWord( reader, ref keyValue );
              tempValue = ReadEncodedWord( reader, ref keyValue );
              tempValue = ReadEncodedWord( reader, ref keyValue );
              temp = ReadEncodedBoolean( reader, ref keyValue );
          }
          finally
          {
              // Closing the reader releases the stream opened on the configuration copy, including
              // after a failed read.
              reader.Close( );
          }
      }

      /// <summary>
      /// Receives Changed from every tracked collection and routes it into OnChanged, which drops
      /// the stored configuration.
      /// </summary>
      private void MemberChanged( object sender, System.EventArgs e )
      {
          this.OnChanged( );
      }

      #endregion

    #region Static Private Methods

      /// <summary>
      /// Every signature byte must match in order; the first difference throws.
      /// </summary>
      private static void ReadConfigSignature( BinaryReader reader )
      {
          for( int i = 0; i < ConfigSignature.Length; i++ )
          {
              if( reader.ReadByte( ) != ConfigSignature[ i ] )
              {
                  throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
              }
          }
      }

      private static void WriteConfigSignature( BinaryWriter writer )
      {
          writer.Write( ConfigSignature, 0, ConfigSignature.Length );
      }

      /// <summary>
      /// Reads a masked length word and then the string's bytes, two per masked word. The length is
      /// checked against maxLength before any buffer is allocated.
      /// </summary>
      private static string ReadEncodedString( BinaryReader reader, int maxLength, ref ushort key )
      {
          ushort size = reader.ReadUInt16( );

          // Rotating left by 11 undoes the writer's rotation left by 5, since 5 + 11 = 16; the XOR
          // then removes the key.
          size = ShiftAndEncode( size, 11, key );
          // After the length, the key rotates by one bit, exactly as it does in
          // WriteEncodedString.
          key = ShiftAndEncode( key, 1, 0 );

          if( size > maxLength )
          {
              throw new InvalidSfxModuleException( InvalidSfxConfigMessage );
          }

          // The byte count is rounded up to whole words; a length of 5 reads 6 bytes in three
          // words.
          int sizeToRead = ( ( size + 1 ) / 2 ) * 2;

          byte[ ] stringBuffer = new byte[ sizeToRead ];

          for( int i = 0; i < sizeToRead; i += 2 )
          {
              ushort temp = reader.ReadUInt16( );
              temp = ShiftAndEncode( temp, 9, key );
              // Each word is split low byte first, which reverses the way the writer packed the
              // bytes.
              stringBuffer[ i ] = ( byte )( temp & 0xFF );
              stringBuffer[ i + 1 ] = ( byte )( temp >> 8 );
              // The key rotates by two bits after every word, in step with the writer.
              key = ShiftAndEncode( key, 2, 0 );
          }

          // Only size bytes are decoded, so a padding byte is dropped; text is in the system's
          // default ANSI code page.
          return Encoding.Default.GetString( stringBuffer, 0, ( int )size );
      }

      /// <summary>
      /// Writes the masked length and then the string's bytes packed two per word, advancing the
      /// key after each word.
      /// </summary>
      private static void WriteEncodedString( BinaryWriter writer, string value, ref ushort key )
      {
          // The length is the character count, and the loop below uses it as a count of bytes.
          ushort size = ( ushort )value.Length;

          // Masking here is XOR first and then a rotation left by 5, the reverse of the read
          // order.
          writer.Write( EncodeAndShift( size, 5, key ) );
          key = ShiftAndEncode( key, 1, 0 );

          byte[ ] stringBuffer = Encoding.Default.GetBytes( value );

          for( int i = 0; i < size; i += 2 )
          {
              ushort temp = stringBuffer[ i ];

              // With an odd length the last word carries a zero high byte; for a length of 5, the
              // word at i = 4 holds only byte 4.
              if( ( i + 1 ) < size )
              {
                  temp = ( ushort )( temp | ( ushort )( stringBuffer[ i + 1 ] << 8 ) );
              }

              // Data words rotate by 7, which the reader's rotation by 9 undoes.
              writer.Write( EncodeAndShift( temp, 7, key ) );
              key = ShiftAndEncode( key, 2, 0 );
          }
      }

      /// <summary>
      /// Decodes a single masked word and then rotates the key by three bits; this is shared by
      /// both words and flags.
      /// </summary>
      private static ushort ReadEncodedWord( BinaryReader reader, ref ushort key )
      {
          ushort value = reader.ReadUInt16( );

          value = ShiftAndEncode( value, 11, key );
          key = ShiftAndEncode( key, 3, 0 );

          return value;
      }

      /// <summary>
      /// Masks a word with the current key, then rotates the key by three bits, matching
      /// ReadEncodedWord.
      /// </summary>
      private static void WriteEncodedWord( BinaryWriter writer, ushort value, ref ushort key )
      {
          writer.Write( EncodeAndShift( value, 5, key ) );
          key = ShiftAndEncode( key, 3, 0 );
      }

      /// <summary>
      /// Any non-zero word reads as true.
      /// </summary>
      private static bool ReadEncodedBoolean( BinaryReader reader, ref ushort key )
      {
          ushort temp = ReadEncodedWord( reader, ref key );
          return ( temp != 0 );
      }

      /// <summary>
      /// A flag is written as the word 1 or 0, so it advances the key just like any other word.
      /// </summary>
      private static void WriteEncodedBoolean( BinaryWriter writer, bool value, ref ushort key )
      {
          WriteEncodedWord( writer, ( value ) ? ( ushort )1 : ( ushort )0, ref key );
      }

      /// <summary>
      /// Rotates left within 16 bits and then XORs with key. For example, 0x8001 rotated by 1 with
      /// key 0 gives 0x0003. The key itself is advanced by calling this with key 0.
      /// </summary>
      private static ushort ShiftAndEncode( ushort value, int leftShift, ushort key )
      {
          uint temp = value;

          temp = ( ( temp << leftShift ) |
              ( temp >> ( 16 - leftShift ) ) ) & 0xFFFF;

          temp = temp ^ key;

          return ( ushort )temp;
      }

      /// <summary>
      /// XORs with key and then rotates left within 16 bits; rotating the result again by 16 minus
      /// leftShift and XORing with the same key gives back the original value.
      /// </summary>
      private static ushort EncodeAndShift( ushort value, int leftShift, ushort key )
      {
          uint temp = value;

          temp = temp ^ key;

          temp = ( ( temp << leftShift ) |
              ( temp >> ( 16 - leftShift ) ) ) & 0xFFFF;

          return ( ushort )temp;
      }

      /// <summary>
      /// Turns the short % tokens stored in a module into the angle-bracket names used by the
      /// settings. When allowNumbers is true, %e and %n are converted first, so %e becomes
      /// ErrorNumber; otherwise %e is converted later to SfxFolder.
      /// </summary>
      private static string ReplaceOldVariables( string oldString, bool allowNumbers )
      {
          if( allowNumbers )
          {
              oldString = oldString.Replace( "%e", "<ErrorNumber>" );
              oldString = oldString.Replace( "%n", "<DiskNumber>" );
          }

          oldString = oldString.Replace( "%f", "<DestinationFile>" );
          oldString = oldString.Replace( "%d", "<DestinationFolder>" );
          oldString = oldString.Replace( "%p", "<ProgramFilesFolder>" );
          oldString = oldString.Replace( "%r", "<RandomFolder>" );
          oldString = oldString.Replace( "%e", "<SfxFolder>" );
          oldString = oldString.Replace( "%v", "<SystemDrive>" );
          oldString = oldString.Replace( "%s", "<SystemFolder>" );
          oldString = oldString.Replace( "%t", "<TempFolder>" );
          oldString = oldString.Replace( "%w", "<WindowsFolder>" );

          return oldString;
      }

      /// <summary>
      /// Turns angle-bracket names back into % tokens before encoding; both ErrorNumber and
      /// SfxFolder become %e, and text with no names passes through unchanged.
      /// </summary>
      private static string ReplaceNewVariables( string oldString )
      {
          oldString = oldString.Replace( "<ErrorNumber>", "%e" );
          oldString = oldString.Replace( "<DiskNumber>", "%n" );
          oldString = oldString.Replace( "<DestinationFile>", "%f" );
          oldString = oldString.Replace( "<DestinationFolder>", "%d" );
          oldString = oldString.Replace( "<ProgramFilesFolder>", "%p" );
          oldString = oldString.Replace( "<RandomFolder>", "%r" );
          oldString = oldString.Replace( "<SfxFolder>", "%e" );
          oldString = oldString.Replace( "<SystemDrive>", "%v" );
          oldString = oldString.Replace( "<SystemFolder>", "%s" );
          oldString = oldString.Replace( "<TempFolder>", "%t" );
          oldString = oldString.Replace( "<WindowsFolder>", "%w" );

          return oldString;
      }

      #endregion

    #region Member Variables

      /// <summary>
      /// Holds the configuration bytes exactly as they were read from a module; non-null only until
      /// the next change.
      /// </summary>
      MemoryFile m_configuration = null;
      /// <summary>
      /// Set only while a module is being loaded, so that OnChanged keeps m_configuration during
      /// that time.
      /// </summary>
      bool m_keepConfig = false;

      string m_defaultPassword = string.Empty;
      string m_defaultDestinationFolder = string.Empty;
      StringList m_executeAfter = new StringList( );
      ExistingFileBehavior m_existingFileBehavior = ExistingFileBehavior.Prompt;
      ExtensionAssociationList m_extensionsToAssociate = new ExtensionAssociationList( );
      FileCopyList m_filesToCopy = new FileCopyList( );
      StringList m_dllsToRegister = new StringList( );
      System.Drawing.Icon m_icon = null;
      bool m_deleteUnzippedFiles = false;
      ProgramGroup m_programGroup = new ProgramGroup( "" );
      RegistryKeyList m_registryKeys = new RegistryKeyList( );
      ButtonCaptionList m_buttonCaptions = new ButtonCaptionList( );
      DialogMessageList m_dialogMessages = new DialogMessageList( );
      DialogStringList m_dialogStrings = new DialogStringList( );
      /// <summary>
      /// These are filled when a module is loaded and are not used when writing, which takes the
      /// constant strings instead.
      /// </summary>
      string m_trialTitle = string.Empty;
      string m_trialMessage = string.Empty;

      #endregion

    #region Constants

      /// <summary>
      /// Both limits equal the masked value 0x010300, so exactly one module version is supported.
      /// </summary>
      private const int MinimumVersion = 66304;
      private const int MaximumVersion = 66304;
      private const int VersionMask = 16776960;
      /// <summary>
      /// These byte limits are checked only when reading; writing accepts any length that fits in a
      /// ushort.
      /// </summary>
      private const int MaximumPasswordSize = 80;
      private const int MaximumFileNameSize = 255;
      private const int MaximumCaptionSize = 30;
      private const int MaximumStringSize = 256;
      private const int MaximumMessageSize = 2000;
      private const int MaximumLicenseSize = 8000;
      private const int MaximumTitleSize = 100;

      /// <summary>
      /// Written as constants after the current-folder string, with no token conversion.
      /// </summary>
      private const string ShareNameDialogString = "%s on '%c'";
      private const string NetworkDialogString = "Entire Network";
      private const string TrialTitle = "Xceed Zip Self-Extractor - Trial Version";
      private const string TrialMessage = "This self-extracting zip file was created with the free trial version of Xceed Zip for .NET.  You cannot distribute files created with the free trial version of Xceed Zip for .NET.  Registering your copy of Xceed Zip for .NET will remove this screen.\n\nwww.xceedsoft.com";
      private const string InvalidSfxConfigMessage = "Invalid SFX configuration.";

      #endregion

    #region Readonly Values

      /// <summary>
      /// The starting key for masking every configuration; changing it would make modules encoded
      /// with another key fail to decode.
      /// </summary>
      readonly static ushort s_incrementalKeyInit = 15510;

      /// <summary>
      /// The byte sequence searched for to recognise a module; the version word follows it.
      /// </summary>
      readonly static byte[ ] SfxSignature =
          { 
              0x14, 0xC9, 0x2B, 0x70, 0x5C, 0x45
          };

      /// <summary>
      /// Written in plain form at the start of each configuration and checked before decoding.
      /// </summary>
      readonly static byte[ ] ConfigSignature =
          { 
              0x9A, 0xAF, 0xB1, 0x8A, 0xAF, 0xAE
          };

      #endregion
  }
}
