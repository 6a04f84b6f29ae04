/*
 * Turns Revit room, area and slab boundaries, or plain point loops, into a Clipper PolyTree held
 * in whole-millimetre integer coordinates, then answers area, containment, centroid and boolean
 * questions about it. Every constructor first builds _PolygonTree, either by one even-odd union of
 * all loops or by an explicit nesting analysis for slab faces, and then calls TraverseTree to fill
 * the depth map. GetArea, IsPointInPolygon, Operate and ToJsonObject read that map, treating even
 * depths as filled outlines and odd depths as holes, so it must be rebuilt whenever the tree
 * changes. Conversions between Revit feet and millimetres go through the ConvertPoint overloads.
 */
using Autodesk.Revit.DB;
using ClipperLib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Settings;
using ZalroZa.Utils;
using static ZalroZa.Utils.Comparers;
using static ClipperLib.Clipper;
using static System.Collections.Specialized.BitVector32;
using Area = Autodesk.Revit.DB.Area;

namespace ZalroZa.Library
{
    internal class FlatPolygon
    {
        public PolyTree PolygonTree { get { return _PolygonTree; } }
        public Dictionary<int, List<PolyNode>> PolygonTreeNodesByDepth { get { return this._PolygonTreeNodesByDepth; } }
        /// <summary>
        /// Applied to Vector loops before conversion; it stays identity unless the room constructor
        /// or the loops-with-transform constructor sets it, so the other constructors take
        /// coordinates as given.
        /// </summary>
        private Transform _Transform = Transform.Identity;
        private PolyTree _PolygonTree = new PolyTree();
        private Dictionary<int, List<PolyNode>> _PolygonTreeNodesByDepth = new Dictionary<int, List<PolyNode>>();
        public Dictionary<string, PolyNode> PolygonNodesByGuids = new Dictionary<string, PolyNode>();
        /// <summary>
        /// Z of the last point transformed by the Vector-loop conversion; each point overwrites it,
        /// and it stays 0 when that conversion never runs.
        /// </summary>
        public double TransformedPolyElevation;
        public FlatPolygon() { }

