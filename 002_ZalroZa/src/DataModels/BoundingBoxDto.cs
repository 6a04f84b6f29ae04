/*
 * JSON data object holding the Min and Max corners of a box as Vector3 values.
 */
using System.Numerics;
using Newtonsoft.Json;

namespace ZalroZa.DataModels
{
    public class BoundingBoxDto
    {
        [JsonConstructor]
        public BoundingBoxDto() { }

        public Vector3 Min { get; set; }

        public Vector3 Max { get; set; }
    }
}
