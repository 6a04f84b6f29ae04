// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// These energy-analysis types compute nothing: Create gives null, the space, surface and
    /// opening lists come back empty, polyloops are null and ComputeArea gives 0, where Revit
    /// builds and measures the analytical model.
    /// </summary>
    public class EnergyAnalysisDetailModel : Element
    {
        public static EnergyAnalysisDetailModel Create(Document document, EnergyAnalysisDetailModelOptions energyAnalysisDetailModelOptions) => default;

        public IList<EnergyAnalysisSpace> GetAnalyticalSpaces() => new List<EnergyAnalysisSpace>();
    }

    public class EnergyAnalysisDetailModelOptions
    {
        public EnergyAnalysisDetailModelOptions()
        {
        }

        public EnergyModelType EnergyModelType { get; set; }

        public bool SimplifyCurtainSystems { get; set; }

        public EnergyAnalysisDetailModelTier Tier { get; set; }
    }

    public enum EnergyAnalysisDetailModelTier
    {
        Final = 0,
    }

    public class EnergyAnalysisOpening : Element
    {
        public string CADLinkUniqueId { get; set; }

        public string CADObjectUniqueId { get; set; }

        public double Height { get; set; }

        public EnergyAnalysisOpeningType OpeningType { get; set; }

        public string OriginatingElementDescription { get; set; }

        public Polyloop GetPolyloop() => default;
    }

    public enum EnergyAnalysisOpeningType
    {
        Door = 0,
        Skylight = 1,
        Window = 2,
    }

    public class EnergyAnalysisSpace : Element
    {
        public string CADObjectUniqueId { get; set; }

        public IList<EnergyAnalysisSurface> GetAnalyticalSurfaces() => new List<EnergyAnalysisSurface>();
    }

    public class EnergyAnalysisSurface : Element
    {
        public double Azimuth { get; set; }

        public string CADLinkUniqueId { get; set; }

        public string CADObjectUniqueId { get; set; }

        public double Height { get; set; }

        public XYZ Normal { get; set; }

        public string OriginatingElementDescription { get; set; }

        public gbXMLSurfaceType Type { get; set; }

        public IList<EnergyAnalysisOpening> GetAnalyticalOpenings() => new List<EnergyAnalysisOpening>();

        public Polyloop GetPolyloop() => default;
    }

    public enum EnergyModelType
    {
        SpatialElement = 0,
    }

    public enum gbXMLSurfaceType
    {
        Air = 0,
        Ceiling = 1,
        ExteriorWall = 2,
        FreestandingColumn = 3,
        InteriorFloor = 4,
        InteriorWall = 5,
        RaisedFloor = 6,
        Roof = 7,
        Shade = 8,
        SlabOnGrade = 9,
        UndergroundCeiling = 10,
        UndergroundSlab = 11,
        UndergroundWall = 12,
    }

    public class Polyloop
    {
        public XYZ Centroid { get; set; }

        public double ComputeArea() => 0;
    }
}
