/*
 * Drives BGQDataCheck the way the host does. Host writes a SQLite dictionary, sets it as the
 * current project on the static MapsManager.Instance, and builds a File GDB change layer holding
 * the nine Features. Each test calls Host first, because the check reads both the project and the
 * layer. The tests run FeatureCheck on one feature at a time, FeatureClassCheck over the whole
 * layer, and FeatureClassCheck with a rule name. Expected results are error codes keyed by
 * ObjectID.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Elrozo.PluginServiceInterface;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using TALDAVEL.Framework.Maps;
using TALDAVEL.Framework.Platform;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    /// <summary>BGQDataCheck as the host calls it: a current project with a dictionary database, a change layer.</summary>
    public class ChangeLayerCheckTests
    {
        /// <summary>
        /// The layer alias decides which checks run: under LayerDTB the expected row has no
        /// sharp-angle code for OID 4.
        /// </summary>
        private const string Layer = "地类图斑变更层", LayerDTB = "单图斑地类图斑更新";
        private const string PairError = "1001000200000001", ZzsxError = "1001000200000005", SharpAngle = "2001000399990018",
            Fragment = "1001000200000013", RoadLayer = "1001000200000016";
        /// <summary>
        /// A rule name has to match the check's rule text character for character; it is passed as
        /// CheckParametr.RuleName.
        /// </summary>
        private const string DicRule = "地类图斑变更层DLBM和DLMC在第三次全国土地调查工作分类表（最末级分类）中有对应项且匹配！",
            OwnerRule = "地类图斑变更层QSDWDM/QSDWMC不能为空！";

        // OID 1 clean, 2 DLBM/DLMC pair not in the dictionary, 3 ZZSXDM not fit for farmland, 4 a 3.8° corner,
        // 5 a 24 m2 orchard (fragment), 6 a forest-area orchard (LQYD) without planting attribute, clean, 7 the same with
        // one (ZZSXDM), 8 a road (1003) without separate-layer code (DDTCBZ), 9 no land code.
        private static readonly (string dlbm, string dlmc, string zzsxdm, string zzsxmc, string tbxhdm, string tbxhmc, double[] ring)[] Features =
        {
            ("0101", "水田", "LS", "粮食作物", "HDGD", "河道耕地", Square),
            ("0101", "旱地", "LS", "粮食作物", "HDGD", "河道耕地", Square),
            ("0101", "水田", "JKHF", "即可恢复", "HDGD", "河道耕地", Square),
            ("0101", "水田", "LS", "粮食作物", "HDGD", "河道耕地", new double[] { 0, 0, 60, 4, 60, 0, 0, 0 }),
            ("0201", "果园", "", "", "", "", new double[] { 0, 0, 0, 6, 4, 6, 4, 0, 0, 0 }),
            ("0201", "果园", "", "", "LQYD", "林区种植园用地", Square),
            ("0201", "果园", "JKHF", "即可恢复", "LQYD", "林区种植园用地", Square),
            ("1003", "公路用地", "", "", "", "", Square),
            ("", "", "", "", "", "", Square),
        };
        /// <summary>
        /// Each read returns a new 50×50 ring of 2500 m².
        /// </summary>
        private static double[] Square => new double[] { 0, 0, 0, 50, 50, 50, 50, 0, 0, 0 };

        /// <summary>
        /// Entry i of each array holds the codes expected for OID i+1, joined by commas; "" means
        /// no result.
        /// </summary>
        [Theory]
        [InlineData(Layer, new[] { "", PairError, ZzsxError, SharpAngle, Fragment, "", ZzsxError, RoadLayer, PairError })]
        [InlineData(LayerDTB, new[] { "", PairError, ZzsxError, "", Fragment, "", ZzsxError, RoadLayer, PairError })]
        public void FeatureCheck_reports_the_codes_of_one_feature_and_skips_graphics_for_the_attribute_only_layer(string alias, string[] expected)
        {
            IFeatureClass layer = Host(alias);
            var check = new BGQDataCheck();
            for (int oid = 1; oid <= Features.Length; oid++)
            {
                // Each feature is passed alone as the DataSource, with both check types set.
                var parm = new CheckParametr { DataSource = layer.GetFeature(oid), CheckType = CheckType.AttributeCheck | CheckType.GraphicCheck, RuleName = "" };
                check.FeatureCheck(parm);
                Assert.NotNull(parm.CheckResults);
                Assert.Equal(expected[oid - 1], string.Join(",", parm.CheckResults.Select(r => r.ErrorCode)));
                // Every result must carry the OID of the feature that produced it.
                Assert.All(parm.CheckResults, r => Assert.Equal(oid, r.ObjectID));
            }
        }

        [Fact]
        public void FeatureClassCheck_reports_the_codes_of_every_feature()
        {
            var parm = new CheckParametr { DataSource = Host(Layer), CheckType = CheckType.AttributeCheck | CheckType.GraphicCheck, RuleName = "" };
            new BGQDataCheck().FeatureClassCheck(parm);
            // The results must come back in OID order; the clean features 1 and 6 are absent.
            Assert.Equal(new[] { "2:" + PairError, "3:" + ZzsxError, "4:" + SharpAngle, "5:" + Fragment, "7:" + ZzsxError, "8:" + RoadLayer, "9:" + PairError },
                parm.CheckResults.Select(r => r.ObjectID + ":" + r.ErrorCode));
            // The sharp-angle result's ErrorArea is geometry JSON containing "paths", the key Esri
            // JSON uses for polylines.
            Assert.Contains("paths", parm.CheckResults.Single(r => r.ErrorCode == SharpAngle).ErrorArea);
        }

        /// <summary>A rule name runs that one of the first two rules and every later rule; a feature without land code
        /// ends its checks quietly.</summary>
        [Theory]
        [InlineData(DicRule, new[] { "2:" + PairError })]
        [InlineData(OwnerRule, new string[0])]
        public void FeatureClassCheck_with_a_rule_name_runs_that_rule_and_the_later_ones(string ruleName, string[] named)
        {
            var parm = new CheckParametr { DataSource = Host(Layer), CheckType = CheckType.AttributeCheck | CheckType.GraphicCheck, RuleName = ruleName };
            new BGQDataCheck().FeatureClassCheck(parm);
            var later = new[] { "3:" + ZzsxError, "4:" + SharpAngle, "5:" + Fragment, "7:" + ZzsxError, "8:" + RoadLayer };
            // Both sides are sorted, so only the set of findings is compared and not their order.
            Assert.Equal(named.Concat(later).OrderBy(r => r), parm.CheckResults.Select(r => r.ObjectID + ":" + r.ErrorCode).OrderBy(r => r));
        }

        /// <summary>Does the host's part: a dictionary database as the current project's, and the change layer.</summary>
        private static IFeatureClass Host(string alias)
        {
            // A new temporary folder per call gives every test its own dictionary and layer.
            string dir = Directory.CreateTempSubdirectory("bgq").FullName;
            // MapsManager.Instance is static, so this replaces the current project for the whole
            // process.
            MapsManager.Instance.CurrProjectInfo = new ProjectInfo { CODE = "110101", DicDataPath = Dictionary(Path.Combine(dir, "dic.sqlite")) };
            return ChangeLayer(Path.Combine(dir, "bg.gdb"), alias);
        }

        private static string Dictionary(string path)
        {
            using var connection = new SQLiteConnection("Data Source=" + path);
            connection.Open();
            using var command = connection.CreateCommand();
            // Sys_DicManage names the dictionaries, and each Sys_DicDetail row belongs to one
            // through OWNERDIC: 1 holds land codes, 2 TBXH, 3 ZZSX, 4 QSXZ and 5 GDPDJB. 旱地 is
            // listed under 0103, so the pair 0101/旱地 on OID 2 has no match.
            command.CommandText = @"CREATE TABLE Sys_DicManage (ID INTEGER, ALIASNAME TEXT);
                INSERT INTO Sys_DicManage VALUES (1,'DLDM'),(2,'TBXH'),(3,'ZZSX'),(4,'QSXZ'),(5,'GDPDJB');
                CREATE TABLE Sys_DicDetail (ID INTEGER PRIMARY KEY, CODE TEXT, NAME TEXT, OWNERDIC INTEGER);
                INSERT INTO Sys_DicDetail (CODE, NAME, OWNERDIC) VALUES ('0101','水田',1),('0103','旱地',1),('0201','果园',1),('1003','公路用地',1),('HDGD','河道耕地',2),('LQYD','林区种植园用地',2),
                    ('LS','粮食作物',3),('JKHF','即可恢复',3),('10','国有土地所有权',4),('2','2级',5);";
            command.ExecuteNonQuery();
            return path;
        }

        /// <summary>A File GDB class named by the alias (a class without an alias reports its name as AliasName); the GDB
        /// keeps SHAPE_Area from the shape.</summary>
        private static IFeatureClass ChangeLayer(string gdbPath, string alias)
        {
            var workspace = new WorkspaceAPI();
            workspace.CreateLocalWorkspace(gdbPath);
            var fields = new FieldsClass();
            var zone39 = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4527);
            WorkspaceAPI.CreateMainField(fields, esriGeometryType.esriGeometryPolygon, zone39);
            var names = "DLBM DLMC QSDWDM QSDWMC ZLDWDM ZLDWMC GDLX GDPDJB TBXHDM TBXHMC ZZSXDM ZZSXMC KCDLBM QSXZ BZ XZDWKD FRDBS MSSM CZCSXM KCXS GDDB DDTCBZ DDTCMC SFXML XMLX XMMC XMBH DKMC".Split(' ');
            foreach (var name in names)
            {
                IFieldEdit field = new FieldClass();
                field.Name_2 = name;
                field.Type_2 = esriFieldType.esriFieldTypeString;
                fields.AddField(field);
            }
            // The class is created under the alias itself, which is why the alias reaches the
            // check as AliasName.
            IFeatureClass layer = workspace.CreateFeatureClass(alias, zone39, fields).FeatureClass;
            foreach (var (dlbm, dlmc, zzsxdm, zzsxmc, tbxhdm, tbxhmc, ring) in Features)
            {
                IFeature feature = layer.CreateFeature();
                var polygon = new PolygonClass();
                // Ring values are x,y pairs, offset to easting 39500000 (the zone's central
                // meridian) and northing 4400000.
                for (int i = 0; i < ring.Length; i += 2) polygon.AddPoint(new PointClass { X = 39500000 + ring[i], Y = 4400000 + ring[i + 1] });
                feature.Shape = polygon;
                // Only 0101 features get GDPDJB "2", which matches the dictionary entry; QSXZ "10"
                // is also in the dictionary.
                var values = new Dictionary<string, object> { ["DLBM"] = dlbm, ["DLMC"] = dlmc, ["ZZSXDM"] = zzsxdm, ["ZZSXMC"] = zzsxmc, ["GDPDJB"] = dlbm == "0101" ? "2" : "",
                    ["TBXHDM"] = tbxhdm, ["TBXHMC"] = tbxhmc, ["QSXZ"] = "10", ["SFXML"] = "0" };
                foreach (var v in values) feature.set_Value(feature.Fields.FindField(v.Key), v.Value);
                feature.Store();
            }
            return layer;
        }
    }
}
