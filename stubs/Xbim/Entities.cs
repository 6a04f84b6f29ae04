// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the IFC
// entities the reader builds, only those the add-in reaches, each with only the attributes it reads.
// One set of classes serves IFC2X3 and IFC4 files alike (the attributes read sit at the same places
// in both): the concrete classes are IFC2X3's (IfcUtils takes IfcAxis2Placement3D from there), their
// common supertypes are IFC4's, as are the interfaces and the values. IfcAxis2Placement3D is public
// because IfcUtils names it; the rest is reached through the interfaces.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Common
{
    internal abstract class PersistEntity : IPersistEntity
    {
        public int EntityLabel { get; internal set; }
    }
}

namespace Xbim.Ifc4.Kernel
{
    internal abstract class IfcRoot : PersistEntity, IIfcRoot
    {
        public IfcGloballyUniqueId GlobalId { get; internal set; }

        public IfcLabel? Name { get; internal set; }
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    /// <summary>Site, storey and space: placed, represented, and the end of the relations read.</summary>
    internal abstract class IfcSpatialStructureElement : Kernel.IfcRoot, IIfcSpatialElement
    {
        /// <summary>
        /// Decomposes and IsDefinedBy read these lists, which hold only what is added to them; Xbim
        /// works out such inverse attributes by searching the model's instances.
        /// </summary>
        internal readonly List<IIfcRelAggregates> DecomposesList = new List<IIfcRelAggregates>();

        internal readonly List<IIfcRelDefinesByProperties> IsDefinedByList = new List<IIfcRelDefinesByProperties>();

        public IEnumerable<IIfcRelAggregates> Decomposes => DecomposesList;

        public IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy => IsDefinedByList;

        public IIfcObjectPlacement ObjectPlacement { get; internal set; }

        public IIfcProductRepresentation Representation { get; internal set; }

