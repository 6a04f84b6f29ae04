using ZalroZa.Resources;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ZalroZa.Utils {
    /// <summary>
    /// Working with dynamic objects
    /// </summary>
    static class DynamicTypeUtils {
        /// <summary>
        /// Does object has property?
        /// </summary>
        /// <param name="settings">Object to search property in.</param>
        /// <param name="propertyName">Property name.</param>
        /// <returns>True, if object has property.</returns>
        public static bool PropertyExists(dynamic settings, string propertyName)
        {
            // Binds at runtime to the object's own ContainsKey, so settings must expose one (as a
            // JObject does); otherwise this throws.
            return settings.ContainsKey(propertyName);
        }

        /// <summary>
        /// Throw exception, if property does not exist
        /// </summary>
        /// <param name="settings">Property to check.</param>
        /// <param name="propertyName">Property name.</param>
        public static void CheckProperty(dynamic settings, String propertyName) {
            if (!PropertyExists(settings, propertyName)) {
                // Every getter calls this first, so a missing name always fails with this message
                // rather than a null or default value.
                throw new Exception(String.Format(UnknownErrors.CannodReadAttribute, propertyName));
            }
        }

        /// <summary>
        /// Get string property
        /// </summary>
        /// <param name="settings">Setings</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>Property value</returns>
        public static string GetStringProperty(dynamic settings, string propertyName)
        {
            CheckProperty(settings, propertyName);
            // Assigning to String converts the dynamic value at runtime, so a value that cannot
            // convert to string throws here.
            String value = settings[propertyName];
            return value;
        }

        /// <summary>
        /// Get int property
        /// </summary>
        /// <param name="settings">Setings</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>Property value</returns>
        public static int GetIntProperty(dynamic settings, string propertyName) {
            CheckProperty(settings, propertyName);
            // Convert.ToInt32 rounds a fractional value to the nearest whole number, half to even,
            // so 2.5 becomes 2 and 3.5 becomes 4; text that is not a number, or a value outside
            // the int range, throws.
            return Convert.ToInt32(settings[propertyName]);
        }

        /// <summary>
        /// Get bool property
        /// </summary>
        /// <param name="settings">Setings</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>Property value</returns>
        public static bool GetBoolProperty(dynamic settings, string propertyName)
        {
            CheckProperty(settings, propertyName);
            return ScalarValueUtils.ConvertToBool(settings[propertyName]);
        }

        /// <summary>
        /// Get double property
        /// </summary>
        /// <param name="settings">Setings</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>Property value</returns>
        public static double GetDoubleProperty(dynamic settings, String propertyName)
        {
            CheckProperty(settings, propertyName);
            return ScalarValueUtils.ConvertToDouble(settings[propertyName]);
        }

        /// <summary>
        /// Get array size
        /// </summary>
        /// <param name="settings">Setings</param>
        /// <param name="propertyName">Property name</param>
        /// <returns>Array size</returns>
        public static int GetArrayPropertySize(dynamic settings, String propertyName) {
            CheckProperty(settings, propertyName);
            // A missing array stops at CheckProperty, but a present non-list value has no Count
            // and fails at runtime; an empty list gives 0.
            return Convert.ToInt32(settings[propertyName].Count);
        }

        /// <summary>
        /// ReadArray
        /// </summary>
        /// <param name="array">Array</param>
        /// <returns>List of int</returns>
        public static List<int> ReadArray(JArray array) {
            List<int> indices = new List<int>();
            // Each element is cast explicitly to int, so a non-numeric element throws; an empty
            // array gives an empty list.
            foreach (var index in array)
                indices.Add((int)index);

            return indices;
        }
    }
}
