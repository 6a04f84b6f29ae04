using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using ZalroZa.DataModels;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Library
{
    /// <summary>
    /// Класс AABB - Axis Aligned Bounding Box - "Ограничивающий объем, выравненный по осям"
    /// </summary>
    class BoundingBox : IJsonObject
    {
        public readonly Vector Min;
        public readonly Vector Max;

        /// <summary>
        /// Midpoint of the box; for Min (0,0,0) and Max (2,4,6) this gives (1,2,3).
        /// </summary>
        public Vector CenterPoint => (Min + Max) / 2f;

        /// <summary>
        /// Constructs bounding box from list of points
        /// </summary>
        /// <param name="points"></param>
        public BoundingBox(List<Vector> points)
        {
            // Seeded with opposite infinities so the first point sets every bound. With an empty
            // list they stay put, leaving Min at +infinity and Max at -infinity.
            var maxX = double.NegativeInfinity;
            var minX = double.PositiveInfinity;
            var maxY = double.NegativeInfinity;
            var minY = double.PositiveInfinity;
            var maxZ = double.NegativeInfinity;
            var minZ = double.PositiveInfinity;

            foreach (var v in points)
            {
                maxX = Math.Max(maxX, v.X);
                minX = Math.Min(minX, v.X);
                maxY = Math.Max(maxY, v.Y);
                minY = Math.Min(minY, v.Y);
                maxZ = Math.Max(maxZ, v.Z);
                minZ = Math.Min(minZ, v.Z);
            }
            Min = new Vector(minX, minY, minZ);
            Max = new Vector(maxX, maxY, maxZ);
        }

        /// <summary>
        /// Constructs bounding box from two points - min and max
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public BoundingBox(Vector min, Vector max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Copies the DTO coordinates into new vectors, so the box does not share the DTO's min and
        /// max objects.
        /// </summary>
        public BoundingBox(BoundingBoxDto dto)
        {
            Min = new Vector(dto.Min.X, dto.Min.Y, dto.Min.Z);
            Max = new Vector(dto.Max.X, dto.Max.Y, dto.Max.Z);
        }

        /// <summary>
        /// Serialized as two keys, "min" and "max", each holding the vector's own JSON form.
        /// </summary>
        public JObject ToJsonObject()
        {
            var jObj = new JObject
            {
                { "min", Min.ToJsonObject() },
                { "max", Max.ToJsonObject() }
            };
            return jObj;
        }
    }
}
