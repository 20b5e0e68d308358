/*
 * Matches file-system items whose full name equals one absolute path given at construction,
 * ignoring case unless that path begins with '>'. The constructor validates the path once, and
 * IsItemMatching compares each in-scope item against it while letting every out-of-scope item
 * through.
 */
using System;
using Xceed.FileSystem;
 
namespace Xceed.Zip
{
  internal class FullNameFilter : Filter
  {
    private string m_fullName;

    [System.Runtime.InteropServices.ComVisible( false )]
    public string FullName
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_fullName;
      }
    }

    [System.Runtime.InteropServices.ComVisible( false )]
    public bool CaseSensitive
    {
      [System.Runtime.InteropServices.ComVisible( false )]
      get
      {
        return m_caseSensitive;
      }
    }
 
    [System.Runtime.InteropServices.ComVisible( false )]
    public override bool IsItemMatching( FileSystemItem item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      // Returning true here means the filter decides only for items within its scope.
      if( (!IsItemInScope( item )) )
        return true;

      // The ignoreCase argument is the opposite of CaseSensitive, and the comparison uses
      // current-culture rules.
      if( String.Compare( item.FullName, this.FullName, !CaseSensitive ) == 0 )
        return true;

      return false;
    }
 
    public FullNameFilter( string fullName )
      : this( fullName, FilterScope.File )
    {	
    }

    public FullNameFilter( string fullName, FilterScope scope )
      : base( scope )
    {
      m_caseSensitive = false;
 
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );
 
      // TrimEnd with an empty char array strips trailing whitespace, so an all-blank name becomes
      // empty and is rejected below.
      fullName = fullName.TrimEnd( new char[] { } );
 
      if( fullName.Length == 0 )
        throw new ArgumentException( "The full name is an empty string, or contains only whitespace.", "fullName" );
 
      // A leading '>' turns on case-sensitive matching and is removed before the path check.
      if( fullName.StartsWith( @">" ) )
      {
        m_caseSensitive = true;
        fullName = fullName.Remove( 0, 1 );
      }
 
      try
      {
        // A relative name, or any name that GetFullPath would rewrite, differs from its result and
        // is rejected.
        if( System.IO.Path.GetFullPath( fullName ) != fullName )
          throw new ArgumentException( "The full name cannot be a relative path.", "fullName" );
      }
      catch( System.IO.PathTooLongException e )
      {
        throw new FileSystemIOException( "The item's full name is too long : " + fullName, null, e );
      }
 
      m_fullName = fullName;
    }
 
    private bool m_caseSensitive;
  }
}
