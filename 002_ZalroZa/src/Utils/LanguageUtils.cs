using System.Globalization;

namespace ZalroZa.Utils
{
    public static class LanguageUtils
    {
        /// <summary>
        /// "ru" for a Russian user interface, "en" for any other.
        /// </summary>
        public static string GetCurrentLanguageCode()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? "ru" : "en";
        }
    }
}
