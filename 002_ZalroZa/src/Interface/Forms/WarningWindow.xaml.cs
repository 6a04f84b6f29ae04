/*
 * Shows a modal warning dialog with a title, a description, and Continue and Cancel buttons, owned
 * by the window handle from runtime settings. OpenWarningWindow is the only way to create it. Init
 * hides the progress window if it is visible, applies the warning mode, fills in the text and
 * blocks in ShowDialog. Continue just closes the dialog, while Cancel closes it and rethrows the
 * exception passed in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using ZalroZa.Utils;
using ZalroZa.Settings;
using ZalroZa.Resources;

namespace ZalroZa.Interface.Forms
{
    public partial class WarningWindow : Window
    {
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private Exception _Exception;
        private WarningMode _WarningMode;

        private WarningWindow()
        {
            InitializeComponent();
            Title = Messages.WarningWindowWarningsAppearedTitle;
            ContinueButton.Content = Labels.WindowContinueButton;
            CancelButton.Content = Labels.WindowCancelButton;
            Icon = InterfaceUtils.GetWindowIcon();
        }

        public static void OpenWarningWindow(string warningTitle, string description, Exception ex, WarningMode warningMode = WarningMode.DEFAULT_WARNING)
        {
            WarningWindow window = new WarningWindow();
            window.Init(warningTitle, description, ex, warningMode);
        }

        /// <summary>
        /// Initializes a dialog box.
        /// </summary>
        private void Init(string warningTitle, string description, Exception ex, WarningMode warningMode)
        {
            // Reading Instance creates a progress form if none exists. Hide leaves _IsShown set,
            // so later progress calls still update that form and Stop still closes it.
            if (ProgressBar.Instance.Visible) { ProgressBar.Instance.Hide(); }
            _Exception = ex;
            _WarningMode = warningMode;
            ApplyMode();
            WarningTitle.Text = warningTitle;
            WarningBox.Text = description;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // The native owner keeps the dialog tied to that window while it is open.
            new WindowInteropHelper(this).Owner = RuntimeSettings.Current.WindowHandle.Handle;
            ShowDialog();
        }

        private void ApplyMode()
        {
            // Only NO_CANCEL_WARNING changes the layout, hiding Cancel and relabelling Continue;
            // every other mode keeps both buttons.
            switch (_WarningMode)
            {
                case WarningMode.DEFAULT_WARNING:
                case WarningMode.NO_CANCEL_WARNING:
                case WarningMode.DEFAULT_ERROR:
                    {
                        if (_WarningMode == WarningMode.NO_CANCEL_WARNING)
                        {
                            CancelButton.Visibility = System.Windows.Visibility.Collapsed;
                            ContinueButton.Content = "OK";
                        }
                        break;
                    }
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            // Clearing the WS_SYSMENU bit of the window style removes the system menu and close
            // button from the title bar.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close(); 
            // If the exception passed in was null, throw raises a NullReferenceException instead.
            throw _Exception; // передаем в верхнюю процедуру
        }

    }
}
