// Stand-in for the maker's GaussCalculateLibrary: ellipsoidal area of polygons and the CGCS2000 3-degree zones.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;

namespace GaussCalculateLibrary
{
    public enum Spheroid { Xian80, Beijing1954, WGS1984, CGCS2000, CGCS2000_Geographic }

    public interface ICoordinate { double CalculateTerranArea(IGeometry geometry); }

    public static class CoordinateFactory
    {
        public static ICoordinate CreateCoordinate() => CreateCoordinate(Spheroid.CGCS2000);
        public static ICoordinate CreateCoordinate(Spheroid spheroid) => throw new NotSupportedException("CalculateTerranArea");
    }

    public class CoordinateReferenceMapping
    {
        public int WKID { get; set; }
        public double MinX { get; set; }
        public double MaxX { get; set; }
    }

    public static class CoordinateHelper
    {
        public static List<CoordinateReferenceMapping> ListCoordinateReference => throw new NotSupportedException("ListCoordinateReference");
    }
}
