using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc.Extensions;
using Xbim.Ifc4.Interfaces;

namespace ZalroZa.Interface.Commands.EnergyAnalysis
{
    public partial class CreateSpacesFromIfc
    {
        /// <summary>
        /// Reads the storeys and spaces of an IFC file into the form Execute reads, all lengths in
        /// metres:
        /// <c>{ floors: { "#label": { guid, elevation, name } },
        ///      spaces: { "#label": { guid, floorGuid, representationLoops: [[{x,y,z}]], name, number, topElevation } } }</c>.
        /// Entries are keyed by the STEP instance ("#12"), so two storeys or spaces that share a
        /// GlobalId both come through and Execute decides between them.
        /// </summary>
        internal JObject ParseIfc(string fileName)
        {
            var floors = new JObject();
            var spaces = new JObject();

            using (IfcStore model = IfcStore.Open(fileName))
            {
                double toMetres = model.ModelFactors.LengthToMetresConversionFactor;

                // Points are made relative to the site horizontally; the offset is taken in metres
                // because GetIfcPoint applies it to points already in metres.
                IIfcSite site = model.Instances.OfType<IIfcSite>().FirstOrDefault();
                XbimMatrix3D sitePlacement = GetPlacementMatrix(site?.ObjectPlacement);
                XbimMatrix3D sitePlacementInMetres = XbimMatrix3D.CreateTranslation(
                    sitePlacement.OffsetX * toMetres,
                    sitePlacement.OffsetY * toMetres,
                    sitePlacement.OffsetZ * toMetres);

                var storeysByGuid = new Dictionary<string, IIfcBuildingStorey>();
                foreach (IIfcBuildingStorey storey in model.Instances.OfType<IIfcBuildingStorey>())
                {
                    string guid = storey.GlobalId.ToString();
                    if (!storeysByGuid.ContainsKey(guid))
                    {
                        storeysByGuid[guid] = storey;
                    }

                    // GetIfcStoreyGlobalElevation throws on a storey without Elevation when its
                    // placement has no Z, so such a storey is taken at its placement's Z.
                    double elevation = storey.Elevation.HasValue
                        ? GetIfcStoreyGlobalElevation(storey)
                        : GetPlacementMatrix(storey.ObjectPlacement).OffsetZ;
                    floors[GetIfcKey(storey)] = new JObject
                    {
                        ["guid"] = guid,
                        ["elevation"] = elevation * toMetres,
                        ["name"] = storey.Name?.ToString()
                    };
                }

                foreach (IIfcSpace space in model.Instances.OfType<IIfcSpace>())
                {
                    spaces[GetIfcKey(space)] = ParseIfcSpace(space, storeysByGuid, toMetres, sitePlacementInMetres);
                }
            }

            return new JObject
            {
                ["floors"] = floors,
                ["spaces"] = spaces
            };
        }

