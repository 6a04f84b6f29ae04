// Stand-in for CefSharp.Wpf's ChromiumWebBrowser (a renderer, not served here): a plain WPF
// control that keeps its address and handlers. It counts as initialized once loaded, and a new
// address counts as loaded at once; it fetches no page and runs no script.
using System;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    /// <summary>
    /// Setting Address raises LoadingStateChanged twice within the same call, first loading and
    /// then loaded. CanExecuteJavascriptInMainFrame is true only for the second event.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register(nameof(Address), typeof(string), typeof(ChromiumWebBrowser),
                new PropertyMetadata(null, (d, e) => ((ChromiumWebBrowser)d).OnAddressChanged()));

        public static readonly DependencyProperty IsBrowserInitializedProperty =
            DependencyProperty.Register(nameof(IsBrowserInitialized), typeof(bool), typeof(ChromiumWebBrowser),
                new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        public ChromiumWebBrowser()
        {
            Loaded += (sender, e) => IsBrowserInitialized = true;
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public bool IsBrowserInitialized
        {
            get => (bool)GetValue(IsBrowserInitializedProperty);
            private set => SetValue(IsBrowserInitializedProperty, value);
        }

        public bool CanExecuteJavascriptInMainFrame { get; private set; }

        public bool IsDisposed { get; private set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IDialogHandler DialogHandler { get; set; }

#pragma warning disable CS0067 // no page runs here, so none posts a message
        public event EventHandler<JavascriptMessageReceivedEventArgs> JavascriptMessageReceived;
#pragma warning restore CS0067

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        private void OnAddressChanged()
        {
            CanExecuteJavascriptInMainFrame = false;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            CanExecuteJavascriptInMainFrame = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
        }

        public void SetAsPopup()
        {
        }

        public void Reload(bool ignoreCache = false)
        {
        }

        /// <summary>
        /// This does nothing in the stub, whereas the real call sends the script to the page's main
        /// frame.
        /// </summary>
        public void ExecuteScriptAsync(string script)
        {
        }

        public void ShowDevTools()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