        public IfcLabel? LongName { get; internal set; }
    }
}

namespace Xbim.Ifc4.ProfileResource
{
    /// <summary>The supertype of the two profiles read; its own attributes are not read.</summary>
    internal abstract class IfcProfileDef : PersistEntity, IIfcProfileDef
    {
    }
}

namespace Xbim.Ifc4.PropertyResource
{
    internal abstract class IfcProperty : PersistEntity, IIfcProperty
    {
        public IfcIdentifier Name { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.ProductExtension
{
    internal sealed class IfcSite : Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcSite
    {
    }

    internal sealed class IfcBuildingStorey : Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcBuildingStorey
    {
        public IfcLengthMeasure? Elevation { get; internal set; }
    }

    internal sealed class IfcSpace : Ifc4.ProductExtension.IfcSpatialStructureElement, IIfcSpace
    {
    }

    internal sealed class IfcElementQuantity : Ifc4.Kernel.IfcRoot, IIfcElementQuantity
    {
        public IEnumerable<IIfcPhysicalQuantity> Quantities { get; internal set; }

        public IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions => new[] { this };
    }
}

namespace Xbim.Ifc2x3.Kernel
{
    internal sealed class IfcRelAggregates : Ifc4.Kernel.IfcRoot, IIfcRelAggregates
    {
        public IIfcObjectDefinition RelatingObject { get; internal set; }

        /// <summary>
        /// RelatedObjects is internal here, so it is not on IIfcRelAggregates, as it is in Xbim.
        /// </summary>
        internal List<IIfcObjectDefinition> RelatedObjects { get; set; }
    }

    internal sealed class IfcRelDefinesByProperties : Ifc4.Kernel.IfcRoot, IIfcRelDefinesByProperties
    {
        public IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; internal set; }

        /// <summary>
        /// Internal for the same reason, unlike Xbim's public attribute.
        /// </summary>
        internal List<IIfcObject> RelatedObjects { get; set; }
    }

    internal sealed class IfcPropertySet : Ifc4.Kernel.IfcRoot, IIfcPropertySet
    {
        public IEnumerable<IIfcProperty> HasProperties { get; internal set; }

        public IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions => new[] { this };
    }
}

namespace Xbim.Ifc2x3.PropertyResource
{
    internal sealed class IfcPropertySingleValue : Ifc4.PropertyResource.IfcProperty, IIfcPropertySingleValue
    {
        public IIfcValue NominalValue { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.QuantityResource
{
    internal sealed class IfcQuantityArea : PersistEntity, IIfcQuantityArea
    {
        public IfcAreaMeasure AreaValue { get; internal set; }
    }

    internal sealed class IfcQuantityVolume : PersistEntity, IIfcQuantityVolume
    {
        public IfcVolumeMeasure VolumeValue { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.MeasureResource
{
    internal sealed class IfcUnitAssignment : PersistEntity
    {
        /// <summary>
        /// Only SI units can be held; Xbim's list also holds conversion-based and derived units.
        /// </summary>
        public List<IfcSIUnit> Units { get; internal set; }
    }

    /// <summary>A unit such as .LENGTHUNIT. .MILLI. .METRE.: type, prefix and name, as written.</summary>
    internal sealed class IfcSIUnit : PersistEntity
    {
        /// <summary>
        /// The unit type, prefix and name are kept as the enumeration words of the file, as strings
        /// (LENGTHUNIT, MILLI); Xbim types them as enums.
        /// </summary>
        public string UnitType { get; internal set; }

        public string Prefix { get; internal set; }

        public string Name { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.GeometricConstraintResource
{
    internal sealed class IfcLocalPlacement : PersistEntity, IIfcObjectPlacement
    {
        public IIfcObjectPlacement PlacementRelTo { get; internal set; }

        /// <summary>An IfcAxis2Placement3D or an IIfcAxis2Placement2D.</summary>
        public IPersistEntity RelativePlacement { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.GeometryResource
{
    public sealed class IfcAxis2Placement3D : IIfcAxis2Placement3D
    {
        internal IfcAxis2Placement3D()
        {
        }

        public int EntityLabel { get; internal set; }

        public IIfcCartesianPoint Location { get; internal set; }

        /// <summary>The local Z axis; null when left out (the global Z).</summary>
        public IIfcDirection Axis { get; internal set; }

        /// <summary>The local X axis; null when left out (the global X).</summary>
        public IIfcDirection RefDirection { get; internal set; }
    }

    internal sealed class IfcAxis2Placement2D : PersistEntity, IIfcAxis2Placement2D
    {
        public IIfcCartesianPoint Location { get; internal set; }

        public IIfcDirection RefDirection { get; internal set; }
    }

    internal sealed class IfcCartesianPoint : PersistEntity, IIfcCartesianPoint
    {
        internal List<double> Coordinates { get; set; }

        public double X => Coordinate(0);

        public double Y => Coordinate(1);

        public double Z => Coordinate(2);

        private double Coordinate(int index) => index < Coordinates.Count ? Coordinates[index] : 0;
    }

    internal sealed class IfcDirection : PersistEntity, IIfcDirection
    {
        internal List<double> DirectionRatios { get; set; }

        public double X => Ratio(0);

        public double Y => Ratio(1);

        public double Z => Ratio(2);

        private double Ratio(int index) => index < DirectionRatios.Count ? DirectionRatios[index] : 0;
    }

    internal sealed class IfcPolyline : PersistEntity, IIfcPolyline
    {
        public IEnumerable<IIfcCartesianPoint> Points { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.RepresentationResource
{
    internal sealed class IfcProductDefinitionShape : PersistEntity, IIfcProductRepresentation
    {
        public IEnumerable<IIfcRepresentation> Representations { get; internal set; }
    }

    internal sealed class IfcShapeRepresentation : PersistEntity, IIfcRepresentation
    {
        public IEnumerable<IIfcRepresentationItem> Items { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.GeometricModelResource
{
    internal sealed class IfcExtrudedAreaSolid : PersistEntity, IIfcExtrudedAreaSolid
    {
        public IIfcProfileDef SweptArea { get; internal set; }

        public IIfcAxis2Placement3D Position { get; internal set; }

        public IIfcDirection ExtrudedDirection { get; internal set; }

        public IfcPositiveLengthMeasure Depth { get; internal set; }
    }
}

namespace Xbim.Ifc2x3.ProfileResource
{
    internal sealed class IfcRectangleProfileDef : Ifc4.ProfileResource.IfcProfileDef, IIfcRectangleProfileDef
    {
        public IIfcAxis2Placement2D Position { get; internal set; }

        public IfcPositiveLengthMeasure XDim { get; internal set; }

        public IfcPositiveLengthMeasure YDim { get; internal set; }
    }

    internal sealed class IfcArbitraryClosedProfileDef : Ifc4.ProfileResource.IfcProfileDef, IIfcArbitraryClosedProfileDef
    {
        public IIfcCurve OuterCurve { get; internal set; }
    }
}
