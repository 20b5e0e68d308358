/*
 * Holds one file name for binary metadata; as a const, the value is compiled into each caller.
 */
namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public static class MetadataFileName
    {
        public const string Binary = "Files.bin";
    }
}
