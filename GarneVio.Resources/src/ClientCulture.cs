/*
 * Maps a short language code such as "NL" or "PTBR" to a .NET culture name, to a
 * ClientLanguageType value from the service reference, and to a native display name, each from its
 * own static table. All three lookups first read the "EN" entry and replace it only when the code
 * is a key, so unknown codes fall back to English. Keys use the default case-sensitive comparer,
 * so "nl" also falls back to English. A null code throws ArgumentNullException from ContainsKey.
 */
using System;
using GarneVio.Resources.Interfaces;
using GarneVio.GarneVioWebService.GarneVioServiceReference;
using System.Collections.Generic;

namespace GarneVio.Resources {
    [Serializable]
	public class ClientCulture : IClientCulture {

        #region members
        /// <summary>
        /// Must stay a key of all three tables, because every lookup reads this entry before
        /// testing the code and would otherwise throw KeyNotFoundException.
        /// </summary>
        public const string DefaultLanguage = "EN";

        /// <summary>
        /// "UK" gives "en-GB" and "EN" gives "en-US", so the two English codes yield different
        /// cultures.
        /// </summary>
        private static readonly IDictionary<string, string> LanguageToCultureInfoDictionary = new Dictionary<string, string>() {
            {"NL",     "nl-NL" },
            {"ES",     "es-ES" },
            {"FR",     "fr-FR" },
            {"DE",     "de-DE" },
            {"IT",     "it-IT" },
            {"PL",     "pl-PL" },
            {"UK",     "en-GB" },
            {"EN",     "en-US" },  //Default in case of mispelling or other unexpected values
            {"DK",     "da-DK" },
            {"PT",     "pt-PT" },
            {"RO",     "ro-RO" },
            {"RU",     "ru-RU" },
            {"TR",     "tr-TR" },
            {"JA",     "ja-JP" },
            {"PTBR",   "pt-BR" },
            {"VI",     "vi-VN" },
            {"NO",     "nb-NO" }
        };

        /// <summary>
        /// The entries are not all one-to-one: "PL" and "EN" both give ClientLanguageType.EN, while
        /// GetCultureInfo("PL") still returns "pl-PL".
        /// </summary>
        private static readonly IDictionary<string, ClientLanguageType> LanguageToClientLanguageTypeDictionary = new Dictionary<string, ClientLanguageType>() {
            {"NL",     ClientLanguageType.NL },
            {"ES",     ClientLanguageType.ES },
            {"FR",     ClientLanguageType.FR },
            {"DE",     ClientLanguageType.DE },
            {"IT",     ClientLanguageType.IT },
            {"PL",     ClientLanguageType.EN }, //Polish no set - put English
            {"UK",     ClientLanguageType.UK },
            {"EN",     ClientLanguageType.EN }, //Default in case of mispelling or other unexpected values
            {"DK",     ClientLanguageType.DK },
            {"PT",     ClientLanguageType.PT },
            {"RO",     ClientLanguageType.RO },
            {"RU",     ClientLanguageType.RU },
            {"TR",     ClientLanguageType.TR },
            {"JA",     ClientLanguageType.JA },
            {"PTBR",   ClientLanguageType.PTBR },
            {"VI",     ClientLanguageType.VI },
            {"NO",     ClientLanguageType.NO }
        };

        /// <summary>
        /// This table has "HU", which the other two lack, so GetName("HU") returns "Magyar" while
        /// GetCultureInfo("HU") returns "en-US".
        /// </summary>
        private static readonly IDictionary<string, string> LanguageToLanguageFullName = new Dictionary<string, string>() {
            {"NL",     "Nederlands" },
            {"DE",     "Deutsch" },
            {"DK",     "Dansk" },
            {"EN",     "English (United States)" },
            {"UK",     "English (United Kingdom)" },
            {"ES",     "Español" },
            {"FR",     "Français" },
            {"HU",     "Magyar" },
            {"IT",     "Italiano" },
            {"PL",     "Polski" },
            {"PT",     "Português" },
            {"RO",     "Română" },
            {"RU",     "Русский" },
            {"JA",     "日本語" },
            {"TR",     "Türkçe" },
            {"PTBR",   "Português (Brasil)" },
            {"VI",     "Việt" },
            {"NO",     "Norsk" }
        };

        #endregion

        #region constructor

        public ClientCulture(string language) {
            // An unknown code stores EN; a null code throws before Language is set.
            this.Language = ClientCulture.GetClientLanguageType(language);
        }

        #endregion


        #region properties

        /// <summary>
        /// The setter allows a value that no code in the tables maps to.
        /// </summary>
        public ClientLanguageType Language { get; set; }

        #endregion


        #region methods

        public static string GetCultureInfo(string language) {
            // Example: "PTBR" replaces this default with "pt-BR"; "XX" is no key, so "en-US" is
            // returned.
            string cultureInfo = ClientCulture.LanguageToCultureInfoDictionary[ClientCulture.DefaultLanguage];
            if (ClientCulture.LanguageToCultureInfoDictionary.ContainsKey(language)) {
                cultureInfo = ClientCulture.LanguageToCultureInfoDictionary[language];
            }
            return cultureInfo;
        }

        public static ClientLanguageType GetClientLanguageType(string language) {
            // Same default-then-replace pattern, so "pl" (lowercase) yields EN.
            ClientLanguageType clientLanguage = ClientCulture.LanguageToClientLanguageTypeDictionary[ClientCulture.DefaultLanguage];
            if (ClientCulture.LanguageToClientLanguageTypeDictionary.ContainsKey(language)) {
                clientLanguage = ClientCulture.LanguageToClientLanguageTypeDictionary[language];
            }
            return clientLanguage;
        }

        public static string GetName(string language) {
            // Unknown codes return the "EN" display name rather than the code itself.
            string languageFullName = ClientCulture.LanguageToLanguageFullName[ClientCulture.DefaultLanguage];
            if(ClientCulture.LanguageToLanguageFullName.ContainsKey(language)) {
                languageFullName = ClientCulture.LanguageToLanguageFullName[language];
            }
            return languageFullName;
        }

        #endregion
    }
}