        public FlatPolygon(CloudRoom cloudRoom)
        {
            // Each boundary curve adds both of its endpoints, so neighbouring curves produce a
            // repeated joint point, and arcs are reduced to the chord between their ends.
            var boundedLoops = cloudRoom.Room.GetBoundarySegments(new SpatialElementBoundaryOptions());
            var loops = new List<List<Vector>>();
            foreach (var bondedLoop in boundedLoops)
            {
                var currentLoopPoints = new List<Vector>();
	            foreach (var bondedCurve in bondedLoop)
	            {
		            var curve = bondedCurve.GetCurve();
		            currentLoopPoints.Add(new Vector(curve.GetEndPoint(0)));
		            currentLoopPoints.Add(new Vector(curve.GetEndPoint(1)));
	            }

                loops.Add(currentLoopPoints);
            }
            // Must be set before GetClipperPolygon runs, because that method applies it to every
            // point.
            _Transform = cloudRoom.LinkedElement.ElementTransform;
            this.CreateMainPolygonByLoops(this.GetClipperPolygon(loops));
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public FlatPolygon(FlatPolygon polygon)
        {
            // The PolyTree object is shared rather than copied, so changes to its nodes show in
            // both instances; _Transform stays identity here.
            _PolygonTree = polygon.PolygonTree;
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public FlatPolygon(List<List<IntPoint>> OriginalPolyPoints)
        {
            this.CreateMainPolygonByLoops(OriginalPolyPoints);
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public FlatPolygon(Area area)
        {
            this.CreateMainPolygonByLoops(this.GetClipperPolygon(area));
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public FlatPolygon(CloudElement slab, GeometryUtils.FacesType facesType = GeometryUtils.FacesType.BOTTOM_FACES)
        {
            this.CreatePolygonByLoops(this.GetClipperPolygon(slab, facesType));
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public FlatPolygon(List<List<Vector>> loops, Autodesk.Revit.DB.Transform transform)
        {
            _Transform = transform;
            this.CreateMainPolygonByLoops(this.GetClipperPolygon(loops));
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        public Vector OffsetPolygonAndGetInnerPoint(int currentStep = -100)
        {
            // Miter limit 2 and arc tolerance 0.25. The delta passed to Execute is in the
            // contour's millimetre units, so the default -100 shrinks the contour by 100 mm.
            var offsetPolygon = new ClipperOffset(2.0, 0.25);
            // Only the first node of the first depth entry the map yields is offset; holes are
            // ignored.
            var polygonToOffset = PolygonTreeNodesByDepth.First().Value.First();
            offsetPolygon.AddPath(polygonToOffset.Contour, JoinType.jtRound, EndType.etClosedPolygon);
            var result = new List<List<IntPoint>>();
            offsetPolygon.Execute(ref result, currentStep);
            // An empty result means the shrink erased the contour. For example, a 150 mm wide
            // strip shrunk by 100 mm from each side vanishes, and the caller gets null.
            if (result.Count == 0)
            {
                return null;
            }

            // Returns the first vertex of the first shrunken path, converted back to feet with Z =
            // 0. It lies about |currentStep| mm inside the contour's edge, not at any centre.
            var resultPoint = ConvertPoint(result.First().First());
            return new Vector(resultPoint.U, resultPoint.V, 0); ;
        }

        public FlatPolygon(PolyNode parentNode)
        {
            // The given node becomes a top-level child of a fresh tree, so it is read as depth 0
            // and its children as deeper levels.
            _PolygonTree.Childs.Add(parentNode);
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        private void CreateMainPolygonByLoops(List<List<IntPoint>> loops)
        {
            // Groups loops by absolute area so that equal-area loops share one key instead of
            // colliding; the key order comes from RightSideComparer.
            var orderedLoops = new SortedDictionary<double, List<List<IntPoint>>>(new RightSideComparer<double>());
            foreach (var loop in loops)
            {
                try
                {
                    // Drops degenerate loops with fewer than three points; any exception while
                    // measuring a loop also just skips it.
                    if (loop.Count < 3)
                    {
                        continue;
                    }

                    var area = Math.Abs(Clipper.Area(loop));
                    if (!orderedLoops.ContainsKey(area))
                    {
                        orderedLoops.Add(area, new List<List<IntPoint>>());
                    }

                    orderedLoops[area].Add(loop);
                }
                catch
                {
                }
            }

            // Throws when no usable loop remains, so a room or area with no valid boundary fails
            // here rather than producing an empty tree.
            if (orderedLoops.Count < 1)
            {
                throw new Exception("Контур некорректен.");
            }

            var polytree = new PolyTree();
            var clipper = new Clipper();
            foreach (var keyValuePair in orderedLoops)
            {
                foreach (var points in keyValuePair.Value)
                {
                    clipper.AddPath(points, PolyType.ptSubject, true);
                }
            }

            // Clipper's default even-odd fill applies, so a loop lying inside another becomes a
            // hole and a loop inside that becomes an island again. The resulting PolyTree nests
            // holes under their outlines.
            clipper.Execute(ClipType.ctUnion, polytree);
            _PolygonTree = polytree;
        }

        /// <summary>
        /// Builds the tree for slab face loops by working out nesting explicitly. Each loop's level
        /// is the number of other loops that fully contain it; level 0 loops are outlines, and
        /// deeper levels are cut out (odd) or added back (even) in ascending order.
        /// </summary>
        private void CreatePolygonByLoops(List<List<IntPoint>> loops)
        {
            var parentNodes = new List<PolyNode>();
            foreach (var loop in loops)
            {
                this.ClosePolygon(loop);
                var node = new PolyNode();
                node.Contour.AddRange(loop);
                parentNodes.Add(node);
            }

            // Maps each loop to the list of loops that contain it; the length of that list becomes
            // its nesting level.
            var parentNodesToNestedLevels = new Dictionary<PolyNode, List<PolyNode>>();
            foreach (var parentNode in parentNodes)
            {
                if (!parentNodesToNestedLevels.ContainsKey(parentNode))
                {
                    parentNodesToNestedLevels.Add(parentNode, new List<PolyNode>());
                }

                foreach (var nodeWhichContainsMain in parentNodes)
                {
                    // IsNodeInNode(a, b) asks whether a lies inside b, so the current parentNode
                    // is recorded as a container of nodeWhichContainsMain.
                    if (nodeWhichContainsMain == parentNode || !IsNodeInNode(nodeWhichContainsMain, parentNode))
                    {
                        continue;
                    }

                    if (!parentNodesToNestedLevels.ContainsKey(nodeWhichContainsMain))
                    {
                        parentNodesToNestedLevels.Add(nodeWhichContainsMain, new List<PolyNode>());
                    }

                    parentNodesToNestedLevels[nodeWhichContainsMain].Add(parentNode);
                }
            }

            var parentNodesByNestedLevel = new SortedDictionary<int, List<ExtendedPolyNode>>();

            foreach (var nodeToLevels in parentNodesToNestedLevels)
            {
                var extendedPolyNode = new ExtendedPolyNode();
                extendedPolyNode.PolyNode = nodeToLevels.Key;
                // For example, an outline, an opening inside it and an island inside the opening
                // get levels 0, 1 and 2.
                extendedPolyNode.NestingLevel = nodeToLevels.Value.Count;
                if (!parentNodesByNestedLevel.ContainsKey(extendedPolyNode.NestingLevel))
                {
                    parentNodesByNestedLevel.Add(extendedPolyNode.NestingLevel, new List<ExtendedPolyNode>());
                }

                parentNodesByNestedLevel[extendedPolyNode.NestingLevel].Add(extendedPolyNode);
            }

            var resultPolytrees = new List<PolyTree>();
            // Each outermost loop is processed into its own PolyTree, together with the deeper
            // loops that overlap it.
            foreach (var extendedPolyNode in parentNodesByNestedLevel[0])
            {
                var polygonTree = new PolyTree();
                polygonTree.Childs.Add(extendedPolyNode.PolyNode);

                var diffResultClipper = new Clipper();
                foreach (var nestedLevelToPolyNodes in parentNodesByNestedLevel)
                {
                    if (nestedLevelToPolyNodes.Key == 0)
                    {
                        continue;
                    }

                    // Subject paths are taken from the tree as it stands at the start of this
                    // level, so the intersection test below checks each contour against the shape
                    // built from the lower levels.
                    var levelSubjectPaths = Clipper.PolyTreeToPaths(polygonTree);
                    diffResultClipper.AddPaths(levelSubjectPaths, PolyType.ptSubject, true);
                    var currentLevelIntersectionClipper = new Clipper();
                    currentLevelIntersectionClipper.AddPaths(levelSubjectPaths, PolyType.ptSubject, true);

                    foreach (var polyNodeAtLevel in nestedLevelToPolyNodes.Value)
                    {
                        var nodeLevelIntersectionResult = new PolyTree();
                        currentLevelIntersectionClipper.AddPath(polyNodeAtLevel.PolyNode.Contour, PolyType.ptClip, true);
                        currentLevelIntersectionClipper.Execute(ClipType.ctIntersection, nodeLevelIntersectionResult);
                        currentLevelIntersectionClipper.Clear();
                        currentLevelIntersectionClipper.AddPaths(levelSubjectPaths, PolyType.ptSubject, true);
                        // Contours that do not overlap this outline's current shape belong to
                        // another outline and are skipped.
                        if (nodeLevelIntersectionResult.ChildCount == 0)
                        {
                            continue;
                        }

                        //проверяем четность
                        if (nestedLevelToPolyNodes.Key % 2 != 0)
                        {
                            // Odd levels are openings, so XOR removes them from the shape; even
                            // levels are islands inside openings, so union adds them back. Clip
                            // paths stay in diffResultClipper until the level ends, so each
                            // Execute rewrites polygonTree from the level's subject plus every
                            // clip contour added so far.
                            diffResultClipper.AddPath(polyNodeAtLevel.PolyNode.Contour, PolyType.ptClip, true);
                            diffResultClipper.Execute(ClipType.ctXor, polygonTree);
                        }
                        else
                        {
                            diffResultClipper.AddPath(polyNodeAtLevel.PolyNode.Contour, PolyType.ptClip, true);
                            diffResultClipper.Execute(ClipType.ctUnion, polygonTree);
                        }
                    }

                    // Clearing drops this level's subject and clip paths so that the next level
                    // starts from the updated polygonTree.
                    diffResultClipper.Clear();
                }
                resultPolytrees.Add(polygonTree);
            }

            // The top-level nodes of every per-outline tree become siblings in _PolygonTree.
            foreach (var polygonTree in resultPolytrees)
            {
                foreach (var node in polygonTree.Childs)
                {
                    _PolygonTree.Childs.Add(node);
                }
            }
        }

        /// <summary>
        /// Closing means the last point repeats the first. A gap of more than 1e-08 mm between them
        /// appends a copy of the first point, and fewer than three points throws.
        /// </summary>
        private void ClosePolygon(List<IntPoint> points)
        {
            if (points.Count < 3)
            {
                throw new Exception("Контур некорректен.");
            }

            if (Math.Sqrt(Math.Pow(points[0].X - points.Last().X, 2) + Math.Pow(points[0].Y - points.Last().Y, 2)) > 1e-08)
            {
                points.Add(points[0]);
            }
        }

        /// <summary>
        /// Sums contour areas from the depth map in square millimetres, adding even depths and
        /// subtracting odd ones. For example, a 1000 × 1000 mm outline with a 200 × 200 mm hole
        /// gives 1,000,000 − 40,000 = 960,000. Any exception returns the sum reached so far.
        /// </summary>
        public double GetArea()
        {
            var resultArea = 0.0;
            try
            {
                foreach (var polyNodesToLevel in _PolygonTreeNodesByDepth)
                {
                    foreach (var polyNode in polyNodesToLevel.Value)
                    {
                        if (polyNodesToLevel.Key % 2 == 0)
                        {
                            resultArea += Math.Abs(Clipper.Area(polyNode.Contour));
                        }
                        else
                        {
                            resultArea -= Math.Abs(Clipper.Area(polyNode.Contour));
                        }
                    }
                }
            }
            catch { }
            return resultArea;
        }

        public double GetRevitArea()
        {
            // Converts the square-millimetre area to Revit internal units, which are square feet.
            return UnitUtils.ConvertToInternalUnits(this.GetArea(), UnitTypeId.SquareMillimeters);
        }

        public FlatPolygon PerformOperation(FlatPolygon polygon, OperationType operationType)
        {
            switch (operationType)
            {
                case OperationType.INTERSECTION:
                    return this.Intersect(polygon);
                case OperationType.CUT:
                    return this.Cut(polygon);
                case OperationType.UNION:
                    return this.Union(polygon);
                case OperationType.XOR:
                    return this.XOR(polygon);
            }
            // Operation types not listed above yield null.
            return null;
        }

        private FlatPolygon Intersect(FlatPolygon polygon)
        {
            return this.Operate(polygon, ClipType.ctIntersection);
        }

        private FlatPolygon Cut(FlatPolygon polygon)
        {
            return this.Operate(polygon, ClipType.ctDifference);
        }

        private FlatPolygon Union(FlatPolygon polygon)
        {
            return this.Operate(polygon, ClipType.ctUnion);
        }

        private FlatPolygon XOR(FlatPolygon polygon)
        {
            return this.Operate(polygon, ClipType.ctXor);
        }

        private FlatPolygon Operate(FlatPolygon clipPoly, ClipType clipType)
        {
            var resultPoly = new FlatPolygon();
            var clipper = new Clipper();
            // StrictlySimple makes Clipper return polygons without self-touching vertices.
            clipper.StrictlySimple = true;
            // Every contour at every depth is added, holes included; the default even-odd fill
            // then reads the hole contours as gaps.
            this.AddPathsToClipper(clipper, PolyType.ptSubject, this);
            this.AddPathsToClipper(clipper, PolyType.ptClip, clipPoly);
            var solution = new PolyTree();
            clipper.Execute(clipType, solution);
            resultPoly._PolygonTree = solution;
            // The result keeps an identity transform, and its depth map is rebuilt from the
            // solution.
            resultPoly._PolygonTreeNodesByDepth = resultPoly.TraverseTree();
            return resultPoly;
        }

        private void AddPathsToClipper(Clipper clipper, PolyType polyType, FlatPolygon polygon)
        {
            foreach (var polyNodes in polygon.PolygonTreeNodesByDepth.Values)
            {
                foreach (var polyNode in polyNodes)
                {
                    AddPathsToClipper(clipper, polyType, polyNode);
                }
            }
        }

        private void AddPathsToClipper(Clipper clipper, PolyType polyType, PolyNode node)
        {
            clipper.AddPath(node.Contour, polyType, true);
        }

        private List<List<IntPoint>> GetClipperPolygon(Area spatialElement)
        {
            var loops = new List<List<IntPoint>>();
            var options = new SpatialElementBoundaryOptions() { SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Center, StoreFreeBoundaryFaces = true };
            var boundedLoops = spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions());
            foreach (var bondedLoop in boundedLoops)
            {
                loops.Add(new List<IntPoint>());
                var loopIndex = loops.Count - 1;
                foreach (var bondedCurve in bondedLoop)
                {
                    // Each curve is tessellated and its last point dropped, because the next curve
                    // of the loop starts there; the loop is left unclosed.
                    var curvePoints = bondedCurve.GetCurve().Tessellate();
                    for (int i = 0; i < curvePoints.Count - 1; i++)
                    {
                        loops[loopIndex].Add(this.ConvertPoint(curvePoints[i]));
                    }
                }
            }
            return loops;
        }

        private List<List<IntPoint>> GetClipperPolygon(List<List<Vector>> loops)
        {
            var resultLoops = new List<List<IntPoint>>();
            foreach (var loop in loops)
            {
                var resultLoop = new List<IntPoint>();
                foreach (var point in loop)
                {
                    // Points are mapped with _Transform first, then projected to XY and converted
                    // to millimetres; Z survives only in TransformedPolyElevation.
                    var transformedPoint = _Transform.OfPoint(point.ToRevitXYZ());
                    TransformedPolyElevation = transformedPoint.Z;
                    resultLoop.Add(this.ConvertPoint(transformedPoint));
                }
                resultLoops.Add(resultLoop);
            }
            return resultLoops;
        }

        private List<List<IntPoint>> GetClipperPolygon(CloudElement slabElement, GeometryUtils.FacesType facesType)
        {
            // Takes faces of the requested type (bottom faces by default) and converts them with
            // the slab's own transform.
            var slabFaceArray = GeometryUtils.GetElementFaces(slabElement.Element, facesType, true);
            return this.ConvertFaceArrayToIntPointLoops(slabFaceArray.GetAllFaces().ToList(), slabElement.ElementTransform);
        }

        public List<List<IntPoint>> ConvertFaceArrayToIntPointLoops(List<TCFace> faces, Transform elementTransform)
        {
            var allLoops = new List<List<IntPoint>>();
            foreach (var face in faces)
            {
                foreach (var currentFaceLoop in face.CurveLoops)
                {
                    var current = new List<IntPoint>();
                    var points = new List<Tuple<XYZ, XYZ>>();
                    XYZ first;
                    XYZ last;
                    foreach (var curve in currentFaceLoop)
                    {
                        // Lines contribute their endpoint pair directly. Other curves are passed
                        // to CurveSplitter with a length of 1 mm expressed in feet, and each piece
                        // contributes its endpoints.
                        if (curve is Line)
                        {
                            points.Add(Tuple.Create(curve.GetEndPoint(0), curve.GetEndPoint(1)));
                        }
                        else
                        {
                            var lbLength = UnitUtils.ConvertToInternalUnits(1, UnitTypeId.Millimeters);
                            var cloudCurveElements = CurveSplitter.Split(curve, lbLength);
                            foreach (var cloudCurve in cloudCurveElements)
                            {
                                points.Add(Tuple.Create(cloudCurve.StartPoint.ToRevitXYZ(), cloudCurve.EndPoint.ToRevitXYZ()));
                            }
                        }
                    }
                    // Chaining starts from the first segment and repeatedly looks for an unused
                    // segment touching the current end within REVIT_EPS. A segment is flipped when
                    // its end, rather than its start, touches. The chain stops once its end meets
                    // the first point. Matching uses untransformed coordinates, while the emitted
                    // points are transformed and converted.
                    first = points[0].Item1;
                    last = points[0].Item2;
                    current.Add(ConvertPoint(elementTransform.OfPoint(points[0].Item1)));
                    current.Add(ConvertPoint(elementTransform.OfPoint(points[0].Item2)));
                    points.RemoveAt(0);
                    while (last.DistanceTo(first) > Constants.REVIT_EPS)
                    {
                        foreach (var tuple in points.ToArray())
                        {
                            if (tuple.Item1.DistanceTo(last) < Constants.REVIT_EPS)
                            {
                                // Each linked segment adds both of its endpoints, so every joint
                                // appears twice in the loop.
                                current.Add(ConvertPoint(elementTransform.OfPoint(tuple.Item1)));
                                last = tuple.Item2;
                                current.Add(ConvertPoint(elementTransform.OfPoint(last)));
                                points.Remove(tuple);
                                break;
                            }
                            else if (tuple.Item2.DistanceTo(last) < Constants.REVIT_EPS)
                            {
                                current.Add(ConvertPoint(elementTransform.OfPoint(tuple.Item2)));
                                last = tuple.Item1;
                                current.Add(ConvertPoint(elementTransform.OfPoint(last)));
                                points.Remove(tuple);
                                break;
                            }
                        }
                    }
                    allLoops.Add(current);
                }
            }
            return allLoops;
        }

        public List<Vector> GetOutermostVectorContour(double zCoord)
        {
            var vectorList = new List<Vector>();
            // Reads the first node at depth 0, so holes are not included; an empty tree throws
            // KeyNotFoundException.
            foreach (var point in this.PolygonTreeNodesByDepth[0].First().Contour)
            {
                var convertedPoint = this.ConvertPoint(point);
                vectorList.Add(new Vector(convertedPoint.U, convertedPoint.V, zCoord));
            }
            return vectorList;
        }

        /// <summary>
        /// Converts Revit feet to millimetres and drops Z. The IntPoint holds whole millimetres, so
        /// X = 1 ft (304.8 mm) is stored as 304.
        /// </summary>
        public IntPoint ConvertPoint(XYZ point)
        {
            return new IntPoint(UnitUtils.ConvertFromInternalUnits(point.X, UnitTypeId.Millimeters), UnitUtils.ConvertFromInternalUnits(point.Y, UnitTypeId.Millimeters));
        }
        public IntPoint ConvertPoint(Vector point)
        {
            return new IntPoint(UnitUtils.ConvertFromInternalUnits(point.X, UnitTypeId.Millimeters), UnitUtils.ConvertFromInternalUnits(point.Y, UnitTypeId.Millimeters));
        }

        /// <summary>
        /// Inverse conversion from millimetres back to feet, returned as a UV.
        /// </summary>
        public UV ConvertPoint(IntPoint point)
        {
            return new UV(UnitUtils.ConvertToInternalUnits(point.X, UnitTypeId.Millimeters), UnitUtils.ConvertToInternalUnits(point.Y, UnitTypeId.Millimeters));
        }

        /// <summary>
        /// Counts each even-depth contour that contains or touches the point as +1 and each
        /// odd-depth one as −1; a total of at least 1 means inside. A point inside a hole gives 1 −
        /// 1 = 0, so false. A point on a hole's edge also gives 0, because PointInPolygon's −1 for
        /// the boundary becomes 1 after Math.Abs.
        /// </summary>
        public bool IsPointInPolygon(Vector pointToCheck)
        {
            var convertedPoint = this.ConvertPoint(pointToCheck);
            var counter = 0;
            foreach (var polyNodesToLevel in _PolygonTreeNodesByDepth)
            {
                foreach (var polyNode in polyNodesToLevel.Value)
                {
                    // For an integer depth, this test holds only when the depth is even.
                    if (polyNodesToLevel.Key % 2 < 1e-08)
                    {
                        counter += Math.Abs(Clipper.PointInPolygon(convertedPoint, polyNode.Contour));
                    }
                    else
                    {
                        counter -= Math.Abs(Clipper.PointInPolygon(convertedPoint, polyNode.Contour));
                    }
                }
            }
            return counter >= 1;
        }
        /// <summary>
        /// Uses the same counting as the Vector overload, for a point already in millimetres.
        /// </summary>
        public bool IsPointInPolygon(IntPoint pointToCheck)
        {
            var counter = 0;
            foreach (var polyNodesToLevel in _PolygonTreeNodesByDepth)
            {
                foreach (var polyNode in polyNodesToLevel.Value)
                {
                    if (polyNodesToLevel.Key % 2 < 1e-08)
                    {
                        counter += Math.Abs(Clipper.PointInPolygon(pointToCheck, polyNode.Contour));
                    }
                    else
                    {
                        counter -= Math.Abs(Clipper.PointInPolygon(pointToCheck, polyNode.Contour));
                    }
                }
            }
            return counter >= 1;
        }
        /// <summary>
        /// True only when every vertex of node_1 lies strictly inside node_0. PointInPolygon
        /// returns −1 for a boundary vertex, which fails the test, so loops sharing an edge are not
        /// counted as nested. An empty contour returns true.
        /// </summary>
        private bool IsNodeInNode(PolyNode node_1, PolyNode node_0)
        {
            foreach (var points in node_1.Contour)
            {
                if (Clipper.PointInPolygon(points, node_0.Contour) < 1)
                {
                    return false;
                }
            }
            return true;
        }

        public void AppendNodeInPolygon(PolyNode node)
        {
            // Adds the node as another top-level entry and rebuilds the depth map so that later
            // queries see it.
            _PolygonTree.Childs.Add(node);
            _PolygonTreeNodesByDepth = TraverseTree();
        }

        /// <summary>
        /// Depth-first walk from the top-level nodes, with depth counted from 0 at each top-level
        /// node.
        /// </summary>
        private Dictionary<int, List<PolyNode>> TraverseTree()
        {
            var depthNodes = new Dictionary<int, List<PolyNode>>();
            var traversed = new List<PolyNode>();
            foreach (var node in _PolygonTree.Childs)
            {
                this.TraverseTree(node, traversed, depthNodes, 0);
            }
            return depthNodes;
        }

        private void TraverseTree(PolyNode currentNode, List<PolyNode> traversed, Dictionary<int, List<PolyNode>> depthNodes, int currentDepth)
        {
            // The traversed list keeps a node that is reached twice from being recorded twice.
            if (!traversed.Contains(currentNode))
            {
                traversed.Add(currentNode);
                if (!depthNodes.ContainsKey(currentDepth))
                {
                    depthNodes.Add(currentDepth, new List<PolyNode>());
                }
                depthNodes[currentDepth].Add(currentNode);
                foreach (var child in currentNode.Childs)
                {
                    this.TraverseTree(child, traversed, depthNodes, currentDepth + 1);
                }
            }
        }

        /// <summary>
        /// Sums (x2 − x1)(y2 + y1) over consecutive pairs, which equals minus twice the signed
        /// area. The closing edge from last to first is not added, so the result is exact only when
        /// the last point repeats the first. True means clockwise in a Y-up frame, or zero area;
        /// for example, the counter-clockwise square (0,0),(1,0),(1,1),(0,1),(0,0) sums to −2,
        /// giving false.
        /// </summary>
        public static bool Orientation(List<IntPoint> polyPoints)
        {
            var area = 0L;
            for (var i = 0; i < polyPoints.Count - 1; i++)
            {
                area += (long)((polyPoints[i + 1].X - polyPoints[i].X) * (polyPoints[i + 1].Y + polyPoints[i].Y));
            }
            return area >= 0;
        }

        /// <summary>
        /// Area-weighted centroid of the first outermost contour, computed as a triangle fan from
        /// its first vertex; holes are ignored. For the triangle (0,0),(300,0),(0,300), only one
        /// edge pair has a nonzero cross product, 90000. That gives resX = resY = 27,000,000 and
        /// res = 270,000 after the ×3, so the centroid is (100,100).
        /// </summary>
        public UV GetCentroid()
        {
            double res = 0;
            double resX = 0;
            double resY = 0;

            var polyNode = PolygonTreeNodesByDepth[0].First();

            for (int i = 0, j = polyNode.Contour.Count - 1; i < polyNode.Contour.Count; j = i++)
            {
                var P1 = polyNode.Contour[i]; var P2 = polyNode.Contour[j];
                double Angl = (P1.Y - polyNode.Contour[0].Y) * (P2.X - polyNode.Contour[0].X) - (P2.Y - polyNode.Contour[0].Y) * (P1.X - polyNode.Contour[0].X);
                res = res + Angl;
                resX = resX + (P1.X + P2.X - 2 * polyNode.Contour[0].X) * Angl;
                resY = resY + (P1.Y + P2.Y - 2 * polyNode.Contour[0].Y) * Angl;
            }

            // A near-zero summed cross product means a degenerate contour, so the method returns
            // null.
            if (Math.Abs(res) < 0.0000001) return null;
            res *= 3;

            var point = new IntPoint((resX / res + polyNode.Contour[0].X), (resY / res + polyNode.Contour[0].Y));
            // In concave shapes such as an L, the centroid can fall outside the filled region;
            // then null is returned instead of an outside point.
            if (!IsPointInPolygon(point)) return null;

            return ConvertPoint(point);
        }

        private class ExtendedPolyNode
        {
            /// <summary>
            /// Number of other loops that fully contain this one; 0 marks an outline.
            /// </summary>
            public int NestingLevel;
            public PolyNode PolyNode;
        }

        /// <summary>
        /// Writes every contour at every depth as {"points": [...]} into one flat "contours" array,
        /// in feet with Z set to 0; the depth of each contour is not recorded.
        /// </summary>
        public JObject ToJsonObject()
        {
            var result = new JObject();
            var levelsArray = new JArray();
            foreach (var levelPoints in this._PolygonTreeNodesByDepth.Values)
            {
                foreach (var nodePoints in levelPoints)
                {
                    var currentObject = new JObject();
                    var currentArray = new JArray();
                    foreach (var point in nodePoints.Contour)
                    {
                        var converted = this.ConvertPoint(point);
                        var vector = new Vector(converted.U, converted.V, 0);
                        currentArray.Add(vector.ToJsonObject());
                    }
                    currentObject.Add("points", currentArray);
                    levelsArray.Add(currentObject);
                }
            }
            result.Add("contours", levelsArray);
            return result;
        }
    }
}
