/*
 * Defines the mode strings a dialog sends to its observers, plus the data object used to pass back
 * a validation result.
 */
namespace GarneVio.Client.Options.Notifications
{
    public class OptionsDialogNotifications
    {
        public const string ACTIVATE_VIEW_NOTIFICATION = "options-activate-view";
        public const string DEACTIVATE_VIEW_NOTIFICATION = "options-deactivate-view";
        public const string VALIDATE_VIEWS_NOTIFICATION = "options-validate-views";

        public class ValidateViewsData
        {
            /// <summary>
            /// Starts true, and the controller overwrites it with the result of ValidateViews.
            /// </summary>
            public bool Success = true;
        }
    }
}
