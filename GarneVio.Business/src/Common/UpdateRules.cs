/*
 * Holds a single per-process wizard state in a lazily created singleton: callers report the
 * registration wizard state through SetRegistrationWizardState, and CanUpdateGuiClient combines
 * that state with the account's credentials.
 */
using GarneVio.Entities.Settings;

namespace GarneVio.Business.Common
{
	/// <summary>
	///   Singleton class that serves for syncing up the changes made to the rules in the gui and the service
	///   This class will be instatitated in the service and in the gui.
	/// </summary>
	public class UpdateRules
	{
		#region Singleton stuff

		/* fields ********************************************************/

		private static UpdateRules instance;
		/// <summary>
		/// Last state passed to SetRegistrationWizardState; besides the account, the only input to
		/// the update check.
		/// </summary>
		private WizardStateEnum registrationWizard;

		/* methods *******************************************************/

		/// <summary>
		///   Private contructor
		/// </summary>
		private UpdateRules()
		{
			// Starting as Closed means the wizard does not block updates until a caller reports
			// another state.
			this.registrationWizard = WizardStateEnum.Closed;
		}

		/* props *********************************************************/

		/// <summary>
		///   Gets the singleton instance
		/// </summary>
		public static UpdateRules Instance
		{
			get
			{
				// Created on first access and reused afterwards, so every caller in the process
				// shares one wizard state.
				return instance ?? (instance = new UpdateRules());
			}
		}

		#endregion

		/// <summary>
		///   Sets the registration wizard state.
		/// </summary>
		public void SetRegistrationWizardState(WizardStateEnum state)
		{
			// Any state other than Closed makes CanUpdateGuiClient return false until Closed is
			// set again.
			this.registrationWizard = state;
		}

		/// <summary>
		///   Determines whether or not the client can be updated.
		/// </summary>
		public bool CanUpdateGuiClient(Account account)
		{
            // If the registration wizard is open, or we don't know who the user is,
            // or the auth details are missing, don't try to update.
           return this.registrationWizard == WizardStateEnum.Closed
               && account != null
               && account.Password != null
               && account.UserName != null;
		}
	}
}
