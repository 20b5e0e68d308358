/*
 * Supplies the server page. A small view model loads the explanation, server label and test button
 * caption from resource strings when it is constructed. The user control makes that view model its
 * binding source outside the designer.
 */
using System.Text;
using GarneVio.Client.WpfForms.Abstract;
using System.ComponentModel;
using System.Windows;
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    public class IntroductoryWizardServerViewModel
    {
        public IntroductoryWizardServerViewModel()
        {
            Localize();
        }

        private void Localize()
        {
            WhatToDoLabel = ResourceStrings.GetString("LBLSERVER_WHATTODO");
            ServerLabel = ResourceStrings.GetString("RW_LBLSERVER");
            Test = ResourceStrings.GetString("RW_TESTBUTTON");
        }

        public string WhatToDoLabel { get; set; }

        public string ServerLabel { get; set; }

        public string Test { get; set; }

    }

    /// <summary>
    /// Interaction logic for IntroductoryWizardServerViewUserControl.xaml
    /// </summary>
    public partial class IntroductoryWizardServerUserControl : BaseControl
    {
        /// <summary>
        /// Stays null in the designer, because the constructor skips creating it there.
        /// </summary>
        private readonly IntroductoryWizardServerViewModel ViewModel;

        public IntroductoryWizardServerUserControl()
        {
            this.InitializeComponent();

            // Set DataContext if not in Designer
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ViewModel = new IntroductoryWizardServerViewModel();
                DataContext = ViewModel;
            }
        }
    }
}
