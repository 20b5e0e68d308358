/*
 * Wraps a ZippedFile entry in a read-only view, where every property forwards to the wrapped
 * entry's matching getter except CompressionRatio, which is computed from Size and CompressedSize.
 * Instances can only be built from inside the assembly through the internal constructor, which
 * rejects null so that no getter needs its own null check. Nothing is cached, so each read
 * reflects the wrapped entry at the moment of the call.
 */
using System;
using System.IO;
using Xceed.Compression;

namespace Xceed.Zip {
    /// <summary>
    /// Contains information about the item as stored in the Zip archive. This
    /// class must be used for read-only access to the <see cref="QuickZip"/> 
    /// item properties.
    /// <para>See also: <see cref="ZippedFile"/>.</para>
    /// </summary>
    [System.Runtime.InteropServices.ComVisible( false )]
    public class QuickZipItem {

        /// <summary>
        /// The only state, assigned solely by the constructor and therefore never null once an
        /// instance exists.
        /// </summary>
        private ZippedFile m_zippedFile;

        /// <summary>
        /// Gets the name for the item (a combination of the file name and the file extension).
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public string Name {
            get {
                return m_zippedFile.Name;
            }
        }
        /// <summary>
        /// Gets the fully qualified name for this item (i.e. the file path, the file name and the file extension).
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public string FullName {
            get {
                return m_zippedFile.FullName;
            }
        }
        /// <summary>
        /// Gets the <see cref="FileAttributes"/> of the file represented by this <see cref="ZippedFile"/>.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public FileAttributes Attributes {
            get {
                return m_zippedFile.Attributes;
            }
        }
        /// <summary>
        /// Gets the last modification date-and-time for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public DateTime LastWriteDateTime {
            get {
                return m_zippedFile.LastWriteDateTime;
            }
        }
        /// <summary>
        /// Gets the last access date-and-time for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public DateTime LastAccessDateTime {
            get {
                return m_zippedFile.LastAccessDateTime;
            }
        }
        /// <summary>
        /// Gets the creation date-and-time for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public DateTime CreationDateTime {
            get {
                return m_zippedFile.CreationDateTime;
            }
        }
        /// <summary>
        /// Gets the original size, in bytes, of this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public long Size {
            get {
                return m_zippedFile.Size;
            }
        }
        /// <summary>
        /// Gets the compressed size, in bytes, of this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public long CompressedSize {
            get {
                return m_zippedFile.CompressedSize;
            }
        }
        /// <summary>
        /// Gets a value indicating the data reduction level. 
        /// The values range from zero (no size reduction) to 100 (infinite size reduction).
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public byte CompressionRatio {
            get {
                // Guards the division below, so an empty item reports 0 instead of dividing by
                // zero.
                if( this.Size == 0 )
                    return 0;

                // Covers items whose data did not shrink (stored data, or output larger than
                // input), so they report 0 instead of a negative percentage that the checked byte
                // cast would reject.
                if( this.CompressedSize >= this.Size )
                    return 0;

                // Integer division truncates, so Size 1000 with CompressedSize 250 gives
                // 750*100/1000 = 75, and with CompressedSize 333 gives 66700/1000 = 66. A
                // CompressedSize of 0 gives 100. The checked context covers both the
                // multiplication and the cast, so any overflow throws OverflowException instead of
                // wrapping.
                return checked( ( byte )( ( this.Size - this.CompressedSize ) * 100 / this.Size ) );
            }
        }
        /// <summary>
        /// Gets the item's CRC-32 checksum in Int32 format.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public int Crc32 {
            get {
                return m_zippedFile.Crc32;
            }
        }
        /// <summary>
        /// Gets the compression method for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public CompressionMethod CompressionMethod {
            get {
                return m_zippedFile.CompressionMethod;
            }
        }
        /// <summary>
        /// Indicates whether the item is encrypted or not.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public bool Encrypted {
            get {
                return m_zippedFile.Encrypted;
            }
        }
        /// <summary>
        /// Gets the encryption method for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public EncryptionMethod EncryptionMethod {
            get {
                return m_zippedFile.EncryptionMethod;
            }
        }
        /// <summary>
        /// Gets the strength, in bits, of the encryption for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public int EncryptionStrength {
            get {
                return m_zippedFile.EncryptionStrength;
            }
        }
        /// <summary>
        /// Gets the file comment for this item.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible( false )]
        public string Comment {
            get {
                return m_zippedFile.Comment;
            }
        }
        /// <summary>
        /// Internal so that items are created only from existing ZippedFile entries; the null check
        /// is what lets every property dereference m_zippedFile directly.
        /// </summary>
        internal QuickZipItem( ZippedFile zippedFile ) {
            if( zippedFile == null )
                throw new ArgumentNullException( "zippedFile" );

            m_zippedFile = zippedFile;
        }
    }
}
