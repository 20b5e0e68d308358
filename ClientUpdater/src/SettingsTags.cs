/*
 * Constants are copied into callers at compile time, so a changed value reaches a caller only
 * after that caller is rebuilt.
 */
namespace ClientUpdater
{
    /// <summary>
    /// Element names of ServiceSettings.xml.
    /// </summary>
    public static class SettingsTags
    {
        public const string BaseTag = "GarneVio";
        public const string WebRef = "webref";
        public const string Account = "Account";
        public const string Users = "Users";
        public const string ActiveAccountGuid = "ActiveAccountGuid";
    }
}
