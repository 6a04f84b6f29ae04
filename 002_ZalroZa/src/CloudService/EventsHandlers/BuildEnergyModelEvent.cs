/*
 * Collects architecture data from the active Revit document and writes each top-level entry of its
 * JSON form to a temporary folder as a separate file. It zips that folder and uploads the archive
 * with the project id and session id from the event data, then deletes the temporary files. Handle
 * closes the browser, blocks on that work, and turns any failure into a debug log and a warning
 * window. After success or a handled failure, it reopens the project window for the same project
 * id.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using ZalroZa.Building;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Library.Revit;
using ZalroZa.Resources;
using ZalroZa.Settings;
using Autodesk.Revit.UI;

namespace ZalroZa.CloudService.EventsHandlers
{
    internal class BuildEnergyModelEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
            try
            {
                // Wait rethrows a failure wrapped in an AggregateException, so the catch below
                // finds the real cause in InnerException.
                CollectData(data).Wait();
                ProgressBar.Instance.Stop();
            }
            catch (Exception e)
            {
                var innerException = e.InnerException;
                var iStackTrace = innerException == null ? String.Empty : innerException.StackTrace;
                var iMessage = innerException == null ? String.Empty : innerException.Message;

                Log.Logger.Debug("Exception occured  {InnerMessage}\n{Message}, stack trace: {InnerStack}\n{Stack}", iMessage, e.Message, iStackTrace, e.StackTrace);
                if (ProgressBar.Instance != null)
                    ProgressBar.Instance.Stop();

                // Only an ApplicationException from inside the collection gets the short error
                // text. The plain Exceptions thrown by CollectData fall to the else branch, which
                // shows the stack traces.
                if (e.InnerException != null && e.InnerException is ApplicationException) 
                {
                    WarningWindow.OpenWarningWindow("Error", $"Error: {iMessage}\n{e.Message}", e, WarningMode.DEFAULT_ERROR);
                }
                else
                {
                    WarningWindow.OpenWarningWindow("UnknownError", $"Exception occured  {iMessage}\n{e.Message}, stack trace: {iStackTrace}\n{e.StackTrace}", e, WarningMode.DEFAULT_ERROR);
                }
            }

            // Reached after both success and a handled failure, so the project window reopens
            // either way.
            ProjectWindowOpener.Open((string)data["kpId"]);
        }

        /// <summary>
        /// The steps run in order: collect, write, zip, upload, clean up. Each file-system failure
        /// is replaced by one generic permission message that drops the original exception.
        /// </summary>
        private async Task CollectData(dynamic data)
        {
            // Both readers use the active UI document, so a project must be open when this runs.
            var cloudDocument = new CloudDocument(RuntimeSettings.Current.UIApp.ActiveUIDocument.Document);
            var arcSettings = new CloudArchitectureSettings(RuntimeSettings.Current.UIApp.ActiveUIDocument.Document);

            ProgressBar.Instance.Start(Messages.EnergyAnalysisRunDataCollection);

            var arcData = await CloudArchitectureBuilder.BuildArchitecture(cloudDocument, arcSettings);

            // 2. Save architecture data to the temporary folder

            ProgressBar.Instance.SetText(Messages.CollectStep12);
            var pathToArchitecture = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Files/Tmp/Architecture/");
            var pathArchitectureData = "";

            try
            {
                pathArchitectureData = Path.Combine(pathToArchitecture, "CreationData");

                // Existing files are kept. WriteAllText below overwrites files with the same name.
                if (!Directory.Exists(pathArchitectureData))
                    Directory.CreateDirectory(pathArchitectureData);
            }
            catch
            {
                throw new Exception("Couldn't operate with temporary folder. Please provide writing permissions to the plugin folder.");
            }

            var architecturePayload = arcData.ToJsonObject();

            try
            {
                // Each key becomes its own file. For example, a key named rooms is written to
                // rooms.json inside CreationData.
                foreach (var line in architecturePayload)
                {
                    var lineName = line.Key;
                    File.WriteAllText(Path.Combine(pathArchitectureData, $"{lineName}.json"), line.Value.ToString());
                }
            }
            catch
            {
                throw new Exception("Couldn't operate with temporary folder. Please provide writing permissions to the plugin folder.");
            }

            // The archive sits beside the Architecture folder rather than inside it, so the
            // recursive folder delete during cleanup leaves it behind. That is why it gets its own
            // delete.
            var arcArchivePath = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Files/Tmp/Architecture.zip");

            try
            {
                // ZipFile.CreateFromDirectory fails when the target file already exists, so an
                // archive left by an earlier run is removed first.
                if (File.Exists(arcArchivePath))
                    File.Delete(arcArchivePath);
                // With includeBaseDirectory false, the JSON files sit at the archive root.
                ZipFile.CreateFromDirectory(pathArchitectureData, arcArchivePath, CompressionLevel.Fastest, includeBaseDirectory: false);
            }
            catch
            {
                throw new Exception("Couldn't operate with temporary folder. Please provide writing permissions to the plugin folder.");
            }


            // 3. Export the archive to the cloud

            ProgressBar.Instance.SetText(Messages.CollectStep13);
            try
            {
                await DataExporter.ExportArchitectureData(arcArchivePath, (string)data["kpId"], (string)data["PHPSESSID"]);
            }
            catch (OperationCanceledException oe)
            {
                // Cancellation is passed to the error handler and not rethrown, so cleanup still
                // runs and Handle treats the run as successful.
                ErrorHandler.Instance.Handle(oe);
            }
            catch (Exception e)
            {
                throw new Exception("Couldn't export architecture data to the server. Reason " + e.Message);
            }

            try
            {
                if (Directory.Exists(pathToArchitecture))
                    Directory.Delete(pathToArchitecture, true);

                if (File.Exists(arcArchivePath))
                    File.Delete(arcArchivePath);
            }
            catch
            {
                throw new Exception("Couldn't operate with temporary folder. Please provide writing permissions to the plugin folder.");
            }
        }

        /// <summary>
        /// Switches the document's active view and ignores any exception the assignment raises.
        /// </summary>
        private void EnableDefaultView(View activeView, UIDocument uiDocument)
        {
            try
            {
                uiDocument.ActiveView = activeView;
            }
            catch { }
        }
    }
}
