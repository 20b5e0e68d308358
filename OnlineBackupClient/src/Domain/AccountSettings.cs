/*
 * Carries one account's user name, password, secret key and secret-key reminder as plain mutable
 * properties.
 */
namespace GarneVio.Client.Domain
{
  /// <summary>
  /// Holds the account settings for the client applications.
  /// </summary>
  public class AccountSettings
  {
    public string UserName { get; set; }
    public string Password { get; set; }
    public string SecretKey { get; set; }
    public string SecretKeyReminder { get; set; }

    public AccountSettings(string userName, string password, string secretKey)
    {
      UserName = userName;
      Password = password;
      SecretKey = secretKey;
      // The reminder starts as an empty string, never null.
      SecretKeyReminder = string.Empty;
    }
  }
}
