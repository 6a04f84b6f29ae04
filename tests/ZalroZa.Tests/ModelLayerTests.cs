/*
 * Covers two things the other code rests on. The first is the runtime settings read from
 * Files/Settings.json, which choose the region, the resources and the service address. The
 * settings test rewrites that file and always restores the shipped copy in finally, then reopens
 * the environment so that later tests see the shipped values again. The second is FlatPolygon
 * geometry in plan: Boolean operations, holes, point tests and a slab outline taken from a face
 * with openings.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Xunit;
using ZalroZa.Library;
using ZalroZa.Settings;

namespace ZalroZa.Tests
{
    /// <summary>
    /// The settings every job reads: region and cloud address from Files/Settings.json.
    /// </summary>
    [Collection("RuntimeSettings")]
    public class RuntimeSettingsTests
    {
        [Fact]
        public void EuSettingsSelectEuResourcesAndServiceAddress()
        {
            var settingsFile = Path.Combine(AddInTestEnvironment.OutputDirectory, "Files", "Settings.json");
            var shipped = File.ReadAllText(settingsFile);
            try
            {
                // The region is written with spaces around it and in lower case, yet it still
                // selects EU.
                File.WriteAllText(settingsFile, "{ \"region\": \" eu \", \"serviceUrl\": \"http://localhost:8080/\" }");
                // Opening the environment reloads the settings, so the rewritten file takes effect
                // only from here.
                AddInTestEnvironment.Open(new Document());

                Assert.Equal(PluginRegion.EU, RuntimeSettings.RegionConfig.Region);
                // The ribbon tab name follows the region that was chosen.
                Assert.Equal("Dalnotix", Resources.MainMenu.PluginTabName);

                // Each read of ServiceURL gives a separate builder: editing this one leaves the
                // next read at the bare address.
                var url = RuntimeSettings.Current.ServiceURL;
                url.Path = "main";
                url.Fragment = "cardModel=kp&modelId=7";
                Assert.Equal("http://localhost:8080/main#cardModel=kp&modelId=7", url.ToString());
                Assert.Equal("http://localhost:8080/", RuntimeSettings.Current.ServiceURL.ToString());
            }
            finally
            {
                // The shipped file is put back and reloaded; the assertions after finally confirm
                // the RU region is active again.
                File.WriteAllText(settingsFile, shipped);
                AddInTestEnvironment.Open(new Document());
            }

            Assert.Equal(PluginRegion.RU, RuntimeSettings.RegionConfig.Region);
            Assert.Equal("ZalroZa", Resources.MainMenu.PluginTabName);
        }
    }

    /// <summary>
    /// Plan polygons (ClipperLib under them), in feet, on which the space and slab code rests.
    /// </summary>
    public class FlatPolygonTests
    {
        /// <summary>
        /// One outer loop of four corners, counter-clockwise at z 0, with no transform.
        /// </summary>
        private static FlatPolygon Square(double x, double y, double size) =>
            new FlatPolygon(new List<List<Vector>>
            {
                new List<Vector> { new Vector(x, y, 0), new Vector(x + size, y, 0), new Vector(x + size, y + size, 0), new Vector(x, y + size, 0) }
            }, Transform.Identity);

        [Fact]
        public void OperationsOnOverlappingSquares()
        {
            var a = Square(0, 0, 10);
            var b = Square(5, 0, 10);

            // The two 10 × 10 squares overlap on a 5 × 10 strip, which gives union 150, cut 50,
            // intersection 50 and xor 150 − 50 = 100; the areas are compared at zero decimal
            // places.
            Assert.Equal(150, a.PerformOperation(b, OperationType.UNION).GetRevitArea(), 0);
            Assert.Equal(50, a.PerformOperation(b, OperationType.CUT).GetRevitArea(), 0);
            Assert.Equal(50, a.PerformOperation(b, OperationType.INTERSECTION).GetRevitArea(), 0);
            Assert.Equal(100, a.PerformOperation(b, OperationType.XOR).GetRevitArea(), 0);
        }

        [Fact]
        public void HoleIsSubtractedAndPointsInItAreOutside()
        {
            // A 20 × 20 square with a 10 × 10 hole cut from its middle gives 400 − 100 = 300.
            var ring = Square(0, 0, 20).PerformOperation(Square(5, 5, 10), OperationType.CUT);

            Assert.Equal(300, ring.GetRevitArea(), 0);
            Assert.True(ring.IsPointInPolygon(new Vector(2, 2, 0)));
            // (10, 10) is the centre of the hole, so it counts as outside even though it lies
            // within the outer square.
            Assert.False(ring.IsPointInPolygon(new Vector(10, 10, 0)));
            Assert.False(ring.IsPointInPolygon(new Vector(30, 30, 0)));
        }

        /// <summary>
        /// A slab's outline from its top face: a 20 ft square with two 5 ft openings.
        /// </summary>
        [Fact]
        public void SlabOpeningsAreCutFromItsOutline()
        {
            static EdgeArray Loop(double x, double y, double size)
            {
                var corners = new[] { new XYZ(x, y, 1), new XYZ(x + size, y, 1), new XYZ(x + size, y + size, 1), new XYZ(x, y + size, 1) };
                var loop = new EdgeArray();
                for (var i = 0; i < 4; i++)
                {
                    loop.Append(new Edge(Line.CreateBound(corners[i], corners[(i + 1) % 4])));
                }
                return loop;
            }

            // The top face at z 1 has an outer 20 ft loop and two 5 ft loops, so its area is 400 −
            // 25 − 25 = 350.
            var top = new PlanarFace { FaceNormal = XYZ.BasisZ, Origin = new XYZ(0, 0, 1), XVector = XYZ.BasisX, YVector = XYZ.BasisY, Area = 350 };
            top.EdgeLoops.Append(Loop(0, 0, 20));
            top.EdgeLoops.Append(Loop(2, 2, 5));
            top.EdgeLoops.Append(Loop(12, 12, 5));
            var solid = new Solid { Volume = 350, SurfaceArea = 350 };
            solid.Faces.Append(top);
            var slab = new Document().Add(new Floor { Category = new Category(BuiltInCategory.OST_Floors), Geometry = new GeometryElement(new GeometryObject[] { solid }) });

            // With TOP_FACES, the outline comes from the slab's top face, and the inner loops
            // become holes in it.
            Assert.Equal(350, new FlatPolygon(new ZalroZa.DB.CloudElement(slab), ZalroZa.Utils.GeometryUtils.FacesType.TOP_FACES).GetRevitArea(), 0);
        }
    }
}
