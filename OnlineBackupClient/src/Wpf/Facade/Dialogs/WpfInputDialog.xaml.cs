/*
 * Modal dialog that shows a title and description and reads one line of text. Ok sets DialogResult
 * to true, which closes the dialog. Cancel clears the text and closes, so InputResult then reads
 * as empty.
 */
namespace GarneVio.Client.Wpf.Facade.Dialogs
{
    using System.Windows;

    using GarneVio.Client.WpfForms.Abstract;
    using GarneVio.Resources;

    /// <summary>
    /// Interaction logic for WpfInputDialog.xaml
    /// </summary>
    public partial class WpfInputDialog : BaseWindow
    {
        #region Constructors and Destructors

        public WpfInputDialog(string title, string description)
        {
            this.InitializeComponent();
            this.Title = title;
            this.LbInputDescription.Text = description;
            this.Localize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read live from the text box, so it reflects the text at the moment it is read.
        /// </summary>
        public string InputResult
        {
            get
            {
                return this.TbInputResult.Text;
            }
        }

        #endregion

        #region Methods

        public override sealed void Localize()
        {
            this.BtnChange.Content = ResourceStrings.GetString("BTNOK");
            this.BtnCancel.Content = ResourceStrings.GetString("BTNCLOSE");
        }

        private void BtnCancelClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Clearing the text first means a caller reading InputResult after cancel gets an
            // empty string.
            this.TbInputResult.Text = string.Empty;
            this.Close();
        }

        private void BtnOkClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.DialogResult = true;
        }

        #endregion
    }
}
