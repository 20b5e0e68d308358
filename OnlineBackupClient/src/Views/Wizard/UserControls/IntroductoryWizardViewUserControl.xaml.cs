using System.ComponentModel;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;
using System.Windows.Navigation;
using System.Windows.Documents;
using GarneVio.Client.Shared.SystemCore.Win32;
using System.Windows.Controls;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    /// <summary>
    /// Interaction logic for IntroductoryWizardViewUserControl.xaml
    /// </summary>
    public partial class IntroductoryWizardViewUserControl : BaseControl
    {
        /// <summary>
        /// The view model of this control
        /// </summary>
        private readonly IntroductoryWizardViewModel ViewModel;

        public IntroductoryWizardViewUserControl()
        {
			InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ViewModel = new IntroductoryWizardViewModel();
                DataContext = ViewModel;
                SetRegistrationLinkText();
            }
		}

        #region Link

        /// <summary>
        /// Set Link
        /// </summary>
        private void SetRegistrationLinkText()
        {
            HyperLinkName.Inlines.Clear();
            Run runText = new Run(ResourceStrings.GetString("REGISTRATIONLINK"));
            HyperLinkName.Inlines.Add(runText);
        }

        #endregion Link

        #region Events

        /// <summary>
        ///   Represents the RequestNavigateEventHandler delegate which registration label was clicked.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">Event arguments for a Hyperlink.RequestNavigate event.</param>
        // ReSharper disable UnusedParameter.Local
        // ReSharper disable IdentifierTypo
        private void RegistrationLabelMouseDown(object sender, RequestNavigateEventArgs e)
        {
        // ReSharper restore IdentifierTypo 
        // ReSharper restore UnusedParameter.Local

            // ReSharper disable once LocalizableElement
            Win32Helper.Navigate(ResellerResources.Instance.RegistrationLink);
        }
        #endregion Events
    }
}
