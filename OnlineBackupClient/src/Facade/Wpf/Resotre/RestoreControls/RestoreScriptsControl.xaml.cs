using System.ComponentModel;
using System.Windows;
using Alphaleonis.Win32.Filesystem;
using GarneVio.Business.RestoreTask;
using GarneVio.Client.Shared.SystemCore.Win32;
using GarneVio.Client.Wpf.Resotre;
using GarneVio.Client.WpfForms.Abstract;
using GarneVio.Resources;

namespace GarneVio.Client.Facade.Wpf.Resotre.RestoreControls
{
    /// <summary>
    /// Interaction logic for RestoreScriptsControl.xaml
    /// </summary>
    public partial class RestoreScriptsControl : BaseControl, IRestoreTaskVisitor
    {
        #region Constants

        private const string ExecutableFilesFilter =
            "Executable Files (*.cmd,*.bat,*.com,*.vbs,*.js,*.exe)|*.cmd;*.bat;*.com;*.vbs;*.js;*.exe";

        #endregion Constants

        #region DependencyProperties

        public static readonly DependencyProperty PreScriptValueProperty =
            DependencyProperty.Register(
                "PreScriptValue",
                typeof (string), typeof (RestoreScriptsControl), new PropertyMetadata(
                    string.Empty));

        public static readonly DependencyProperty PostScriptValueProperty =
            DependencyProperty.Register(
                "PostScriptValue",
                typeof (string), typeof (RestoreScriptsControl), new PropertyMetadata(string.Empty));

        #endregion DependencyProperties

        #region Constructors

        public RestoreScriptsControl()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Localize();    
            }
            
            DataContext = this;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the pre script value.
        /// </summary>
        /// <value>The pre script value.</value>
        public string PreScriptValue
        {
            get
            {
                return (string)GetValue(PreScriptValueProperty);
            }
            set
            {
                SetValue(PreScriptValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the post script value.
        /// </summary>
        /// <value>The post script value.</value>
        public string PostScriptValue
        {
            get
            {
                return (string)GetValue(PostScriptValueProperty);
            }
            set
            {
                SetValue(PostScriptValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the tb warning text.
        /// </summary>
        /// <value>The tb warning text.</value>
        public string TbWarningText { get; set; }

        /// <summary>
        /// Gets or sets the BTN browse pre script text.
        /// </summary>
        /// <value>The BTN browse pre script text.</value>
        public string BtnBrowsePreScriptText { get; set; }

        /// <summary>
        /// Gets or sets the BTN browse post script text.
        /// </summary>
        /// <value>The BTN browse post script text.</value>
        public string BtnBrowsePostScriptText { get; set; }

        /// <summary>
        /// Gets or sets the tb pre script text.
        /// </summary>
        /// <value>The tb pre script text.</value>
        public string TbPreScriptText { get; set; }

        /// <summary>
        /// Gets or sets the tb post script text.
        /// </summary>
        /// <value>The tb post script text.</value>
        public string TbPostScriptText { get; set; }

        /// <summary>
        /// Gets or sets the advanced text.
        /// </summary>
        /// <value>The advanced text.</value>
        public string AdvancedText { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Localizes this instance.
        /// </summary>
        public override sealed void Localize()
        {
            AdvancedText = ResourceStrings.GetString("ADVANCEDRESTORE_TITLE");
            TbPostScriptText = ResourceStrings.GetString("LBLPOSTSCRIPT_TITLE");
            TbPreScriptText = ResourceStrings.GetString("LBLPRESCRIPT_TITLE");            
            BtnBrowsePostScriptText = ResourceStrings.GetString("BROWSEBUTTON");
            BtnBrowsePreScriptText = ResourceStrings.GetString("BROWSEBUTTON");
            var allowedFiles = ResourceStrings.GetString("ALLOWED_FILES_WARNING");
            TbWarningText = string.Format(
                allowedFiles,
                string.Join(", ", RemoteServiceSettings.Settings.AllowedScriptExtensions));
        }

        #region IRestoreTaskVisitor

        /// <summary>
        /// Sets the dialog mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SetDialogMode(RestoreDialogMode mode)
        {
        }

        /// <summary>
        /// Method that executes desired behavior for this control and exports data into passed parameter
        /// </summary>
        /// <param name="restoreTask">Assignee that will be connected with response control</param>
        public void Visit(RestoreTask restoreTask, RestoreDialogMode mode)
        {
            restoreTask.preScript = PreScriptValue;
            restoreTask.postScript = PostScriptValue;
        }

        #endregion IRestoreTaskVisitor

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Callback that is called when user clicks on Browse button for choosing pre restore script
        /// </summary>
        /// <param name="sender">Assignee that sends event</param>
        /// <param name="e">Arguments that are passed through event</param>
        private void BtnPreScriptClick(object sender, RoutedEventArgs e)
        {
            var selectedPath = BrowseForScript(PreScriptValue);

            if (!string.IsNullOrEmpty(selectedPath))
            {
                PreScriptValue = selectedPath;
            }
        }

        /// <summary>
        /// Callback that is called when user clicks on Browse button for choosing post restore script
        /// </summary>
        /// <param name="sender">Assignee that sends event</param>
        /// <param name="e">Arguments that are passed through event</param>
        private void BtnPostScriptClick(object sender, RoutedEventArgs e)
        {
            var selectedPath = BrowseForScript(PostScriptValue);

            if (!string.IsNullOrEmpty(selectedPath))
            {
                PostScriptValue = selectedPath;
            }
        }

        /// <summary>
        /// Lets the user pick a script file, starting in the chosen folder or in the folder of the chosen file
        /// </summary>
        /// <param name="scriptValue">The script path chosen so far</param>
        /// <returns>The selected path</returns>
        private static string BrowseForScript(string scriptValue)
        {
            var start = string.IsNullOrEmpty(scriptValue) ? null
                : Directory.Exists(scriptValue) ? scriptValue
                : File.Exists(scriptValue) ? Path.GetDirectoryName(scriptValue) : null;
            return Win32Helper.BrowseForFile(start ?? string.Empty, ExecutableFilesFilter, string.Empty);
        }

        #endregion Private Methods
    }
}
