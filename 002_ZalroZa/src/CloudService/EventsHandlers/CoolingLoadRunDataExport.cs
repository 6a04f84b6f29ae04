/*
 * Handles the cooling-load results event. It closes the browser and, for the EU region, imports
 * the results from the event data into the Revit application. It then reopens the project window
 * for the event's project id. Any exception from the import or the reopening goes to the shared
 * error handler, so a failed import leaves the window closed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using Serilog;
using Serilog.Events;
using ZalroZa.Building.Architecture;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.DB;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Library.Revit;
using ZalroZa.Resources;
using ZalroZa.Settings;
using ZalroZa.Building.Architecture;
using ZalroZa.Building;
using Document = Autodesk.Revit.DB.Document;
using System.Net.Http;
using Microsoft.VisualBasic;
using FileStream = System.IO.FileStream;
using ZalroZa.Building;
using Autodesk.Revit.UI.Selection;
using ZalroZa.Building.EnergyAnalysis;

namespace ZalroZa.CloudService.EventsHandlers
{
    internal class CoolingLoadRunDataExport : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
            try
            {
                // Results are imported only for the EU region; other regions just reopen the
                // project window.
                if (RuntimeSettings.RegionConfig.Region == PluginRegion.EU)
                {
                    // The results are passed through ToString, so whatever object the event
                    // carries reaches the import as text.
                    CoolingLoadResult.Import(RuntimeSettings.Current.UIApp, data["results"].ToString());
                }

                ProjectWindowOpener.Open((string)data["kpId"]);
            } catch (Exception ex)
            {
                ErrorHandler.Instance.Handle(ex);
            }
           
        }
    }
}
