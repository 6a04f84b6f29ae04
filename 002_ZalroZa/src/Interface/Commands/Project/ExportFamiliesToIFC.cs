using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ZalroZa.DB;
using ZalroZa.Forms;
using ZalroZa.Library.Errors;
using SET = ZalroZa.Settings;
using TD = ZalroZa.Library.Errors.TaskDialogs.MessageBoxFactory;
using ZalroZa.Interface.Utils.Bim;

namespace ZalroZa.Interface.Commands.Project
{
    [TransactionAttribute(TransactionMode.Manual)]
    class ExportFamiliesToIFC : IExternalCommand
    {
        /// <summary>
        /// Returns success without exporting anything.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
