// Stand-in for ArcObjects' spatial references (SpatialReferenceEnvironment, geographic and projected coordinate
// systems): a table of the codes the project uses, with ArcObjects-style names, turned into ProjNET coordinate
// systems for Project (transverse Mercator on the datum's ellipsoid for the Gauss-Kruger zones).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Each code builds a new object whose tolerance and resolution are fixed by its kind, and no
    /// domain is kept: the horizon, default-resolution and domain calls below do nothing, whereas
    /// ArcObjects sets the domain and resolution with them.
    /// </summary>
    public abstract class SpatialReferenceBase : ISpatialReference, ISpatialReferenceTolerance, ISpatialReferenceResolution, IControlPrecision2
    {
        private static readonly ConcurrentDictionary<string, CoordinateSystem> Systems = new ConcurrentDictionary<string, CoordinateSystem>();
        private static readonly ConcurrentDictionary<(int, int), MathTransform> Transforms = new ConcurrentDictionary<(int, int), MathTransform>();

        protected SpatialReferenceBase(int code, string name, string wkt, double tolerance, double resolution)
        {
            FactoryCode = code; Name = name; Wkt = wkt; XYTolerance = tolerance; Resolution = resolution;
        }
        public int FactoryCode { get; }
        public string Name { get; }
        /// <summary>The Esri-style WKT of this system (as a .prj file holds it).</summary>
        public string Wkt { get; }
        /// <summary>The coordinate grid of the system (ArcObjects' default XY resolution), used by overlays.</summary>
        public double Resolution { get; }
        public double XYTolerance { get; set; }
        public double ZTolerance { get; set; }
        public double MTolerance { get; set; }
        public bool IsHighPrecision { get; set; } = true;
        public void SetDefaultXYTolerance() { XYTolerance = Resolution * 10; }
        public void ConstructFromHorizon() { }
        public void SetDefaultXYResolution() { }
        public void SetDomain(double xMin, double xMax, double yMin, double yMax) { }
        public override string ToString() => Name;

        internal CoordinateSystem System => Systems.GetOrAdd(Wkt, w => new CoordinateSystemFactory().CreateFromWkt(w));

        /// <summary>The transformation from this system to another (cached per pair of codes).</summary>
        internal MathTransform TransformTo(SpatialReferenceBase target) =>
            Transforms.GetOrAdd((FactoryCode, target.FactoryCode),
                _ => new CoordinateTransformationFactory().CreateFromCoordinateSystems(System, target.System).MathTransform);
    }

    public class GeographicCoordinateSystemClass : SpatialReferenceBase, IGeographicCoordinateSystem
    {
        internal GeographicCoordinateSystemClass(int code, string name, string wkt) : base(code, name, wkt, 8.983152841195215E-09, 1E-09) { }
    }

    public class ProjectedCoordinateSystemClass : SpatialReferenceBase, IProjectedCoordinateSystem
    {
        internal ProjectedCoordinateSystemClass(int code, string name, string wkt, IGeographicCoordinateSystem gcs, double cm, double fe)
            : base(code, name, wkt, 0.001, 0.0001) { GeographicCoordinateSystem = gcs; CentralMeridian = cm; FalseEasting = fe; }
        public IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
        public double CentralMeridian { get; }
        public double FalseEasting { get; }
    }

    /// <summary>The codes known to the stand-in: geographic CGCS2000, WGS 1984, Xian 1980, Beijing 1954, and the
    /// 3-degree Gauss-Kruger zones of CGCS2000, Xian 1980 and Beijing 1954 (zone-prefixed and central-meridian forms).</summary>
    internal static class SpatialReferenceTable
    {
        private sealed class Datum
        {
            public int GcsCode, ZoneCode, CmCode; public string Gcs, DatumName, Spheroid, Prefix; public double A, InvF;
        }

        private static readonly Datum[] Datums =
        {
            new Datum { GcsCode = 4490, ZoneCode = 4513, CmCode = 4534, Gcs = "GCS_China_Geodetic_Coordinate_System_2000", DatumName = "D_China_2000", Spheroid = "CGCS2000", A = 6378137, InvF = 298.257222101, Prefix = "CGCS2000" },
            new Datum { GcsCode = 4610, ZoneCode = 2349, CmCode = 2370, Gcs = "GCS_Xian_1980", DatumName = "D_Xian_1980", Spheroid = "Xian_1980", A = 6378140, InvF = 298.257, Prefix = "Xian_1980" },
            new Datum { GcsCode = 4214, ZoneCode = 2401, CmCode = 2422, Gcs = "GCS_Beijing_1954", DatumName = "D_Beijing_1954", Spheroid = "Krasovsky_1940", A = 6378245, InvF = 298.3, Prefix = "Beijing_1954" },
            new Datum { GcsCode = 4326, Gcs = "GCS_WGS_1984", DatumName = "D_WGS_1984", Spheroid = "WGS_1984", A = 6378137, InvF = 298.257223563 },
        };

        private static string GcsWkt(Datum d) => string.Format(CultureInfo.InvariantCulture,
            "GEOGCS[\"{0}\",DATUM[\"{1}\",SPHEROID[\"{2}\",{3},{4}]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]",
            d.Gcs, d.DatumName, d.Spheroid, d.A, d.InvF);

        /// <summary>A new spatial reference for the code, or null when the code is not in the table.</summary>
        public static SpatialReferenceBase Create(int code)
        {
            foreach (var d in Datums)
            {
                if (code == d.GcsCode) return Geographic(d);
                // 3-degree zones 25..45: central meridian 3 * zone, 75E..135E.
                int zone = 0; bool prefixed = false;
                if (d.ZoneCode > 0 && code >= d.ZoneCode && code <= d.ZoneCode + 20) { zone = 25 + code - d.ZoneCode; prefixed = true; }
                else if (d.CmCode > 0 && code >= d.CmCode && code <= d.CmCode + 20) zone = 25 + code - d.CmCode;
                if (zone == 0) continue;
                double cm = zone * 3, fe = prefixed ? zone * 1000000 + 500000 : 500000;
                string name = d.Prefix + "_3_Degree_GK_" + (prefixed ? "Zone_" + zone : "CM_" + zone * 3 + "E");
                string wkt = string.Format(CultureInfo.InvariantCulture,
                    "PROJCS[\"{0}\",{1},PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",{2}],PARAMETER[\"False_Northing\",0.0]," +
                    "PARAMETER[\"Central_Meridian\",{3}],PARAMETER[\"Scale_Factor\",1.0],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]",
                    name, GcsWkt(d), fe, cm);
                return new ProjectedCoordinateSystemClass(code, name, wkt, Geographic(d), cm, fe);
            }
            return null;
        }

        private static GeographicCoordinateSystemClass Geographic(Datum d) => new GeographicCoordinateSystemClass(d.GcsCode, d.Gcs, GcsWkt(d));
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory2
    {
        /// <summary>
        /// An unknown code throws ArgumentException here, while ArcObjects raises a COMException.
        /// </summary>
        public ISpatialReference CreateSpatialReference(int code) =>
            SpatialReferenceTable.Create(code) ?? throw new ArgumentException("The spatial reference code " + code + " is not known to the stand-in.");

        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int code) =>
            CreateSpatialReference(code) as IProjectedCoordinateSystem ?? throw new ArgumentException("The code " + code + " is not a projected coordinate system.");

        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int code) =>
            CreateSpatialReference(code) as IGeographicCoordinateSystem ?? throw new ArgumentException("The code " + code + " is not a geographic coordinate system.");
    }
}
