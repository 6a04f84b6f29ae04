using ZalroZa.Library;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Resources;
using Vertex = Autodesk.Revit.DB.XYZ;

namespace ZalroZa.Utils
{
    /// <summary>
    /// Model export formats.
    /// </summary>
    public enum ExportType
    {
        IFC,
    }
}
