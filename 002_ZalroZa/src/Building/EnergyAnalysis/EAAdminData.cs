using System;
using System.Collections.Generic;

namespace ZalroZa.Building.EnergyAnalysis
{
    /// <summary>
    /// Holder of analysis data created by a user or a Planner
    /// to be used in a building analysis.
    /// Units are m, sec
    /// </summary>
    internal class AnalysisData : ICloneable
    {
        /// <summary>
        /// The surface name.
        /// </summary>
        public string SurfaceName;
        /// <summary>
        /// The level id.
        /// </summary>
        public string LevelId;
        /// <summary>
        /// The level name.
        /// </summary>
        public string LevelName;
        /// <summary>
        /// The space id.
        /// </summary>
        public string SpaceId;
        /// <summary>
        /// The space name.
        /// </summary>
        public string SpaceName;
        /// <summary>
        /// The name of the document to which the surface belongs
        /// (empty string if the surface belongs to the same document).
        /// </summary>
        public string ElementDocumentName;
        /// <summary>
        /// The element id.
        /// </summary>
        public string ElementId;
        /// <summary>
        /// The element name.
        /// </summary>
        public string ElementName;
        /// <summary>
        /// The element type.
        /// </summary>
        public string ElementType; // can be Wall, Slab
        /// <summary>
        /// The area of the element.
        /// </summary>
        public double Area;
        /// <summary>
        /// The height of the center of the element.
        /// </summary>
        public double CenterHeight;
        /// <summary>
        /// The height of the element.
        /// </summary>
        public double Height;
        /// <summary>
        /// The horizontal orientation of the element with respect to north.
        /// </summary>
        public double Azimuth;
        /// <summary>
        /// True if the surface is horizontally oriented.
        /// </summary>
        public bool IsHorizontal;

        /// <summary>
        /// The surface type.
        /// </summary>
        public SplitArchitecture.AnalysisOtherSideTypes OtherSideType;
        /// <summary>
        /// The underground zone.
        /// </summary>
        private int _UndergroundZone;
        /// <summary>
        /// Assigning through the property in Clone re-applies the clamp, but that cannot change a
        /// value that was already in the range 1..4.
        /// </summary>
        public int UndergroundZone
        {
            get
            {
                return _UndergroundZone;
            }
            set
            {
                // The zone is clamped to the range 1..4 rather than rejected: 0 or a negative
                // value becomes 1 and 7 becomes 4. Because the backing field starts at 0 and is
                // only written through this setter, an object whose zone was never set reads 0, a
                // value the setter itself can never produce.
                if (value < 1)
                    _UndergroundZone = 1;
                else if (value > 4)
                    _UndergroundZone = 4;
                else
                    _UndergroundZone = value;
            }
        }

        /// <summary>
        /// Copies the object.
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // Member-wise copy: strings are immutable, so sharing them is harmless, and every
            // other field is a value type, so the clone holds no references back to this instance.
            // Any field added to the class must also be added here, or clones will silently lose
            // it.
            return new AnalysisData()
            {
                SurfaceName = SurfaceName,
                LevelId = LevelId,
                LevelName = LevelName,
                SpaceId = SpaceId,
                SpaceName = SpaceName,
                ElementDocumentName = ElementDocumentName,
                ElementId = ElementId,
                ElementName = ElementName,
                ElementType = ElementType,
                Area = Area,
                CenterHeight = CenterHeight,
                Height = Height,
                Azimuth = Azimuth,
                IsHorizontal = IsHorizontal,
                OtherSideType = OtherSideType,
                OtherSideName = OtherSideName,
                OtherSideSpaceId = OtherSideSpaceId,
                OtherSideSpaceLevelName = OtherSideSpaceLevelName,
                UndergroundZone = UndergroundZone
            };
        }

