/*
 * Tests the geometry helpers on polygons built from JSON rectangles. They cover intersection,
 * union and difference areas, predicates that tell a shared edge from an area overlap, and
 * projection between wkid 4490 degrees and the zone-39 and 117E projections. They also cover JSON,
 * WKT and WKB round trips and the repair of non-simple rings. Metric places local metre offsets
 * inside zone 39 through the simplifying converter. Rings reads raw ring JSON without simplifying,
 * so defects survive until a test inspects them. EllipsoidalArea computes the reference value that
 * the projected parcel's area is compared against.
 */
using System;
using System.Collections.Generic;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class GeometryTests
    {
        // Parcels in CGCS2000 3-degree zone 39 (wkid 4527), metres.
        private static IGeometry Metric(double xmin, double ymin, double xmax, double ymax) =>
            GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(39500000 + xmin, 3300000 + ymin, 39500000 + xmax, 3300000 + ymax, 4527),
                esriGeometryType.esriGeometryPolygon, 4527, false);

        /// <summary>
        /// Wraps a raw rings array in polygon JSON with its wkid and reads it through the
        /// non-simplifying converter, so bow-ties, reversed rings and repeated vertices stay
        /// exactly as written.
        /// </summary>
        private static IGeometry Rings(string rings, int wkid = 4527) =>
            GeometryConvertHelper.ConverJsonToIGeoemtryWithoutSimple("{\"rings\":" + rings + ",\"spatialReference\":{\"wkid\":" + wkid + "}}",
                esriGeometryType.esriGeometryPolygon, wkid, false);

        [Fact]
        public void Helpers_intersect_union_and_difference_parcels_read_from_json_and_projected()
        {
            // Rectangle's JSON is labelled wkid 4490 (see the written JSON in the round-trip
            // test), so a and b are 0.01 degree quadrangles converted into zone 39; b is shifted
            // half a width east, so the two share half their area.
            var a = GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(117.00, 30.00, 117.01, 30.01), esriGeometryType.esriGeometryPolygon, 4527, false);
            var b = GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(117.005, 30.00, 117.015, 30.01), esriGeometryType.esriGeometryPolygon, 4527, false);
            double whole = ((IArea)a).Area;

            var common = CommonHelper.InterSect(a, b);
            Assert.Equal(4527, common.SpatialReference.FactoryCode);
            // Every area is compared with a tolerance of one ten-thousandth of the whole:
            // intersection 0.5, union 1.5 and difference 0.5 times the area of a.
            Assert.Equal(whole / 2, ((IArea)common).Area, whole * 1e-4);
            Assert.Equal(whole * 1.5, ((IArea)CommonHelper.Union(a, b)).Area, whole * 1e-4);
            Assert.Equal(whole / 2, ((IArea)CommonHelper.Difference(a, b)).Area, whole * 1e-4);

            // UnionGeometry collects shapes one at a time and merges them in ConstructUnion, which
            // gives the same 1.5 times area as CommonHelper.Union.
            var union = new UnionGeometry();
            union.AddGeometry(a);
            union.AddGeometry(b);
            Assert.Equal(whole * 1.5, ((IArea)union.ConstructUnion()).Area, whole * 1e-4);
        }

        [Fact]
        public void Touching_and_overlapping_polygons_are_told_apart()
        {
            // left spans 0..100 on both axes; overlapping shares a 50 by 50 corner; touching
            // shares only the edge x = 100; corner meets left only at the point (100, 100); inside
            // lies wholly within left.
            var left = Metric(0, 0, 100, 100);
            var overlapping = Metric(50, 50, 150, 150);
            var touching = Metric(100, 0, 200, 100);
            var corner = Metric(100, 100, 200, 200);
            var inside = Metric(10, 10, 20, 20);

            // IsInterSect counts only area overlap, so a shared edge gives false.
            Assert.True(CommonHelper.IsInterSect(left, overlapping));
            Assert.False(CommonHelper.IsInterSect(left, touching));
            // For a shared edge, InterSect returns an empty geometry of zero area rather than
            // null.
            var edge = CommonHelper.InterSect(left, touching);
            Assert.NotNull(edge);
            Assert.True(edge.IsEmpty);
            Assert.Equal(0, ((IArea)edge).Area);

            // IsAdjacent needs a shared edge: point contact and area overlap both give false.
            Assert.True(CommonHelper.IsAdjacent(left, touching));
            Assert.False(CommonHelper.IsAdjacent(left, corner));
            Assert.False(CommonHelper.IsAdjacent(left, overlapping));
            // The 1-dimensional intersection of left and touching is the shared edge, 100 m long.
            Assert.Equal(100, ((IPolyline)((ITopologicalOperator)left).Intersect(touching, esriGeometryDimension.esriGeometry1Dimension)).Length, 6);

            // Unlike IsInterSect, IsOverlaps also reports boundary contact, so the edge-sharing
            // square counts too; only the distant square gives false.
            Assert.True(CommonHelper.IsOverlaps(left, overlapping));
            Assert.True(CommonHelper.IsOverlaps(left, touching));
            Assert.False(CommonHelper.IsOverlaps(left, Metric(300, 300, 400, 400)));
            // IsContains is false for the square that only partly overlaps left.
            Assert.True(CommonHelper.IsContains(left, inside));
            Assert.False(CommonHelper.IsContains(left, overlapping));
        }

        [Fact]
        public void A_4490_parcel_projected_into_its_zone_is_in_metres_with_the_ellipsoidal_area()
        {
            var factory = new SpatialReferenceEnvironmentClass();
            // 4490 is geographic, so it cannot be created as a projected system, and the converter
            // also throws when 4490 is given as its target.
            Assert.Equal("GCS_China_Geodetic_Coordinate_System_2000", factory.CreateGeographicCoordinateSystem(4490).Name);
            var zone = factory.CreateProjectedCoordinateSystem(4527);
            // Zone 39 has central meridian 117 and false easting 39500000, the offset Metric adds;
            // 4548 shares that meridian but uses false easting 500000.
            Assert.Equal(("CGCS2000_3_Degree_GK_Zone_39", 117.0, 39500000.0), (zone.Name, zone.CentralMeridian, zone.FalseEasting));
            var cm = factory.CreateProjectedCoordinateSystem(4548);
            Assert.Equal(("CGCS2000_3_Degree_GK_CM_117E", 500000.0), (cm.Name, cm.FalseEasting));
            Assert.ThrowsAny<Exception>(() => factory.CreateProjectedCoordinateSystem(4490));
            Assert.ThrowsAny<Exception>(() => GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(117, 30, 117.01, 30.01), esriGeometryType.esriGeometryPolygon, 4490, false));

            // A point on the central meridian projects to X equal to the false easting exactly.
            var point = new PointClass { X = 117, Y = 30, SpatialReference = factory.CreateSpatialReference(4490) };
            point.Project(cm);
            Assert.Equal(500000, point.X, 3);
            Assert.Equal(3320113.398, point.Y, 2); // meridian arc to 30 degrees on the GRS80/CGCS2000 ellipsoid

            // The western edge at 117 degrees lies on the central meridian, so XMin is the false
            // easting to within 1 m, and the projected area must match the ellipsoidal quadrangle
            // area to within 1 m².
            var parcel = GeometryConvertHelper.ConverJsonToIGeoemtry(TestPackage.Rectangle(117.00, 30.00, 117.01, 30.01), esriGeometryType.esriGeometryPolygon, 4527, false);
            Assert.Equal(4527, parcel.SpatialReference.FactoryCode);
            Assert.InRange(parcel.Envelope.XMin, 39499999.0, 39500001.0);
            Assert.Equal(EllipsoidalArea(117.00, 30.00, 117.01, 30.01), ((IArea)parcel).Area, 1.0);

            // Projecting back to 4490 recovers the corner degrees to 8 decimals.
            parcel.Project(factory.CreateSpatialReference(4490));
            Assert.Equal(117.01, parcel.Envelope.XMax, 8);
            Assert.Equal(30.01, parcel.Envelope.YMax, 8);
        }

        // Area of a longitude/latitude quadrangle on the CGCS2000 ellipsoid (authalic latitude formula).
        private static double EllipsoidalArea(double lon1, double lat1, double lon2, double lat2)
        {
            // a is the semi-major axis, f the flattening and e2 the squared first eccentricity.
            double a = 6378137, f = 1 / 298.257222101, e2 = f * (2 - f), e = Math.Sqrt(e2);
            // q(lat) = sin/(1 - e² sin²) + ln((1 + e sin)/(1 - e sin))/(2e), with the latitude
            // converted to radians first.
            double Q(double lat)
            {
                double s = Math.Sin(lat * Math.PI / 180);
                return s / (1 - e2 * s * s) + Math.Log((1 + e * s) / (1 - e * s)) / (2 * e);
            }
            // Area is a²(1 - e²)/2 times the longitude span in radians times the q difference; for
            // the 0.01 degree cell at 30 degrees this is about 964 m by 1109 m.
            return a * a * (1 - e2) / 2 * ((lon2 - lon1) * Math.PI / 180) * (Q(lat2) - Q(lat1));
        }

        [Fact]
        public void Json_wkt_and_wkb_read_and_written_back_keep_the_shape()
        {
            // Rectangle writes the ring from the south-west corner northward, then east, then
            // south, then closes it; the written JSON keeps that order and the wkid 4490 label.
            string json = TestPackage.Rectangle(117.00, 30.00, 117.01, 30.01);
            var parcel = GeometryConvertHelper.ConverJsonToIGeoemtryWithoutSimple(json);
            string written = GeometryConvertHelper.GeometryToJsonString(parcel);
            Assert.Contains("\"rings\":[[[117,30],[117,30.01],[117.01,30.01],[117.01,30],[117,30]]]", written);
            Assert.Contains("\"spatialReference\":{\"wkid\":4490}", written);

            // A parcel whose JSON carries its wkid is projected; one without it is only labelled.
            var projected = GeometryConvertHelper.ConverJsonToIGeoemtry(written, esriGeometryType.esriGeometryPolygon, 4548, false);
            // Under 4548 the western edge at 117 degrees lands on the false easting 500000.
            Assert.InRange(projected.Envelope.XMin, 499999.0, 500001.0);
            // With no wkid in the JSON, the coordinates are kept and only labelled 4548, so the
            // unit square keeps area 1.
            var labelled = GeometryConvertHelper.ConverJsonToIGeoemtry("{\"rings\":[[[1,1],[1,2],[2,2],[2,1],[1,1]]]}", esriGeometryType.esriGeometryPolygon, 4548, false);
            Assert.Equal((4548, 1.0), (labelled.SpatialReference.FactoryCode, ((IArea)labelled).Area));
            // An empty rings array throws Exception.
            Assert.Throws<Exception>(() => GeometryConvertHelper.ConverJsonToIGeoemtry("{\"rings\":[]}"));

            // With the default arguments, point JSON without a wkid is written back labelled 4490.
            var point = GeometryConvertHelper.ConverJsonToIGeoemtry("{\"x\":117.5,\"y\":30.25}", esriGeometryType.esriGeometryPoint);
            Assert.Equal("{\"x\":117.5,\"y\":30.25,\"spatialReference\":{\"wkid\":4490}}", GeometryConvertHelper.GeometryToJsonString(point));

            // The WKT keeps the ring order, and reading it back gives the same area to 12
            // decimals.
            string wkt = GeometryConvertHelper.ConvertIGeoemtryToWKT(parcel);
            Assert.StartsWith("POLYGON ((117 30, 117 30.01", wkt);
            var fromWkt = GeometryConvertHelper.ConvertWKTToIGeometry(wkt);
            Assert.Equal(esriGeometryType.esriGeometryPolygon, fromWkt.GeometryType);
            Assert.Equal(((IArea)parcel).Area, ((IArea)fromWkt).Area, 12);
            // The WKB round trip keeps all five points, including the closing point.
            Assert.Equal(5, ((IPointCollection)GeometryConvertHelper.ConvertWKBToIGeometry(GeometryConvertHelper.ConvertGeometryToWKB(parcel))).PointCount);
            // Truncated WKT and a three-byte WKB array both throw Exception.
            Assert.Throws<Exception>(() => GeometryConvertHelper.ConvertWKTToWKB("POLYGON ((1 1"));
            Assert.Throws<Exception>(() => GeometryConvertHelper.ConvertWKBToWKT(new byte[] { 1, 3, 0 }));
        }

        [Fact]
        public void Simplify_repairs_what_IsSimpleEx_reports()
        {
            // The bow-tie's diagonals cross at (5, 5), splitting it into two triangles of 25 each;
            // the second ring runs counter-clockwise; the third repeats (0, 10).
            var bowtie = Rings("[[[0,0],[0,10],[10,0],[10,10],[0,0]]]");
            var counterClockwise = Rings("[[[0,0],[10,0],[10,10],[0,10],[0,0]]]");
            var repeated = Rings("[[[0,0],[0,10],[0,10],[10,10],[10,0],[0,0]]]");
            var cases = new (IGeometry shape, esriNonSimpleReasonEnum reason, double area, int parts)[]
            {
                (bowtie, esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections, 50, 2),
                (counterClockwise, esriNonSimpleReasonEnum.esriNonSimpleRingOrientation, 100, 1),
                (repeated, esriNonSimpleReasonEnum.esriNonSimpleShortSegments, 100, 1),
            };
            foreach (var (shape, reason, area, parts) in cases)
            {
                var topo = (ITopologicalOperator3)shape;
                // get_IsSimpleEx reports the first defect found before any repair.
                Assert.False(topo.get_IsSimpleEx(out var before));
                Assert.Equal(reason, before);

                // SimplifyGeometry changes the shape in place; the same object is checked
                // afterwards with the expected area and exterior ring count.
                GeometryConvertHelper.SimplifyGeometry(shape);
                Assert.True(topo.get_IsSimpleEx(out var after));
                Assert.Equal(esriNonSimpleReasonEnum.esriNonSimpleOK, after);
                Assert.Equal(area, ((IArea)shape).Area, 9);
                Assert.Equal(parts, ((IPolygon)shape).ExteriorRingCount);
            }
            // Dropping the repeated vertex leaves four corners plus the closing point.
            Assert.Equal(5, ((IPointCollection)repeated).PointCount);

            // After simplifying, the bow-tie has two exterior rings, and IsMuiltPart returns one
            // piece per ring.
            Assert.True(CommonHelper.IsMuiltPart(bowtie, out List<IGeometry> pieces));
            Assert.Equal(new[] { 25.0, 25.0 }, pieces.ConvertAll(p => ((IArea)p).Area));
        }

        [Fact]
        public void Rings_holes_and_parts_come_apart_as_the_helpers_read_them()
        {
            // A 30 by 30 outer ring with a 10 by 10 hole: 900 - 100 = 800.
            var framed = Rings("[[[0,0],[0,30],[30,30],[30,0],[0,0]],[[10,10],[20,10],[20,20],[10,20],[10,10]]]");
            var exterior = ((IPolygon4)framed).ExteriorRingBag;
            Assert.True(exterior is GeometryBag);
            // InteriorRingBag is asked for the holes of the single exterior ring, and finds one.
            var hole = ((IPolygon4)framed).get_InteriorRingBag((IRing)((IGeometryCollection)exterior).get_Geometry(0));
            Assert.Equal(1, ((IGeometryCollection)hole).GeometryCount);
            Assert.Equal(800, ((IArea)framed).Area, 9);
            // Both rings become paths, giving 120 + 40 = 160 m of outline.
            var outline = CommonHelper.GeometryToPolyline(framed);
            Assert.Equal((2, 160.0), (((IGeometryCollection)outline).GeometryCount, ((IPolyline)outline).Length));

            // A strip cut through the middle leaves two parts.
            var halves = CommonHelper.DifferenceWithSingle(Metric(0, 0, 300, 100), Metric(100, -10, 200, 110));
            Assert.Equal(2, halves.Count);
            Assert.All(halves, h => Assert.Equal(10000, ((IArea)h).Area, 3));
            // A single-part polygon gives false, and the list holds just that polygon.
            Assert.False(CommonHelper.IsMuiltPart(Metric(0, 0, 1, 1), out var single));
            Assert.Single(single);
        }

        [Fact]
        public void GetMinAngle_finds_the_smallest_corner_after_dropping_repeated_vertices()
        {
            // After the repeated (0, 3) is dropped, the triangle's smallest corner is at (4, 0):
            // atan2(3, 4), about 36.87 degrees.
            var triangle = Rings("[[[0,0],[0,3],[0,3],[4,0],[0,0]]]");
            double angle = CommonHelper.GetMinAngle(triangle, out string vertex);
            Assert.Equal(Math.Atan2(3, 4) * 180 / Math.PI, angle, 9);
            Assert.StartsWith("{\"x\":4,\"y\":0", vertex);
            // An empty polygon gives -1.
            Assert.Equal(-1, CommonHelper.GetMinAngle(new PolygonClass(), out _));
        }
    }
}
