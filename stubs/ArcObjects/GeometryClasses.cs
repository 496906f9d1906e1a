// Stand-in for ArcObjects' geometry coclasses (PointClass, PolylineClass, PolygonClass, RingClass, ...): each holds its
// parts as mutable point lists, as ArcObjects does; measures, relations and overlay go to NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public abstract class GeometryBase : IGeometry2, ITopologicalOperator4, IRelationalOperator, IClone, IZAware, IMAware
    {
        public abstract esriGeometryType GeometryType { get; }
        public abstract esriGeometryDimension Dimension { get; }
        public abstract bool IsEmpty { get; }
        public ISpatialReference SpatialReference { get; set; }
        public bool ZAware { get; set; }
        public bool MAware { get; set; }
        public bool IsKnownSimple { get; set; }
        public abstract void SetEmpty();
        public abstract IClone Clone();

        public virtual IEnvelope Envelope => throw new NotSupportedException("Envelope");
        public virtual void Project(ISpatialReference newReferenceSystem) => throw new NotSupportedException("Project");
        public virtual bool IsSimple => throw new NotSupportedException("IsSimple");
        public virtual bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason) => throw new NotSupportedException("IsSimpleEx");
        public virtual void Simplify() => throw new NotSupportedException("Simplify");
        public virtual IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension) => throw new NotSupportedException("Intersect");
        public virtual IGeometry Union(IGeometry other) => throw new NotSupportedException("Union");
        public virtual IGeometry Difference(IGeometry other) => throw new NotSupportedException("Difference");
        public virtual IGeometry Buffer(double distance) => throw new NotSupportedException("Buffer");
        public virtual IGeometry Boundary => throw new NotSupportedException("Boundary");
        public virtual void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom) => throw new NotSupportedException("Cut");
        public virtual void ConstructUnion(IEnumGeometry geometries) => throw new NotSupportedException("ConstructUnion");
        public virtual bool Overlaps(IGeometry other) => throw new NotSupportedException("Overlaps");
        public virtual bool Touches(IGeometry other) => throw new NotSupportedException("Touches");
        public virtual bool Contains(IGeometry other) => throw new NotSupportedException("Contains");
        public virtual bool Within(IGeometry other) => throw new NotSupportedException("Within");
        public virtual bool Disjoint(IGeometry other) => throw new NotSupportedException("Disjoint");
        public virtual bool Crosses(IGeometry other) => throw new NotSupportedException("Crosses");
        public virtual bool Equals(IGeometry other) => throw new NotSupportedException("Equals");
    }

    public class PointClass : GeometryBase, IPoint
    {
        private bool empty = true;
        private double x, y, z;
        public double X { get => x; set { x = value; empty = false; } }
        public double Y { get => y; set { y = value; empty = false; } }
        public double Z { get => z; set => z = value; }
        public void PutCoords(double px, double py) { X = px; Y = py; }
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        public override bool IsEmpty => empty;
        public override void SetEmpty() { empty = true; }
        public override IClone Clone() => new PointClass { x = x, y = y, z = z, empty = empty, SpatialReference = SpatialReference };
    }

    public class EnvelopeClass : GeometryBase, IEnvelope
    {
        private bool empty = true;
        private double xMin, yMin, xMax, yMax;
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
    }

    /// <summary>A path of vertices; the base of rings and of the parts of polylines.</summary>
    public class PathClass : GeometryBase, IPath, IPointCollection, ISegmentCollection
    {
        internal readonly List<IPoint> Points = new List<IPoint>();
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPath;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public override bool IsEmpty => Points.Count == 0;
        public override void SetEmpty() { Points.Clear(); }
        public override IClone Clone() { var c = (PathClass)Activator.CreateInstance(GetType()); CopyPointsTo(c); return c; }
        protected void CopyPointsTo(PathClass target)
        {
            target.SpatialReference = SpatialReference;
            target.Points.AddRange(Points.Select(p => (IPoint)((IClone)p).Clone()));
        }
        public virtual double Length => throw new NotSupportedException("Length");
        public IPoint FromPoint { get => Points.Count == 0 ? null : Points[0]; set { if (Points.Count == 0) Points.Add(value); else Points[0] = value; } }
        public IPoint ToPoint { get => Points.Count == 0 ? null : Points[Points.Count - 1]; set { if (Points.Count < 2) Points.Add(value); else Points[Points.Count - 1] = value; } }
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex) => throw new NotSupportedException("SplitAtPoint");
        public int PointCount => Points.Count;
        public IPoint get_Point(int index) => Points[index];
        public void AddPoint(IPoint point) { Points.Add(point); }
        public void AddPoint(IPoint point, ref object before, ref object after) { Points.Add(point); }
        public void AddPoint(IPoint point, object before, object after) { Points.Add(point); }
        public void AddPointCollection(IPointCollection points) { for (int i = 0; i < points.PointCount; i++) Points.Add(points.get_Point(i)); }
        public void SetPointCollection(IPointCollection points) { Points.Clear(); AddPointCollection(points); }
        public int SegmentCount => Math.Max(0, Points.Count - 1);
        public ISegment get_Segment(int index) { var l = new LineClass { SpatialReference = SpatialReference }; l.PutCoords(Points[index], Points[index + 1]); return l; }
        public void AddSegment(ISegment segment, ref object before, ref object after)
        {
            if (Points.Count == 0) Points.Add(segment.FromPoint);
            Points.Add(segment.ToPoint);
        }
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments) => throw new NotSupportedException("ReplaceSegmentCollection");
        public void SetRectangle(IEnvelope envelope) => throw new NotSupportedException("SetRectangle");
    }

    public class RingClass : PathClass, Ring
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryRing;
        public bool IsExterior => throw new NotSupportedException("IsExterior");
        public bool IsClosed => Points.Count > 2 && Points[0].X == Points[Points.Count - 1].X && Points[0].Y == Points[Points.Count - 1].Y;
    }

    public class LineClass : GeometryBase, ILine
    {
        public IPoint FromPoint { get; set; }
        public IPoint ToPoint { get; set; }
        public void PutCoords(IPoint from, IPoint to) { FromPoint = from; ToPoint = to; }
        public double Length => FromPoint == null || ToPoint == null ? 0 : Math.Sqrt(Math.Pow(ToPoint.X - FromPoint.X, 2) + Math.Pow(ToPoint.Y - FromPoint.Y, 2));
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryLine;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public override bool IsEmpty => FromPoint == null || ToPoint == null;
        public override void SetEmpty() { FromPoint = ToPoint = null; }
        public override IClone Clone() => new LineClass { FromPoint = FromPoint, ToPoint = ToPoint, SpatialReference = SpatialReference };
    }

    /// <summary>Common part of polylines and polygons: a list of parts (paths or rings).</summary>
    public abstract class MultiPartBase<TPart> : GeometryBase, IPolycurve, IPointCollection, IGeometryCollection, ISegmentCollection
        where TPart : PathClass, new()
    {
        internal readonly List<TPart> Parts = new List<TPart>();
        public override bool IsEmpty => Parts.All(p => p.IsEmpty);
        public override void SetEmpty() { Parts.Clear(); }
        public override IClone Clone()
        {
            var c = (MultiPartBase<TPart>)Activator.CreateInstance(GetType());
            c.SpatialReference = SpatialReference;
            foreach (var p in Parts) c.Parts.Add((TPart)p.Clone());
            return c;
        }
        public virtual double Length => throw new NotSupportedException("Length");
        public IPoint FromPoint { get => Parts.Count == 0 ? null : Parts[0].FromPoint; set { if (Parts.Count == 0) Parts.Add(new TPart()); Parts[0].FromPoint = value; } }
        public IPoint ToPoint { get => Parts.Count == 0 ? null : Parts[Parts.Count - 1].ToPoint; set { if (Parts.Count == 0) Parts.Add(new TPart()); Parts[Parts.Count - 1].ToPoint = value; } }
        public void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex) => throw new NotSupportedException("SplitAtPoint");

        public int PointCount => Parts.Sum(p => p.PointCount);
        public IPoint get_Point(int index)
        {
            foreach (var p in Parts) { if (index < p.PointCount) return p.get_Point(index); index -= p.PointCount; }
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        private TPart LastPart() { if (Parts.Count == 0) Parts.Add(new TPart { SpatialReference = SpatialReference }); return Parts[Parts.Count - 1]; }
        public void AddPoint(IPoint point) { LastPart().AddPoint(point); }
        public void AddPoint(IPoint point, ref object before, ref object after) { LastPart().AddPoint(point); }
        public void AddPoint(IPoint point, object before, object after) { LastPart().AddPoint(point); }
        public void AddPointCollection(IPointCollection points) { LastPart().AddPointCollection(points); }
        public void SetPointCollection(IPointCollection points) { Parts.Clear(); LastPart().AddPointCollection(points); }

        public int GeometryCount => Parts.Count;
        public IGeometry get_Geometry(int index) => Parts[index];
        public IndexedProperty<IGeometry> Geometry => new IndexedProperty<IGeometry>(get_Geometry);
        public void AddGeometry(IGeometry geometry) { Parts.Add(ToPart(geometry)); }
        public void AddGeometry(IGeometry geometry, ref object before, ref object after) { AddGeometry(geometry); }
        public void AddGeometry(IGeometry geometry, object before, object after) { AddGeometry(geometry); }
        public void AddGeometries(int count, ref IGeometry newGeometries) { AddGeometry(newGeometries); }
        public void AddGeometryCollection(IGeometryCollection newGeometries) { for (int i = 0; i < newGeometries.GeometryCount; i++) AddGeometry(newGeometries.get_Geometry(i)); }
        protected virtual TPart ToPart(IGeometry geometry)
        {
            if (geometry is TPart part) return part;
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
        public void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments) => throw new NotSupportedException("ReplaceSegmentCollection");
        public virtual void SetRectangle(IEnvelope envelope) => throw new NotSupportedException("SetRectangle");
    }

    public class PolylineClass : MultiPartBase<PathClass>, IPolyline6
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolyline;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry1Dimension;
        public void SimplifyNetwork() => throw new NotSupportedException("SimplifyNetwork");
        public void SimplifyNonPlanar() => throw new NotSupportedException("SimplifyNonPlanar");
    }

    public class PolygonClass : MultiPartBase<RingClass>, IPolygon4, IArea
    {
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryPolygon;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry2Dimension;
        public int ExteriorRingCount => throw new NotSupportedException("ExteriorRingCount");
        public void SimplifyPreserveFromTo() { Simplify(); }
        public IGeometryBag ExteriorRingBag => throw new NotSupportedException("ExteriorRingBag");
        public IGeometryBag get_InteriorRingBag(IRing exteriorRing) => throw new NotSupportedException("InteriorRingBag");
        public IGeometryBag ConnectedComponentBag => throw new NotSupportedException("ConnectedComponentBag");
        public double Area => throw new NotSupportedException("Area");
        public IPoint Centroid => throw new NotSupportedException("Centroid");
        public IPoint LabelPoint => throw new NotSupportedException("LabelPoint");
    }

    public class MultipointClass : GeometryBase, IPointCollection, IConstructMultipoint
    {
        internal readonly List<IPoint> Points = new List<IPoint>();
        public override esriGeometryType GeometryType => esriGeometryType.esriGeometryMultipoint;
        public override esriGeometryDimension Dimension => esriGeometryDimension.esriGeometry0Dimension;
        public override bool IsEmpty => Points.Count == 0;
        public override void SetEmpty() { Points.Clear(); }
        public override IClone Clone() { var c = new MultipointClass { SpatialReference = SpatialReference }; c.Points.AddRange(Points); return c; }
        public int PointCount => Points.Count;
        public IPoint get_Point(int index) => Points[index];
        public void AddPoint(IPoint point) { Points.Add(point); }
        public void AddPoint(IPoint point, ref object before, ref object after) { Points.Add(point); }
        public void AddPoint(IPoint point, object before, object after) { Points.Add(point); }
        public void AddPointCollection(IPointCollection points) { for (int i = 0; i < points.PointCount; i++) Points.Add(points.get_Point(i)); }
        public void SetPointCollection(IPointCollection points) { Points.Clear(); AddPointCollection(points); }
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
        public override IClone Clone() { var c = new GeometryBagClass { SpatialReference = SpatialReference }; c.Items.AddRange(Items); return c; }
        public int GeometryCount => Items.Count;
        public IGeometry get_Geometry(int index) => Items[index];
        public IndexedProperty<IGeometry> Geometry => new IndexedProperty<IGeometry>(get_Geometry);
        public void AddGeometry(IGeometry geometry) { Items.Add(geometry); }
        public void AddGeometry(IGeometry geometry, ref object before, ref object after) { Items.Add(geometry); }
        public void AddGeometry(IGeometry geometry, object before, object after) { Items.Add(geometry); }
        public void AddGeometries(int count, ref IGeometry newGeometries) { Items.Add(newGeometries); }
        public void AddGeometryCollection(IGeometryCollection newGeometries) { for (int i = 0; i < newGeometries.GeometryCount; i++) Items.Add(newGeometries.get_Geometry(i)); }
        public IGeometry Next() => cursor < Items.Count ? Items[cursor++] : null;
        public void Reset() { cursor = 0; }
        public int Count => Items.Count;
    }

    public class GeometryEnvironmentClass : IGeometryFactory3
    {
        public object CreateWkbVariantFromGeometry(IGeometry geometry) => throw new NotSupportedException("CreateWkbVariantFromGeometry");
        public void CreateGeometryFromWkbVariant(object wkb, out IGeometry geometry, out int bytesRead) => throw new NotSupportedException("CreateGeometryFromWkbVariant");
    }

    public class JSONConverterGeometryClass
    {
        public IGeometry ReadGeometry(IJSONReader reader, esriGeometryType type, bool hasZ, bool hasM) => throw new NotSupportedException("ReadGeometry");
        public void WriteGeometry(IJSONWriter writer, string objectName, IGeometry geometry, bool writeAsJsonObject) => throw new NotSupportedException("WriteGeometry");
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory2
    {
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int code) => throw new NotSupportedException("CreateProjectedCoordinateSystem");
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int code) => throw new NotSupportedException("CreateGeographicCoordinateSystem");
        public ISpatialReference CreateSpatialReference(int code) => throw new NotSupportedException("CreateSpatialReference");
    }
}
