/*
 * Binds the plugin's parameters to their categories in the project and shows a progress bar while
 * binding runs. It then shows an info message. If binding fails, the progress bar is stopped and
 * base handling takes over.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using ZalroZa.Interface.Forms;
using ZalroZa.Parameters;
using ZalroZa.Resources;

namespace ZalroZa.Interface.Commands.Project
{
    [Transaction(TransactionMode.Manual)]
    public class AttachParameters : ZalroZaExternalCommandBase
    {
        protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The progress bar stays open while BindParameters runs and is stopped before the
            // confirmation window appears.
            ProgressBar.Instance.Start(Messages.AttachingParametersToProject);
            ParametersToCategoriesBinding.BindParameters();
            ProgressBar.Instance.Stop();
            MessageWindow.Info(Messages.ParametersHasBeenBindedTitle, Messages.ParametersHasBeenBindedMessage, "");
            return Result.Succeeded;
        }
        /// <summary>
        /// Stops the bar that ExecuteCore started, so a failed binding does not leave it open, and
        /// then defers to base handling.
        /// </summary>
        protected override Result HandleException(Exception ex, ref string message)
        {
            ProgressBar.Instance.Stop();
            return base.HandleException(ex, ref message);
        }
    }
}
