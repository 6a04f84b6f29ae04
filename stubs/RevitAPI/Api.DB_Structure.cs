// Stand-in for the Revit API (the host program, which is not to be had here): the structural
// namespace, which the add-in's project commands import.
namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// What kind of structural element a family instance is placed as.
    /// </summary>
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5
    }
}
