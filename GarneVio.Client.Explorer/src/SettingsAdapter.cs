/*
 * Exposes five settings through ISettings by holding caller-supplied callbacks and invoking the
 * matching one on every property read, so no value is stored here. The constructor captures the
 * callbacks and each getter just calls its own.
 */
using GarneVio.GarneVioWebService.GarneVioServiceReference;

namespace GarneVio.Client.Explorer
{
    public class SettingsAdapter: ISettings
    {
        #region DELEGATES
        /// <summary>
        /// Both delegate types take no arguments, so any source, such as a form control or config
        /// lookup, can be wrapped in a lambda.
        /// </summary>
        public delegate bool BooleanHandler();
        public delegate UserProfileTypes UserProfileTypesHandler();
        #endregion

        #region FIELDS
        private UserProfileTypesHandler userProfile;
        private BooleanHandler activateExchange;
        private BooleanHandler activateMAPI;
        private BooleanHandler isDomainController;
        private BooleanHandler activateSQL;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The four BooleanHandler parameters share one type, so passing two in the wrong order
        /// still compiles but swaps their settings. Callbacks are not null-checked, so a null one
        /// throws NullReferenceException only when its property is read.
        /// </summary>
        public SettingsAdapter(UserProfileTypesHandler userProfile, BooleanHandler activateExchange, BooleanHandler activateMapi, BooleanHandler isDomainController, BooleanHandler activateSQL)
        {
            this.userProfile = userProfile;
            this.activateExchange = activateExchange;
            this.activateMAPI = activateMapi;
            this.isDomainController = isDomainController;
            this.activateSQL = activateSQL;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Each read calls the delegate again, so two reads can return different values if the
        /// source changed in between.
        /// </summary>
        public UserProfileTypes UserProfile
        {
            get
            {
                return this.userProfile();
            }
        }

        public bool ActivateExchange
        {
            get
            {
                return this.activateExchange();
            }
        }
        public bool ActivateMAPI
        {
            get
            {
                return this.activateMAPI();
            }
        }

        public bool IsDomainController
        {
            get
            {
                return isDomainController();
            }
        }

        /// <summary>
        /// Follows the same pattern as the other getters, with no caching.
        /// </summary>
        public bool ActivateSQL
        {
            get
            {
                return activateSQL();
            }
        }
        #endregion
    }
}
