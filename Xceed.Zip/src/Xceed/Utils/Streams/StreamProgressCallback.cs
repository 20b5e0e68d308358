/*
 * Event-argument types for stream notifications: NotifyStreamArgs carries one caller-supplied
 * object that handlers can read or replace, and DataNotifyStreamArgs adds a view onto a byte range
 * (array, offset, count). That range can only be set or cleared from inside the assembly, so to
 * handlers it is read-only.
 */
using System;

namespace Xceed.Utils.Streams
{
    internal class NotifyStreamArgs : EventArgs
    {
        public NotifyStreamArgs( object userData )
        {
            m_userData = userData;
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public object UserData
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return m_userData;
            }

            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            set
            {
                m_userData = value;
            }
        }


        private object m_userData = null;
    }

    internal class DataNotifyStreamArgs : NotifyStreamArgs
    {
        /// <summary>
        /// Starts with no range, the same state ResetBuffer restores.
        /// </summary>
        public DataNotifyStreamArgs( object userData )
            : base( userData )
        {
            m_buffer = null;
            m_offset = 0;
            m_count = 0;
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public byte[] Buffer
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return m_buffer;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public int Offset
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return m_offset;
            }
        }

        [System.Runtime.InteropServices.ComVisibleAttribute( false )]
        public int Count
        {
            [System.Runtime.InteropServices.ComVisibleAttribute( false )]
            get
            {
                return m_count;
            }
        }

        /// <summary>
        /// Stores the caller's array reference itself, not a copy, so handlers see whatever that
        /// array holds at the moment they read it.
        /// </summary>
        internal void SetBuffer( byte[] buffer, int offset, int count )
        {
            m_buffer = buffer;
            m_offset = offset;
            m_count = count;
        }

        /// <summary>
        /// Puts the arguments back in the state the constructor leaves them in, so a reused
        /// instance exposes no stale range.
        /// </summary>
        internal void ResetBuffer()
        {
            m_buffer = null;
            m_offset = 0;
            m_count = 0;
        }

        private byte[] m_buffer;
        private int m_offset;
        private int m_count;
    }
}
