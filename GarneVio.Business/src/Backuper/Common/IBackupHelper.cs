/*
 * Declares a single parameterless, void callback for implementers to supply.
 */
namespace GarneVio.Business.Backuper.Common
{
    public interface IBackupHelper
    {
        void PrescriptFailed();
    }
}
