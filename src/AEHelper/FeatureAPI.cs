/*
 * Static ArcObjects helpers for geometry and features. They turn polygons into ring polylines, run
 * intersect, difference, union and cut, and test relations such as overlap, touch, containment and
 * adjacency. They also copy, merge and split features and fetch features from layers through
 * IIdentify. Most helpers call Simplify on their inputs first, which changes the caller's geometry
 * in place; several also overwrite an input's spatial reference without projecting it. The
 * identify-based helpers pass each returned row through InterSect to filter or reshape it. Several
 * helpers write to the geodatabase with CreateFeature and Store.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// Holds no fields, so every member works only on its arguments and on the features or layers
    /// they reach.
    /// </summary>
    public static class FeatureAPI
    {
        /// <summary>
        /// 线转多段线
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public static List<IGeometry> FeatureToLine(IFeature pFeature)
        {
            // A null feature or a null shape yields this empty list rather than null.
            List<IGeometry> lineList = new List<IGeometry>();
            try
            {
                if (pFeature != null && pFeature.Shape != null)
                {
                    // ShapeCopy is passed, so the Simplify inside PolygonToLine changes a copy and
                    // not the feature's stored shape.
                    IGeometry pGeomatry = pFeature.ShapeCopy;
                    // A shape that is not a polygon fails PolygonToLine's type check, so the list
                    // comes back empty.
                    lineList = FeatureAPI.PolygonToLine(pGeomatry);
                }
                return lineList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将面转换为多段线
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static List<IGeometry> PolygonToLine(IGeometry pGeometry)
        {
            // Result order: each exterior ring's polyline, followed by the polylines of that
            // ring's own holes. Example: two islands, the first with one lake, give [island1,
            // lake, island2].
            List<IGeometry> lineList = new List<IGeometry>();
            try
            {
                if (pGeometry != null && pGeometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    ITopologicalOperator pTop = pGeometry as ITopologicalOperator;
                    if (pTop == null) return lineList;
                    // Simplify mutates the passed geometry. It normalises the rings so that
                    // ExteriorRingBag and get_InteriorRingBag group the holes under the exterior
                    // ring that encloses them.
                    pTop.Simplify();
                    // The cast is to the GeometryBag class. If it yields null, the method returns
                    // the empty list.
                    GeometryBag pEx = (pTop as IPolygon4).ExteriorRingBag as GeometryBag;
                    if (pEx == null) return lineList;
                    IGeometryCollection pExGemColl = pEx as IGeometryCollection;
                    IGeometryCollection pNewGeometCol = new PolygonClass();
                    for (int i = 0; i < pExGemColl.GeometryCount; i++)
                    {
                        IGeometry pExGemTemp = pExGemColl.get_Geometry(i);
                        // Each ring becomes one multipart polyline through PolygonToPolyline, with
                        // one path per ring edge.
                        lineList.Add(PolygonToPolyline(pExGemTemp));
                        // Asks the polygon for the holes that belong to this exterior ring only,
                        // so every hole appears once, directly after its owner.
                        IGeometryBag pIntBagTemp = (pTop as IPolygon4).get_InteriorRingBag(pExGemTemp as IRing);
                        if (pIntBagTemp == null) continue;
                        IGeometryCollection pIntGeomColl = pIntBagTemp as IGeometryCollection;
                        if (pIntGeomColl == null) continue;
                        for (int j = 0; j < pIntGeomColl.GeometryCount; j++)
                        {
                            IGeometry pIntGeomTemp = pIntGeomColl.get_Geometry(j);
                            lineList.Add(PolygonToPolyline(pIntGeomTemp));
                        }
                    }
                }
                return lineList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 将RING转换为多段线
        /// </summary>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        private static IGeometry PolygonToPolyline(IGeometry pGeo)
        {
            try
            {
                // Null input, or input that is not a Ring, yields null rather than an empty
                // polyline.
                if (pGeo == null) return null;
                Ring pGeo2 = pGeo as Ring;
                if (pGeo2 == null) return null;
                IPointCollection pPointColl = pGeo2;
                IGeometryCollection pPolycurve = new PolylineClass();
                // Pairs consecutive vertices, so a ring stored with N points (the closing point
                // repeated) gives N−1 paths. Example: a square stored as 5 points yields 4
                // single-segment paths.
                for (int i = 1; i < pPointColl.PointCount; i++)
                {
                    // Only the vertices are read, so any curved segment between two vertices
                    // becomes a straight chord.
                    ILine pLine = new LineClass() { SpatialReference = pGeo.SpatialReference };
                    pLine.PutCoords(pPointColl.get_Point(i - 1), pPointColl.get_Point(i));
                    ISegment pSegmentTemp = pLine as ISegment;
                    // Each segment goes into its own new path. The resulting polyline is therefore
                    // disjoint parts rather than one continuous path.
                    ISegmentCollection pSegmentCollection = new PathClass();
                    // Type.Missing for the before/after arguments appends at the end, which keeps
                    // the paths in ring order.
                    object miss = Type.Missing;
                    pSegmentCollection.AddSegment(pSegmentTemp, ref miss, ref miss);
                    pPolycurve.AddGeometry(pSegmentCollection as IGeometry, ref miss, ref miss);
                }
                return pPolycurve as IGeometry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 相交
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry InterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry pIntersectGeo = null;
                // Either input null gives null. The method also returns null when pGeo1 does not
                // support ITopologicalOperator.
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator pGeoTop1 = pGeo1 as ITopologicalOperator;
                if (pGeoTop1 != null)
                {
                    // Both inputs are simplified in place, so the caller's geometries change.
                    pGeoTop1.Simplify();
                    // Copies pGeo1's spatial reference onto pGeo2 without projecting. The
                    // coordinates must therefore already be in the same system.
                    pGeo2.SpatialReference = pGeo1.SpatialReference;
                    ITopologicalOperator pGeoToptemp2 = pGeo2 as ITopologicalOperator;
                    pGeoToptemp2.Simplify();
                    // The output dimension is the lowest one involved. If either input is a point,
                    // the result is points (0-D); otherwise, if either is a polyline, the result
                    // is lines (1-D). Example: polygon ∩ polyline returns only the line pieces
                    // inside the polygon.
                    if (pGeo1.GeometryType == esriGeometryType.esriGeometryPoint || pGeo2.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        pIntersectGeo = pGeoTop1.Intersect(pGeo2, esriGeometryDimension.esriGeometry0Dimension);
                    }
                    else if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolyline || pGeo2.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        pIntersectGeo = pGeoTop1.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    }
                    else
                    {
                        // Reached only when neither input is a point or a polyline. For two
                        // polygons this asks for a 2-D result, so polygons that only share an edge
                        // or a corner produce an empty geometry.
                        pIntersectGeo = pGeoTop1.Intersect(pGeo2, pGeo2.Dimension);
                    }
                    if (pIntersectGeo != null)
                    {
                        // The result is simplified too, so callers can test IsEmpty and read the
                        // area directly.
                        ITopologicalOperator pResultTop = pIntersectGeo as ITopologicalOperator;
                        pResultTop.Simplify();
                    }
                    return pIntersectGeo;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 求差
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry Difference(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry pIntersectGeo = null;
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator pGeoTop1 = pGeo1 as ITopologicalOperator;
                if (pGeoTop1 != null)
                {
                    // Only pGeo1 is simplified; pGeo2 is passed to Difference as it stands.
                    pGeoTop1.Simplify();                    
                    // The result is the part of pGeo1 lying outside pGeo2, in pGeo1's dimension.
                    pIntersectGeo = pGeoTop1.Difference(pGeo2);
                    ITopologicalOperator pGeoToptemp2 = pIntersectGeo as ITopologicalOperator;
                    pGeoToptemp2.Simplify();
                    return pIntersectGeo;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 根据线切割指定几何
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static List<IGeometry> CutGeometry(IGeometry pGeo1, IPolyline pGeo2)
        {
            var pList = new List<IGeometry>();
            try
            {
                // Null inputs give an empty list, not null.
                if (pGeo1 == null || pGeo2 == null) return pList;
                ITopologicalOperator pGeoTop1 = pGeo1 as ITopologicalOperator;
                if (pGeoTop1 != null)
                {
                    pGeoTop1.Simplify();
                    IGeometry pLeftGeometry, pRightGeometry;
                    // Cut splits pGeo1 along the polyline into the pieces left and right of the
                    // line's direction. pGeo1 itself is simplified first, in place.
                    pGeoTop1.Cut(pGeo2, out pLeftGeometry, out pRightGeometry);
                    // Only non-empty halves are kept, so the list holds zero, one or two
                    // geometries, left before right.
                    if (pLeftGeometry != null && !pLeftGeometry.IsEmpty)
                        pList.Add(pLeftGeometry);
                    if (pRightGeometry != null && !pRightGeometry.IsEmpty)
                        pList.Add(pRightGeometry);
                }
                return pList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 空间对象是否存在重叠关系（包括重叠和边界接触）
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsOverlaps(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Only the factory codes are compared. When they differ, pGeo2 itself is reprojected
            // into pGeo1's system, changing the caller's geometry.
            if (pGeo1.SpatialReference.FactoryCode != pGeo2.SpatialReference.FactoryCode)
            {
                pGeo2.Project(pGeo1.SpatialReference);
            }
            ITopologicalOperator pTopo1 = pGeo1 as ITopologicalOperator;
            // Simplify runs only when the geometry is not already known to be simple, which avoids
            // repeated work on clean input.
            if (pTopo1 != null && !pTopo1.IsKnownSimple)
            {
                pTopo1.Simplify();
            }
            ITopologicalOperator pTopo2 = pGeo2 as ITopologicalOperator;
            if (pTopo2 != null && !pTopo2.IsKnownSimple)
            {
                pTopo2.Simplify();
            }
            IRelationalOperator pRelOpt1 = pGeo1 as IRelationalOperator;
            if (pRelOpt1 != null)
            {
                // Overlaps holds only when same-dimension interiors share area and neither
                // geometry contains the other. A polygon lying wholly inside another therefore
                // returns false here.
                bool reloverlaps = pRelOpt1.Overlaps(pGeo2);
                if (!reloverlaps)
                {
                    pRelOpt1 = pGeo1 as IRelationalOperator;
                    // Falls back to Touches, which is true when only the boundaries meet. The
                    // method thus reports either partial overlap or boundary contact.
                    reloverlaps = pRelOpt1.Touches(pGeo2);
                }
                return reloverlaps;
            }
            // Returned when pGeo1 does not expose IRelationalOperator.
            return false;

        }

        /// <summary>
        /// 空间对象是否重叠，不包含边界接触
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsInterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Follows InterSect's dimension rules, and InterSect simplifies both inputs and copies
            // pGeo1's spatial reference onto pGeo2. For two polygons only a shared area counts, so
            // neighbours that merely share an edge return false.
            IGeometry pIntersectGeo = InterSect(pGeo1, pGeo2);
            if (pIntersectGeo == null || pIntersectGeo.IsEmpty)
                return false;
            // A 2-D result must also expose IArea to count as an intersection.
            if (pIntersectGeo.Dimension == esriGeometryDimension.esriGeometry2Dimension)
            {
                IArea pArea = pIntersectGeo as IArea;
                if (pArea == null) return false;
            }
            return true;
        }
        /// <summary>
        /// 是否接边
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsAdjacent(IGeometry pGeo1, IGeometry pGeo2)
        {
            bool result = false;
            IRelationalOperator pRelOpt1 = pGeo1 as IRelationalOperator;
            // Touches is true only when boundaries meet and interiors do not, so overlapping
            // polygons are never adjacent here.
            result = pRelOpt1.Touches(pGeo2);
            if (result)
            {
                // Touching is then narrowed to contact along a line. Both inputs are simplified
                // and their 1-D intersection must be non-empty. Example: squares sharing a side
                // stay adjacent; squares meeting at one corner touch, but their 1-D intersection
                // is empty, so the result is false.
                ITopologicalOperator pTopo1 = pGeo1 as ITopologicalOperator;
                if (pTopo1 != null)
                {
                    pTopo1.Simplify();
                    ITopologicalOperator pTopo2 = pGeo2 as ITopologicalOperator;
                    pTopo2.Simplify();
                    IGeometry pInterGeo = pTopo1.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    if (pInterGeo == null)
                    {
                        result = false;
                    }
                    else if (pInterGeo.IsEmpty)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 点与面的相交
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        public static int IsInterSect(IPoint pPoint, IGeometry pGeo)
        {

            // Returns the index of the first vertex that coincides with pPoint, counted within its
            // part, or −1 when none does.
            int index = -1;
            // An empty point or an empty geometry gives −1 at once.
            if (pPoint.IsEmpty || pGeo.IsEmpty) return index;

            // pGeo must be a geometry collection such as a multipart polyline or polygon. Any
            // other geometry skips the scan and returns −1.
            IGeometryCollection pTempColl2 = pGeo as IGeometryCollection;
            if (pTempColl2 != null)
            {
                // Parts are scanned in order and the search stops at the first hit. The part index
                // is not returned. Example: a match at vertex 2 of part 1 returns 2, the same
                // value as vertex 2 of part 0.
                for (int i = 0; i < pTempColl2.GeometryCount; i++)
                {
                    IPointCollection pPointCol = pTempColl2.get_Geometry(i) as IPointCollection;
                    for (int j = 0; j < pPointCol.PointCount; j++)
                    {
                        IPoint pPtTemp = pPointCol.get_Point(j);
                        ITopologicalOperator pTempoSource = pPtTemp as ITopologicalOperator;
                        if (pTempoSource != null)
                        {
                            // Each vertex is tested with a 0-D Intersect against the point; a null
                            // or empty result means no coincidence.
                            if (pTempoSource.Intersect(pPoint, pPoint.Dimension) == null
                                || pTempoSource.Intersect(pPoint, pPoint.Dimension).IsEmpty == true)
                            {
                                continue;
                            }
                            index = j;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        break;
                    }
                }
            }


            return index;

        }

        /// <summary>
        /// 获取相交的面积
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static double GetInterArea(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Uses InterSect, which simplifies both inputs and copies pGeo1's spatial reference
            // onto pGeo2.
            IGeometry pInterGeo = InterSect(pGeo1, pGeo2);
            if (pInterGeo == null || pInterGeo.IsEmpty)
                return 0;
            IArea pArea = pInterGeo as IArea;
            // Results without IArea, or with an area below 1 in the squared units of the spatial
            // reference, count as 0. Example: 0.4 returns 0 and 12.5 returns 12.5.
            if (pArea == null || pArea.Area < 1) return 0;
            return pArea.Area;
        }

        /// <summary>
        /// 几何外观是否包含
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsContains(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
                // Each input is simplified only when not already known simple, in place.
                if (pTopo != null && !pTopo.IsKnownSimple)
                {
                    pTopo.Simplify();
                }
                ITopologicalOperator pTopo2 = pGeo2 as ITopologicalOperator;
                // Copies pGeo1's spatial reference onto pGeo2 without reprojecting, so pGeo2's
                // coordinates must already match.
                pGeo2.SpatialReference = pGeo1.SpatialReference;
                if (pTopo2 != null && !pTopo2.IsKnownSimple)
                {
                    pTopo2.Simplify();
                }
                IRelationalOperator pRela = pGeo1 as IRelationalOperator;
                if (pRela != null)
                {
                    // Contains is true when every part of pGeo2 lies within pGeo1. A pGeo1 without
                    // IRelationalOperator returns false.
                    return pRela.Contains(pGeo2);
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取相交线的长度
        /// </summary>
        /// <param name="iPolygon1"></param>
        /// <param name="iPolygon2"></param>
        /// <returns></returns>
        public static double LengthOfSide(IGeometry iPolygon1, IGeometry iPolygon2)
        {
            IPolyline iPolyline;
            ITopologicalOperator topologicalOperator = iPolygon1 as ITopologicalOperator;
            // The 1-D intersection of two polygons is the boundary they share. Example: two unit
            // squares sharing a full side give 1. Neither input is simplified first.
            iPolyline = topologicalOperator.Intersect(iPolygon2, esriGeometryDimension.esriGeometry1Dimension) as IPolyline;
            return iPolyline.Length;
        }

        /// <summary>
        /// 深复制要素
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IFeature FeatureCopy(IFeature source, List<string> ignoreFields = null)
        {
            try
            {
                // The buffer is created in the source's own feature class, so every field name
                // matches. Nothing is inserted or stored here; the buffer is returned through an
                // IFeature cast.
                IFeatureClass pClass = source.Class as IFeatureClass;
                IFeatureBuffer pFtBuffer = pClass.CreateFeatureBuffer();
                // Copies the attributes, shape included, through the private overload; names in
                // ignoreFields are left at the buffer's defaults.
                FeatureCopy(source, pFtBuffer, ignoreFields);
                return pFtBuffer as IFeature;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 要素复制
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        private static void FeatureCopy(IFeature source, IFeatureBuffer target, List<string> ignoreFields = null)
        {
            // Walks the target's fields. Non-editable fields, such as the object ID, are skipped.
            // ignoreFields is matched by exact, case-sensitive name.
            for (int i = 0; i < target.Fields.FieldCount; i++)
            {
                IField pField = target.Fields.get_Field(i);
                if (!pField.Editable || ignoreFields != null && ignoreFields.Contains(pField.Name))
                {
                    continue;
                }
                // Looks up each target field by name in the source. A missing field keeps the
                // target's default value.
                int j = source.Fields.FindField(pField.Name);
                if (j > -1)
                {
                    try
                    {
                        // A failing assignment for one field is swallowed, so the remaining fields
                        // are still copied.
                        target.set_Value(i, source.get_Value(j));
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 合并图斑
        /// </summary>
        /// <param name="features"></param>
        /// <returns></returns>
        public static IFeature MergeFeature(List<IFeature> features)
        {
            try
            {
                // A null or empty list returns null.
                if (features == null || features.Count == 0)
                    return null;
                // A single feature is returned as it is, not copied, so the caller gets the
                // original object.
                if (features.Count == 1)
                    return features[0];
                IFeature m_First = features[0];
                // The result takes its attributes from the first feature and is an unsaved buffer
                // from FeatureCopy.
                IFeature m_fNew = FeatureCopy(m_First);
                // The union starts from the first feature's Shape rather than ShapeCopy, so
                // Simplify acts on the features' own geometry objects.
                ITopologicalOperator2 pTopoLast = m_First.Shape as ITopologicalOperator2;
                foreach (IFeature pFeature in features)
                {
                    // Compares by reference, so only the first list entry is skipped. Another
                    // entry holding the same feature is unioned again, which leaves the shape
                    // unchanged.
                    if (pFeature == m_First)
                        continue;
                    ITopologicalOperator pTopoTemp = pFeature.Shape as ITopologicalOperator;
                    pTopoTemp.Simplify();
                    pTopoLast.Simplify();
                    // Each Union returns a new geometry that becomes the running total. Example:
                    // [A, B, C] gives (A∪B)∪C.
                    pTopoLast = pTopoLast.Union(pFeature.Shape) as ITopologicalOperator2;
                }
                if (!pTopoLast.IsSimple)
                {
                    pTopoLast.Simplify();
                }
                // Only the new buffer receives the merged shape. The input features are neither
                // stored nor deleted here.
                m_fNew.Shape = pTopoLast as IGeometry;
                return m_fNew;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 合并几何
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static IGeometry MergeGeometry(List<IGeometry> pGeometry)
        {
            try
            {
                if (pGeometry == null || pGeometry.Count == 0)
                    return null;
                // A single geometry is returned as the same instance, not a copy.
                if (pGeometry.Count == 1)
                    return pGeometry[0];
                IGeometry m_First = pGeometry[0];
                // The first geometry is the accumulator's starting point, and the first Simplify
                // in the loop mutates it in place.
                ITopologicalOperator2 pTopoLast = m_First as ITopologicalOperator2;
                foreach (IGeometry pFeature in pGeometry)
                {
                    // Reference comparison, so only the first entry is skipped; later duplicates
                    // are unioned again harmlessly.
                    if (pFeature == m_First)
                        continue;
                    ITopologicalOperator2 pTopoTemp = pFeature as ITopologicalOperator2;
                    pTopoTemp.Simplify();
                    pTopoLast.Simplify();
                    // Each union result replaces the accumulator. GenerateNewFeature puts the
                    // largest piece first, so the chain starts from that piece.
                    pTopoLast = pTopoLast.Union(pFeature) as ITopologicalOperator2;
                }
                if (!pTopoLast.IsSimple)
                {
                    pTopoLast.Simplify();
                }

                return pTopoLast as IGeometry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 分割要素
        /// </summary>
        /// <param name="features"></param>
        /// <param name="splitLine"></param>
        /// <returns></returns>
        public static List<IFeature> SplitFeature(IFeature features, IPolyline splitLine)
        {
            //判断如果不是面或线抛出错误
            if (features.Shape.GeometryType != esriGeometryType.esriGeometryPolygon && features.Shape.GeometryType != esriGeometryType.esriGeometryPolyline)
            {
                // Point and multipoint shapes cannot be cut, so they are rejected before any work
                // starts.
                throw new Exception("无法分割除面和线之外的图形");
            }
            List<IFeature> results = new List<IFeature>();
            //得到图斑的图形
            ITopologicalOperator4 topo = features.Shape as ITopologicalOperator4;
            try
            {
                //对图斑进行剪切
                IGeometry leftoutGeo;
                IGeometry rightoutGeo;
                // Cut splits the feature's shape along splitLine into the parts left and right of
                // the line's direction.
                topo.Cut(splitLine, out leftoutGeo, out rightoutGeo);
                //对剪切后的图斑进行分割
                //用于存储分割后的图斑
                if (!leftoutGeo.IsEmpty)
                {
                    // Each non-empty half becomes an unsaved FeatureCopy of the original, carrying
                    // its attributes, with the half as its shape.
                    IFeature ft = FeatureCopy(features);
                    ft.Shape = leftoutGeo;
                    results.Add(ft);
                }
                if (!rightoutGeo.IsEmpty)
                {
                    IFeature ft = FeatureCopy(features);
                    ft.Shape = rightoutGeo;
                    results.Add(ft);
                }
            }
            catch (Exception)
            {
                // Any exception from the cut returns a one-element list holding the original
                // feature itself. A single-element result can therefore be either the untouched
                // original or one copy.
                results.Add(features);
                return results;
            }
            return results;
        }

        /// <summary>
        /// 分割要素[批量]
        /// </summary>
        /// <param name="features"></param>
        /// <param name="splitLine"></param>
        /// <returns></returns>
        public static List<IFeature> SplitFeature(List<IFeature> features, IPolyline splitLine, out List<IFeature> splitedList)
        {
            List<IFeature> results = new List<IFeature>();
            splitedList = new List<IFeature>();
            // Results from every feature are flattened into one list, in input order.
            foreach (IFeature feature in features)
            {
                List<IFeature> list = SplitFeature(feature, splitLine);
                results.AddRange(list);
                // A feature counts as split only when more than one piece came back. Those
                // originals are reported in splitedList, and their pieces appear in results in
                // their place.
                if (list.Count > 1)
                {
                    splitedList.Add(feature);
                }
            }
            return results;
        }

        /// <summary>
        /// 按照点，分割线
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pLine"></param>
        /// <returns></returns>
        public static List<IPolyline> SplitLineAtPoint(IPoint pPoint, IPolyline pLine)
        {
            List<IPolyline> plineList = new List<IPolyline>();
            IPolycurve pPolycurve = pLine as IPolycurve;
            bool isHitAtEndpoint;
            int zero2;
            int zero3;
            // The arguments are projectOnto=false and createPart=true, so the point must lie on
            // the line, where it starts a new part. The first out value reports whether a split
            // happened; pLine is modified in place.
            pPolycurve.SplitAtPoint(pPoint, false, true, out isHitAtEndpoint, out zero2, out zero3);

            if (isHitAtEndpoint)
            {
                // After a split, each part becomes its own single-path polyline. Example: a
                // one-part line split in the middle yields two polylines.
                IGeometryCollection pGeomCollit = (IGeometryCollection)pPolycurve;
                for (int pathIndex = 0; pathIndex < pGeomCollit.GeometryCount; pathIndex++)
                {

                    IGeometryCollection inewpath = new PolylineClass();
                    IGeometry pGeometryPath = pGeomCollit.get_Geometry(pathIndex);
                    inewpath.AddGeometries(1, ref pGeometryPath);
                    plineList.Add(inewpath as IPolyline);
                }
            }
            else
            {
                // Without a split, the list holds the original line alone.
                plineList.Add(pLine);
            }

            return plineList;
        }

        /// <summary>
        /// 图层捕捉[修改后] 使用Identify
        /// </summary>
        /// <param name="pPoint"></param>
        /// <param name="pLayers"></param>
        /// <returns></returns>
        public static List<IFeature> Snapping(IPoint pPoint, List<IFeatureLayer> pLayers, int buffer = 5)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                // A null point or a null layer list returns the empty list.
                if (pPoint != null && pLayers != null)
                {
                    foreach (var iLayer in pLayers)
                    {
                        IIdentify iIdt = iLayer as IIdentify;
                        if (iIdt == null) continue;
                        // The point is buffered by buffer map units, and the search uses that
                        // buffer's envelope. Example: the default 5 searches a 10 × 10 square
                        // centred on the point.
                        ITopologicalOperator topo = pPoint as ITopologicalOperator;
                        IEnvelope bufferEnv = topo.Buffer(buffer).Envelope;
                        // Layers that do not support IIdentify were skipped above. Only results
                        // that are row identify objects contribute features.
                        IArray iArrIden = iIdt.Identify(bufferEnv);
                        if (iArrIden == null) continue;
                        for (int i = 0; i < iArrIden.Count; i++)
                        {
                            var iRowObj = iArrIden.get_Element(i) as IRowIdentifyObject;
                            if (iRowObj == null) continue;
                            IFeature iFeat = iRowObj.Row as IFeature;
                            // Features from all layers are appended without removing duplicates.
                            pFeatures.Add(iFeat);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatures;
        }
        /// <summary>
        /// 图层捕捉[修改后] 使用Identify
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayers"></param>
        /// <returns></returns>
        public static List<IFeature> Snapping(IGeometry pGeo, List<IFeatureLayer> pLayers, double buffer = 0.0001)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                if (pGeo == null || pGeo.IsEmpty || pLayers == null)
                {
                    return pFeatures;
                }
                foreach (var iLayer in pLayers)
                {
                    IIdentify iIdt = iLayer as IIdentify;
                    if (iIdt == null) continue;
                    ITopologicalOperator topo = pGeo as ITopologicalOperator;
                    if (topo == null) continue;
                    // Simplify runs on the caller's geometry itself, once for each layer.
                    topo.Simplify();
                    IGeometry geo = pGeo;
                    if (geo == null || geo.IsEmpty) continue;
                    // The search uses the geometry's bounding envelope. Features that lie inside
                    // the box but outside the geometry itself are returned too.
                    IGeometry bufferEnv = geo.Envelope;
                    if (bufferEnv == null || bufferEnv.IsEmpty) continue;
                    topo = bufferEnv as ITopologicalOperator;
                    if (topo != null)
                    {
                        topo.Simplify();
                    }
                    // Each layer's hits are appended in layer order, and the same feature may
                    // appear more than once.
                    IArray iArrIden = iIdt.Identify(bufferEnv);
                    if (iArrIden == null || iArrIden.Count <= 0) continue;
                    for (int i = 0; i < iArrIden.Count; i++)
                    {
                        var iRowObj = iArrIden.get_Element(i) as IRowIdentifyObject;
                        if (iRowObj == null) continue;
                        IFeature iFeat = iRowObj.Row as IFeature;
                        pFeatures.Add(iFeat);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatures;
        }

        /// <summary>
        /// 识别要素
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayer"></param>
        /// <returns></returns>
        public static List<IFeature> Identify(IGeometry pGeo, ILayer pLayer, double buffer = 0.0001)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                if (pGeo == null || pGeo.IsEmpty || pLayer == null)
                {
                    return pFeatures;
                }
                IIdentify iIdt = pLayer as IIdentify;
                if (iIdt == null) return pFeatures;
                // The geometry is passed to Identify as it stands. Every row hit is returned
                // without further spatial filtering.
                IArray iArrIden = iIdt.Identify(pGeo);
                if (iArrIden == null) return pFeatures;
                for (int i = 0; i < iArrIden.Count; i++)
                {
                    var iRowObj = iArrIden.get_Element(i) as IRowIdentifyObject;
                    if (iRowObj == null) continue;
                    IFeature iFeat = iRowObj.Row as IFeature;
                    pFeatures.Add(iFeat);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatures;
        }

        /// <summary>
        /// 识别要素2
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayer"></param>
        /// <returns></returns>
        public static List<IFeature> Identify2(IGeometry pGeo, ILayer pLayer)
        {
            List<IFeature> pFeatures = new List<IFeature>();
            try
            {
                // Null or empty geometry, or a null layer, returns the empty list.
                if (pGeo != null && !pGeo.IsEmpty && pLayer != null)
                {
                    IIdentify iIdt = pLayer as IIdentify;
                    if (iIdt == null) return pFeatures;
                    IArray iArrIden = iIdt.Identify(pGeo);
                    if (iArrIden == null) return pFeatures;
                    for (int i = 0; i < iArrIden.Count; i++)
                    {
                        var iRowObj = iArrIden.get_Element(i) as IRowIdentifyObject;
                        if (iRowObj == null) continue;
                        var target = iRowObj.Row as IFeature;
                        // Keeps only hits whose intersection is non-empty under InterSect's
                        // dimension rules, so polygon neighbours sharing only an edge are dropped.
                        // InterSect also copies the hit's spatial reference onto pGeo and
                        // simplifies it.
                        var tempGeo = InterSect(target.ShapeCopy, pGeo);
                        if (tempGeo != null && !tempGeo.IsEmpty)
                            pFeatures.Add(target);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatures;
        }
        /// <summary>
        /// 识别要素2
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pLayer"></param>
        /// <returns></returns>
        public static Dictionary<IGeometry, IFeature> IdentifyReturnIntersect(IGeometry pGeo, ILayer pLayer)
        {
            Dictionary<IGeometry, IFeature> pFeatures = new Dictionary<IGeometry, IFeature>();
            try
            {
                if (pGeo != null && !pGeo.IsEmpty && pLayer != null)
                {
                    IIdentify iIdt = pLayer as IIdentify;
                    if (iIdt == null) return pFeatures;
                    IArray iArrIden = iIdt.Identify(pGeo);
                    if (iArrIden == null) return pFeatures;
                    for (int i = 0; i < iArrIden.Count; i++)
                    {
                        var iRowObj = iArrIden.get_Element(i) as IRowIdentifyObject;
                        if (iRowObj == null) continue;
                        var target = iRowObj.Row as IFeature;
                        var targetGeo = target.ShapeCopy;
                        // Spatial references are compared by name. When the names differ, the
                        // hit's copy is projected into pGeo's system; InterSect would otherwise
                        // only relabel it.
                        if (!targetGeo.SpatialReference.Name.Equals(pGeo.SpatialReference.Name))
                        {
                            targetGeo.Project(pGeo.SpatialReference);
                        }
                        var tempGeo = InterSect(targetGeo, pGeo);
                        if (tempGeo != null && !tempGeo.IsEmpty)
                        {
                            // The key is the newly computed intersection and the value the feature
                            // it came from. Each key is a separate object, so Add does not
                            // collide.
                            pFeatures.Add(tempGeo, target);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatures;
        }
        /// <summary>
        /// 自动匹配属性字段（用于新生图斑属性的确定）
        /// </summary>
        /// <param name="pFeature"></param>
        /// <param name="pLayer"></param>
        public static void AutoSetAttribute(IFeature pFeature, IFeatureLayer pLayer)
        {
            try
            {
                if (pFeature == null || pLayer == null)
                {
                    return;
                }

                IIdentify pIdt = pLayer as IIdentify;
                if (pIdt == null) return;
                // Candidates are found by identifying with a copy of the feature's shape.
                IArray pArr = pIdt.Identify(pFeature.ShapeCopy);
                if (pArr == null)
                {
                    return;
                }
                // Starting at −1 lets the first non-empty intersection win even when its area is
                // 0.
                double p_tep = -1;
                IFeature p_ifea = null;
                for (int i = 0; i < pArr.Count; i++)
                {
                    var pIdtObj = pArr.get_Element(i) as IFeatureIdentifyObj;
                    var pRowObj = pIdtObj as IRowIdentifyObject;
                    IFeature pNft = pRowObj.Row as IFeature;
                    // The spatial references are compared as objects. When they differ, the
                    // feature's reference is copied onto the candidate's shape without projection.
                    if (pNft.Shape.SpatialReference != pFeature.Shape.SpatialReference)
                    {
                        pNft.Shape.SpatialReference = pFeature.Shape.SpatialReference;
                    }
                    // Both sides are ShapeCopy, so InterSect's Simplify leaves the stored shapes
                    // alone.
                    IGeometry interGeo = InterSect(pFeature.ShapeCopy, pNft.ShapeCopy);
                    if (interGeo != null && !interGeo.IsEmpty)
                    {
                        // The candidate with the largest overlap wins; ties keep the earlier one.
                        // Example: overlaps of 3.2, 7.5 and 7.5 select the second candidate.
                        if (p_tep < ((IArea)interGeo).Area)
                        {
                            p_tep = ((IArea)interGeo).Area;
                            p_ifea = pNft;
                        }
                    }
                }


                if (p_ifea != null)
                {
                    for (int i = 0; i < pFeature.Fields.FieldCount; i++)
                    {
                        IField field = pFeature.Fields.get_Field(i);
                        // Non-editable fields, and fields named SHAPE or BSM in any letter case,
                        // are never overwritten.
                        if (!field.Editable || field.Name.ToUpper() == "SHAPE" || field.Name.ToUpper() == "BSM") continue;
                        int f_index = p_ifea.Fields.FindField(field.Name);
                        // Falls back to matching the target field's name against the source's
                        // alias names.
                        if (f_index == -1) f_index = p_ifea.Fields.FindFieldByAliasName(field.Name);
                        if (f_index == -1) continue;
                        // Field types must match exactly, and a DBNull source value never
                        // overwrites the target.
                        if (p_ifea.Fields.get_Field(f_index).Type != field.Type) continue;
                        if (p_ifea.get_Value(f_index) is DBNull) continue;
                        // Values are only set on pFeature; nothing is stored here.
                        pFeature.set_Value(i, p_ifea.get_Value(f_index));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 切割相交部分要素(自动赋值属性字段) 关联地类图斑使用
        /// </summary>
        /// <param name="pFeature"></param>
        /// <param name="pLayer"></param>
        /// <returns></returns>
        public static List<IFeature> CutInterSectFeature(IFeature pFeature, IFeatureLayer pLayer)
        {
            List<IFeature> pFtures = new List<IFeature>();
            try
            {
                var iIdt = pLayer as IIdentify;
                // Identify with a copy of the feature's shape returns the layer features it
                // reaches.
                IArray pArr = iIdt.Identify(pFeature.ShapeCopy);
                if (pArr != null)
                {
                    for (int i = 0; i < pArr.Count; i++)
                    {
                        IFeatureIdentifyObj pIdtObj = pArr.get_Element(i) as IFeatureIdentifyObj;
                        IRowIdentifyObject pRowObj = pIdtObj as IRowIdentifyObject;
                        IFeature pNftf = pRowObj.Row as IFeature;
                        // The object references are compared. When they differ, pFeature's
                        // reference is copied onto the neighbour's shape without projection.
                        if (pNftf.Shape.SpatialReference != pFeature.Shape.SpatialReference)
                        {
                            pNftf.Shape.SpatialReference = pFeature.Shape.SpatialReference;
                        }
                        ITopologicalOperator pTop = pNftf.ShapeCopy as ITopologicalOperator;
                        // Removes pFeature's footprint from the neighbour. Both shapes are copies,
                        // so the geometries held by the features are not changed until Shape is
                        // assigned.
                        IGeometry diffshap = pTop.Difference(pFeature.ShapeCopy);
                        IGeometryCollection pDiff = diffshap as IGeometryCollection;
                        // The exterior ring bag shows how many of the difference's rings are outer
                        // boundaries.
                        IGeometryCollection pNew = (diffshap as IPolygon4).ExteriorRingBag as IGeometryCollection;
                        if (pDiff != null && pDiff.GeometryCount > 1)
                        {
                            // When the ring count equals the exterior count, the difference has no
                            // holes and each ring is a separate island. Example: a neighbour cut
                            // into two pieces gives 2 rings, both exterior, so piece 0 stays on
                            // the neighbour and piece 1 becomes a new feature.
                            if (pDiff.GeometryCount == pNew.GeometryCount)
                            {
                                IGeometryCollection pGeomCollit = new PolygonClass();
                                IGeometry pnewGeometry = pDiff.get_Geometry(0);
                                object obj = Type.Missing;
                                object obj2 = Type.Missing;
                                pGeomCollit.AddGeometry(pnewGeometry, ref obj, ref obj2);
                                // The first island replaces the neighbour's own shape.
                                pNftf.Shape = pGeomCollit as IGeometry;

                                for (int j = 1; j < pDiff.GeometryCount; j++)
                                {
                                    // Each further island is created and stored at once in the
                                    // layer's feature class, with only its shape set and no
                                    // attributes copied.
                                    IFeature pFture = pLayer.FeatureClass.CreateFeature() as IFeature;
                                    pGeomCollit = new PolygonClass();
                                    IGeometry pnewGeometry2 = pDiff.get_Geometry(j);
                                    obj2 = Type.Missing;
                                    obj = Type.Missing;
                                    pGeomCollit.AddGeometry(pnewGeometry2, ref obj2, ref obj);
                                    pFture.Shape = pGeomCollit as IGeometry;
                                    pFture.Store();

                                    pFtures.Add(pFture);
                                }
                            }
                            else
                            {
                                // When holes are present, the whole difference goes back to the
                                // neighbour unsplit.
                                pNftf.Shape = diffshap;
                            }
                        }
                        else
                        {
                            pNftf.Shape = diffshap;
                        }
                        // The neighbour is added after any new features it produced, then stored.
                        pFtures.Add(pNftf);
                        pNftf.Store();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFtures;
        }

        /// <summary>
        /// 按外环拆分面
        /// </summary>
        /// <param name="pGeometry"></param>
        /// <returns></returns>
        public static List<IGeometry> DissolveGeometryByRing(IGeometry pGeometry)
        {
            try
            {
                // The spatial reference is read before the null checks through ?., so a null input
                // does not throw here.
                ISpatialReference pSpatialRefernce = pGeometry?.SpatialReference;
                List<IGeometry> geoList = null;
                // Null input, empty input, or input without ITopologicalOperator returns null
                // rather than an empty list.
                if (pGeometry == null) return null;
                if (pGeometry.IsEmpty) return null;
                ITopologicalOperator ptopo = pGeometry as ITopologicalOperator;
                if (ptopo == null) return null;
                // Simplify mutates the input so that rings are grouped correctly under their
                // exterior rings.
                ptopo.Simplify();
                GeometryBag pExBag = (ptopo as IPolygon4).ExteriorRingBag as GeometryBag;
                if (pExBag == null) return null;
                IGeometryCollection pExCol = pExBag as IGeometryCollection;
                for (int exRing = 0; exRing < pExCol.GeometryCount; exRing++)
                {
                    IGeometryCollection pExPol = new PolygonClass();
                    IGeometry pExTemp = pExCol.get_Geometry(exRing);
                    if (pExTemp == null) continue;
                    pExPol.AddGeometry(pExTemp);
                    IGeometryBag pIntBag = (ptopo as IPolygon4).get_InteriorRingBag(pExTemp as IRing);
                    // If no interior ring bag comes back for an exterior ring, that part is
                    // skipped and not added to the list.
                    if (pIntBag == null) continue;
                    IGeometryCollection pIntCol = pIntBag as IGeometryCollection;
                    if (pIntCol == null) continue;
                    for (int intRing = 0; intRing < pIntCol.GeometryCount; intRing++)
                    {
                        IGeometry pGeomTemp = pIntCol.get_Geometry(intRing);
                        if (pGeomTemp == null) continue;
                        pExPol.AddGeometry(pGeomTemp);
                    }
                    //切片图斑存储在LIST中
                    if (geoList == null)
                    {
                        geoList = new List<IGeometry>();
                    }
                    (pExPol as IGeometry).SpatialReference = pSpatialRefernce;
                    geoList.Add(pExPol as IGeometry);
                }
                return geoList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 剪切要素要素
        /// 1、传入的是原始要素
        /// 2、传入的是分割后的要素geoList
        /// 两种情况都需要区分单个要素中含有多部分要素和的情况，确定对分割图之外的剩余部分的任何，判断出是否传入的是分割后的要素
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="pFc"></param>
        /// <returns></returns>
        public static List<IGeometry> GenerateNewFeature(IGeometry pGeo, IFeatureClass pFc)
        {
            List<IGeometry> pNewFeatureList = new List<IGeometry>();
            try
            {
                // The class is wrapped in a new FeatureLayer only to reach IIdentify on it.
                IFeatureLayer pFeatureLayer = new FeatureLayerClass() { FeatureClass = pFc };
                if (pFeatureLayer == null) return pNewFeatureList;
                IIdentify iIdt = pFeatureLayer as IIdentify;
                if (iIdt == null) return pNewFeatureList;
                // No hits return the empty list.
                IArray iArrIden = iIdt.Identify(pGeo);
                if (iArrIden == null || iArrIden.Count <= 0) return pNewFeatureList;
                int objectCount = iArrIden.Count;
                List<FeatureInfo> pFeatureInfos = new List<FeatureInfo>();
                for (int i = 0; i < iArrIden.Count; i++)
                {
                    IFeatureIdentifyObj pIdtObj = iArrIden.get_Element(i) as IFeatureIdentifyObj;
                    IRowIdentifyObject pRowObj = pIdtObj as IRowIdentifyObject;
                    IFeature pFeature = pRowObj.Row as IFeature;
                    IGeometry pInGeometry = pFeature.ShapeCopy;
                    // The copy takes pGeo's spatial reference without projection. Only hits whose
                    // intersection with pGeo is non-empty are kept; polygons that only touch pGeo
                    // along an edge are left out.
                    pInGeometry.SpatialReference = pGeo.SpatialReference;
                    // 必须是有相交关系（接线的都不要）
                    if (!AEHelper.FeatureAPI.IsInterSect(pGeo, pInGeometry))
                        continue;
                    // 找到分组依据
                    // 确定坐落单位代码 和 权属单位代码信息
                    int index = pFeature.Fields.FindField("ZLDWDM");
                    // Both code fields are required. A missing field or a null value throws and
                    // aborts the whole call.
                    if (index == -1)
                    {
                        throw new Exception("地类图斑要素类中未找到【ZLDWDM】字段！");
                    }
                    var ZLDWDM = pFeature.get_Value(index);
                    if (ZLDWDM == null || ZLDWDM is DBNull) throw new Exception("坐落单位代码为空！");
                    index = pFeature.Fields.FindField("QSDWDM");
                    if (index == -1)
                    {
                        throw new Exception("地类图斑要素类中未找到【QSDWDM】字段！");
                    }
                    var QSDWDM = pFeature.get_Value(index);
                    if (QSDWDM == null || QSDWDM is DBNull) throw new Exception("权属单位代码为空！");
                    // Hits are grouped by the (ZLDWDM, QSDWDM) string pair. A pair seen for the
                    // first time opens a new group.
                    if (pFeatureInfos.Count == 0)
                    {
                        FeatureInfo info = new FeatureInfo();
                        info.GeometryList = new List<IGeometry>();
                        info.ZLDWDM = ZLDWDM.ToString();
                        info.QSDWDM = QSDWDM.ToString();
                        info.GeometryList.Add(pInGeometry);
                        pFeatureInfos.Add(info);
                    }
                    else
                    {
                        // Groups are matched by ordinal string equality of both codes.
                        FeatureInfo info = pFeatureInfos.FirstOrDefault(e => e.ZLDWDM == ZLDWDM.ToString() && e.QSDWDM == QSDWDM.ToString());
                        if (info != null)
                        {
                            info.GeometryList.Add(pInGeometry);
                        }
                        else
                        {
                            info = new FeatureInfo();
                            info.GeometryList = new List<IGeometry>();
                            info.ZLDWDM = ZLDWDM.ToString();
                            info.QSDWDM = QSDWDM.ToString();
                            info.GeometryList.Add(pInGeometry);
                            pFeatureInfos.Add(info);
                        }
                    }
                }
                // Each group yields at most one output geometry: the union of its members'
                // overlaps with pGeo.
                foreach (FeatureInfo info in pFeatureInfos)
                {
                    List<IGeometry> newGeoList = new List<IGeometry>();
                    double larArea = 0;
                    if (info.GeometryList == null) continue;
                    foreach (IGeometry localGeometry in info.GeometryList)
                    {
                        // Clips each group member to pGeo using InterSect's dimension rules.
                        IGeometry pIntGeo = AEHelper.FeatureAPI.InterSect(localGeometry, pGeo);
                        (pIntGeo as ITopologicalOperator2)?.Simplify();
                        // A piece larger than every earlier one goes to the front, so the overall
                        // largest ends at index 0. Example: areas 5, 2, 9 give [9, 5, 2].
                        if (pIntGeo is IArea && (pIntGeo as IArea).Area > larArea)
                        {
                            larArea = (pIntGeo as IArea).Area;
                            newGeoList.Insert(0, pIntGeo);
                        }
                        else
                            newGeoList.Add(pIntGeo);
                    }
                    if (newGeoList.Count == 0) continue;
                    // MergeGeometry unions the group's pieces starting from the largest. One piece
                    // is returned as it is.
                    IGeometry unionGeometry = AEHelper.FeatureAPI.MergeGeometry(newGeoList);
                    // Only non-empty unions are returned, in group order.
                    if (unionGeometry != null && !unionGeometry.IsEmpty)
                    {
                        pNewFeatureList.Add(unionGeometry);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pNewFeatureList;
        }
        /// <summary>
        /// 构造面
        /// </summary>
        /// <param name="pPolyline"></param>
        /// <returns></returns>
        public static IGeometry ConstructPolygonFromPolyline(IPolyline pPolyline)
        {
            IGeometry geometry = null;
            try
            {
                ESRI.ArcGIS.Geometry.IGeometryCollection geometryCollection;
                // Starts with an empty polygon. A null or empty polyline returns this empty
                // polygon rather than null.
                geometryCollection = new ESRI.ArcGIS.Geometry.PolygonClass();
                if (pPolyline != null && !pPolyline.IsEmpty)
                {
                    ESRI.ArcGIS.Geometry.IGeometryCollection geometryCollectionLine = pPolyline as ESRI.ArcGIS.Geometry.IGeometryCollection;
                    ESRI.ArcGIS.Geometry.ISegmentCollection segmentCollectionTemp;
                    ESRI.ArcGIS.Geometry.ISegment segmentTemp = null;
                    object miss = Type.Missing;
                    // Each path becomes one ring holding the same segments, so a two-path polyline
                    // gives a two-ring polygon before simplification.
                    for (int k = 0; k < geometryCollectionLine.GeometryCount; k++)
                    {
                        segmentCollectionTemp = new ESRI.ArcGIS.Geometry.RingClass();
                        ESRI.ArcGIS.Geometry.ISegmentCollection segmentCollection = (ESRI.ArcGIS.Geometry.ISegmentCollection)geometryCollectionLine.get_Geometry(k);
                        for (int j = 0; j < segmentCollection.SegmentCount; j++)
                        {
                            segmentTemp = segmentCollection.get_Segment(j);
                            segmentCollectionTemp.AddSegment(segmentTemp, ref miss, ref miss);
                        }
                        geometryCollection.AddGeometry(segmentCollectionTemp as IGeometry, ref miss, ref miss);
                    }
                    geometry = geometryCollection as IGeometry;
                    if (geometry != null && !geometry.IsEmpty)
                    {
                        var pTop = geometry as ITopologicalOperator;
                        // Simplify runs only when the polygon is not already known simple; it
                        // resolves ring orientation and self-overlaps.
                        if (!pTop.IsKnownSimple)
                        {
                            pTop.Simplify();
                        }
                    }
                }
                else
                {
                    return geometryCollection as IGeometry;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return geometry;
        }

        /// <summary>
        /// 分割多部分要素
        /// </summary>
        /// <param name="SelectedFeature"></param>
        public static void SplitMultipartFeature(List<IFeature> SelectedFeature)
        {
            try
            {
                foreach (IFeature pFeature in SelectedFeature)
                {
                    // Works on a simplified copy. The feature's stored shape changes only when a
                    // new shape is assigned and stored.
                    IGeometry shape = pFeature.ShapeCopy;
                    ITopologicalOperator pTop = shape as ITopologicalOperator;
                    if (pTop == null) continue;
                    pTop.Simplify();
                    if (pFeature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        // A polygon without an exterior ring bag is left untouched.
                        GeometryBag pEx = (pTop as IPolygon4).ExteriorRingBag as GeometryBag;
                        if (pEx == null) continue;
                        IGeometryCollection pExCol = pEx as IGeometryCollection;
                        //加载所有子要素
                        for (int exRing = 0; exRing < pExCol.GeometryCount; exRing++)
                        {
                            IGeometryCollection pExPol = new PolygonClass();
                            IGeometry pExTemp = pExCol.get_Geometry(exRing);
                            if (pExTemp == null || pExTemp.IsEmpty) continue;
                            pExPol.AddGeometry(pExTemp);
                            IGeometryBag pIntBag = (pTop as IPolygon4).get_InteriorRingBag(pExTemp as IRing);
                            // A null interior bag keeps the part without holes, while a
                            // non-collection bag skips the part entirely.
                            if (pIntBag != null)
                            {
                                IGeometryCollection pIntCol = pIntBag as IGeometryCollection;
                                if (pIntCol == null) continue;
                                for (int intRing = 0; intRing < pIntCol.GeometryCount; intRing++)
                                {
                                    IGeometry pGeomTemp = pIntCol.get_Geometry(intRing);
                                    if (pGeomTemp == null || pGeomTemp.IsEmpty) continue;
                                    pExPol.AddGeometry(pGeomTemp);
                                }
                            }
                            if (!(pExPol is IGeometry) || (pExPol as IGeometry).IsEmpty) continue;
                            // The first part overwrites the original feature's shape and is
                            // stored, so the original keeps its attributes and ID.
                            if (exRing == 0)
                            {
                                pFeature.Shape = pExPol as IGeometry;
                                pFeature.Store();
                                continue;
                            }
                            // Every later part becomes a new feature in the same class.
                            // SplitAttributes fills its attributes from the original using the
                            // class's split policies.
                            IFeature addFeature = (pFeature.Class as IFeatureClass).CreateFeature();
                            IFeatureEdit p_edit = pFeature as IFeatureEdit;
                            p_edit.SplitAttributes(addFeature);
                            (pExPol as IGeometry).SpatialReference = pFeature.ShapeCopy.SpatialReference;
                            addFeature.Shape = pExPol as IGeometry;
                            addFeature.Store();
                        }
                    }
                    else if (pFeature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        IGeometryCollection pParts = shape as IGeometryCollection;
                        int pc = pParts.GeometryCount;
                        // Single-part lines are left as they are.
                        if (pc <= 1) continue;
                        // Parts 1 onward become new features. Example: a three-part line keeps
                        // part 0 and creates two new features.
                        for (int i = 1; i < pc; i++)
                        {
                            IFeature createFeature = (pFeature.Class as IFeatureClass).CreateFeature();
                            IFeatureEdit edit = pFeature as IFeatureEdit;
                            edit.SplitAttributes(createFeature);
                            IGeometry pTemp = pParts.get_Geometry(i);
                            IPointCollection pPc = pTemp as IPointCollection;
                            IPointCollection pPclast = new PolylineClass();
                            // Rebuilding a part from its points alone gives straight segments
                            // between the vertices.
                            for (int j = 0; j < pPc.PointCount; j++)
                            {
                                pPclast.AddPoint(pPc.get_Point(j));
                            }
                            pTemp = pPclast as IGeometry;
                            pTemp.SpatialReference = pFeature.ShapeCopy.SpatialReference;
                            createFeature.Shape = pTemp;
                            createFeature.Store();
                        }
                        // Part 0 goes back into the original feature, which is stored even if the
                        // rebuilt part is empty.
                        IGeometry pTemp2 = pParts.get_Geometry(0);
                        IPointCollection pPc2 = pTemp2 as IPointCollection;
                        IPointCollection pPClast2 = new PolylineClass();
                        for (int j = 0; j < pPc2.PointCount; j++)
                        {
                            pPClast2.AddPoint(pPc2.get_Point(j));
                        }
                        pTemp2 = pPClast2 as IGeometry;
                        pTemp2.SpatialReference = pFeature.ShapeCopy.SpatialReference;
                        if (pTemp2 != null && !pTemp2.IsEmpty)
                            pFeature.Shape = pTemp2;
                        pFeature.Store();

                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 弧段精密化
        /// </summary>
        /// <param name="newGeometry"></param>
        public static bool ArcToPolyline(ref IGeometry newGeometry)
        {
            bool pisConvert = false;
            try
            {
                if (newGeometry == null || newGeometry.IsEmpty)
                {
                    return false;
                }

                // Works on any geometry exposing its segments, polylines and polygons alike.
                // Changes made here alter newGeometry in place.
                ISegmentCollection pGemColl = newGeometry as ISegmentCollection;
                if (pGemColl == null || pGemColl.SegmentCount <= 0)
                {
                    return false;
                }

                // SegmentCount is read on every pass because replacements change it. The inserted
                // pieces are straight lines, so they are not converted again.
                for (int i = 0; i < pGemColl.SegmentCount; i++)
                {
                    ISegment seg = pGemColl.get_Segment(i);
                    if (seg.GeometryType == esriGeometryType.esriGeometryCircularArc || seg.GeometryType == esriGeometryType.esriGeometryBezier3Curve || seg.GeometryType == esriGeometryType.esriGeometryEllipticArc)
                    {
                        // Marks that at least one curved segment was found. Curves longer than 70
                        // units of the spatial reference are divided; shorter ones become a single
                        // straight chord.
                        pisConvert = true;
                        //将弧段精确化处理
                        if (pGemColl.get_Segment(i).Length > 70) //默认按照70米划分一段
                        {
                            // Number of equal pieces for the curve. Example: a 150-unit arc gives
                            // Ceiling(150/70) = 3.
                            int sectorNum = (int)Math.Ceiling(seg.Length / 70);
                            ICurve curve = (ICurve)seg;
                            IPointCollection curvePts1 = new PolylineClass();
                            IConstructMultipoint pCurveConstru = new MultipointClass();
                            // Divides the curve into sectorNum equal parts and collects the
                            // resulting points.
                            pCurveConstru.ConstructDivideEqual(curve, sectorNum);
                            curvePts1.SetPointCollection(pCurveConstru as IPointCollection);

                            // Replaces the single curve with the straight segments between the
                            // collected points, so the segment count grows.
                            pGemColl.ReplaceSegmentCollection(i, 1, curvePts1 as ISegmentCollection);
                        }
                        else
                        {
                            // A short curve becomes one straight segment from its start point to
                            // its end point.
                            IPolyline pSpolyLine = new PolylineClass();
                            pSpolyLine.FromPoint = seg.FromPoint;
                            pSpolyLine.ToPoint = seg.ToPoint;
                            pSpolyLine.SpatialReference = newGeometry.SpatialReference;
                            pGemColl.ReplaceSegmentCollection(i, 1, pSpolyLine as ISegmentCollection);
                        }
                    }
                }

                // Only geometries that actually had curves are simplified. The return value tells
                // the caller whether any conversion took place.
                if (pisConvert)
                {
                    newGeometry = pGemColl as IGeometry;
                    var pTop = newGeometry as ITopologicalOperator;
                    if (!pTop.IsKnownSimple)
                    {
                        pTop.Simplify();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pisConvert;
        }
        /// <summary>
        /// 面图层要素点处理[增加围合区 插入点进行相交处理] 
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="featureLayer"></param>
        public static void AddFeaturePoint(IFeature feature, IFeatureLayer featureLayer)
        {
            try
            {
                // The layer and its feature class must exist, and both the layer and the feature
                // must be polygons; otherwise the method throws before any edit.
                if (featureLayer == null || featureLayer.FeatureClass == null)
                {
                    throw new Exception("图层不能为空！");
                }
                if (!(featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon && feature.Shape.GeometryType == esriGeometryType.esriGeometryPolygon))
                {
                    throw new Exception("图层或图形不是面图层！");
                }
                //把节点添加到相邻的要素上
                IIdentify iIdt = featureLayer as IIdentify;
                // Candidate neighbours come from identifying with a copy of the feature's shape.
                IArray iArrIden = iIdt.Identify(feature.ShapeCopy);
                var featureShape = feature.ShapeCopy;
                for (int i = 0; i < iArrIden.Count; i++)
                {
                    var iRowObj = iArrIden.get_Element(i) as IFeatureIdentifyObj;
                    var iRowIdt = iRowObj as IRowIdentifyObject;
                    IFeature iFeat = iRowIdt.Row as IFeature;

                    // Skips the feature itself, matched by object ID, and neighbours with empty
                    // shapes.
                    if (iFeat == null || feature.OID == iFeat.OID) continue;
                    if (iFeat.Shape.IsEmpty) continue;
                    // Copies the feature's spatial reference onto the neighbour's shape without
                    // projection.
                    iFeat.Shape.SpatialReference = featureShape.SpatialReference;
                    ITopologicalOperator ptopo = iFeat.ShapeCopy as ITopologicalOperator;
                    // The neighbour's outline as a polyline. Vertices are inserted into it before
                    // the polygon is rebuilt.
                    var lineGeo = ptopo.Boundary as IPolyline;
                    bool v;
                    int i1, i2;
                    // Neighbours must overlap in area or touch the feature; otherwise they are
                    // left alone. IsInterSect simplifies featureShape in place.
                    if (!IsInterSect(featureShape, iFeat.ShapeCopy) && !(featureShape as IRelationalOperator).Touches(iFeat.ShapeCopy))
                    {
                        //判断是否相交或相接
                        continue;
                    }
                    IPointCollection pOftProtion = featureShape as IPointCollection;
                    for (int j = 0; j < pOftProtion.PointCount; j++)
                    {
                        // A 0-D intersection finds each vertex of the feature that lies inside or
                        // on the neighbour.
                        var interGeo = InterSect(iFeat.ShapeCopy, pOftProtion.get_Point(j));
                        if (interGeo != null && !interGeo.IsEmpty)
                        {
                            // projectOnto=false and createPart=false insert a vertex at the point
                            // without breaking the path. Example: a neighbour edge from (0,0) to
                            // (10,0) gains a vertex at (4,0).
                            lineGeo.SplitAtPoint(pOftProtion.get_Point(j), false, false, out v, out i1, out i2);
                        }
                    }

                    IGeometry geo = lineGeo as IGeometry;
                    //弧段精密化
                    ArcToPolyline(ref geo);
                    // The neighbour is rebuilt as a polygon from its densified outline and stored,
                    // so shared edges now carry matching vertices.
                    iFeat.Shape = ConstructPolygonFromPolyline(geo as IPolyline);
                    iFeat.Store();
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Simplifies each input only when it is not known simple, then applies
        /// IRelationalOperator.Contains. The result is true whenever pGeo2 lies within pGeo1, equal
        /// shapes included. Unlike IsContains, it does not copy spatial references between the
        /// inputs.
        /// </summary>
        public static bool GetEqual(IGeometry pGeo1, IGeometry pGeo2)
        {
            ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
            if (pTopo != null && !pTopo.IsKnownSimple)
            {
                pTopo.Simplify();
            }
            ITopologicalOperator pTopo2 = pGeo2 as ITopologicalOperator;
            if (pTopo2 != null && !pTopo2.IsKnownSimple)
            {
                pTopo2.Simplify();
            }
            IRelationalOperator pRela = pGeo1 as IRelationalOperator;
            if (pRela != null)
            {
                return pRela.Contains(pGeo2);
            }
            return false;
        }
        /// <summary>
        /// 并集
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry Union(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry pUnionGeo = null;
                // Either input null, or pGeo1 without ITopologicalOperator, returns null.
                if (pGeo1 == null || pGeo2 == null) return null;
                ITopologicalOperator pGeoTop1 = pGeo1 as ITopologicalOperator;
                if (pGeoTop1 != null)
                {
                    // Only pGeo1 is simplified before the union, in place.
                    pGeoTop1.Simplify();
                    pUnionGeo = pGeoTop1.Union(pGeo2);
                    ITopologicalOperator pGeoToptemp2 = pUnionGeo as ITopologicalOperator;
                    // The union result is simplified before it is returned.
                    pGeoToptemp2.Simplify();
                    return pUnionGeo;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
