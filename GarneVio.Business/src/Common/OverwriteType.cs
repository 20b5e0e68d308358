/*
 * SkipStatus is numbered from 0 while OverwriteStatus starts at 1, so a zero value matches no
 * OverwriteStatus member.
 */
namespace GarneVio.Business.Common
{
    public enum SkipStatus
    {
        Skip = 0,
        SkipAll,
        Abort
    }

    public enum OverwriteStatus
    {
        Overwrite = 1,
        Rename = 2,
        Skip = 3,
        Ask = 4
    }
}
