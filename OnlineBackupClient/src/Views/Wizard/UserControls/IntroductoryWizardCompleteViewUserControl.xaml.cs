/*
 * Builds the wizard's completion page. After the markup is loaded, it creates an
 * IntroductoryWizardCompleteViewModel and makes it the binding source. That step is skipped in the
 * designer, so the page renders there without a view model.
 */
using GarneVio.Client.WpfForms.Abstract;
using System.ComponentModel;
using System.Windows;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    /// <summary>
    /// Interaction logic for IntroductoryWizardCompleteViewUserControl.xaml
    /// </summary>
    public partial class IntroductoryWizardCompleteViewUserControl : BaseControl
    {
        #region Properties

        private IntroductoryWizardCompleteViewModel ViewModel { get; set; }

        #endregion Properties

        #region Constructor

        public IntroductoryWizardCompleteViewUserControl()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ViewModel = new IntroductoryWizardCompleteViewModel();
                DataContext = ViewModel;
            }
        }

        #endregion Constructor
    }
}
