using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using ZalroZa.Settings;

namespace ZalroZa.Library.Revit
{
    /// <summary>
    /// Uploads collected model archives to the cloud service at the settings' address, for one
    /// project card.
    /// </summary>
    public static class DataExporter
    {
        /// <summary>
        /// Posts the architecture archive for the project card, in the user's web session. The
        /// upload has ended when the task is returned: its caller awaits it on Revit's thread, which
        /// it blocks.
        /// </summary>
        public static Task ExportArchitectureData(string archivePath, string kpId, string phpSessionId)
        {
            Upload($"kp/{kpId}/architecture", archivePath, kpId, phpSessionId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Posts the model data archive for the project card; throws when it fails.
        /// </summary>
        public static void ExportModelData(string zipPath, string kpId)
        {
            Upload($"kp/{kpId}/model", zipPath, kpId, null);
        }

        private static void Upload(string path, string archivePath, string kpId, string phpSessionId)
        {
            var url = RuntimeSettings.Current.ServiceURL;
            url.Path = path;

            var cookies = new CookieContainer();
            if (!string.IsNullOrEmpty(phpSessionId))
            {
                cookies.Add(new System.Uri(url.ToString()), new Cookie("PHPSESSID", phpSessionId));
            }

            using (var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }))
            using (var archive = File.OpenRead(archivePath))
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent(kpId), "kpId");
                content.Add(new StreamContent(archive), "file", Path.GetFileName(archivePath));

                Log.Information("Uploading {Archive} to {Url}", archivePath, url.ToString());
                var response = client.Send(new HttpRequestMessage(HttpMethod.Post, url.ToString()) { Content = content });
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
