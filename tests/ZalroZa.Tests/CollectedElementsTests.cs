using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalroZa.Building.Architecture;
using ZalroZa.DB;
using ZalroZa.Library;
using ZalroZa.Utils;

namespace ZalroZa.Tests
{
    /// <summary>
    /// Walls, windows and doors as "Collect model" collects them. The collector's wall steps are
    /// reached by reflection beneath its WinForms-bound loop; its window and door steps sit inside
    /// that loop, so the tests take the same calls the steps make (faces, void check, opening).
    /// What is collected is read back from the batch files CloudArchitecture writes.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class CollectedElementsTests
    {
        private const double Foot = 0.3048;

        public CollectedElementsTests()
        {
            AddInTestEnvironment.ProvideWindowsPath($"Files/SPF/SPF.{LanguageUtils.GetCurrentLanguageCode()}.txt");
        }

        private static double Feet(double metres) => metres / Foot;

        private static XYZ AtMetres(double x, double y, double z) => new XYZ(Feet(x), Feet(y), Feet(z));

        /// <summary>
        /// A six-sided solid from a corner and its three edge vectors (a box, or a leaning
        /// parallelepiped when the edges are not square): each face planar, facing outwards, with
        /// its edge loop of lines.
        /// </summary>
        private static Solid Block(XYZ corner, XYZ a, XYZ b, XYZ c)
        {
            var solid = new Solid { Volume = Math.Abs(a.DotProduct(b.CrossProduct(c))) };
            foreach (var (u, v, w) in new[] { (a, b, c), (b, c, a), (c, a, b) })
            {
                foreach (var origin in new[] { corner, corner + w })
                {
                    var normal = u.CrossProduct(v).Normalize();
                    var inwards = ReferenceEquals(origin, corner) ? w : w.Negate();
                    if (normal.DotProduct(inwards) > 0)
                    {
                        normal = normal.Negate();
                    }

                    var corners = u.CrossProduct(v).DotProduct(normal) > 0
                        ? new[] { origin, origin + u, origin + u + v, origin + v }
                        : new[] { origin, origin + v, origin + u + v, origin + u };
                    var face = new PlanarFace
                    {
                        FaceNormal = normal,
                        Origin = origin,
                        XVector = u.Normalize(),
                        YVector = normal.CrossProduct(u.Normalize()),
                        Area = u.CrossProduct(v).GetLength()
                    };
                    var loop = new EdgeArray();
                    for (var i = 0; i < 4; i++)
                    {
                        loop.Append(new Edge(Line.CreateBound(corners[i], corners[(i + 1) % 4])));
                    }

                    face.EdgeLoops.Append(loop);
                    solid.Faces.Append(face);
                    solid.SurfaceArea += face.Area;
                }
            }

            return solid;
        }

        private sealed class Model
        {
            public Document Document;
            public Level Ground;
            public Level First;
            public Level Second;
            public WallType WallType;
        }

        /// <summary>
        /// A project with levels at 0, 3.2 m and 6.4 m and a basic wall type 0.25 m thick.
        /// </summary>
        private static Model Project()
        {
            var document = new Document();
            document.Add(new ProjectInfo { Category = new Category(BuiltInCategory.OST_ProjectInformation) });
            return new Model
            {
                Document = document,
                Ground = Level.Create(document, 0),
                First = Level.Create(document, Feet(3.2)),
                Second = Level.Create(document, Feet(6.4)),
                WallType = document.Add(new WallType { Name = "Basic 250", Kind = WallKind.Basic, Width = Feet(0.25) })
            };
        }

        /// <summary>
        /// A wall 5 m long along X, centred on Y = 0, from the ground level to the second level
        /// (6.4 m), its faces leaning the given angle from vertical towards +Y.
        /// </summary>
        private static Wall WallFromGroundToSecond(Model model, double leanDegrees = 0)
        {
            var height = Feet(6.4);
            var thickness = model.WallType.Width;
            var lean = new XYZ(0, height * Math.Tan(leanDegrees * Math.PI / 180), height);
            var wall = model.Document.Add(new Wall
            {
                Name = "Basic 250",
                Category = new Category(BuiltInCategory.OST_Walls),
                LevelId = model.Ground.Id,
                WallType = model.WallType,
                TypeId = model.WallType.Id,
                Location = new LocationCurve(Line.CreateBound(XYZ.Zero, AtMetres(5, 0, 0))),
                Geometry = new GeometryElement(new GeometryObject[]
                {
                    Block(new XYZ(0, -thickness / 2, 0), AtMetres(5, 0, 0), new XYZ(0, thickness, 0), lean)
                })
            });
            wall.SetParameter(BuiltInParameter.WALL_BASE_OFFSET, 0.0);
            wall.SetParameter(BuiltInParameter.WALL_HEIGHT_TYPE, model.Second.Id);
            wall.SetParameter(BuiltInParameter.WALL_TOP_OFFSET, 0.0);
            wall.SetParameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM, height, isReadOnly: true);
            wall.SetParameter(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING, 1);
            return wall;
        }

