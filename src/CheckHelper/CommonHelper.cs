/*
 * Spatial-check helpers for ArcObjects geometries and geodatabases: intersection, adjacency,
 * overlap and containment tests, union and difference, a smallest-corner-angle measure, splitting
 * of multi-part polygons, and schema and spatial-reference utilities for workspaces. Several
 * geometry methods simplify their inputs in place before a topological or relational call, so a
 * caller's geometry can come back changed. IsInterSect builds on InterSect, DifferenceWithSingle
 * passes its difference to IsMuiltPart for splitting, and GetMinAngle walks every ring and scores
 * each vertex with GetAngle. All methods are static and the class keeps no state between calls.
 */
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;

namespace Elrozo.RuleCheck.CheckHelper
{
    public class CommonHelper
    {
        #region 空间几何计算

        /// <summary>
        /// 求两个空间几何体的交集
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static IGeometry InterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry pInteractGeometry = null;
                if (pGeo1 == null || pGeo2 == null)
                    return null;
                // Only pGeo1 is tested for ITopologicalOperator; when it lacks that interface the
                // method returns null without intersecting.
                ITopologicalOperator pITopo1 = pGeo1 as ITopologicalOperator;
                if (pITopo1 != null)
                {
                    // Both inputs are simplified in place before Intersect, so the caller's
                    // objects are modified by this call.
                    pITopo1.Simplify();
                    ITopologicalOperator pITopo2 = pGeo2 as ITopologicalOperator;
                    pITopo2.Simplify();

                    // The result dimension follows the lowest-dimension input: a point on either
                    // side asks for a 0-dimension result, otherwise a polyline asks for
                    // 1-dimension, otherwise pGeo2's own dimension is used. For example, a polygon
                    // and a polyline crossing it give the polyline pieces inside the polygon.
                    if (pGeo1.GeometryType == esriGeometryType.esriGeometryPoint
                        || pGeo2.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        pInteractGeometry = pITopo1.Intersect(pGeo2, esriGeometryDimension.esriGeometry0Dimension);
                    }
                    else if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolyline
                        || pGeo2.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        pInteractGeometry = pITopo1.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    }
                    else
                    {
                        pInteractGeometry = pITopo1.Intersect(pGeo2, pGeo2.Dimension);
                    }

