/*
 * Holds the two closing messages for the finished page, read from the resource strings LBLFINISHED
 * and LBLFINISHED2 once, when the model is constructed.
 */
using GarneVio.Resources;

namespace GarneVio.Client.Views.Wizard.UserControls
{
    public class IntroductoryWizardCompleteViewModel
    {
        public string MessageFinished { get; set; }

        public string MessageFinished2 { get; set; }

        public IntroductoryWizardCompleteViewModel()
        {
            Localize();
        }

        private void Localize()
        {
            MessageFinished = ResourceStrings.GetString("LBLFINISHED");
            MessageFinished2 = ResourceStrings.GetString("LBLFINISHED2");
        }
    }
}
