/*
 * Runs the shared space-creation routine on the active document with contour-based creation,
 * blocking until it finishes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;

namespace ZalroZa.Interface.Commands.Architecture
{
    [Transaction(TransactionMode.Manual)]
    public class CreateSpacesByContours : ZalroZaExternalCommandBase
    {
        protected override Result ExecuteCore(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            CloudDocument cloudDoc = new CloudDocument(commandData.Application.ActiveUIDocument.Document);

            // Wait blocks the command until creation completes, so failures surface as an
            // AggregateException before Succeeded is returned.
            SpaceCreator.CreateSpaces(cloudDoc, CreationType.BY_CONTOURS).Wait();

            return Result.Succeeded;
        }
    }
}
