/*
 * Tests the link with the browser helper. Page messages go in through
 * Service.ServiceImplementation and wait until the test raises Idling on the
 * UIControlledApplication. The answers then go out to RecordingClient, which Connect picked up
 * from OperationContext. The constructor writes an executable script under the helper's file name,
 * so that launching the helper starts a process that stays alive. WithService sends the archive
 * uploads to a local HttpListener and always restores the shipped settings afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using CoreWCF;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalroZa.CloudService;
using ZalroZa.CoreWCFCommonLib.WCFInterfaces;
using ZalroZa.Interface;
using ZalroZa.Library.Revit;
using ZalroZa.Settings;

namespace ZalroZa.Tests
{
    /// <summary>
    /// The add-in's side of the link with the browser helper: page messages come in through the
    /// service, wait for Revit's Idling, and the answers go back to the connected helper. The
    /// helper itself is WPF, so a small script stands in for its process.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class PageEventsTests
    {
        /// <summary>
        /// Each callback is parsed, recorded and then handed to Answer, so a test can send a new
        /// page message from inside the handling of another one.
        /// </summary>
        private class RecordingClient : IClient
        {
            public List<JObject> Messages { get; } = new List<JObject>();

            /// <summary>What the page sends back when a message reaches it.</summary>
            public Action<JObject> Answer { get; set; } = message => { };

            public void SendCallbackMessage(string message)
            {
                Messages.Add(JObject.Parse(message));
                Answer(Messages.Last());
            }
        }

        private readonly RecordingClient _Client = new RecordingClient();
        private readonly UIControlledApplication _Revit = new UIControlledApplication();
        private readonly UIApplication _UIApp;
        private readonly Document _Document = new Document();

        public PageEventsTests()
        {
            var helper = Path.Combine(AddInTestEnvironment.OutputDirectory, "CoreWCFBrowser.exe");
            // The script sleeps for 20 seconds, so a helper launched during the test is still
            // running; without the execute bit set next, it could not be started.
            File.WriteAllText(helper, "#!/bin/sh\nexec sleep 20\n");
            File.SetUnixFileMode(helper, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            _UIApp = AddInTestEnvironment.Open(_Document);
            // Ties the settings to the controlled application whose Idling event the tests raise.
            RuntimeSettings.Initialize(_Revit);
            // Connect runs with this context in place, and every later answer lands in _Client.
            OperationContext.Current = new OperationContext(_Client);
            new Service.ServiceImplementation().Connect();
        }

        /// <summary>
        /// Wraps the event name and its data in the page's JSON shape; when no data is given, an
        /// empty object is sent.
        /// </summary>
        private static void Send(string eventName, JObject data = null) =>
            new Service.ServiceImplementation().SendMessage(new JObject { ["event"] = eventName, ["data"] = data ?? new JObject() }.ToString());

        [Fact]
        public void BrowserReadyNavigatesToThePendingProjectCardAndCloseShutsTheHelperDown()
        {
            ProjectWindowOpener.Open("42");
            // Opening asks a helper started earlier to shut down first.
            _Client.Messages.Clear();
            Send("EVT_BROWSER_IS_READY");
            // Nothing goes out when the message arrives; the handling waits for Idling.
            Assert.Empty(_Client.Messages);

            _Revit.RaiseIdling(_UIApp);

            var navigate = _Client.Messages.Single();
            Assert.Equal("EVT_NAVIGATE_BROWSER", (string)navigate["event"]);
            // The address is the service URL from the settings with model 42's card in the
            // fragment.
            Assert.Equal("http://localhost:8080/main#cardModel=kp&modelId=42&tableModel=kp", (string)navigate["data"]["URL"]);
            // The service endpoint is registered under the instance's GUID.
            Assert.Equal($"/{Service.Instance.GUID}", CoreWCF.Configuration.ServiceModelApplicationBuilderExtensions.Registered.Endpoints.Single().Address);

            Send("EVT_CLOSE_BROWSER");
            _Revit.RaiseIdling(_UIApp);
            Assert.Equal("EVT_SHUTDOWN", (string)_Client.Messages.Last()["event"]);
        }

        [Fact]
        public void UnknownEventsAreRefusedAndOnlyTheLastQueuedEventIsHandled()
        {
            Assert.Throws<ArgumentException>(() => Send("EVT_NOT_AN_EVENT"));
            // A name that isn't an event throws ArgumentException, while a known event with no
            // handler throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => Send("EVT_HEATING_LOAD_RUN_DATA_IMPORT"));

            Browser.Instance.Open("http://localhost:8080/page");
            _Client.Messages.Clear();
            Send("EVT_CLOSE_BROWSER");
            // Both messages are queued before a single Idling, and only the last one is handled,
            // so the answer is a navigation and not a shutdown.
            Send("EVT_BROWSER_IS_READY");
            _Revit.RaiseIdling(_UIApp);
            Assert.Equal("EVT_NAVIGATE_BROWSER", (string)_Client.Messages.Single()["event"]);

            Send("EVT_BROWSER_IS_READY");
            // The second ready message makes the next Idling throw.
            Assert.Throws<Exception>(() => _Revit.RaiseIdling(_UIApp));
        }

        [Fact]
        public void AMessageArrivingWhileAnEventIsHandledIsHandledOnTheNextIdling()
        {
            Browser.Instance.Open("http://localhost:8080/page");
            // The close message is sent while the navigation is still being handled, so it waits
            // for the second Idling raised below.
            _Client.Answer = message =>
            {
                if ((string)message["event"] == "EVT_NAVIGATE_BROWSER")
                    Send("EVT_CLOSE_BROWSER");
            };
            Send("EVT_BROWSER_IS_READY");

            _Revit.RaiseIdling(_UIApp);
            _Revit.RaiseIdling(_UIApp);

            Assert.Equal("EVT_SHUTDOWN", (string)_Client.Messages.Last()["event"]);
        }

        [Fact]
        public void HeatingLoadResultsAreWrittenIntoTheSpaces()
        {
            var space = _Document.Add(new Space());
            space.SetParameter(BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM, 0.0);
            TaskDialog.Shown.Clear();

            // Results are keyed by the space's UniqueId; the unmatched "gone" key is skipped
            // without a dialog because another key did match.
            Send("EVT_HEATING_LOAD_RUN_DATA_EXPORT", JObject.Parse($"{{ \"kpId\": \"42\", \"results\": {{ \"{space.UniqueId}\": {{ \"load\": 1500 }}, \"gone\": {{ \"load\": 10 }} }} }}"));
            _Revit.RaiseIdling(_UIApp);

            // The 1500 W load is stored in Revit's internal units.
            Assert.Equal(UnitUtils.ConvertToInternalUnits(1500, UnitTypeId.Watts), space.get_Parameter(BuiltInParameter.ROOM_DESIGN_HEATING_LOAD_PARAM).AsDouble());
            Assert.Empty(TaskDialog.Shown);

            Send("EVT_HEATING_LOAD_RUN_DATA_EXPORT", JObject.Parse("{ \"kpId\": \"42\", \"results\": { \"gone\": { \"load\": 10 } } }"));
            _Revit.RaiseIdling(_UIApp);
            // When no key matches any space, exactly one dialog is shown.
            Assert.Single(TaskDialog.Shown);
        }

        /// <summary>
        /// Points the settings at a listener on this machine, answering the first request with the
        /// status, and gives the archive to upload; the shipped settings are put back after.
        /// </summary>
        private async Task WithService(HttpStatusCode status, Func<string, Task<(HttpListenerRequest Request, string Body)>, Task> test)
        {
            // A random port between 20000 and 40000 makes a clash with another listener less
            // likely.
            var port = new Random().Next(20000, 40000);
            var settingsFile = Path.Combine(AddInTestEnvironment.OutputDirectory, "Files", "Settings.json");
            var shipped = File.ReadAllText(settingsFile);
            var archive = Path.Combine(Path.GetTempPath(), $"Architecture-{port}.zip");
            // The archive holds one empty entry, walls.json, whose name later appears in the
            // request body.
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                zip.CreateEntry("walls.json");
            }

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Answers only the first request, with the given status. The body is read as Latin1 so
            // that every byte of the zip maps to a single character.
            var served = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var body = new StreamReader(context.Request.InputStream, Encoding.Latin1).ReadToEnd();
                context.Response.StatusCode = (int)status;
                context.Response.Close();
                return (context.Request, body);
            });
            try
            {
                // The settings are pointed at the listener and reloaded, so the exporter sends its
                // request there.
                File.WriteAllText(settingsFile, $"{{ \"region\": \"RU\", \"serviceUrl\": \"http://127.0.0.1:{port}/\" }}");
                AddInTestEnvironment.Open(_Document);
                await test(archive, served);
            }
            finally
            {
                File.WriteAllText(settingsFile, shipped);
                File.Delete(archive);
                AddInTestEnvironment.Open(_Document);
            }
        }

        [Fact]
        public Task ArchitectureArchiveHasBeenUploadedToTheServiceOfTheSettingsWhenTheCallReturns() =>
            WithService(HttpStatusCode.OK, async (archive, served) =>
            {
                var upload = DataExporter.ExportArchitectureData(archive, "42", "session-1");
                // The returned task is already complete when the call returns, so the upload is
                // finished by then.
                Assert.True(upload.IsCompletedSuccessfully);

                var (request, body) = await served;
                Assert.Equal("POST", request.HttpMethod);
                Assert.Equal("/kp/42/architecture", request.Url.AbsolutePath);
                // The session goes to the service as the PHPSESSID cookie.
                Assert.Equal("session-1", request.Cookies["PHPSESSID"]?.Value);
                Assert.Contains(Path.GetFileName(archive), body);
                // A zip stores its entry names as plain bytes, so the entry name can be found in
                // the Latin1 text.
                Assert.Contains("walls.json", body);
            });

        [Fact]
        public Task RefusedUploadsAndMissingArchivesThrowToTheirCallers() =>
            WithService(HttpStatusCode.InternalServerError, async (archive, served) =>
            {
                // A missing archive throws FileNotFoundException; the 500 answer then surfaces as
                // HttpRequestException, and the listener records the model path.
                Assert.Throws<FileNotFoundException>(() => DataExporter.ExportModelData(archive + ".missing", "42"));
                Assert.Throws<HttpRequestException>(() => DataExporter.ExportModelData(archive, "42"));
                Assert.Equal("/kp/42/model", (await served).Request.Url.AbsolutePath);
            });
    }
}
