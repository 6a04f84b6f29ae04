using System;
using System.Collections.Generic;
using System.Linq;
using ZalroZa.DB;
using ZalroZa.Utils;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using ZalroZa.Library;
using ZalroZa.Settings;
#if AUTOCAD
using Mesh = Autodesk.AutoCAD.DatabaseServices.Mesh;
#endif


namespace ZalroZa.Building.Architecture
{
    /// <summary>
    /// 랜더링 블록의 데이터 담당
    /// </summary>
    class CloudGenericModel
    {
        /// <summary>
        /// 본 건물에 유일한 식별자
        /// </summary>
        public readonly string GUID;
        private Transform _Transform = Transform.Identity;
        /// <summary>
        /// 철거된 Phase
        /// </summary>
        private string _DemolitionPhaseGUID = null;
        /// <summary>
        /// 본 건물 명
        /// </summary>
        public readonly string Name;
        /// <summary>
        /// 본 건물 대상 부재의 Category ID
        /// </summary>
        public readonly int Category = -1;
        private double? _Height = null;
        private int? _Color = null;
        private XYZ _Location = null;
        private double? _TopElevationByFace = null;
        private double? _BottomElevationByFace = null;
        private BoundingBoxXYZ _MainBoundingBox = null;
        private XYZ _Point_0_0_0 = null;
        private XYZ _Point_0_0_1 = null;
        private XYZ _Point_0_1_1 = null;
        private XYZ _Point_0_1_0 = null;
        private HashSet<TCFace> _TopFaces = new HashSet<TCFace>();
        private FacesContainer _Faces = new FacesContainer();
        private CloudArchitecture _Architecture = null;
        private CloudElement _LinkedElement = null;
        private TCFace _LargestFace = null;
        private string _ClassName = null;
        private Curve _Curve = null;
        private string _CurveType = null;
        /// <summary>
        /// CloudGenericModel 생성 여부
        /// </summary>
        public readonly bool IsInitialized;
        /// <summary>
        /// CloudGenericModel 생성자 
        /// </summary>
        /// <param name="linkedElement">building을 구성하는 element</param>
        /// <param name="architecture">본 건물의 소속 architecture</param>
        public CloudGenericModel(CloudElement linkedElement, CloudArchitecture architecture)
        {
            this._LinkedElement = linkedElement;
            this._Architecture = architecture;
            this.GUID = this._LinkedElement.Element.UniqueId;
            this.Name = this._LinkedElement.Element.Name;
            this._DemolitionPhaseGUID = this._LinkedElement.GetDemolishedPhaseGuid();
            this._Transform = this._LinkedElement.ElementTransform;
            if (this._LinkedElement.Element.LevelId == ElementId.InvalidElementId && this._LinkedElement.Document.Title != this._Architecture.CloudDocument.RevitDocument.Title)
            {
                this._Transform = this._Transform.Multiply(this._Architecture.MoveTransform);
            }

            var category = this._LinkedElement.Element.Category;
            if (category == null)
                return;
            this.Category = category.Id.IntegerValue;
            this.IsInitialized = this.InitializeElement();
        }

