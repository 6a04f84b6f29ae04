/*
 * Lets each subclass open a web page in the plugin's browser window. Execute stores the command
 * data, passes the service URL from runtime settings through the subclass's URL override and opens
 * the result. It implements IExternalCommand directly, so the settings initialization in
 * ZalroZaExternalCommandBase does not run. Failures are logged at debug level, handed to
 * ErrorHandler and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using Serilog;
using ZalroZa.Library.Errors;
using ZalroZa.Utils;
using CLOUD = ZalroZa.CloudService;
using SET = ZalroZa.Settings;

namespace ZalroZa.Interface.Commands
{
    [TransactionAttribute(TransactionMode.Manual)]
    public abstract class ServiceWindowCommand : IExternalCommand
    {
        /// <summary>
        /// Set before URL is called, so overrides can read the command data.
        /// </summary>
        protected ExternalCommandData _Revit;
        protected abstract URL URL(URL URL);

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            _Revit = revit;
            try
            {
                URL URL = this.URL(ZalroZa.Settings.RuntimeSettings.Current.ServiceURL);
                CLOUD.Browser.Instance.Open(URL, null);
            }
            catch (Exception ex)
            {
                Log.Debug(ex.Message + "\n" + ex.StackTrace);
                ErrorHandler.Instance.Handle(ex);
                return Result.Failed;
            }
            return Result.Succeeded;
        }
    }
}
