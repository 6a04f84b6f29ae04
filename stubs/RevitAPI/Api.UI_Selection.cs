// Stand-in for the Revit UI selection API (the host program, which is not to be had here):
// nobody picks here, so each pick ends as when the user presses Esc.
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.UI.Selection
{
    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    public enum ObjectType
    {
        Nothing,
        Element,
        PointOnElement,
        Edge,
        Face,
        LinkedElement
    }

    public enum ObjectSnapTypes
    {
        None = 0
    }

    public class Selection
    {
        public Reference PickObject(ObjectType objectType) => throw new OperationCanceledException();

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => throw new OperationCanceledException();

        public IList<Reference> PickObjects(ObjectType objectType) => throw new OperationCanceledException();

        public XYZ PickPoint(ObjectSnapTypes snapSettings) => throw new OperationCanceledException();
    }
}
