// The caller's part: a small db package and a File GDB of reference layers in a temp folder, one task checked
// through RuleCheckOpertion_DTB.StartXJSHCheck, each finding printed.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Elrozo.RuleCheck;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

const string Task = "340100RW0001";
// Square builds every geometry in this projected zone, so the sizes and offsets below are metres,
// and the reference feature classes are created in the same zone.
const int Zone = 4548; // CGCS2000_3_Degree_GK_CM_117E
string dir = Directory.CreateTempSubdirectory("rulecheck-example").FullName;
string db = Path.Combine(dir, "package.db"), gdb = Path.Combine(dir, "reference.gdb");

// A square in zone metres, as Esri JSON in wkid 4490 (the package's form) and its area in m2.
IGeometry Square(double x, double y, double size)
{
    // The ring runs up, right, down and back to its start, which is clockwise, the order Esri JSON
    // uses for an outer ring; with size 40 each parcel square has an area of 1600 m2.
    string json = $"{{\"rings\":[[[{x},{y}],[{x},{y + size}],[{x + size},{y + size}],[{x + size},{y}],[{x},{y}]]]}}";
    return GeometryConvertHelper.ConverJsonToIGeoemtry(json, esriGeometryType.esriGeometryPolygon, Zone, false);
}
string ToPackageJson(IGeometry shape)
{
    // Project changes a geometry in place, so only a clone is projected and the caller's shape
    // stays in zone metres.
    var copy = (IGeometry)((ESRI.ArcGIS.esriSystem.IClone)shape).Clone();
    copy.Project(new SpatialReferenceEnvironmentClass().CreateGeographicCoordinateSystem(4490));
    return GeometryConvertHelper.GeometryToJsonString(copy);
}
void Sql(string sql, params object[] args)
{
    // Each call opens and closes its own connection; the first call creates package.db, since
    // SQLite makes a missing file on Open.
    using var c = new SQLiteConnection("Data Source=" + db);
    c.Open();
    using var cmd = new SQLiteCommand(sql, c);
    // Arguments bind by position to @p0, @p1 and so on, so a statement may use one name twice, as
    // the FJGX insert does with @p1.
    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
    cmd.ExecuteNonQuery();
}