        /// <summary>
        /// These default to an empty string instead of null, so a surface with nothing recorded on
        /// its other side still reads as "" here and in clones.
        /// </summary>
        public string OtherSideName = "";
        public string OtherSideSpaceId = "";
        public string OtherSideSpaceLevelName = "";
    }
    // AnalysisData

    /// <summary>
    /// Holder of element type data created by a user or a Planner
    /// to be used in a building analysis.
    /// </summary>
    internal class AnalysisElementType
    {
        /// <summary>
        /// Constructor of the base data.
        /// </summary>
        /// <param name="documentName">The name of the document of the element type.</param>
        /// <param name="name">The name.</param>
        /// <param name="uniqueId">The unique id of the element type (UniqueId from Revit).</param>
        public AnalysisElementType(
            AnalysisElementTypes elementType,
            string documentName, string name,
            string uniqueLinkId, string uniqueId,
            double k, double Rinf)
        {
            // The parameters documentName, uniqueLinkId, k and Rinf are stored unchanged, with no
            // range or null checks.
            this.ElementType = elementType;
            DocumentName = documentName;
            Name = name;
            UniqueLinkId = uniqueLinkId;
            UniqueId = uniqueId;
            // The parameters have the same names as the fields, so the "this." qualifier is what
            // makes these lines assign the fields; without it each parameter would just be
            // assigned to itself.
            this.k = k;
            this.Rinf = Rinf;
        }

        /// <summary>
        /// The element type.
        /// </summary>
        public AnalysisElementTypes ElementType;
        /// <summary>
        /// The name of the document to which the surface belongs.
        /// </summary>
        public string DocumentName;
        /// <summary>
        /// The name of the surface.
        /// </summary>
        public string Name;
        /// <summary>
        /// The unique id of the Revit link in which the surface resides.
        /// </summary>
        public string UniqueLinkId;
        /// <summary>
        /// The unique id of the element type (UniqueId from Revit).
        /// </summary>
        public string UniqueId;
        /// <summary>
        /// The heat transfer coefficient of the element type.
        /// </summary>
        public double k = 1;
        /// <summary>
        /// Both values default to 1 at declaration, but the constructor always overwrites them with
        /// its arguments, so the defaults never survive construction through it.
        /// </summary>
        public double Rinf = 1;
    }
    // AnalysisElementType

    /// <summary>
    /// Holder of space data, defined by the rooms in Revit.
    /// </summary> 
    internal class AnalysisSpace
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="spatialElement">The Revit spatial element</param>
        public AnalysisSpace(Autodesk.Revit.DB.SpatialElement spatialElement)
        {
            // The Areas list starts empty and is filled by the code that builds the analysis; the
            // spatial element reference is kept as given.
            SpatialElement = spatialElement;
        }

        /// <summary>
        /// The spatial element.
        /// </summary>
        public Autodesk.Revit.DB.SpatialElement SpatialElement;
        /// <summary>
        /// The list of surfaces in the space.
        /// </summary>
        public List<AnalysisArea> Areas = new List<AnalysisArea>();
    }
    // AnalysisSpace

    /// <summary>
    /// Holder of the part of a space's floor area that lies in one underground zone.
    /// </summary>
    internal class AnalysisArea
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="area">The area, in internal units.</param>
        /// <param name="undergroundZone">The number of the underground zone.</param>
        public AnalysisArea(double area, int undergroundZone)
        {
            Area = area;
            UndergroundZone = undergroundZone;
        }

        /// <summary>
        /// The area, in internal units.
        /// </summary>
        public double Area { get; }
        /// <summary>
        /// The number of the underground zone.
        /// </summary>
        public int UndergroundZone { get; }
    }
    // AnalysisArea

    /// <summary>
    /// Holder of surface data, defined by a wall, a floor etc.
    /// </summary>
    internal class AnalysisSurface
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The name of the surface.</param>
        /// <param name="linkUniqueId">The unique id of the Revit link, if any, in which the surface resides.</param>
        public AnalysisSurface(
            Autodesk.Revit.DB.Element element,
            Autodesk.Revit.DB.Analysis.gbXMLSurfaceType type,
            string name,
            string elementType,
            string linkUniqueId,
            string uniqueId,
            double azimuth,
            Autodesk.Revit.DB.XYZ normal,
            double area,
            double centerHeight,
            double height
            )
        {
            // The Element, SpatialElement and Normal references are stored as given, not copied,
            // so they stay tied to the objects the caller passed in.
            Element = element;
            // Name and ElementType are get-only and fixed here; the remaining fields stay publicly
            // writable after construction.
            Type = type;
            Name = name;
            ElementType = elementType;
            LinkUniqueId = linkUniqueId;
            UniqueId = uniqueId;
            Azimuth = azimuth;
            Normal = normal;
            Area = area;
            CenterHeight = centerHeight;
            Height = height;

            // Tolerance in radians for treating the normal as vertical; an exact comparison would
            // miss normals carrying floating-point noise from the model geometry.
            const double deltaAngle = 0.00000001;
            // AngleTo returns an unsigned angle between 0 and PI, which is why the two ends of
            // that range are tested.
            var angleToZ = normal.AngleTo(new Autodesk.Revit.DB.XYZ(0, 0, 1));
            // Horizontal means the normal is parallel to +Z (angle near 0, an upward-facing
            // surface such as a roof) or antiparallel (angle near PI, a downward-facing one such
            // as a floor underside); both count, so the flag does not say which way the surface
            // faces. Otherwise IsHorizontal keeps its default of false.
            if ((angleToZ < deltaAngle) || (Math.Abs(angleToZ - Math.PI) < deltaAngle))
            {
                // the surface is horizontal
                IsHorizontal = true;
            }
        }

        /// <summary>
        /// The surface type.
        /// </summary>
        public Autodesk.Revit.DB.Analysis.gbXMLSurfaceType Type;
        /// <summary>
        /// The element.
        /// </summary>
        public Autodesk.Revit.DB.Element Element;
        /// <summary>
        /// The name of the surface.
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// The type of the element.
        /// </summary>
        public string ElementType { get; }
        /// <summary>
        /// The area of the surface, in m2.
        /// </summary>
        public double Area;
        /// <summary>
        /// The height of the center of the element.
        /// </summary>
        public double CenterHeight;
        /// <summary>
        /// The height of the element.
        /// </summary>
        public double Height;
        /// <summary>
        /// The unique id of the Revit link, if any, in which the surface resides.
        /// </summary>
        public string LinkUniqueId;
        /// <summary>
        /// The unique id of the surface.
        /// </summary>
        public string UniqueId;
        /// <summary>
        /// The orientation of the surface relative to north.
        /// </summary>
        public double Azimuth;
        /// <summary>
        /// The normal of the surface, pointing outwards.
        /// </summary>
        public Autodesk.Revit.DB.XYZ Normal;
        /// <summary>
        /// True if the surface is horizontally oriented.
        /// </summary>
        public bool IsHorizontal;
        /// <summary>
        /// The list of spaces that are related to the surface.
        /// </summary>
        public List<Autodesk.Revit.DB.SpatialElement> SpatialElements = new List<Autodesk.Revit.DB.SpatialElement>();
    }
    // AnalysisSurface
}
