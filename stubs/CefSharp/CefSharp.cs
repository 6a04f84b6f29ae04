// Stand-in for CefSharp (the Chromium Embedded Framework wrapper, a renderer not served here):
// the settings, handler interfaces and event-argument types that the browser helper uses. It
// keeps what it is given and computes nothing of a browser.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    /// <summary>
    /// Plain declarations that mirror CefSharp's and keep what they are given. Nothing here starts
    /// Chromium or calls a handler, so handlers the add-in sets are never invoked by this code.
    /// </summary>
    public enum LogSeverity
    {
        Default,
        Verbose,
        Info,
        Warning,
        Error,
        Fatal,
        Disable = 99
    }

    public class CefSettings
    {
        public string CachePath { get; set; }

        public string LogFile { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static CefSettings Settings { get; private set; }

        /// <summary>
        /// Can run only once per process, as the real one.
        /// </summary>
        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef can only be initialized once per process.");
            }

            // Initialize returns true on every first call here, whereas the real method returns
            // false when Chromium fails to start.
            Settings = settings;
            IsInitialized = true;
            return true;
        }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; }
    }

    public class JavascriptMessageReceivedEventArgs : EventArgs
    {
        public JavascriptMessageReceivedEventArgs(object message)
        {
            Message = message;
        }

        public object Message { get; }
    }

    public interface IWebBrowser : IDisposable
    {
    }

    public interface IBrowser
    {
        bool IsDisposed { get; }

        bool IsPopup { get; }
    }

    public interface IFrame
    {
    }

    public interface IPopupFeatures
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IWindowInfo
    {
        int X { get; set; }

        int Y { get; set; }

        int Width { get; set; }

        int Height { get; set; }

        void SetAsWindowless(IntPtr parentHandle);
    }

    public enum WindowOpenDisposition
    {
        Unknown,
        CurrentTab,
        SingletonTab,
        NewForegroundTab,
        NewBackgroundTab,
        NewPopup,
        NewWindow
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
            string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture,
            IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser);

        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);

        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);

        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public class DownloadItem
    {
        public bool IsValid { get; set; }

        public bool IsInProgress { get; set; }

        public bool IsComplete { get; set; }

        public long CurrentSpeed { get; set; }

        public int PercentComplete { get; set; }

        public long TotalBytes { get; set; }

        public string Url { get; set; }

        public string SuggestedFileName { get; set; }

        public string ContentDisposition { get; set; }

        public string MimeType { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
    }

    public interface IDownloadHandler
    {
        bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod);

        bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IContextMenuParams
    {
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IRunContextMenuCallback : IDisposable
    {
    }

    public enum CefMenuCommand
    {
        NotFound = -1
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters,
                                  CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public interface IDialogHandler
    {
    }
}

namespace CefSharp.Handler
{
    /// <summary>
    /// Default dialog handler: leaves every dialog to the browser.
    /// </summary>
    public class DialogHandler : IDialogHandler
    {
    }
}