        /// <summary>
        /// CloudGenericModel 생성 및 초기화 공통 함수
        /// </summary>
        /// <returns>성공 여부</returns>
        private bool InitializeElement()
        {
            this.RetrieveFaces();
            if (this._Faces == null || this._Faces.Count == 0)
                return false;
            if (this.Category != (int)BuiltInCategory.OST_Mass && this._Faces.Count > 100000)
                return false;
         

            if (!this.SetLargestFace())
                return false;

            this.RetrieveGeometry();
         
          
            return true;
        }
        /// <summary>
        /// 본 건물 대상 부재의 Top인 Face들을 결정
        /// </summary>
        private void RetrieveFaces()
        {
            if (this.Category == (int)BuiltInCategory.OST_Mass)
            {
                var subIDs = this._LinkedElement.FamilyInstance.GetSubComponentIds();
                if (subIDs.Count == 0)
                    return;
                foreach (var subID in subIDs)
                {
                    var sub = this._LinkedElement.Document.GetElement(subID);
                    if (sub is Panel wallPanel)
                    {
                        // wallPanel = curtain panel
                        var faces = sub.GetElementFaces(GeometryUtils.FacesType.TOP_FACES, true, false, ShellLayerType.Exterior, false, false);
                        if (faces == null || faces.Count == 0 || faces.Count > 10000)
                            continue;

                        var topFace = faces.TopFaces.OrderBy(x => x.Area).Last();

                        foreach (var item in faces.TopFaces)
                        {
                            if (item.Normal.AngleTo(topFace.Normal) > Math.PI * 15 / 180)
                                continue;

                            if (!(item.RevitFace is PlanarFace))
                            {
                                var mesh = item.RevitFace.Triangulate(0);
                                for (int i = 0; i < mesh.NumTriangles; i++)
                                {
                                    var triMatElementID = item.MaterialElementId;
                                    var tri = mesh.get_Triangle(i);
                                    var tcTri = new TCTriangle(tri.get_Vertex(0), tri.get_Vertex(1), tri.get_Vertex(2), triMatElementID);
                                    var tcFace = new TCFace(null, null, wallPanel.Id.IntegerValue, tcTri);
                                    if (!tcFace.Normal.IsZeroLength())
                                        this._TopFaces.Add(tcFace);
                                }
                            }
                            else
                                this._TopFaces.Add(item);
                        }
                        var faceselse = sub.Document.GetElement(subID).GetElementFaces(GeometryUtils.FacesType.ALL_FACES, true, false, ShellLayerType.Exterior, true, false);
                        this._Faces.Absorb(faceselse);
                     
                    }
                }
            }
            else
            {
                switch(Category)
                {
                    case (int)BuiltInCategory.OST_Roofs:
                    case (int)BuiltInCategory.OST_Floors:
                    case (int)BuiltInCategory.OST_Ceilings:
                        this._Faces = this._LinkedElement.Element.GetElementFaces(GeometryUtils.FacesType.ALL_FACES, true, false, ShellLayerType.Exterior, true, true);
                        this._TopFaces = this._Faces.TopFaces;
                        break;
                    default:
                        this._Faces = this._LinkedElement.Element.GetElementFaces(GeometryUtils.FacesType.ALL_FACES, true, false, ShellLayerType.Exterior, true, false);
                        this._TopFaces = this._Faces.TopFaces;
                        break;
                }
               
            }
        }

        private void RetrieveGeometry()
        {
            double rotationAngle = (-XYZ.BasisX).AngleOnPlaneTo(_LargestFace.Normal, XYZ.BasisZ);
            Transform rotation = Transform.CreateRotation(XYZ.BasisZ, rotationAngle);
            Transform reversedRotation = rotation.Inverse;

            List<Vector> allPoints = new List<Vector>();
            foreach (var face in this._Faces.GetAllFaces())
            {
                foreach (var curveLoop in face.CurveLoops)
                {
                    foreach (var item in curveLoop)
                    {
                        foreach (var p in item.Tessellate())
                        {
                            var rp = reversedRotation.OfPoint(p);
                            allPoints.Add(new Vector(rp.X, rp.Y, rp.Z));
                        }
                    }
                }
            }
            var bbox = new BoundingBox(allPoints);
            var bboxXYZ = new BoundingBoxXYZ();
            bboxXYZ.Max = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Max.Z);
            bboxXYZ.Min = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            this._MainBoundingBox = new BoundingBoxXYZ();
            this._MainBoundingBox.Min = rotation.OfPoint(bboxXYZ.Min);
            this._MainBoundingBox.Max = rotation.OfPoint(bboxXYZ.Max);
            this._Height = Math.Abs(_MainBoundingBox.Max.Z - _MainBoundingBox.Min.Z);
            this._BottomElevationByFace = this._MainBoundingBox.Min.Z;
            this._TopElevationByFace = this._MainBoundingBox.Max.Z;
            XYZ v0 = bboxXYZ.Min;
            XYZ v1 = bboxXYZ.Max;
            XYZ v2 = new XYZ(v0.X, v1.Y, v0.Z);
            XYZ v3 = new XYZ(v1.X, v0.Y, v0.Z);
            XYZ v4 = new XYZ(v1.X, v1.Y, v0.Z);
            this._Point_0_0_0 = this._MainBoundingBox.Min;
            this._Point_0_1_0 = rotation.OfPoint(v2);
            this._Point_0_0_1 = rotation.OfPoint(v3);
            this._Point_0_1_1 = rotation.OfPoint(v4);

