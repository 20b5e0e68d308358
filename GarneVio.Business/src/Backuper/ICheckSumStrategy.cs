/*
 * Internal contract that returns remote checksums for a named file, read with a given buffer size.
 */
using GarneVio.Business.Backuper.CheckSum;

namespace GarneVio.Business.Backuper
{
    interface ICheckSumStrategy
    {
        RemoteCheckSums GetFileRemoteCheckSums(string skipFileName, int bufferSize);
    }
}
