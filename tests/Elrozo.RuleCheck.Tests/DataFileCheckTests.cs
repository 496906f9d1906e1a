/*
 * Builds one package database file and runs two DTB checks over it. TYLBBNLJXCheck_DTB checks
 * within the table and reads the WKID from WJMetadata and the change shapes from bgfw.
 * TYLBJLJXCheck_DTB runs only the HFSX rule, against a GDHFSX layer written into the same file
 * through the Access workspace factory. Rect, T, Zone and Findings come from RulePackage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    public class DataFileCheckTests
    {
        [Fact]
        public void ExcuteCheck_over_a_data_file_reads_WJMetadata_and_bgfw_and_checks_the_set_task()
        {
            // One file: the package tables, WJMetadata, bgfw and (through the Access workspace) the GDHFSX layer.
            var p = new RulePackage();
            p.Parcel("A", Rect(0, 0, 40))
             .Parcel("B", Rect(100, 0, 40))                                         // name does not fit the code: BN001
             .Parcel("E", Rect(100, 100, 40), "0201", T, ("ZZSXDM", "JKHF"))        // half in GDHFSX: HFSX001
             .Parcel("X", Rect(300, 0, 40), "0101", "340100RW0002")                 // same faults, other task
             .Sql("UPDATE DTBDLTBGX SET DLMC = '旱地' WHERE BSM IN ('B', 'X')")
             .Sql("CREATE TABLE WJMetadata (WKID INTEGER); INSERT INTO WJMetadata VALUES (4548)")
             .Sql("CREATE TABLE bgfw (bsm TEXT, geometry TEXT); INSERT INTO bgfw VALUES " +
                  "('B', 'POLYGON ((0 0, 0 10, 10 10, 10 0, 0 0))'), ('B', 'POLYGON ((0 0, 0 20, 20 20, 20 0, 0 0))'), " +
                  "('E', 'POLYGON ((0 0, 0 5, 5 5, 5 0, 0 0))')");
            // The Access workspace opens the package file itself, so GDHFSX sits beside the
            // package tables.
            var ws = new AccessWorkspaceFactoryClass().OpenFromFile(p.Db, 0);
            var hfsx = ((IFeatureWorkspace)ws).CreateFeatureClass("GDHFSX", TopologyTests.PolygonFields(GeometryConvertHelper.CreateProjectedCoordinateSystem(Zone)),
                null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            TopologyTests.Polygons(hfsx, Rect(100, 100, 20, 40)).AddField(new FieldClass { Name_2 = "ZZSXDM", Type_2 = esriFieldType.esriFieldTypeString });

            var inTable = new TYLBBNLJXCheck_DTB { TBBSM = T };
            // X carries the same faults as B but belongs to another task, so TBBSM = T leaves only
            // B.
            Assert.Equal(new[] { "BN001:B" }, Findings(inTable.ExcuteCheck(p.Db, ws)));
            Assert.Equal(4548, inTable.Wkid);
            Assert.Equal(new[] { "B", "E" }, inTable.BGFWDic.Keys.OrderBy(k => k));
            // B has two bgfw rows; the 20×20 shape (400) is kept, not the 10×10 one (100).
            Assert.Equal(400, ((IArea)inTable.BGFWDic["B"].Shape).Area, 6);        // a repeated bsm keeps the last shape

            var crossTable = new TYLBJLJXCheck_DTB { TBBSM = T, ExcuteRules = new List<Tuple<string>> { Tuple.Create("HFSX") } };
            var layers = new Dictionary<string, IFeatureClass> { ["GDHFSX"] = hfsx };
            Assert.Equal(new[] { "HFSX001:E" }, Findings(crossTable.ExcuteCheck(p.Db, layers)));
            // The cross-layer check keeps a workspace opened on the package file's path.
            Assert.Equal(p.Db, crossTable.sourceWorkSpace.PathName);
        }
    }
}