            Line lineA = Line.CreateBound(this._Point_0_0_0, this._Point_0_1_0);
            Line lineB = Line.CreateBound(this._Point_0_0_1, this._Point_0_1_1);
            if (this._Point_0_0_0.DistanceTo(this._Point_0_0_1) < this._Point_0_0_0.DistanceTo(this._Point_0_1_0))
            {
                lineA = Line.CreateBound(this._Point_0_0_0, this._Point_0_0_1);
                lineB = Line.CreateBound(this._Point_0_1_0, this._Point_0_1_1);
            }

            XYZ lineACenter = lineA.Evaluate(0.5, true);
            XYZ lineBCenter = lineB.Evaluate(0.5, true);

            if (lineACenter.DistanceTo(lineBCenter)  < Constants.REVIT_EPS)
            {
                return;
            }


            this._Curve = Line.CreateBound(lineACenter, lineBCenter);
            this._CurveType = _Curve.GetType().ToString();

        }

        /// <summary>
        /// 우선 순위에 따른 대상 Face 선택 
        /// </summary>
        private bool SetLargestFace()
        {
            var faces = this.Category == (int)BuiltInCategory.OST_Walls ? this._Faces.SideFaces : this._Faces.GetAllFaces();

            foreach (var tcFace in faces)
            {
                if (this._LargestFace == null || this._LargestFace.Area < tcFace.Area)
                    this._LargestFace = tcFace;
            }
            return this._LargestFace != null;

        }

        /// <summary>
        /// 본 건물 랜더링을 위한 json 구조 생성
        /// </summary>
        /// <returns></returns>
        public JObject ToJsonObject()
        {
            double? width = null;
            if (this._Curve  != null)
            {
                width = this._Curve.Length;
            }
            JObject json = new JObject
            {
                { "elementGuid",  this.GUID },
                { "levelGuid", null },
                { "baseOffset", null },
                { "geometryBoundingBox", GeometryUtils.BboxToJsonObject(this._MainBoundingBox, this._Transform) },
                { "computedBoundingBox", GeometryUtils.BboxToJsonObject(this._MainBoundingBox, this._Transform) },
                { "standardBoundingBox", GeometryUtils.BboxToJsonObject(this._MainBoundingBox, this._Transform) },
                {"topLevelGuid", null },
                { "topLevelOffset", null },
                { "height", this._Height / 3.281 },
                { "topElevationByFace", null },
                { "bottomElevationByFace", null },
                { "mainBoundingBox", GeometryUtils.BboxToJsonObject(this._MainBoundingBox, this._Transform) },
                { "bottomContourPoints", this.GetBottomContourPoints() },
                { "curve", this.CreateCurveObject() },
                { "wallTypeGuid", null },
                { "normal", _LargestFace != null ? new Vector(this._Transform.OfVector(_LargestFace.Normal)).ToJsonObject() : null },
                { "geometry", GetGeometry() },
                { "insertionGuids", new JArray() },
                { "demolitionPhaseGuid", this._DemolitionPhaseGUID },
                { "color", this._Color },
                { "location", this._Location != null ? new Vector(this._Transform.OfPoint(this._Location)).ToJsonObject() : null },
                {"width", width / 3.281 },   
                { "slabType", "Floor" },
                { "elementType", "Roof" },
                { "isVoidElement", false },
                { "faces", this.GetFacesAsJArray() },
                {"geometrySegments", this.GetSegmentsAsJArray() },
                {"name", this.Name },
                {"predefinedType", this.GetPredefinedType() }
            };

            return json;
        }

