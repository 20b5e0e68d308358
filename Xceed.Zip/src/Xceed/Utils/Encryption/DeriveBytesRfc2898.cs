/*
 * Derives key bytes from a password and salt with PBKDF2, using HMAC-SHA1 keyed by the UTF-8
 * password. GetBytes hands out bytes from a 20-byte buffer and calls UpdateBuffer whenever the
 * buffer is empty; each refill computes the next numbered block. Successive GetBytes calls
 * continue the same stream, so asking for 16 bytes and then 16 more gives the same 32 bytes as one
 * call for 32.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.Utils.Encryption
{
  internal class DeriveBytesRfc2898
  {
    private const int BlockSize = 20;

    private HMACSHA1 m_hmacSha1;
    private byte[] m_salt;
    private int m_iterations;
    private byte[] m_buffer;
    /// <summary>
    /// The bytes from m_startIndex up to m_endIndex in m_buffer have not yet been returned. Both
    /// indexes start at 0, so the first GetBytes forces a refill.
    /// </summary>
    private int m_endIndex;
    private int m_startIndex;
    /// <summary>
    /// One-based number of the next block to compute.
    /// </summary>
    private int m_block;

    /// <summary>
    /// Returns the value's four bytes most significant first on any platform; for example, 1
    /// becomes 00 00 00 01.
    /// </summary>
    internal static byte[] IntToBigEndianArray(int value)
    {
      byte[] v = BitConverter.GetBytes(value);
      if (BitConverter.IsLittleEndian)
      {
        byte tmp = v[3];
        v[3] = v[0];
        v[0] = tmp;

        tmp = v[2];
        v[2] = v[1];
        v[1] = tmp;
      }

      return v;
    }

    public DeriveBytesRfc2898(string password, byte[] salt)
      : this(password, salt, 1000)
    {
    }

    public DeriveBytesRfc2898(string password, byte[] salt, int iterations)
    {
      if (password == null)
        throw new ArgumentNullException("password");
      if (password.Length == 0)
        throw new ArgumentException("The password cannot be empty.");
      if (salt == null)
        throw new ArgumentNullException("salt");
      if (salt.Length == 0)
        throw new ArgumentException("The salt cannot be empty.");
      if (iterations < 10)
        throw new ArgumentOutOfRangeException("Iterations must be greater than 9.");

      this.m_hmacSha1 = new HMACSHA1(Encoding.UTF8.GetBytes(password));
      // Cloned so that later changes to the caller's array don't alter the derived bytes.
      this.m_salt = salt.Clone() as byte[];
      this.m_iterations = iterations;

      this.m_startIndex = this.m_endIndex = 0;
      this.m_block = 1;
    }

    [ComVisible(false)]
    public byte[] GetBytes(int count)
    {
      if (count <= 0)
        throw new ArgumentOutOfRangeException("count");

      byte[] output = new byte[count];
      int outputIndex = 0;

      while (outputIndex < count)
      {
        int needCount = count - outputIndex;
        // Takes what is buffered when that is less than needed, and refills and retries when
        // nothing is left. For 32 bytes on a fresh instance: refill, copy 20, refill again, copy
        // the remaining 12, leaving 8 buffered.
        while (needCount > (this.m_endIndex - this.m_startIndex))
        {
          needCount = this.m_endIndex - this.m_startIndex;

          if (needCount == 0)
          {
            this.UpdateBuffer();
            needCount = count - outputIndex;
          }
        }

        Buffer.BlockCopy(this.m_buffer, this.m_startIndex, output, outputIndex, needCount);
        this.m_startIndex += needCount;
        outputIndex += needCount;
      }

      return (output);
    }

    private void UpdateBuffer()
    {
      byte[] counter = IntToBigEndianArray(this.m_block++);

      // The first iteration is the HMAC of the salt followed by the block number. Initialize then
      // resets the HMAC so the next hash starts fresh.
      this.m_hmacSha1.TransformBlock(this.m_salt, 0, this.m_salt.Length, this.m_salt, 0);
      this.m_hmacSha1.TransformFinalBlock(counter, 0, counter.Length);
      byte[] residue = this.m_hmacSha1.Hash;
      this.m_hmacSha1.Initialize();

      this.m_buffer = residue.Clone() as byte[];
      this.m_startIndex = 0;
      this.m_endIndex = DeriveBytesRfc2898.BlockSize;

      // Each further iteration hashes the previous result and XORs it into the block, so
      // m_iterations is the number of HMAC calls per block.
      for (int i = 2; i <= this.m_iterations; ++i)
      {
        residue = this.m_hmacSha1.ComputeHash(residue);
        for (int b = 0; b < DeriveBytesRfc2898.BlockSize; ++b)
          this.m_buffer[b] ^= residue[b];
      }
    }

  } // class DeriveBytesRfc2898
} // namespace Xceed.Utils.Encryption
