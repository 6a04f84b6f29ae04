using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;
using ZalroZa.Interface;
using ZalroZa.Utils;

namespace ZalroZa.Settings
{
    /// <summary>
    /// The add-in's settings while Revit runs: the host application, its main window, the cloud
    /// service's address and the region. The address and the region come from Files\Settings.json
    /// beside the add-in.
    /// </summary>
    public class RuntimeSettings
    {
        private static RuntimeSettings _Current = null;
        private static RegionConfig _RegionConfig = null;

        private readonly string _ServiceAddress;

        private RuntimeSettings(UIApplication uiApp)
        {
            UIApp = uiApp;
            _ServiceAddress = (string)ReadSettingsFile()["serviceUrl"];
            PluginVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// True once a command has handed over the host application.
        /// </summary>
        public static bool IsInitialized => _Current?.UIApp != null;

        public static RuntimeSettings Current => _Current ?? throw new Exception("Runtime settings are not initialized.");

        /// <summary>
        /// Read from the settings file on first use.
        /// </summary>
        public static RegionConfig RegionConfig => _RegionConfig ??= new RegionConfig((string)ReadSettingsFile()["region"]);

        /// <summary>
        /// At Revit's start there is no host application yet; the first command hands it over.
        /// </summary>
        public static void Initialize(UIControlledApplication application)
        {
            Initialize((UIApplication)null);

            // Page events queued by the cloud service are handled when Revit is idle; Idling's
            // sender is the host application, handed over here if no command has done it yet.
            application.Idling += (sender, e) =>
            {
                if (!IsInitialized)
                {
                    Initialize((UIApplication)sender);
                }

                CloudService.EventHandler.Instance.Application_OnIdling();
            };
        }

        /// <summary>
        /// Reads the settings and points the resource classes at the region's resources.
        /// </summary>
        public static void Initialize(UIApplication uiApp)
        {
            _RegionConfig = null;
            _Current = new RuntimeSettings(uiApp);
            ResourceOverride.Apply();
        }

        public static string GetExecutingDirectory()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static JObject ReadSettingsFile()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(GetExecutingDirectory(), "Files", "Settings.json")));
        }

        public UIApplication UIApp { get; }

        /// <summary>
        /// Revit's main window, the owner of the add-in's windows.
        /// </summary>
        public JtWindowHandle WindowHandle => new JtWindowHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

        /// <summary>
        /// A new address of the cloud service each time, as callers set its path and fragment.
        /// </summary>
        public URL ServiceURL => new URL(_ServiceAddress);

        public string PluginVersion { get; }
    }
}
