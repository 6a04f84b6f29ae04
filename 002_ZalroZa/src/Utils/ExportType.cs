/*
 * Export formats; IFC is the only member.
 */
using ZalroZa.Library;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Resources;

namespace ZalroZa.Utils
{
    public enum ExportType
    {
        IFC,
    }
}
