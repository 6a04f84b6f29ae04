// Stand-in for the Revit API (the host program, which is not to be had here): a document holds
// its elements in memory, collectors filter them, transactions keep what is done inside them (a
// roll-back takes back the elements added or deleted since the start), and elements and
// parameters keep what they are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(int id)
        {
            Value = id;
        }

        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory category) : this((int)category)
        {
        }

        public ElementId(BuiltInParameter parameter) : this((int)parameter)
        {
        }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public long Value { get; }

        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => other is not null && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as ElementId);

        public override int GetHashCode() => Value.GetHashCode();

        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);

        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);

        public override string ToString() => Value.ToString();
    }

    public class Category
    {
        public Category(BuiltInCategory builtInCategory, string name = null)
        {
            Id = new ElementId(builtInCategory);
            BuiltInCategory = builtInCategory;
            Name = name ?? builtInCategory.ToString();
        }

        public ElementId Id { get; }

        public BuiltInCategory BuiltInCategory { get; }

        public string Name { get; set; }

        public Category Parent { get; set; }

        public Material Material { get; set; }

        public Color LineColor { get; set; }

        public CategoryType CategoryType { get; set; } = CategoryType.Model;

        private readonly Dictionary<GraphicsStyleType, int> _LineWeights = new Dictionary<GraphicsStyleType, int>();

        /// <summary>
        /// Each call gives a new style that belongs to no document and carries only the category's
        /// name, whatever the style type. Revit gives the category's graphics style element for
        /// that type.
        /// </summary>
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) => new GraphicsStyle { Name = Name };

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) => _LineWeights[graphicsStyleType] = lineWeight;

        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) => _LineWeights.TryGetValue(graphicsStyleType, out var weight) ? weight : null;
    }

    public enum CategoryType
    {
        Invalid,
        Model,
        Annotation,
        Internal,
        AnalyticalModel
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    /// <summary>
    /// A parameter keeps the value it is set to; its storage type is fixed by the first value.
    /// </summary>
    public class Parameter
    {
        private object _Value;

        public Parameter(Definition definition, object value = null, bool isReadOnly = false)
        {
            Definition = definition;
            IsReadOnly = isReadOnly;
            if (value != null)
            {
                Store(value);
            }
        }

        public Definition Definition { get; }

        public bool IsReadOnly { get; set; }

        public bool IsShared => Definition is ExternalDefinition;

        public StorageType StorageType { get; private set; }

        public bool HasValue => _Value != null;

        public Element Element { get; internal set; }

        /// <summary>
        /// Storing a value of another kind changes StorageType here. In Revit, a parameter's
        /// storage type comes from its definition and no value changes it.
        /// </summary>
        private void Store(object value)
        {
            switch (value)
            {
                case ElementId id:
                    StorageType = StorageType.ElementId;
                    _Value = id;
                    break;
                case string text:
                    StorageType = StorageType.String;
                    _Value = text;
                    break;
                case double or float:
                    StorageType = StorageType.Double;
                    _Value = Convert.ToDouble(value);
                    break;
                case int or long or bool:
                    StorageType = StorageType.Integer;
                    _Value = Convert.ToInt32(value);
                    break;
                default:
                    throw new ArgumentException("Unsupported parameter value " + value);
            }
        }

        private bool Set(object value)
        {
            if (IsReadOnly)
            {
                return false;
            }

            Store(value);
            return true;
        }

        public bool Set(double value) => Set((object)value);

        public bool Set(int value) => Set((object)value);

        public bool Set(string value) => value == null ? Clear() : Set((object)value);

        public bool Set(ElementId value) => Set((object)value);

        private bool Clear()
        {
            _Value = null;
            return true;
        }

        public double AsDouble() => _Value is double d ? d : _Value is int i ? i : 0;

        public int AsInteger() => _Value is int i ? i : 0;

        public string AsString() => _Value as string;

        public ElementId AsElementId() => _Value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// Gives the stored value's plain ToString, and an element id as its number, with no unit
        /// formatting or conversion from internal units. Revit formats the value as its user
        /// interface shows it.
        /// </summary>
        public string AsValueString() => _Value?.ToString();
    }

    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> _BuiltInParameters = new Dictionary<BuiltInParameter, Parameter>();
        private readonly List<Parameter> _Parameters = new List<Parameter>();

        public Document Document { get; internal set; }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public string UniqueId { get; set; } = Guid.NewGuid().ToString();

        public virtual string Name { get; set; } = string.Empty;

        public Category Category { get; set; }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public Location Location { get; set; }

        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;

        public DesignOption DesignOption { get; set; }

        public bool IsValidObject => Document != null;

        /// <summary>
        /// The element's geometry, as the test or the model gave it.
        /// </summary>
        public GeometryElement Geometry { get; set; }

        public BoundingBoxXYZ BoundingBox { get; set; }

        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        public ICollection<ElementId> MaterialIds { get; } = new List<ElementId>();

        public ICollection<ElementId> DependentElementIds { get; } = new List<ElementId>();

        public IEnumerable<Parameter> Parameters => _BuiltInParameters.Values.Concat(_Parameters);

        private readonly Dictionary<Guid, ExtensibleStorage.Entity> _Entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) =>
            _Entities.TryGetValue(schema.GUID, out var entity) ? entity : new ExtensibleStorage.Entity();

        public void SetEntity(ExtensibleStorage.Entity entity) => _Entities[entity.Schema.GUID] = entity;

        public ElementId GetTypeId() => TypeId;

        public bool HasPhases() => CreatedPhaseId != ElementId.InvalidElementId;

        /// <summary>
        /// The options are ignored and the same geometry object comes back on every call. Revit
        /// builds the geometry for the options' view and detail level.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;

        /// <summary>
        /// The view is ignored here. When a view is passed, Revit gives the box as the element
        /// appears in that view.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox ?? Geometry?.GetBoundingBox();

        /// <summary>
        /// Paint materials are never reported here. With true, Revit gives the ids of the materials
        /// painted on the element's faces.
        /// </summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => returnPaintMaterials ? new List<ElementId>() : MaterialIds.ToList();

        public ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
            DependentElementIds.Where(id => filter == null || filter.PassesElement(Document?.GetElement(id))).ToList();

        /// <summary>
        /// The face or edge a reference names, looked up in the element's own geometry.
        /// </summary>
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference?.GeometryObject;

        /// <summary>
        /// Only built-in parameters given by SetParameter are found. A Revit element carries many
        /// built-in parameters of its own.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            _BuiltInParameters.TryGetValue(parameterId, out var parameter) ? parameter : null;

        public Parameter get_Parameter(Definition definition) =>
            _Parameters.FirstOrDefault(p => p.Definition == definition || p.Definition?.Name == definition?.Name) ?? BoundParameter(d => d.Name == definition?.Name);

        /// <summary>
        /// Built-in parameters are never found by name here, only shared and project ones. Revit's
        /// lookup by name covers built-in parameters too.
        /// </summary>
        public Parameter LookupParameter(string name) => _Parameters.FirstOrDefault(p => p.Definition?.Name == name) ?? BoundParameter(d => d.Name == name);

        /// <summary>
        /// A parameter that the document binds to the element's category (instance bindings to
        /// elements, type bindings to element types) is there from the first look.
        /// </summary>
        private Parameter BoundParameter(Func<Definition, bool> match)
        {
            var bound = Document?.ParameterBindings.FirstOrDefault(b =>
                match(b.Key) && b.Value is ElementBinding binding && Category != null && binding.Categories.Contains(Category) &&
                (binding is TypeBinding) == (this is ElementType));
            return bound?.Key == null ? null : AddParameter(bound.Value.Key);
        }

        /// <summary>
        /// Gives the element a built-in parameter (or replaces it) with the value.
        /// </summary>
        public Parameter SetParameter(BuiltInParameter parameterId, object value, bool isReadOnly = false)
        {
            var parameter = new Parameter(new InternalDefinition(parameterId.ToString()) { BuiltInParameter = parameterId }, value, isReadOnly) { Element = this };
            _BuiltInParameters[parameterId] = parameter;
            return parameter;
        }

        /// <summary>
        /// Gives the element a parameter of this definition (a shared or project parameter).
        /// </summary>
        public Parameter AddParameter(Definition definition, object value = null)
        {
            var parameter = _Parameters.FirstOrDefault(p => p.Definition?.Name == definition.Name);
            if (parameter == null)
            {
                parameter = new Parameter(definition, value) { Element = this };
                _Parameters.Add(parameter);
            }

            return parameter;
        }
    }

    /// <summary>
    /// The model's elements in memory. Added elements get the next id; a link document is another
    /// Document that a RevitLinkInstance names.
    /// </summary>
    public class Document
    {
        private readonly List<Element> _Elements = new List<Element>();
        private int _NextId = 1000;

        public Document(string title = "Project")
        {
            Title = title;
            Create = new Creation.Document(this);
        }

        public string Title { get; set; }

        public string PathName { get; set; } = string.Empty;

        public bool IsLinked { get; set; }

        public ApplicationServices.Application Application { get; set; }

        public Creation.Document Create { get; }

        public View ActiveView { get; set; }

        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();

        public SiteLocation SiteLocation { get; set; } = new SiteLocation();

        public Settings Settings { get; } = new Settings();

        public BindingMap ParameterBindings { get; } = new BindingMap();

        public PhaseArray Phases { get; } = new PhaseArray();

        internal Transaction OpenTransaction { get; set; }

        public IReadOnlyList<Element> Elements => _Elements;

        public int RegenerationCount { get; private set; }

        /// <summary>
        /// Adds the element to the document, giving it an id unless it has one.
        /// </summary>
        public T Add<T>(T element) where T : Element
        {
            if (element.Id == ElementId.InvalidElementId)
            {
                element.Id = new ElementId(_NextId++);
            }

            element.Document = this;
            _Elements.Add(element);
            if (element is Phase phase)
            {
                Phases.Append(phase);
            }

            return element;
        }

        public Element GetElement(ElementId id) => id == null ? null : _Elements.FirstOrDefault(e => e.Id == id);

        public Element GetElement(string uniqueId) => _Elements.FirstOrDefault(e => e.UniqueId == uniqueId);

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>
        /// Only the listed elements are removed, and no open transaction is needed. Revit also
        /// deletes the elements that depend on them and returns their ids too, and it refuses any
        /// change to the document outside a transaction.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            var deleted = _Elements.Where(e => elementIds.Contains(e.Id)).ToList();
            foreach (var element in deleted)
            {
                _Elements.Remove(element);
                element.Document = null;
            }

            return deleted.Select(e => e.Id).ToList();
        }

        internal List<Element> Snapshot() => _Elements.ToList();

        /// <summary>
        /// Only the list of elements is put back. Changes made since the snapshot to elements'
        /// properties or parameters stay, whereas a Revit roll-back undoes every change.
        /// </summary>
        internal void Restore(List<Element> snapshot)
        {
            foreach (var element in _Elements.Except(snapshot))
            {
                element.Document = null;
            }

            _Elements.Clear();
            _Elements.AddRange(snapshot);
            foreach (var element in snapshot)
            {
                element.Document = this;
            }
        }

        /// <summary>
        /// Only counts the calls; nothing in the model is recomputed as Revit would.
        /// </summary>
        public void Regenerate() => RegenerationCount++;

        /// <summary>
        /// The room that holds the point: its boundary encloses the point in plan, and the point
        /// lies between its level and its upper limit.
        /// </summary>
        public Architecture.Room GetRoomAtPoint(XYZ point) => SpatialElementAtPoint<Architecture.Room>(point);

        public Mechanical.Space GetSpaceAtPoint(XYZ point) => SpatialElementAtPoint<Mechanical.Space>(point);

        private T SpatialElementAtPoint<T>(XYZ point) where T : SpatialElement =>
            _Elements.OfType<T>().FirstOrDefault(e => e.Contains(point));

        /// <summary>
        /// The closed circuits of the level's room-bounding lines; a stand-in document has no plan
        /// topology of its own, so it gives the circuits set on it.
        /// </summary>
        public PlanTopology get_PlanTopology(Level level) =>
            PlanTopologies.TryGetValue(level.Id, out var topology) ? topology : new PlanTopology();

        public Dictionary<ElementId, PlanTopology> PlanTopologies { get; } = new Dictionary<ElementId, PlanTopology>();
    }

    public class ElementFilter
    {
        public virtual bool PassesElement(Element element) => true;
    }

    public class ElementQuickFilter : ElementFilter
    {
    }

    public class ElementSlowFilter : ElementFilter
    {
    }

    public class ElementLogicalFilter : ElementFilter
    {
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly ElementId _CategoryId;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            _CategoryId = new ElementId(category);
        }

        public override bool PassesElement(Element element) => element?.Category?.Id == _CategoryId;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<ElementId> _CategoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            _CategoryIds = new HashSet<ElementId>(categories.Select(c => new ElementId(c)));
        }

        public override bool PassesElement(Element element) => element?.Category != null && _CategoryIds.Contains(element.Category.Id);
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type _Type;

        public ElementClassFilter(Type type)
        {
            _Type = type;
        }

        public override bool PassesElement(Element element) => element != null && _Type.IsInstanceOfType(element);
    }

    public class ElementDesignOptionFilter : ElementQuickFilter
    {
        private readonly ElementId _DesignOptionId;

        public ElementDesignOptionFilter(ElementId designOptionId)
        {
            _DesignOptionId = designOptionId;
        }

        public override bool PassesElement(Element element) =>
            (element?.DesignOption?.Id ?? ElementId.InvalidElementId) == _DesignOptionId;
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline _Outline;

        public BoundingBoxIntersectsFilter(Outline outline)
        {
            _Outline = outline;
        }

        public override bool PassesElement(Element element)
        {
            var box = element?.get_BoundingBox(null);
            return box != null && _Outline.Intersects(new Outline(box.Min, box.Max), 0);
        }
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        private readonly List<ElementFilter> _Filters;

        public LogicalOrFilter(IList<ElementFilter> filters)
        {
            _Filters = filters.ToList();
        }

        public override bool PassesElement(Element element) => _Filters.Any(f => f.PassesElement(element));
    }

    /// <summary>
    /// Filters the document's elements; each call narrows the same collector, as in Revit.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _Elements;

        /// <summary>
        /// The collector can be enumerated with no filter applied, while Revit throws in that case.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            _Elements = document.Elements.ToList();
        }

        /// <summary>
        /// The view id is ignored, so every element of the document is collected. Revit keeps only
        /// the elements visible in that view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
        }

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            _Elements = _Elements.Where(predicate).ToList();
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesElement);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => e is not ElementType);

        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);

        public IList<Element> ToElements() => _Elements.ToList();

        public ICollection<ElementId> ToElementIds() => _Elements.Select(e => e.Id).ToList();

        public Element FirstElement() => _Elements.FirstOrDefault();

        public IEnumerator<Element> GetEnumerator() => _Elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
        Pending,
        Error,
        Proceed
    }

    public class Transaction : IDisposable
    {
        private readonly Document _Document;
        private List<Element> _Snapshot;
        private FailureHandlingOptions _FailureHandlingOptions = new FailureHandlingOptions();
        private TransactionStatus _Status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name = null)
        {
            _Document = document;
            Name = name;
        }

        public string Name { get; private set; }

        public TransactionStatus Start(string name)
        {
            Name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (_Document.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is already open in this document.");
            }

            _Snapshot = _Document.Snapshot();
            _Document.OpenTransaction = this;
            return _Status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            End();
            return _Status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            if (_Snapshot != null)
            {
                _Document.Restore(_Snapshot);
            }

            End();
            return _Status = TransactionStatus.RolledBack;
        }

        private void End()
        {
            if (_Document.OpenTransaction == this)
            {
                _Document.OpenTransaction = null;
            }
        }

        public TransactionStatus GetStatus() => _Status;

        public bool HasStarted() => _Status == TransactionStatus.Started;

        public FailureHandlingOptions GetFailureHandlingOptions() => _FailureHandlingOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _FailureHandlingOptions = options;

        public void Dispose()
        {
            if (_Status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    public class SubTransaction : IDisposable
    {
        private readonly Document _Document;
        private List<Element> _Snapshot;
        private TransactionStatus _Status = TransactionStatus.Uninitialized;

        public SubTransaction(Document document)
        {
            _Document = document;
        }

        public TransactionStatus Start()
        {
            // No open transaction is needed here. Revit lets a sub-transaction start only inside
            // an open transaction.
            _Snapshot = _Document.Snapshot();
            return _Status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => _Status = TransactionStatus.Committed;

        public TransactionStatus RollBack()
        {
            if (_Snapshot != null)
            {
                _Document.Restore(_Snapshot);
            }

            return _Status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => _Status;

        public void Dispose()
        {
            if (_Status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    public class Location : APIObject
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point, double rotation = 0)
        {
            Point = point;
            Rotation = rotation;
        }

        public XYZ Point { get; set; }

        public double Rotation { get; set; }
    }

    public class LocationCurve : Location
    {
        private readonly Dictionary<int, ElementArray> _ElementsAtJoin = new Dictionary<int, ElementArray>();

        public LocationCurve(Curve curve)
        {
            Curve = curve;
        }

        public Curve Curve { get; set; }

        /// <summary>
        /// The elements joined at the curve's start (0) or end (1).
        /// </summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            if (!_ElementsAtJoin.TryGetValue(end, out var elements))
            {
                _ElementsAtJoin[end] = elements = new ElementArray();
            }

            return elements;
        }
    }

    public class Level : Element
    {
        public double Elevation { get; set; }

        public double ProjectElevation { get; set; }

        /// <summary>
        /// Adds a level at the elevation (feet, above the project base point), with its
        /// elevation parameter.
        /// </summary>
        public static Level Create(Document document, double elevation)
        {
            var level = document.Add(new Level { Elevation = elevation, ProjectElevation = elevation, Name = "Level " + elevation, Category = new Category(BuiltInCategory.OST_Levels) });
            level.SetParameter(BuiltInParameter.LEVEL_ELEV, elevation);
            return level;
        }

        public ElementId FindAssociatedPlanViewId() =>
            new FilteredElementCollector(Document).OfType<ViewPlan>().FirstOrDefault(v => v.GenLevel?.Id == Id)?.Id ?? ElementId.InvalidElementId;
    }

    public class SpatialElement : Element
    {
        public double Area { get; set; }

        public string Number { get; set; }

        public Level Level => Document?.GetElement(LevelId) as Level;

        /// <summary>
        /// The boundary loops the element was given.
        /// </summary>
        public IList<IList<BoundarySegment>> Boundary { get; } = new List<IList<BoundarySegment>>();

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) => Boundary;

        /// <summary>
        /// Its upper bound, in feet: the upper limit's elevation plus the limit offset, or its
        /// own level plus the limit offset.
        /// </summary>
        protected virtual double TopElevation => (Level?.Elevation ?? 0) + 10;

        /// <summary>
        /// Unless a subclass overrides TopElevation, the upper bound is the level's elevation plus
        /// 10 feet, whatever upper limit and limit offset the room has. Revit uses those.
        /// </summary>
        internal bool Contains(XYZ point)
        {
            if (Level == null || point.Z < Level.Elevation - 1e-9 || point.Z > TopElevation + 1e-9)
            {
                return false;
            }

            var inside = false;
            foreach (var loop in Boundary)
            {
                foreach (var segment in loop)
                {
                    var a = segment.GetCurve().GetEndPoint(0);
                    var b = segment.GetCurve().GetEndPoint(1);
                    if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < a.X + (point.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                    {
                        inside = !inside;
                    }
                }
            }

            return inside;
        }
    }

    public class BoundarySegment
    {
        private readonly Curve _Curve;

        public BoundarySegment(Curve curve, ElementId elementId = null, ElementId linkElementId = null)
        {
            _Curve = curve;
            ElementId = elementId ?? ElementId.InvalidElementId;
            LinkElementId = linkElementId ?? ElementId.InvalidElementId;
        }

        public ElementId ElementId { get; }

        public ElementId LinkElementId { get; }

        public Curve GetCurve() => _Curve;
    }
}
