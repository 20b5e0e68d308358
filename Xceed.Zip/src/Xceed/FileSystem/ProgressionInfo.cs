using System.Runtime.InteropServices;

namespace Xceed.FileSystem
{
  [ComVisible( false )]
  public class ProgressionInfo
  {
    #region Constructors

    public ProgressionInfo()
    {
      m_processed = 0;
      m_total = 0;
    }

    #endregion Constructors

    [ComVisible( false )]
    public long Processed
    {
      [ComVisible( false )]
      get
      {
        return m_processed;
      }

      [ComVisible( false )]
      set
      {
        m_processed = value;
      }
    }

    [ComVisible( false )]
    public long Total
    {
      [ComVisible( false )]
      get
      {
        return m_total;
      }

      [ComVisible( false )]
      set
      {
        m_total = value;
      }
    }

    [ComVisible( false )]
    public byte Percent
    {
      [ComVisible( false )]
      get
      {
        // Percent will always be 100 even if current and total are 0
        // For example, if you have a AbstractPackage without AbstractFiles, initializing
        // it will give a Percent of 100.
        if( ( m_total == 0 ) || ( m_processed >= m_total ) )
          return 100;

        return checked( ( byte )( ( m_processed * 100 ) / m_total ) );
      }
    }

    protected long m_processed;
    protected long m_total;
  }
}
