/*
 * Wraps every derived command's ExecuteCore. Runtime settings are initialized on first use,
 * ExecuteCore is timed and logged, and any non-empty ExecutionReport left by the subclass is shown
 * afterwards in an info window. OperationCanceledException maps to Cancelled, and any other
 * exception goes to HandleException.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Serilog;
using System;
using System.Diagnostics;
using ZalroZa.Interface.Forms.ViewModels;
using ZalroZa.Library.Errors;
using ZalroZa.Settings;

namespace ZalroZa.Interface.Commands
{
    
    public abstract class ZalroZaExternalCommandBase : IExternalCommand
    {
        /// <summary>
        /// Subclasses fill this during ExecuteCore; when it is empty, no report window appears.
        /// </summary>
        protected string ExecutionReport = string.Empty;

        protected abstract Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements);

        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                OnBeforeExecute(commandData, ref message, elements);
				// Timing covers only ExecuteCore; if it throws, nothing is logged.
				var stopwatch = new Stopwatch();
				stopwatch.Start();
				Result result = ExecuteCore(commandData, ref message, elements);
				stopwatch.Stop();
				Log.Logger.Debug("Command {CommandName} executed in {ElapsedMilliseconds}ms", this.GetType().Name, stopwatch.ElapsedMilliseconds);

				if (!string.IsNullOrEmpty(ExecutionReport)) { MessageWindow.Info("TC", ExecutionReport, "");  }
				return result;
            } 
            catch (OperationCanceledException) { return Result.Cancelled; }
            catch (Exception ex) { return HandleException(ex, ref message); }
        }

        protected virtual void OnBeforeExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (!RuntimeSettings.IsInitialized)
            {
                RuntimeSettings.Initialize(commandData.Application);
            }
        }

        /// <summary>
        /// Overrides can report failures differently; the default puts the exception message into
        /// Revit's message argument so Revit can show it with the failure.
        /// </summary>
        protected virtual Result HandleException(Exception ex, ref string message)
        {
            message = ex.Message;
            return Result.Failed;
        }
    }
}
