// Stand-in for the Revit UI selection API (the host program, which is not to be had here):
// nobody picks here, so each pick comes back empty.
using System.Collections.Generic;
using Autodesk.Revit.DB;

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
        public Reference PickObject(ObjectType objectType) => null;

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => null;

        public IList<Reference> PickObjects(ObjectType objectType) => new List<Reference>();

        public XYZ PickPoint(ObjectSnapTypes snapSettings) => null;
    }
}
