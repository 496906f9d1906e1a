/*
 * Builds an Access mdb geodatabase with a dataset in the zone's projection, fills two polygon
 * classes with overlapping and merely touching shapes, and checks
 * DataCheckTopologyHelper.CreateTopology against no-overlap rules. PolygonFields and Polygons
 * create and fill the classes from RulePackage rings in zone metres. The test checks the reported
 * error ids, that the temporary topology is removed, the error for a missing dataset, and that
 * CreateMdbfile keeps an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    public class TopologyTests
    {
        /// <summary>Fields of a polygon class (the spatial reference is the dataset's when the class is in one).</summary>
        internal static IFields PolygonFields(ISpatialReference sr = null)
        {
            var fields = new FieldsClass();
            fields.AddField(new FieldClass { Name_2 = "SHAPE", Type_2 = esriFieldType.esriFieldTypeGeometry,
                GeometryDef_2 = new GeometryDefClass { GeometryType_2 = esriGeometryType.esriGeometryPolygon, SpatialReference_2 = sr } });
            return fields;
        }

        /// <summary>Stores one feature per ring (metres of the zone, as RulePackage.Rect gives them).</summary>
        internal static IFeatureClass Polygons(IFeatureClass fc, params double[][] rings)
        {
            foreach (var ring in rings)
            {
                var f = fc.CreateFeature();
                // Rings are converted as zone metres, matching the dataset's projection.
                f.Shape = GeometryConvertHelper.ConverJsonToIGeoemtry(Json(ring, false), esriGeometryType.esriGeometryPolygon, Zone, false);
                f.Store();
            }
            return fc;
        }

        /// <summary>
        /// One rule per class, covering all its subtypes, with that class as origin.
        /// </summary>
        static ITopologyRule NoOverlap(IFeatureClass fc) => new TopologyRule
        {
            TopologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlap, Name = "NoOverlap", OriginClassID = fc.FeatureClassID, AllOriginSubtypes = true
        };

        [Fact]
        public void CreateTopology_reports_each_overlapping_pair_and_removes_the_topology_again()
        {
            string mdb = Path.Combine(TestPackage.NewFolder(), "topo.mdb");
            DataCheckTopologyHelper.CreateMdbfile(mdb);
            var ws = new AccessWorkspaceFactoryClass().OpenFromFile(mdb, 0);
            var ds = ((IFeatureWorkspace)ws).CreateFeatureDataset("TDBZSJJ", GeometryConvertHelper.CreateProjectedCoordinateSystem(Zone));
            IFeatureClass Class(string name, params double[][] rings) =>
                Polygons(ds.CreateFeatureClass(name, PolygonFields(), null, null, esriFeatureType.esriFTSimple, "SHAPE", ""), rings);
            // Features 1 and 2 share a 50 by 50 square; features 3 and 4 share a 10 wide strip.
            var overlapping = Class("DTBDLTBGX", Rect(0, 0, 100), Rect(50, 50, 100), Rect(300, 0, 100), Rect(390, 0, 100)); // 1 with 2, 3 with 4
            // The first two share only the edge x = 100, which is not an overlap.
            var apart = Class("WYRW", Rect(0, 0, 100), Rect(100, 0, 100), Rect(300, 0, 100));                               // edge-adjacent, disjoint
            var rules = new List<ITopologyRule> { NoOverlap(overlapping), NoOverlap(apart) };
            var names = new List<string> { "DTBDLTBGX", "WYRW" };

            // One error per overlapping pair, so ids 1 and 3, and none from WYRW.
            Assert.Equal(new[] { "1", "3" }, DataCheckTopologyHelper.CreateTopology(rules, ws, names).Select(e => e.ErrorId).OrderBy(s => s));
            Assert.False(((IWorkspace2)ws).get_NameExists(esriDatasetType.esriDTTopology, "TopologyDataCheck"));
            Assert.Empty(DataCheckTopologyHelper.CreateTopology(new List<ITopologyRule> { NoOverlap(apart) }, ws, new List<string> { "WYRW" }));
            // GHSJJ names a dataset the file lacks, so the call must throw with 不存在 in its
            // message.
            Assert.Contains("不存在", Assert.Throws<Exception>(() => DataCheckTopologyHelper.CreateTopology(rules, ws, names, "GHSJJ")).Message);

            // Calling it again on the existing file keeps the four features stored earlier.
            DataCheckTopologyHelper.CreateMdbfile(mdb); // an existing file stays as it is
            Assert.Equal(4, ((IFeatureWorkspace)new AccessWorkspaceFactoryClass().OpenFromFile(mdb, 0)).OpenFeatureClass("DTBDLTBGX").FeatureCount(null));
        }
    }
}
