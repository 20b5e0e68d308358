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
      rijndael.BlockSize = blockSize * 8;
      rijndael.Mode = CipherMode.ECB;

      this.m_rijndaelTransform = rijndael.CreateEncryptor(key, null);

      this.m_blockSize = blockSize;
      this.m_encryptionBlock = new byte[this.m_blockSize];
      this.m_nonce = new byte[this.m_blockSize];

      this.m_position = blockSize;
    }

    [ComVisible(false)]
    public void Dispose()
    {
      if (this.m_rijndaelTransform != null)
        this.m_rijndaelTransform.Dispose();
    }

  } // class RijndaelCtrMode
} // namespace Xceed.Utils.Encryption
