/*
 * Shared character and string constants for quoting, separators, NUL terminators, Windows line
 * endings and wildcards, plus the registry key and value names the client reads.
 */
using Alphaleonis.Win32.Filesystem;

namespace GarneVio.Client.Shared.Text
{
  /// <summary>
  /// The string constants class
  /// </summary>
  public class StringConstants
  {
    public const char DOUBLE_QUOTE = '"';
    public const string DOUBLE_QUOTE_STRING = "\"";
    public const char QUOTE = '\'';
    public const char COMMA = ',';
    public const char EQUATION = '=';
    /// <summary>
    /// The NUL character, not the digit zero.
    /// </summary>
    public const char ZERO = '\0';
    public const string ZERO_STRING = "\0";
    /// <summary>
    /// Carriage return plus line feed; ObjectToString joins string arrays with it.
    /// </summary>
    public const string END_LINE = "\r\n";
    public const char WILDCARD = '*';
    public const string RegistryKeyAppname = "OnlineBackupClient";
    public const string RegistryValueInstallationPath = "InstallationPath";
    public const string RegistryValueSettingsPath = "SettingsPath";
    public const string RegistryValueSkipUpdate = "SkipUpdate";
  }
}
