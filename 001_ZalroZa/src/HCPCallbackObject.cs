/*
 * A lazily created single object that forwards each message posted from browser JavaScript, in its
 * string form, to the service through Client.Instance, which throws if the client was not
 * initialized.
 */
using CefSharp;

namespace ZalroZa
{
    internal class HCPCallbackObject
    {
        private static HCPCallbackObject _Instance = null;

        public static HCPCallbackObject Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new HCPCallbackObject();
                }
                return _Instance;
            }
        }

        private HCPCallbackObject()
        {

        }

        public void OnBrowserJavascriptMessageReceived(object sender, JavascriptMessageReceivedEventArgs e)
        {
            Client.Instance.SendMessage(e.Message.ToString());
        }
    }
}