Sql(@"CREATE TABLE DTBDLTBGX (BSM TEXT, TBBSM TEXT, DLBM TEXT, DLMC TEXT, ZZSXDM TEXT, ZZSXMC TEXT, TBXHDM TEXT, TBXHMC TEXT,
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
CREATE TABLE DTBCZCDYDGX (BSM TEXT, CZCLX TEXT);");

// Paddy-field parcels (0101) of the task: A is clean, B has no field photos, D1 and D2 overlap, G lies outside the
// administrative area.
var parcels = new (string bsm, double x, double y, bool photos)[]
    { ("A", 510000, 3430000, true), ("B", 510100, 3430000, false), ("D1", 510000, 3430100, true), ("D2", 510020, 3430120, true), ("G", 511000, 3430000, true) };
// This sums the five parcel areas: 5 × 1600 = 8000 m2, so the task row gets TBMJ 8000 × 0.0015 =
// 12.
double total = 0;
foreach (var (bsm, x, y, photos) in parcels)
{
    // The area is read in zone metres, before projection. D1 at (510000, 3430100) and D2 at
    // (510020, 3430120) share a 20 × 20 = 400 m2 corner.
    IGeometry shape = Square(x, y, 40);
    double area = ((IArea)shape).Area;
    total += area;
    string json = ToPackageJson(shape);
    // TBYBH is YB plus the parcel code only when the parcel has photos, so B gets an empty value;
    // the same area goes into TBMJ here and into TBBGMJ and BGQTBDLMJ below.
    Sql("INSERT INTO DTBDLTBGX (BSM, TBBSM, DLBM, DLMC, ZZSXDM, ZZSXMC, TBXHDM, GDLX, CZCSXM, DDTCBZ, DDTCMC, KCDLBM, LJLX, YDYHFL, CZCTBBH, BZ, TBYBH, SFGX, TBMJ, TBLX, SFJZ, egeometry) " +
        "VALUES (@p0, @p1, '0101', '水田', 'LS', '种植粮食作物', '', 'TT', '', '一般地类', '一般地类', '', '', '', '', '', @p2, '整图斑变更', @p3, '', '是', @p4)",
        bsm, Task, photos ? "YB" + bsm : "", area, json);
    Sql("INSERT INTO DTBDLTBGXGC (TBBSM, BGHTBBSM, BGQDLBM, BGHDLBM, BGQZZSXDM, BGHZZSXDM, BGQTBXHDM, BGHTBXHDM, TBBGMJ, BGQTBDLMJ, egeometry) " +
        "VALUES (@p0, @p1, '0103', '0101', '', 'LS', '', '', @p2, @p2, @p3)", Task, bsm, area, json);
    // Each parcel with photos gets three attachments, such as A_0, A_1 and A_2, linked by
    // FJGX.FJARG to WYHCFJ.ARG; for B the condition fails at once and nothing is written.
    for (int i = 0; photos && i < 3; i++)
    {
        Sql("INSERT INTO FJGX VALUES (@p0, @p1, @p2, @p1)", bsm, Task, bsm + "_" + i);
        Sql("INSERT INTO WYHCFJ VALUES (@p0, 'YBZP', '1', '2023-05-01 10:00:00')", bsm + "_" + i);
    }
}
// The task square is larger than its parcels (TX012).
Sql("INSERT INTO WYRW (TBBSM, JCDL, TBMJ, GJDLBM, egeometry) VALUES (@p0, 'XZJS', @p1, '1001', @p2)",
    Task, total * 0.0015, ToPackageJson(Square(509990, 3429990, 200)));

// Reference layers in zone metres: land classes and administrative area cover the task but not G; farmland, its
// planting layer and slope grades cover parcel A.
var workspace = new WorkspaceAPI();
workspace.CreateLocalWorkspace(gdb);
// JC_DLTB and JC_XZQ span 509950 to 510450 on both axes, which holds A, B, D1 and D2 but not G at
// 511000. The 50 m layers span 509995 to 510045 and hold A only. The last two layers, at 512000,
// touch no parcel.
var layers = new (string name, string field, string value, double x, double y, double size)[]
{
    ("JC_DLTB", "DLBM", "0101", 509950, 3429950, 500), ("JC_XZQ", null, null, 509950, 3429950, 500),
    ("JC_CNGD", null, null, 509995, 3429995, 50), ("LNGDFW", null, null, 509995, 3429995, 50),
    ("SJXF_PDT", "PDJB", "5", 509995, 3429995, 50), ("GDHFSX", "ZZSXDM", "JKHF", 512000, 3432000, 10),
    ("NYZXMTB", null, null, 512000, 3432000, 10),
};
// Each layer name maps to itself; the map becomes FeatureClassName of the single source below.
var names = new Dictionary<string, string>();
foreach (var (name, field, value, x, y, size) in layers)
{
    var fc = workspace.CreateFeatureClass(name, GeometryConvertHelper.CreateProjectedCoordinateSystem(Zone), esriGeometryType.esriGeometryPolygon);
    var values = new List<K_Field> { new K_Field { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, Value = Square(x, y, size) } };
    if (field != null)
    {
        fc.AddField(field, esriFieldType.esriFieldTypeString, field);
        values.Add(new K_Field { Name = field, Type = esriFieldType.esriFieldTypeString, Value = value });
    }
    fc.AddFeature(values);
    names[name] = name;
}
// The workspace is closed before the check, which reaches the same .gdb through WorkspacePath.
workspace.CloseWorkspace(false);

var sources = new List<BasicDataInfo> { new BasicDataInfo { WorkspacePath = gdb, WorkspaceType = WorkspaceTypeEnum.GDBFile, FeatureClassName = names } };
List<RuleEntity> findings = RuleCheckOpertion_DTB.StartXJSHCheck(Task, db, sources);
Console.WriteLine($"Task {Task}: {findings.Count} findings");
foreach (RuleEntity e in findings)
    Console.WriteLine($"{e.RuleCode}\t{e.ErrorId}\t{e.ErrorTip}");
