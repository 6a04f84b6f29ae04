using System;

namespace ZalroZa.Settings
{
    /// <summary>
    /// The region the add-in runs for. The add-in passes the region word on to the browser
    /// helper, whose own RegionConfig reads it by the same rule.
    /// </summary>
    public class RegionConfig
    {
        public readonly PluginRegion Region;

        /// <summary>
        /// Only "EU" (ignoring case and surrounding spaces) selects EU; every other value,
        /// including empty, means RU. A null region throws.
        /// </summary>
        public RegionConfig(string region)
        {
            this.Region = string.Equals(region.Trim(), "EU", StringComparison.OrdinalIgnoreCase) ? PluginRegion.EU : PluginRegion.RU;
        }
    }
}
