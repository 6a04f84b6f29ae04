// Stand-in for the Revit API (the host program, which is not to be had here): plain types that
// keep what they are given; what only Revit computes comes back empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class Area : SpatialElement
    {
    }

    public class BasePoint : Element
    {
        /// <summary>
        /// Always null here; Revit gives the document's project base point element.
        /// </summary>
        public static BasePoint GetProjectBasePoint(Document document) => default;

        public bool IsShared { get; set; }

        public XYZ Position { get; set; }
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Areas = -2008999,
        OST_Ceilings = -2008998,
        OST_Columns = -2008997,
        OST_CurtaSystem = -2008996,
        OST_CurtainWallMullions = -2008995,
        OST_CurtainWallPanels = -2008994,
        OST_DesignOptions = -2008993,
        OST_Doors = -2008992,
        OST_FlexPipeCurves = -2008991,
        OST_Floors = -2008990,
        OST_GenericModel = -2000151,
        OST_Levels = -2008989,
        OST_Lines = -2008988,
        OST_MEPSpaceSeparationLines = -2008987,
        OST_MEPSpaces = -2008986,
        OST_Mass = -2008985,
        OST_PipeAccessory = -2008984,
        OST_PipeCurves = -2008983,
        OST_PipeFitting = -2008982,
        OST_PlaceHolderPipes = -2008981,
        OST_ProjectBasePoint = -2008980,
        OST_ProjectInformation = -2008979,
        OST_Ramps = -2008978,
        OST_Roofs = -2008977,
        OST_RoomSeparationLines = -2008976,
        OST_Rooms = -2008975,
        OST_StructuralColumns = -2008974,
        OST_StructuralFoundation = -2008973,
        OST_Walls = -2008972,
        OST_Windows = -2008971,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        ACTUAL_MAX_RIDGE_HEIGHT_PARAM = -1001705,
        CEILING_HEIGHTABOVELEVEL_PARAM = -1002300,
        FAMILY_BASE_LEVEL_OFFSET_PARAM = -1008999,
        FAMILY_HEIGHT_PARAM = -1008998,
        FAMILY_TOP_LEVEL_OFFSET_PARAM = -1008997,
        FAMILY_TOP_LEVEL_PARAM = -1008996,
        FASCIA_HEIGHT_OFFSET_PARAM = -1008995,
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001951,
        HOST_BASE_LEVEL_PARAM = -1008994,
        IFC_GUID = -1008993,
        LEVEL_ELEV = -1008992,
        LEVEL_RELATIVE_BASE_TYPE = -1008991,
        OPTION_SET_ID = -1008001,
        ROOF_BASE_LEVEL_PARAM = -1001651,
        ROOF_CONSTRAINT_LEVEL_PARAM = -1008990,
        ROOF_EAVE_HEIGHT = -1008989,
        ROOF_LEVEL_HEIGHT_OFFSET_PARAM = -1001652,
        ROOF_LEVEL_OFFSET_PARAM = -1001701,
        ROOM_BOUNDING = -1008988,
        ROOM_DESIGN_HEATING_LOAD_PARAM = -1008987,
        ROOM_DESIGN_COOLING_LOAD_PARAM = -1008000,
        ROOM_LOWER_OFFSET = -1008986,
        ROOM_NAME = -1008985,
        ROOM_NUMBER = -1008984,
        ROOM_PHASE = -1008983,
        ROOM_UPPER_LEVEL = -1008982,
        ROOM_UPPER_OFFSET = -1008981,
        STRUCTURAL_ELEMENT_CATEGORY = -1008980,
        WALL_ATTR_ROOM_BOUNDING = -1008979,
        WALL_BASE_OFFSET = -1008978,
        WALL_HEIGHT_TYPE = -1008977,
        WALL_TOP_OFFSET = -1008976,
        WALL_USER_HEIGHT_PARAM = -1008975,
    }

    /// <summary>
    /// The document's categories: a built-in category is there when first asked for.
    /// </summary>
    public class Categories : APIObjectList<Category>
    {
        public bool Contains(string name) => Items.Any(c => c.Name == name);

        public Category NewSubcategory(Category parentCategory, string name)
        {
            var category = new Category(parentCategory.BuiltInCategory, name) { Parent = parentCategory };
            Items.Add(category);
            return category;
        }

        public Category get_Item(BuiltInCategory builtInCategory)
        {
            var category = Items.FirstOrDefault(c => c.BuiltInCategory == builtInCategory && c.Parent == null);
            if (category == null)
            {
                category = new Category(builtInCategory);
                Items.Add(category);
            }

            return category;
        }

        public Category get_Item(string name) => Items.FirstOrDefault(c => c.Name == name);
    }

    public class Ceiling : CeilingAndFloor
    {
    }

    public class CeilingAndFloor : HostObject
    {
    }

    public class Color
    {
        public byte Blue { get; set; }

        public byte Green { get; set; }

        public byte Red { get; set; }
    }

    public class CompoundStructure
    {
        public int LayerCount { get; set; }

        /// <summary>
        /// GetLayers always gives an empty list and SetLayers below keeps nothing, so layers set
        /// here are never read back; Revit returns and stores the structure's layers.
        /// </summary>
        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>();

        /// <summary>
        /// Always null here for any layer number; Revit gives the material id of that layer.
        /// </summary>
        public ElementId GetMaterialId(int number) => default;

        public void SetLayers(IList<CompoundStructureLayer> compoundStructureLayers)
        {
        }
    }

    public class CompoundStructureLayer
    {
        /// <summary>
        /// The width, function and material passed in are dropped, so Width stays 0 until it is
        /// set; Revit's layer takes them from these arguments.
        /// </summary>
        public CompoundStructureLayer(double value, MaterialFunctionAssignment materialFunctionAssignment, ElementId elementId)
        {
        }

        public double Width { get; set; }
    }

    public class Connector
    {
        public Element Owner { get; set; }

        public MEPConnectorInfo GetMEPConnectorInfo() => default;
    }

    public class CurtainGrid : APIObject
    {
        /// <summary>
        /// Both always empty here; Revit lists the ids of the grid's mullions and panels.
        /// </summary>
        public ICollection<ElementId> GetMullionIds() => new List<ElementId>();

        public ICollection<ElementId> GetPanelIds() => new List<ElementId>();
    }

    public class CurtainGridSet : APIObjectList<CurtainGrid>
    {
    }

    public class CurtainSystem : HostObject
    {
        public CurtainGridSet CurtainGrids { get; set; }
    }

    public class CurveElement : Element
    {
        public Element LineStyle { get; set; }
    }

    public class Definition
    {
        public Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class DefinitionGroups : APIObjectList<DefinitionGroup>
    {
    }

    public class Definitions : APIObjectList<Definition>
    {
    }

    public class DesignOption : Element
    {
        /// <summary>
        /// Always InvalidElementId here, as if the main model were active; Revit gives the id of
        /// the active design option when one is active.
        /// </summary>
        public static ElementId GetActiveDesignOptionId(Document document) => ElementId.InvalidElementId;

        public bool IsPrimary { get; set; }
    }

    public class DirectShape : Element
    {
    }

    public class ElementArray : APIObjectList<Element>
    {
    }

    public class ElementSet : APIObjectList<Element>
    {
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Copies nothing and always gives an empty list; Revit copies the elements into the target
        /// document and returns the ids of the copies.
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementIds, Document document2, Transform transform, CopyPasteOptions copyPasteOptions) => new List<ElementId>();
    }

    public class ElementType : Element
    {
        /// <summary>
        /// Always null here; Revit makes a new type under the given name and returns it.
        /// </summary>
        public ElementType Duplicate(string text) => default;
    }

    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name) : base(name)
        {
        }

        public Guid GUID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The data type word of the shared parameter file (TEXT, INTEGER, NUMBER, YESNO, LENGTH ...).
        /// </summary>
        public string DataType { get; set; }

        public bool Visible { get; set; } = true;

        public string Description { get; set; } = string.Empty;
    }

    public class ExternalFileReference
    {
    }

    public class ExtrusionRoof : RoofBase
    {
    }

    public class FailureHandlingOptions
    {
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }
    }

    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithCommit = 1,
    }

    public class FailuresAccessor
    {
        /// <summary>
        /// Does nothing here, and GetFailureMessages below is always empty, so a preprocessor run
        /// against this accessor sees no failures; Revit reports and deletes the transaction's
        /// warnings.
        /// </summary>
        public void DeleteAllWarnings()
        {
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>();
    }

    public class FamilyInstance : Element
    {
        public Element Host { get; set; }

        public FamilySymbol Symbol { get; set; }

        /// <summary>
        /// Always empty here; Revit lists the instance's nested shared components.
        /// </summary>
        public ICollection<ElementId> GetSubComponentIds() => new List<ElementId>();
    }

    public class FamilyManager
    {
        /// <summary>
        /// Every member of this class is empty here: AddParameter and both get_Parameter give null
        /// and the Set and SetFormula calls keep nothing, where Revit adds, finds and sets family
        /// parameters.
        /// </summary>
        public FamilyParameter AddParameter(ExternalDefinition externalDefinition, ForgeTypeId forgeTypeId, bool flag) => default;

        public void Set(FamilyParameter familyParameter, double value)
        {
        }

        public void Set(FamilyParameter familyParameter, int number)
        {
        }

        public void Set(FamilyParameter familyParameter, string text)
        {
        }

        public void SetFormula(FamilyParameter familyParameter, string text)
        {
        }

        public FamilyParameter get_Parameter(Definition definition) => default;

        public FamilyParameter get_Parameter(string text) => default;
    }

    public class FamilyParameter
    {
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }

        public string FamilyName { get; set; }
    }

    public class FilledRegion : Element
    {
        public IList<CurveLoop> Boundaries { get; } = new List<CurveLoop>();

        public IList<CurveLoop> GetBoundaries() => Boundaries;
    }

    public class FillPattern
    {
        public bool IsSolidFill { get; set; }
    }

    public class FillPatternElement : Element
    {
        /// <summary>
        /// Always null here; Revit gives the element's fill pattern.
        /// </summary>
        public FillPattern GetFillPattern() => default;
    }

    public class Floor : CeilingAndFloor
    {
    }

    public class FloorType : HostObjAttributes
    {
    }

    public class FootPrintRoof : RoofBase
    {
    }

    public class GraphicsStyle : Element
    {
    }

    public enum GraphicsStyleType
    {
        Projection = 0,
    }

    public class Group : Element
    {
        public GroupType GroupType { get; set; }

        public IList<ElementId> MemberIds { get; set; } = new List<ElementId>();

        public IList<ElementId> GetMemberIds() => MemberIds;
    }

    public class GroupSet : APIObjectList<Group>
    {
    }

    public class GroupType : ElementType
    {
        public GroupSet Groups { get; } = new GroupSet();
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Data { get; set; }

        public static ForgeTypeId IdentityData { get; set; }
    }

    public class HostObjAttributes : ElementType
    {
        public ThermalProperties ThermalProperties { get; set; }

        /// <summary>
        /// Always null here, and SetCompoundStructure keeps nothing; Revit gives the type's layered
        /// structure where it has one.
        /// </summary>
        public CompoundStructure GetCompoundStructure() => default;

        public void SetCompoundStructure(CompoundStructure compoundStructure)
        {
        }
    }

    public class HostObject : Element
    {
    }

    public static class HostObjectUtils
    {
        /// <summary>
        /// All three always give empty lists; Revit returns references to the host's bottom, side
        /// and top faces.
        /// </summary>
        public static IList<Reference> GetBottomFaces(HostObject hostObject) => new List<Reference>();

        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType shellLayerType) => new List<Reference>();

        public static IList<Reference> GetTopFaces(HostObject hostObject) => new List<Reference>();
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class ImportInstance : Element
    {
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name) : base(name)
        {
        }

        public BuiltInParameter BuiltInParameter { get; set; } = BuiltInParameter.INVALID;

        public bool VariesAcrossGroups { get; private set; }

        public ICollection<ElementId> SetAllowVaryBetweenGroups(Document document, bool allowVaryBetweenGroups)
        {
            VariesAcrossGroups = allowVaryBetweenGroups;
            return new List<ElementId>();
        }
    }

    public class LevelType : ElementType
    {
    }

    public class Material : Element
    {
        public Color Color { get; set; }

        public Color SurfaceBackgroundPatternColor { get; set; }

        public ElementId SurfaceBackgroundPatternId { get; set; }

        public Color SurfaceForegroundPatternColor { get; set; }

        public ElementId SurfaceForegroundPatternId { get; set; }

        public int Transparency { get; set; }
    }

    public enum MaterialFunctionAssignment
    {
        Structure = 0,
    }

    public class MEPFamilyConnectorInfo : MEPConnectorInfo
    {
        public ElementId GetAssociateFamilyParameterId(ElementId elementId) => default;
    }

    public class ModelCurve : CurveElement
    {
        public Curve GeometryCurve { get; set; }

        public SketchPlane SketchPlane { get; set; }
    }

    public class ModelCurveArray : APIObjectList<ModelCurve>
    {
    }

    public class Options
    {
        public Options()
        {
        }

        public bool ComputeReferences { get; set; }

        public ViewDetailLevel DetailLevel { get; set; }

        public bool IncludeNonVisibleObjects { get; set; }

        public View View { get; set; }
    }

    public class Panel : FamilyInstance
    {
        public ElementId FindHostPanel() => default;
    }

    public class ParameterElement : Element
    {
        internal InternalDefinition Definition { get; set; }

        public InternalDefinition GetDefinition() => Definition;
    }

    public class Phase : Element
    {
    }

    public class PhaseArray : APIObjectList<Phase>
    {
    }

    public class PlanCircuit : APIObject
    {
        public bool IsRoomLocated { get; set; }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public UV PointInside { get; set; }

        public UV GetPointInside() => PointInside;
    }

    public class PlanCircuitSet : APIObjectList<PlanCircuit>
    {
    }

    public class PlanTopology : APIObject
    {
        public PlanCircuitSet Circuits { get; set; } = new PlanCircuitSet();
    }

    public class ProjectInfo : Element
    {
    }

    public class ProjectLocation : Element
    {
        public ProjectPosition ProjectPosition { get; set; } = new ProjectPosition();

        public Transform TotalTransform { get; set; } = Transform.Identity;

        /// <summary>
        /// The point is ignored and the same stored position comes back for any point; Revit
        /// computes the position at the given point.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => ProjectPosition;

        public Transform GetTotalTransform() => new Transform(TotalTransform);
    }

    public class ProjectPosition
    {
        public double Angle { get; set; }

        public double EastWest { get; set; }

        public double Elevation { get; set; }

        public double NorthSouth { get; set; }
    }

    public class Reference
    {
        public Reference(Element element, GeometryObject geometryObject = null)
        {
            ElementId = element.Id;
            GeometryObject = geometryObject;
        }

        public ElementId ElementId { get; set; }

        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// The face or edge of the element's geometry that the reference names.
        /// </summary>
        public GeometryObject GeometryObject { get; }
    }

    public class RevitLinkInstance : Element
    {
        public Document LinkDocument { get; set; }

        public Transform TotalTransform { get; set; } = Transform.Identity;

        public Document GetLinkDocument() => LinkDocument;

        public Transform GetTotalTransform() => new Transform(TotalTransform);
    }

    public class RevitLinkType : ElementType
    {
        /// <summary>
        /// Always null here; Revit gives the reference to the link's file.
        /// </summary>
        public ExternalFileReference GetExternalFileReference() => default;
    }

    public class RoofBase : HostObject
    {
        public CurtainGridSet CurtainGrids { get; set; }

        public RoofType RoofType { get; set; }
    }

    public class RoofType : HostObjAttributes
    {
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public enum ShellLayerType
    {
        Exterior = 0,
    }

    public class SiteLocation : Element
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }

        public static SketchPlane Create(Document document, Plane plane) => document.Add(new SketchPlane { Plane = plane });
    }

    public class SolidOptions
    {
        public SolidOptions(ElementId elementId, ElementId elementId2)
        {
        }
    }

    public enum SpatialElementBoundaryLocation
    {
        Center = 0,
    }

    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryOptions()
        {
        }

        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }

        public bool StoreFreeBoundaryFaces { get; set; }
    }

    public class SunAndShadowSettings : Element
    {
        public int ActiveFrame { get; set; }

        /// <summary>
        /// Both give 0 for any frame; Revit computes the sun's altitude and azimuth for the frame.
        /// </summary>
        public double GetFrameAltitude(double value) => 0;

        public double GetFrameAzimuth(double value) => 0;
    }

    public class ThermalProperties
    {
        public double HeatTransferCoefficient { get; set; }
    }

    public class View : Element
    {
        public SketchPlane SketchPlane { get; set; }

        public SunAndShadowSettings SunAndShadowSettings { get; set; }

        /// <summary>
        /// Does nothing here; Revit hides or shows the category in this view.
        /// </summary>
        public void SetCategoryHidden(ElementId elementId, bool flag)
        {
        }
    }

    public enum ViewDetailLevel
    {
        Coarse = 0,
        Fine = 1,
    }

    public enum ViewFamily
    {
        FloorPlan = 0,
        StructuralPlan = 1,
    }

    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }

    public class ViewPlan : View
    {
        public Level GenLevel { get; set; }

        public ElementId ViewFamilyTypeId { get; set; }

        /// <summary>
        /// Adds a plan view of the level, of the view family type.
        /// </summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var level = (Level)document.GetElement(levelId);
            return document.Add(new ViewPlan
            {
                GenLevel = level,
                ViewFamilyTypeId = viewFamilyTypeId,
                Name = level.Name,
                SketchPlane = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, level.Elevation)))
            });
        }
    }

    public class Wall : HostObject
    {
        public CurtainGrid CurtainGrid { get; set; }

        public WallType WallType { get; set; }
    }

    public class WallFoundation : Element
    {
        public ElementId WallId { get; set; }
    }

    public enum WallKind
    {
        Curtain = 0,
        Basic = 1,
    }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; set; }

        public double Width { get; set; }
    }
}
