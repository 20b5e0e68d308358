/*
 * Answers a backup run can receive, including YesToAll and NoToAll.
 */
namespace GarneVio.Entities
{
    public enum BackupRunAnswers
    {
        None,
        Ok,
        No,
        YesToAll,
        NoToAll
    }
}
