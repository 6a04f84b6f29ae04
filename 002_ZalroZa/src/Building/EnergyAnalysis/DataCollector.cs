/*
 * Builds one compact JSON document for energy analysis from a Revit document. The constructor
 * creates a DataCollection and runs its collection step at once, so every later call reads data
 * that was already gathered. CollectJSON then calls each section builder in turn. Each builder
 * walks one collection of DataCollection and turns its records into JSON objects, converting
 * unit-bearing values from Revit internal units to metric. Caller-supplied string pairs are copied
 * into an additionalData object.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ZalroZa.Building.SplitArchitecture;
using ZalroZa.Utils;

namespace ZalroZa.Building.EnergyAnalysis
{
	class DataCollector
	{
		#region Fields

		protected DataCollection	_DataCollection;
		protected Document			_RevitDocument;

		protected Dictionary<string, string> _AdditionalData;

		#endregion

		/************************/
		/* Constructor */
		/************************/
		#region Constructor

		public DataCollector(Document doc, Dictionary<string, string> additionalData = null)
		{
			_RevitDocument = doc;
			_DataCollection = new DataCollection(doc);
			// Collection has to finish before any Collect method reads Data, SpatialElements,
			// AnalysisElementTypes or Levels, so the output reflects the document as it was at
			// construction time.
			_DataCollection.CollectEnergyAnalysisData();

			// This may be null, and AdditionalData then yields an empty object.
			_AdditionalData = additionalData;
		}

		#endregion

		/************************/
		/* JSON Conversion Methods */
		/************************/
		#region JSON Data Conversion

		protected dynamic CollectEnergyAnalysisData()
		{
			var dataBaseArray = new JArray();

			// Data is nested three levels deep: assembly category, then other-side type, then a
			// sequence of records. The loops flatten it into one array with one object per record,
			// so the grouping keys do not appear in the output.
			foreach (var assemblyCategory in _DataCollection.Data)
			{
				foreach (var analysisOtherSideType in assemblyCategory.Value)
				{
					foreach (var analysisData in analysisOtherSideType.Value)
					{
						dynamic dataObject = new JObject();

						dataObject.surfaceName = analysisData.SurfaceName;
						dataObject.levelId = analysisData.LevelId;
						dataObject.levelName = analysisData.LevelName;
						dataObject.spaceId = analysisData.SpaceId;
						dataObject.spaceName = analysisData.SpaceName;
						dataObject.elementDocumentName = analysisData.ElementDocumentName;
						dataObject.elementId = analysisData.ElementId;
						dataObject.elementName = analysisData.ElementName;
						dataObject.elementType = analysisData.ElementType;
						// Area is converted to square metres and centre height to metres. Azimuth
						// and the other values are passed through as stored.
						dataObject.area = UnitUtils.ConvertFromInternalUnits(analysisData.Area, UnitTypeId.SquareMeters);
						dataObject.centerHeight = UnitUtils.ConvertFromInternalUnits(analysisData.CenterHeight, UnitTypeId.Meters);
						dataObject.azimuth = analysisData.Azimuth;
						dataObject.isHorizontal = analysisData.IsHorizontal;
						// The other-side type is written as its enum name, not as a number.
						dataObject.otherSideType = analysisData.OtherSideType.ToString();
						dataObject.otherSideName = analysisData.OtherSideName;
						dataObject.otherSideSpaceId = analysisData.OtherSideSpaceId;
						dataObject.otherSideSpaceLevelName = analysisData.OtherSideSpaceLevelName;
						dataObject.undergroundZone = analysisData.UndergroundZone;

						dataBaseArray.Add(dataObject);
					}
				}
			}

			return dataBaseArray;
		}

		public dynamic CollectSpacesData()
		{
			var spatialElements = new JObject();

			foreach (var spatialElement in _DataCollection.SpatialElements)
			{
				dynamic spatialElement_Data = new JObject();

				spatialElement_Data.name = spatialElement.Value.SpatialElement.GetElementBuiltInParameterString(BuiltInParameter.ROOM_NAME);
				spatialElement_Data.number = spatialElement.Value.SpatialElement.Number;
				spatialElement_Data.area = UnitUtils.ConvertFromInternalUnits(spatialElement.Value.SpatialElement.Area, UnitTypeId.SquareMeters);

				// Only a Space supplies volume, a zone set point and a design heating load. Any
				// other spatial element gets the fixed values volume 0, temperature 22 and heating
				// load 0.
				if (spatialElement.Value.SpatialElement is Autodesk.Revit.DB.Mechanical.Space)
				{
					var space = spatialElement.Value.SpatialElement as Autodesk.Revit.DB.Mechanical.Space;
					spatialElement_Data.volume = UnitUtils.ConvertFromInternalUnits(space.Volume, UnitTypeId.CubicMeters);
					// The temperature is the heating set point of the space's zone, converted to
					// Celsius.
					spatialElement_Data.temperature = UnitUtils.ConvertFromInternalUnits(space.Zone.HeatingSetPoint, UnitTypeId.Celsius);
					spatialElement_Data.heatingLoad = UnitUtils.ConvertFromInternalUnits(space.DesignHeatingLoad, UnitTypeId.Watts);
				}
				else
				{
					spatialElement_Data.volume = 0;
					spatialElement_Data.temperature = 22;
					spatialElement_Data.heatingLoad = 0;
				}

				spatialElement_Data.levelId = spatialElement.Value.SpatialElement.Level.UniqueId;
				spatialElement_Data.isCornerRoom = false;

				// Entries are keyed by the element's UniqueId. JObject.Add throws if the key is
				// already present.
				spatialElements.Add(spatialElement.Value.SpatialElement.UniqueId, spatialElement_Data);
			}

			return spatialElements;
		}

		public dynamic CollectBetweenSpacesElementsTypesData()
		{
			var analysisElementTypes = new JObject();

			foreach (var analysisElementType in _DataCollection.AnalysisElementTypes)
			{
				dynamic analysisElementType_Data = new JObject();

				analysisElementType_Data.k = analysisElementType.Value.k;
				analysisElementType_Data.Rinf = analysisElementType.Value.Rinf;
				analysisElementType_Data.type = analysisElementType.Value.ElementType.ToString();

				// Entries are keyed by type Name rather than by dictionary key, so two types
				// sharing a Name would make Add throw.
				analysisElementTypes.Add(analysisElementType.Value.Name, analysisElementType_Data);
			}

			return analysisElementTypes;
		}

		public dynamic CollectLevelsData()
		{
			var levels = new JObject();

			foreach (var level in _DataCollection.Levels)
			{
				dynamic level_Data = new JObject();

				level_Data.name = level.Value.Name;
				level_Data.elevation = UnitUtils.ConvertFromInternalUnits(level.Value.Elevation, UnitTypeId.Meters);

				levels.Add(level.Key, level_Data);
			}

			return levels;
		}

		protected dynamic AdditionalData()
		{
			dynamic additionalData = new JObject();

			if (_AdditionalData != null)
			{
				foreach (var keyValue in _AdditionalData)
				{
					// Each value is stored as a JSON string, whatever text it holds.
					additionalData.Add(keyValue.Key, keyValue.Value);
				}
			}

			return additionalData;
		}

		public string CollectJSON()
		{
			dynamic energyAnalysis_JsonModel = new JObject();

			energyAnalysis_JsonModel.energyAnalysisData = CollectEnergyAnalysisData();
			energyAnalysis_JsonModel.spaces = CollectSpacesData();
			energyAnalysis_JsonModel.betweenSpacesElementsTypes = CollectBetweenSpacesElementsTypesData();
			energyAnalysis_JsonModel.levels = CollectLevelsData();
			// Building elevation is always written as 0, and radiators is always an empty array.
			energyAnalysis_JsonModel.buildingElevation = 0;
			energyAnalysis_JsonModel.additionalData = AdditionalData();
			energyAnalysis_JsonModel.radiators = new JArray();

			// Formatting.None produces a single line with no indentation.
			return energyAnalysis_JsonModel.ToString(Formatting.None);
		}

		#endregion
	}
}
