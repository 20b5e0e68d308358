/*
 * Finds matches in a target; SupportsMultipleArgs says whether the array overload applies.
 */
namespace GarneVio.Client.Shared.Text
{
    public interface ISearchEngine
    {
        int Find(object target, SearchArgs args);
        int Find(object target, SearchArgs[] args);
        bool SupportsMultipleArgs();
    }
}