        private JObject GetBottomContourPoints()
        {
            return new JObject
            {
                { "point_0_0_0", this._Point_0_0_0 != null ? new Vector(this._Transform.OfPoint(this._Point_0_0_0)).ToJsonObject() : null },
                { "point_0_1_0", this._Point_0_1_0 != null ? new Vector(this._Transform.OfPoint(this._Point_0_1_0)).ToJsonObject() : null },
                { "point_0_0_1", this._Point_0_0_1 != null ? new Vector(this._Transform.OfPoint(this._Point_0_0_1)).ToJsonObject() : null },
                { "point_0_1_1", this._Point_0_1_1 != null ? new Vector(this._Transform.OfPoint(this._Point_0_1_1)).ToJsonObject() : null }
            };
        }

        private JObject CreateCurveObject()
        {
            return new JObject
            {
                { "points", this.GetCurvePoints() },
                { "type", this._CurveType },
            };
        }

        private JArray GetCurvePoints()
        {
            JArray points = new JArray();
            if (this._Curve == null)
            {
                return null;
            }
            points.Add(new Vector(this._Transform.OfPoint(this._Curve.GetEndPoint(0))).ToJsonObject());
            points.Add(new Vector(this._Transform.OfPoint(this._Curve.GetEndPoint(1))).ToJsonObject());

            return points;
        }

        private JObject GetGeometry()
        {
            JObject geometry = new JObject();
            geometry["cuts"] = new JArray();
            geometry["rotatedPolygon"] = new JObject();
            geometry["rotatedCuts"] = new JArray();
            geometry["inversedRotationTransform"] = this.GetInversedRotationTransform();
            geometry["face"] = new JObject();
            geometry["polysAndCuts"] = new JArray();

            if (this._Faces.GetAllFaces().Any())
            {
                var allFaces = this._Faces.GetAllFaces();

                foreach (var item in allFaces)
                {
                    if (item.MaterialElementId != ElementId.InvalidElementId)
                    {
                        Material material = null;
                        int? materialColor = null;
                        int? transparency = null;

                        try
                        {
                            materialColor = this._Color;
                            material = this._LinkedElement.Document.GetElement(item.MaterialElementId) as Material;
                            string r = material.Color.Red.ToString("X2");
                            string g = material.Color.Green.ToString("X2");
                            string b = material.Color.Blue.ToString("X2");
                            var materialColorStr = (r + g + b);
                            materialColor = int.Parse(materialColorStr, System.Globalization.NumberStyles.HexNumber);
                            transparency = material.Transparency;
                        }
                        catch { }

                        if(material != null)
                        {
                            item.CloudMaterial = new CloudMaterial(material.Name, 0, 1, materialColor, transparency);
                        }    
                    }
                        

                }

                geometry.Add("allFaces", new JArray(allFaces.Select(f => f.ToJsonObject(this._Transform))));
            }

         

            return geometry;
        }

        private JObject GetInversedRotationTransform()
        {
            Transform T = Transform.Identity;
            JObject basisX = new JObject { { "x", T.BasisX.X }, { "y", T.BasisX.Y }, { "z", T.BasisX.Z } };
            JObject basisY = new JObject { { "x", T.BasisY.X }, { "y", T.BasisY.Y }, { "z", T.BasisY.Z } };
            JObject basisZ = new JObject { { "x", T.BasisZ.X }, { "y", T.BasisZ.Y }, { "z", T.BasisZ.Z } };

            return new JObject
            {
                { "basisX", basisX },
                { "basisY", basisY },
                { "basisZ", basisZ }
            };
        }

