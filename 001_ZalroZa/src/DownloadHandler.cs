/*
 * Handles CefSharp downloads: every request is allowed, and each new download is logged and then
 * saved through a Save As dialog prefilled with the suggested name. Progress updates are logged as
 * well. Both steps also raise an event carrying the DownloadItem so other code can follow them.
 */
using System;
using System.Diagnostics;
using Serilog;
using CefSharp;

namespace ZalroZa
{
    public class DownloadHandler : IDownloadHandler
    {
        public event EventHandler<DownloadItem> OnBeforeDownloadFired;

        public event EventHandler<DownloadItem> OnDownloadUpdatedFired;

        public bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            if (downloadItem.IsValid)
            {
                Log.Debug("== File information ========================");
                Log.Debug(" File URL: {0}", downloadItem.Url);
                Log.Debug(" Suggested FileName: {0}", downloadItem.SuggestedFileName);
                Log.Debug(" MimeType: {0}", downloadItem.MimeType);
                Log.Debug(" Content Disposition: {0}", downloadItem.ContentDisposition);
                Log.Debug(" Total Size: {0}", downloadItem.TotalBytes);
                Log.Debug("============================================");
            }
            else
            {
                Log.Debug("File is invalid.");
            }

            OnBeforeDownloadFired?.Invoke(this, downloadItem);

            if (!callback.IsDisposed)
            {
                // The callback is disposed right after Continue and is skipped if CefSharp has
                // already disposed it.
                using (callback)
                {
                    callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
                }
            }

            return true;
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // Subscribers are notified on every update, before and regardless of the IsValid
            // check.
            OnDownloadUpdatedFired?.Invoke(this, downloadItem);

            if (downloadItem.IsValid)
            {
                // Updates that report 0 percent are not logged.
                if (downloadItem.IsInProgress && downloadItem.PercentComplete != 0)
                {
                    Log.Debug("Current Download Speed: {0} bytes ({1}%)", downloadItem.CurrentSpeed, downloadItem.PercentComplete);
                }

                if (downloadItem.IsComplete)
                {
                    Log.Debug("The download has been finished !");
                }
            }
        }

        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, string url, string requestMethod)
        {
            return true;
        }
    }
}
