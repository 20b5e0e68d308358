/*
 * Turns a wildcard pattern with * and ? into a regular expression string. The static constructor
 * lets app settings replace the star pattern, the question pattern and the list of characters to
 * escape, falling back to the defaults when a key is absent.
 */
namespace GarneVio.ConsoleHelper
{
    using System.Configuration;

    public class RegexConverter
    {
        private const string StarPattern = "StarPattern";
        private const string QuestionPattern = "QuestionPattern";
        private const string SymbolForEncode = "SymbolForEncode";
        /// <summary>
        /// By default * matches any run of word characters and the listed punctuation, so it does
        /// not cross a space or a slash.
        /// </summary>
        private static string starReplacer = @"[\w~,.!@$#%^&()\-_+=\[\]]{0,}";
        private static string questionReplacer = @".";
        private static string symbolsForEncode = @"[].()+^${}|";

        static RegexConverter()
        {
           // The static field initializers run before this body, so the defaults already exist
           // when passed as fallbacks.
           InitReplacers(GetConfigValue(StarPattern, starReplacer), 
                         GetConfigValue(QuestionPattern, questionReplacer),
                        GetConfigValue(SymbolForEncode, symbolsForEncode));
        }

        private static string GetConfigValue(string key, string defValue)
        {
            return ConfigurationSettings.AppSettings[key] ?? defValue;
        }

        private static void InitReplacers(string starRegex, string questionRegex, string charsForEncode)
        {
            starReplacer = starRegex;
            questionReplacer = questionRegex;
            symbolsForEncode = charsForEncode;
        }

        /// <summary>
        /// Escapes first, then expands wildcards: "a.b*" becomes a\.b followed by the star pattern.
        /// * and ? are not in the default escape list, so they survive the first pass. The result
        /// is not anchored.
        /// </summary>
        public static string ConvertToRegularExpression(string inputPattern)
        {
            string tempPattern = string.Empty;
            for (int i = 0; i < inputPattern.Length; i++)
            {
                if (symbolsForEncode.Contains(inputPattern[i].ToString()))
                {
                    tempPattern += @"\";
                }
                tempPattern += inputPattern[i];
            }

            string regularExpr = string.Empty;
            for (int i = 0; i < tempPattern.Length; i++)
            {
                if (tempPattern[i] == '*')
                {
                    regularExpr += starReplacer;
                }
                else if (tempPattern[i] == '?')
                {
                    regularExpr += questionReplacer;
                }
                else
                {
                    regularExpr += tempPattern[i];
                }
            }
            return regularExpr;
        }
    }
}