        private JArray GetFacesAsJArray()
        {

            JArray facesArr = new JArray();
	        try
		{
                    foreach (var face in this._TopFaces)
                    {

                        double z0 = double.PositiveInfinity;
                        double z1 = double.NegativeInfinity;

                        List<List<Vector>> tmpPointLists = new List<List<Vector>>();

                        foreach (var curveLoop in face.CurveLoops)
                        {
                            List<Vector> tmpPoints = new List<Vector>();

                            foreach (var item in curveLoop)
                            {
                                foreach (var p in item.Tessellate())
                                {
                                    var revitPoint = this._Transform.OfPoint(p);
                                    z0 = Math.Min(z0, revitPoint.Z);
                                    z1 = Math.Max(z1, revitPoint.Z);

                                    tmpPoints.Add(new Vector(revitPoint));
                                }
                            }

                            if (tmpPoints.Any())
                            {
                                tmpPointLists.Add(tmpPoints);
                            }

                        }

                        if (tmpPointLists.Count == 0)
                        {
                            continue;
                        }
                        
                        CloudSegment axis = null;
                        Vector location = null;
                        JArray contours = new JArray();
                        var normal = face.Normal;
                        normal = this._Transform.OfVector(normal);
                        try
                        {
                            XYZ axisDir = (normal.CrossProduct(XYZ.BasisZ).Normalize());
                            double axisAngle = normal.AngleTo(XYZ.BasisZ);

                            location = new Vector(this._Transform.OfPoint(face.Center));
                            axis = new CloudSegment(location, location + new Vector(axisDir));

                            Transform rotation = null;
                            try
                            {
                                rotation = Transform.CreateRotationAtPoint(axis.Direction.ToRevitXYZ(), axisAngle, location.ToRevitXYZ());
                            }
                            catch (System.Exception)
                            {
                                
                                
                            }
                            if (rotation == null)
                            {
                                rotation = Transform.Identity;
                            }

                            foreach (var contPointList in tmpPointLists)
                            {
                                JArray points = new JArray();

                                foreach (Vector p in contPointList)
                                {
                                    Vector _p = new Vector(p.X, p.Y, p.Z);
                                    points.Add(_p.ToJsonObject());
                                }

                                JObject pointsObj = new JObject{{"points", points}};
                                contours.Add(pointsObj);
                            }

                        }
                        catch
                        {

                            foreach (var contPointList in tmpPointLists)
                            {
                                JArray points = new JArray();

                                foreach (Vector p in contPointList)
                                {
                                    points.Add(p.ToJsonObject());
                                }

                                JObject pointsObj = new JObject { { "points", points } };
                                contours.Add(pointsObj);
                            }
                        }
                        

                        JObject itemObj = new JObject
                        {
                            { "normal", new Vector(normal).ToJsonObjectInFeet() },
                            { "contours", contours },
                            { "axis", axis?.Direction.ToJsonObjectInFeet() },
                            { "location", location?.ToJsonObject() },
                            { "type", "Plane" },
                            { "minElevation", UnitUtils.ConvertFromInternalUnits(z0, UnitTypeId.Meters) },
                            { "maxElevation", UnitUtils.ConvertFromInternalUnits(z1, UnitTypeId.Meters) }
                        };


                        if (face.MaterialElementId != ElementId.InvalidElementId)
                        {
                            var materialColor = this._Color;
                            var transparency = 0;

                            Material material = this._LinkedElement.Document.GetElement(face.MaterialElementId) as Material;
                            string r = material.Color.Red.ToString("X2");
                            string g = material.Color.Green.ToString("X2");
                            string b = material.Color.Blue.ToString("X2");
                            var materialColorStr = (r + g + b);
                            try
                            {
                                materialColor = int.Parse(materialColorStr, System.Globalization.NumberStyles.HexNumber);
                            }
                            catch { }

                            transparency = material.Transparency;

                            JObject materialObj = new JObject
                                {
                                    { "color", materialColor },
                                    { "transparency", transparency }
                                };

                            itemObj.Add("material", materialObj);
                        }


                        facesArr.Add(itemObj);


                    }
		}
		catch(Exception) 
		{
		
		}
            

            return facesArr;
        }

