namespace GarneVio.Business.Backuper.Cryptor
{
    /// <summary>
    /// Md5 calculator interface 
    /// </summary>
    public interface IMd5Calculator
    {
        /// <summary>
        /// Calculates MD5 hash value from buffer with buffer's count
        /// </summary>
        /// <param name="data">byte array for calculation</param>
        /// <param name="count">size of bytes for calculation</param>
        void Calculate(byte[] data, int count);

        /// <summary>
        /// Calculates the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        void Calculate(byte[] data);

        /// <summary>
        /// Gets the hash value of calculated data.
        /// </summary>
        /// <value>The hash.</value>
        string Hash { get; }
    }
}
