/*
 * Builds WPF bitmap images for the plugin's icons. Menu icons are read from the Files\MenuIcons
 * folder under the executing directory. The window icon is first loaded as an embedded pack
 * resource of this assembly and, if that throws, from a Resources folder on disk; the EU region
 * uses a subfolder in both cases.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using ZalroZa.Settings;

namespace ZalroZa.Interface
{
    public static class InterfaceUtils
    {
        public static BitmapImage GetIconImage(string iconName)
        {
            var iconDir = RuntimeSettings.GetExecutingDirectory();
            // Path.GetFileName drops any directory part of iconName, so "a\b\x.png" and "x.png"
            // both resolve to the same file in MenuIcons.
            var iconPath = Path.Combine(iconDir, "Files\\MenuIcons", Path.GetFileName(iconName));

            return new BitmapImage(new Uri(iconPath));
        }
        public static BitmapImage GetWindowIcon()
        {
            // Only the EU region gets a subfolder; every other region reads icon.ico straight from
            // Resources.
            var regionFolder = RuntimeSettings.RegionConfig.Region == PluginRegion.EU ? "Dalnotix/" : string.Empty;

            try
            {
                var insideAssemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                var uri = $"pack://application:,,,/{insideAssemblyName};component/Resources/{regionFolder}icon.ico";
  
                return new BitmapImage(new Uri(uri));
            }
            catch
            {
                // Fallback path: the same relative icon, read from disk next to the executing
                // directory.
                var iconPath = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Resources", regionFolder + "icon.ico");
                return new BitmapImage(new Uri(iconPath));
            }
        }
    }
}