        private JArray GetSegmentsAsJArray()
        {
            JArray segments = new JArray();

            if (this._Point_0_0_0 == null || this._Point_0_0_1 == null || this._Point_0_1_1 == null || this._Point_0_1_0 == null)
            {
                return segments;
            }

            var dict = new Dictionary<double, List<CloudSegment>>();

            if (_Point_0_0_0.DistanceTo(_Point_0_0_1) > 0.00000001)
            {
                CloudSegment seg = new CloudSegment(new Vector(_Transform.OfPoint(_Point_0_0_0)), new Vector(_Transform.OfPoint(_Point_0_0_1)));
                
                if (!dict.Any(x => Math.Abs(x.Key - seg.Length) < 0.00000001))
                {
                    dict.Add(seg.Length, new List<CloudSegment>());
                }

                dict.First(x => Math.Abs(x.Key - seg.Length) < 0.00000001).Value.Add(seg);
            }

            if (_Point_0_0_1.DistanceTo(_Point_0_1_1) > 0.00000001)
            {
                CloudSegment seg = new CloudSegment(new Vector(_Transform.OfPoint(_Point_0_0_1)), new Vector(_Transform.OfPoint(_Point_0_1_1)));

                if (!dict.Any(x => Math.Abs(x.Key - seg.Length) < 0.00000001))
                {
                    dict.Add(seg.Length, new List<CloudSegment>());
                }

                dict.First(x => Math.Abs(x.Key - seg.Length) < 0.00000001).Value.Add(seg);
            }

            if (_Point_0_1_1.DistanceTo(_Point_0_1_0) > 0.00000001)
            {
                CloudSegment seg = new CloudSegment(new Vector(_Transform.OfPoint(_Point_0_1_1)), new Vector(_Transform.OfPoint(_Point_0_1_0)));

                if (!dict.Any(x => Math.Abs(x.Key - seg.Length) < 0.00000001))
                {
                    dict.Add(seg.Length, new List<CloudSegment>());
                }

                dict.First(x => Math.Abs(x.Key - seg.Length) < 0.00000001).Value.Add(seg);
            }

            if (_Point_0_1_0.DistanceTo(_Point_0_0_0) > 0.00000001)
            {
                CloudSegment seg = new CloudSegment(new Vector(_Transform.OfPoint(_Point_0_1_0)), new Vector(_Transform.OfPoint(_Point_0_0_0)));

                if (!dict.Any(x => Math.Abs(x.Key - seg.Length) < 0.00000001))
                {
                    dict.Add(seg.Length, new List<CloudSegment>());
                }

                dict.First(x => Math.Abs(x.Key - seg.Length) < 0.00000001).Value.Add(seg);
            }

            foreach (var kvp in dict)
            {
                var length = kvp.Key;
                List<CloudSegment> segs = kvp.Value;
                JArray segItems = new JArray();

                foreach ( var seg in segs )
                {
                    segItems.Add(seg.ToJsonObject());

                }

                var obj = new JObject { { "length", length / 3.281 }, { "segments", segItems } };
                
                segments.Add(obj);
            }

            return segments;
        }

        private string GetPredefinedType()
        {
            if (this._LinkedElement.Element.Category == null)
            {
                return null;
            }

            if (this._LinkedElement.Element.Category.Name == "Belviro University_Shallow Triangle.dwg")
            {
                return "Sloped";
            }

            else if (this._LinkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
            {
                return "Slab";

            }
            else if (this._LinkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
            {
                return "Slab";

            }
            else if (this._LinkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings)
            {
                return "Slab";

            }
            else if (this._LinkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
            {
                return "Slab";

            }
            else if (this._LinkedElement.Element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
            {
                return "Wall";
            }

            return null;
        }
    }
}
