// Stand-in for the maker's GaussCalculateLibrary: ellipsoidal ("terrain") area of polygons given in Gauss-Kruger
// metres or in degrees, on a chosen ellipsoid, and the table of CGCS2000 3-degree Gauss-Kruger zones.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace GaussCalculateLibrary
{
    public enum Spheroid { Xian80, Beijing1954, WGS1984, CGCS2000, CGCS2000_Geographic }

    public interface ICoordinate { double CalculateTerranArea(IGeometry geometry); }

    public static class CoordinateFactory
    {
        public static ICoordinate CreateCoordinate() => CreateCoordinate(Spheroid.CGCS2000);

        public static ICoordinate CreateCoordinate(Spheroid spheroid)
        {
            switch (spheroid)
            {
                case Spheroid.Xian80: return new EllipsoidCoordinate("Xian_1980", 6378140, 298.257);
                case Spheroid.Beijing1954: return new EllipsoidCoordinate("Krasovsky_1940", 6378245, 298.3);
                case Spheroid.WGS1984: return new EllipsoidCoordinate("WGS_1984", 6378137, 298.257223563);
                default: return new EllipsoidCoordinate("CGCS2000", 6378137, 298.257222101);
            }
        }
    }

    /// <summary>
    /// Area on the ellipsoid: each ring's vertices are taken to longitude/latitude (inverse Gauss-Kruger when the
    /// geometry is in a projected system) and the ring's area is the line integral (a^2/2) * sum of q(lat) d(lon),
    /// where q is the authalic function of the latitude (the area from the equator to that latitude per radian of
    /// longitude is a^2 q / 2). Rings are signed by their orientation (clockwise exterior, counter-clockwise holes),
    /// so holes subtract.
    /// </summary>
    internal sealed class EllipsoidCoordinate : ICoordinate
    {
        private static readonly ConcurrentDictionary<(string, double, double), MathTransform> Inverses =
            new ConcurrentDictionary<(string, double, double), MathTransform>();
        private readonly string name;
        private readonly double a, inverseFlattening, e2, e;

        public EllipsoidCoordinate(string name, double a, double inverseFlattening)
        {
            this.name = name;
            this.a = a;
            this.inverseFlattening = inverseFlattening;
            double f = 1 / inverseFlattening;
            e2 = f * (2 - f);
            e = Math.Sqrt(e2);
        }

        public double CalculateTerranArea(IGeometry geometry)
        {
            if (geometry == null || geometry.IsEmpty || geometry.Dimension != esriGeometryDimension.esriGeometry2Dimension) return 0;
            MathTransform inverse = null;
            if (geometry.SpatialReference is IProjectedCoordinateSystem pcs)
                inverse = Inverses.GetOrAdd((name, pcs.CentralMeridian, pcs.FalseEasting), k => GaussKrugerInverse(k.Item2, k.Item3));
            var rings = geometry is IGeometryCollection parts
                ? Enumerable.Range(0, parts.GeometryCount).Select(i => parts.get_Geometry(i) as IPointCollection)
                : new[] { geometry as IPointCollection };
            double sum = 0;
            foreach (var ring in rings.Where(r => r != null && r.PointCount >= 3)) sum += RingArea(ring, inverse);
            return Math.Abs(sum);
        }

        /// <summary>Signed area of one ring on the ellipsoid, positive when clockwise.</summary>
        private double RingArea(IPointCollection ring, MathTransform inverse)
        {
            int n = ring.PointCount;
            var lon = new double[n + 1];
            var q = new double[n + 1];
            for (int i = 0; i < n; i++)
            {
                IPoint p = ring.get_Point(i);
                double x = p.X, y = p.Y;
                if (inverse != null) (x, y) = inverse.Transform(x, y);
                lon[i] = x * Math.PI / 180;
                q[i] = Authalic(y * Math.PI / 180);
            }
            lon[n] = lon[0];
            q[n] = q[0];
            double integral = 0;
            for (int i = 0; i < n; i++) integral += (lon[i + 1] - lon[i]) * ((q[i] - q[0]) + (q[i + 1] - q[0])) / 2;
            return a * a / 2 * integral;
        }

        private double Authalic(double latitude)
        {
            double s = Math.Sin(latitude);
            return (1 - e2) * (s / (1 - e2 * s * s) - Math.Log((1 - e * s) / (1 + e * s)) / (2 * e));
        }

        /// <summary>Gauss-Kruger (transverse Mercator, scale 1, origin on the equator) metres to degrees on this ellipsoid.</summary>
        private MathTransform GaussKrugerInverse(double centralMeridian, double falseEasting)
        {
            var factory = new CoordinateSystemFactory();
            var ellipsoid = factory.CreateFlattenedSphere(name, a, inverseFlattening, LinearUnit.Metre);
            var datum = factory.CreateHorizontalDatum(name, DatumType.HD_Geocentric, ellipsoid, null);
            var gcs = factory.CreateGeographicCoordinateSystem(name, AngularUnit.Degrees, datum, PrimeMeridian.Greenwich,
                new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            var projection = factory.CreateProjection("Gauss_Kruger", "transverse_mercator", new List<ProjectionParameter>
            {
                new ProjectionParameter("latitude_of_origin", 0), new ProjectionParameter("central_meridian", centralMeridian),
                new ProjectionParameter("scale_factor", 1), new ProjectionParameter("false_easting", falseEasting),
                new ProjectionParameter("false_northing", 0)
            });
            var pcs = factory.CreateProjectedCoordinateSystem(name + "_GK", gcs, projection, LinearUnit.Metre,
                new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
            return new CoordinateTransformationFactory().CreateFromCoordinateSystems(pcs, gcs).MathTransform;
        }
    }

    public class CoordinateReferenceMapping
    {
        public int WKID { get; set; }
        public double MinX { get; set; }
        public double MaxX { get; set; }
    }

    public static class CoordinateHelper
    {
        /// <summary>
        /// CGCS2000 3-degree Gauss-Kruger zones 25-45 (WKID 4513-4533, CGCS2000_3_Degree_GK_Zone_25..45, false easting
        /// with the zone number in front), each with the longitudes it covers: central meridian 3 * zone, +-1.5 degrees.
        /// </summary>
        public static List<CoordinateReferenceMapping> ListCoordinateReference =>
            Enumerable.Range(25, 21).Select(zone => new CoordinateReferenceMapping
            { WKID = 4513 + zone - 25, MinX = zone * 3 - 1.5, MaxX = zone * 3 + 1.5 }).ToList();
    }
}
