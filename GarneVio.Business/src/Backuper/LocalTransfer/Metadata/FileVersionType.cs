/*
 * Version kinds stored as short values, auto-numbered from 0 (Source) to 5 (Unknown).
 */
namespace GarneVio.Business.Backuper.LocalTransfer.Metadata
{
    public enum FileVersionType : short
    {
        Source,
        CheckSum,
        Patch,
        Full,
        Diff,
        Unknown
    }
}
