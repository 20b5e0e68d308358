namespace GarneVio.Resources {
    using System;
    using System.Collections.Generic;
    
    
    /// <summary>
    ///   Strongly-typed and parameterized string resources, used for formatted text.
    /// </summary>
    public class ResourceStrings {

        private ResourceStrings() {
        }
        
        /// <summary>
        ///   The current client language.
        /// </summary>
        public static string Language {
            get
            {
                return language;
            }
            set
            {
                language = value;
                try
                {
                    resourceManager = new global::System.Resources.ResourceManager(LocalizedResources[language], typeof(Constants.Messages).Assembly);
                }
                catch (Exception)
                {
                    resourceManager = null;
                }
            }
        }
        
        private static readonly Dictionary<string, string> LocalizedResources
            = new Dictionary<string, string>()
            {
                {"NL", "GarneVio.Resources.Language.Messages" },
                {"ES", "GarneVio.Resources.Language.MessagesES" },
                {"FR", "GarneVio.Resources.Language.MessagesFR" },
                {"DE", "GarneVio.Resources.Language.MessagesDE" },
                {"IT", "GarneVio.Resources.Language.MessagesIT" },
                {"PL", "GarneVio.Resources.Language.MessagesPL" },
                {"UK", "GarneVio.Resources.Language.MessagesEN" },
                {"EN", "GarneVio.Resources.Language.MessagesEN" },
                {"DK", "GarneVio.Resources.Language.MessagesDK" },
                {"HU", "GarneVio.Resources.Language.MessagesHU" },
                {"PT", "GarneVio.Resources.Language.MessagesPT" },
                {"RO", "GarneVio.Resources.Language.MessagesRO" },
                {"RU", "GarneVio.Resources.Language.MessagesRU" },
                {"JA", "GarneVio.Resources.Language.MessagesJA" },
                {"TR", "GarneVio.Resources.Language.MessagesTR" },
                {"PTBR", "GarneVio.Resources.Language.MessagesPT-BR" },
                {"VI", "GarneVio.Resources.Language.MessagesVI" },
                {"NO", "GarneVio.Resources.Language.MessagesNO" }
            };
        
        private const string ResellerKey = "[Reseller]";
        
        private const string CompanyNameKey = "[CompanyName]";
        
        private const string ProductNameKey = "[ProductName]";
        
        private static string language = "EN";
        
        /// <summary>
        ///  The language specific date format
        /// </summary>
        public static string DateFormatString
        {
            get
            {
                if (language == "EN")
                    return "MMddyyyy";
                else
                    return "ddMMyyyy";
            }
        }

        private static global::System.Resources.ResourceManager resourceManager;
        
        /// <summary>
        /// Gets a string for the given resource key.
        /// </summary>
        public static string GetString(string key)
        {
            if (resourceManager != null)
            {
                string value = resourceManager.GetString(key) ?? string.Empty;
                if (value.IndexOf(ResellerKey) != -1)
                {
                    string reseller;
                    try
                    {
                        reseller = ResellerResources.Instance.Title;
                    }
                    catch (Exception)
                    {
                        reseller = ResellerResources.Instance.DefaultTitle;
                    }
                    value = value.Replace(ResellerKey, reseller);
                }
                if (value.IndexOf(CompanyNameKey) != -1)
                {
                    string companyName;
                    try
                    {
                        companyName = OemResources.Instance.CompanyName;
                    }
                    catch (Exception)
                    {
                        companyName = OemResources.Instance.DefaultCompany;
                    }
                    value = value.Replace(CompanyNameKey, companyName);
                }
                if (value.IndexOf(ProductNameKey) != -1)
                {
                    string productName;
                    try
                    {
                        productName = OemResources.Instance.ProductName;
                    }
                    catch (Exception)
                    {
                        productName = OemResources.Instance.DefaultProductName;
                    }
                    value = value.Replace(ProductNameKey, productName);
                }
                return value;
            }
            return key;
        }
    }
}
