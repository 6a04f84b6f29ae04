/*
 * Opens a web page of the configured service in the browser. It takes the service URL from runtime
 * settings, sets the path to "main" and a fragment carrying the given id, then hands the URL to
 * Browser.
 */
using ZalroZa.CloudService;
using ZalroZa.Settings;
using ZalroZa.Utils;

namespace ZalroZa.Interface
{
    class ProjectWindowOpener
    {
        public readonly string KpId;

        public static void Open(string kpId)
        {
            var opener = new ProjectWindowOpener(kpId);
            opener.Open();
        }
        private ProjectWindowOpener(string kpId)
        {
            KpId = kpId;
        }

        private void Open()
        {
            URL url = RuntimeSettings.Current.ServiceURL;
            url.Path = $"main";
            url.Fragment = $"cardModel=kp&modelId={KpId}&tableModel=kp";

            Browser.Instance.Open(url, null);
        }
    }
}
