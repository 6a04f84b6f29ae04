/*
 * Gathers the host Revit document and its loaded linked documents into one list, so that elements,
 * rooms, phases and levels can be queried across all of them in a single coordinate frame. The
 * constructor builds every shared table in one pass: link instances keyed by document title,
 * per-document integer ids, project base points, project location offsets and phases. The query
 * methods walk Documents with links first and the host last, and wrap each hit in a CloudElement
 * together with a transform. That transform comes from GetTransform, which starts from the link
 * placement of GetDocumentTransform and then replaces its Z origin according to the element's
 * level.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Building.Architecture;
using ZalroZa;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using System;



namespace ZalroZa.DB
{
    public class CloudDocument
    {
        private Document _RevitDocument;
        public Document RevitDocument { get { return _RevitDocument; } }

        private List<Document> _Documents;
        public List<Document> Documents { get { return _Documents; } }

        private Dictionary<Document, int> _IdByDocument;
        /// <summary>
        /// Holds every link instance in the host, including unloaded ones whose GetLinkDocument
        /// returns null; only loaded links reach Documents and Links.
        /// </summary>
        public List<Element> _LinkedInstances = new List<Element>();
        /// <summary>
        /// Keyed by linked document title, so when several instances point at the same file only
        /// the first instance found is kept and used for its transform.
        /// </summary>
        public Dictionary<string, RevitLinkInstance> Links = new Dictionary<string, RevitLinkInstance>();
        /// <summary>
        /// Phases of all documents, keyed by UniqueId so a phase seen in two documents is stored
        /// once.
        /// </summary>
        public readonly Dictionary<string, Element> Phases = new Dictionary<string, Element>();

        /// <summary>
        /// Position of the first non-shared project base point of each document, keyed by title.
        /// </summary>
        public Dictionary<string, XYZ> BasePoints = new Dictionary<string, XYZ>();
        /// <summary>
        /// Holds for each document, keyed by title, the vector (0, 0, -Z) where Z is the Z origin
        /// of its active project location transform.
        /// </summary>
        public Dictionary<string, XYZ> ProjectLocations = new Dictionary<string, XYZ>();

        public CloudDocument(Document document)
        {
            _RevitDocument = document;
            List<ExternalFileReference> linkedExternalFileReferences = new List<ExternalFileReference>();
            _LinkedInstances = new FilteredElementCollector(_RevitDocument)
                .OfClass(typeof(RevitLinkInstance))
                .WhereElementIsNotElementType()
                .ToList();

            _Documents = new List<Document>();

            _IdByDocument = new Dictionary<Document, int>();
            int index = 0;
            // Links are numbered in collector order, so their ids run 0..n-1 and the host, added
            // after the loop, gets n.
            foreach (Element linkedInstance in _LinkedInstances.ToArray())
            {
                Document linkedDocument = (linkedInstance as RevitLinkInstance).GetLinkDocument();

                if (linkedDocument != null)
                {
                    RevitLinkType rlType = document.GetElement(linkedInstance.GetTypeId()) as RevitLinkType;
                    linkedExternalFileReferences.Add(rlType.GetExternalFileReference());
                }

                // The title check drops a second instance of an already registered link, so it
                // gets no id, base point or location of its own.
                if (linkedDocument != null && !Links.ContainsKey(linkedDocument.Title))
                {
                    _IdByDocument.Add(linkedDocument, index);
                    _Documents.Add(linkedDocument);
                    index++;
                    Links.Add(linkedDocument.Title, linkedInstance as RevitLinkInstance);
                    foreach (BasePoint bp in new FilteredElementCollector(linkedDocument)
                        .OfCategory(BuiltInCategory.OST_ProjectBasePoint)
                        .WhereElementIsNotElementType()
                        .Cast<BasePoint>().ToArray())
                    {
                        // The loop stops at the first non-shared base point found; a document with
                        // none gets no BasePoints entry and later reads XYZ.Zero.
                        if (!bp.IsShared)
                        {
                            BasePoints.Add(linkedDocument.Title, bp.Position);
                            break;
                        }
                    }


                    if (linkedDocument.ActiveProjectLocation != null)
                    {
                        // Only the negated height is kept, for example an origin Z of 12 is stored
                        // as (0, 0, -12); X and Y are dropped.
                        XYZ projectLocation = new XYZ(0, 0, -linkedDocument.ActiveProjectLocation.GetTotalTransform().Origin.Z);
                        ProjectLocations.Add(linkedDocument.Title, projectLocation);
                    }
                }
            }

            // The host is added after the links, so every query that walks Documents finds an
            // element in a link before it checks the host.
            _IdByDocument.Add(_RevitDocument, index);
            _Documents.Add(_RevitDocument);

            foreach (BasePoint bp in new FilteredElementCollector(_RevitDocument)
                        .OfCategory(BuiltInCategory.OST_ProjectBasePoint)
                        .WhereElementIsNotElementType()
                        .Cast<BasePoint>().ToArray())
            {
                if (!bp.IsShared)
                {
                    BasePoints.Add(_RevitDocument.Title, bp.Position);
                    break;
                }
            }

            if (_RevitDocument.ActiveProjectLocation != null)
            {
                XYZ projectLocation = new XYZ(0, 0, -_RevitDocument.ActiveProjectLocation.GetTotalTransform().Origin.Z);
                ProjectLocations.Add(_RevitDocument.Title, projectLocation);
            }

            // This runs after the host is added, so the host's phases are collected too; the first
            // element seen for a UniqueId wins.
            foreach (Document document2 in Documents)
            {
                foreach (Element phase in new FilteredElementCollector(document2).OfClass(typeof(Phase)).ToList())
                {
                    if (!Phases.ContainsKey(phase.UniqueId))
                    {
                        Phases.Add(phase.UniqueId, phase);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an underscore plus the document's index, for example "_2" for the host when two
        /// links are loaded; a document not registered in the constructor makes the dictionary
        /// indexer throw.
        /// </summary>
        public string GetDocId(Document document)
        {
            return "_" + _IdByDocument[document].ToString();
        }

        /// <summary>
        /// Runs in one host transaction and sets the room-bounding parameter of each loaded link's
        /// type to 1 where it is 0; any exception rolls back every change made so far.
        /// </summary>
        private void EnableLinksRoomBoundingParameter()
        {
            using (Transaction transaction = new Transaction(RevitDocument))
            {
                try
                {
                    transaction.Start("Enabling room bounding revit link parameter.");

                    foreach (Document linkDocument in _Documents)
                    {
                        if (Links.ContainsKey(linkDocument.Title))
                        {
                            RevitLinkType rlt = RevitDocument.GetElement(Links[linkDocument.Title].GetTypeId()) as RevitLinkType;
                            if (rlt != null)
                            {
                                Parameter parRoomBounding = rlt.get_Parameter(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING);
                                if (parRoomBounding != null && parRoomBounding.AsInteger() == 0)
                                {
                                    parRoomBounding.Set(1);
                                }
                            }
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// Uses the placement of the element's own document, so an element from a link is returned
        /// with that link's transform.
        /// </summary>
        public CloudElement GetElement(Element element)
        {
            Transform documentTransform = GetDocumentTransform(element.Document);
            return new CloudElement(element, GetTransform(element, documentTransform));
        }

        /// <summary>
        /// Searches the documents in order and returns the first match, or null when no document
        /// holds the UniqueId.
        /// </summary>
        public CloudElement GetElement(string uniqueId)
        {
            foreach (Document document in Documents)
            {
                Element element = document.GetElement(uniqueId);
                if (element != null)
                {
                    Transform documentTransform = GetDocumentTransform(document);
                    return new CloudElement(element, GetTransform(element, documentTransform));
                }
            }

            return null;
        }

        /// <summary>
        /// Element ids are only unique within one document, so the same number can match in a link
        /// before the host; the first document in order that has it wins.
        /// </summary>
        public CloudElement GetElement(int elementId)
        {
            foreach (Document document in Documents)
            {
                Element element = document.GetElement(new ElementId(elementId));
                if (element != null)
                {
                    Transform documentTransform = GetDocumentTransform(document);
                    return new CloudElement(element, GetTransform(element, documentTransform));
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the other overloads this one looks only in the given document, and it throws
        /// rather than searching when that document is null.
        /// </summary>
        public CloudElement GetElement(int elementId, Document elementDocument)
        {
            if (elementDocument == null)
            {
                throw new Exception("Element document is null.");
            }
            
            Element element = elementDocument.GetElement(new ElementId(elementId));
            if (element != null)
            {
                Transform documentTransform = GetDocumentTransform(elementDocument);
                return new CloudElement(element, GetTransform(element, documentTransform));
            }

            return null;
        }

        public List<CloudElement> GetElements(Type type)
        {
            List<CloudElement> elements = new List<CloudElement>();
            foreach (Document document in Documents)
            {
                // The design option filter keeps main-model elements and those in primary options
                // only.
                List<Element> docElements = new FilteredElementCollector(document).OfClass(type)
                    .WhereElementIsNotElementType().WherePasses(GetDesignOptionFilter(document)).ToList();

                foreach (Element element in docElements)
                {
                    elements.Add(new CloudElement(element, GetTransform(element, GetDocumentTransform(document))));
                }
            }
            return elements;
        }

        public List<CloudElement> GetElements(BuiltInCategory builtInCategory, string selectedPhase, bool dontGetOtherPhasesElements, bool elementsInCurrentDocument = false)
        {
            List<CloudElement> elements = new List<CloudElement>();
            List<Document> docsToCheck;

            // When the flag is set, only the host is searched and links are ignored.
            if (elementsInCurrentDocument)
            {
                docsToCheck = new List<Document>();
                docsToCheck.Add(RevitDocument);
            }
            else
            {
                docsToCheck = Documents;
            }

            foreach (Document document in docsToCheck)
            {
                List<Element> docElements = new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(builtInCategory))
                    .WhereElementIsNotElementType().WherePasses(GetDesignOptionFilter(document)).ToList();

                Transform documentTransform = GetDocumentTransform(document);
                foreach (Element element in docElements)
                {
                    // Elements are kept when NotInPhase is false; an empty selectedPhase keeps
                    // everything the filters let through.
                    if (!NotInPhase(element, selectedPhase, dontGetOtherPhasesElements))
                    {
                        elements.Add(new CloudElement(element, GetTransform(element, documentTransform)));
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Works like the category overload but also filters by class, and it always searches every
        /// document.
        /// </summary>
        public List<CloudElement> GetElements(BuiltInCategory builtInCategory, Type type, string selectedPhase, bool dontGetOtherPhasesElements)
        {
            List<CloudElement> elements = new List<CloudElement>();
            foreach (Document document in Documents)
            {
                List<Element> docElements = new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(builtInCategory)).OfClass(type)
                    .WhereElementIsNotElementType().WherePasses(GetDesignOptionFilter(document)).ToList();

                Transform documentTransform = GetDocumentTransform(document);
                foreach (Element element in docElements)
                {
                    if (!NotInPhase(element, selectedPhase, dontGetOtherPhasesElements))
                    {
                        elements.Add(new CloudElement(element, GetTransform(element, documentTransform)));
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Returns true to drop an element. Traced cases: created in the selected phase is kept;
        /// demolished in the selected phase is dropped; demolished in another phase is dropped only
        /// when dontGetOtherPhasesElements is set; not demolished and created in another phase is
        /// dropped only when that flag is set. For example, with selected phase "New", an element
        /// created in "Existing" and never demolished is kept when the flag is false.
        /// </summary>
        private bool NotInPhase(Element element, string selectedPhase, bool dontGetOtherPhasesElements)
        {
            if (selectedPhase == "")
            {
                return false;
            }

            ElementId createdPhaseId;
            if (element is SpatialElement)
            {
                // Spatial elements other than rooms and spaces are always kept.
                if (!(element is Room) && !(element is Space))
                {
                    return false;
                }
                // Rooms read their phase from the room phase parameter, while spaces use
                // CreatedPhaseId; the element is dropped only when that phase is valid and its
                // name differs from the selected one, and demolition is not checked.
                createdPhaseId = element is Room ? element.get_Parameter(BuiltInParameter.ROOM_PHASE).AsElementId() : element.CreatedPhaseId;    //Spatial Elements doesn't have Phase Parameters!
                return createdPhaseId != ElementId.InvalidElementId && element.Document.GetElement(createdPhaseId).Name != selectedPhase;

            }

            if (!element.HasPhases())
            {
                return false;
            }

            if ((element.Document.GetElement(element.CreatedPhaseId) as Phase).Name == selectedPhase)
            {
                return false;
            }

            ElementId demolishPhaseId = element.DemolishedPhaseId;
            if (demolishPhaseId != ElementId.InvalidElementId)
            {
                Phase demolishPhase = element.Document.GetElement(demolishPhaseId) as Phase;

                if (demolishPhase.Name != selectedPhase && dontGetOtherPhasesElements)
                {
                    return true;
                }

                if (demolishPhase.Name == selectedPhase)
                {
                    return true;
                }

                return false;
            }

            // The element was neither created nor demolished in the selected phase, so the flag
            // alone decides.
            if (dontGetOtherPhasesElements)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Combines one design option filter per primary option with a filter on InvalidElementId
        /// (elements in no option) under a logical OR, so elements of secondary options fail every
        /// branch.
        /// </summary>
        private LogicalOrFilter GetDesignOptionFilter(Document document)
        {
            ElementDesignOptionFilter filterExclude = new ElementDesignOptionFilter(ElementId.InvalidElementId);
            List<ElementId> designOptionsIds = GetDesignOptionsIds(document);

            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (ElementId designOptionId in designOptionsIds)
            {
                filters.Add(new ElementDesignOptionFilter(designOptionId));
            }
            filters.Add(filterExclude);
            return new LogicalOrFilter(filters);
        }

        private List<ElementId> GetDesignOptionsIds(Document document)
        {
            return new FilteredElementCollector(document).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_DesignOptions))
                .WhereElementIsNotElementType().ToElementIds()
                .Where(x => (document.GetElement(x) as DesignOption).IsPrimary)
                .ToList();
        }

        /// <summary>
        /// The spatial element type setting is read from the host alone. For rooms, every document
        /// is tried in order and the first room found wins; for spaces, only the host is searched.
        /// </summary>
        public SpatialElement GetSpatialElementAtPoint(XYZ point)
        {
            ArchitectureSpatialElementType spatialType = new EnergyAnalysisSettingsModel(RevitDocument).SpatialElementType;

            SpatialElement spatialElement = null;
            if (spatialType == ArchitectureSpatialElementType.Rooms)
            {
                foreach (Document document in Documents)
                {
                    // The point is in host coordinates, so the inverse of the link transform maps
                    // it into the linked document's own coordinates before the lookup.
                    XYZ docPoint = this.GetDocumentTransform(document).Inverse.OfPoint(point);
                    spatialElement = document.GetRoomAtPoint(docPoint);
                    if (spatialElement != null)
                    {
                        break;
                    }
                }
            }
            else
            {
                // The host's transform is identity unless its title also appears in Links.
                Transform documentTransform = this.GetDocumentTransform(RevitDocument);
                spatialElement = RevitDocument.GetSpaceAtPoint(documentTransform.OfPoint(point));
            }
            return spatialElement;
        }

        /// <summary>
        /// Tries each height in list order that lies within the inclusive range at the point's X
        /// and Y, and returns the first room found, or null if no height in range hits a room.
        /// </summary>
        public Room GetRoomInElevationRange(XYZ point, double bottomHeight, double topHeight, List<double> _FloorsByHeight)
        {
            Room room = null;
            foreach (double height in _FloorsByHeight)
            {
                if (height >= bottomHeight && height <= topHeight)
                {
                    room = GetRoomAtPoint(new XYZ(point.X, point.Y, height));
                    if (room != null)
                    {
                        break;
                    }
                }
            }
            return room;
        }

        /// <summary>
        /// Maps the host point into each document through the inverse link transform; links are
        /// tried before the host, and the first room found is returned.
        /// </summary>
        public Room GetRoomAtPoint(XYZ point)
        {
            Room room = null;
            
            foreach (Document document in Documents)
            {
                XYZ docPoint = this.GetDocumentTransform(document).Inverse.OfPoint(point);
                room = document.GetRoomAtPoint(docPoint);
                if (room != null)
                {
                    break;
                }
            }

            return room;
        }

        /// <summary>
        /// Links are matched by title; the host and any document not in Links, or one whose
        /// transform lookup throws, get the identity transform.
        /// </summary>
        public Transform GetDocumentTransform(Document doc)
        {
            Transform transform = null;
            RevitLinkInstance revitLinkInstance = null;
            try
            {
                if (Links.ContainsKey(doc.Title))
                {
                    revitLinkInstance = Links[doc.Title];
                }
                if (revitLinkInstance != null)
                {
                    transform = revitLinkInstance.GetTotalTransform();
                }
            }
            catch
            {
            }
            if (transform == null)
            {
                transform = Autodesk.Revit.DB.Transform.Identity;
            }
            return transform;
        }

        /// <summary>
        /// Returns XYZ.Zero for a document that has no recorded non-shared base point.
        /// </summary>
        public XYZ GetDocumentBasePoint(Document doc)
        {
            XYZ basePoint = XYZ.Zero;

            if (BasePoints.ContainsKey(doc.Title))
            {
                basePoint = BasePoints[doc.Title];
            }

            return basePoint;
        }

        /// <summary>
        /// Returns XYZ.Zero when the document had no active project location at construction.
        /// </summary>
        public XYZ GetDocumentProjectLocation(Document doc)
        {
            XYZ projectLocation = XYZ.Zero;

            if (ProjectLocations.ContainsKey(doc.Title))
            {
                projectLocation = ProjectLocations[doc.Title];
            }

            return projectLocation;
        }

        /// <summary>
        /// Deletes ids from the host document only, so ids that belong to linked documents do not
        /// reach their own documents here; Revit requires an open transaction for this.
        /// </summary>
        public void DeleteElements(List<int> elementsIDs)
        {
            foreach (int elementId in elementsIDs)
            {
                RevitDocument.Delete(new ElementId(elementId));
            }
        }

        /// <summary>
        /// Resolves the family parameter associated with a connector parameter and reads it from
        /// the connector's owner; it returns null when there is no association or the id does not
        /// resolve to a ParameterElement in the host.
        /// </summary>
        private Parameter GetAssociatedParameter(BuiltInParameter connectorParameter, Connector connector)
        {
            ElementId parameterId = (connector.GetMEPConnectorInfo() as MEPFamilyConnectorInfo).GetAssociateFamilyParameterId(new ElementId(connectorParameter));
            if (parameterId == ElementId.InvalidElementId)
            {
                return null;
            }

            ParameterElement parameterElement = RevitDocument.GetElement(parameterId) as ParameterElement;
            if (parameterElement == null)
            {
                return null;
            }

            InternalDefinition definition = parameterElement.GetDefinition();
            return connector.Owner.get_Parameter(definition);
        }

        /// <summary>
        /// Elements with no level keep the document transform unchanged. Roofs fall back to their
        /// constraint level parameter and wall foundations to the level of their wall.
        /// </summary>
        public Transform GetTransform(Element element, Transform documentTransform)
        {
            ElementId levelId = element.LevelId;
            if (levelId == ElementId.InvalidElementId && element is RoofBase)
            {
                Parameter roofLevelsParameter = element.get_Parameter(BuiltInParameter.ROOF_CONSTRAINT_LEVEL_PARAM);
                if (roofLevelsParameter != null)
                {
                    levelId = roofLevelsParameter.AsElementId();
                }
            }
            else if (levelId == ElementId.InvalidElementId)
            {
                WallFoundation wallFoundation = element as WallFoundation;
                if (wallFoundation != null && wallFoundation.WallId != null && wallFoundation.WallId != ElementId.InvalidElementId)
                {
                    Element wall = wallFoundation.Document.GetElement(wallFoundation.WallId);
                    levelId = wall?.LevelId;
                }
            }

            if (levelId == ElementId.InvalidElementId)
            {
                return documentTransform;
            }

            Level level = element.Document.GetElement(levelId) as Level;

            //check base points, if it is survey or project!!
            bool isOrigin = false;
            this.GetIsLevelBaseSurvey(level, out isOrigin);

            // A copy of the transform that was passed in is used, so its origin is changed
            // without touching the caller's transform.
            Transform newTransform = new Transform(documentTransform);

            //transform origin
            double levelElevattion = 0;
            if (!isOrigin)
            {
                // For a level measured from the project base point the Z becomes the negated
                // difference, for example ProjectElevation 10 and Elevation 3 give a Z of -7.
                levelElevattion = level.ProjectElevation - level.Elevation;
                newTransform.Origin = new XYZ(documentTransform.Origin.X, documentTransform.Origin.Y, -levelElevattion);
            }
            else
            {
                // For a level whose base parameter is 1, the Z comes from the inverse of the
                // host's active project location transform, whichever document the element is in.
                newTransform.Origin = new XYZ(documentTransform.Origin.X, documentTransform.Origin.Y, -levelElevattion + RevitDocument.ActiveProjectLocation.GetTotalTransform().Inverse.Origin.Z);
            }
            return newTransform;
        }

        /// <summary>
        /// Three cases: a level whose type has the base parameter set to something other than 1
        /// returns Elevation unchanged. With value 1 it subtracts both the stored location Z of the
        /// level's document and the host location Z; for example Elevation 5, a stored -2 and a
        /// host origin Z of 2 give 5 + 2 - 2 = 5. A level type without the parameter gives
        /// ProjectElevation minus the document base point Z.
        /// </summary>
        public double GetLevelElevation(Level level)
        {
            bool isOrigin = false;
            double elevation = level.Elevation;
            if (GetIsLevelBaseSurvey(level, out isOrigin))
            {
                if (!isOrigin)
                {
                    return elevation;
                }
                elevation = elevation - GetDocumentProjectLocation(level.Document).Z - RevitDocument.ActiveProjectLocation.GetTotalTransform().Origin.Z;
            }
            else
            {
                elevation = level.ProjectElevation - GetDocumentBasePoint(level.Document).Z;
            }
            return elevation;
        }

        //Function validates if Level defines origin. Returns true if the level type has the elevation base parameter.
        private bool GetIsLevelBaseSurvey(Level level, out bool isOrigin)
        {
            //validate if level is base survey level!
            LevelType levelType = null;
            ElementId levelTypeId = level.GetTypeId();
            if (levelTypeId != ElementId.InvalidElementId)
            {
                levelType = level.Document.GetElement(levelTypeId) as LevelType;
            }

            //check whether the LEVEL_RELATIVE_BASE_TYPE parameter is there or not!
            Parameter isStructureParameter = null;
            if (levelType != null)
            {
                isStructureParameter = levelType.get_Parameter(BuiltInParameter.LEVEL_RELATIVE_BASE_TYPE);
            }

            isOrigin = false;

            if (isStructureParameter == null)
            {
                return false;
            }

            isOrigin = isStructureParameter.AsInteger() == 1 ? true : false;

            return true;
        }
    }
}
