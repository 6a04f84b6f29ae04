/*
 * Converts IFC geometry into JObjects with x, y and z keys, and reads area, volume and named
 * property values from products. GetJPlacement builds on GetJPoint and GetJDirection. GetArea and
 * GetVolume first search element quantity sets and fall back to GetProperty, which searches
 * property sets of single values.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xbim.Ifc2x3.GeometryResource;
using Xbim.Ifc2x3.MeasureResource;
using Xbim.Ifc2x3.ProfileResource;
using Xbim.Ifc2x3.PropertyResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;

namespace ZalroZa.Utils
{
	public class IfcUtils
	{
		public static JObject GetJPlacement(IfcAxis2Placement3D placement)
		{
			// A missing Axis or RefDirection is written as IFC's default, global Z or global X.
			var jPlacement = new JObject
			{
				["location"] = GetJPoint(placement.Location),
				["axis"] = placement.Axis != null ? GetJDirection(placement.Axis) : new JObject { ["x"] = 0.0, ["y"] = 0.0, ["z"] = 1.0 },
				["refDirection"] = placement.RefDirection != null ? GetJDirection(placement.RefDirection) : new JObject { ["x"] = 1.0, ["y"] = 0.0, ["z"] = 0.0 }
			};

			return jPlacement;
		}

		public static JObject GetJPoint(IIfcCartesianPoint point)
		{
			// Coordinates are rounded to whole units with Math.Round's default to-even rule, so
			// 2.5 becomes 2 and 3.5 becomes 4.
			var jPoint = new JObject
			{
				["x"] = Math.Round(point.X),
				["y"] = Math.Round(point.Y),
				["z"] = Math.Round(point.Z)
			};
			return jPoint;
		}

		public static JObject GetJPoint(Xbim.Common.Geometry.XbimPoint3D point)
		{
			// Unlike the IFC point overload, these coordinates keep two decimals: 1.234 becomes
			// 1.23.
			var jPoint = new JObject
			{
				["x"] = Math.Round(point.X,2),
				["y"] = Math.Round(point.Y,2),
				["z"] = Math.Round(point.Z,2)
			};
			return jPoint;
		}

		public static JObject GetJDirection(IIfcDirection direction)
		{
			// Direction components are written unrounded.
			var jDir = new JObject
			{
				["x"] = direction.X,
				["y"] = direction.Y,
				["z"] = direction.Z
			};
			return jDir;
		}

		public static IIfcValue GetArea(IIfcProduct product)
		{
			// Takes the first area quantity across all quantity sets related to the product; a
			// null result sends the lookup on to the properties.
			var area = product.IsDefinedBy
				.SelectMany(r => r.RelatingPropertyDefinition.PropertySetDefinitions)
					.OfType<IIfcElementQuantity>()
						.SelectMany(qset => qset.Quantities)
							.OfType<IIfcQuantityArea>()
								.FirstOrDefault()?.AreaValue;

			if (area != null) return area;
			return GetProperty(product, "Area");
		}

		public static IIfcValue GetVolume(IIfcProduct product)
		{
			var volume = product.IsDefinedBy
			.SelectMany(r => r.RelatingPropertyDefinition.PropertySetDefinitions)
			.OfType<IIfcElementQuantity>()
				.SelectMany(qset => qset.Quantities)
					.OfType<IIfcQuantityVolume>()
						.FirstOrDefault()?.VolumeValue;

			if (volume != null) return volume;
			return GetProperty(product, "Volume");
		}

		public static IIfcValue GetProperty(IIfcProduct product, string name)
		{
			// A property matches when its name equals the requested one ignoring case or contains
			// it in lowercase, so "Area" also matches "GrossArea". The first match wins, and null
			// comes back when nothing matches.
			var property =
				product.IsDefinedBy
				.SelectMany(r => r.RelatingPropertyDefinition.PropertySetDefinitions)
					.OfType<IIfcPropertySet>()
						.SelectMany(pset => pset.HasProperties)
					.OfType<IIfcPropertySingleValue>()
						.Where(p => string.Equals((string)p.Name, name, StringComparison.OrdinalIgnoreCase) || p.Name.ToString().ToLower().Contains(name.ToLower()))
						.FirstOrDefault()?.NominalValue;
			return property;
		}
	}
}
