/*
 * Builds small reference layers in file geodatabases, personal .mdb files and shapefile folders,
 * then drives the workspace, feature-class, table and feature helpers against them. Layers.Create
 * makes a new workspace with one zone-39 polygon class carrying DLBM and TBMJ fields, writes one
 * feature per parcel and returns the workspace still open. Most tests close that workspace and
 * reopen the path through a fresh WorkspaceAPI, so they read back what was stored rather than what
 * is in memory. The tests then check attribute and spatial queries, field and class edits, row
 * OIDs, feature splitting, ring building, and the messages thrown for missing or unsupported
 * sources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    /// <summary>Builds reference layers: polygon classes of DLBM parcels in CGCS2000 3-degree zone 39 (wkid 4527).</summary>
    internal static class Layers
    {
        /// <summary>
        /// Creates a new spatial reference object each time it is read.
        /// </summary>
        public static ISpatialReference Zone39 => new SpatialReferenceEnvironmentClass().CreateSpatialReference(4527);

        /// <summary>A rectangle in zone-39 metres (or in wkid 4490 degrees, projected to zone 39).</summary>
        public static IGeometry Rect(double x0, double y0, double x1, double y1, int wkid = 4527)
        {
            // The last converter argument is true only for wkid 4490; the shape is then projected
            // to Zone39, so callers get zone-39 coordinates. Unlike Metric in the geometry tests,
            // no false easting is added, so metre rectangles lie near the origin.
            var g = GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(x0, y0, x1, y1, wkid), esriGeometryType.esriGeometryPolygon, wkid, wkid == 4490);
            g.Project(Zone39);
            return g;
        }

        /// <summary>Creates a .gdb or .mdb workspace with one polygon class (DLBM, TBMJ) and returns it still open.</summary>
        public static WorkspaceAPI Create(string path, string className, params (string dlbm, IGeometry shape)[] parcels)
        {
            // The same call creates both the .gdb and the .mdb workspaces in the theory below.
            var api = new WorkspaceAPI();
            Assert.NotNull(api.CreateLocalWorkspace(path));
            var fields = new FieldsClass();
            // The polygon type and Zone39 are passed to CreateMainField before DLBM and TBMJ are
            // appended.
            WorkspaceAPI.CreateMainField(fields, esriGeometryType.esriGeometryPolygon, Zone39);
            fields.AddField(new FieldClass { Name_2 = "DLBM", Type_2 = esriFieldType.esriFieldTypeString, Length_2 = 10 });
            fields.AddField(new FieldClass { Name_2 = "TBMJ", Type_2 = esriFieldType.esriFieldTypeDouble });
            var fc = api.CreateFeatureClass(className, Zone39, fields);
            // Each parcel becomes one feature whose TBMJ is its own area, so a 100 by 100 Rect
            // records 10000.0. With no parcels the class is created empty.
            foreach (var (dlbm, shape) in parcels)
                Assert.True(fc.AddFeature(new List<K_Field>
                {
                    new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = shape },
                    new K_Field { Name = "DLBM", Type = esriFieldType.esriFieldTypeString, Value = dlbm },
                    new K_Field { Name = "TBMJ", Type = esriFieldType.esriFieldTypeDouble, Value = ((IArea)shape).Area },
                }));
            return api;
        }

        /// <summary>
        /// Looks DLBM up as "dlbm": FindField matches names regardless of case here, as the "bz"
        /// lookup below also shows. The codes keep the features' order.
        /// </summary>
        public static List<string> Codes(IEnumerable<IFeature> features) => features.Select(f => f.get_Value(f.Fields.FindField("dlbm")).ToString()).ToList();
    }

    public class GisDataAccessTests
    {
        [Theory]
        [InlineData("layers.gdb", WorkspaceTypeEnum.GDBFile)]
        [InlineData("layers.mdb", WorkspaceTypeEnum.MDBFile)]
        public void AEHelper_creates_opens_queries_and_edits_a_workspace(string file, WorkspaceTypeEnum type)
        {
            // A new folder per run means the workspace file never exists beforehand.
            string path = Path.Combine(TestPackage.NewFolder(), file);
            Layers.Create(path, "DLTB", ("0101", Layers.Rect(0, 0, 100, 100)), ("0201", Layers.Rect(200, 0, 300, 100)), ("0102", Layers.Rect(0, 200, 100, 300)))
                .CloseWorkspace(true);

            // Reopening by path and type, after closing, checks what was persisted.
            var ws = new WorkspaceAPI(path, type);
            var dltb = ws.OpenFeatureClass("DLTB");
            Assert.Equal("CGCS2000_3_Degree_GK_Zone_39", ((IGeoDataset)dltb.FeatureClass).SpatialReference.Name);
            // The LIKE pattern picks 0101 and 0102 and leaves out 0201; results come in OID order.
            Assert.Equal(new[] { "0101", "0102" }, Layers.Codes(dltb.QueryFeatures(new QueryFilterClass { WhereClause = "DLBM like '01%'" })));
            // The 10 by 10 probe lies inside only the 0201 square, so exactly one feature is hit.
            var hit = Assert.Single(dltb.SpatialFilterQueryFeatures(new SpatialFilterClass { Geometry = Layers.Rect(250, 50, 260, 60) }));
            Assert.Equal(10000, ((IArea)hit.Shape).Area, 6);
            Assert.Equal(10000.0, (double)hit.get_Value(hit.Fields.FindField("TBMJ")), 6);

            // The field is added with an alias, found through the lowercase name, then deleted,
            // after which FindField gives -1.
            Assert.True(dltb.AddField("BZ", esriFieldType.esriFieldTypeString, "备注"));
            Assert.Equal("备注", dltb.FeatureClass.Fields.get_Field(dltb.FeatureClass.FindField("bz")).AliasName);
            Assert.True(dltb.DeleteField("BZ"));
            Assert.Equal(-1, dltb.FeatureClass.FindField("BZ"));
            // After the rename, the workspace reports only the new name.
            Assert.True(dltb.RenameFeatureClass("DLTB2020"));
            Assert.True(ws.ExistFeatureClass("DLTB2020"));
            Assert.False(ws.ExistFeatureClass("DLTB"));

            var fields = new FieldsClass();
            fields.AddField(new FieldClass { Name_2 = "BSM", Type_2 = esriFieldType.esriFieldTypeString });
            fields.AddField(new FieldClass { Name_2 = "MJ", Type_2 = esriFieldType.esriFieldTypeDouble });
            var log = ws.CreateTable("JCJG", fields);
            // AddRow returns the new OID, 1 then 2. MJ is left out of the second row and reads
            // back as DBNull.
            Assert.Equal(1, log.AddRow(new Dictionary<string, object> { { "BSM", "B1" }, { "MJ", 12.5 } }));
            Assert.Equal(2, log.AddRow(new Dictionary<string, object> { { "BSM", "B2" } }));
            var rows = ws.OpenTable("JCJG").ITable;
            Assert.Equal(12.5, rows.GetRow(1).get_Value(rows.FindField("MJ")));
            Assert.Equal(DBNull.Value, rows.GetRow(2).get_Value(rows.FindField("MJ")));
            Assert.True(ws.CloseWorkspace(true));
        }

        [Fact]
        public void Annotation_class_is_created_reopened_by_name_and_holds_a_feature()
        {
            string path = Path.Combine(TestPackage.NewFolder(), "anno.gdb");
            var api = new WorkspaceAPI();
            var fields = new FieldsClass();
            WorkspaceAPI.CreateMainField(fields, esriGeometryType.esriGeometryPolygon, Layers.Zone39);
            fields.AddField(new FieldClass { Name_2 = "TextString", Type_2 = esriFieldType.esriFieldTypeString });
            // api.OpenFeatureClass below works on the workspace that CreateLocalWorkspace opened;
            // no path is passed again.
            var anno = new WorkspaceFactory().CreateFeatureClassAnno(api.CreateLocalWorkspace(path), null, null, fields, Layers.Zone39, 2000, "DLTBZJ", null, null);
            Assert.Equal(esriGeometryType.esriGeometryPolygon, anno.ShapeType);

            var reopened = api.OpenFeatureClass("DLTBZJ");
            // The annotation class keeps the 4527 reference and accepts a polygon shape with its
            // text.
            Assert.Equal(4527, ((IGeoDataset)reopened.FeatureClass).SpatialReference.FactoryCode);
            Assert.True(reopened.AddFeature(new List<K_Field>
            {
                new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = Layers.Rect(0, 0, 40, 10) },
                new K_Field { Name = "TextString", Type = esriFieldType.esriFieldTypeString, Value = "水田" },
            }));
            var label = Assert.Single(reopened.QueryFeatures(null));
            Assert.Equal("水田", label.get_Value(label.Fields.FindField("TextString")));
        }

        [Fact]
        public void FeatureAPI_splits_the_shape_and_builds_one_ring_per_closed_path()
        {
            const double X = 39500000, Y = 3500000;
            // Builds a point collection from flat x, y pairs, offset by X and Y.
            T Shape<T>(params double[] xy) where T : IPointCollection, new()
            {
                var shape = new T();
                for (int i = 0; i < xy.Length; i += 2) shape.AddPoint(new PointClass { X = X + xy[i], Y = Y + xy[i + 1] });
                return shape;
            }
            // The triangle (0,0)-(0,100)-(100,0) has area 5000.
            var api = Layers.Create(Path.Combine(TestPackage.NewFolder(), "split.gdb"), "DLTB", ("0101", (IGeometry)Shape<PolygonClass>(0, 0, 0, 100, 100, 0, 0, 0)));
            var triangle = Assert.Single(api.OpenFeatureClass("DLTB").QueryFeatures(null));
            // A vertical cut at x = 50, running past both ends, gives a trapezoid of 5000 - 1250 =
            // 3750 and a triangle of 1250.
            var pieces = FeatureAPI.SplitFeature(triangle, Shape<PolylineClass>(50, -10, 50, 110));
            Assert.Equal(new[] { 1250.0, 3750.0 }, pieces.Select(f => Math.Round(((IArea)f.Shape).Area, 6)).OrderBy(a => a));

            var paths = new PolylineClass();
            // Two closed 10 by 10 paths become two rings, 200 m² in all.
            paths.AddGeometry(Shape<PathClass>(0, 0, 0, 10, 10, 10, 10, 0, 0, 0));
            paths.AddGeometry(Shape<PathClass>(20, 0, 20, 10, 30, 10, 30, 0, 20, 0));
            var polygon = (IPolygon)FeatureAPI.ConstructPolygonFromPolyline(paths);
            Assert.Equal(2, ((IGeometryCollection)polygon).GeometryCount);
            Assert.Equal(200, ((IArea)polygon).Area, 6);
        }

        [Fact]
        public void Features_and_rows_are_updated_and_deleted_and_names_listed()
        {
            var ws = Layers.Create(Path.Combine(TestPackage.NewFolder(), "edit.gdb"), "DLTB", ("0101", Layers.Rect(0, 0, 100, 100)), ("0201", Layers.Rect(200, 0, 300, 100)));
            var dltb = ws.OpenFeatureClass("DLTB");
            // OID 1 is the first parcel created; its new shape and DLBM are written with
            // UpdateFeature.
            var parcel = dltb.GetFeature(1);
            parcel.Shape = Layers.Rect(0, 0, 50, 100);
            parcel.set_Value(parcel.Fields.FindField("DLBM"), "0102");
            Assert.True(dltb.UpdateFeature(parcel));
            // DelFeatures(2) removes the second parcel, leaving only the edited half-square of
            // 5000 m².
            Assert.True(dltb.DelFeatures(2));
            var kept = Assert.Single(dltb.QueryFeatures(null));
            Assert.Equal(new[] { "0102" }, Layers.Codes(new[] { kept }));
            Assert.Equal(5000, ((IArea)kept.Shape).Area, 6);
            // A FeatureClassAPI over null returns false from the field edits instead of throwing.
            var none = new FeatureClassAPI(null);
            Assert.False(none.AddField(new FieldClass { Name_2 = "BZ", Type_2 = esriFieldType.esriFieldTypeString }));
            Assert.False(none.AddField("BZ", esriFieldType.esriFieldTypeString, "备注"));
            Assert.False(none.DeleteField("BZ"));

            var fields = new FieldsClass();
            // An explicit OID field puts SL and XH at indexes 1 and 2; the values come back as int
            // and short.
            fields.AddField(new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name_2 = "SL", Type_2 = esriFieldType.esriFieldTypeInteger });
            fields.AddField(new FieldClass { Name_2 = "XH", Type_2 = esriFieldType.esriFieldTypeSmallInteger });
            var table = ws.CreateTable("TJ", fields);
            Assert.Equal(1, table.AddRow(new Dictionary<string, object> { { "SL", 3 }, { "XH", (short)2 } }));
            Assert.Equal(2, table.AddRow(new Dictionary<string, object> { { "SL", 4 } }));
            var row = table.ITable.GetRow(1);
            Assert.Equal(new object[] { 3, (short)2 }, new[] { row.get_Value(1), row.get_Value(2) });
            // DelRow(2) leaves one row.
            Assert.True(table.DelRow(2));
            Assert.Equal(1, table.ITable.RowCount(null));
            // The name listing holds only datasets of the requested type: the table for tables,
            // the class for feature classes.
            Assert.Equal(new[] { "TJ" }, ws.GetDataSetAndFeatureClassName(esriDatasetType.esriDTTable).Keys);
            Assert.Equal(new[] { "DLTB" }, ws.GetDataSetAndFeatureClassName(esriDatasetType.esriDTFeatureClass).Keys);

            var source = new FieldsClass();
            source.AddField(new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
            source.AddField(new FieldClass { Name_2 = "GEOMETRY", Type_2 = esriFieldType.esriFieldTypeGeometry,
                GeometryDef_2 = new GeometryDefClass { GeometryType_2 = esriGeometryType.esriGeometryPolyline, SpatialReference_2 = Layers.Zone39 } });
            source.AddField(new FieldClass { Name_2 = "DLBM", Type_2 = esriFieldType.esriFieldTypeString, Length_2 = 10 });
            // The class takes its shape type and 4527 reference from the geometry field named
            // GEOMETRY.
            var lines = new WorkspaceFactory().CreateFeatureClass((IFeatureWorkspace)ws.CurrentWorkspace, null, source, "XZDW", enumDataOutputFormat.FGDB);
            Assert.Equal(esriGeometryType.esriGeometryPolyline, lines.ShapeType);
            Assert.Equal(4527, ((IGeoDataset)lines).SpatialReference.FactoryCode);
            Assert.NotEqual(-1, lines.FindField("DLBM"));
        }

        [Fact]
        public void Shapefile_folder_is_read_and_written()
        {
            string dir = TestPackage.NewFolder();
            // The zone-39 WKT is passed to the shapefile writer so the projection is written with
            // the data.
            var sr = (SpatialReferenceBase)Layers.Zone39;
            var features = new[] { ("0101", 0.0), ("0201", 200.0) }.Select(p => new NetTopologySuite.Features.Feature(
                NtsBridge.ToNts(Layers.Rect(p.Item2, 0, p.Item2 + 100, 100)), new NetTopologySuite.Features.AttributesTable { { "DLBM", p.Item1 } }));
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, Path.Combine(dir, "DLTB.shp"), sr.Wkt);

            var ws = new WorkspaceAPI(dir, WorkspaceTypeEnum.ShapeFile);
            var dltb = ws.OpenFeatureClass("DLTB");
            Assert.Equal(4527, ((IGeoDataset)dltb.FeatureClass).SpatialReference.FactoryCode);
            var farmland = Assert.Single(dltb.QueryFeatures(new QueryFilterClass { WhereClause = "DLBM = '0101'" }));
            // Shapefile OIDs start at 0, so the first written record has OID 0.
            Assert.Equal(0, farmland.OID);
            Assert.True(dltb.AddFeature(new List<K_Field>
            {
                new K_Field { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, Value = Layers.Rect(400, 0, 500, 100) },
                new K_Field { Name = "DLBM", Type = esriFieldType.esriFieldTypeString, Value = "0102" },
            }));
            // After closing and rereading, the added feature follows the two written ones.
            ws.CloseWorkspace(true);

            var reread = new WorkspaceAPI(dir, WorkspaceTypeEnum.ShapeFile).OpenFeatureClass("DLTB");
            Assert.Equal(new[] { "0101", "0201", "0102" }, Layers.Codes(reread.QueryFeatures(null)));
        }

        [Fact]
        public void Where_clause_and_spatial_relation_choose_the_features()
        {
            string path = Path.Combine(TestPackage.NewFolder(), "filters.gdb");
            // A is the query square; B shares its right edge; C overlaps its corner.
            var ws = Layers.Create(path, "DLTB", ("0101", Layers.Rect(0, 0, 100, 100)), ("0201", Layers.Rect(100, 0, 200, 100)), ("0102", Layers.Rect(50, 50, 150, 150)));
            var fc = ws.OpenFeatureClass("DLTB").FeatureClass;
            // Collects matches through a cursor and also asserts that FeatureCount agrees with how
            // many were found.
            List<string> Find(IQueryFilter filter)
            {
                var found = new List<IFeature>();
                var cursor = fc.Search(filter, true);
                for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) found.Add(f);
                Assert.Equal(found.Count, fc.FeatureCount(filter));
                return Layers.Codes(found);
            }
            var square = Layers.Rect(0, 0, 100, 100);

            Assert.Equal(new[] { "0201" }, Find(new QueryFilterClass { WhereClause = "DLBM = '0201'" }));
            // Intersects also takes B, which only shares an edge.
            Assert.Equal(new[] { "0101", "0201", "0102" }, Find(new SpatialFilterClass { Geometry = square, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects }));
            // Overlaps takes only C; B only touches, and A is identical to the query square.
            Assert.Equal(new[] { "0102" }, Find(new SpatialFilterClass { Geometry = square, SpatialRel = esriSpatialRelEnum.esriSpatialRelOverlaps }));
            Assert.Equal(new[] { "0201" }, Find(new SpatialFilterClass { Geometry = square, SpatialRel = esriSpatialRelEnum.esriSpatialRelTouches }));
            // A spatial filter with no relation set, combined with a where clause, narrows the
            // result to C.
            Assert.Equal(new[] { "0102" }, Find(new SpatialFilterClass { Geometry = square, WhereClause = "DLBM <> '0101' AND DLBM <> '0201'" }));
        }

        [Fact]
        public void Missing_data_and_sources_without_a_backend_give_errors_that_say_why()
        {
            string dir = TestPackage.NewFolder();
            // A missing .mdb fails when the class is opened, not when the workspace is
            // constructed.
            var noMdb = Assert.Throws<Exception>(() => new WorkspaceAPI(Path.Combine(dir, "none.mdb"), WorkspaceTypeEnum.MDBFile).OpenFeatureClass("DLTB"));
            Assert.Equal("打开要素类前，必须先打开对应的工作空间！", noMdb.Message);

            string gdb = Path.Combine(dir, "layers.gdb");
            Layers.Create(gdb, "DLTB").CloseWorkspace(true);
            // A missing class in an existing .gdb surfaces as a COMException naming the class.
            var noClass = Assert.Throws<COMException>(() => new WorkspaceAPI(gdb, WorkspaceTypeEnum.GDBFile).OpenFeatureClass("JC_XZQ"));
            Assert.Contains("'JC_XZQ' was not found", noClass.Message);

            string sqlite = Path.Combine(dir, "none.sqlite");
            // Opening a missing SQLite path throws and leaves no file behind.
            Assert.StartsWith("打开工作空间失败！", Assert.Throws<Exception>(() => new WorkspaceAPI(sqlite, WorkspaceTypeEnum.SQLite)).Message);
            Assert.False(File.Exists(sqlite));
            // SDE connections and CAD folders throw messages that name what they need.
            Assert.Contains("server", Assert.Throws<Exception>(() => new WorkspaceAPI("SERVER=gis;INSTANCE=5151", WorkspaceTypeEnum.SDEConn)).Message);
            Assert.Contains("DWG/DXF reader", Assert.Throws<Exception>(() => new WorkspaceAPI(dir, WorkspaceTypeEnum.CADFile)).Message);
        }
    }
}
