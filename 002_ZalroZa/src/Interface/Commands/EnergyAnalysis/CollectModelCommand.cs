/*
 * Collects the project for energy analysis and reports a success message. It blocks on the
 * asynchronous collection and then stops the progress bar. Failures are sorted by the inner
 * exception. Arithmetic errors are logged and passed to the error handler as known errors.
 * Cancellation is treated as success. Anything else is logged and shown in a warning window with
 * both messages and stack traces.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Serilog;
using System;
using ZalroZa.Interface.Forms;
using ZalroZa.Library.Errors;
using ZalroZa.Resources;
using WarningWindow = ZalroZa.Interface.Forms.WarningWindow;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
    [Transaction(TransactionMode.Manual)]
    public class CollectModelCommand : ZalroZaExternalCommandBase
    {
        protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Set before collection starts, so the report text is already in place when the
            // command succeeds.
            ExecutionReport = Messages.EnergyAnalysisModelIsCollected;
            
            // An exception inside the task comes out of Wait wrapped in an AggregateException,
            // which is why HandleException looks at InnerException.
            CollectModel.CollectProject(commandData).Wait();
                
            ProgressBar.Instance.Stop();
            return Result.Succeeded;
        }

        protected override Result HandleException(Exception ex, ref string message)
        {
            // Uses the null-conditional on ProgressBar.Instance because the failure may occur
            // before or after the bar exists.
            if (ex.InnerException is ArithmeticException)
            {
                Log.Logger.Debug("Exception occured, stack trace: " + ex.InnerException.StackTrace);
                ProgressBar.Instance?.Stop();
                ErrorHandler.Instance.Handle(new KnownErrorException(ex.InnerException.Message, ex.InnerException.StackTrace));
                return Result.Failed;
            }
            else
            if (ex.InnerException is OperationCanceledException)
            {
                ProgressBar.Instance?.Stop();
                return Result.Succeeded;
            }
            else
            {
                // The inner exception may be null, so its message and stack fall back to empty
                // strings before being combined with the outer ones.
                var message2 = ex.InnerException?.Message ?? string.Empty;
                var stack = ex.InnerException?.StackTrace ?? string.Empty;
                Log.Logger.Debug("Exception occured  {InnerMessage}\n{Message}, stack trace: {InnerStack}\n{Stack}", message2, ex.Message, stack, ex.StackTrace);
                ProgressBar.Instance?.Stop();
                WarningWindow.OpenWarningWindow("UnknownError", $"Exception occured  {message2}\n{ex.Message}, stack trace: {stack}\n{ex.StackTrace}", ex, WarningMode.DEFAULT_ERROR);
                return Result.Failed;
            }
        }
    }
}
