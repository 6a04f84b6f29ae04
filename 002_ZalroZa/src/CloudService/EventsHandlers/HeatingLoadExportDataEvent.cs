/*
 * Handles the heating-load export event. It closes the browser, uploads the architecture archive
 * from the plugin's temporary folder for the event's project id, and then reopens the project
 * window. Any failure stops the progress bar, logs the stack trace at debug level and goes to the
 * shared error handler. In that case the window is not reopened.
 */
using System;
using System.IO.Compression;
using System.IO;
using Serilog;
using ZalroZa.Building.Architecture;
using ZalroZa.Building;
using ZalroZa.DB;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Interface.Forms;
using Autodesk.Revit.DB;
using ZalroZa.Library.Revit;
using ZalroZa.Settings;
using ZalroZa.Library.Errors;
using ZalroZa.Resources;

namespace ZalroZa.CloudService.EventsHandlers
{
    internal class HeatingLoadExportDataEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
            try
            {
                ProgressBar.Instance.Start(Messages.HeatingLoadDataExport);

                // This archive is not created here; "Collect model" must already have written it.
                var zippedFile = Path.Combine(RuntimeSettings.GetExecutingDirectory(), "Files/Tmp/Architecture.zip");

                // Unlike the architecture upload in the energy-model handler, this call passes
                // only the project id and no session id.
                DataExporter.ExportModelData(zippedFile, (string)data["kpId"]);
                ProgressBar.Instance.Stop();
                ProjectWindowOpener.Open((string)data["kpId"]);
            }
            catch (Exception e)
            {
                Log.Logger.Debug($"Exception occured: {e.StackTrace}");
                ProgressBar.Instance.Stop();
                ErrorHandler.Instance.Handle(e);
            }
        }
    }
}
