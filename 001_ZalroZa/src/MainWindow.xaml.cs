/*
 * Configures CEF and hosts the main embedded browser. The constructor reads environment switches
 * to choose between SwiftShader CPU rendering and the hardware GPU. It initializes CEF with a
 * cache and crash-dump folder next to the assembly before InitializeComponent creates the XAML
 * browser control. It then wires the download, popup, context-menu, message and key handlers and
 * starts on a blank data URL. Navigate stores an address and an optional script. When a load
 * finishes, the page is reloaded once if no main-frame JavaScript context exists; otherwise an
 * alert shim is injected and the pending script runs. The first time the browser reports itself
 * initialized, a ready event goes to the plugin through Client.Instance.
 */
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;
using Serilog;
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ZalroZa.Utils;

namespace ZalroZa
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each switch counts as on only when its environment variable is exactly "1"; unset or any
        /// other value means off.
        /// </summary>
        private const string DisableUnsafeSwiftShaderEnvironmentVariable = "ZALROZA_DISABLE_UNSAFE_SWIFTSHADER";
        private const string EnableGpuEnvironmentVariable = "ZALROZA_ENABLE_GPU";
        private const string DisableJsDialogShimEnvironmentVariable = "ZALROZA_DISABLE_JS_DIALOG_SHIM";
        private const string ForceSwiftShaderEnvironmentVariable = "ZALROZA_FORCE_SWIFTSHADER";
        /// <summary>
        /// Replaces window.alert with a function that stores the message in a window property and
        /// logs it as a console warning instead of opening a dialog. The installed flag makes
        /// repeated injection on the same page a no-op.
        /// </summary>
        private const string JsDialogShimScript = @"
