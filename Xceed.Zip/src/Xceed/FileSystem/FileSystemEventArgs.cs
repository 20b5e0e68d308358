/*
 * Carries the data of a file system event: an opaque user object, the item being processed, and a
 * target item. All three start as null and are plain read-write slots. The fields are protected,
 * so derived argument types can set them directly without going through the properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
  [ComVisible( false )]
  public class FileSystemEventArgs : EventArgs
  {
    #region Constructors

    public FileSystemEventArgs()
    {
      m_userData = null;
      m_currentItem = null;
      m_targetItem = null;
    }

    #endregion Constructors

    [ComVisible( false )]
    public object UserData
    {
      [ComVisible( false )]
      get
      {
        return m_userData;
      }

      [ComVisible( false )]
      set
      {
        m_userData = value;
      }
    }

    [ComVisible( false )]
    public FileSystemItem CurrentItem
    {
      [ComVisible( false )]
      get
      {
        return m_currentItem;
      }

      [ComVisible( false )]
      set
      {
        m_currentItem = value;
      }
    }

    [ComVisible( false )]
    public FileSystemItem TargetItem
    {
      [ComVisible( false )]
      get
      {
        return m_targetItem;
      }

      [ComVisible( false )]
      set
      {
        m_targetItem = value;
      }
    }

    protected object m_userData;
    protected FileSystemItem m_currentItem;
    protected FileSystemItem m_targetItem;
  }
}
