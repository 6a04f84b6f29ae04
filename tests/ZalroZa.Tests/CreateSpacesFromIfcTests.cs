/*
 * Feeds ParseIfc a hand-written IFC2X3 file in millimetres and checks the JSON it returns: a
 * floors object and a spaces object, both keyed by STEP entity id. TwoStoreysIfc builds the text,
 * with switches for the second storey's placement Z, its Elevation, and whether property sets are
 * attached. Parse writes the text to a temporary file, because ParseIfc reads from a path. Loop
 * pulls a space's single boundary loop out as coordinate triples. The expected numbers follow the
 * chain of placements from site to building to storey to space.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalroZa.Interface.Commands.EnergyAnalysis;

namespace ZalroZa.Tests
{
    /// <summary>
    /// "Create spaces from an IFC file" beneath its file dialog and progress bar: ParseIfc reads the
    /// storeys and spaces of a small IFC file, in metres, into what Execute builds levels and spaces
    /// from.
    /// </summary>
    public class CreateSpacesFromIfcTests
    {
        /// <summary>
        /// GlobalIds the assertions compare with; they are interpolated into the IFC text so the
        /// file and the expectations share one value.
        /// </summary>
        private const string StoreyOne = "1StoreyOneGuid0000000";
        private const string StoreyTwo = "1StoreyTwoGuid0000000";
        private const string SpaceB = "0SpaceBGuid0000000000";

        /// <summary>
        /// Two storeys of a building on a site 100 m east and 50 m north of the origin, in
        /// millimetres. Level 1 holds space A (a 4 x 5 m rectangle at (1, 2), 3 m high) and space B
        /// (a 3 x 5 m polyline at (5, 2), 2.8 m high); level 2 holds space C (a 4 x 3 m rectangle
        /// at (1, 2) turned a quarter left, 3 m high). Names and numbers are spread over LongName,
        /// Name and the property sets.
        /// </summary>
        private static string TwoStoreysIfc(string storeyTwoZ = "3200.", string storeyTwoElevation = "3000.", bool withPropertySets = true)
        {
            // A raw interpolated string: the braces insert the constants and parameters. Unit #1
            // makes lengths millimetres, so 3200. becomes 3.2 m. Placement #22 at (100000, 50000,
            // 0) is the root parent of the building, the storeys and the spaces, which is how the
            // site offset reaches every point.
            string ifc = $"""
                ISO-10303-21;
                HEADER;
                FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');
                FILE_NAME('two-storeys.ifc','2024-05-01T10:00:00',('test'),(''),'','','');
                FILE_SCHEMA(('IFC2X3'));
                ENDSEC;
                DATA;
                #1=IFCSIUNIT(*,.LENGTHUNIT.,.MILLI.,.METRE.);
                #2=IFCSIUNIT(*,.AREAUNIT.,$,.SQUARE_METRE.);
                #3=IFCUNITASSIGNMENT((#1,#2));
                #4=IFCPROJECT('0ProjectGuid000000000',$,'Project',$,$,$,$,(#5),#3);
                #5=IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-05,#30,$);
                #10=IFCCARTESIANPOINT((0.,0.,0.));
                #11=IFCDIRECTION((0.,0.,1.));
                /* the site, off the origin */
                #20=IFCCARTESIANPOINT((100000.,50000.,0.));
                #21=IFCAXIS2PLACEMENT3D(#20,$,$);
                #22=IFCLOCALPLACEMENT($,#21);
                #23=IFCSITE('2SiteGuid000000000000',$,'Site','North; east',$,#22,$,$,.ELEMENT.,$,$,$,$,$);
                #30=IFCAXIS2PLACEMENT3D(#10,$,$);
                #31=IFCLOCALPLACEMENT(#22,#30);
                #32=IFCBUILDING('3BuildingGuid00000000',$,'Building',$,$,#31,$,$,.ELEMENT.,$,$,$);
                #41=IFCLOCALPLACEMENT(#31,#30);
                #42=IFCBUILDINGSTOREY('{StoreyOne}',$,'Level 1',$,$,#41,$,$,.ELEMENT.,0.);
                #50=IFCCARTESIANPOINT((0.,0.,{storeyTwoZ}));
                #51=IFCAXIS2PLACEMENT3D(#50,$,$);
                #52=IFCLOCALPLACEMENT(#31,#51);
                #53=IFCBUILDINGSTOREY('{StoreyTwo}',$,'Level 2',$,$,#52,$,$,.ELEMENT.,{storeyTwoElevation});
                #60=IFCRELAGGREGATES('4RelSiteBuilding00000',$,$,$,#23,(#32));
                #61=IFCRELAGGREGATES('4RelStoreys0000000000',$,$,$,#32,(#42,#53));
                #62=IFCRELAGGREGATES('4RelLevelOneSpaces000',$,$,$,#42,(#100,#200));
                #63=IFCRELAGGREGATES('4RelLevelTwoSpaces000',$,$,$,#53,(#300));
                #100=IFCSPACE('0SpaceAGuid0000000000',$,'101',$,$,#101,#106,'Office',.ELEMENT.,.INTERNAL.,$);
                #101=IFCLOCALPLACEMENT(#41,#102);
                #102=IFCAXIS2PLACEMENT3D(#103,$,$);
                #103=IFCCARTESIANPOINT((1000.,2000.,0.));
                #104=IFCRECTANGLEPROFILEDEF(.AREA.,$,#107,4000.,5000.);
                #105=IFCEXTRUDEDAREASOLID(#104,#30,#11,3000.);
                #106=IFCPRODUCTDEFINITIONSHAPE($,$,(#108));
                #107=IFCAXIS2PLACEMENT2D(#109,$);
                #108=IFCSHAPEREPRESENTATION(#5,'Body','SweptSolid',(#105));
                #109=IFCCARTESIANPOINT((2000.,2500.));
                #110=IFCPROPERTYSET('5PsetA000000000000000',$,'Pset_SpaceCommon',$,(#111,#112));
                #111=IFCPROPERTYSINGLEVALUE('Raumname',$,IFCLABEL('B\X2\00FC\X0\ro'),$);
                #112=IFCPROPERTYSINGLEVALUE('Raumnummer',$,IFCLABEL('999'),$);
                #113=IFCRELDEFINESBYPROPERTIES('6RelPsetA000000000000',$,$,$,(#100),#110);
                #200=IFCSPACE('{SpaceB}',$,$,$,$,#201,#206,$,.ELEMENT.,.INTERNAL.,$);
                #201=IFCLOCALPLACEMENT(#41,#202);
                #202=IFCAXIS2PLACEMENT3D(#203,#11,$);
                #203=IFCCARTESIANPOINT((5000.,2000.,0.));
                #204=IFCARBITRARYCLOSEDPROFILEDEF(.AREA.,'Kitchen outline',#209);
                #205=IFCEXTRUDEDAREASOLID(#204,#30,#11,2800.);
                #206=IFCPRODUCTDEFINITIONSHAPE($,$,(#208));
                #208=IFCSHAPEREPRESENTATION(#5,'Body','SweptSolid',(#205));
                #209=IFCPOLYLINE((#10,#210,#211,#212,#10));
                #210=IFCCARTESIANPOINT((3000.,0.));
                #211=IFCCARTESIANPOINT((3000.,5000.));
                #212=IFCCARTESIANPOINT((0.,5000.));
                #213=IFCELEMENTQUANTITY('5QtoB0000000000000000',$,'Qto_SpaceBaseQuantities',$,$,(#214));
                #214=IFCQUANTITYAREA('NetFloorArea',$,$,15.);
                #215=IFCRELDEFINESBYPROPERTIES('6RelQtoB0000000000000',$,$,$,(#200),#213);
                #216=IFCPROPERTYSET('5PsetB000000000000000',$,'Room data',$,(#217,#218,#219));
                #217=IFCPROPERTYSINGLEVALUE('SpaceName',$,IFCLABEL('Other'),$);
                #218=IFCPROPERTYSINGLEVALUE('RoomName',$,IFCLABEL('Kitchen'),$);
                #219=IFCPROPERTYSINGLEVALUE('Room No.',$,IFCINTEGER(102),$);
                #220=IFCRELDEFINESBYPROPERTIES('6RelPsetB000000000000',$,$,$,(#200),#216);
                #300=IFCSPACE('0SpaceCGuid0000000000',$,'C-201',$,$,#301,#306,$,.ELEMENT.,.INTERNAL.,$);
                #301=IFCLOCALPLACEMENT(#52,#302);
                #302=IFCAXIS2PLACEMENT3D(#303,#11,#310);
                #303=IFCCARTESIANPOINT((1000.,2000.,0.));
                #304=IFCRECTANGLEPROFILEDEF(.AREA.,$,#307,4000.,3000.);
                #305=IFCEXTRUDEDAREASOLID(#304,#30,#11,3000.);
                #306=IFCPRODUCTDEFINITIONSHAPE($,$,(#308));
                #307=IFCAXIS2PLACEMENT2D(#309,$);
                #308=IFCSHAPEREPRESENTATION(#5,'Body','SweptSolid',(#305));
                #309=IFCCARTESIANPOINT((2000.,1500.));
                #310=IFCDIRECTION((0.,1.,0.));
                #311=IFCPROPERTYSET('5PsetC000000000000000',$,'Pset_SpaceCommon',$,(#312,#313));
                #312=IFCPROPERTYSINGLEVALUE('Raumname',$,IFCLABEL('Flur S\X2\00FC\X0\d'),$);
                #313=IFCPROPERTYSINGLEVALUE('Number',$,IFCLABEL('201'),$);
                #314=IFCRELDEFINESBYPROPERTIES('6RelPsetC000000000000',$,$,$,(#300),#311);
                ENDSEC;
                END-ISO-10303-21;
                """;
            // Dropping each IFCRELDEFINESBYPROPERTIES line leaves the property sets and the
            // quantity set in the file but attached to no space. Names and numbers then come only
            // from IFCSPACE's own attributes.
            return withPropertySets
                ? ifc
                : string.Join("\n", ifc.Split('\n').Where(line => !line.Contains("IFCRELDEFINESBYPROPERTIES")));
        }

        private static JObject Parse(string ifc)
        {
            // ParseIfc takes a path, so the text goes through a temporary file; the finally
            // deletes it even when parsing throws.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, ifc);
                return new CreateSpacesFromIfc().ParseIfc(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Single fails the test if a space has no boundary loop or more than one; each point
        /// becomes [x, y, z].
        /// </summary>
        private static double[][] Loop(JToken space)
        {
            return space["representationLoops"].Single()
                .Select(point => new[] { (double)point["x"], (double)point["y"], (double)point["z"] })
                .ToArray();
        }

        [Fact]
        public void EachStoreyComesWithItsGuidNameAndElevationInMetres()
        {
            JObject floors = (JObject)Parse(TwoStoreysIfc())["floors"];

            // Floors are keyed by entity id in file order. Storey one's placement and Elevation
            // are both zero, so it sits at 0.
            Assert.Equal(new[] { "#42", "#53" }, floors.Properties().Select(floor => floor.Name));
            Assert.Equal(StoreyOne, (string)floors["#42"]["guid"]);
            Assert.Equal("Level 1", (string)floors["#42"]["name"]);
            Assert.Equal(0.0, (double)floors["#42"]["elevation"], 9);
            Assert.Equal(StoreyTwo, (string)floors["#53"]["guid"]);
            Assert.Equal("Level 2", (string)floors["#53"]["name"]);
            // Storey two's placement Z of 3200 mm, under a building at Z 0, gives 3.2 m.
            Assert.Equal(3.2, (double)floors["#53"]["elevation"], 9);
        }

        [Fact]
        public void EachSpaceComesWithItsStoreyItsLoopRelativeToTheSiteAndItsTopAboveTheStorey()
        {
            JObject spaces = (JObject)Parse(TwoStoreysIfc())["spaces"];

            // Keys follow the IFCSPACE entity ids; floorGuid is the GlobalId of the storey that
            // aggregates the space through #62 or #63.
            Assert.Equal(new[] { "#100", "#200", "#300" }, spaces.Properties().Select(space => space.Name));
            Assert.Equal(new[] { StoreyOne, StoreyOne, StoreyTwo }, spaces.Properties().Select(space => (string)space.Value["floorGuid"]));

            // The rectangle, centred on its profile position, placed by the space's placement.
            Assert.Equal(new[] { new[] { 1.0, 2, 0 }, new[] { 5.0, 2, 0 }, new[] { 5.0, 7, 0 }, new[] { 1.0, 7, 0 } }, Loop(spaces["#100"]));
            // Worked: the 4000 x 5000 profile centred at (2000, 2500) spans (0, 0) to (4000,
            // 5000). The space placement adds (1000, 2000), giving (1, 2) to (5, 7) m. The top is
            // the extrusion depth, 3000 mm = 3.0, measured above the storey.
            Assert.Equal(3.0, (double)spaces["#100"]["topElevation"], 9);

            // The polyline, without its closing point.
            Assert.Equal(new[] { new[] { 5.0, 2, 0 }, new[] { 8.0, 2, 0 }, new[] { 8.0, 7, 0 }, new[] { 5.0, 7, 0 } }, Loop(spaces["#200"]));
            // The polyline points (0,0), (3000,0), (3000,5000), (0,5000), moved by (5000, 2000),
            // give (5,2) to (8,7). The depth of 2800 gives a top of 2.8.
            Assert.Equal(2.8, (double)spaces["#200"]["topElevation"], 9);

            // Turned a quarter left by its placement; the site's offset is taken off X and Y, not Z.
            Assert.Equal(new[] { new[] { 1.0, 2, 3.2 }, new[] { 1.0, 6, 3.2 }, new[] { -2.0, 6, 3.2 }, new[] { -2.0, 2, 3.2 } }, Loop(spaces["#300"]));
            // Worked: RefDirection (0, 1, 0) turns the profile's X onto +Y, so a profile point (x,
            // y) lands at (-y, x). The corners (0,0), (4000,0), (4000,3000), (0,3000) become
            // (0,0), (0,4000), (-3000,4000), (-3000,0). Adding (1000, 2000) gives the loop above,
            // at storey two's 3.2 m.
            Assert.Equal(3.0, (double)spaces["#300"]["topElevation"], 9);
        }

        /// <summary>
        /// The name is LongName, then a name property, then Name, then the GlobalId; the number is
        /// Name, then a number property, else none.
        /// </summary>
        [Theory]
        [InlineData(true, "Office", "101", "Kitchen", "102", "Flur Süd", "C-201")]
        [InlineData(false, "Office", "101", SpaceB, null, "C-201", "C-201")]
        public void NameAndNumberFallBackInTheOrderOfTheHelpers(bool withPropertySets, string nameA, string numberA, string nameB, string numberB, string nameC, string numberC)
        {
            // With property sets: A keeps LongName Office over its Raumname, and Name 101 over its
            // Raumnummer. B has no LongName or Name, so it takes Kitchen from RoomName (not Other
            // from SpaceName) and 102 from the integer Room No. C takes its Raumname and keeps
            // Name C-201 over Number 201. Without property sets, B falls back to its GlobalId with
            // no number, and C to its Name for both.
            JObject spaces = (JObject)Parse(TwoStoreysIfc(withPropertySets: withPropertySets))["spaces"];

            Assert.Equal(new[] { nameA, nameB, nameC }, spaces.Properties().Select(space => (string)space.Value["name"]));
            // A space with no number reads back as null here.
            Assert.Equal(new[] { numberA, numberB, numberC }, spaces.Properties().Select(space => (string)space.Value["number"]));
        }

        /// <summary>
        /// A storey's elevation is the Z of its placement, unless that is zero and Elevation is not;
        /// a space's top stays measured from the storey's placement either way.
        /// </summary>
        [Theory]
        [InlineData("3200.", "3000.", 3.2)]
        [InlineData("0.", "3000.", 3.0)]
        [InlineData("3200.", "$", 3.2)]
        public void AStoreyWhosePlacementAndElevationDisagreeIsTakenAtItsPlacementUnlessThatIsZero(string placementZ, string elevation, double expected)
        {
            // Rows: a placement of 3200 wins over Elevation 3000; a zero placement gives way to
            // Elevation 3000; an unset Elevation ($) leaves the placement's 3.2.
            JObject parsed = Parse(TwoStoreysIfc(placementZ, elevation));

            Assert.Equal(expected, (double)parsed["floors"]["#53"]["elevation"], 9);
            // Space C's top is its 3000 mm extrusion from the storey placement, so it stays 3.0
            // whichever elevation the storey reports.
            Assert.Equal(3.0, (double)parsed["spaces"]["#300"]["topElevation"], 9);
        }
    }
}
