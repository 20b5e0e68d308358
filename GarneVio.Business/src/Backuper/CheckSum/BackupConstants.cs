namespace GarneVio.Business.Backuper.CheckSum
{
    public static class BackupConstants
    {
        /// <summary>
        /// Modulus of the weak (rolling) block checksum.
        /// </summary>
        public const int WeakCSBasis = 65536;
    }
}
