/*
 * Reports an exception to the user through one shared instance. It first stops the shared progress
 * bar, then shows a known-error dialog with message and description for KnownErrorException and
 * its subclasses, or an unknown-error dialog with just the message for anything else.
 */
using System;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;

namespace ZalroZa.Library.Errors
{
    internal class ErrorHandler
    {
        private static ErrorHandler _Instance;
        private ErrorHandler() { }
        public static ErrorHandler Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ErrorHandler();
                }
                return _Instance;
            }
        }
        public void Handle(Exception ex)
        {
            try
            {
                // Any failure here is swallowed so the error dialog is still shown.
                ProgressBar.Instance.Stop();
            }
            catch
            {

            }

            if (ex is KnownErrorException)
            {
                MessageWindow.KnownError(ex.Message, (ex as KnownErrorException).Description);
            }
            else
            {
                MessageWindow.UnknownError(ex.Message);
            }
        }
    }
}
