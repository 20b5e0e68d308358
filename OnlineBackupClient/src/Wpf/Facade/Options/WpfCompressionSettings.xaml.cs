using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarneVio.Client.Shared.SystemCore;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Entities.Settings;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Facade.Options
{
    /// <summary>
    /// Interaction logic for WpfCompressionSettings.xaml
    /// </summary>
    public sealed partial class WpfCompressionSettings : BaseWindow
    {
        public static readonly DependencyProperty CompressionEnabledProperty =
            DependencyProperty.Register("CompressionEnabled", typeof(bool), typeof(WpfCompressionSettings), new UIPropertyMetadata(true));

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="WpfCompressionSettings"/> class.
        /// </summary>
        public WpfCompressionSettings()
        {
            InitializeComponent();
            Localize();
            SetToolTips();
            DataContext = this;
        }

        #endregion Constructors 

        /// <summary>
        /// Gets or sets the cl enabled text.
        /// </summary>
        /// <value>
        /// The cl enabled text.
        /// </value>
        public string ChkCompressionEnabledText { get; set; }

        /// <summary>
        /// Gets or sets the btn cancel text.
        /// </summary>
        /// <value>
        /// The btn cancel text.
        /// </value>
        public string BtnCancelText { get; set; }

        /// <summary>
        /// Gets or sets the btn save text.
        /// </summary>
        /// <value>
        /// The btn save text.
        /// </value>
        public string BtnSaveText { get; set; }

        /// <summary>
        /// Gets or sets the btn defaults text.
        /// </summary>
        /// <value>
        /// The btn defaults text.
        /// </value>
        public string BtnDefaultsText { get; set; }

        /// <summary>
        /// Gets or sets the lbl minimum size text.
        /// </summary>
        /// <value>
        /// The lbl minimum size text.
        /// </value>
        public string LblMinimumSizeText { get; set; }

        /// <summary>
        /// Gets or sets the lbl maximum size text.
        /// </summary>
        /// <value>
        /// The lbl maximum size text.
        /// </value>
        public string LblMaximumSizeText { get; set; }

        /// <summary>
        /// Gets or sets the lbl extension text.
        /// </summary>
        /// <value>
        /// The lbl extension text.
        /// </value>
        public string LblExtensionText { get; set; }

        /// <summary>
        /// Gets or sets the Title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        public string TitleText { get; set; }

        /// <summary>
        /// Gets or sets the maximum file size-textbox tolltip text
        /// </summary>
        /// <value>
        /// The maximum file size-textbox tolltip text.
        /// </value>
        public string TbMaxSizeToolTipText { get; set; }

        /// <summary>
        /// Gets or sets the minimum file size-textbox tolltip text
        /// </summary>
        /// <value>
        /// The minimum file size-textbox tolltip text.
        /// </value>
        public string TbMinSizeToolTipText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [compression enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [compression enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool CompressionEnabled
        {
            get
            {
                return ((bool)GetValue(CompressionEnabledProperty));
            }
            set
            {
                SetValue(CompressionEnabledProperty, value);
            }
        }

        #region Methods (7) 

        // Public Methods (1)

        /// <summary>
        /// Localizes the controls and other GUI elements to the current culture.
        /// </summary>
        public override void Localize()
        {
            TitleText = ResourceStrings.GetString("COMPRESSION_SETTINGS");

            LblExtensionText = ResourceStrings.GetString("LBL_EXTENSIONS_BLACK_LIST");
            LblMaximumSizeText = ResourceStrings.GetString("LBL_MAXIMUM_FILE_SIZE");
            LblMinimumSizeText = ResourceStrings.GetString("LBL_MINIMUM_FILE_SIZE");
            ChkCompressionEnabledText = ResourceStrings.GetString("LBL_ENABLE_COMPRESSION");

            BtnDefaultsText = ResourceStrings.GetString("LBL_DEFAULTS");
            BtnSaveText = ResourceStrings.GetString("BTNOK");
            BtnCancelText = ResourceStrings.GetString("CANCELBUTTON");
        }

        // Private Methods (6)

        /// <summary>
        /// Sets the tool tips.
        /// </summary>
        private void SetToolTips()
        {
            TbMinSizeToolTipText = ResourceStrings.GetString("HINT_TXT_MINIMUM");
            TbMaxSizeToolTipText = ResourceStrings.GetString("HINT_TXT_MAXIMUM");
        }

        /// <summary>
        /// Binds the defaults.
        /// </summary>
        private void BindDefaults()
        {
            var comp = new CompressionSettings();
            BindSettings(comp);
        }

        /// <summary>
        /// Binds settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        private void BindSettings(CompressionSettings settings)
        {
            if (settings != null)
            {
                TbMaxSize.Text = settings.MaximumSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
                TbMinSize.Text = settings.MinimumSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
                TbExtensions.Text = settings.Extensions;
                CompressionEnabled = settings.Enabled;
            }
        }

        /// <summary>
        /// Backs the bind settings.
        /// </summary>
        /// <returns></returns>
        private CompressionSettings BackBindSettings()
        {
            var settings = new CompressionSettings
                               {
                                   Enabled = CompressionEnabled,
                                   Extensions = TbExtensions.Text,
                                   MaximumSize = long.Parse(TbMaxSize.Text),
                                   MinimumSize = long.Parse(TbMinSize.Text)
                               };
            return settings;
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValid()
        {
            long minSize;
            bool isValid = long.TryParse(TbMinSize.Text, out minSize);
            long maxSize = 0;
            isValid = isValid && long.TryParse(TbMaxSize.Text, out maxSize);
            isValid = isValid && minSize >= 0 && maxSize >= 0;

            if (maxSize > 0)
            {
                isValid = isValid && maxSize > minSize;
            }
            return isValid;
        }

        // Event handling (5)

        /// <summary>
        /// Handles the Click event of the BtnDefaults control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnDefaultsClick(object sender, RoutedEventArgs e)
        {
            BindDefaults();
        }

        /// <summary>
        /// Handles the Click event of the BtnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            if (IsValid())
            {
                RemoteServiceSettings.Settings.CompressionSettings = BackBindSettings();
                RemoteServiceSettings.Update();
                DialogResult = true;
                Close();
            }
            else
            {
                MessageDialogs.ShowWarningMessage(ResourceStrings.GetString("COMPRESSION_SETTINGS_VALIDATION"));
            }
        }

        /// <summary>
        /// Handles the Click event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Handles the Loaded event of the BaseWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BaseWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (RemoteServiceSettings.Settings.CompressionSettings == null)
            {
                RemoteServiceSettings.Settings.CompressionSettings = new CompressionSettings();
                RemoteServiceSettings.Update();
            }
            BindSettings(RemoteServiceSettings.Settings.CompressionSettings);
        }

        /// <summary>
        /// Onlies the numeric.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.TextCompositionEventArgs"/> instance containing the event data.</param>
        private void OnlyNumeric(object sender, TextCompositionEventArgs e)
        {
            long numValue;
            if (!long.TryParse(e.Text, out numValue))
            {
                e.Handled = true;
                return;
            }

            var textBox = (TextBox)sender;
            var inputValue = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);

            if (!long.TryParse(inputValue, out numValue))
            {
                e.Handled = true;
            }
        }

        #endregion Methods 
    }
}
