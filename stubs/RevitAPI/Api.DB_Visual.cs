// Stand-in for the Revit API (the host program, which is not to be had here): the rendering-asset
// namespace, which the add-in's "shadow" command imports; an asset keeps only its name.
namespace Autodesk.Revit.DB.Visual
{
    /// <summary>
    /// A rendering asset (the appearance of a material).
    /// </summary>
    public class Asset
    {
        public string Name { get; set; }
    }
}
