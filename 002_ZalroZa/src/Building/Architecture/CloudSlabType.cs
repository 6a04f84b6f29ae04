/*
 * Wraps a host type and writes its UniqueId, its name, a U-value parameter and its total layer
 * thickness as JSON. A missing parameter or a zero thickness is written as null.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Building.Architecture
{
    class CloudSlabType : IJsonObject
    {
        private readonly HostObjAttributes _SlabType;

        public HostObjAttributes SlabType => _SlabType;

        public CloudSlabType(HostObjAttributes type)
        {
            _SlabType = type;
        }

        /// <summary>
        /// Sums all compound layer widths; for example, widths 0.5 and 0.15 give 0.65. No
        /// structure, or a zero sum, gives null, which stays null after the division in
        /// ToJsonObject.
        /// </summary>
        private double? Thickness
        {
            get
            {
                double thickness = 0;
                if (_SlabType.GetCompoundStructure() != null)
                    thickness += _SlabType.GetCompoundStructure().GetLayers().Sum(layer => layer.Width);

                if (thickness != 0) return thickness;

                return null;
            }
        }

        public JObject ToJsonObject()
        {
            var jObject = new JObject
            {
                {"guid", _SlabType.UniqueId},
                {"name",  SlabType.Name},
            };

            var uValue = SlabType.get_Parameter((BuiltInParameter)(-1005430))?.AsDouble();
            jObject.Add("uValue", uValue);
            
            jObject.Add("thickness", Thickness / 3.281);

            return jObject;
        }
    }
}
