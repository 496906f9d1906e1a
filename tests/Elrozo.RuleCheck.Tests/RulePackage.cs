/*
 * Builds a fresh test package per instance: a SQLite db with a fixed schema, then chained calls
 * that add parcels with their change records, photo links and task rows, plus File GDB polygon
 * layers. Shapes are given in local metres and shifted by a fixed origin, and Json projects them
 * to lon/lat through a ProjNet transform when a geographic form is wanted. Order matters: Photos
 * and Task update or sum rows that Parcel must already have inserted. Open and Source see only
 * layers added through Layer before the call.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Elrozo.RuleCheck.Tests
{
    /// <summary>
    /// Builds what the rule groups check: a db package (SQLite, every table and column the groups read) and
    /// reference layers (polygon feature classes of a File GDB in CGCS2000 3-degree GK CM 117E). Shapes are given
    /// in metres from a local origin; parcels are stored as Esri JSON in wkid 4490.
    /// </summary>
    public sealed class RulePackage
    {
        /// <summary>
        /// Default task id for Parcel, Photos and Task; other tasks are passed explicitly so their
        /// rows stay apart.
        /// </summary>
        public const string T = "340100RW0001";
        /// <summary>
        /// Projected wkid for zone layers and for Json's metre output.
        /// </summary>
        public const int Zone = 4548;
        /// <summary>
        /// Added to every local coordinate, so Rect(0, 0, 40) is written from (510000, 3430000) to
        /// (510040, 3430040) before any projection.
        /// </summary>
        const double X0 = 510000, Y0 = 3430000;
        /// <summary>
        /// Built once by MakeTransform; Json uses it for every geographic ring.
        /// </summary>
        static readonly MathTransform ToLonLat = MakeTransform();

        /// <summary>
        /// Dir is this package's own temp folder; Db and Gdb are the SQLite file and the File GDB
        /// folder inside it.
        /// </summary>
        public readonly string Dir, Db, Gdb;
        /// <summary>
        /// Layer names in creation order, from which Names builds the Open and Source maps.
        /// </summary>
        readonly List<string> layers = new List<string>();

        /// <summary>
        /// Geometry is kept as Esri JSON text in egeometry; areas are REAL, codes TEXT.
        /// </summary>
        const string Schema = @"
CREATE TABLE DTBDLTBGX (BSM TEXT, TBBSM TEXT, DLBM TEXT, DLMC TEXT, ZZSXDM TEXT, ZZSXMC TEXT, TBXHDM TEXT, TBXHMC TEXT,
 GDLX TEXT, CZCSXM TEXT, XZDWKD REAL, DDTCBZ TEXT, DDTCMC TEXT, KCDLBM TEXT, LJLX TEXT, YDYHFL TEXT, CZCTBBH TEXT, BZ TEXT,
 TBYBH TEXT, SFGX TEXT, TBMJ REAL, TBLX TEXT, SFJZ TEXT, QKSM TEXT, WBGYY TEXT, NBWQKSM TEXT, SHLZQKSM TEXT, SDMSSM TEXT, egeometry TEXT);
CREATE TABLE DTBDLTBGXGC (TBBSM TEXT, BGHTBBSM TEXT, BGQDLBM TEXT, BGHDLBM TEXT, BGQZZSXDM TEXT, BGHZZSXDM TEXT, BGQTBXHDM TEXT,
 BGHTBXHDM TEXT, BGQGDLX TEXT, BGHGDLX TEXT, BGQCZCSXM TEXT, BGHCZCSXM TEXT, TBBGMJ REAL, BGQTBDLMJ REAL, egeometry TEXT);
CREATE TABLE FJGX (TBBSM TEXT, WYTBBSM TEXT, FJARG TEXT, HCJLBSM TEXT);
CREATE TABLE WYHCFJ (ARG TEXT, GROUPCODE TEXT, MODE TEXT, CJSJ TEXT);
CREATE TABLE WYRW (TBBSM TEXT, JCDL TEXT, TBMJ REAL, JCMJ REAL, GJDLBM TEXT, FWY TEXT, egeometry TEXT);
CREATE TABLE DTBLSYDGX (BSM TEXT, GLTBBSM TEXT);
CREATE TABLE DTBGFBQGX (BSM TEXT);
CREATE TABLE DTBTTQGX (BSM TEXT);
CREATE TABLE DTBCCWJQGX (BSM TEXT);
CREATE TABLE DTBLMFWGX (BSM TEXT, DLBM TEXT);
CREATE TABLE DTBCZCDYDGX (BSM TEXT, CZCLX TEXT);";

        /// <summary>
        /// Init comes first because Parcel looks up names in the DLParams dictionaries; the schema
        /// is created at once so every later Sql call finds its tables.
        /// </summary>
        public RulePackage()
        {
            DLParams.Init();
            Dir = Directory.CreateTempSubdirectory("rules").FullName;
            Db = Path.Combine(Dir, "pkg.db");
            Gdb = Path.Combine(Dir, "ref.gdb");
            Sql(Schema);
        }

        /// <summary>An axis-parallel rectangle as a clockwise ring (metres from the origin).</summary>
        public static double[] Rect(double x, double y, double w, double h = -1)
        {
            // A missing or negative height gives a square: Rect(0, 0, 40) is 40 by 40, Rect(100,
            // 100, 20, 40) is 20 wide and 40 tall.
            if (h < 0) h = w;
            // Five points, ten numbers: up the left side, across the top, down the right, and back
            // to the start to close the ring.
            return new[] { x, y, x, y + h, x + w, y + h, x + w, y, x, y };
        }

        /// <summary>Esri JSON of a ring: in wkid 4490 (lon/lat, with its spatialReference) or in the zone's metres.</summary>
        public static string Json(double[] ring, bool geographic = true)
        {
            var pts = new List<string>();
            for (int i = 0; i < ring.Length; i += 2)
            {
                // The origin offset goes on before projecting, so both output forms describe the
                // same place.
                double x = X0 + ring[i], y = Y0 + ring[i + 1];
                if (geographic) (x, y) = ToLonLat.Transform(x, y);
                // Invariant culture keeps a dot as the decimal separator and R keeps the full
                // double, whatever the machine's locale.
                pts.Add(string.Format(CultureInfo.InvariantCulture, "[{0:R},{1:R}]", x, y));
            }
            // The wkid written matches the coordinates: 4490 for lon/lat, Zone for metres.
            return "{\"rings\":[[" + string.Join(",", pts) + "]],\"spatialReference\":{\"wkid\":" + (geographic ? 4490 : Zone) + "}}";
        }

        /// <summary>The findings as RuleCode:ErrorId, sorted; no rule may have failed ("失败").</summary>
        public static string[] Findings(IEnumerable<RuleEntity> found)
        {
            var list = found.ToList();
            // A result whose tip contains 失败 fails the test here, naming rule and tip, so a broken
            // rule is not mistaken for a finding.
            Xunit.Assert.Empty(list.Where(e => (e.ErrorTip ?? "").Contains("失败")).Select(e => e.RuleCode + " " + e.ErrorTip));
            // Ordinal order keeps the tests' expected arrays independent of culture.
            return list.Select(e => e.RuleCode + ":" + e.ErrorId).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        public RulePackage Sql(string sql, params object[] args)
        {
            // Each call opens and closes its own connection, so nothing stays open between chained
            // steps.
            using (var c = new SQLiteConnection("Data Source=" + Db))
            {
                c.Open();
                using (var cmd = new SQLiteCommand(sql, c))
                {
                    // Arguments bind as @p0, @p1 and so on in order; null goes in as DBNull, which
                    // gives SQL NULL.
                    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                    cmd.ExecuteNonQuery();
                }
            }
            return this;
        }

        void Insert(string table, IDictionary<string, object> row)
        {
            // Keys are read once so the i-th column gets @pi and the i-th value; column names
            // enter the SQL text, values only as parameters.
            var keys = row.Keys.ToList();
            Sql($"INSERT INTO {table} ({string.Join(",", keys)}) VALUES ({string.Join(",", keys.Select((k, i) => "@p" + i))})",
                keys.Select(k => row[k]).ToArray());
        }

        /// <summary>
        /// A parcel of task <paramref name="task"/> that passes every rule unless <paramref name="set"/> says otherwise
        /// (names from the code lists, sfgx 整图斑变更), with its change record (0103 or 0102 before).
        /// </summary>
        public RulePackage Parcel(string bsm, double[] ring, string dlbm = "0101", string task = T, params (string col, object val)[] set)
        {
            // Shoelace formula in local metres: for Rect(0, 0, 40) the four edge terms sum to
            // -3200, and Abs and halving give 1600 m². The sign depends on ring direction, which
            // Abs removes.
            double area = Math.Abs(Enumerable.Range(0, ring.Length / 2 - 1)
                .Sum(i => ring[2 * i] * ring[2 * i + 3] - ring[2 * i + 2] * ring[2 * i + 1])) / 2;
            // Keys ignore case, so an override replaces its default whatever its spelling. Codes
            // starting with 01 default to ZZSXDM LS and GDLX TT, others to empty strings.
            var r = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                ["BSM"] = bsm, ["TBBSM"] = task, ["DLBM"] = dlbm, ["ZZSXDM"] = dlbm.StartsWith("01") ? "LS" : "",
                ["TBXHDM"] = "", ["GDLX"] = dlbm.StartsWith("01") ? "TT" : "", ["CZCSXM"] = "", ["DDTCBZ"] = "一般地类",
                ["DDTCMC"] = "一般地类", ["KCDLBM"] = "", ["YDYHFL"] = "", ["CZCTBBH"] = "", ["BZ"] = "", ["TBYBH"] = "",
                ["SFGX"] = "整图斑变更", ["TBMJ"] = area, ["TBLX"] = "", ["SFJZ"] = "是", ["egeometry"] = Json(ring)
            };
            // Overrides apply before the names are looked up, so DLMC, ZZSXMC and TBXHMC follow
            // the final codes.
            foreach (var (col, val) in set) r[col] = val;
            // An unknown code, or a non-string one below, gets an empty name.
            r["DLMC"] = DLParams.DLBMDIC.TryGetValue((string)r["DLBM"], out var mc) ? mc : "";
            r["ZZSXMC"] = r["ZZSXDM"] is string z && DLParams.ZZSCDIC.TryGetValue(z, out var zmc) ? zmc : "";
            r["TBXHMC"] = r["TBXHDM"] is string x && DLParams.TBXHDMDIC.TryGetValue(x, out var xmc) ? xmc : "";
            Insert("DTBDLTBGX", r);
            // The before-code is 0103, or 0102 when dlbm is 0103, so it differs from the dlbm
            // argument; both areas equal the parcel's.
            Insert("DTBDLTBGXGC", new Dictionary<string, object>
            {
                ["TBBSM"] = task, ["BGHTBBSM"] = bsm, ["BGQDLBM"] = dlbm == "0103" ? "0102" : "0103", ["BGHDLBM"] = r["DLBM"],
                ["BGQZZSXDM"] = "", ["BGHZZSXDM"] = r["ZZSXDM"], ["BGQTBXHDM"] = "", ["BGHTBXHDM"] = r["TBXHDM"], ["TBBGMJ"] = area,
                ["BGQTBDLMJ"] = area, ["egeometry"] = r["egeometry"]
            });
            return this;
        }

        /// <summary>n field photos of a parcel, taken by hand in 2023; the parcel gets its pre-number (TBYBH).</summary>
        public RulePackage Photos(string bsm, int n = 3, string task = T)
        {
            // Must follow Parcel for the same BSM, or the UPDATE changes no row; Photos("A") sets
            // TBYBH to YBA.
            Sql("UPDATE DTBDLTBGX SET TBYBH = 'YB' || BSM WHERE BSM = @p0", bsm);
            for (int i = 0; i < n; i++)
            {
                // @p1 fills both the second and fourth columns with the task id; attachment ids
                // run A_0, A_1, A_2 for n = 3.
                Sql("INSERT INTO FJGX VALUES (@p0, @p1, @p2, @p1)", bsm, task, bsm + "_" + i);
                Sql("INSERT INTO WYHCFJ VALUES (@p0, 'YBZP', '1', '2023-05-01 10:00:00')", bsm + "_" + i);
            }
            return this;
        }

        /// <summary>The task polygon (WYRW row); TBMJ in mu matches the parcels' area.</summary>
        public RulePackage Task(double[] ring, string task = T, string jcdl = "XZJS", string gjdlbm = "1001")
        {
            // The subquery sums TBMJ of the parcels already stored for this task and converts m²
            // to mu: one 1600 m² parcel gives 2.4. Called before those parcels, it stores NULL.
            Sql("INSERT INTO WYRW (TBBSM, JCDL, TBMJ, GJDLBM, egeometry) VALUES (@p0, @p1, " +
                "(SELECT sum(TBMJ) * 0.0015 FROM DTBDLTBGX WHERE TBBSM = @p0), @p2, @p3)", task, jcdl, gjdlbm, Json(ring));
            return this;
        }

        /// <summary>A polygon layer in the File GDB with one text field (or none), one feature per ring.</summary>
        public void Layer(string name, string field, int wkid = Zone, params (double[] ring, string value)[] features)
        {
            // The first call creates the GDB; later calls open the existing one, so every layer
            // shares one workspace.
            var ws = new WorkspaceAPI();
            if (!Directory.Exists(Gdb)) ws.CreateLocalWorkspace(Gdb);
            else ws = new WorkspaceAPI(Gdb, WorkspaceTypeEnum.GDBFile);
            // Only 4490 gets a geographic reference; any other wkid is built as projected.
            ISpatialReference sr = wkid == 4490 ? new SpatialReferenceEnvironmentClass().CreateSpatialReference(4490)
                : GeometryConvertHelper.CreateProjectedCoordinateSystem(wkid);
            var fc = ws.CreateFeatureClass(name, sr, esriGeometryType.esriGeometryPolygon);
            if (field != null) fc.AddField(field, esriFieldType.esriFieldTypeString, field);
            foreach (var (ring, value) in features)
            {
                // The JSON matches the class: lon/lat for a 4490 class, zone metres otherwise.
                var shape = GeometryConvertHelper.ConverJsonToIGeoemtry(Json(ring, wkid == 4490), esriGeometryType.esriGeometryPolygon, wkid, wkid == 4490);
                var values = new List<K_Field> { new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = shape } };
                if (field != null) values.Add(new K_Field { Name = field, Type = esriFieldType.esriFieldTypeString, Value = value });
                fc.AddFeature(values);
            }
            layers.Add(name);
        }

        /// <summary>The layers as the rules read them, opened from the File GDB; key = layer name unless renamed.</summary>
        public Dictionary<string, IFeatureClass> Open(params (string key, string name)[] renamed)
        {
            var ws = new WorkspaceAPI(Gdb, WorkspaceTypeEnum.GDBFile);
            return Names(renamed).ToDictionary(kv => kv.Key, kv => ws.OpenFeatureClass(kv.Value).FeatureClass);
        }

        public BasicDataInfo Source(params (string key, string name)[] renamed)
            => new BasicDataInfo { WorkspacePath = Gdb, WorkspaceType = WorkspaceTypeEnum.GDBFile, FeatureClassName = Names(renamed) };

        Dictionary<string, string> Names((string key, string name)[] renamed)
        {
            // A layer used as a rename target loses its own key, and the rename sets or replaces
            // its key: with ("JC_DLTB", "JC_DLTB_GCS"), key JC_DLTB opens JC_DLTB_GCS and no
            // JC_DLTB_GCS key remains.
            var d = layers.Where(l => !renamed.Any(r => r.name == l)).ToDictionary(l => l, l => l);
            foreach (var (key, name) in renamed) d[key] = name;
            return d;
        }

        static MathTransform MakeTransform()
        {
            // Transverse Mercator on CGCS2000, central meridian 117, false easting 500000: the
            // zone Json's metre coordinates live in.
            var pcs = (ProjectedCoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(
                "PROJCS[\"GK_CM_117E\",GEOGCS[\"CGCS2000\",DATUM[\"D_China_2000\",SPHEROID[\"CGCS2000\",6378137.0,298.257222101]]," +
                "PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"]," +
                "PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",117.0]," +
                "PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]");
            // From the projection to its own geographic system, so Transform takes easting and
            // northing and returns longitude and latitude.
            return new CoordinateTransformationFactory().CreateFromCoordinateSystems(pcs, pcs.GeographicCoordinateSystem).MathTransform;
        }
    }
}