        /// <summary>
        /// Builds one space. Its loops are the profiles of the extruded area solids of its own
        /// representation, placed by the solid's position and then the space's placement; only the
        /// loops at the lowest elevation (the floor of the space) are kept. topElevation is the
        /// highest top of those extrusions above its storey's placement, and is left out when the
        /// space has no extruded solid.
        /// </summary>
        private JObject ParseIfcSpace(IIfcSpace space, IDictionary<string, IIfcBuildingStorey> storeysByGuid, double toMetres, XbimMatrix3D sitePlacementInMetres)
        {
            List<IIfcPropertySingleValue> properties = GetIfcSpaceProperties(space);
            string floorGuid = GetIfcSpaceFloorGuid(space);

            XbimMatrix3D spacePlacement = GetPlacementMatrix(space.ObjectPlacement);
            var loopsByElevation = new SortedDictionary<double, List<List<XbimPoint3D>>>();
            double? top = null;

            IEnumerable<IIfcExtrudedAreaSolid> solids = space.Representation?.Representations
                .SelectMany(representation => representation.Items)
                .OfType<IIfcExtrudedAreaSolid>() ?? Enumerable.Empty<IIfcExtrudedAreaSolid>();
            foreach (IIfcExtrudedAreaSolid solid in solids)
            {
                List<XbimPoint3D> profile = GetIfcProfilePoints(solid.SweptArea);
                if (profile == null) continue;

                XbimMatrix3D solidPlacement = (solid.Position == null ? XbimMatrix3D.Identity : solid.Position.ToMatrix3D()) * spacePlacement;
                var loop = new List<XbimPoint3D>();
                foreach (XbimPoint3D point in profile)
                {
                    AddPoint(loop, solidPlacement.Transform(point));
                }

                if (loop.Count > 1 && IsSamePoint(loop.First(), loop.Last()))
                {
                    loop.RemoveAt(loop.Count - 1);
                }

                if (loop.Count < 3) continue;
                AddLoopByElevation(loopsByElevation, loop[0].Z, loop);

                XbimPoint3D direction = GetIfcUnitDirection(solid.ExtrudedDirection);
                double depth = solid.Depth;
                double solidTop = solidPlacement.Transform(new XbimPoint3D(direction.X * depth, direction.Y * depth, direction.Z * depth)).Z;
                top = top.HasValue ? Math.Max(top.Value, solidTop) : solidTop;
            }

            var representationLoops = new JArray();
            foreach (List<XbimPoint3D> loop in loopsByElevation.Values.FirstOrDefault() ?? new List<List<XbimPoint3D>>())
            {
                representationLoops.Add(new JArray(loop.Select(point => GetIfcPoint(
                    new XbimPoint3D(point.X * toMetres, point.Y * toMetres, point.Z * toMetres),
                    sitePlacementInMetres))));
            }

            var jSpace = new JObject
            {
                ["guid"] = space.GlobalId.ToString(),
                ["floorGuid"] = floorGuid,
                ["representationLoops"] = representationLoops,
                ["name"] = ResolveIfcSpaceName(space, properties),
                ["number"] = ResolveIfcSpaceNumber(space, properties)
            };

            if (top.HasValue)
            {
                // Execute takes topElevation as a height above the base level, so it is measured
                // from the storey's placement, the frame the space is placed in.
                IIfcBuildingStorey storey = null;
                if (floorGuid != null) storeysByGuid.TryGetValue(floorGuid, out storey);
                jSpace["topElevation"] = (top.Value - GetPlacementZMatrix(storey?.ObjectPlacement).OffsetZ) * toMetres;
            }

            return jSpace;
        }

        /// <summary>
        /// The single values of the space's property sets, in the order of its relations and then
        /// of each set, which is the order GetIfcSingleValueProperty searches them in.
        /// </summary>
        private List<IIfcPropertySingleValue> GetIfcSpaceProperties(IIfcSpace space)
        {
            return space.IsDefinedBy
                .Where(relation => relation.RelatingPropertyDefinition != null)
                .SelectMany(relation => relation.RelatingPropertyDefinition.PropertySetDefinitions)
                .OfType<IIfcPropertySet>()
                .SelectMany(propertySet => propertySet.HasProperties)
                .OfType<IIfcPropertySingleValue>()
                .ToList();
        }

        /// <summary>
        /// The outline of a profile in the solid's own coordinates (Z = 0), in model units: a
        /// rectangle centred on its position, or the polyline of an arbitrary closed profile. Other
        /// profiles and curves give null.
        /// </summary>
        private List<XbimPoint3D> GetIfcProfilePoints(IIfcProfileDef profile)
        {
            if (profile is IIfcRectangleProfileDef rectangle)
            {
                double halfX = rectangle.XDim / 2;
                double halfY = rectangle.YDim / 2;
                XbimMatrix3D position = rectangle.Position == null ? XbimMatrix3D.Identity : rectangle.Position.ToMatrix3D();
                return new List<XbimPoint3D>
                {
                    position.Transform(new XbimPoint3D(-halfX, -halfY, 0)),
                    position.Transform(new XbimPoint3D(halfX, -halfY, 0)),
                    position.Transform(new XbimPoint3D(halfX, halfY, 0)),
                    position.Transform(new XbimPoint3D(-halfX, halfY, 0))
                };
            }

            if (profile is IIfcArbitraryClosedProfileDef arbitrary && arbitrary.OuterCurve is IIfcPolyline polyline)
            {
                return polyline.Points.Select(point => new XbimPoint3D(point.X, point.Y, 0)).ToList();
            }

            return null;
        }

        /// <summary>The extrusion direction scaled to length 1; the Z axis when it is missing or zero.</summary>
        private XbimPoint3D GetIfcUnitDirection(IIfcDirection direction)
        {
            if (direction == null) return new XbimPoint3D(0, 0, 1);

            double length = Math.Sqrt(direction.X * direction.X + direction.Y * direction.Y + direction.Z * direction.Z);
            if (length < 1e-12) return new XbimPoint3D(0, 0, 1);

            return new XbimPoint3D(direction.X / length, direction.Y / length, direction.Z / length);
        }

        private string GetIfcKey(IIfcRoot entity)
        {
            return "#" + entity.EntityLabel;
        }
    }
}
