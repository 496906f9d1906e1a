/*
 * Tests the RuleCommon measures on shapes built in a Gauss-Krüger projection. GetArea must give
 * about the same ellipsoidal area for a square in metres and after projecting it to degrees, and
 * -1 when the reference names no known ellipsoid. GetIntersectArea is run against a temporary File
 * GDB layer of three squares, with and without a where clause. GetGeometryWidth is checked on a
 * rectangle and a square. Rect builds every polygon, and NamedGeographicReference supplies a
 * reference known only by its name.
 */
using System;
using System.IO;
using Elrozo.RuleCheck.AEHelper;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class AreaTests
    {
        private static readonly ISpatialReferenceFactory Srf = new SpatialReferenceEnvironmentClass();
        // CGCS2000_3_Degree_GK_Zone_39: central meridian 117E, false easting 39500000.
        private const int Zone39 = 4527;
        /// <summary>
        /// CentralX equals the false easting, so a shape drawn at CentralX lies on the central
        /// meridian.
        /// </summary>
        private const double CentralX = 39500000, NorthY = 3500000;

        /// <summary>A clockwise rectangle, as ArcObjects orients exterior rings.</summary>
        private static IPolygon Rect(ISpatialReference sr, double x, double y, double w, double h)
        {
            var polygon = new PolygonClass { SpatialReference = sr };
            // The corners go up, then right, then down, which makes the ring clockwise; the first
            // point is repeated to close it.
            foreach (var (px, py) in new[] { (x, y), (x, y + h), (x + w, y + h), (x + w, y), (x, y) })
                polygon.AddPoint(new PointClass { X = px, Y = py, SpatialReference = sr });
            return polygon;
        }

        /// <summary>A geographic reference known only by its name (as a .prj file may name one).</summary>
        private sealed class NamedGeographicReference : IGeographicCoordinateSystem
        {
            public NamedGeographicReference(string name) { Name = name; }
            /// <summary>
            /// A factory code of 0 gives no well-known code, so the reference can be recognised
            /// only by its Name.
            /// </summary>
            public int FactoryCode => 0;
            public string Name { get; }
            /// <summary>
            /// SetDomain does nothing, so this reference keeps no coordinate domain.
            /// </summary>
            public void SetDomain(double xMin, double xMax, double yMin, double yMax) { }
        }

        [Fact]
        public void GetArea_is_the_ellipsoidal_area_in_gauss_kruger_metres_and_in_degrees_and_minus_one_without_ellipsoid()
        {
            var square = Rect(Srf.CreateProjectedCoordinateSystem(Zone39), CentralX - 50, NorthY, 100, 100);
            double inMetres = RuleCommon.GetArea(square);
            // The square is 100 m by 100 m, so 10000 m² is expected; the ±10 range allows the
            // ellipsoidal area to differ slightly from the plane area.
            Assert.InRange(inMetres, 9990, 10010);

            square.Project(Srf.CreateGeographicCoordinateSystem(4490));
            // The square starts 50 m west of the central meridian, so after projection its west
            // edge is within a hundredth of a degree of 117.
            Assert.InRange(square.Envelope.XMin, 116.99, 117.01);
            // The area must agree with the metric result to one decimal place, whichever unit the
            // shape is given in.
            Assert.Equal(inMetres, RuleCommon.GetArea(square), 1);

            // A reference with an unrecognised name yields -1 instead of an exception.
            Assert.Equal(-1, RuleCommon.GetArea(Rect(new NamedGeographicReference("Unknown"), 0, 0, 100, 100)));

            // A China geodetic name other than the full CGCS2000 one is still the CGCS2000 ellipsoid.
            double china = RuleCommon.GetArea(Rect(new NamedGeographicReference("GCS_China_2000"), 117, 30, 0.001, 0.001));
            Assert.True(china > 0);
            // A 0.001° square at 117E 30N must give exactly the same area whether its ellipsoid
            // comes from the name or from the code.
            Assert.Equal(RuleCommon.GetArea(Rect(Srf.CreateGeographicCoordinateSystem(4490), 117, 30, 0.001, 0.001)), china);
        }

        [Fact]
        public void GetIntersectArea_sums_the_area_inside_the_features_that_match_the_where_clause()
        {
            // A unique folder per run keeps parallel or repeated runs apart; the finally block
            // removes it even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "area_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                ISpatialReference sr = Srf.CreateProjectedCoordinateSystem(Zone39);
                var workspace = (IFeatureWorkspace)((IName)new FileGDBWorkspaceFactoryClass().Create(folder, "ref.gdb", null, 0)).Open();
                IFieldsEdit fields = new FieldsClass();
                WorkspaceAPI.CreateMainField(fields, esriGeometryType.esriGeometryPolygon, sr);
                IFieldEdit dlbm = new FieldClass();
                dlbm.Name_2 = "DLBM";
                dlbm.Type_2 = esriFieldType.esriFieldTypeString;
                dlbm.Length_2 = 10;
                fields.AddField((IField)dlbm);
                IFeatureClass featureClass = workspace.CreateFeatureClass("JC_DLTB", fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                // Three 100 m squares lie at 0, 100 and 1000 m east of the central meridian, with
                // codes 0101, 0201 and 0101.
                foreach (var (x, code) in new[] { (0.0, "0101"), (100.0, "0201"), (1000.0, "0101") })
                {
                    IFeature feature = featureClass.CreateFeature();
                    feature.Shape = Rect(sr, CentralX + x, NorthY, 100, 100);
                    feature.set_Value(featureClass.FindField("DLBM"), code);
                    feature.Store();
                }

                // A parcel over the right half of the first feature and the left half of the second, given in degrees.
                IGeometry ParcelInDegrees()
                {
                    var parcel = Rect(sr, CentralX + 50, NorthY, 100, 100);
                    parcel.Project(Srf.CreateGeographicCoordinateSystem(4490));
                    return parcel;
                }
                // The parcel spans x 50–150, covering 50×100 = 5000 m² of the first square (0101)
                // and 5000 m² of the second (0201), and none of the third. The where clause keeps
                // only the first square, giving 5000; an empty clause keeps both, giving 10000.
                Assert.InRange(RuleCommon.GetIntersectArea(ParcelInDegrees(), featureClass, "DLBM = '0101'", 4490), 4995, 5005);
                Assert.InRange(RuleCommon.GetIntersectArea(ParcelInDegrees(), featureClass, "", 4490), 9990, 10010);

                // A layer whose reference names no known ellipsoid gives -1 (no area), however many features meet the parcel.
                var unknown = new NamedGeographicReference("Unknown");
                ((IGeoDatasetSchemaEdit)featureClass).AlterSpatialReference(unknown);
                // The parcel still overlaps two features, yet the unknown ellipsoid makes the
                // result -1.
                Assert.Equal(-1, RuleCommon.GetIntersectArea(Rect(unknown, CentralX + 50, NorthY, 100, 100), featureClass, "", 0));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void GetGeometryWidth_is_the_short_side_of_a_rectangle_and_the_side_of_a_square()
        {
            // A 10×100 rectangle gives its short side of 10, and a 20×20 square gives 20.
            Assert.Equal(10, RuleCommon.GetGeometryWidth(Rect(Srf.CreateProjectedCoordinateSystem(Zone39), CentralX, NorthY, 10, 100)));
            Assert.Equal(20, RuleCommon.GetGeometryWidth(Rect(Srf.CreateProjectedCoordinateSystem(Zone39), CentralX, NorthY, 20, 20)));
        }
    }
}
