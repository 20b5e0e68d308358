/*
 * Receives download callbacks: start, progress with a status and byte counts, and finish.
 */
namespace GarneVio.Client.Shared.Update
{
    public interface IDownloadObserver
    {
        void OnStartDownload();

        void OnFinishDownload();

        void OnUpdateProgress(UpdateStatus status, long downloadBytes, long length);
    }
}
