namespace GarneVio.PowerShell.ManagementPlugin.Helpers
{
    /// <summary>
    /// How the password goes to the web service (the WSE 2.0 option of that name; WSE is not used: the binding decides).
    /// </summary>
    public enum PasswordOption
    {
        SendPlainText
    }
}
