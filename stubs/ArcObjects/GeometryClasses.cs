// Stand-in for ArcObjects' geometry coclasses (PointClass, PolylineClass, PolygonClass, RingClass, ...): each holds its
// parts as mutable point lists, as ArcObjects does; measures, relations and overlay go to NetTopologySuite, Project to
// ProjNET (SpatialReferences.cs), Esri JSON to System.Text.Json, WKB to NetTopologySuite.IO.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.LinearReferencing;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using NetTopologySuite.Operation.Polygonize;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geometry
{
    public abstract class GeometryBase : IGeometry2, ITopologicalOperator4, IRelationalOperator, IClone, IZAware, IMAware
    {
        private ISpatialReference spatialReference;
        public abstract esriGeometryType GeometryType { get; }
        public abstract esriGeometryDimension Dimension { get; }
        public abstract bool IsEmpty { get; }
        /// <summary>Setting it relabels the geometry and its parts and points, without moving coordinates.</summary>
        public ISpatialReference SpatialReference
        {
            get => spatialReference;
            set { spatialReference = value; foreach (var c in Children) if (c != null) c.SpatialReference = value; }
        }
        public bool ZAware { get; set; }
        public bool MAware { get; set; }
        public bool IsKnownSimple { get; set; }
        public abstract void SetEmpty();
        public abstract IClone Clone();

        /// <summary>Parts, vertices or members that follow the geometry's spatial reference.</summary>
        internal virtual IEnumerable<IGeometry> Children => Enumerable.Empty<IGeometry>();

        /// <summary>Every vertex object once.</summary>
        internal IEnumerable<IPoint> Vertices()
        {
            if (this is IPoint self) { yield return self; yield break; }
            var seen = new HashSet<IPoint>(ReferenceEqualityComparer.Instance);
            foreach (var c in Children)
            {
                var points = c is GeometryBase g ? g.Vertices() : c is IPoint q ? new[] { q } : Enumerable.Empty<IPoint>();
                foreach (var v in points) if (seen.Add(v)) yield return v;
            }
        }

        internal static IPoint Copy(IPoint p, ISpatialReference sr) =>
            p == null ? null : p.IsEmpty ? new PointClass { SpatialReference = sr } : new PointClass { X = p.X, Y = p.Y, Z = p.Z, SpatialReference = sr };

        /// <summary>The coordinate grid of the spatial reference (0 when there is none).</summary>
        internal double Resolution => (SpatialReference as SpatialReferenceBase)?.Resolution ?? 0;

        /// <summary>The type that results of overlays on this geometry have (ArcObjects: polygon, polyline or multipoint).</summary>
        internal esriGeometryType ResultType(int dimension) =>
            dimension == 2 ? esriGeometryType.esriGeometryPolygon : dimension == 1 ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryMultipoint;

        internal static int Dim(esriGeometryDimension d) =>
            d == esriGeometryDimension.esriGeometry2Dimension ? 2 : d == esriGeometryDimension.esriGeometry1Dimension ? 1 : 0;

        /// <summary>The other geometry in this geometry's spatial reference (projected on a copy when the codes differ).</summary>
        internal IGeometry Same(IGeometry other)
        {
            if (other?.SpatialReference == null || SpatialReference == null || other.SpatialReference.FactoryCode == SpatialReference.FactoryCode) return other;
            var copy = (IGeometry)((IClone)other).Clone();
            copy.Project(SpatialReference);
            return copy;
        }

        private NtsGeometry Nts => NtsBridge.ToNts(this);
        private NtsGeometry NtsOf(IGeometry other) => NtsBridge.ToNts(Same(other));

        /// <summary>Overlay on the spatial reference's grid (as ArcObjects snaps to its resolution); exact without one.</summary>
        private NtsGeometry Overlay(NtsGeometry a, NtsGeometry b, SpatialFunction op)
        {
            if (Resolution > 0)
            {
                try { return OverlayNG.Overlay(a, b, op, new PrecisionModel(1 / Resolution)); }
                catch (Exception) { }
            }
            return OverlayNGRobust.Overlay(a, b, op);
        }

        private IGeometry Result(NtsGeometry g, int dimension) => NtsBridge.FromNts(g, ResultType(dimension), SpatialReference);

        public virtual IEnvelope Envelope
        {
            get
            {
                var e = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var p in Vertices().Where(p => !p.IsEmpty)) e.Expand(p.X, p.Y);
                return e;
            }
        }

        /// <summary>Converts the coordinates in place into the new system; a geometry without a spatial reference is left alone.</summary>
        public virtual void Project(ISpatialReference newReferenceSystem)
        {
            if (newReferenceSystem == null || SpatialReference == null) return;
            if (SpatialReference.FactoryCode != newReferenceSystem.FactoryCode)
            {
                var transform = ((SpatialReferenceBase)SpatialReference).TransformTo((SpatialReferenceBase)newReferenceSystem);
                lock (transform)
                {
                    foreach (var p in Vertices().Where(p => !p.IsEmpty).ToList())
                    {
                        var (x, y) = transform.Transform(p.X, p.Y);
                        p.X = x; p.Y = y;
                    }
                }
                IsKnownSimple = false;
            }
            SpatialReference = newReferenceSystem;
        }

        internal virtual esriNonSimpleReasonEnum NonSimpleReason() => esriNonSimpleReasonEnum.esriNonSimpleOK;
        public virtual bool IsSimple => NonSimpleReason() == esriNonSimpleReasonEnum.esriNonSimpleOK;
        public virtual bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason) { reason = NonSimpleReason(); return reason == esriNonSimpleReasonEnum.esriNonSimpleOK; }
        public virtual void Simplify() { IsKnownSimple = true; }

        /// <summary>Replaces the content of this geometry with that of another of the same kind.</summary>
        internal virtual void Assign(IGeometry source) => throw new NotSupportedException("Assign " + GetType().Name);

        /// <summary>Only the part of the asked dimension; an empty geometry of that dimension when there is none.</summary>
        public virtual IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension)
        {
            int want = Dim(resultDimension);
            NtsGeometry a = Nts, b = NtsOf(other);
            // Two areas asked for a lower dimension: where their boundaries meet (shared edges, crossing points).
            if (want < 2 && a.Dimension == NetTopologySuite.Geometries.Dimension.Surface && b.Dimension == NetTopologySuite.Geometries.Dimension.Surface)
            {
                a = a.Boundary; b = b.Boundary;
            }
            var result = a.IsEmpty || b.IsEmpty ? NtsBridge.Factory.CreateGeometryCollection() : Overlay(a, b, SpatialFunction.Intersection);
            return Result(result, want);
        }

        public virtual IGeometry Union(IGeometry other) => Result(Overlay(Nts, NtsOf(other), SpatialFunction.Union), Dim(Dimension));
        public virtual IGeometry Difference(IGeometry other) => Result(Overlay(Nts, NtsOf(other), SpatialFunction.Difference), Dim(Dimension));
        public virtual IGeometry Buffer(double distance) => Result(Nts.Buffer(distance), 2);

        public virtual IGeometry Boundary => NtsBridge.FromNts(Nts.Boundary, Dim(Dimension) == 2 ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryMultipoint, SpatialReference);

        /// <summary>Splits the geometry by the line into the pieces left and right of it; throws when it does not split.</summary>
        public virtual void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom)
        {
            NtsGeometry g = Nts, c = NtsOf(cutter);
            var pieces = new List<NtsGeometry>();
            if (Dim(Dimension) == 2)
            {
                var polygonizer = new Polygonizer();
                polygonizer.Add(g.Boundary.Union(c));
                pieces.AddRange(polygonizer.GetPolygons().Where(p => g.Contains(p.InteriorPoint)));
            }
            else if (Dim(Dimension) == 1)
            {
                for (int i = 0; i < g.NumGeometries; i++)
                {
                    var line = (LineString)g.GetGeometryN(i);
                    var index = new LengthIndexedLine(line);
                    var at = line.Intersection(c).Coordinates.Select(x => index.Project(x)).Concat(new[] { 0, line.Length }).Distinct().OrderBy(x => x).ToList();
                    for (int k = 1; k < at.Count; k++) if (at[k] - at[k - 1] > 0) pieces.Add(index.ExtractLine(at[k - 1], at[k]));
                }
            }
            if (pieces.Count < 2) throw new InvalidOperationException("Cut: the cutter does not split the geometry.");
            var left = new List<NtsGeometry>(); var right = new List<NtsGeometry>();
            foreach (var piece in pieces)
            {
                var probe = piece is LineString l ? new LengthIndexedLine(l).ExtractPoint(l.Length / 2) : piece.InteriorPoint.Coordinate;
                (SideOf(c, probe) > 0 ? left : right).Add(piece);
            }
            leftGeom = Result(NtsBridge.Factory.BuildGeometry(left), Dim(Dimension));
            rightGeom = Result(NtsBridge.Factory.BuildGeometry(right), Dim(Dimension));
        }

        /// <summary>1 when the point lies left of the nearest segment of the line, -1 when right.</summary>
        private static int SideOf(NtsGeometry line, Coordinate p)
        {
            double best = double.MaxValue; int side = 0;
            for (int i = 0; i < line.NumGeometries; i++)
            {
                var c = line.GetGeometryN(i).Coordinates;
                for (int k = 1; k < c.Length; k++)
                {
                    double d = DistanceComputer.PointToSegment(p, c[k - 1], c[k]);
                    if (d < best) { best = d; side = (int)Orientation.Index(c[k - 1], c[k], p); }
                }
            }
            return side;
        }

        /// <summary>Fills this geometry with the union of the enumerated geometries (empty when there are none).</summary>
        public virtual void ConstructUnion(IEnumGeometry geometries)
        {
            var list = new List<NtsGeometry>();
            geometries.Reset();
            for (IGeometry g = geometries.Next(); g != null; g = geometries.Next())
            {
                if (SpatialReference == null) SpatialReference = g.SpatialReference;
                list.Add(NtsOf(g));
            }
            var union = list.Count == 0 ? NtsBridge.Factory.CreateGeometryCollection() : NetTopologySuite.Operation.Union.UnaryUnionOp.Union(list);
            Assign(NtsBridge.FromNts(union, GeometryType, SpatialReference));
            IsKnownSimple = false;
        }

        /// <summary>
        /// These tests compare coordinates exactly through NetTopologySuite. ArcObjects evaluates
        /// relations within the spatial reference's XY tolerance, so shapes that meet only within
        /// tolerance can test as disjoint here and as touching there.
        /// </summary>
        public virtual bool Overlaps(IGeometry other) => Nts.Overlaps(NtsOf(other));
        public virtual bool Touches(IGeometry other) => Nts.Touches(NtsOf(other));
        public virtual bool Contains(IGeometry other) => Nts.Contains(NtsOf(other));
        public virtual bool Within(IGeometry other) => Nts.Within(NtsOf(other));
        public virtual bool Disjoint(IGeometry other) => Nts.Disjoint(NtsOf(other));
        public virtual bool Crosses(IGeometry other) => Nts.Crosses(NtsOf(other));
        public virtual bool Equals(IGeometry other)
        {
            NtsGeometry a = Nts, b = NtsOf(other);
            return a.IsEmpty || b.IsEmpty ? a.IsEmpty && b.IsEmpty : a.EqualsTopologically(b);
        }

        /// <summary>Removes consecutive vertices closer than the resolution (exact repeats without a spatial reference).</summary>
        internal static void DropRepeats(List<IPoint> points, double resolution)
        {
            for (int i = points.Count - 1; i > 0; i--)
                if (Distance(points[i], points[i - 1]) <= resolution) points.RemoveAt(i == points.Count - 1 ? i - 1 : i);
        }

        internal static double Distance(IPoint a, IPoint b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        /// <summary>Shoelace area of a vertex list, counter-clockwise positive.</summary>
        internal static double SignedArea(IList<IPoint> p)
        {
            double sum = 0;
            for (int i = 0; i < p.Count; i++) { var a = p[i]; var b = p[(i + 1) % p.Count]; sum += a.X * b.Y - b.X * a.Y; }
            return sum / 2;
        }

        internal static IEnumerable<IPoint> RectanglePoints(IEnvelope e, ISpatialReference sr) => new[]
        {
            (e.XMin, e.YMin), (e.XMin, e.YMax), (e.XMax, e.YMax), (e.XMax, e.YMin), (e.XMin, e.YMin)
        }.Select(c => (IPoint)new PointClass { X = c.Item1, Y = c.Item2, SpatialReference = sr });
    }

    public class PointClass : GeometryBase, IPoint
    {
        private bool empty = true;
        private double x, y, z;
        /// <summary>
        /// An empty point here still reports its stored X and Y: 0 for a new point, or the old
        /// values after SetEmpty. In ArcObjects an empty point's coordinates read as NaN, so only
        /// IsEmpty tells emptiness here.
        /// </summary>
        public double X { get => x; set { x = value; empty = false; } }
        public double Y { get => y; set { y = value; empty = false; } }
        public double Z { get => z; set => z = value; }
        public void PutCoords(double px, double py) { X = px; Y = py; }
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        public override bool IsEmpty => empty;
        public override void SetEmpty() { empty = true; }
        public override IClone Clone() => new PointClass { x = x, y = y, z = z, empty = empty, SpatialReference = SpatialReference };
        internal override void Assign(IGeometry source) { var p = (IPoint)source; x = p.X; y = p.Y; empty = p.IsEmpty; }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope
    {
        private bool empty = true;
        private double xMin, yMin, xMax, yMax;
        /// <summary>
        /// An empty envelope likewise keeps reporting its stored bounds: 0, or the old bounds after
        /// SetEmpty. Width and Height follow those bounds, whereas ArcObjects reads NaN for the
        /// bounds of an empty envelope.
        /// </summary>
        public double XMin { get => xMin; set { xMin = value; empty = false; } }
        public double YMin { get => yMin; set { yMin = value; empty = false; } }
        public double XMax { get => xMax; set { xMax = value; empty = false; } }
        public double YMax { get => yMax; set { yMax = value; empty = false; } }
        public double Width => XMax - XMin;
        public double Height => YMax - YMin;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryEnvelope;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;
        public override bool IsEmpty => empty;
        public override void SetEmpty() { empty = true; }
        public override IEnvelope Envelope => (IEnvelope)Clone();
        public override IClone Clone() => new EnvelopeClass { xMin = xMin, yMin = yMin, xMax = xMax, yMax = yMax, empty = empty, SpatialReference = SpatialReference };

        internal void Expand(double px, double py)
        {
            if (empty) { xMin = xMax = px; yMin = yMax = py; empty = false; return; }
            xMin = Math.Min(xMin, px); xMax = Math.Max(xMax, px); yMin = Math.Min(yMin, py); yMax = Math.Max(yMax, py);
        }

        /// <summary>The envelope of the projected corners and edge midpoints.</summary>
        public override void Project(ISpatialReference newReferenceSystem)
        {
            if (empty || newReferenceSystem == null || SpatialReference == null) return;
            var outline = new PolylineClass { SpatialReference = SpatialReference };
            double mx = (xMin + xMax) / 2, my = (yMin + yMax) / 2;
            foreach (var (px, py) in new[] { (xMin, yMin), (xMin, my), (xMin, yMax), (mx, yMax), (xMax, yMax), (xMax, my), (xMax, yMin), (mx, yMin) })
                outline.AddPoint(new PointClass { X = px, Y = py });
            outline.Project(newReferenceSystem);
            empty = true;
            foreach (var p in outline.Vertices()) Expand(p.X, p.Y);
            SpatialReference = newReferenceSystem;
        }
    }

    /// <summary>A geometry of one list of vertices: the base of paths (and so rings) and of multipoints.</summary>
    public abstract class PointListBase : GeometryBase, IPointCollection
    {
        internal readonly List<IPoint> Points = new List<IPoint>();
        public override bool IsEmpty => Points.Count == 0;
        public override void SetEmpty() { Points.Clear(); }
        internal override IEnumerable<IGeometry> Children => Points;
        public override IClone Clone()
        {
            var c = (PointListBase)Activator.CreateInstance(GetType());
            c.SpatialReference = SpatialReference;
            c.Points.AddRange(Points.Select(p => (IPoint)((IClone)p).Clone()));
            return c;
        }
        public int PointCount => Points.Count;
        public IPoint get_Point(int index) => Points[index];
        // Vertices are stored as copies, as ArcObjects stores coordinates: a caller may reuse its point object.
        public void AddPoint(IPoint point) { Points.Add(Copy(point, SpatialReference)); IsKnownSimple = false; }
        /// <summary>
        /// before and after are ignored, so the point always goes to the end of the list.
        /// ArcObjects inserts it before or after the vertex index given in one of them.
        /// </summary>
        public void AddPoint(IPoint point, ref object before, ref object after) { AddPoint(point); }
        public void AddPoint(IPoint point, object before, object after) { AddPoint(point); }
        public void AddPointCollection(IPointCollection points) { for (int i = 0; i < points.PointCount; i++) AddPoint(points.get_Point(i)); }
        public void SetPointCollection(IPointCollection points) { Points.Clear(); AddPointCollection(points); }
    }

    /// <summary>A path of vertices; the base of rings and of the parts of polylines.</summary>
    public class PathClass : PointListBase, IPath, ISegmentCollection
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPath;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public virtual double Length
        {
            get { double sum = 0; for (int i = 1; i < Points.Count; i++) sum += Distance(Points[i - 1], Points[i]); return sum; }
        }
        public IPoint FromPoint { get => Points.Count == 0 ? null : Points[0]; set { var p = Copy(value, SpatialReference); if (Points.Count == 0) Points.Add(p); else Points[0] = p; } }
        public IPoint ToPoint { get => Points.Count == 0 ? null : Points[Points.Count - 1]; set { var p = Copy(value, SpatialReference); if (Points.Count < 2) Points.Add(p); else Points[Points.Count - 1] = p; } }
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex)
        {
            var line = new PolylineClass { SpatialReference = SpatialReference };
            line.Parts.Add(this);
            line.SplitAtPoint(splitPoint, projectOnto, false, out splitHappened, out newPartIndex, out newSegmentIndex);
        }
        public int SegmentCount => Math.Max(0, Points.Count - 1);
        /// <summary>
        /// Each call builds a new line from copies of the two vertices, so editing the returned
        /// segment leaves the path unchanged. In ArcObjects the returned segment is the one the
        /// path holds.
        /// </summary>
        public ISegment get_Segment(int index) { var l = new LineClass { SpatialReference = SpatialReference }; l.PutCoords(Points[index], Points[index + 1]); return l; }
        /// <summary>
        /// Only the segment's end points are kept, so a curve segment becomes a straight line. When
        /// the path already has vertices, the segment's FromPoint is not added at all. ArcObjects
        /// keeps the segment itself, curves included.
        /// </summary>
        public void AddSegment(ISegment segment, ref object before, ref object after)
        {
            if (Points.Count == 0) AddPoint(segment.FromPoint);
            AddPoint(segment.ToPoint);
        }
        // Segments here are all straight lines; only curves are replaced by the callers.
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments) => throw new NotSupportedException("ReplaceSegmentCollection");
        public void SetRectangle(IEnvelope envelope) { Points.Clear(); Points.AddRange(RectanglePoints(envelope, SpatialReference)); }
    }

    public class RingClass : PathClass, Ring, IArea
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryRing;
        /// <summary>Clockwise rings are exterior, as in ArcObjects.</summary>
        public bool IsExterior => Area > 0;
        public bool IsClosed => Points.Count > 2 && Points[0].X == Points[Points.Count - 1].X && Points[0].Y == Points[Points.Count - 1].Y;
        public override double Length => base.Length + (Points.Count > 2 && !IsClosed ? Distance(Points[0], Points[Points.Count - 1]) : 0);
        /// <summary>Clockwise positive, as in ArcObjects.</summary>
        public double Area => -SignedArea(Points);
        public IPoint Centroid => NtsBridge.FromNts(NtsBridge.ToNts(this).Centroid, esriGeometryType.esriGeometryPoint, SpatialReference) as IPoint;
        public IPoint LabelPoint => NtsBridge.FromNts(NtsBridge.ToNts(this).InteriorPoint, esriGeometryType.esriGeometryPoint, SpatialReference) as IPoint;
    }

    public class LineClass : GeometryBase, ILine
    {
        private IPoint from, to;
        public IPoint FromPoint { get => from; set => from = Copy(value, SpatialReference); }
        public IPoint ToPoint { get => to; set => to = Copy(value, SpatialReference); }
        public void PutCoords(IPoint fromPoint, IPoint toPoint) { FromPoint = fromPoint; ToPoint = toPoint; }
        public double Length => IsEmpty ? 0 : Distance(from, to);
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryLine;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public override bool IsEmpty => from == null || to == null;
        public override void SetEmpty() { from = to = null; }
        internal override IEnumerable<IGeometry> Children => new[] { from, to };
        public override IClone Clone() => new LineClass { SpatialReference = SpatialReference, FromPoint = from, ToPoint = to };
    }

    /// <summary>Common part of polylines and polygons: a list of parts (paths or rings).</summary>
    public abstract class MultiPartBase<TPart> : GeometryBase, IPolycurve, IPointCollection, IGeometryCollection, ISegmentCollection
        where TPart : PathClass, new()
    {
        internal readonly List<TPart> Parts = new List<TPart>();
        public override bool IsEmpty => Parts.All(p => p.IsEmpty);
        public override void SetEmpty() { Parts.Clear(); }
        internal override IEnumerable<IGeometry> Children => Parts;
        public override IClone Clone()
        {
            var c = (MultiPartBase<TPart>)Activator.CreateInstance(GetType());
            c.SpatialReference = SpatialReference;
            foreach (var p in Parts) c.Parts.Add((TPart)p.Clone());
            return c;
        }
        internal override void Assign(IGeometry source) { Parts.Clear(); Parts.AddRange(((MultiPartBase<TPart>)source).Parts); }
        public virtual double Length => Parts.Sum(p => p.Length);
        public IPoint FromPoint { get => Parts.Count == 0 ? null : Parts[0].FromPoint; set => (Parts.Count == 0 ? LastPart() : Parts[0]).FromPoint = value; }
        public IPoint ToPoint { get => Parts.Count == 0 ? null : Parts[Parts.Count - 1].ToPoint; set => LastPart().ToPoint = value; }

        /// <summary>
        /// Inserts a vertex where the point lies on the line (within the XY tolerance); with createPart the part is
        /// split there into two parts. splitHappened tells whether anything was changed.
        /// </summary>
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex)
        {
            splitHappened = false; newPartIndex = newSegmentIndex = -1;
            double tolerance = (SpatialReference as ISpatialReferenceTolerance)?.XYTolerance ?? 1e-9;
            var p = new Coordinate(splitPoint.X, splitPoint.Y);
            int bestPart = -1, bestSeg = -1; double best = double.MaxValue;
            for (int k = 0; k < Parts.Count; k++)
                for (int i = 1; i < Parts[k].Points.Count; i++)
                {
                    double d = DistanceComputer.PointToSegment(p, Coord(Parts[k].Points[i - 1]), Coord(Parts[k].Points[i]));
                    if (d < best) { best = d; bestPart = k; bestSeg = i - 1; }
                }
            if (bestPart < 0 || best > tolerance) return;
            var points = Parts[bestPart].Points;
            var segment = new LineSegment(Coord(points[bestSeg]), Coord(points[bestSeg + 1]));
            var at = projectOnto ? segment.ClosestPoint(p) : p;
            int index;
            if (at.Distance(segment.P0) <= tolerance) index = bestSeg;
            else if (at.Distance(segment.P1) <= tolerance) index = bestSeg + 1;
            else
            {
                index = bestSeg + 1;
                points.Insert(index, new PointClass { X = at.X, Y = at.Y, SpatialReference = SpatialReference });
                splitHappened = true;
            }
            newPartIndex = bestPart; newSegmentIndex = index;
            if (!createPart || index == 0 || index == points.Count - 1) return;
            var tail = new TPart { SpatialReference = SpatialReference };
            tail.Points.AddRange(points.Skip(index).Select(q => (IPoint)((IClone)q).Clone()));
            points.RemoveRange(index + 1, points.Count - index - 1);
            Parts.Insert(bestPart + 1, tail);
            splitHappened = true; newPartIndex = bestPart + 1; newSegmentIndex = 0;
        }

        private static Coordinate Coord(IPoint p) => new Coordinate(p.X, p.Y);

        public int PointCount => Parts.Sum(p => p.PointCount);
        public IPoint get_Point(int index)
        {
            foreach (var p in Parts) { if (index < p.PointCount) return p.get_Point(index); index -= p.PointCount; }
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        private TPart LastPart() { if (Parts.Count == 0) Parts.Add(new TPart { SpatialReference = SpatialReference }); return Parts[Parts.Count - 1]; }
        public void AddPoint(IPoint point) { LastPart().AddPoint(point); IsKnownSimple = false; }
        public void AddPoint(IPoint point, ref object before, ref object after) { AddPoint(point); }
        public void AddPoint(IPoint point, object before, object after) { AddPoint(point); }
        public void AddPointCollection(IPointCollection points) { LastPart().AddPointCollection(points); IsKnownSimple = false; }
        public void SetPointCollection(IPointCollection points) { Parts.Clear(); AddPointCollection(points); }

        public int GeometryCount => Parts.Count;
        public IGeometry get_Geometry(int index) => Parts[index];
        public IndexedProperty<IGeometry> Geometry => new IndexedProperty<IGeometry>(get_Geometry);
        public void AddGeometry(IGeometry geometry) { Parts.Add(ToPart(geometry)); IsKnownSimple = false; }
        /// <summary>
        /// before and after are ignored here, so the part is always appended. ArcObjects inserts it
        /// before or after the part index given.
        /// </summary>
        public void AddGeometry(IGeometry geometry, ref object before, ref object after) { AddGeometry(geometry); }
        public void AddGeometry(IGeometry geometry, object before, object after) { AddGeometry(geometry); }
        /// <summary>
        /// count is ignored and only the one geometry passed is added. In ArcObjects, newGeometries
        /// is the first of count geometries, and all of them are added.
        /// </summary>
        public void AddGeometries(int count, ref IGeometry newGeometries) { AddGeometry(newGeometries); }
        public void AddGeometryCollection(IGeometryCollection newGeometries) { for (int i = 0; i < newGeometries.GeometryCount; i++) AddGeometry(newGeometries.get_Geometry(i)); }
        protected virtual TPart ToPart(IGeometry geometry)
        {
            if (geometry is TPart part) { part.SpatialReference = SpatialReference ?? part.SpatialReference; return part; }
            var result = new TPart { SpatialReference = SpatialReference };
            if (geometry is IPointCollection pc) result.AddPointCollection(pc);
            return result;
        }

        public int SegmentCount => Parts.Sum(p => p.SegmentCount);
        public ISegment get_Segment(int index)
        {
            foreach (var p in Parts) { if (index < p.SegmentCount) return p.get_Segment(index); index -= p.SegmentCount; }
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        public void AddSegment(ISegment segment, ref object before, ref object after) { LastPart().AddSegment(segment, ref before, ref after); }
        /// <summary>
        /// Always throws, for polylines and polygons alike. ArcObjects replaces the goingAway
        /// segments starting at index with the segments of newSegments.
        /// </summary>
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments) => throw new NotSupportedException("ReplaceSegmentCollection");
        public void SetRectangle(IEnvelope envelope) { Parts.Clear(); LastPart().SetRectangle(envelope); }
    }

    public class PolylineClass : MultiPartBase<PathClass>, IPolyline6
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolyline;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;

        internal override esriNonSimpleReasonEnum NonSimpleReason()
        {
            if (Parts.Any(p => p.PointCount < 2)) return esriNonSimpleReasonEnum.esriNonSimpleEmptyPart;
            if (Parts.Any(p => Enumerable.Range(1, p.PointCount - 1).Any(i => Distance(p.Points[i - 1], p.Points[i]) <= Resolution)))
                return esriNonSimpleReasonEnum.esriNonSimpleShortSegments;
            return esriNonSimpleReasonEnum.esriNonSimpleOK;
        }

        /// <summary>Drops repeated vertices and parts left without a segment.</summary>
        public override void Simplify()
        {
            foreach (var p in Parts) DropRepeats(p.Points, Resolution);
            Parts.RemoveAll(p => p.PointCount < 2);
            IsKnownSimple = true;
        }
        public void SimplifyNetwork() { Simplify(); }
        public void SimplifyNonPlanar() { Simplify(); }
    }

    public class PolygonClass : MultiPartBase<RingClass>, IPolygon4, IArea
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolygon;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;

        internal override esriNonSimpleReasonEnum NonSimpleReason()
        {
            if (Parts.Any(p => p.PointCount == 0)) return esriNonSimpleReasonEnum.esriNonSimpleEmptyPart;
            if (Parts.Any(p => !p.IsClosed)) return esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing;
            if (Parts.Any(p => Enumerable.Range(1, p.PointCount - 1).Any(i => Distance(p.Points[i - 1], p.Points[i]) <= Resolution)))
                return esriNonSimpleReasonEnum.esriNonSimpleShortSegments;
            var groups = NtsBridge.GroupRings(Parts);
            if (groups.Sum(g => 1 + g.Holes.Count) != Parts.Count || !NtsBridge.ToNts(this).IsValid)
                return esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections;
            if (groups.Any(g => g.Part.Area < 0 || g.Holes.Any(h => h.Part.Area > 0)))
                return esriNonSimpleReasonEnum.esriNonSimpleRingOrientation;
            return esriNonSimpleReasonEnum.esriNonSimpleOK;
        }

        /// <summary>
        /// In place: drops repeated vertices, closes rings, resolves self-intersections and overlapping rings, and
        /// orients rings the ArcObjects way (exterior clockwise, holes counter-clockwise).
        /// </summary>
        public override void Simplify()
        {
            foreach (var p in Parts) DropRepeats(p.Points, Resolution);
            var nts = NtsBridge.ToNts(this);
            if (!nts.IsValid) nts = GeometryFixer.Fix(nts);
            Assign(NtsBridge.FromNts(nts, esriGeometryType.esriGeometryPolygon, SpatialReference));
            IsKnownSimple = true;
        }
        public void SimplifyPreserveFromTo() { Simplify(); }

        public int ExteriorRingCount => NtsBridge.GroupRings(Parts).Count;

        /// <summary>The polygon's own exterior ring objects.</summary>
        public IGeometryBag ExteriorRingBag => Bag(NtsBridge.GroupRings(Parts).Select(g => (IGeometry)g.Part));

        /// <summary>The holes of the given exterior ring (an empty bag when it has none).</summary>
        public IGeometryBag get_InteriorRingBag(IRing exteriorRing)
        {
            var groups = NtsBridge.GroupRings(Parts);
            var group = groups.FirstOrDefault(g => ReferenceEquals(g.Part, exteriorRing))
                ?? groups.FirstOrDefault(g => exteriorRing is RingClass r && r.Points.Count == g.Part.Points.Count
                    && r.Points.Zip(g.Part.Points, (a, b) => a.X == b.X && a.Y == b.Y).All(same => same));
            return Bag(group == null ? Enumerable.Empty<IGeometry>() : group.Holes.Select(h => (IGeometry)h.Part));
        }

        /// <summary>One polygon per exterior ring, with its holes.</summary>
        public IGeometryBag ConnectedComponentBag => Bag(NtsBridge.GroupRings(Parts).Select(g =>
        {
            var polygon = new PolygonClass { SpatialReference = SpatialReference };
            polygon.Parts.Add((RingClass)g.Part.Clone());
            polygon.Parts.AddRange(g.Holes.Select(h => (RingClass)h.Part.Clone()));
            return (IGeometry)polygon;
        }));

        private GeometryBagClass Bag(IEnumerable<IGeometry> items)
        {
            var bag = new GeometryBagClass { SpatialReference = SpatialReference };
            bag.Items.AddRange(items);
            return bag;
        }

        /// <summary>Sum of the ring areas, clockwise positive (so positive for a simplified polygon).</summary>
        public double Area => Parts.Sum(p => p.Area);
        public IPoint Centroid => NtsBridge.FromNts(NtsBridge.ToNts(this).Centroid, esriGeometryType.esriGeometryPoint, SpatialReference) as IPoint;
        public IPoint LabelPoint => NtsBridge.FromNts(NtsBridge.ToNts(this).InteriorPoint, esriGeometryType.esriGeometryPoint, SpatialReference) as IPoint;
    }

    public class MultipointClass : PointListBase, IConstructMultipoint
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryMultipoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        internal override void Assign(IGeometry source) { Points.Clear(); Points.AddRange(((MultipointClass)source).Points); }
        internal override esriNonSimpleReasonEnum NonSimpleReason() =>
            Points.Select(p => (p.X, p.Y)).Distinct().Count() < Points.Count ? esriNonSimpleReasonEnum.esriNonSimpleDuplicateVertex : esriNonSimpleReasonEnum.esriNonSimpleOK;
        public override void Simplify()
        {
            var seen = new HashSet<(double, double)>();
            Points.RemoveAll(p => !seen.Add((p.X, p.Y)));
            IsKnownSimple = true;
        }
        // Only curve segments are divided by the callers, and the stand-in has none.
        public void ConstructDivideEqual(ICurve curve, int numPoints) => throw new NotSupportedException("ConstructDivideEqual");
    }

    public class GeometryBagClass : GeometryBase, GeometryBag
    {
        internal readonly List<IGeometry> Items = new List<IGeometry>();
        private int cursor;
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryBag;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometryNoDimension;
        public override bool IsEmpty => Items.Count == 0;
        public override void SetEmpty() { Items.Clear(); }
        public override IClone Clone() { var c = new GeometryBagClass { SpatialReference = SpatialReference }; c.Items.AddRange(Items.Select(g => (IGeometry)((IClone)g).Clone())); return c; }
        internal override IEnumerable<IGeometry> Children => Items;
        public int GeometryCount => Items.Count;
        public IGeometry get_Geometry(int index) => Items[index];
        public IndexedProperty<IGeometry> Geometry => new IndexedProperty<IGeometry>(get_Geometry);
        public void AddGeometry(IGeometry geometry) { Items.Add(geometry); }
        public void AddGeometry(IGeometry geometry, ref object before, ref object after) { Items.Add(geometry); }
        public void AddGeometry(IGeometry geometry, object before, object after) { Items.Add(geometry); }
        /// <summary>
        /// As in the polyline and polygon version, count is ignored and only the single geometry
        /// passed is added to the bag.
        /// </summary>
        public void AddGeometries(int count, ref IGeometry newGeometries) { Items.Add(newGeometries); }
        public void AddGeometryCollection(IGeometryCollection newGeometries) { for (int i = 0; i < newGeometries.GeometryCount; i++) Items.Add(newGeometries.get_Geometry(i)); }
        public IGeometry Next() => cursor < Items.Count ? Items[cursor++] : null;
        public void Reset() { cursor = 0; }
        public int Count => Items.Count;
    }

    /// <summary>WKB (little-endian, 2D) through NetTopologySuite.IO.</summary>
    public class GeometryEnvironmentClass : IGeometryFactory3
    {
        public object CreateWkbVariantFromGeometry(IGeometry geometry) =>
            new NetTopologySuite.IO.WKBWriter(NetTopologySuite.IO.ByteOrder.LittleEndian, false).Write(NtsBridge.ToNts(geometry));

        public void CreateGeometryFromWkbVariant(object wkb, out IGeometry geometry, out int bytesRead)
        {
            var bytes = (byte[])wkb;
            var nts = new NetTopologySuite.IO.WKBReader().Read(bytes);
            geometry = NtsBridge.FromNts(nts, NtsBridge.TypeOf(nts), null);
            bytesRead = bytes.Length;
        }
    }

    /// <summary>Esri JSON geometries: points (x, y), multipoints (points), polylines (paths), polygons (rings),
    /// envelopes (xmin...), with spatialReference.wkid.</summary>
    public class JSONConverterGeometryClass
    {
        public IGeometry ReadGeometry(IJSONReader reader, esriGeometryType type, bool hasZ, bool hasM)
        {
            using (var doc = JsonDocument.Parse(reader.Text))
            {
                var root = doc.RootElement;
                GeometryBase geometry;
                if (root.TryGetProperty("rings", out var rings)) geometry = ReadParts(new PolygonClass(), rings);
                else if (root.TryGetProperty("paths", out var paths)) geometry = ReadParts(new PolylineClass(), paths);
                else if (root.TryGetProperty("points", out var points))
                {
                    var mp = new MultipointClass();
                    foreach (var p in points.EnumerateArray()) mp.Points.Add(ReadPoint(p));
                    geometry = mp;
                }
                else if (root.TryGetProperty("xmin", out var xmin))
                {
                    var e = new EnvelopeClass();
                    if (xmin.ValueKind == JsonValueKind.Number)
                    {
                        e.XMin = xmin.GetDouble(); e.YMin = root.GetProperty("ymin").GetDouble();
                        e.XMax = root.GetProperty("xmax").GetDouble(); e.YMax = root.GetProperty("ymax").GetDouble();
                    }
                    geometry = e;
                }
                else if (root.TryGetProperty("x", out var x))
                {
                    var p = new PointClass();
                    if (x.ValueKind == JsonValueKind.Number && root.GetProperty("y").ValueKind == JsonValueKind.Number)
                        p.PutCoords(x.GetDouble(), root.GetProperty("y").GetDouble());
                    geometry = p;
                }
                else return null;
                if (root.TryGetProperty("spatialReference", out var sr) && sr.ValueKind == JsonValueKind.Object
                    && (sr.TryGetProperty("latestWkid", out var wkid) || sr.TryGetProperty("wkid", out wkid)) && wkid.ValueKind == JsonValueKind.Number)
                    geometry.SpatialReference = new SpatialReferenceEnvironmentClass().CreateSpatialReference(wkid.GetInt32());
                return geometry;
            }
        }

        private static T ReadParts<T, TPart>(T geometry, JsonElement parts) where T : MultiPartBase<TPart> where TPart : PathClass, new()
        {
            foreach (var part in parts.EnumerateArray())
            {
                var p = new TPart();
                foreach (var c in part.EnumerateArray()) p.Points.Add(ReadPoint(c));
                geometry.Parts.Add(p);
            }
            return geometry;
        }
        private static PolygonClass ReadParts(PolygonClass g, JsonElement e) => ReadParts<PolygonClass, RingClass>(g, e);
        private static PolylineClass ReadParts(PolylineClass g, JsonElement e) => ReadParts<PolylineClass, PathClass>(g, e);

        private static IPoint ReadPoint(JsonElement c)
        {
            var p = new PointClass { X = c[0].GetDouble(), Y = c[1].GetDouble() };
            if (c.GetArrayLength() > 2 && c[2].ValueKind == JsonValueKind.Number) p.Z = c[2].GetDouble();
            return p;
        }

        /// <summary>Writes the geometry's Esri JSON, with its spatialReference when it has one.</summary>
        public void WriteGeometry(IJSONWriter writer, string objectName, IGeometry geometry, bool writeAsJsonObject)
        {
            // Only X and Y are written for every vertex. Z values that ReadGeometry stored on
            // points are therefore lost on output, where ArcObjects writes a z member for Z-aware
            // geometries.
            var json = new StringBuilder("{");
            switch (geometry)
            {
                case IPoint p:
                    json.Append(p.IsEmpty ? "\"x\":null,\"y\":null" : "\"x\":" + Number(p.X) + ",\"y\":" + Number(p.Y));
                    break;
                case IEnvelope e:
                    json.Append(e.IsEmpty ? "\"xmin\":null" : $"\"xmin\":{Number(e.XMin)},\"ymin\":{Number(e.YMin)},\"xmax\":{Number(e.XMax)},\"ymax\":{Number(e.YMax)}");
                    break;
                case PolygonClass polygon: json.Append("\"rings\":").Append(Parts(polygon.Parts)); break;
                case PolylineClass polyline: json.Append("\"paths\":").Append(Parts(polyline.Parts)); break;
                case MultipointClass multipoint: json.Append("\"points\":").Append(Points(multipoint.Points)); break;
                default: throw new NotSupportedException("WriteGeometry " + geometry?.GetType().Name);
            }
            if (geometry.SpatialReference != null) json.Append(",\"spatialReference\":{\"wkid\":").Append(geometry.SpatialReference.FactoryCode).Append('}');
            writer.WriteRaw(json.Append('}').ToString());
        }

        private static string Number(double v) => v.ToString("R", CultureInfo.InvariantCulture);
        private static string Points(IEnumerable<IPoint> points) => "[" + string.Join(",", points.Select(p => "[" + Number(p.X) + "," + Number(p.Y) + "]")) + "]";
        private static string Parts<TPart>(IEnumerable<TPart> parts) where TPart : PathClass => "[" + string.Join(",", parts.Select(p => Points(p.Points))) + "]";
    }
}
