/*
 * Holds two segments, a list of further segments and a distance, and turns them into one JSON
 * object. Each segment is serialized with its own ToJsonObject, and the leftover segments become a
 * JSON array.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalroZa.Library.Interfaces;

namespace ZalroZa.Library
{
    class SegmentToSegmentProjectionResult : IJsonObject
    {
        public CloudSegment ProjectedSegment;
        public CloudSegment ResultingSegment;
        public double Distance;
        /// <summary>
        /// Starts as an empty list; the four-argument constructor replaces it with the caller's
        /// list reference.
        /// </summary>
        public List<CloudSegment> SegmentsLeft = new List<CloudSegment>();

        public SegmentToSegmentProjectionResult(CloudSegment projectedSegment,
                                                CloudSegment resultingSegment,
                                                List<CloudSegment> segmentsLeft,
                                                double distance)
        {
            ProjectedSegment = projectedSegment;
            ResultingSegment = resultingSegment;
            // Stores the caller's list itself, so later changes to that list show up here; a null
            // list makes ToJsonObject throw when it enumerates it.
            SegmentsLeft = segmentsLeft;
            Distance = distance;
        }
        /// <summary>
        /// Leaves both segments null, the list empty and Distance at 0; both segments must be set
        /// before ToJsonObject is called.
        /// </summary>
        public SegmentToSegmentProjectionResult()
        {

        }
        public JObject ToJsonObject()
        {
            var jSegmentToSegmentProjectionResult = new JObject();

            jSegmentToSegmentProjectionResult.Add("projectedSegment", ProjectedSegment.ToJsonObject());
            jSegmentToSegmentProjectionResult.Add("resultingSegment", ResultingSegment.ToJsonObject());

            // An empty SegmentsLeft still writes "segmentsLeft" as an empty array.
            var jSegmentsLeft = new JArray();

            foreach (var segment in SegmentsLeft)
            {
                jSegmentsLeft.Add(segment.ToJsonObject());
            }

            jSegmentToSegmentProjectionResult.Add("segmentsLeft", jSegmentsLeft);

            // Written as stored, with no unit conversion here.
            jSegmentToSegmentProjectionResult.Add("distance", Distance);

            return jSegmentToSegmentProjectionResult;
        }
    }
}
