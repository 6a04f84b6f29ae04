// Small replacement of the Xbim IFC reader (Xbim.Essentials, not served here). This file: builds
// the entities from the STEP records, resolves their references and fills the inverse relations.
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc2x3.GeometricConstraintResource;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.Kernel;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc2x3.ProductExtension;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc2x3.QuantityResource;
using Xbim.Ifc2x3.RepresentationResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.IO.Step21
{
    /// <summary>
    /// Builds an entity for each record of a type listed in <see cref="Factories"/>; records of
    /// other types are left out, and a reference to one of them reads as null ($). A reference is
    /// built when first met, so references may point forward in the file.
    /// </summary>
    internal sealed class ModelReader
    {
        /// <summary>
        /// A record type missing from this table yields no entity, and references to it read as
        /// null; Xbim instead builds an entity for every type of its IFC schema, so in this stub an
        /// unlisted type such as a wall or a door is simply absent from the returned list.
        /// </summary>
        private static readonly Dictionary<string, Func<StepRecord, ModelReader, IPersistEntity>> Factories =
            new Dictionary<string, Func<StepRecord, ModelReader, IPersistEntity>>
            {
                ["IFCSITE"] = (r, m) => m.Spatial(new IfcSite(), r),
                ["IFCBUILDINGSTOREY"] = (r, m) => m.Spatial(new IfcBuildingStorey { Elevation = OptionalNumber(r[9]) is double e ? new IfcLengthMeasure(e) : (IfcLengthMeasure?)null }, r),
                ["IFCSPACE"] = (r, m) => m.Spatial(new IfcSpace(), r),
                ["IFCRELAGGREGATES"] = (r, m) => Root(new IfcRelAggregates { RelatingObject = m.Entity<IIfcObjectDefinition>(r[4]), RelatedObjects = m.Entities<IIfcObjectDefinition>(r[5]) }, r),
                ["IFCRELDEFINESBYPROPERTIES"] = (r, m) => Root(new IfcRelDefinesByProperties { RelatedObjects = m.Entities<IIfcObject>(r[4]), RelatingPropertyDefinition = m.Entity<IIfcPropertySetDefinitionSelect>(r[5]) }, r),
                ["IFCPROPERTYSET"] = (r, m) => Root(new IfcPropertySet { HasProperties = m.Entities<IIfcProperty>(r[4]) }, r),
                ["IFCELEMENTQUANTITY"] = (r, m) => Root(new IfcElementQuantity { Quantities = m.Entities<IIfcPhysicalQuantity>(r[5]) }, r),
                ["IFCPROPERTYSINGLEVALUE"] = (r, m) => new IfcPropertySingleValue { Name = new IfcIdentifier(r[0] as string), NominalValue = IfcValues.Create(r[2]) },
                ["IFCQUANTITYAREA"] = (r, m) => new IfcQuantityArea { AreaValue = new IfcAreaMeasure(Number(r[3])) },
                ["IFCQUANTITYVOLUME"] = (r, m) => new IfcQuantityVolume { VolumeValue = new IfcVolumeMeasure(Number(r[3])) },
                ["IFCUNITASSIGNMENT"] = (r, m) => new IfcUnitAssignment { Units = m.Entities<IfcSIUnit>(r[0]) },
                ["IFCSIUNIT"] = (r, m) => new IfcSIUnit { UnitType = (r[1] as StepEnum)?.Value, Prefix = (r[2] as StepEnum)?.Value, Name = (r[3] as StepEnum)?.Value },
                ["IFCLOCALPLACEMENT"] = (r, m) => new IfcLocalPlacement { PlacementRelTo = m.Entity<IIfcObjectPlacement>(r[0]), RelativePlacement = m.Entity<IPersistEntity>(r[1]) },
                ["IFCAXIS2PLACEMENT3D"] = (r, m) => new IfcAxis2Placement3D { Location = m.Entity<IIfcCartesianPoint>(r[0]), Axis = m.Entity<IIfcDirection>(r[1]), RefDirection = m.Entity<IIfcDirection>(r[2]) },
                ["IFCAXIS2PLACEMENT2D"] = (r, m) => new IfcAxis2Placement2D { Location = m.Entity<IIfcCartesianPoint>(r[0]), RefDirection = m.Entity<IIfcDirection>(r[1]) },
                ["IFCCARTESIANPOINT"] = (r, m) => new IfcCartesianPoint { Coordinates = Numbers(r[0]) },
                ["IFCDIRECTION"] = (r, m) => new IfcDirection { DirectionRatios = Numbers(r[0]) },
                ["IFCPOLYLINE"] = (r, m) => new IfcPolyline { Points = m.Entities<IIfcCartesianPoint>(r[0]) },
                ["IFCPRODUCTDEFINITIONSHAPE"] = (r, m) => new IfcProductDefinitionShape { Representations = m.Entities<IIfcRepresentation>(r[2]) },
                ["IFCSHAPEREPRESENTATION"] = (r, m) => new IfcShapeRepresentation { Items = m.Entities<IIfcRepresentationItem>(r[3]) },
                ["IFCEXTRUDEDAREASOLID"] = (r, m) => new IfcExtrudedAreaSolid { SweptArea = m.Entity<IIfcProfileDef>(r[0]), Position = m.Entity<IIfcAxis2Placement3D>(r[1]), ExtrudedDirection = m.Entity<IIfcDirection>(r[2]), Depth = new IfcPositiveLengthMeasure(Number(r[3])) },
                ["IFCRECTANGLEPROFILEDEF"] = (r, m) => new IfcRectangleProfileDef { Position = m.Entity<IIfcAxis2Placement2D>(r[2]), XDim = new IfcPositiveLengthMeasure(Number(r[3])), YDim = new IfcPositiveLengthMeasure(Number(r[4])) },
                ["IFCARBITRARYCLOSEDPROFILEDEF"] = (r, m) => new IfcArbitraryClosedProfileDef { OuterCurve = m.Entity<IIfcCurve>(r[2]) },
            };

        private readonly Dictionary<int, StepRecord> _Records;
        private readonly Dictionary<int, IPersistEntity> _Entities = new Dictionary<int, IPersistEntity>();
        private readonly HashSet<int> _Reading = new HashSet<int>();

        private ModelReader(IEnumerable<StepRecord> records)
        {
            _Records = new Dictionary<int, StepRecord>();
            foreach (StepRecord record in records)
            {
                _Records[record.Label] = record;
            }
        }

        /// <summary>The entities of the records, in the order of the file.</summary>
        public static List<IPersistEntity> Read(IEnumerable<StepRecord> records)
        {
            var reader = new ModelReader(records);
            List<IPersistEntity> entities = reader._Records.Keys
                .OrderBy(label => label)
                .Select(reader.Get)
                .Where(entity => entity != null)
                .ToList();

            // Inverse lists are filled once, after every entity has been built, and only on
            // IfcSpatialStructureElement objects; Xbim answers Decomposes and IsDefinedBy for any
            // object definition, so here a related object of another type gets no entry.
            foreach (IfcRelAggregates aggregation in entities.OfType<IfcRelAggregates>())
            {
                foreach (IfcSpatialStructureElement part in aggregation.RelatedObjects.OfType<IfcSpatialStructureElement>())
                {
                    part.DecomposesList.Add(aggregation);
                }
            }

            foreach (IfcRelDefinesByProperties definition in entities.OfType<IfcRelDefinesByProperties>())
            {
                // A relation whose property definition was $ or of an unlisted type is not added,
                // while Xbim would still list it under IsDefinedBy, because there the inverse
                // depends only on RelatedObjects.
                if (definition.RelatingPropertyDefinition == null) continue;
                foreach (IfcSpatialStructureElement product in definition.RelatedObjects.OfType<IfcSpatialStructureElement>())
                {
                    product.IsDefinedByList.Add(definition);
                }
            }

            return entities;
        }

        private IPersistEntity Get(int label)
        {
            if (_Entities.TryGetValue(label, out IPersistEntity entity)) return entity;
            if (!_Records.TryGetValue(label, out StepRecord record)) return null;
            if (!Factories.TryGetValue(record.TypeName, out var factory)) return null;
            // A reference back to an instance still being built (a cycle) reads as null.
            if (!_Reading.Add(label)) return null;

            entity = factory(record, this);
            if (entity is PersistEntity persisted) persisted.EntityLabel = label;
            if (entity is IfcAxis2Placement3D axisPlacement) axisPlacement.EntityLabel = label;
            _Reading.Remove(label);
            _Entities[label] = entity;
            return entity;
        }

        private T Entity<T>(object parameter) where T : class
        {
            return parameter is StepReference reference ? Get(reference.Label) as T : null;
        }

        /// <summary>The entities of a list, leaving out $ and references to unread types.</summary>
        private List<T> Entities<T>(object parameter) where T : class
        {
            return (parameter as List<object> ?? new List<object>())
                .Select(Entity<T>)
                .Where(entity => entity != null)
                .ToList();
        }

        private T Spatial<T>(T element, StepRecord record) where T : IfcSpatialStructureElement
        {
            Root(element, record);
            element.ObjectPlacement = Entity<IIfcObjectPlacement>(record[5]);
            element.Representation = Entity<IIfcProductRepresentation>(record[6]);
            element.LongName = Label(record[7]);
            return element;
        }

        private static T Root<T>(T root, StepRecord record) where T : Ifc4.Kernel.IfcRoot
        {
            root.GlobalId = new IfcGloballyUniqueId(record[0] as string);
            root.Name = Label(record[2]);
            return root;
        }

        private static IfcLabel? Label(object parameter)
        {
            return parameter is string text ? new IfcLabel(text) : (IfcLabel?)null;
        }

        private static double? OptionalNumber(object parameter)
        {
            return parameter is double number ? number : (double?)null;
        }

        private static double Number(object parameter)
        {
            return OptionalNumber(parameter) ?? 0;
        }

        private static List<double> Numbers(object parameter)
        {
            return (parameter as List<object> ?? new List<object>()).Select(Number).ToList();
        }
    }
}
