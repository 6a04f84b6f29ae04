/*
 * Holds a wall type's name, kind, thickness, optional U-value and unique id. These are filled
 * either from a Revit WallType or from values passed in directly, and are written out as a JSON
 * object.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.Architecture
{
    class CloudWallMaterial : IJsonObject
    {
        public readonly string Name;
        public readonly double? UValue;
        public readonly double Thickness;
        public readonly string Kind;
        public readonly string Guid;

        public CloudWallMaterial(WallType wallType)
        {
            Name = wallType.Name;
            Kind = "Wall";
            Thickness = wallType.Width;
            // If the wall type has no thermal properties, UValue stays null and is written as a
            // JSON null.
            if(wallType.ThermalProperties != null)
                UValue = wallType.ThermalProperties.HeatTransferCoefficient;
            Guid = wallType.UniqueId;
        }

        public CloudWallMaterial(string name, double? uValue, double thickness, string kind, string guid)
        {
            Name = name;
            UValue = uValue;
            Thickness = thickness;
            Kind = kind;
            Guid = guid;
        }

        public JObject ToJsonObject()
        {
            return new JObject
            {
                { "name", Name },
                { "guid", Guid },
                { "uValue", UValue },
                { "thickness", Thickness / 3.281 },
                { "kind", Kind },
            };
        }
    }
}
