/*
 * Names four operations with default values 0 to 3: intersection, cut, union and XOR.
 */
using Autodesk.Revit.DB;

namespace ZalroZa.Library
{
    public enum OperationType {
        INTERSECTION,
        CUT,
        UNION,
        XOR,
    }
}
