using System;
using System.Collections;
using System.IO;

namespace Xceed.FileSystem
{
  internal class MemoryRootHandler : MemoryFolderHandler
  {
    private string m_worldName = string.Empty;					// Name of this world.

    private static Hashtable mg_worlds = new Hashtable();			// Hashtable of all current worlds.
    private static long mg_lastCleanupCount = 0;						// Counter for cleaning up static worlds.
    
    /// <summary>
    /// Constructor for MemoryRootHandler.
    /// This constructor is private.  MemoryFolders, the only class to use MemoryRootHander,
    /// uses its static GetRoot() methods for constructing it.;
    /// </summary>
    /// <param name="worldName">World name for this root handler.</param>
    private MemoryRootHandler( string worldName )
      : base(null, string.Empty)
    {
      if((worldName == null) || (worldName.Length == 0) )
        throw new FileSystemInternalException( "Invalid virtual memory drive name." );

      m_worldName = worldName;
      m_exists = true;
    }

    /// <summary>
    /// Constructor for MemoryRootHandler.
    /// This constructor is public.  MemoryFolders, the only class to use MemoryRootHander,
    /// uses this constructor.
    /// </summary>
    public MemoryRootHandler()
      : base(null, string.Empty)
    {
      int count = GetHashCode();

      m_worldName = "RAM" + count;
      lock(mg_worlds.SyncRoot)
      {
        WeakReference existing = mg_worlds[ m_worldName ] as WeakReference;
        while( existing != null )
        {
          if( existing.IsAlive )
          {
            m_worldName = "RAM" + ( ++count );
            existing = mg_worlds[ m_worldName ] as WeakReference;
          }
          else
          {
            mg_worlds.Remove( m_worldName );
            existing = null;
          }
        }

        if( ( mg_lastCleanupCount + 50 ) < mg_worlds.Count )
          CleanWorlds();

        mg_worlds.Add( m_worldName, new WeakReference( this ) );
      }

      m_exists = true;
    }

    #region FullName Property

    public override string FullName
    {
      get
      {
        return m_worldName + ":" + System.IO.Path.DirectorySeparatorChar;
      }
    }
    #endregion

    #region Root Property

    public override MemoryRootHandler Root
    {
      get
      {
        return this;
      }
    }

    #endregion

    #region WorldName Property

    public string WorldName
    {
      get
      {
        return m_worldName;
      }
    }
    #endregion

    #region Methods overrides

    /// <summary>
    /// Handle creation of this handler.
    /// </summary>
    public override void Create()
    {
    }

    /// <summary>
    /// Handle destruction of this handler.
    /// </summary>
    public override void Delete()
    {
    }

    /// <summary>
    /// Static constructor for MemoryRootHandler.
    /// This method locates and returns worlds with the specified name, or constructs new
    /// worlds with the specific name.
    /// </summary>
    /// <param name="worldName">Name of the world to create.</param>
    /// <returns>The new MemoryRootHandler world object.</returns>
    public static MemoryRootHandler GetRoot(string worldName)
    {
      lock(mg_worlds.SyncRoot)
      {
        MemoryRootHandler root = null;
        if(mg_worlds.Contains(worldName))
        {
          WeakReference weak =  mg_worlds[worldName] as WeakReference;
					if (weak == null)
					{
						mg_worlds.Remove(worldName);
					}
					else
					{
						root = weak.Target as MemoryRootHandler;
						if (root == null)
							mg_worlds.Remove(worldName);
						else
							return root;
					}
				}

        //Before we create a new root, check if we need to clean up 
        if( ( mg_lastCleanupCount + 50 ) < mg_worlds.Count )
          CleanWorlds();

        // We did not find a matching root, create a new one.
        root = new MemoryRootHandler(worldName);
        mg_worlds.Add(worldName, new WeakReference(root));
        return root;
      }
    }

    /// <summary>
    /// Static constructor for MemoryRootHandler.
    /// This method locates and returns worlds with the specified name, or constructs new
    /// worlds with the specific name.
    /// </summary>
    /// <param name="fullName">Full name for initializing worlds.</param>
    /// <returns>The new MemoryRootHandler world object.</returns>
    public static MemoryRootHandler GetRoot(ref string fullName)
    {
      string [] tokens = fullName.Split( new char[] { ':' }, 2 );
      if( ( tokens.Length != 2 ) || ( tokens[0].Length == 0 ) || ( tokens[1].Length == 0 ) )
        throw new ArgumentException( "The memory file name must contain a root part and a file name.", "fullName" );

      MemoryRootHandler root = GetRoot(tokens[0]);
      fullName = tokens[1];
      return root;
    }

    /// <summary>
    /// This method removes all unused worlds.
    /// </summary>
    private static void CleanWorlds()
    {
      ArrayList keysToDelete = new ArrayList(mg_worlds.Count);
      foreach(String name in mg_worlds.Keys)
      {
        WeakReference weak = mg_worlds[name] as WeakReference;
        if(! weak.IsAlive)
          keysToDelete.Add(name);
      }

      foreach(String name in keysToDelete)
      {
        mg_worlds.Remove(name);
      }

      // Reset the last cleanup count
      mg_lastCleanupCount = mg_worlds.Count;
    }
    #endregion
  }
}
