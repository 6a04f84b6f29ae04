/*
 * Hosts popups that a page opens, each in its own WPF window. OnBeforePopup runs on the opener's
 * UI thread: it builds a new ChromiumWebBrowser, puts it in an owned, still hidden Window sized
 * from the requested window features, and hands it back to CEF as the popup browser. The same
 * handler instance becomes the popup's LifeSpanHandler, so popups opened from a popup come back
 * through this class. OnAfterCreated shows a window whose content is the popup control, and
 * OnBeforeClose closes it. The window's Closed handler then disposes the browser.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Windows;

namespace ZalroZa
{
    public class LifeSpanHandler : ILifeSpanHandler
    {
        /// <summary>
        /// Set by each OnBeforePopup and read by Browser_KeyPressed, which acts on this field
        /// rather than on the event sender.
        /// </summary>
        ChromiumWebBrowser _Browser;

        public event Action<string> PopupRequest;

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl,
            string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture,
            IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // The cast throws InvalidCastException unless the opener is the WPF
            // ChromiumWebBrowser.
            var chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
            _Browser = null;
            // int.MinValue is treated as an unset value and becomes NaN, which WPF reads as
            // automatic position or size. For example, a request with only width=400 gives Width
            // 400 and NaN for Left, Top and Height.
            var windowX = windowInfo.X == int.MinValue ? double.NaN : windowInfo.X;
            var windowY = windowInfo.Y == int.MinValue ? double.NaN : windowInfo.Y;
            var windowWidth = windowInfo.Width == int.MinValue ? double.NaN : windowInfo.Width;
            var windowHeight = windowInfo.Height == int.MinValue ? double.NaN : windowInfo.Height;

            // Invoke is synchronous, so _Browser is assigned before newBrowser is read below. WPF
            // controls must also be created on the dispatcher thread that owns the opener.
            chromiumWebBrowser.Dispatcher.Invoke(() =>
            {
                // Owning the popup with the opener's window keeps the popup above the opener.
                var owner = Window.GetWindow(chromiumWebBrowser);
                _Browser = new ChromiumWebBrowser
                {
                    Address = targetUrl,
                    DialogHandler = new CefSharp.Handler.DialogHandler(),
                    MenuHandler = new MenuHandler(),
                    DownloadHandler = new DownloadHandler(),
                    LifeSpanHandler = this
                };

                // Marks the control as the host for a CEF-created popup, so it does not create a
                // browser of its own.
                _Browser.SetAsPopup();
                _Browser.KeyDown += Browser_KeyPressed;

                // Title keeps the raw frame name, but Name must be a valid WPF identifier.
                // ToWindowName makes it one, because a name like "my-frame" would throw.
                var popup = new Window
                {
                    Left = windowX,
                    Top = windowY,
                    Width = windowWidth,
                    Height = windowHeight,
                    Content = _Browser,
                    Owner = owner,
                    Title = targetFrameName,
                    Name = ToWindowName(targetFrameName)
                };

                // EnsureHandle creates the HWND without showing the window. The window stays
                // hidden until OnAfterCreated calls Show.
                var handle = new System.Windows.Interop.WindowInteropHelper(popup).EnsureHandle();
                windowInfo.SetAsWindowless(handle);

                // Disposing the popup browser and clearing Content when the window closes leaves
                // no disposed control in the visual tree.
                popup.Closed += (o, e) =>
                {
                    if (o is Window window && window.Content is IWebBrowser iWebBrowser)
                    {
                        (window.Content as IWebBrowser).Dispose();
                        window.Content = null;
                    }
                };
            });

            newBrowser = _Browser;

            // Returning false lets CEF create the popup, using newBrowser as its host.
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            if (!browser.IsDisposed)
            {
                // OnAfterCreated also fires for non-popup browsers; only popups are handled here.
                if (browser.IsPopup)
                {
                    var chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
                    chromiumWebBrowser.Dispatcher.Invoke(() =>
                    {
                        var parentWindow = Window.GetWindow(chromiumWebBrowser);

                        if (parentWindow != null)
                        {
                            // Only a window whose direct content is this control is shown, which
                            // matches the windows built in OnBeforePopup.
                            if (parentWindow.Content == browserControl)
                            {
                                parentWindow.Show();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Called when a window.close() is called, return true to cancel the close or false to continue
        /// </summary>
        /// <param name="chromiumWebBrowser">The ChromiumWebBrowser control requesting the window close</param>
        /// <param name="browser">The browser instance  of the popup</param>
        /// <returns>true to cancel the close of the popup or false to allow it</returns>
        public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            return false;
        }

        /// <summary>
        /// Called when it's after the form has been closed
        /// </summary>
        /// <param name="browserControl">The ChromiumWebBrowser control</param>
        /// <param name="browser">The browser instance</param>
        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            if (!browser.IsDisposed)
            {
                if (browser.IsPopup)
                {
                    var chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
                    chromiumWebBrowser.Dispatcher.Invoke(() =>
                    {
                        var parentWindow = Window.GetWindow(chromiumWebBrowser);

                        if (parentWindow != null)
                        {
                            // Closing the window raises its Closed handler, which disposes the
                            // popup browser.
                            if (parentWindow.Content == browserControl)
                            {
                                parentWindow.Close();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Turns a frame name into a valid element name. Each character that is not a letter, digit
        /// or underscore becomes '_'. If the first character is not an underscore or a non-modifier
        /// letter, '_' is prepended. For example, "2nd-pane" becomes "2nd_pane" and then
        /// "_2nd_pane". Null or empty input is returned unchanged.
        /// </summary>
        private static string ToWindowName(string frameName)
        {
            if (string.IsNullOrEmpty(frameName))
            {
                return frameName;
            }

            var chars = frameName.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '_')
                {
                    chars[i] = '_';
                }
            }

            var name = new string(chars);
            if (name[0] != '_' && (!char.IsLetter(name[0]) ||
                char.GetUnicodeCategory(name[0]) == System.Globalization.UnicodeCategory.ModifierLetter))
            {
                name = "_" + name;
            }

            return name;
        }

        private void Browser_KeyPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key presses are ignored after the popup is disposed or before CEF has finished
            // initializing it.
            if (_Browser.IsDisposed)
            {
                return;
            }

            if (!_Browser.IsBrowserInitialized)
            {
                return;
            }

            switch (e.Key)
            {
                case System.Windows.Input.Key.F5:
                    {
                        // F5 reloads while ignoring the cache; F8 opens dev tools.
                        _Browser.Reload(true);
                        return;
                    }
                case System.Windows.Input.Key.F8:
                    {
                        _Browser.ShowDevTools();
                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }
    }
}
