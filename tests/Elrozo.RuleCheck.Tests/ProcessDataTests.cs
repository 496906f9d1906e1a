/*
 * Tests DBToMDBHelper, which turns a SQLite rule-check package into Access personal geodatabases,
 * the overlays that CreateProcessData writes into the process database, and the GeoprocessorHelper
 * tool wrappers. Each test builds its input through RulePackage or Layers and runs the helper. It
 * then reopens the written .mdb with Open and reads counts, areas and field values back through
 * All, V, Values and CountArea. Expected areas are worked out from the rectangle sizes, so moving
 * or resizing a rectangle changes the expected totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    public class ProcessDataTests
    {
        /// <summary>Task T1 (parcel P1, 100 x 100 m, with photos), task T2 (P2, 100 x 50 m), task T3 left out (fwy 1); ysj in the zone.</summary>
        static RulePackage Package(int photos = 0) => new RulePackage()
            .Parcel("P1", Rect(0, 0, 100), task: "T1").Parcel("P2", Rect(300, 0, 100, 50), task: "T2").Photos("P1", photos, "T1")
            .Task(Rect(0, 0, 100), "T1").Task(Rect(300, 0, 100, 50), "T2").Task(Rect(900, 0, 10), "T3")
            .Sql("UPDATE WYRW SET FWY = '1' WHERE TBBSM = 'T3'")
            .Sql("CREATE TABLE ysj (WKID INTEGER, Encrypted INTEGER, pwd TEXT); INSERT INTO ysj VALUES (@p0, 0, NULL)", Zone)
            .Sql("ALTER TABLE WYHCFJ ADD COLUMN HCJLBSM TEXT");

        static IFeatureWorkspace Open(string mdb) => (IFeatureWorkspace)new AccessWorkspaceFactoryClass().OpenFromFile(mdb, 0);

        /// <summary>
        /// The cursor is non-recycling, so each IFeature added is a separate object that stays
        /// valid after the next NextFeature call.
        /// </summary>
        static List<IFeature> All(IFeatureClass fc)
        {
            var list = new List<IFeature>();
            var cursor = fc.Search(null, false);
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) list.Add(f);
            return list;
        }

        static object V(IRow row, string field) => row.get_Value(row.Fields.FindField(field));
        static string[] Values(IFeatureClass fc, string field) => All(fc).Select(f => V(f, field).ToString()).ToArray();
        /// <summary>
        /// Areas are summed before rounding, so P1 (10000 m2) and P2 (5000 m2) give (2, 15000).
        /// </summary>
        static (int, double) CountArea(IFeatureClass fc) => (fc.FeatureCount(null), Math.Round(All(fc).Sum(f => ((IArea)f.Shape).Area)));

        [Fact]
        public void DBToSingleMdb_writes_the_package_into_one_geodatabase_with_the_shape_fields_filled()
        {
            var p = Package(photos: 2);

            var ws = Open(new DBToMDBHelper().DBToSingleMdb(p.Db));

            Assert.Equal(Zone, ((IGeoDataset)ws.OpenFeatureDataset("TDBZSJJ")).SpatialReference.FactoryCode);
            // ysj holds its one row. FJGX and WYHCFJ hold one row for each of the two photos of
            // P1, and DTBDLTBGXGC holds one row for each of the two parcels.
            Assert.Equal(new[] { 1, 2, 2, 2 }, new[] { "ysj", "FJGX", "WYHCFJ", "DTBDLTBGXGC" }.Select(t => ws.OpenTable(t).RowCount(null)));
            var tasks = ws.OpenFeatureClass("WYRW");
            Assert.Equal(("TDBZSJJ", 3), (tasks.FeatureDataset.Name, tasks.FeatureCount(null)));
            var parcels = ws.OpenFeatureClass("DTBDLTBGX");
            Assert.Equal(("TDBZSJJ", Zone, (2, 15000.0)), (parcels.FeatureDataset.Name, ((IGeoDataset)parcels).SpatialReference.FactoryCode, CountArea(parcels)));
            var p1 = All(parcels).Single(f => (string)V(f, "BSM") == "P1");
            Assert.InRange((double)V(p1, "MJ_EXTRA"), 9999.9, 10000);
            // For the 100 m square: perimeter 400, area over perimeter 10000 / 400 = 25, every
            // corner 90 degrees, and 5 points, which are the four corners plus the repeated
            // closing point.
            Assert.Equal((400.0, 1.0, 25.0, 90.0, 5), (Math.Round((double)V(p1, "ZC_EXTRA"), 3), Math.Round((double)V(p1, "CKB_Extra"), 6),
                Math.Round((double)V(p1, "MJZCB_Extra"), 2), Math.Round((double)V(p1, "MinAngle_Extra"), 6), (int)V(p1, "PointCount")));
            Assert.Equal(90, GenerateAttributeHelper.GetMinAngle(p1.ShapeCopy), 6);

            // P2 has no geometry and follows P1, which has one: P2 is written without a shape.
            var empty = Open(new DBToMDBHelper().DBToSingleMdb(Package().Sql("UPDATE DTBDLTBGX SET EGEOMETRY = '' WHERE BSM = 'P2'").Db)).OpenFeatureClass("DTBDLTBGX");
            var p2 = All(empty).Single(f => (string)V(f, "BSM") == "P2");
            Assert.True(p2.Shape == null || p2.Shape.IsEmpty);
        }

        [Fact]
        public void DBToMdb_writes_a_geodatabase_per_task_and_gathers_the_parcels_in_the_process_database()
        {
            // T3 is marked FWY 1 and gets no geodatabase, so only T1 and T2 come back, in that
            // order, each file named after its task.
            var mdbs = new DBToMDBHelper().DBToMdb(Package().Db, out string process);

            Assert.Equal(2, mdbs.Count);
            foreach (var (mdb, task, bsm) in new[] { (mdbs[0], "T1", "P1"), (mdbs[1], "T2", "P2") })
            {
                Assert.EndsWith("_" + task + ".mdb", mdb);
                var ws = Open(mdb);
                Assert.Equal((bsm, task), (Values(ws.OpenFeatureClass("DTBDLTBGX"), "BSM").Single(), Values(ws.OpenFeatureClass("WYRW"), "TBBSM").Single()));
                Assert.Equal(1, ws.OpenTable("DTBDLTBGXGC").RowCount(null));
            }
            var gathered = Open(process).OpenFeatureClass("DTBDLTBGX");
            Assert.Equal(new[] { "P1", "P2" }, Values(gathered, "BSM"));
            Assert.Equal((2, 15000.0), CountArea(gathered));
        }

        [Fact]
        public void CreateProcessData_builds_the_N_layer_and_the_overlays_in_the_process_database()
        {
            var p = Package();
            // D1 and D2 each hold half of P1; P2 cuts D4 in two; D3 lies apart.
            p.Layer("DLTB", "BSM", Zone, (Rect(-50, -50, 100, 200), "D1"), (Rect(50, -50, 100, 200), "D2"), (Rect(280, 10, 140, 30), "D4"), (Rect(1000, 1000, 10), "D3"));
            p.Layer("LNGD", "GDLX", Zone, (Rect(0, 0, 30, 100), "TT"));
            p.Layer("PDT", "PDJB", Zone, (Rect(-100, -100, 600, 300), "1"));
            var helper = new DBToMDBHelper();
            helper.DBToMdb(p.Db, out string process);

            // Paths are given with both "\\" and "/" separators. The layer under the JCK_DLTB key
            // comes back in the process database as DLTB.
            helper.CreateProcessData(new Dictionary<string, string> { ["JCK_DLTB"] = p.Gdb + "\\DLTB", ["LNGD"] = p.Gdb + "/LNGD", ["PDT"] = p.Gdb + "/PDT" }, process);

            var ws = Open(process);
            var expected = new Dictionary<string, (int, double)>
            {
                // DLTB sums 20000 + 20000 + 4200 + 100 = 44300. JCK_N leaves out the 100 m2 D3.
                // Erase_N removes the 13000 m2 overlap: 44200 - 13000 = 31200 m2 in three
                // features, with the two D4 ends still one multipart. N splits them into single
                // parts, which gives four.
                ["DLTB"] = (4, 44300), ["LNGD"] = (1, 3000), ["PDT"] = (1, 180000), ["Inter"] = (3, 13000), ["JCK_N"] = (3, 44200),
                ["Erase_N"] = (3, 31200), ["N"] = (4, 31200), ["LNGD_R"] = (1, 3000), ["HFSX_R"] = (3, 13000)
            };
            Assert.Equal(expected, expected.Keys.ToDictionary(k => k, k => CountArea(ws.OpenFeatureClass(k))));
            Assert.Equal(new[] { "D1", "D2", "D4" }, Values(ws.OpenFeatureClass("Inter"), "BSM_1").OrderBy(s => s));
            var n = All(ws.OpenFeatureClass("N"));
            Assert.Equal(new[] { 600.0, 600, 15000, 15000 }, n.Select(f => Math.Round((double)V(f, "MJ_EXTRA"))).OrderBy(a => a));
            Assert.All(n, f => Assert.Equal(90, (double)V(f, "MinAngle_Extra"), 6));
            // The 600 m2 ends are plain rectangles with 5 points. D1 and D2 each lose a 50 by 100
            // notch along one side and become 8-vertex rings, 9 points with the closing one.
            Assert.Equal(new[] { 5, 5, 9, 9 }, n.Select(f => (int)V(f, "PointCount")).OrderBy(c => c));
        }

        /// <summary>
        /// Unlike Rect, this takes two corners rather than a corner and a size, and it adds the
        /// same fixed offsets to both corners, so the tests can write small local coordinates.
        /// </summary>
        static IGeometry R(double x0, double y0, double x1, double y1) => Layers.Rect(39500000 + x0, 3300000 + y0, 39500000 + x1, 3300000 + y1);

        [Fact]
        public void GeoprocessorHelper_tools_overlay_split_dissolve_buffer_and_check_stored_classes()
        {
            string dir = TestPackage.NewFolder(), mdb = Path.Combine(dir, "tools.mdb"), other = Path.Combine(dir, "other.mdb");
            // A and B (0101) share an edge, C (0201) is cut in two by the second cutter, E (0101) lies apart.
            Layers.Create(mdb, "DLTB", ("0101", R(0, 0, 100, 100)), ("0101", R(100, 0, 200, 100)), ("0201", R(300, 0, 400, 50)), ("0101", R(600, 0, 650, 50)));
            // The ring is read without simplifying, so the crossing ring
            // (0,0)-(50,50)-(50,0)-(0,50) keeps its self-intersection for the checks below.
            var bowtie = GeometryConvertHelper.ConverJsonToIGeoemtryWithoutSimple("{\"rings\":[[[39500000,3300000],[39500050,3300050],[39500050,3300000],[39500000,3300050],[39500000,3300000]]]}",
                esriGeometryType.esriGeometryPolygon, 4527, false);
            Layers.Create(other, "CUT", ("", R(50, -10, 150, 110)), ("", R(340, -10, 360, 60)));
            Layers.Create(Path.Combine(dir, "bad.mdb"), "BAD", ("", bowtie));
            var dltb = Open(mdb).OpenFeatureClass("DLTB");
            var cut = Open(other).OpenFeatureClass("CUT");

            GeoprocessorHelper.IntersectAnalysis(dltb, cut, "Inter");
            var inter = Open(mdb).OpenFeatureClass("Inter");
            // The first cutter takes 50 m of A and 50 m of B, 5000 m2 each. The second takes 20 by
            // 50 = 1000 m2 of C. That gives 11000 m2 in 3 pieces, and the cutter's own DLBM comes
            // out renamed DLBM_1.
            Assert.Equal((3, 11000.0), CountArea(inter));
            Assert.Equal(new[] { "FID_DLTB", "DLBM", "FID_CUT", "DLBM_1" }, new[] { 2, 3, 5, 6 }.Select(i => inter.Fields.get_Field(i).Name));
            var erased = GeoprocessorHelper.Erase(dltb, cut, mdb + "\\Erase");
            // 27500 - 11000 = 16500 m2 in four features, with the two remains of C still one
            // multipart. Splitting them gives five.
            Assert.Equal((4, 16500.0), CountArea(erased));
            Assert.Equal((5, 16500.0), CountArea(GeoprocessorHelper.MultipartToSinglepart(erased, mdb + "/Single")));
            var dissolved = GeoprocessorHelper.Dissolve(dltb, mdb + "/Diss", "DLBM");
            // A and B merge into one 20000 m2 feature. E is also 0101 but lies apart and stays
            // separate, so the expected output has two 0101 rows.
            Assert.Equal(new[] { "0101:20000", "0101:2500", "0201:5000" }, All(dissolved).Select(f => V(f, "DLBM") + ":" + Math.Round(((IArea)f.Shape).Area)).OrderBy(s => s));
            IFeatureLayer unused = null;
            GeoprocessorHelper.BufferAnalysis(dltb, mdb + "/Buf", 10, ref unused);
            var a = All(Open(mdb).OpenFeatureClass("Buf")).First();
            Assert.Equal(10.0, V(a, "BUFF_DIST"));
            // A 10 m buffer of A's 100 m square is at most 10000 + 4 x 100 x 10 + pi x 10 x 10 =
            // 14314 m2. The lower bound leaves room for the rounded corners drawn as chords.
            Assert.InRange(((IArea)a.Shape).Area, 14300, 10000 + 4000 + Math.PI * 100);
            GeoprocessorHelper.PolygonNeighbors(dltb, mdb + "//result", "DLBM");
            var result = Open(mdb).OpenTable("result");
            // The shared edge of A and B is listed once from each side. That gives two rows, each
            // with LENGTH 100 and NODE_COUNT 0.
            Assert.Equal(2, result.RowCount(null));
            var row = result.Search(null, false).NextRow();
            Assert.Equal(("0101", "0101", 100.0, 0), ((string)V(row, "src_DLBM"), (string)V(row, "nbr_DLBM"), Math.Round((double)V(row, "LENGTH"), 6), (int)V(row, "NODE_COUNT")));
            // Given a path, CheckGeometry writes its report as table check in mdb and is expected
            // to return true for the bow tie layer.
            Assert.True(GeoprocessorHelper.CheckGeometry(Path.Combine(dir, "bad.mdb", "BAD"), "check", mdb));
            Assert.Equal("self intersections", V(Open(mdb).OpenTable("check").Search(null, false).NextRow(), "PROBLEM"));
            Assert.Contains("CalculateField", Assert.ThrowsAny<Exception>(() => GeoprocessorHelper.CalculateField(new CalculateField())).Message);

            // A parcel with a hole and a second part is simple; the bow tie is not.
            var framed = GeometryConvertHelper.ConverJsonToIGeoemtry("{\"rings\":[[[0,0],[0,30],[30,30],[30,0],[0,0]],[[10,10],[20,10],[20,20],[10,20],[10,10]],[[40,0],[40,10],[50,10],[50,0],[40,0]]]}",
                esriGeometryType.esriGeometryPolygon, 4527, false);
            Assert.Empty(GeoprocessorHelper.CheckGeometry(framed));
            Assert.Equal(new[] { "图形存在自相交" }, GeoprocessorHelper.CheckGeometry(bowtie));

            // DLTB is listed before DL and holds its name: only DL goes.
            IFeatureClass copy = null;
            GeoprocessorHelper.FeatureClassToFeatureClass(mdb + "/DLTB", mdb, "DL", ref copy, false);
            GeoprocessorHelper.DeleteFeatureDataset((IWorkspace)Open(mdb), "DL");
            var names = (IWorkspace2)Open(mdb);
            Assert.Equal((true, false), (names.get_NameExists(esriDatasetType.esriDTFeatureClass, "DLTB"), names.get_NameExists(esriDatasetType.esriDTFeatureClass, "DL")));
        }
    }
}
