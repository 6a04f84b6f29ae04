/*
 * Registers a Revit external command with manual transactions that reports success at once,
 * reading and changing nothing in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ZalroZa.DB;
using ZalroZa.Library.Errors;
using SET = ZalroZa.Settings;

namespace ZalroZa.Interface.Commands.Project
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ExportFamiliesToIFC : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
