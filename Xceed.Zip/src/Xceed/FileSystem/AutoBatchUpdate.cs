/*
 * Brackets a batch update in a using block: the constructor calls BeginUpdate on the given object
 * when it implements IBatchUpdateable, and the explicit Dispose calls the matching EndUpdate.
 * Objects without that interface are accepted, and nothing is called on them.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Exceptions;

namespace Xceed.FileSystem
{
  [ComVisible( false )]
  public class AutoBatchUpdate : MarshalByRefObject, IDisposable
  {
    #region Constructors

    public AutoBatchUpdate( object batchUpdateable )
    {
      m_batchUpdateable = batchUpdateable as IBatchUpdateable;

      if( m_batchUpdateable != null )
        m_batchUpdateable.BeginUpdate();
    }

    public AutoBatchUpdate( object batchUpdateable, FileSystemEvents events, object userData )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      m_batchUpdateable = batchUpdateable as IBatchUpdateable;
      m_events = events;
      m_userData = userData;

      if( m_batchUpdateable != null )
        m_batchUpdateable.BeginUpdate( events, userData );
    }

    #endregion
    #region Private Fields

    private IBatchUpdateable m_batchUpdateable;
    private FileSystemEvents m_events;
    private object m_userData;

    #endregion
    #region IDisposable Members

    void IDisposable.Dispose()
    {
      if( m_batchUpdateable != null )
      {
        // The constructor with events rejects null events, so a null m_events here means the plain
        // constructor ran. Each BeginUpdate overload is therefore closed by the matching EndUpdate
        // overload.
        if( m_events != null )
          m_batchUpdateable.EndUpdate( m_events, m_userData );
        else
          m_batchUpdateable.EndUpdate();
      }
    }

    #endregion
  }
}
