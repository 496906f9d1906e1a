// Stand-in for ArcObjects' ESRI.ArcGIS.Geometry interfaces and enums: the members this project calls, in the forms
// its calls need (indexed properties as get_X methods, optional COM arguments as overloads).
using System;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        /// <summary>
        /// Members take consecutive values from 0, which agree with ArcObjects only up to
        /// esriGeometryAny (7). There esriGeometryRing is 11, esriGeometryLine 13 and
        /// esriGeometryBag 17, and esriGeometryMultiPatch and the triangle and other types are
        /// missing here, so a value cast from an int or stored as a number means something else.
        /// </summary>
        esriGeometryNull, esriGeometryPoint, esriGeometryMultipoint, esriGeometryPolyline, esriGeometryPolygon,
        esriGeometryEnvelope, esriGeometryPath, esriGeometryAny, esriGeometryRing, esriGeometryLine,
        esriGeometryCircularArc, esriGeometryBezier3Curve, esriGeometryEllipticArc, esriGeometryBag
    }

    public enum esriGeometryDimension { esriGeometryNoDimension, esriGeometry0Dimension, esriGeometry1Dimension, esriGeometry2Dimension }

    public enum esriNonSimpleReasonEnum
    {
        esriNonSimpleOK, esriNonSimpleRingOrientation, esriNonSimpleSegmentOrientation, esriNonSimpleShortSegments,
        esriNonSimpleSelfIntersections, esriNonSimpleUnclosedRing, esriNonSimpleEmptyPart, esriNonSimpleMismatchedAttributes,
        esriNonSimpleDiscontinuousParts, esriNonSimpleEmptyZValues, esriNonSimpleDuplicateVertex
    }

    /// <summary>
    /// ArcObjects lists many more geographic systems in this enumeration. Only these three exist
    /// here, each with its factory code.
    /// </summary>
    public enum esriSRGeoCSType { esriSRGeoCS_Xian1980 = 4610, esriSRGeoCS_Beijing1954 = 4214, esriSRGeoCS_WGS1984 = 4326 }

    /// <summary>A COM indexed property read as <c>x.Name[i]</c>.</summary>
    public sealed class IndexedProperty<T>
    {
        private readonly Func<int, T> getter;
        public IndexedProperty(Func<int, T> getter) { this.getter = getter; }
        public T this[int index] => getter(index);
    }

    public interface ISpatialReference
    {
        int FactoryCode { get; }
        string Name { get; }
        void SetDomain(double xMin, double xMax, double yMin, double yMax);
    }

    public interface IGeographicCoordinateSystem : ISpatialReference { }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        IGeographicCoordinateSystem GeographicCoordinateSystem { get; }
        double FalseEasting { get; }
        double CentralMeridian { get; }
    }

    public interface ISpatialReferenceTolerance
    {
        double XYTolerance { get; set; }
        double ZTolerance { get; set; }
        double MTolerance { get; set; }
        void SetDefaultXYTolerance();
    }

    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
        void SetDefaultXYResolution();
    }

    public interface IControlPrecision2 { bool IsHighPrecision { get; set; } }

    public interface ISpatialReferenceFactory
    {
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int code);
        IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int code);
        ISpatialReference CreateSpatialReference(int code);
    }

    public interface ISpatialReferenceFactory2 : ISpatialReferenceFactory { }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        esriGeometryDimension Dimension { get; }
        bool IsEmpty { get; }
        ISpatialReference SpatialReference { get; set; }
        IEnvelope Envelope { get; }
        void Project(ISpatialReference newReferenceSystem);
        void SetEmpty();
    }

    public interface IGeometry2 : IGeometry { }

    public interface IZAware { bool ZAware { get; set; } }

    public interface IMAware { bool MAware { get; set; } }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        void PutCoords(double x, double y);
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; }
        double Height { get; }
    }

    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; set; }
        IPoint ToPoint { get; set; }
    }

    public interface ISegment : ICurve { }

    public interface ILine : ISegment { void PutCoords(IPoint from, IPoint to); }

    public interface IPolycurve : ICurve
    {
        void SplitAtPoint(IPoint splitPoint, bool projectOnto, bool createPart, out bool splitHappened, out int newPartIndex, out int newSegmentIndex);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int index);
        void AddPoint(IPoint point);
        void AddPoint(IPoint point, ref object before, ref object after);
        void AddPoint(IPoint point, object before, object after);
        void AddPointCollection(IPointCollection points);
        void SetPointCollection(IPointCollection points);
    }

    public interface ISegmentCollection
    {
        int SegmentCount { get; }
        ISegment get_Segment(int index);
        void AddSegment(ISegment segment, ref object before, ref object after);
        void ReplaceSegmentCollection(int index, int goingAway, ISegmentCollection newSegments);
        void SetRectangle(IEnvelope envelope);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int index);
        IndexedProperty<IGeometry> Geometry { get; }
        void AddGeometry(IGeometry geometry);
        void AddGeometry(IGeometry geometry, ref object before, ref object after);
        void AddGeometry(IGeometry geometry, object before, object after);
        void AddGeometries(int count, ref IGeometry newGeometries);
        void AddGeometryCollection(IGeometryCollection newGeometries);
    }

    public interface IEnumGeometry
    {
        IGeometry Next();
        void Reset();
        int Count { get; }
    }

    public interface IGeometryBag : IGeometry { }

    public interface GeometryBag : IGeometryBag, IGeometryCollection, IEnumGeometry { }

    public interface IPath : IPolycurve { }

    public interface IRing : IPath
    {
        bool IsExterior { get; }
        bool IsClosed { get; }
    }

    public interface Ring : IRing, IPointCollection, ISegmentCollection { }

    public interface IArea
    {
        double Area { get; }
        IPoint Centroid { get; }
        IPoint LabelPoint { get; }
    }

    public interface IPolyline : IPolycurve { }

    public interface IPolyline5 : IPolyline { void SimplifyNetwork(); }

    public interface IPolyline6 : IPolyline5 { void SimplifyNonPlanar(); }

    public interface IPolygon : IPolycurve
    {
        int ExteriorRingCount { get; }
        void SimplifyPreserveFromTo();
    }

    public interface IPolygon4 : IPolygon
    {
        IGeometryBag ExteriorRingBag { get; }
        IGeometryBag get_InteriorRingBag(IRing exteriorRing);
        IGeometryBag ConnectedComponentBag { get; }
    }

    public interface IConstructMultipoint { void ConstructDivideEqual(ICurve curve, int numPoints); }

    public interface ITopologicalOperator
    {
        bool IsKnownSimple { get; }
        bool IsSimple { get; }
        void Simplify();
        IGeometry Intersect(IGeometry other, esriGeometryDimension resultDimension);
        IGeometry Union(IGeometry other);
        IGeometry Difference(IGeometry other);
        IGeometry Buffer(double distance);
        IGeometry Boundary { get; }
        void Cut(IPolyline cutter, out IGeometry leftGeom, out IGeometry rightGeom);
        void ConstructUnion(IEnumGeometry geometries);
    }

    public interface ITopologicalOperator2 : ITopologicalOperator
    {
        new bool IsKnownSimple { get; set; }
    }

    public interface ITopologicalOperator3 : ITopologicalOperator2
    {
        bool get_IsSimpleEx(out esriNonSimpleReasonEnum reason);
    }

    public interface ITopologicalOperator4 : ITopologicalOperator3 { }

    public interface IRelationalOperator
    {
        bool Overlaps(IGeometry other);
        bool Touches(IGeometry other);
        bool Contains(IGeometry other);
        bool Within(IGeometry other);
        bool Disjoint(IGeometry other);
        bool Crosses(IGeometry other);
        bool Equals(IGeometry other);
    }

    public interface IGeometryFactory3
    {
        object CreateWkbVariantFromGeometry(IGeometry geometry);
        void CreateGeometryFromWkbVariant(object wkb, out IGeometry geometry, out int bytesRead);
    }

    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
        bool HasZ { get; }
        bool HasM { get; }
    }

    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
    }
}
