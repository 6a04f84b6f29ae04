// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public double BaseOffset { get; set; }

        public double LimitOffset { get; set; }

        public Level UpperLimit { get; set; }

        public double Volume { get; set; }

        protected override double TopElevation => (UpperLimit ?? Level)?.Elevation + LimitOffset ?? 0;
    }
}