        private static CloudArchitecture Architecture(Model model)
        {
            AddInTestEnvironment.Open(model.Document);
            return new CloudArchitecture(new CloudDocument(model.Document), new CloudArchitectureSettings(model.Document));
        }

        /// <summary>
        /// The collector's regular-wall step for one wall, as its wall loop takes it.
        /// </summary>
        private static void ProcessRegularWall(CloudArchitecture architecture, Wall wall)
        {
            var collector = new ElementsCollector(architecture);
            var step = typeof(ElementsCollector).GetMethod("ProcessRegularWall", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                step.Invoke(collector, new object[] { architecture.CloudDocument.GetElement(wall) });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// What CloudArchitecture wrote to the batch file of the collection.
        /// </summary>
        private static JArray Written(string collection)
        {
            var path = Path.Combine(AddInTestEnvironment.OutputDirectory, "Files", "Tmp", "Architecture", "CreationData", collection + "_0.json");
            return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

        private static (double, double, double) Rounded(JToken point) =>
            (Math.Round((double)point["x"], 3), Math.Round((double)point["y"], 3), Math.Round((double)point["z"], 3));

        [Fact]
        public void AStraightWallThroughALevelIsOneWallWrittenInMetresFromItsBaseToItsTopLevel()
        {
            var model = Project();
            var wall = WallFromGroundToSecond(model);
            var architecture = Architecture(model);
            var docId = architecture.CloudDocument.GetDocId(model.Document);

            ProcessRegularWall(architecture, wall);
            architecture.ToJsonObject();

            // The wall is not split at the first level it passes: one wall, base and top levels.
            var written = Assert.Single(Written("walls"));
            Assert.Equal(wall.UniqueId, (string)written["elementGuid"]);
            Assert.Equal(model.Ground.UniqueId + docId, (string)written["levelGuid"]);
            Assert.Equal(model.Second.UniqueId + docId, (string)written["topLevelGuid"]);
            Assert.Equal(model.WallType.UniqueId, (string)written["wallTypeGuid"]);

            Assert.Equal(6.4, Math.Round((double)written["height"], 3));
            Assert.Equal((0.0, 6.4), (Math.Round((double)written["bottomElevationByFace"], 3), Math.Round((double)written["topElevationByFace"], 3)));
            Assert.Equal(new[] { (0.0, 0.0, 0.0), (5.0, 0.0, 0.0) }, written["curve"]["points"].Select(Rounded));
            Assert.Equal("Autodesk.Revit.DB.Line", (string)written["curve"]["type"]);
            var footprint = ((JObject)written["bottomContourPoints"]).Properties().Select(p => Rounded(p.Value)).OrderBy(p => p).ToArray();
            Assert.Equal(new[] { (0.0, -0.125, 0.0), (0.0, 0.125, 0.0), (5.0, -0.125, 0.0), (5.0, 0.125, 0.0) }, footprint);

            var wallType = Assert.Single(Written("wallTypes"));
            Assert.Equal((model.WallType.UniqueId, 0.25), ((string)wallType["guid"], Math.Round((double)wallType["thickness"], 3)));
        }

        /// <summary>
        /// Space creation takes walls as border elements made from their segments, with limits
        /// read from the wall's level and geometry; curtain walls take the settings' width.
        /// </summary>
        [Fact]
        public void AWallMadeFromItsSegmentForSpaceCreationReadsItsLimits()
        {
            var model = Project();
            var wall = WallFromGroundToSecond(model);
            var architecture = Architecture(model);
            var element = architecture.CloudDocument.GetElement(wall);
            var segment = new CloudSegment(new Vector(XYZ.Zero), new Vector(AtMetres(5, 0, 0)));

            var border = new CloudWall(wall.Id.IntegerValue, element, segment, architecture);

            Assert.Equal((0.0, 6.4, 0.25), (Math.Round(border.BottomElevation * Foot, 3), Math.Round(border.TopElevation * Foot, 3), Math.Round(border.Thickness * Foot, 3)));
            model.WallType.Kind = WallKind.Curtain;
            Assert.Equal(architecture.Settings.DefaultCurtainWidth, new CloudWall(wall.Id.IntegerValue, element, segment, architecture).Thickness);
        }

        [Fact]
        public void AWindowAndADoorInAWallAreCollectedAsOpeningsOnThatWall()
        {
            var model = Project();
            var wall = WallFromGroundToSecond(model);
            var thickness = model.WallType.Width;
            FamilyInstance Insert(BuiltInCategory category, string family, double fromX, double sill, double width, double height) =>
                model.Document.Add(new FamilyInstance
                {
                    Name = family,
                    Category = new Category(category),
                    Host = wall,
                    Symbol = new FamilySymbol { FamilyName = family },
                    LevelId = model.Ground.Id,
                    Location = new LocationPoint(AtMetres(fromX + width / 2, 0, sill)),
                    Geometry = new GeometryElement(new GeometryObject[]
                    {
                        Block(new XYZ(Feet(fromX), -thickness / 2, Feet(sill)), AtMetres(width, 0, 0), new XYZ(0, thickness, 0), AtMetres(0, 0, height))
                    })
                });
            var window = Insert(BuiltInCategory.OST_Windows, "Fixed", 1.9, 0.9, 1.2, 1.5);
            var door = Insert(BuiltInCategory.OST_Doors, "Single", 0.5, 0, 0.9, 2.1);
            var architecture = Architecture(model);

            // The window step, then the door step, as the collector takes each (neither is sloped:
            // their largest faces stand upright).
            var windowElement = architecture.CloudDocument.GetElement(window);
            var windowFaces = GeometryUtils.GetElementFaces(window, GeometryUtils.FacesType.ALL_FACES, false, true, ShellLayerType.Exterior, true, false);
            var cloudWindow = new CloudWindow(windowElement, architecture, windowFaces, CloudOpening.IsVoidOpening(windowElement));
            architecture.Windows.Add(cloudWindow.GUID, cloudWindow);
            var doorElement = architecture.CloudDocument.GetElement(door);
            var doorFaces = GeometryUtils.GetElementFaces(door, GeometryUtils.FacesType.ALL_FACES, false, false, ShellLayerType.Exterior, true, false);
            var cloudDoor = new CloudDoor(doorElement, architecture, doorFaces, CloudOpening.IsVoidOpening(doorElement));
            architecture.Doors.Add(cloudDoor.GUID, cloudDoor);
            architecture.ToJsonObject();

            var docId = architecture.CloudDocument.GetDocId(model.Document);
            foreach (var (collection, opening, name, location, from, to, height) in new[]
            {
                ("windows", (Element)window, "Fixed Fixed", (2.5, 0.0, 0.9), 1.9, 3.1, 1.5),
                ("doors", door, "Single Single", (0.95, 0.0, 0.0), 0.5, 1.4, 2.1)
            })
            {
                var written = Assert.Single(Written(collection));
                Assert.Equal(opening.UniqueId, (string)written["guid"]);
                Assert.Equal(name, (string)written["name"]);
                Assert.Equal(new[] { wall.UniqueId }, written["hosts"].Select(h => (string)h));
                Assert.Equal(model.Ground.UniqueId + docId, (string)written["levelGuid"]);
                Assert.False((bool)written["isVoidElement"]);
                Assert.Equal(location, Rounded(written["location"]));
                Assert.Equal(height, Math.Round((double)written["height"], 3));
                // The footprint of its geometry through the wall's thickness, at its sill.
                var sill = location.Item3;
                Assert.Equal(new[] { (from, -0.125, sill), (from, 0.125, sill), (to, -0.125, sill), (to, 0.125, sill) },
                    ((JObject)written["bottomContourPoints"]).Properties().Select(p => Rounded(p.Value)).OrderBy(p => p));
            }
        }

        [Theory]
        [InlineData(30, true)]
        [InlineData(3, false)]
        public void AWallLeaningSoItsFacesTiltBetweenTenthAndNineTenthsIsASlopedElementNotAWall(double leanDegrees, bool sloped)
        {
            var model = Project();
            var wall = WallFromGroundToSecond(model, leanDegrees);
            var architecture = Architecture(model);

            ProcessRegularWall(architecture, wall);
            architecture.ToJsonObject();

            var walls = Written("walls");
            var slopedElements = Written("slopedElements");
            if (!sloped)
            {
                // sin 3° is about 0.05: the faces are near enough upright for a wall.
                Assert.Equal(wall.UniqueId, (string)Assert.Single(walls)["elementGuid"]);
                Assert.Empty(slopedElements);
                return;
            }

            // sin 30° = 0.5: the wall goes to the sloped elements, typed WALL, on its own level
            // and with its wall type.
            Assert.Empty(walls);
            var written = Assert.Single(slopedElements);
            Assert.Equal(wall.UniqueId, (string)written["elementGuid"]);
            Assert.Equal("WALL", (string)written["elementType"]);
            Assert.Equal(model.Ground.UniqueId + architecture.CloudDocument.GetDocId(model.Document), (string)written["levelGuid"]);
            Assert.Equal(model.WallType.UniqueId, (string)written["typeGuid"]);
            Assert.Equal(model.WallType.UniqueId, (string)Assert.Single(Written("slopedElementTypes"))["guid"]);

            // Its face that looks up (the -Y side, normal Z = 0.5), in metres: from the 5 m base
            // line up to 6.4 m, where the lean has carried it 6.4 tan 30° = 3.695 m towards +Y.
            var face = Assert.Single(written["faces"]);
            Assert.Equal((0.0, -0.866, 0.5), Rounded(face["normal"]));
            Assert.Equal((0.0, 6.4), (Math.Round((double)face["minElevation"], 3), Math.Round((double)face["maxElevation"], 3)));
            Assert.Equal(new[] { (0.0, -0.125, 0.0), (0.0, 3.57, 6.4), (5.0, -0.125, 0.0), (5.0, 3.57, 6.4) },
                Assert.Single(face["contours"])["points"].Select(Rounded).Distinct().OrderBy(p => p));
        }
    }
}
