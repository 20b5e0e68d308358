/*
 * Implements counter mode over a Rijndael ECB encryptor: each counter value is encrypted into a
 * block of key stream, which is XORed into the data byte by byte. The counter and the position
 * within the current key-stream block persist across Encrypt calls. Data split over several calls
 * therefore gives the same result as one call.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Xceed.Utils.Encryption
{
  internal class RijndaelCtrMode : System.IDisposable
  {
    private int m_blockSize = 16;
    private ICryptoTransform m_rijndaelTransform = null;
    private byte[] m_nonce;
    private byte[] m_encryptionBlock;
    private int m_position;

    public RijndaelCtrMode(byte[] key, int blockSize)
    {
      if (key == null)
        throw new System.ArgumentNullException("key");

      RijndaelManaged rijndael = new RijndaelManaged();
      // blockSize is given in bytes, while Rijndael takes bits.
      rijndael.BlockSize = blockSize * 8;
      rijndael.Mode = CipherMode.ECB;

      // ECB takes no IV, so null is passed. Encrypting single counter blocks with ECB is what
      // forms the counter mode.
      this.m_rijndaelTransform = rijndael.CreateEncryptor(key, null);

      this.m_blockSize = blockSize;
      this.m_encryptionBlock = new byte[this.m_blockSize];
      this.m_nonce = new byte[this.m_blockSize];

      // A position equal to the block size marks the key stream as used up, so the first byte
      // triggers the block for counter 1.
      this.m_position = blockSize;
    }

    /// <summary>
    /// XORs the data with the key stream: the encrypted blocks of a little-endian counter that
    /// starts at 1. Encrypting and decrypting are the same operation.
    /// </summary>
    [ComVisible(false)]
    public void Encrypt(byte[] buffer, int offset, int count)
    {
      for (int i = offset; i < offset + count; i++)
      {
        if (this.m_position == this.m_blockSize)
        {
          // Increments the counter from byte 0 and carries into the next byte only when a byte
          // wraps to 0, so FF 00 becomes 00 01.
          for (int j = 0; j < this.m_blockSize && ++this.m_nonce[j] == 0; j++)
          {
          }

          this.m_rijndaelTransform.TransformBlock(this.m_nonce, 0, this.m_blockSize, this.m_encryptionBlock, 0);
          this.m_position = 0;
        }

        buffer[i] ^= this.m_encryptionBlock[this.m_position++];
      }
    }

    [ComVisible(false)]
    public void Dispose()
    {
      if (this.m_rijndaelTransform != null)
        this.m_rijndaelTransform.Dispose();
    }

  } // class RijndaelCtrMode
} // namespace Xceed.Utils.Encryption
