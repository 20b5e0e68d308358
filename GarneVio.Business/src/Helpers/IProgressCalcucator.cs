/*
 * Contract that turns processed-size progress data and an action type into a percentage.
 */
using GarneVio.Entities.Progress;

namespace GarneVio.Business.Helpers
{
    public interface IProgressCalcucator
    {
        int GetTotalProgressPercentage(ProcessedSizeProgressData progressData, ActionType actionType);
    }
}
