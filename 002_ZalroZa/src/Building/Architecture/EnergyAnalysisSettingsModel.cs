/*
 * Holds the energy analysis settings and round-trips them through a shared DocumentStorage. The
 * constructor reads the saved text and overwrites the field defaults, while SaveInternal writes
 * every field back under matching keys, so a key added on one side must be added on the other. The
 * four dictionaries are nested as separate JSON strings: the Serialize helpers build them and the
 * constructor parses them again. ValidateInternal checks the lower bound of the wall thickness.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Library.Interfaces;
using ZalroZa.Utils;
using LevelType = ZalroZa.Library.LevelType;

namespace ZalroZa.Building.Architecture
{
    /// <summary>
    /// SaveInternal and ValidateInternal override members of CloudModel, and Errors is inherited
    /// from it.
    /// </summary>
    public class EnergyAnalysisSettingsModel : CloudModel
    {
        public ArchitectureSpatialElementType SpatialElementType = ArchitectureSpatialElementType.Spaces;
        public bool DontGetOtherPhasesElements = false;
        public bool DontSplitVerticalSurfacesByZones = false;
        public string Phase = "";

        /// <summary>
        /// Only the keys are persisted, and loading sets each loaded key to true.
        /// </summary>
        public Dictionary<string, bool> SelectedSectionNames = new();
        /// <summary>
        /// Keyed by elevation, so two levels at the same elevation share one entry.
        /// </summary>
        public Dictionary<double, string> SelectedLevels = new();
        public Dictionary<string, LevelType> SelectedLevelTypes = new();
        /// <summary>
        /// Only the keys are persisted, and loading sets each loaded key to true.
        /// </summary>
        public Dictionary<string, bool> SelectedFamiliesToExist = new Dictionary<string, bool>();
        public bool PassMiddleBasedLevelsWhileBuildingVerticalSurfaces = false;
        public double GroundLevel = 0;
        public double PlinthLevel = 0;
        public bool CollectRoomsBaseLevels = false;
        public bool CollectSelectedLevels = false;
        public bool CreateSpacesAtSlabsLevels = false;
        public bool CreateRadiators = false;

        public double MaxWallThickness = 0.55;

        /// <summary>
        /// Wraps the document passed to the constructor, and SaveInternal writes to its
        /// RevitDocument.
        /// </summary>
        private CloudDocument _CloudDocument;
        public double RoomsSummerPeriodTemperature = 22;
        public double RoomsWinterPeriodTemperature = 22;
        public double ShaftsWinterTemperature = 22;
        public double ShaftsSummerTemperature = 22;

        /// <summary>
        /// The settings live in the document, as one JSON text.
        /// </summary>
        private static readonly DocumentStorage Storage = new DocumentStorage(new Guid("3c5d8e2a-6b41-4f0e-9a57-2d1f8c6b7e90"), "ZalroZaEnergyAnalysisSettings");

        /// <summary>
        /// Reads the settings saved in the document; a document without them gives the defaults.
        /// </summary>
        public EnergyAnalysisSettingsModel(Document document)
        {
            _CloudDocument = new CloudDocument(document);
            var saved = Storage.Read(document);
            // Field initializers have already run, so returning here keeps every default.
            if (saved == null)
            {
                return;
            }

            // Each key is read with an explicit cast. A missing boolean or number key makes the
            // cast throw, and an unknown name makes Enum.Parse throw, so a partial saved text
            // aborts construction. A missing phase only gives null.
            var settings = JObject.Parse(saved);
            SpatialElementType = Enum.Parse<ArchitectureSpatialElementType>((string)settings["spatialElementType"]);
            DontGetOtherPhasesElements = (bool)settings["dontGetOtherPhasesElements"];
            DontSplitVerticalSurfacesByZones = (bool)settings["dontSplitVerticalSurfacesByZones"];
            Phase = (string)settings["phase"];
            PassMiddleBasedLevelsWhileBuildingVerticalSurfaces = (bool)settings["passMiddleBasedLevelsWhileBuildingVerticalSurfaces"];
            GroundLevel = (double)settings["groundLevel"];
            PlinthLevel = (double)settings["plinthLevel"];
            CollectRoomsBaseLevels = (bool)settings["collectRoomsBaseLevels"];
            CollectSelectedLevels = (bool)settings["collectSelectedLevels"];
            CreateSpacesAtSlabsLevels = (bool)settings["createSpacesAtSlabsLevels"];
            CreateRadiators = (bool)settings["createRadiators"];
            MaxWallThickness = (double)settings["maxWallThickness"];
            RoomsSummerPeriodTemperature = (double)settings["roomsSummerPeriodTemperature"];
            RoomsWinterPeriodTemperature = (double)settings["roomsWinterPeriodTemperature"];
            ShaftsWinterTemperature = (double)settings["shaftsWinterTemperature"];
            ShaftsSummerTemperature = (double)settings["shaftsSummerTemperature"];

            // The nested lists are stored as JSON strings, so each one is parsed a second time.
            // Assigning through the indexer lets a later duplicate key overwrite an earlier one.
            foreach (var level in JObject.Parse((string)settings["selectedLevels"])["levels"])
            {
                SelectedLevels[(double)level["elevation"]] = (string)level["name"];
            }
            foreach (var section in JObject.Parse((string)settings["selectedSectionNames"])["sections"])
            {
                SelectedSectionNames[(string)section["number"]] = true;
            }
            foreach (var level in JObject.Parse((string)settings["selectedLevelTypes"])["levels"])
            {
                // locationType is stored as the enum's integer in text form, so it is read back
                // with int.Parse before the cast.
                SelectedLevelTypes[(string)level["levelGuid"]] = new LevelType((string)level["type"], (LevelType.LocationType)int.Parse((string)level["locationType"]))
                {
                    ParentGuid = (string)level["parentGuid"],
                    IsBaseLevel = (bool)level["isBaseLevel"]
                };
            }
            foreach (var family in JObject.Parse((string)settings["selectedFamiliesToExist"])["families"])
            {
                SelectedFamiliesToExist[(string)family["guid"]] = true;
            }
        }

        /// <summary>
        /// Writes the settings to the document.
        /// </summary>
        public override void SaveInternal()
        {
            // The key names here must match the names read in the constructor, or the next load
            // throws or loses the value.
            var settings = new JObject
            {
                { "spatialElementType", SpatialElementType.ToString() },
                { "dontGetOtherPhasesElements", DontGetOtherPhasesElements },
                { "dontSplitVerticalSurfacesByZones", DontSplitVerticalSurfacesByZones },
                { "phase", Phase },
                { "passMiddleBasedLevelsWhileBuildingVerticalSurfaces", PassMiddleBasedLevelsWhileBuildingVerticalSurfaces },
                { "groundLevel", GroundLevel },
                { "plinthLevel", PlinthLevel },
                { "collectRoomsBaseLevels", CollectRoomsBaseLevels },
                { "collectSelectedLevels", CollectSelectedLevels },
                { "createSpacesAtSlabsLevels", CreateSpacesAtSlabsLevels },
                { "createRadiators", CreateRadiators },
                { "maxWallThickness", MaxWallThickness },
                { "roomsSummerPeriodTemperature", RoomsSummerPeriodTemperature },
                { "roomsWinterPeriodTemperature", RoomsWinterPeriodTemperature },
                { "shaftsWinterTemperature", ShaftsWinterTemperature },
                { "shaftsSummerTemperature", ShaftsSummerTemperature },
                { "selectedLevels", SerializeSelectedLevels() },
                { "selectedSectionNames", SerializeSectionNumbers() },
                { "selectedLevelTypes", SerializeSelectedTypicalLevels() },
                { "selectedFamiliesToExist", SerializeSelectedFamilies() }
            };

            Storage.Write(_CloudDocument.RevitDocument, settings.ToString(Formatting.None), "Save energy analysis settings");
        }

        /// <summary>
        /// Example: an entry 12.5 with name L2 becomes the string
        /// {"levels":[{"elevation":12.5,"name":"L2"}]}.
        /// </summary>
        private string SerializeSelectedLevels()
        {
            var selectedLevelsJson = new JObject();
            var levelValues = new JArray();
            foreach (var levelName in SelectedLevels)
            {
                var levelValue = new JObject();
                levelValue.Add("elevation", levelName.Key);
                levelValue.Add("name", levelName.Value);
                levelValues.Add(levelValue);
            }

            selectedLevelsJson.Add("levels", levelValues);
            return JsonConvert.SerializeObject(selectedLevelsJson, Formatting.None);
        }
        
        /// <summary>
        /// Writes only the keys, so an entry set to false is stored the same way as one set to
        /// true.
        /// </summary>
        private string SerializeSectionNumbers()
        {
            var sections = new JObject();
            var sectionValues = new JArray();
            foreach (var sectionValue in SelectedSectionNames)
            {
                var sectionNumber = new JObject();
                sectionNumber.Add("number", sectionValue.Key);
                sectionValues.Add(sectionNumber);
            }

            sections.Add("sections", sectionValues);
            return JsonConvert.SerializeObject(sections, Formatting.None);
        }
        
        /// <summary>
        /// locationType is written as the string form of the enum's integer, which is the form the
        /// constructor parses.
        /// </summary>
        private string SerializeSelectedTypicalLevels()
        {
            var selectedLevelsJson = new JObject();
            var levelValues = new JArray();
            foreach (var levelName in SelectedLevelTypes)
            {
                var levelValue = new JObject();
                levelValue.Add("type", levelName.Value.Type);
                levelValue.Add("levelGuid", levelName.Key);
                levelValue.Add("parentGuid", levelName.Value.ParentGuid);
                levelValue.Add("locationType", ((int)levelName.Value.LevelLocationType).ToString());
                levelValue.Add("isBaseLevel", levelName.Value.IsBaseLevel);
                levelValues.Add(levelValue);
            }

            selectedLevelsJson.Add("levels", levelValues);
            return JsonConvert.SerializeObject(selectedLevelsJson, Formatting.None);
        }
        
        /// <summary>
        /// Writes only the keys, so the true or false values are not stored.
        /// </summary>
        private string SerializeSelectedFamilies()
        {
            var selectedFamiliesJson = new JObject();
            var familyValues = new JArray();
            foreach (var elementGuid in SelectedFamiliesToExist)
            {
                var familyValue = new JObject();
                familyValue.Add("guid", elementGuid.Key);
                familyValues.Add(familyValue);
            }

            selectedFamiliesJson.Add("families", familyValues);
            return JsonConvert.SerializeObject(selectedFamiliesJson, Formatting.None);
        }

        public override void ValidateInternal()
        {
            // Values below 0.1 add an error, and exactly 0.1 passes. The bound is compared against
            // the raw field value.
            if (MaxWallThickness < 0.1)
                Errors.Add("Максимальная толщина стены должна быть не менее 0.1 м.");
        }
    }
}
