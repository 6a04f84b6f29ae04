/*
 * JSON data object with optional level and fill region ids and a bounding box; keys are the
 * property names.
 */
using Newtonsoft.Json;

namespace ZalroZa.DataModels
{
    public class ModelCollectorSettingsDto
    {
        [JsonConstructor]
        public ModelCollectorSettingsDto() { }

        public int? FillRegionId { get; set; }

        public int? TopLevelId { get; set; }

        public int? BottomLevelId { get; set; }

        public BoundingBoxDto BoundingBox { get; set; }
    }
}
