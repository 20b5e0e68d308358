using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Facade.Options
{
    /// <summary>
    /// Interaction logic for WpfRetentionControl.xaml
    /// </summary>
    public partial class WpfRetentionControl : BaseControl
    {
        #region Delegates
        /// <summary>
        /// Delegate to notify by the WpfRetentionControl the host when RetentionValue is changed
        /// </summary>
        public delegate void RetentionValueChanged(int newRetentionValue);
        #endregion Delegates

        #region Attributes
        private int lastRetentionValue;

        #endregion Attributes

        #region Props
        public string OlderText { get; set; }

        public string DaysText { get; set; }

        public int RetentionValue
        {
            get
            {
                int val = 0;
                var textBox = SpnRetention.Content as TextBox;
                if (textBox != null)
                {
                    int.TryParse(textBox.Text, out val);
                }
                return val;
            }
            set
            {
                bool unlimited = (value == 0);
                SpnRetention.IsEnabled = !unlimited;

                if (value != 0)
                {
                    lastRetentionValue = value;
                }
                var tb = SpnRetention.Content as TextBox;
                if (tb != null)
                {
                    tb.Text = value.ToString(CultureInfo.InvariantCulture);
                }
                CbRetentionCase.SelectedIndex = unlimited ? 1 : 0;
            }
        }

        public string AutomaticallyRemoveSelectedBackupData { get; set; }

        public string DoNotRemoveSelectedBackupData { get; set; }

        #endregion Props

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="WpfRetentionControl"/> class.
        /// </summary>
        public WpfRetentionControl()
        {
            InitializeComponent();
            Localize();
            DataContext = this;
        }
        #endregion Ctor

        #region Events

        

        #region Public Methods

        /// <summary>
        /// Localizes the controls and other GUI elements to the current culture.
        /// </summary>
        public void Localize()
        {
            Localize(ResourceStrings.GetString("RETENTION_LIMITED"), ResourceStrings.GetString("RETENTION_UNLIMITED"));
        }

        /// <summary>
        /// Localizes frequency values
        /// </summary>
        /// <param name="limitedOptionText">limited option text</param>
        /// <param name="unlimitedOptionText">unlimited option text</param>
        public void Localize(string limitedOptionText, string unlimitedOptionText)
        {
            OlderText = ResourceStrings.GetString("OLDER_THAN");
            DaysText = ResourceStrings.GetString("DAYSLABEL");
            AutomaticallyRemoveSelectedBackupData = limitedOptionText;
            DoNotRemoveSelectedBackupData = unlimitedOptionText;
        }
        #endregion

        #region Event Handling
        #region Combobox
        /// <summary>
        /// Called when [sml up selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void CboRetentionCaseSelectedIndexChanged(object sender, SelectionChangedEventArgs e)
        {
            SpnRetention.IsEnabled = (CbRetentionCase.SelectedIndex == 0);
            var cb = SpnRetention.Content as TextBox;
            if (cb != null)
            {
                if (!SpnRetention.IsEnabled)
                {
                    lastRetentionValue = RetentionValue;
                    cb.Text = 0.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    cb.Text = lastRetentionValue.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        #endregion

        #region Numerick up/down

        /// <summary>
        /// Called when NumericUpDown value [retention value changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Xceed.Wpf.Toolkit.SpinEventArgs"/> instance containing the event data.</param>
        private void BsRetentionValueOnSpin(object sender, Xceed.Wpf.Toolkit.SpinEventArgs e)
        {
            var spinner = (Xceed.Wpf.Toolkit.ButtonSpinner)sender;
            var textBox = (TextBox)spinner.Content;

            int val = string.IsNullOrEmpty(textBox.Text) ? 0 : Convert.ToInt32(textBox.Text);

            if (e.Direction == Xceed.Wpf.Toolkit.SpinDirection.Increase)
            {
                if (val < 1000)
                {
                    ++val;
                }
            }
            else
            {
                --val;
                if (val < 0)
                {
                    val = 0;
                }
            }
            textBox.Text = val.ToString(CultureInfo.InvariantCulture);
        }

        #endregion
        #endregion
        #endregion Events

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            var changedBox = sender as TextBox;
            if (changedBox != null && string.IsNullOrEmpty(changedBox.Text))
            {
                return;
            }
            if (OnRetentionValueChanged != null)
            {
                OnRetentionValueChanged(RetentionValue);
            }
            RetentionValue = RetentionValue;
        }

        /// <summary>
        /// Add´s additional Numeric-only check for the current inputted text.
        /// Not more than 1000
        /// </summary>
        /// <param name="sender">The Control</param>
        /// <param name="e">The TextCompositionEventArgs</param>
        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            int numValue;
            if (!int.TryParse(e.Text, out numValue))
            {
                e.Handled = true;
                return;
            }

            var textBox = (TextBox)sender;

            string inputValue = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);

            if (!int.TryParse(inputValue, out numValue) || numValue > 1000)
            {
                textBox.Text = "1000";
                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when the retention value is changed
        /// </summary>
        public event RetentionValueChanged OnRetentionValueChanged;
    }
}
