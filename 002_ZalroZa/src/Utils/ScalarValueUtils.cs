using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ZalroZa.Utils
{
    /// <summary>
    /// Conversions of plain values read from settings, JSON and parameters.
    /// </summary>
    public static class ScalarValueUtils
    {
        public static string ConvertToString(List<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// Takes a point or a comma as the decimal separator; text that is not a number throws.
        /// </summary>
        public static double ConvertToDouble(string value)
        {
            return double.Parse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static double ConvertToDouble(object value)
        {
            value = value is JValue jValue ? jValue.Value : value;
            return value is string text ? ConvertToDouble(text) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "1" or "true" in any case, true, or a non-zero number give true.
        /// </summary>
        public static bool ConvertToBool(object value)
        {
            value = value is JValue jValue ? jValue.Value : value;
            return value is string text ? text.Trim() == "1" || string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}
