// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: the IFC4
// interfaces the add-in reads the model through; only the attributes it reads are here.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Ifc4.Interfaces
{
    public interface IIfcRoot : IPersistEntity
    {
        IfcGloballyUniqueId GlobalId { get; }

        IfcLabel? Name { get; }
    }

    public interface IIfcObjectDefinition : IIfcRoot
    {
        /// <summary>The aggregations this object is a part of (inverse of RelatedObjects).</summary>
        IEnumerable<IIfcRelAggregates> Decomposes { get; }
    }

    public interface IIfcObject : IIfcObjectDefinition
    {
        /// <summary>The property relations naming this object (inverse of RelatedObjects).</summary>
        IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
    }

    public interface IIfcProduct : IIfcObject
    {
        IIfcObjectPlacement ObjectPlacement { get; }

        IIfcProductRepresentation Representation { get; }
    }

    public interface IIfcSpatialElement : IIfcProduct
    {
        IfcLabel? LongName { get; }
    }

    public interface IIfcSite : IIfcSpatialElement
    {
    }

    public interface IIfcBuildingStorey : IIfcSpatialElement
    {
        IfcLengthMeasure? Elevation { get; }
    }

    public interface IIfcSpace : IIfcSpatialElement
    {
    }

    public interface IIfcRelAggregates : IIfcRoot
    {
        IIfcObjectDefinition RelatingObject { get; }
    }

    public interface IIfcRelDefinesByProperties : IIfcRoot
    {
        IIfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; }
    }

    public interface IIfcPropertySetDefinitionSelect
    {
        IEnumerable<IIfcPropertySetDefinition> PropertySetDefinitions { get; }
    }

    public interface IIfcPropertySetDefinition : IIfcRoot, IIfcPropertySetDefinitionSelect
    {
    }

    public interface IIfcPropertySet : IIfcPropertySetDefinition
    {
        IEnumerable<IIfcProperty> HasProperties { get; }
    }

    public interface IIfcElementQuantity : IIfcPropertySetDefinition
    {
        IEnumerable<IIfcPhysicalQuantity> Quantities { get; }
    }

    public interface IIfcProperty : IPersistEntity
    {
        IfcIdentifier Name { get; }
    }

    public interface IIfcPropertySingleValue : IIfcProperty
    {
        IIfcValue NominalValue { get; }
    }

    public interface IIfcPhysicalQuantity : IPersistEntity
    {
    }

    public interface IIfcQuantityArea : IIfcPhysicalQuantity
    {
        IfcAreaMeasure AreaValue { get; }
    }

    public interface IIfcQuantityVolume : IIfcPhysicalQuantity
    {
        IfcVolumeMeasure VolumeValue { get; }
    }

    /// <summary>A value of a property: a label, a number, a measure.</summary>
    public interface IIfcValue
    {
        object Value { get; }
    }

    public interface IIfcObjectPlacement : IPersistEntity
    {
    }

    public interface IIfcCartesianPoint : IPersistEntity
    {
        double X { get; }

        double Y { get; }

        /// <summary>0 for a point of two coordinates.</summary>
        double Z { get; }
    }

    public interface IIfcDirection : IPersistEntity
    {
        double X { get; }

        double Y { get; }

        /// <summary>0 for a direction of two ratios.</summary>
        double Z { get; }
    }

    public interface IIfcAxis2Placement3D : IPersistEntity
    {
    }

    public interface IIfcAxis2Placement2D : IPersistEntity
    {
    }

    public interface IIfcProductRepresentation : IPersistEntity
    {
        IEnumerable<IIfcRepresentation> Representations { get; }
    }

    public interface IIfcRepresentation : IPersistEntity
    {
        IEnumerable<IIfcRepresentationItem> Items { get; }
    }

    public interface IIfcRepresentationItem : IPersistEntity
    {
    }

    public interface IIfcExtrudedAreaSolid : IIfcRepresentationItem
    {
        IIfcProfileDef SweptArea { get; }

        /// <summary>Null when the file leaves it out ($), which IFC4 allows.</summary>
        IIfcAxis2Placement3D Position { get; }

        IIfcDirection ExtrudedDirection { get; }

        IfcPositiveLengthMeasure Depth { get; }
    }

    public interface IIfcProfileDef : IPersistEntity
    {
    }

    public interface IIfcRectangleProfileDef : IIfcProfileDef
    {
        /// <summary>The centre and axes of the rectangle; null when the file leaves it out ($).</summary>
        IIfcAxis2Placement2D Position { get; }

        IfcPositiveLengthMeasure XDim { get; }

        IfcPositiveLengthMeasure YDim { get; }
    }

    public interface IIfcArbitraryClosedProfileDef : IIfcProfileDef
    {
        IIfcCurve OuterCurve { get; }
    }

    public interface IIfcCurve : IIfcRepresentationItem
    {
    }

    public interface IIfcPolyline : IIfcCurve
    {
        IEnumerable<IIfcCartesianPoint> Points { get; }
    }
}
