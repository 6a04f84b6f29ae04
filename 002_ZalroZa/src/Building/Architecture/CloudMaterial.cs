/*
 * Holds the values of one material layer as read-only fields and writes them out as a JSON object
 * for any IJsonObject consumer.
 */
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.Architecture
{
    internal class CloudMaterial : IJsonObject
    {
        public readonly string Name;
        public readonly double UValue;
        public readonly double Thickness;
        public readonly int? Color;
        public readonly int? Transparency;

        public CloudMaterial(string name, double uValue, double thickness, int? color, int? transparency)
        {
            Name = name;
            UValue = uValue;
            Thickness = thickness;
            Color = color;
            Transparency = transparency;
        }

        public JObject ToJsonObject()
        {
            // Every field is written as given except Thickness, which is divided by 3.281; a null
            // Color or Transparency becomes a JSON null value.
            return new JObject()
            {
                { "name", Name },
                { "uValue", UValue},
                { "thickness", Thickness / 3.281},
                { "color", Color },
                { "transparency", Transparency }
            };
        }
    }
}
