using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    /// <summary>
    /// The wizard view model
    /// </summary>
    public class IntroductoryWizardViewModel
    {
        #region LabelStrings

        /// <summary>
        /// The thanks text
        /// </summary>
        public string ThanksForUsingBackupAgent { get; set; }

        /// <summary>
        /// The wizard information text
        /// </summary>
        public string ThisWizardWillHelpYou { get; set; }

        #endregion LabelStrings

        #region ButtonStrings

        /// <summary>
        /// Set up account information
        /// </summary>
        public string SetUpAccountInformation { get; set; }

        /// <summary>
        /// Set up encryption key
        /// </summary>
        public string SetUpEncryptionKey { get; set; }

        /// <summary>
        /// Instructions on GUI
        /// </summary>
        public string InstructionsOnGui { get; set; }

        #endregion ButtonStrings
        
        /// <summary>
        /// Creates a new instance of the <see cref="IntroductoryWizardViewModel"/>
        /// </summary>
        public IntroductoryWizardViewModel()
        {
            Localize();
        }

        /// <summary>
        /// Localize all items on the page
        /// </summary>
        private void Localize()
        {
            ThanksForUsingBackupAgent = ResourceStrings.GetString("LBLGO");
            ThisWizardWillHelpYou = ResourceStrings.GetString("LBLREGISTRATIONWIZARD_ACTION");

            SetUpAccountInformation = ResourceStrings.GetString("LBLSTEP1");
            SetUpEncryptionKey = ResourceStrings.GetString("LBLSTEP2");
            InstructionsOnGui = ResourceStrings.GetString("BUTTONSEXPLAINED");
        }
    }
}