                    // The intersection is simplified as well, so IsInterSect tests a normalized
                    // result.
                    if (pInteractGeometry != null)
                    {
                        ITopologicalOperator pInteractTopo = pInteractGeometry as ITopologicalOperator;
                        pInteractTopo.Simplify();
                    }
                    return pInteractGeometry;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the smallest vertex angle in degrees over all exterior and interior rings, with
        /// jsonGeometry holding the JSON of that vertex; -1 and an empty string mean no angle was
        /// found.
        /// </summary>
        public static double GetMinAngle(IGeometry pGeo, out string jsonGeometry)
        {
            double angleDegrees = -1;
            try
            {
                jsonGeometry = string.Empty;
                if (pGeo == null || pGeo.IsEmpty)
                {
                    return angleDegrees;
                }
                IPolygon4 pPolygon = pGeo as IPolygon4;
                ITopologicalOperator pTopomethod = pPolygon as ITopologicalOperator;
                if (pTopomethod != null)
                {
                    pTopomethod.Simplify();
                }
                GeometryBag pExteriorRingBag = null;
                // For input that is not a polygon, pPolygon is null, reading ExteriorRingBag
                // fails, the empty catch swallows the error and the method returns -1.
                try
                {
                    pExteriorRingBag = pPolygon.ExteriorRingBag as GeometryBag;
                }
                catch (Exception ex)
                {

                }
                if (pExteriorRingBag == null)
                {
                    return angleDegrees;
                }
                IGeometryCollection pExteriorGeomCollection = pExteriorRingBag as IGeometryCollection;
                List<IGeometry> listGeometry = new List<IGeometry>();
                // Rings are gathered exterior first, each followed by its own holes, so every
                // vertex on the polygon's boundary is scored.
                for (int i = 0; i < pExteriorGeomCollection.GeometryCount; i++)
                {
                    IGeometry geometry = pExteriorGeomCollection.get_Geometry(i);

                    listGeometry.Add(geometry);
                    // The holes are asked for from pGeo for the exterior ring at hand, so each
                    // hole is collected once, under its own exterior ring.
                    IGeometryBag pInteriorRingBag = (pGeo as IPolygon4).get_InteriorRingBag(geometry as IRing);
                    if (pInteriorRingBag != null)
                    {
                        IGeometryCollection pInteriorRingCollection = pInteriorRingBag as IGeometryCollection;
                        for (int j = 0; j < pInteriorRingCollection.GeometryCount; j++)
                        {
                            listGeometry.Add(pInteriorRingCollection.get_Geometry(j));
                        }
                    }
                }

                foreach (var pCurGeom in listGeometry)
                {
                    if (pCurGeom.IsEmpty)
                    {
                        continue;
                    }
                    IPointCollection pPointCollection = pCurGeom as IPointCollection;
                    int pointCount = pPointCollection.PointCount - 1;//环闭合，多一个点
                    // Neighbours wrap around the ring: a square stored as 5 points (the first
                    // repeated last) gives pointCount 4, vertex 0 pairs points 3 and 1, and vertex
                    // 3 pairs points 2 and 0.
                    for (int i = 0; i < pointCount; i++)
                    {
                        IPoint pPreviousPoint = null;//上一个点
                        IPoint pCenterPoint = pPointCollection.get_Point(i);//中心点
                        IPoint pNextPoint = null;//下一个点
                        if (i == 0)//如果遍历到第一个点，则上一个点取最后一个点
                        {
                            pPreviousPoint = pPointCollection.get_Point(pointCount - 1);
                            pNextPoint = pPointCollection.get_Point(i + 1);
                        }
                        else if (i == pointCount - 1)//如果遍历到最后一个点，则下一个点取第一个点
                        {
                            pPreviousPoint = pPointCollection.get_Point(i - 1);
                            pNextPoint = pPointCollection.get_Point(0);
                        }
                        else
                        {
                            pPreviousPoint = pPointCollection.get_Point(i - 1);
                            pNextPoint = pPointCollection.get_Point(i + 1);
                        }
                        // When a neighbour coincides with the vertex, GetAngle returns -1, and
                        // that value then takes part in the comparison below like any real angle.
                        double angle = GetAngle(pCenterPoint, pPreviousPoint, pNextPoint);
                        // The first scored vertex seeds the minimum; after that only a strictly
                        // smaller angle replaces it, so a tie keeps the earlier vertex and its
                        // JSON.
                        if (angleDegrees == -1)
                        {
                            jsonGeometry = GeometryConvertHelper.GeometryToJsonString(pCenterPoint);
                            angleDegrees = angle;
                        }
                        else
                        {
                            if (angleDegrees > angle)//比较过程中取最小的角度
                            {
                                jsonGeometry = GeometryConvertHelper.GeometryToJsonString(pCenterPoint);
                                angleDegrees = angle;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return angleDegrees;
        }

        /// <summary>
        /// 计算以中心点为定点的三角形顶角角度
        /// </summary>
        /// <param name="cenPoint">中心点</param>
        /// <param name="firstPoint">另外两个点中相交线中的另一个点</param>
        /// <param name="secondPoint">另外两个点中相交线中的另一个点</param>
        /// <returns></returns>
        private static double GetAngle(IPoint cenPoint, IPoint firstPoint, IPoint secondPoint)
        {
            // Both edge vectors start at the centre point, so the angle measured is the one
            // between the edges towards the previous and the next vertex.
            double dx1 = firstPoint.X - cenPoint.X;
            double dy1 = firstPoint.Y - cenPoint.Y;
            double dx2 = secondPoint.X - cenPoint.X;
            double dy2 = secondPoint.Y - cenPoint.Y;
            double c = dx1 * dx2 + dy1 * dy2;
            double asc = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
            double bsc = Math.Sqrt(dx2 * dx2 + dy2 * dy2);
            // A zero-length edge, such as a neighbour equal to the centre point, has no direction,
            // so -1 is returned instead of dividing by zero.
            if (asc * bsc == 0)
            {
                return -1;
            }
            // Cosine of the corner angle taken from the dot product. For example, vectors (1,0)
            // and (0,1) give 0 / (1*1) = 0, and Acos gives 90 degrees. The result ranges from 0 to
            // 180 and never tells the inside of a corner from the outside. Rounding can push the
            // cosine just past ±1, where Acos gives NaN, so it is clamped.
            double angle = Math.Max(-1, Math.Min(1, c / (asc * bsc)));
            double angle_hd = Math.Acos(angle);
            double angle_jd = (angle_hd * 180) / Math.PI;

            return angle_jd;
        }
        /// <summary>
        /// 判断两个几何体是否有交集
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns>true：相交 false：不相交</returns>
        public static bool IsInterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            // Because InterSect keeps pGeo2's dimension for two polygons, polygons that only share
            // an edge give an empty 2-dimension result here and count as not intersecting. Both
            // inputs are simplified in place.
            IGeometry pInteractGeometry = InterSect(pGeo1, pGeo2);
            if (pInteractGeometry == null || pInteractGeometry.IsEmpty)
            {
                return false;
            }
            else
            {
                // A 2-dimension result that does not expose IArea is treated as no intersection.
                if (pInteractGeometry.Dimension == esriGeometryDimension.esriGeometry2Dimension)
                {
                    IArea pInteractArea = pInteractGeometry as IArea;
                    if (pInteractArea == null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True only when the shapes touch and share a boundary stretch of some length. Two squares
        /// meeting at one corner touch, but their 1-dimension intersection is empty, so the result
        /// is false; two squares sharing an edge give true.
        /// </summary>
        public static bool IsAdjacent(IGeometry pGeo1, IGeometry pGeo2)
        {
            bool bRes = false;
            IRelationalOperator pGeoRelo = pGeo1 as IRelationalOperator;
            bRes = pGeoRelo.Touches(pGeo2);
            if (bRes)
            {
                // If pGeo1 has no ITopologicalOperator, the Touches result is returned without the
                // shared-edge check.
                ITopologicalOperator m_Topological1 = pGeo1 as ITopologicalOperator;
                if (m_Topological1 != null)
                {
                    m_Topological1.Simplify();
                    ITopologicalOperator m_Topological2 = pGeo2 as ITopologicalOperator;
                    m_Topological2.Simplify();

                    //相接判断是采用的相交为线时，相接。

                    IGeometry m_IntersectGeo = m_Topological1.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    if (m_IntersectGeo == null)
                    {
                        bRes = false;
                    }
                    else if (m_IntersectGeo.IsEmpty)
                    {
                        bRes = false;
                    }
                }
            }

            return bRes;
        }

        /// <summary>
        /// Returns true when the shapes overlap or merely touch, so neighbours that share only an
        /// edge or a point count as well as partly covering shapes.
        /// </summary>
        public static bool IsOverlaps(IGeometry pGeo1, IGeometry pGeo2)
        {
            // pGeo2 is projected in place into pGeo1's reference when the factory codes differ;
            // equal codes, including two custom references that both report 0, skip projection.
            if (pGeo1.SpatialReference.FactoryCode != pGeo2.SpatialReference.FactoryCode)
            {
                pGeo2.Project(pGeo1.SpatialReference);
            }

            ITopologicalOperator pTopologicalOperator = pGeo1 as ITopologicalOperator;
            // Simplify runs only when the geometry is not already flagged as simple, so repeated
            // calls on the same shapes avoid extra work.
            if (pTopologicalOperator != null && !pTopologicalOperator.IsKnownSimple)
                pTopologicalOperator.Simplify();

            pTopologicalOperator = pGeo2 as ITopologicalOperator;
            if (pTopologicalOperator != null && !pTopologicalOperator.IsKnownSimple)
                pTopologicalOperator.Simplify();

            IRelationalOperator pRelationalOperator = pGeo1 as IRelationalOperator;
            if (pRelationalOperator != null)
            {
                bool bRes = pRelationalOperator.Overlaps(pGeo2);
                if (!bRes)
                {
                    //如果不相交，则判断是否相接
                    pRelationalOperator = pGeo1 as IRelationalOperator;
                    bRes = pRelationalOperator.Touches(pGeo2);
                }
                return bRes;
            }
            else
                return false;
        }

        /// <summary>
        /// When one side is null, the other input object itself is returned; with two non-null
        /// inputs ITopologicalOperator.Union builds the merged geometry.
        /// </summary>
        public static IGeometry Union(IGeometry pGeo1, IGeometry pGeo2)
        {
            if (pGeo1 == null && pGeo2 != null)
            {
                return pGeo2;
            }
            else if (pGeo1 != null && pGeo2 == null)
            {
                return pGeo1;
            }
            ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
            IGeometry pGeometry = pTopo.Union(pGeo2);
            return pGeometry;
        }

        /// <summary>
        /// Returns the part of pGeo1 not covered by pGeo2; unlike the test methods, neither input
        /// is simplified first.
        /// </summary>
        public static IGeometry Difference(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
                IGeometry pGeometry = pTopo.Difference(pGeo2);
                return pGeometry;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The boolean from IsMuiltPart is dropped and only its list is returned, so a difference
        /// that is not a geometry collection yields an empty list.
        /// </summary>
        public static List<IGeometry> DifferenceWithSingle(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
                IGeometry pGeometry = pTopo.Difference(pGeo2);
                List<IGeometry> listGeo;
                IsMuiltPart(pGeometry, out listGeo);
                return listGeo;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Splits a polygon into its connected parts; listGeometry holds one polygon per exterior
        /// ring. Returns true only when there is more than one exterior ring. Input that is not a
        /// collection, or a multi-part input that is not a polygon, yields false and an empty list,
        /// and a single-part input yields false with the input itself as the only item.
        /// </summary>
        public static bool IsMuiltPart(IGeometry pGeometry, out List<IGeometry> listGeometry)
        {
            // The list is created before any check, so callers always receive a list object, never
            // null.
            listGeometry = new List<IGeometry>();
            IGeometryCollection geometryCollection = pGeometry as IGeometryCollection;
            if (geometryCollection == null)
            {
                return false;
            }
            if (geometryCollection.GeometryCount == 1)
            {
                listGeometry.Add(pGeometry);
                return false;
            }
            else
            {
                IPolygon polygon = pGeometry as IPolygon;
                int polygonCount = polygon?.ExteriorRingCount ?? 0;
                if (polygonCount >= 1)
                {
                    // ConnectedComponentBag groups each exterior ring with the holes inside it, so
                    // item i is one connected part; the loop reads as many items as there are
                    // exterior rings.
                    IGeometryBag pGeometryBagMulitPart = (pGeometry as IPolygon4).ConnectedComponentBag;
                    IGeometryCollection pGeometryCollection = pGeometryBagMulitPart as IGeometryCollection;
                    for (int i = 0; i < polygonCount; i++)
                    {
                        if (pGeometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                        {
                            IGeometry polygonGeomrtry = pGeometryCollection.get_Geometry(i);
                            polygonGeomrtry.SpatialReference = pGeometry.SpatialReference;
                            // Each part is added to a fresh PolygonClass so every list item is a
                            // polygon of its own, and the spatial reference is set again on it
                            // when the new polygon reports none.
                            IGeometryCollection project = new PolygonClass();
                            project.AddGeometryCollection(polygonGeomrtry as IGeometryCollection);
                            IGeometry tempGeometry = project as IGeometry;
                            if (tempGeometry == null || tempGeometry.IsEmpty)
                            {
                                continue;
                            }
                            else
                            {
                                if (tempGeometry.SpatialReference == null && pGeometry.SpatialReference != null)
                                {
                                    tempGeometry.SpatialReference = pGeometry.SpatialReference;
                                }
                                listGeometry.Add(tempGeometry);
                            }
                        }
                    }
                    // A polygon with one exterior ring and some holes reaches this point with the
                    // whole polygon as its single list item and still returns false.
                    if (polygonCount > 1)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 根据要素类获取字段集合
        /// </summary>
        /// <param name="fClass"></param>
        /// <returns></returns>
        public static IFields GetFieldsBySource(IFeatureClass fClass)
        {
            // Builds a new field set: each non-required field of the source is added as it is,
            // then the shape field is added last with a rebuilt GeometryDef.
            IFields job = new FieldsClass();
            IFieldsEdit jobEdit = job as IFieldsEdit;
            for (int i = 0; i < fClass.Fields.FieldCount; i++)
            {
                // Required fields, such as the object ID, are left out of the copied set.
                if (!fClass.Fields.get_Field(i).Required)
                    jobEdit.AddField(fClass.Fields.get_Field(i));
            }

            //GeometryDef
            IField pField = fClass.Fields.get_Field(fClass.FindField(fClass.ShapeFieldName));
            // The new GeometryDef carries only the geometry type and spatial reference of the
            // source shape field, and it is set on that same field object through IFieldEdit
            // before the field is added.
            IGeometryDef pGeometryDef = new GeometryDefClass();
            IGeometryDefEdit pGeometryDefEdit = pGeometryDef as IGeometryDefEdit;
            pGeometryDefEdit.GeometryType_2 = pField.GeometryDef.GeometryType;
            pGeometryDefEdit.SpatialReference_2 = pField.GeometryDef.SpatialReference;
            IFieldEdit fieldEdit = pField as IFieldEdit;
            fieldEdit.GeometryDef_2 = pGeometryDef;
            // 添加字段
            jobEdit.AddField(pField);

            return job;
        }
        /// <summary>
        /// 获取要素类
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <param name="wild_card"></param>
        /// <returns></returns>
        public static IFeatureClass GetFeatureClass(IWorkspace pWorkspace, string wild_card)
        {
            // Opens the first feature class, in enumeration order, whose name contains wild_card
            // as a case-sensitive substring, or returns null when none does; an empty wild_card
            // matches the first name listed.
            IEnumDatasetName pEnumDatasetName = pWorkspace.get_DatasetNames(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass);
            pEnumDatasetName.Reset();
            IDatasetName pDatasetName;
            string name = string.Empty;
            bool flag = false;
            while ((pDatasetName = pEnumDatasetName.Next()) != null)
            {
                name = pDatasetName.Name;
                if (name.Contains(wild_card))
                {
                    flag = true;
                    break;
                }
            }
            // After a match pDatasetName still holds the matched entry and is released; after a
            // full scan without a match it is null and nothing is released.
            if (pDatasetName != null) Marshal.ReleaseComObject(pDatasetName);
            Marshal.ReleaseComObject(pEnumDatasetName);
            // The class is opened by the matched name string, which stays usable after the
            // enumeration objects have been released.
            return flag ? (pWorkspace as IFeatureWorkspace).OpenFeatureClass(name) : null;
        }

        #region geodatabase
        /// <summary>   
        /// 设置GDB数据集空间参考坐标系
        /// </summary>
        /// <param name="pWS"></param>
        /// <param name="pSR"></param>
        /// <param name="pTolerance"></param>
        public static void SetGeoDatasetSpatialReference(IWorkspace pWS, ISpatialReference pSR, double pTolerance)
        {
            try
            {
                // The tolerances are written onto pSR itself, so the caller's reference carries
                // pTolerance for XY, Z and M afterwards.
                if (pSR != null)
                {
                    ISpatialReferenceTolerance pSRTolerance = pSR as ISpatialReferenceTolerance;
                    if (pSRTolerance != null)
                    {
                        pSRTolerance.XYTolerance = pTolerance;
                        pSRTolerance.ZTolerance = pTolerance;
                        pSRTolerance.MTolerance = pTolerance;
                    }
                }

                //修改要素类数据集数据坐标系
                IEnumDataset pEnumDataset = pWS.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset);
                IDataset pDataSet = null;
                if (pEnumDataset != null)
                {
                    while ((pDataSet = pEnumDataset.Next()) != null)
                    {
                        if (pDataSet is IGeoDataset)
                        {
                            // The == operator compares object references here, so any dataset
                            // whose reference is a different object is altered, even when it
                            // describes the same coordinate system.
                            if (!((pDataSet as IGeoDataset).SpatialReference == pSR))
                                (pDataSet as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                        }
                    }
                }

                // Feature classes listed by the workspace are then altered the same way; a null
                // enumeration ends the method before the SQL update.
                pEnumDataset = pWS.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass);
                if (pEnumDataset == null)
                {
                    return;
                }
                while ((pDataSet = pEnumDataset.Next()) != null)
                {
                    if (pDataSet is IGeoDataset)
                    {
                        if (!((pDataSet as IGeoDataset).SpatialReference == pSR))
                            (pDataSet as IGeoDatasetSchemaEdit).AlterSpatialReference(pSR);
                    }
                }

                try
                {
                    // The GDB_SpatialRefs table is updated directly with pTolerance appended as
                    // text, and with no WHERE clause every row of the table is changed.
                    pWS.ExecuteSQL("UPDATE GDB_SpatialRefs SET XYUnits = 20000 ,XYTolerance = " + pTolerance);
                }
                catch (Exception e)
                {
                    // The SQL failure is rethrown with its message attached, so the caller sees
                    // that the precision and tolerance step failed rather than the dataset
                    // changes.
                    throw new Exception("设置坐标参考坐标精度和容差异常：" + e.Message);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion /GDB操作
        #endregion

        #region 几何转换

        public static IPolyline GeometryToPolyline(IGeometry pGeom)
        {
            // The polygon's Boundary, made of all its exterior and interior rings, is returned as
            // a polyline.
            IPolygon pPolygon = pGeom as IPolygon;
            ITopologicalOperator pPolyg = pPolygon as ITopologicalOperator;
            IPolyline pPolyline = pPolyg.Boundary as IPolyline;
            return pPolyline;
        }
        #endregion

        /// <summary>
        /// 判断第一个几何体是否包含第二个几何体
        /// </summary>
        /// <param name="pGeo1"></param>
        /// <param name="pGeo2"></param>
        /// <returns></returns>
        public static bool IsContains(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                ITopologicalOperator pTopo1 = pGeo1 as ITopologicalOperator;
                if (pTopo1 != null && !pTopo1.IsKnownSimple)
                    pTopo1.Simplify();

                ITopologicalOperator pTopo2 = pGeo2 as ITopologicalOperator;
                // pGeo2 is given pGeo1's spatial reference by plain assignment, which relabels its
                // coordinates without projecting them, unlike the projection step in IsOverlaps.
                pGeo2.SpatialReference = pGeo1.SpatialReference;
                if (pTopo2 != null && !pTopo2.IsKnownSimple)
                    pTopo2.Simplify();

                IRelationalOperator pRelationalOperator = pGeo1 as IRelationalOperator;
                if (pRelationalOperator != null)
                {
                    // Contains needs pGeo2 to lie inside pGeo1 with their interiors meeting, so a
                    // shape lying only on pGeo1's boundary gives false.
                    return pRelationalOperator.Contains(pGeo2);
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
