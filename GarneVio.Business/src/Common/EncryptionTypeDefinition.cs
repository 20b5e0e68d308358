namespace GarneVio.Business.Common
{
    /// <summary>
    /// Encryption of a stored version (FileVersion.EncryptionType; 4 is tested as "not encrypted") and the kind of key made
    /// for it: every kind but AES256 uses a 16-byte key.
    /// </summary>
    public enum EncryptionTypeDefinition
    {
        Base64 = 0,
        AES = 1,
        AES256 = 2,
        Services = 3,
        None = 4,
        Account = 5,
        CacheEncryption = 6
    }
}
