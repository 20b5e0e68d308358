/*
 * Names the startup and shutdown states as shared string constants.
 */
namespace GarneVio.Client.Forms.Common
{
	public class StateConstants
	{
		public const string StartupState = "startup";
		public const string ShutdownState = "shutdown";

		/// <summary>
		/// Private so other classes can't create an instance.
		/// </summary>
		private StateConstants()
		{
		}
	}
}
