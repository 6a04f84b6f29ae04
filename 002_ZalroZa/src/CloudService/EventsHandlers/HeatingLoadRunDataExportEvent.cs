/*
 * Closes the browser, writes the message's results into the active model, then opens the project
 * window for its kpId; any exception ends up with the shared error handler instead of escaping
 * Handle.
 */
using System;
using ZalroZa.Building.EnergyAnalysis;
using ZalroZa.Interface;
using ZalroZa.Library.Errors;
using ZalroZa.Settings;

namespace ZalroZa.CloudService.EventsHandlers
{
    /// <summary>
    /// Handles the heating-load message by importing the results into the active model.
    /// </summary>
    internal class HeatingLoadRunDataExportEvent : IEvent
    {
        public void Handle(dynamic data)
        {
            Browser.Instance.Close();
            try
            {
                HeatingLoadResult.Import(RuntimeSettings.Current.UIApp, data["results"].ToString());

                // Reached only when the import did not throw, so a failed import leaves the
                // project window unopened.
                ProjectWindowOpener.Open((string)data["kpId"]);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.Handle(ex);
            }
        }
    }
}