(function () {
    if (window.__zalrozaJsDialogShimInstalled) {
        return;
    }

    window.__zalrozaJsDialogShimInstalled = true;

    window.alert = function (message) {
        try {
            window.__zalrozaLastAlertMessage = String(message ?? '');
            console.warn('[ZalroZa] window.alert intercepted:', window.__zalrozaLastAlertMessage);
        } catch (e) {
        }
    };
})();";

        public MainWindow(RegionConfig regionConfig)
        {
            var cefSettings = new CefSettings();
            // Falls back to the AppDomain base directory when the assembly's directory comes back
            // null.
            var appDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? AppDomain.CurrentDomain.BaseDirectory;
            var cachePath = Path.Combine(appDirectory, "Cache");
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }

            var crashDumpsPath = Path.Combine(cachePath, "CrashDumps");
            if (!Directory.Exists(crashDumpsPath))
            {
                Directory.CreateDirectory(crashDumpsPath);
            }

            var unsafeSwiftShaderDisabled = string.Equals(
                Environment.GetEnvironmentVariable(DisableUnsafeSwiftShaderEnvironmentVariable),
                "1",
                StringComparison.OrdinalIgnoreCase);

            var gpuEnabled = string.Equals(
                Environment.GetEnvironmentVariable(EnableGpuEnvironmentVariable),
                "1",
                StringComparison.OrdinalIgnoreCase);

            var forceSwiftShader = string.Equals(
                Environment.GetEnvironmentVariable(ForceSwiftShaderEnvironmentVariable),
                "1",
                StringComparison.OrdinalIgnoreCase);

            // SwiftShader is used unless it is disabled, and when it is allowed, forcing it
            // outweighs the GPU switch. For example, ENABLE_GPU=1 alone gives false (hardware
            // GPU), adding FORCE_SWIFTSHADER=1 gives true, and DISABLE_UNSAFE_SWIFTSHADER=1 gives
            // false whatever else is set.
            var useSwiftShader = !unsafeSwiftShaderDisabled && (forceSwiftShader || !gpuEnabled);

            cefSettings.CachePath = cachePath;
            cefSettings.LogFile = Path.Combine(cachePath, "cef_debug.log");

            cefSettings.CefCommandLineArgs["disable-background-networking"] = "1";
            cefSettings.CefCommandLineArgs["disable-push-api-background-mode"] = "1";
            cefSettings.CefCommandLineArgs["enable-crash-reporter"] = "1";
            cefSettings.CefCommandLineArgs["crash-dumps-dir"] = crashDumpsPath;

            if (!unsafeSwiftShaderDisabled)
            {
                // Added whenever it is not disabled, so it is also present on the hardware GPU
                // path.
                cefSettings.CefCommandLineArgs["enable-unsafe-swiftshader"] = "1";
            }

            if (useSwiftShader)
            {
                cefSettings.CefCommandLineArgs["use-gl"] = "angle";
                cefSettings.CefCommandLineArgs["use-angle"] = "swiftshader";
            }
            else if (gpuEnabled)
            {
                // Applies only on the GPU path. With DISABLE_UNSAFE_SWIFTSHADER=1 and no
                // ENABLE_GPU, neither branch runs and Chromium keeps its own GL defaults.
                cefSettings.CefCommandLineArgs["ignore-gpu-blocklist"] = "1";
            }

            cefSettings.LogSeverity = LogSeverity.Disable;

            Serilog.Log.Information(
                "CEF WebGL configuration. EnableGpu: {EnableGpu}. ForceSwiftShader: {ForceSwiftShader}. UseSwiftShader: {UseSwiftShader}. UnsafeSwiftShaderEnabled: {UnsafeSwiftShaderEnabled}. Set {EnableGpuEnv}=1 to use hardware GPU, disable CPU fallback via {DisableEnv}=1, force CPU rendering via {ForceEnv}=1.",
                gpuEnabled,
                forceSwiftShader,
                useSwiftShader,
                !unsafeSwiftShaderDisabled,
                EnableGpuEnvironmentVariable,
                DisableUnsafeSwiftShaderEnvironmentVariable,
                ForceSwiftShaderEnvironmentVariable);

            // Must run before InitializeComponent, because the XAML builds a ChromiumWebBrowser
            // and CEF has to be initialized first.
            Cef.Initialize(cefSettings);

            InitializeComponent();

            Icon = InterfaceUtils.GetWindowIcon(regionConfig.Region);

            this.Title = regionConfig.Region == PluginRegion.EU ? "Dalnotix" : "ZalroZa";

            // Uses 80% of the primary screen; for example, 1920x1080 gives 1536x864.
            Height = SystemParameters.PrimaryScreenHeight * 0.8;
            Width = SystemParameters.PrimaryScreenWidth * 0.8;

            Browser.DownloadHandler = new DownloadHandler();
            Browser.LifeSpanHandler = new LifeSpanHandler();


            // Messages a page posts through CefSharp.PostMessage are forwarded to the
            // HCPCallbackObject singleton.
            Browser.JavascriptMessageReceived += HCPCallbackObject.Instance.OnBrowserJavascriptMessageReceived;

            Browser.IsBrowserInitializedChanged += Browser_IsBrowserInitializedChanged;
            Browser.LoadingStateChanged += Browser_LoadingStateChanged;

            Browser.KeyDown += Browser_KeyPressed;

            Closing += MainWindow_Closing;
            Closed += MainWindow_Closed;

            // Загрузка backup страницы на случай, если игра ещё не подключилась.
            Browser.Address = "data:, ";

            // Обработчик контекстного меню
            Browser.MenuHandler = new MenuHandler();
        }

        /// <summary>
        /// Ensures EVT_BROWSER_IS_READY is sent once. It is set only after a successful send, so a
        /// failed send can be tried again on a later initialized change.
        /// </summary>
        private bool _BrowserIsReadyMessageSent = false;

        private void Browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Browser.IsBrowserInitialized && !_BrowserIsReadyMessageSent)
            {
                try
                {
                    Log.Information("Sending EVT_BROWSER_IS_READY to plugin.");
                    Client.Instance.SendMessage("{\"event\": \"EVT_BROWSER_IS_READY\", \"data\": {}}");
                    _BrowserIsReadyMessageSent = true;
                }
                catch (Exception err)
                {
                    // Send failures are rethrown as a FaultException that carries only the
                    // original message.
                    throw new FaultException(err.Message);
                }
            }
        }

        private string _RunJavaScriptAfterLoad = null;
        private bool _ReloadedForMissingContext = false;
        private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (!e.IsLoading)
            {
                // A finished load without a usable main-frame V8 context is reloaded once. It is
                // not reloaded again until a load finishes with the context available or another
                // address is navigated to.
                if (!this.Browser.CanExecuteJavascriptInMainFrame)
                {
                    if (!_ReloadedForMissingContext)
                    {
                        _ReloadedForMissingContext = true;
                        Browser.Reload();
                    }
                }
                else
                {
                    _ReloadedForMissingContext = false;
                }

                // Rechecked after a possible Reload. If there is still no context, any pending
                // script stays stored for the next finished load.
                if (Browser.CanExecuteJavascriptInMainFrame)
                {
                    // Unless disabled, the shim is injected after every finished load that has a
                    // context; the script's own flag stops a second install on the same page.
                    if (string.Equals(Environment.GetEnvironmentVariable(DisableJsDialogShimEnvironmentVariable), "1", StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Warning(
                            "JS dialog shim injection is disabled via environment variable {EnvironmentVariable}.",
                            DisableJsDialogShimEnvironmentVariable);
                    }
                    else
                    {
                        try
                        {
                            Browser.ExecuteScriptAsync(JsDialogShimScript);
                            Log.Information(
                                "Injected JS dialog shim into the page. Set {EnvironmentVariable}=1 to disable this workaround.",
                                DisableJsDialogShimEnvironmentVariable);
                        }
                        catch (Exception exc)
                        {
                            Log.Error(exc, "Failed to inject JS dialog shim into the page.");
                        }
                    }

                    // The pending script runs on the first finished load that has a context. It is
                    // cleared even when ExecuteScriptAsync threw, so it never runs twice.
                    if (this._RunJavaScriptAfterLoad != null)
                    {
                        try
                        {
                            Browser.ExecuteScriptAsync(_RunJavaScriptAfterLoad);
                        }
                        catch
                        {
                            MessageBox.Show("Не удалось запустить скрипт после загрузки страницы. Пожалуйста, обратитесь к разработчикам для решения проблемы.");
                        }

                        this._RunJavaScriptAfterLoad = null;
                    }
                }
            }
        }

        private void Browser_KeyPressed(object sender, KeyEventArgs e)
        {
            if (!this.Browser.IsBrowserInitialized)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.F5:
                    {
                        // Reload(true) bypasses the cache.
                        this.Browser.Reload(true);
                        return;
                    }
                case Key.F8:
                    {
                        this.Browser.ShowDevTools();
                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            Serilog.Log.Information("Browser main window closing. Cancel: {Cancel}. BrowserInitialized: {BrowserInitialized}", e.Cancel, Browser.IsBrowserInitialized);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Serilog.Log.Information("Browser main window closed.");
        }

        /// <summary>
        /// Resetting the reload flag gives the new address its own single retry. The new script
        /// replaces any pending one, and null clears it.
        /// </summary>
        public void Navigate(string URL, string? runJavaScriptAfterPageLoad = default)
        {
            Log.Debug("GET {Url}. JavascriptAfterLoad: {HasJavaScriptAfterLoad}", URL, runJavaScriptAfterPageLoad != null);
            _ReloadedForMissingContext = false;
            Browser.Address = URL;
            this._RunJavaScriptAfterLoad = runJavaScriptAfterPageLoad;
        }
    }
}
