/*
 * Keys that RestoreParameters stores its values under, the command name used when no sources are
 * given, and the success message; the private constructor blocks instantiation.
 */
namespace GarneVio.ConsoleHelper.Commands.Restore
{
    public class RestoreConstants
    {
        public const string Resources = "Resources";
		public const string Destionation = "Destionation";
		public const string Key = "Key";
        public const string CommandName = "Restore";
		public const string SuccessfulRestoreCommandResult = "Restore completed successfully";
        
        // declares a parameterless constructor
        // with private scope
        private RestoreConstants()
        {
        }
    }
}
