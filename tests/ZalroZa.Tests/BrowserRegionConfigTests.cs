/*
 * Pins two behaviours of the browser helper that run without a window. RegionConfig turns its one
 * word into a PluginRegion: EU in any case and with padding gives EU, every other word tried gives
 * RU, and null throws. DownloadHandler and MenuHandler are driven through hand-made fakes of the
 * CefSharp callback and menu model. The fakes record what the handlers call on them, and the test
 * reads those records back after each call.
 */
using System;
using Xunit;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// The helper's region rule: the add-in passes "RU" or "EU" as the third argument.
    /// </summary>
    public class BrowserRegionConfigTests
    {
        [Theory]
        [InlineData("EU")]
        [InlineData(" eu ")]
        public void OnlyEuInAnyCaseGivesEu(string word)
        {
            // " eu " passing shows the word is trimmed and compared without regard to case.
            Assert.Equal(PluginRegion.EU, new RegionConfig(word).Region);
        }

        [Theory]
        [InlineData("RU")]
        [InlineData("")]
        [InlineData("EUR")]
        public void AnyOtherWordGivesRu(string word)
        {
            // The empty word and "EUR" show that only a whole EU word selects EU; anything else
            // falls to RU.
            Assert.Equal(PluginRegion.RU, new RegionConfig(word).Region);
        }

        [Fact]
        public void NullThrows()
        {
            // Null is not mapped to RU: the constructor throws NullReferenceException, and this
            // test pins that.
            Assert.Throws<NullReferenceException>(() => new RegionConfig(null));
        }
    }
}

namespace ZalroZa.Tests
{
    using CefSharp;

    /// <summary>
    /// The helper's page handlers, which run without the window: downloads go on through the
    /// browser's Save-As dialog under the suggested name, and the page gets no context menu.
    /// </summary>
    public class BrowserHandlersTests
    {
        /// <summary>
        /// Keeps the arguments the handler passes to Continue and whether it disposed the callback,
        /// so both can be checked after the call.
        /// </summary>
        private class Callback : IBeforeDownloadCallback
        {
            public string Path;
            public bool? ShowDialog;

            public bool IsDisposed { get; private set; }

            public void Continue(string downloadPath, bool showDialog)
            {
                Path = downloadPath;
                ShowDialog = showDialog;
            }

            /// <summary>
            /// Dispose only sets the flag, which is what the handler's disposed check reads.
            /// </summary>
            public void Dispose() => IsDisposed = true;
        }

        private class MenuModel : IMenuModel
        {
            public bool Cleared;

            public bool Clear() => Cleared = true;
        }

        [Fact]
        public void DownloadsContinueWithTheSuggestedNameAndTheContextMenuIsEmptied()
        {
            var handler = new DownloadHandler();
            DownloadItem seen = null;
            handler.OnBeforeDownloadFired += (sender, item) => seen = item;
            var item = new DownloadItem { IsValid = true, SuggestedFileName = "report.pdf", Url = "http://localhost/report.pdf" };
            var callback = new Callback();

            Assert.True(handler.CanDownload(null, null, item.Url, "GET"));
            Assert.True(handler.OnBeforeDownload(null, null, item, callback));
            Assert.Same(item, seen);
            // The callback is continued with the bare suggested name and showDialog true, then
            // disposed by the handler.
            Assert.Equal(("report.pdf", true, true), (callback.Path, callback.ShowDialog.Value, callback.IsDisposed));

            var disposed = new Callback();
            disposed.Dispose();
            // A callback that is already disposed is never continued, so Path stays null, yet the
            // handler still reports the download as handled.
            Assert.True(handler.OnBeforeDownload(null, null, item, disposed));
            Assert.Null(disposed.Path);

            var model = new MenuModel();
            new MenuHandler().OnBeforeContextMenu(null, null, null, null, model);
            Assert.True(model.Cleared);
        }
    }
}
