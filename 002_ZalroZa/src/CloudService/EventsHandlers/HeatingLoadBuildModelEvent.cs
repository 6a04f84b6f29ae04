/*
 * Handles the heating-load build-model event by only closing the shared browser. It collects no
 * data and, unlike the energy-model handler, does not reopen the project window.
 */
using System.IO.Compression;
using Newtonsoft.Json;
using Serilog;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.Interface;
using ZalroZa.Interface.Forms;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Errors;
using ZalroZa.Resources;
using ZalroZa.Settings;
using ZalroZa.Library.Revit;
using ZalroZa.Building;

namespace ZalroZa.CloudService.EventsHandlers
{
    internal class HeatingLoadBuildModelEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
        }
    }
}
