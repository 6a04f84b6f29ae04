/*
 * Gathers the settings used to build the architecture model from a Revit document: fixed
 * tolerances converted to Revit internal units, user selections held in dictionaries, project
 * location data and an optional collection bounding box. The constructor first computes the
 * project position and its transform, then reads site latitude and longitude, keeps the document,
 * and last loads the bounding box from a JSON project parameter. ToJsonObject writes all of this
 * for export, dividing internal lengths by 3.281 to give metres and reading level elevations back
 * from the document for the bounding box.
 */
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using ZalroZa.DataModels;
using ZalroZa.Exceptions;
using ZalroZa.Library;
using ZalroZa.Parameters;
using ZalroZa.Utils;
using LevelType = ZalroZa.Library.LevelType;

namespace ZalroZa.Building.Architecture
{
    internal class CloudArchitectureSettings
    {
        public readonly double GroundLevel;
        public readonly double PlinthLevel;
        public readonly double RoofSlopeAngleDelta = 0.0872665;
        public readonly double EnergyAnalysisElementsAngleDelta = 0.349066;

        public readonly ArchitectureCollectType CollectType;
        public readonly bool DontSplitVerticalSurfacesByZones;
        public readonly bool DontGetOtherPhasesElements;
        private readonly bool CollectRoomsBaseLevels;
        private readonly bool CollectSelectedLevels;

        public readonly double RoomsWinterPeriodTemperature = 22;
        public readonly double RoomsSummerPeriodTemperature = 22;
        public readonly double ShaftsWinterTemperature = 22;
        public readonly double ShaftsSummerTemperature = 22;

        /// <summary>
        /// These lengths and areas are given in metres, centimetres, millimetres or square metres
        /// and stored in Revit internal units, so comparisons against model geometry need no
        /// further conversion.
        /// </summary>
        public readonly double MaxDistanceBetweenPairedBoundaries = UnitUtils.ConvertToInternalUnits(0.55, UnitTypeId.Meters);
        public readonly double MaxDistanceToLenghtenPoint = UnitUtils.ConvertToInternalUnits(1.5, UnitTypeId.Meters);
        public readonly bool CreateRadiators;
        public readonly double MaxDistanceToSlab = UnitUtils.ConvertToInternalUnits(2, UnitTypeId.Meters);

