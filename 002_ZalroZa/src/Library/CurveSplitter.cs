/*
 * Breaks a Revit curve into straight CloudSegment chords by walking its tessellated points and
 * closing a chord once a point lies at least the given distance from the current start.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Utils;

namespace ZalroZa.Library
{
	class CurveSplitter
    {
        public static List<CloudSegment> Split(Curve curve, double distance)
        {
            var result = new List<CloudSegment>();
            var tessellated = curve.Tessellate();
            var start= tessellated.First();
            foreach(var point in tessellated)
            {
                if (start.IsAlmostEqualTo(point)) { continue; }
                // Nearer points are skipped, so every chord made in this loop is at least distance
                // long.
                if(start.DistanceTo(point) < distance) { continue; }
                result.Add(new CloudSegment( new Vector(start), new Vector(point)));
                start= point;
            }
            Vector lastPointOfCurve = new Vector(tessellated.Last());
            if (result.Count > 0)
            {
                // If the last chord stops short of the curve's end, a shorter closing segment
                // covers the gap.
                if (!result.Last().EndPoint.IsAlmostEqualTo(lastPointOfCurve))
                {
                    result.Add(new CloudSegment(result.Last().EndPoint, lastPointOfCurve));
                }
            }
            else if(!tessellated.First().IsAlmostEqualTo(tessellated.Last()))
            {
                // No point was far enough from the first, so the whole curve becomes one chord,
                // unless its first and last points coincide.
                result.Add(new CloudSegment(new Vector(tessellated.First()), new Vector(tessellated.Last())));
            }
            if (result.Count == 0)
            {
                // This is reached when every tessellated point coincides with the first.
                throw new Exception("Разбиение кривой не дало результата.");
            } 
            return result;
        }

    }
}
