/*
 * Contract for a source that yields successive progress data and exposes the current one.
 */
using GarneVio.Entities.Progress;

namespace GarneVio.Service.Business.Progress
{
    interface IProgressDataCollector
    {
        ProgressData GetNextProgressData();
        ProgressData CurrentProgress { get; }
    }
}
