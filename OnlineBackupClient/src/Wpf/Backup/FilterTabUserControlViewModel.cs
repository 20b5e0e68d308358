/*
 * Supplies the localized caption strings that the filter tab binds to. The constructor calls
 * Localize, which looks up each caption by resource key through ResourceStrings.GetString and
 * stores the result in a settable string property. No other state is kept, so the properties hold
 * whatever the last Localize call returned.
 */
namespace GarneVio.Client.Wpf.Backup
{
    #region Namespace Declarations


    #endregion Namespace Declarations

    using GarneVio.Resources;

    /// <summary>
    /// A plain holder with no change notification, so a binding reads the captions only when it
    /// first binds or is refreshed.
    /// </summary>
    public class FilterTabUserControlViewModel
    {
        #region Public properties

        public string NoFilesFilteringCaption { get; set; }

        public string ExceptSpecificFilesAndFoldersCaption { get; set; }

        public string ExcludeAllButSpecificFilesCaption { get; set; }

        public string FilterTabCatpion { get; set; }
        public string AddFolderButtonCaption { get; set; }

        public string AddTypesButtonCaption { get; set; }

        public string AddPatternButtonCaption { get; set; }

        public string RemoveButtonCaption { get; set; }

        public string IncludeHiddenFiles { get; set; }

        public string HiddenFiles { get; set; }

        public string ExclusionRules { get; set; }

        public string TheFilterDoesNotApplyToPluginsm { get; set; }

        #endregion Public properties

        #region Constructor declaration

        /// <summary>
        /// Inicialization of the UserControl.
        /// </summary>
        public FilterTabUserControlViewModel()
        {
            // Loading the captions here means a new instance is ready to bind without a separate
            // call.
            Localize();
        }

        #endregion Constructor declaration

        /// <summary>
        /// Public, so the captions can be reloaded after construction. Each call overwrites all
        /// twelve caption properties with a fresh lookup.
        /// </summary>
        public void Localize()
        {
            FilterTabCatpion = ResourceStrings.GetString("FILTER_TAB_TEXT");
            NoFilesFilteringCaption = ResourceStrings.GetString("FILTER_ALLFILES");

            ExceptSpecificFilesAndFoldersCaption = ResourceStrings.GetString("FILTER_EXCEPTFILES");

            ExcludeAllButSpecificFilesCaption = ResourceStrings.GetString("FILTER_ONLYFILES");

            AddFolderButtonCaption = ResourceStrings.GetString("FILTER_ADDFOLDER");
            AddTypesButtonCaption = ResourceStrings.GetString("FILTER_ADDFILETYPES");
            AddPatternButtonCaption = ResourceStrings.GetString("FILTER_ADDPATHPATTERN");
            RemoveButtonCaption = ResourceStrings.GetString("REMOVE");
            IncludeHiddenFiles = ResourceStrings.GetString("FILTER_SHOWHIDDEN");

            HiddenFiles = ResourceStrings.GetString("HIDDEN_FILES");
            ExclusionRules = ResourceStrings.GetString("EXCLUSION_RULES");
            TheFilterDoesNotApplyToPluginsm = ResourceStrings.GetString("THE_FILTER_DOES_NOT_APPLY_TO_PLUGINS");
        }
    }
}