        public readonly double NonSegmentCurvesSplitLength = UnitUtils.ConvertToInternalUnits(0.1, UnitTypeId.Meters);
        public readonly double OffsetMm = UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters);
        public readonly double OffsetCm = UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Centimeters);
        public readonly double MaxDistanceBetweenWalls = UnitUtils.ConvertToInternalUnits(0.1, UnitTypeId.Meters);
        public readonly double MaxShaftArea = UnitUtils.ConvertToInternalUnits(20, UnitTypeId.SquareMeters);
        public readonly double MinUnclosedLenght = UnitUtils.ConvertToInternalUnits(10, UnitTypeId.Meters);
        public readonly double MaxDistanceBetweenBorderEndPoints = UnitUtils.ConvertToInternalUnits(0.003, UnitTypeId.Meters);
        public readonly double MaxRadiatorLenght = UnitUtils.ConvertToInternalUnits(3, UnitTypeId.Meters);
        public readonly double MinRadiatorLenght = UnitUtils.ConvertToInternalUnits(0.4, UnitTypeId.Meters);
        public readonly double DefaultCurtainWidth = UnitUtils.ConvertToInternalUnits(0.3, UnitTypeId.Meters);

        public readonly int GroundId = -1;
        public readonly int AirId = -2;
        public readonly string SelectedPhase = "";
        public readonly ArchitectureSpatialElementType CreationType = ArchitectureSpatialElementType.Spaces;
        public readonly bool PassMiddleBasedLevelsWhileBuildingVerticalSurfaces = true;
        /// <summary>
        /// Unlike the readonly settings, this flag can be changed after construction and is
        /// exported as createRoomContourByBoundaries.
        /// </summary>
        public bool CreateRoomContourByBoundaries = true;
        public Vector TrueNorthDirection
        {
            get
            {
                return _TrueNorthDirection;
            }
        }

        public Transform ProjectPositionTransform
        {
            get
            {
                return _ProjectPositionTransform;
            }
        }

        /// <summary>
        /// Copies BasisX of the project position transform into a new Vector on each read; like the
        /// Y and Z variants it relies on SetTrueNorthDirection having run, which the constructor
        /// does first.
        /// </summary>
        public Vector ProjectPositionTransformBasisX
        {
            get
            {
                return new Vector(
                    this.ProjectPositionTransform.BasisX.X,
                    this.ProjectPositionTransform.BasisX.Y,
                    this.ProjectPositionTransform.BasisX.Z);
            }
        }

        public Vector ProjectPositionTransformBasisY
        {
            get
            {
                return new Vector(
                    this.ProjectPositionTransform.BasisY.X,
                    this.ProjectPositionTransform.BasisY.Y,
                    this.ProjectPositionTransform.BasisY.Z);
            }
        }

        public Vector ProjectPositionTransformBasisZ
        {
            get
            {
                return new Vector(
                    this.ProjectPositionTransform.BasisZ.X,
                    this.ProjectPositionTransform.BasisZ.Y,
                    this.ProjectPositionTransform.BasisZ.Z);
            }
        }

        public ProjectPosition ProjectPosition
        {
            get
            {
                return _ProjectPosition;
            }
        }
        /// <summary>
        /// Null when the project parameter holds no bounding box; the two level IDs are only used
        /// together with the box in ToJsonObject.
        /// </summary>
        public BoundingBox ModelBoundingBox { get; private set; }
        public int? BoundingBoxTopLevelId { get; private set; }
        public int? BoundingBoxBottomLevelId { get; private set; }

        /// <summary>
        /// Only the keys of SelectedSectionNames, SelectedFamilies and SelectedFamiliesToExist
        /// reach ToJsonObject; their bool values are not written.
        /// </summary>
        public Dictionary<string, bool> SelectedSectionNames = new Dictionary<string, bool>();
        /// <summary>
        /// Keyed by elevation in internal units, so two levels at the same elevation share one
        /// entry holding the name stored last.
        /// </summary>
        public Dictionary<double, string> SelectedLevels = new Dictionary<double, string>();
        public Dictionary<string, LevelType> SelectedLevelTypes = new Dictionary<string, LevelType>();
        public Dictionary<string, bool> SelectedFamilies = new Dictionary<string, bool>();
        /// <summary>
        /// Not part of the JSON written by ToJsonObject.
        /// </summary>
        public Dictionary<string, Element> SelectedShadingElements = new Dictionary<string, Element>();
        public Dictionary<string, bool> SelectedFamiliesToExist = new Dictionary<string, bool>();

        public bool CollectFromArchicadIfc;

        private Vector _TrueNorthDirection;
        private Transform _ProjectPositionTransform;
        private ProjectPosition _ProjectPosition;
        private double _ProjectLatitude;
        private double _ProjectLongitude;
        public readonly Document _Document;

        public CloudArchitectureSettings(Document document)
        {
            // Must run first: it fills _ProjectPosition and _ProjectPositionTransform, which
            // TrueNorthDirection and the basis properties read.
            this.SetTrueNorthDirection(document);

            this._ProjectLatitude = document.SiteLocation.Latitude;
            this._ProjectLongitude = document.SiteLocation.Longitude;
            this._Document = document;
            // Runs last; an invalid JSON value in the project parameter makes JsonConvert throw
            // out of the constructor.
            SetBoundingBox(document);
        }

        private void SetBoundingBox(Document document)
        {
            // The collection settings are stored as JSON text in a parameter of the project
            // information element.
            var projectInfoCloudElement = ElementsGetter.GetProjectInfoCloudElement(document);

            DictCloudParameter analysisModelSettingsParameter = null;

            // A missing parameter raises ParameterNotFoundException, which is caught so the method
            // falls back to a default DTO, as it also does when the stored text is blank.
            try
            {
                analysisModelSettingsParameter =
                    projectInfoCloudElement.GetParameter(CloudParameters.HCP_ENERGY_ANALYSIS_MODEL_COLLECT_SETTINGS);
            }
            catch (ParameterNotFoundException)
            {
                // ignored
            }

            var modelSettings = analysisModelSettingsParameter != null && !string.IsNullOrWhiteSpace(analysisModelSettingsParameter.Value.AsText)
                ? JsonConvert.DeserializeObject<ModelCollectorSettingsDto>(analysisModelSettingsParameter.Value.AsText)
                : new ModelCollectorSettingsDto();

            ValidateBoundingBoxSettings(document, modelSettings);

            // A DTO without a bounding box leaves ModelBoundingBox null, which later keeps the
            // boundingBox entry out of the export.
            ModelBoundingBox = modelSettings.BoundingBox != null ? new BoundingBox(modelSettings.BoundingBox) : null;
            BoundingBoxBottomLevelId = modelSettings.BottomLevelId;
            BoundingBoxTopLevelId = modelSettings.TopLevelId;
        }

        /// <summary>
        /// Looks up each level or filled region ID the settings provide; IDs left null are not
        /// checked.
        /// </summary>
        private static void ValidateBoundingBoxSettings(Document document, ModelCollectorSettingsDto existingSettings)
        {
            void CheckElementExistance(int id, string elementName)
            {
                var element = document.GetElement(new ElementId(id));

                if (element != null)
                    return;

                var message = $"Element {elementName} with ID {id} not found";
            }

            if (existingSettings.TopLevelId != null)
                CheckElementExistance(existingSettings.TopLevelId.Value, "BoundingBox TopLevel");

            if (existingSettings.BottomLevelId != null)
                CheckElementExistance(existingSettings.BottomLevelId.Value, "BoundingBox BottomLevel");

            if (existingSettings.FillRegionId != null)
                CheckElementExistance(existingSettings.FillRegionId.Value, "BoundingBox FilledRegion");
        }

        private void SetTrueNorthDirection(Document document)
        {
            // Position of the internal origin (XYZ.Zero) in the active project location; its Angle
            // is the rotation used for true north.
            this._ProjectPosition = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);

            double trueNorthAngle = this._ProjectPosition.Angle;

            // Normalized to unit length, so the translation holds only the direction of the
            // offset; the exported basis vectors do not depend on it, because a translation leaves
            // a transform's basis unchanged.
            XYZ translation = new XYZ(
                this._ProjectPosition.EastWest,
                this._ProjectPosition.NorthSouth,
                this._ProjectPosition.Elevation).Normalize();

            Transform translationTransform = Transform.CreateTranslation(translation);
            Transform rotationTransform = Transform.CreateRotation(XYZ.BasisZ, trueNorthAngle);
            // Composes the translation with a rotation about Z by the project angle a; the
            // resulting BasisY is the rotated Y axis, (-sin a, cos a, 0).
            this._ProjectPositionTransform = translationTransform.Multiply(rotationTransform);

            // Flipping the X sign gives (sin a, cos a, 0). Example: a = 0 gives (0, 1, 0); a = π/2
            // gives BasisY (-1, 0, 0) and true north (1, 0, 0).
            this._TrueNorthDirection = new Vector(
                -this.ProjectPositionTransformBasisY.X,
                this.ProjectPositionTransformBasisY.Y,
                this.ProjectPositionTransformBasisY.Z);
        }

        public JObject ToJsonObject()
        {
            var ao = new JObject();

            // 3.281 approximates feet per metre, so dividing a Revit internal length gives metres;
            // the same divisor is used for each exported length except the bounding box corners.
            ao.Add("groundLevel", this.GroundLevel / 3.281);
            ao.Add("plinthLevel", this.PlinthLevel / 3.281);
            ao.Add("roomsWinterPeriodTemperature", this.RoomsWinterPeriodTemperature);
            ao.Add("roomsSummerPeriodTemperature", this.RoomsSummerPeriodTemperature);
            ao.Add("shaftsWinterPeriodTemperature", this.ShaftsWinterTemperature);
            ao.Add("shaftsSummerPeriodTemperature", this.ShaftsSummerTemperature);
            ao.Add("maxDistanceBetweenPairedBoundaries", this.MaxDistanceBetweenPairedBoundaries / 3.281);
            ao.Add("selectedPhase", this.SelectedPhase);
            // Enums are written by name, not by numeric value.
            ao.Add("collectType", this.CollectType.ToString());
            ao.Add("creationType", this.CreationType.ToString());
            ao.Add("dontSplitVerticalSurfacesByZones", this.DontSplitVerticalSurfacesByZones);
            ao.Add("PassMiddleBasedLevelsWhileBuildingVerticalSurfaces", this.PassMiddleBasedLevelsWhileBuildingVerticalSurfaces);
            ao.Add("dontGetOtherPhasesElements", this.DontGetOtherPhasesElements);
            ao.Add("collectRoomsBaseLevels", this.CollectRoomsBaseLevels);
            ao.Add("collectSelectedLevels", this.CollectSelectedLevels);
            ao.Add("createRoomContourByBoundaries", this.CreateRoomContourByBoundaries);
            ao.Add("createRadiators", this.CreateRadiators);


            var jsNames = new JArray();
            foreach (var s in this.SelectedSectionNames.Keys)
            {
                jsNames.Add(s);
            }
            ao.Add("selectedSectionNames", jsNames);

            var jsLevels = new JArray();
            // Each level becomes an object with its name and its elevation converted to metres.
            foreach (var kvp in this.SelectedLevels)
            {
                var jo = new JObject();
                jo["name"] = kvp.Value;
                jo["elevation"] = kvp.Key / 3.281;
                jsLevels.Add(jo);
            }
            ao.Add("selectedLevels", jsLevels);

            var jsLevelTypes = new JArray();
            // Level types are keyed by unique ID and serialized through LevelType's own
            // ToJsonObject.
            foreach (var kvp in this.SelectedLevelTypes)
            {
                var jo = new JObject();
                jo["uniqueId"] = kvp.Key;
                jo["levelType"] = kvp.Value.ToJsonObject();
                jsLevelTypes.Add(jo);
            }
            ao.Add("selectedLevelTypes", jsLevelTypes);

            var jsFamilyNames = new JArray();
            foreach (var s in this.SelectedFamilies.Keys)
            {
                jsFamilyNames.Add(s);
            }
            ao.Add("selectedFamilies", jsFamilyNames);

            var notExistingFamilies = new JArray();
            foreach (var s in this.SelectedFamiliesToExist.Keys)
            {
                notExistingFamilies.Add(s);
            }
            ao.Add("familiesToExist", notExistingFamilies);

            // These vectors come from SetTrueNorthDirection; only the three basis vectors of the
            // transform are exported, not its origin.
            ao.Add("trueNorthDirection", this.TrueNorthDirection.ToJsonObject());
            ao.Add("projectPosTransX", this.ProjectPositionTransformBasisX.ToJsonObject());
            ao.Add("projectPosTransY", this.ProjectPositionTransformBasisY.ToJsonObject());
            ao.Add("projectPosTransZ", this.ProjectPositionTransformBasisZ.ToJsonObject());
            ao.Add("projectElevation", this.ProjectPosition.Elevation / 3.281);
            // Latitude and longitude are written as read from SiteLocation, with no unit
            // conversion.
            ao.Add("projectLatitude", this._ProjectLatitude);
            ao.Add("projectLongitude", this._ProjectLongitude);
            ao.Add("applicationName", this._Document.Title);

            // The box is exported only when the box and both level IDs are set and both IDs
            // resolve to Level elements in the document; otherwise the boundingBox key is absent.
            if (ModelBoundingBox != null && BoundingBoxBottomLevelId != null && BoundingBoxTopLevelId != null)
            {
                if (this._Document.GetElement(new ElementId(BoundingBoxBottomLevelId.Value)) is Level bottomLevel &&
                    this._Document.GetElement(new ElementId(BoundingBoxTopLevelId.Value)) is Level topLevel)
                {
                    // X and Y come from the stored box while Z is taken from the levels' current
                    // elevations, so moving a level changes the exported height; these corners are
                    // written without the 3.281 division.
                    var boundsMin = new Vector(ModelBoundingBox.Min.X, ModelBoundingBox.Min.Y, bottomLevel.Elevation);
                    var boundsMax = new Vector(ModelBoundingBox.Max.X, ModelBoundingBox.Max.Y, topLevel.Elevation);

                    var jsBoundsBox = new JObject()
                    {
                        { "min", boundsMin.ToJsonObject() },
                        { "max", boundsMax.ToJsonObject() }
                    };
                    ao.Add("boundingBox", jsBoundsBox);
                }
            }


            return ao;
        }
    }
}
