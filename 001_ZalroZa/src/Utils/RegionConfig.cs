/*
 * Maps region text to a PluginRegion and loads the matching window icon. GetWindowIcon first loads
 * the icon as a pack resource from the executing assembly. If BitmapImage construction throws, it
 * loads the same file name from the assembly's directory instead.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace ZalroZa.Utils
{
    public static class InterfaceUtils
    {
        public static BitmapImage GetWindowIcon(PluginRegion region)
        {
            string iconFileName = region == PluginRegion.EU ? "icon_dalnotix.ico" : "icon.ico";

            try
            {
                string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

                return new BitmapImage(
                    new Uri($"pack://application:,,,/{assemblyName};component/{iconFileName}")
                    );
            }
            catch
            {
                return new BitmapImage(
                    new Uri(System.IO.Path.Combine(GetExecutingDirectory(), iconFileName))
                    );

            }
        }

        private static string GetExecutingDirectory()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(path))
            {
                // An empty location yields an empty directory, so Path.Combine returns just the
                // icon file name.
                return string.Empty;
            }

            return System.IO.Path.GetDirectoryName(path);
        }
    }

    public enum PluginRegion
    {
        RU,
        EU
    }

    public class RegionConfig
    {
        public readonly PluginRegion Region;

        public RegionConfig(string region)
        {
            // Only "EU", after trimming and in any case, maps to EU; every other value maps to RU.
            // For example, " eu " gives EU, while "US" gives RU. A null string throws on Trim.
            this.Region = string.Equals(region.Trim(), "EU", StringComparison.OrdinalIgnoreCase) ? PluginRegion.EU : PluginRegion.RU;
        }
    }
}
