/*
 * Backs the welcome page: it supplies the page title, shows the sign-up link when the reseller
 * enables it, and opens that link on request. The page collects nothing, so it always lets the
 * wizard move on.
 */
using GarneVio.Client.Forms;
using GarneVio.Client.Forms.Interfaces;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.RegistrationWizard
{
    public class IntroductoryWizardViewPresenter : IWizardPresenter
    {
        #region IWizardPresenter Members

        public string ViewTitle
        {
            get { return ResourceStrings.GetString("LBLTHANKYOU"); }
        }

        public RegistrationWizardController Controller { get; set; }

        public RegistrationWizardModel Model { get; set; }

        public IIntroductoryWizardView View { get; set; }

        public bool CanReleaseViewForNextStep()
        {
            return true;
        }

        public void GrabDataFromView()
        {
        }

        #endregion

        #region Methods

        public void OnOpenRegistrationLink()
        {
             Win32Helper.Navigate(ResellerResources.Instance.RegistrationLink);
        }

        public void OnViewReady()
        {
            View.Localize();
            // Only the reseller flag is checked here, not whether RegistrationLink is empty as on
            // the account page.
            View.UseRegistrationLink = ResellerResources.Instance.UseRegistrationLink;
        }

        #endregion Methods
    }
}
