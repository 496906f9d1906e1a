// Part of the ArcObjects geometry stand-in: conversion between the stand-in's geometries (mutable point lists)
// and NetTopologySuite geometries, which do the measuring, relating and overlaying.
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geometry
{
    /// <summary>
    /// Converts between this library's point-list geometries and NetTopologySuite geometries in
    /// both directions. This lets NetTopologySuite measure, relate and overlay them, and lets the
    /// results be read back as typed parts. ToNts groups rings into polygons through GroupRings.
    /// FromNts flattens collections and keeps only parts of the requested dimension, reorienting
    /// rings on the way out.
    /// </summary>
    public static class NtsBridge
    {
        public static readonly GeometryFactory Factory = new GeometryFactory();

        private static Coordinate[] Coordinates(IPointCollection points)
        {
            var list = new List<Coordinate>(points.PointCount);
            // Only X and Y are copied, so any Z and M values are lost here, whereas ArcObjects
            // geometries can carry them.
            for (int i = 0; i < points.PointCount; i++) { IPoint p = points.get_Point(i); list.Add(new Coordinate(p.X, p.Y)); }
            return list.ToArray();
        }

        private static LinearRing ToRing(IPointCollection points)
        {
            var c = Coordinates(points).ToList();
            if (c.Count > 0 && !c[0].Equals2D(c[c.Count - 1])) c.Add(c[0].Copy());
            if (c.Count < 4) return null;
            return Factory.CreateLinearRing(c.ToArray());
        }

        /// <summary>The NetTopologySuite form of a stand-in geometry. Rings are grouped into polygons by containment.</summary>
        public static NtsGeometry ToNts(IGeometry geometry)
        {
            switch (geometry)
            {
                case null: return Factory.CreateGeometryCollection();
                case IPoint p: return p.IsEmpty ? (NtsGeometry)Factory.CreatePoint() : Factory.CreatePoint(new Coordinate(p.X, p.Y));
                case IEnvelope e:
                    return e.IsEmpty ? (NtsGeometry)Factory.CreatePolygon() : Factory.ToGeometry(new NetTopologySuite.Geometries.Envelope(e.XMin, e.XMax, e.YMin, e.YMax));
                case PolygonClass polygon: return PolygonToNts(polygon.Parts);
                case RingClass ring: return PolygonToNts(new List<RingClass> { ring });
                case PolylineClass polyline:
                    return Factory.CreateMultiLineString(polyline.Parts.Where(p => p.PointCount >= 2).Select(p => Factory.CreateLineString(Coordinates(p))).ToArray());
                case PathClass path: return path.PointCount >= 2 ? Factory.CreateLineString(Coordinates(path)) : Factory.CreateLineString();
                case ILine line: return line.IsEmpty ? Factory.CreateLineString() : Factory.CreateLineString(new[] { new Coordinate(line.FromPoint.X, line.FromPoint.Y), new Coordinate(line.ToPoint.X, line.ToPoint.Y) });
                case MultipointClass mp: return Factory.CreateMultiPointFromCoords(Coordinates(mp));
                case GeometryBagClass bag: return Factory.CreateGeometryCollection(bag.Items.Select(ToNts).ToArray());
                default: throw new System.NotSupportedException("ToNts " + geometry.GetType().Name);
            }
        }

        /// <summary>
        /// Whether a ring is exterior or a hole is decided only by size and containment in
        /// GroupRings, so ring direction is ignored on the way in; ArcObjects instead treats
        /// clockwise rings as exterior and counter-clockwise rings as holes.
        /// </summary>
        private static NtsGeometry PolygonToNts(List<RingClass> parts)
        {
            var polygons = GroupRings(parts).Select(g => Factory.CreatePolygon(g.Shell, g.Holes.Select(h => h.Ring).ToArray())).ToArray();
            if (polygons.Length == 0) return Factory.CreatePolygon();
            return polygons.Length == 1 ? (NtsGeometry)polygons[0] : Factory.CreateMultiPolygon(polygons);
        }

        internal sealed class RingGroup
        {
            public RingClass Part; public LinearRing Shell;
            public readonly List<(RingClass Part, LinearRing Ring)> Holes = new List<(RingClass, LinearRing)>();
        }

        /// <summary>
        /// The rings of a polygon grouped into exterior rings with their holes, by containment: largest rings first;
        /// a ring inside an earlier exterior ring (and not inside one of its holes) is a hole of it. Degenerate rings
        /// (fewer than three distinct vertices) are left out.
        /// </summary>
        internal static List<RingGroup> GroupRings(IEnumerable<RingClass> parts)
        {
            var rings = parts.Select(p => (Part: p, Ring: ToRing(p))).Where(r => r.Ring != null)
                .OrderByDescending(r => System.Math.Abs(NetTopologySuite.Algorithm.Area.OfRingSigned(r.Ring.CoordinateSequence))).ToList();
            var groups = new List<RingGroup>();
            foreach (var (part, ring) in rings)
            {
                Coordinate inside = InsidePoint(ring);
                var owner = groups.FirstOrDefault(g => NetTopologySuite.Algorithm.PointLocation.IsInRing(inside, g.Shell.Coordinates)
                    && !g.Holes.Any(h => NetTopologySuite.Algorithm.PointLocation.IsInRing(inside, h.Ring.Coordinates)));
                if (owner != null) owner.Holes.Add((part, ring));
                else groups.Add(new RingGroup { Part = part, Shell = ring });
            }
            return groups;
        }

        private static Coordinate InsidePoint(LinearRing ring)
        {
            try { var p = Factory.CreatePolygon(ring).InteriorPoint; if (!p.IsEmpty) return p.Coordinate; }
            catch (System.Exception) { }
            return ring.GetCoordinateN(0);
        }

        /// <summary>The stand-in type for a NetTopologySuite geometry (as WKB and overlay results are read back).</summary>
        internal static esriGeometryType TypeOf(NtsGeometry g)
        {
            switch (g)
            {
                case NetTopologySuite.Geometries.Point _: return esriGeometryType.esriGeometryPoint;
                case MultiPoint _: return esriGeometryType.esriGeometryMultipoint;
                case LineString _: case MultiLineString _: return esriGeometryType.esriGeometryPolyline;
                case Polygon _: case MultiPolygon _: return esriGeometryType.esriGeometryPolygon;
                default: return esriGeometryType.esriGeometryBag;
            }
        }

        private static IPoint Point(Coordinate c, ISpatialReference sr) => new PointClass { X = c.X, Y = c.Y, SpatialReference = sr };

        private static T PointsTo<T>(T part, IEnumerable<Coordinate> coordinates, ISpatialReference sr) where T : PathClass
        {
            part.SpatialReference = sr;
            foreach (var c in coordinates) part.Points.Add(Point(c, sr));
            return part;
        }

        /// <summary>
        /// The stand-in form of a NetTopologySuite geometry of the given dimension (0 point/multipoint, 1 polyline,
        /// 2 polygon); parts of other dimensions are dropped; rings come out exterior clockwise, holes counter-clockwise.
        /// </summary>
        public static IGeometry FromNts(NtsGeometry geometry, esriGeometryType type, ISpatialReference sr)
        {
            var parts = new List<NtsGeometry>();
            Flatten(geometry, parts);
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint:
                    var pt = parts.OfType<NetTopologySuite.Geometries.Point>().FirstOrDefault(p => !p.IsEmpty);
                    return pt == null ? new PointClass { SpatialReference = sr } : Point(pt.Coordinate, sr);
                case esriGeometryType.esriGeometryMultipoint:
                    var mp = new MultipointClass { SpatialReference = sr };
                    foreach (var p in parts.OfType<NetTopologySuite.Geometries.Point>().Where(p => !p.IsEmpty)) mp.Points.Add(Point(p.Coordinate, sr));
                    return mp;
                case esriGeometryType.esriGeometryBag:
                    var bag = new GeometryBagClass { SpatialReference = sr };
                    foreach (var g in parts.Where(g => !g.IsEmpty)) bag.Items.Add(FromNts(g, TypeOf(g), sr));
                    return bag;
                case esriGeometryType.esriGeometryPolyline:
                    var line = new PolylineClass { SpatialReference = sr };
                    foreach (var l in parts.OfType<LineString>().Where(l => !l.IsEmpty))
                        line.Parts.Add(PointsTo(new PathClass(), l.Coordinates, sr));
                    return line;
                default:
                    var polygon = new PolygonClass { SpatialReference = sr };
                    foreach (var p in parts.OfType<Polygon>().Where(p => !p.IsEmpty))
                    {
                        polygon.Parts.Add(PointsTo(new RingClass(), Oriented(p.Shell, clockwise: true), sr));
                        foreach (var hole in p.Holes) polygon.Parts.Add(PointsTo(new RingClass(), Oriented(hole, clockwise: false), sr));
                    }
                    return polygon;
            }
        }

        private static Coordinate[] Oriented(LineString ring, bool clockwise)
        {
            var c = ring.Coordinates;
            bool isCcw = NetTopologySuite.Algorithm.Orientation.IsCCW(c);
            return isCcw == clockwise ? c.Reverse().ToArray() : c;
        }

        private static void Flatten(NtsGeometry g, List<NtsGeometry> into)
        {
            if (g is GeometryCollection gc) { for (int i = 0; i < gc.NumGeometries; i++) Flatten(gc.GetGeometryN(i), into); }
            else into.Add(g);
        }
    }
}
