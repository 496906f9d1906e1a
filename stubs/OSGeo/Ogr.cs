// Stand-in for GDAL/OGR's C# bindings (OSGeo.OGR, OSGeo.GDAL): the members GenerateAttributeHelper calls, over
// NetTopologySuite (WKB in; WKT out as OGR writes it, with no space after the commas between vertices and rings).
namespace OSGeo.OGR
{
    public static class Ogr
    {
        public static void RegisterAll() { }
    }

    public class Geometry
    {
        private readonly NetTopologySuite.Geometries.Geometry geometry;
        private Geometry(NetTopologySuite.Geometries.Geometry geometry) { this.geometry = geometry; }

        public static Geometry CreateFromWkb(byte[] wkb) => new Geometry(new NetTopologySuite.IO.WKBReader().Read(wkb));

        public int ExportToWkt(out string wkt)
        {
            wkt = new NetTopologySuite.IO.WKTWriter().Write(geometry).Replace(", ", ",");
            return 0;
        }
    }
}

namespace OSGeo.GDAL
{
    public static class Gdal
    {
        public static void SetConfigOption(string key, string value) { System.Environment.SetEnvironmentVariable(key, value); }
    }
}
