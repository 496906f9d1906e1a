/*
 * Runs quality rules on the DTBDLTBGX polygon records of one task polygon, identified by TBBSM and
 * stored in the SQLite database at SourcePath. It also holds two helpers that run topology or
 * neighbour analysis on a copy of an Access workspace. Every ExcuteCheck overload passes the
 * ruleMethodNames list to the inherited StartCheck. Most rule methods query rows filtered by the
 * escaped TBBSM, turn the stored egeometry JSON into ArcObjects geometry, test it and return
 * RuleEntity items. When a public rule throws, it adds its own failure entry with ErrorId set to
 * TBBSM and does not rethrow. COM geometries are released with Marshal.ReleaseComObject once they
 * are no longer used.
 */
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using GaussCalculateLibrary;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Geodatabase;
using System.IO;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Carto;
using System.Runtime.InteropServices;


namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// The rule methods read SourcePath, TBBSM, DicFeatureClass and sourceWorkSpace. None of these
    /// is declared here, so they must already hold values when a rule runs. Each public rule takes
    /// no arguments and returns a fresh list, so an empty list means that rule found nothing.
    /// </summary>
    public class TXSXCheck_DTB : RuleCheckBase_DTB
    {
        /// <summary>
        /// This is the list of rule method names that every ExcuteCheck overload hands to
        /// StartCheck. SX002, TX028 and TX029 are public rules in this class but do not appear
        /// here. Editing this list is what changes the set of names passed on.
        /// </summary>
        private List<string> ruleMethodNames = new List<string> { 
            "TX001", "TX002", "TXSXJC", "BSM001", "TX012", "TX02X", "TX990", "TX022"
            };

        /// <summary>
        /// Only the topology overload of CheckRule uses this, passing it to
        /// DataCheckTopologyHelper.CreateTopology as the dataset name.
        /// </summary>
        private string dataSetName = "TDBZSJJ";

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Single quotes are doubled so the value can sit inside a quoted SQL literal. For
            // example, a'b becomes a''b, and null becomes an empty string. Every query below that
            // puts TBBSM or a BSM into SQL passes it through here first.
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="sourePath">要素类路径</param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            // This overload and the three below do no work of their own. They differ only in what
            // they forward to StartCheck next to ruleMethodNames.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="sourePath">要素类路径</param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            // The IFeatureClass dictionary is forwarded in the workspace position.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="workspace">工作空间</param>
        /// <param name="layerNames">要素类名称集合</param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            // The workspace, layer names and dataset names are forwarded together with the rule
            // list.
            return StartCheck(workspace, ruleMethodNames, layerNames, dataSetNames);
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="tbbsm">TBBSM</param>
        /// <param name="sourePath">要素类路径</param>
        /// <param name="dicFeatureClass">要素类集合</param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> dicFeatureClass)
        {
            // The task identifier, the source path and the feature class dictionary are forwarded
            // as given.
            return StartCheck(tbbsm, sourePath, dicFeatureClass, ruleMethodNames);
        }

        /// <summary>
        /// 图形属性检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TXSXJC()
        {
            // Runs several per-polygon checks on each row of this task in a fixed order: node
            // density (TX003), sharp angle (TX010), small fragment (TX105, TX005, TX005A),
            // topology and empty parts (TX006), multi-ring polygon (TX007), compactness (TX011,
            // TX102) and a softer sharp-angle band (TX101). Each check has its own try/catch, so
            // one failing check adds its failure entry and the remaining checks still run on the
            // same row.
            List<RuleEntity> result = new List<RuleEntity>();
            // This is declared outside the try so that the finally block can release the geometry
            // of the row in progress if an exception leaves the loop early.
            IGeometry IGeomSource = null;
            try
            {
                // Reads every column because the checks below need BSM, DLBM, DDTCBZ, CZCTBBH and
                // egeometry. A missing column makes the indexers below throw, and the outer catch
                // turns that into a single TXSXJC entry.
                DataTable sourceTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select * from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "'");
                if (sourceTable == null || sourceTable.Rows.Count <= 0)
                {
                    return result;
                };
                // Stays null until the first row is handled. After that it fixes the projected
                // zone used for all later rows of this call.
                CoordinateReferenceMapping coordinateReferenceMapping = null;
                // This geographic reference, made from code 4490, is used only to project the
                // sharp-angle error point before it is written out.
                ISpatialReference spatialReference = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4490);
                foreach (DataRow drow in sourceTable.Rows)
                {
                    // A database NULL comes back as DBNull, and DBNull.ToString gives an empty
                    // string. So a NULL BSM, DLBM, DDTCBZ or CZCTBBH ends up as an empty string
                    // here.
                    string BSM = drow["BSM"] == null ? "" : drow.ItemArray[drow.Table.Columns.IndexOf("BSM")].ToString();
                    string DLBM = drow["DLBM"] == null ? "" : drow.ItemArray[drow.Table.Columns.IndexOf("DLBM")].ToString();
                    string DDTCBZ = drow["DDTCBZ"] == null ? "" : drow.ItemArray[drow.Table.Columns.IndexOf("DDTCBZ")].ToString();
                    string czctbbh = drow["CZCTBBH"] == null ? "" : drow.ItemArray[drow.Table.Columns.IndexOf("CZCTBBH")].ToString();
                    IArea area = null;

                    // For the first row, the polygon is built with code 4490 and the flag true.
                    // The zone chosen is the first entry of ListCoordinateReference whose MinX and
                    // MaxX bracket the centroid X, exclusive at both ends. The polygon is then
                    // projected into that zone. If no entry matches, the mapping is null and
                    // reading WKID throws. The outer catch then adds one TXSXJC entry, and no
                    // further rows are processed.
                    if (coordinateReferenceMapping == null)
                    {
                        IGeomSource = GeometryConvertHelper.ConverJsonToIGeoemtry(drow["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                        area = IGeomSource as IArea;
                        coordinateReferenceMapping = CoordinateHelper.ListCoordinateReference.FirstOrDefault(x => area.Centroid.X > x.MinX && area.Centroid.X < x.MaxX);
                        IGeomSource.Project(GeometryConvertHelper.CreateProjectedCoordinateSystem(coordinateReferenceMapping.WKID));
                    }
                    else
                    {
                        // Later rows are built directly with the first row's zone WKID and the
                        // flag false. So every row in one call is measured in the zone picked from
                        // the first row's centroid, even if a later row lies outside that zone's X
                        // range.
                        IGeomSource = GeometryConvertHelper.ConverJsonToIGeoemtry(drow["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, coordinateReferenceMapping.WKID, false);
                    }


                    // Simplifying comes before every measurement, so area, perimeter, point count,
                    // angles and the simplicity test all see the simplified shape, not the stored
                    // JSON.
                    GeometryConvertHelper.SimplifyGeometry(IGeomSource);
                    area = IGeomSource as IArea;
                    // This is the polygon's total boundary length in the projected units. It is
                    // shared by the density check and both area-to-perimeter checks.
                    var length = ((IPolygon)IGeomSource).Length;

                    #region 节点密度

                    try
                    {
                        // Land class codes starting with 99 or 88 are skipped by every check in
                        // this loop. The sharp-angle and compactness checks also skip rows whose
                        // CZCTBBH is not empty.
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88"))
                        {
                            var count = ((IPointCollection)IGeomSource).PointCount;
                            // Average segment length is estimated as perimeter divided by (points
                            // minus 1). For example, 400 over 9 points gives 50 and passes, while
                            // 400 over 3 points gives 200, which is above 70, and is flagged. This
                            // is double arithmetic, so it never throws. One point with a positive
                            // length gives infinity and is flagged; zero length over one point
                            // gives NaN, which fails both comparisons and is not flagged.
                            double density = length / (count - 1);
                            if (density < 1 || density > 70)
                            {
                                result.Add(new RuleEntity
                                {
                                    CheckObject = "单图斑建库成果",
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在节点密度不符合要求图斑",
                                    ErrorType = "一类错误",
                                    RuleCode = "TX003",
                                    RuleName = "图形节点密度检查",
                                    RuleContent = "若图斑存在节点密度过于稀疏、稠密（平均节点密度<1米，或大于70米）的情况，认定为错误图斑。"
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failure entries in this method use the task TBBSM as ErrorId and leave
                        // BGFWBSM unset. A failure is told apart from a finding by the "规则检查失败"
                        // suffix in ErrorTip.
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在节点密度不符合要求图斑规则检查失败：" + ex.Message,
                            ErrorType = "一类错误",
                            RuleCode = "TX003",
                            RuleName = "图形节点密度检查",
                            RuleContent = "若图斑存在节点密度过于稀疏、稠密（平均节点密度<1米，或大于70米）的情况，认定为错误图斑。"
                        });
                    }
                    #endregion
                    #region 尖锐角及局部狭长检查
                    // The minimum angle is computed once per row and read by two bands: [0,10)
                    // gives TX010 and [10,20) gives TX101. A clone is passed so that GetMinAngle
                    // works on its own copy and not on IGeomSource. A negative result falls in
                    // neither band.
                    string errorJson = string.Empty;
                    ESRI.ArcGIS.esriSystem.IClone cloneGeom = IGeomSource as ESRI.ArcGIS.esriSystem.IClone;
                    double result_MinAngle = CommonHelper.GetMinAngle(cloneGeom.Clone() as IGeometry, out errorJson);
                    // GetMinAngle fills errorJson with a point when it has one. That point is
                    // rebuilt with code 4490 and the flag true, projected to the 4490 reference
                    // and serialised again. Both sharp-angle entries attach it as GeometryType 1.
                    // When errorJson is blank, those entries carry an empty Geometry.
                    if (!string.IsNullOrWhiteSpace(errorJson))
                    {
                        IGeometry errorGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(errorJson, esriGeometryType.esriGeometryPoint, 4490, true);
                        (errorGeo as IGeometry2).Project(spatialReference);
                        errorJson = GeometryConvertHelper.GeometryToJsonString(errorGeo);
                    }

                    #region
                    try
                    {
                        // A row with any CZCTBBH value is exempt from this check, from both
                        // compactness checks and from TX101.
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88") && string.IsNullOrEmpty(czctbbh))
                        {

                            // Example: an angle of 7.5 falls in [0,10) and gives TX010 here. An
                            // angle of 12 fails this test and is caught later by the [10,20) TX101
                            // test. An angle of exactly 10 belongs only to TX101.
                            if (result_MinAngle < 10 && result_MinAngle >= 0)
                            {
                                result.Add(new RuleEntity
                                {
                                    CheckObject = "单图斑建库成果",
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在尖锐角或局部狭长错误图斑",
                                    ErrorType = "二类错误",
                                    RuleCode = "TX010",
                                    RuleName = "尖锐角及局部狭长检查",
                                    RuleContent = "图层内若存在一个角度小于10度，或局部狭长的图斑，认定为错误图斑。",
                                    Geometry = errorJson,
                                    GeometryType = 1
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在尖锐角或局部狭长错误图斑规则检查失败：" + ex.Message,
                            ErrorType = "二类错误",
                            RuleCode = "TX010",
                            RuleName = "尖锐角及局部狭长检查",
                            RuleContent = "图层内若存在一个角度小于10度，或局部狭长的图斑，认定为错误图斑。"
                        });
                    }
                    #endregion
                    #endregion

                    #region 碎面多边形检查
                    try
                    {
                        if (!DLBM.StartsWith("88") && !DLBM.StartsWith("99"))
                        {
                            // Polygons with these land class codes are exempt from the 30 square
                            // unit fragment test. Matching is exact, so 1107A must appear as its
                            // own entry.
                            List<string> dlbmList = new List<string> { "1001", "1002", "1003", "1004", "1006", "1009", "1101", "1107", "1107A", "1203" };
                            // Below 30 square units, DDTCBZ chooses the rule code: 1303 or 1304
                            // gives TX105, and any other value, including empty, gives TX005.
                            if (!dlbmList.Contains(DLBM) && area.Area < 30)
                            {
                                // The same variable is reassigned here. When this branch runs,
                                // dlbmList holds only 1303 and 1304 from this point on. The
                                // area-below-10 test further down then checks DLBM against those
                                // two codes rather than against the exemption list.
                                dlbmList = new List<string> { "1303", "1304" };
                                if (dlbmList.Contains(DDTCBZ))
                                {
                                    result.Add(new RuleEntity
                                    {
                                        CheckObject = "单图斑建库成果",
                                        ErrorId = BSM,
                                        BGFWBSM = BSM,
                                        ErrorTip = "【DTBDLTBGX】存在不够上图面积的图斑",
                                        ErrorType = "二类错误",
                                        RuleCode = "TX105",
                                        RuleName = "碎面多边形检查",
                                        RuleContent = "DTBDLTBGX层中，除地类编码为1001、1002、1003、1004、1006、1009、1101、1107、1107A、1203外的其它图斑，若单独图层代码为1303、1304，存在面积小于30平方米的图斑，认定为错误图斑"
                                    });
                                }
                                else
                                {
                                    result.Add(new RuleEntity
                                    {
                                        CheckObject = "单图斑建库成果",
                                        ErrorId = BSM,
                                        BGFWBSM = BSM,
                                        ErrorTip = "【DTBDLTBGX】存在不够上图面积的图斑",
                                        ErrorType = "二类错误",
                                        RuleCode = "TX005",
                                        RuleName = "碎面多边形检查",
                                        RuleContent = "DTBDLTBGX层中，除地类编码为1001、1002、1003、1004、1006、1009、1101、1107、1107A、1203外的其它图斑，若单独图层代码不为1303、1304，存在面积小于30平方米的图斑，认定为错误图斑"
                                    });
                                }
                            }
                            // Trace with area 8, DLBM 0101 and DDTCBZ empty: the first test gives
                            // TX005 and swaps the list, 0101 is not 1303 or 1304, and DDTCBZ is
                            // not either, so TX005A is added as well. With DDTCBZ set to 1303,
                            // only TX105 is added. With an exempt DLBM such as 1001, neither test
                            // adds anything.
                            if (!dlbmList.Contains(DLBM) && area.Area < 10)
                            {
                                dlbmList = new List<string> { "1303", "1304" };
                                if (!dlbmList.Contains(DDTCBZ))
                                {
                                    result.Add(new RuleEntity
                                    {
                                        CheckObject = "单图斑建库成果",
                                        ErrorId = BSM,
                                        BGFWBSM = BSM,
                                        ErrorTip = "【DTBDLTBGX】存在不够上图面积的图斑",
                                        ErrorType = "一类错误",
                                        RuleCode = "TX005A",
                                        RuleName = "碎面多边形检查",
                                        RuleContent = "DTBDLTBGX层中，除地类编码为1001、1002、1003、1004、1006、1009、1101、1107、1107A、1203外的其它图斑，若单独图层代码不为1303、1304，存在面积小于10平方米的图斑，认定为错误图斑"
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This failure entry always reports TX005, whichever of TX105, TX005 or
                        // TX005A was being evaluated when the exception happened.
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在不够上图面积的图斑规则检查失败：" + ex.Message,
                            ErrorType = "一类错误",
                            RuleCode = "TX005",
                            RuleName = "碎面多边形检查",
                            RuleContent = "DTBDLTBGX层中，除地类编码为1001、1002、1003、1004、1006、1009、1101、1107、1107A、1203外的其它图斑，若存在面积小于10平方米的图斑，认定为错误图斑"
                        });
                    }
                    #endregion

                    #region 重复点检查
                    try
                    {
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88"))
                        {
                            // The empty-part test applies only to polygons with more than one
                            // part. For a single-part polygon, the simplicity test below is the
                            // only TX006 check.
                            IGeometryCollection IGeomCollection = IGeomSource as IGeometryCollection;
                            if (IGeomCollection.GeometryCount > 1)
                            {
                                for (int i = 0; i < IGeomCollection.GeometryCount; i++)
                                {
                                    var geo = IGeomCollection.Geometry[i];
                                    IArea temparea = geo as IArea;
                                    // A part that is not IArea, or whose area is zero, gives one
                                    // TX006 entry. The break stops the loop, so a polygon gets at
                                    // most one empty-part entry however many empty parts it has.
                                    if (temparea == null || Math.Abs(temparea.Area) == 0)
                                    {

                                        result.Add(new RuleEntity
                                        {
                                            ErrorTip = "【DTBDLTBGX】图形为多部件图形，且存在为空的部件！",
                                            ErrorId = BSM,
                                            BGFWBSM = BSM,
                                            CheckObject = "单图斑建库成果",
                                            ErrorType = "一类错误",
                                            RuleCode = "TX006",
                                            RuleName = "图形内拓扑检查",
                                            RuleContent = "面层内要素若存在图形错误，认定为错误图斑"

                                        });
                                        break;
                                    }
                                }
                            }
                            ITopologicalOperator3 topological = (IGeomSource as ITopologicalOperator3);
                            esriNonSimpleReasonEnum reson = esriNonSimpleReasonEnum.esriNonSimpleOK;
                            // Setting IsKnownSimple to false makes ArcObjects re-evaluate
                            // simplicity rather than rely on a cached flag, which SimplifyGeometry
                            // may have set earlier.
                            topological.IsKnownSimple = false;
                            // get_IsSimpleEx returns false and puts a reason in reson. Known
                            // reasons map to Chinese text, and any other reason falls back to the
                            // enum name. esriNonSimpleOK leaves type empty, so the blank test
                            // below adds no entry for it. A polygon can therefore get both an
                            // empty-part entry and a simplicity entry under TX006.
                            if (!topological.get_IsSimpleEx(out reson))
                            {
                                string type = string.Empty;
                                switch (reson)
                                {
                                    case esriNonSimpleReasonEnum.esriNonSimpleOK:
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleRingOrientation:
                                        type = "环可能方向不正确（外环 - 顺时针，内环 - 逆时针）";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleSegmentOrientation:
                                        type = "各个细分市场的方向不一致";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleShortSegments:
                                        type = "某些线段比与几何相关的空间参考的系统单位所允许的短";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections:
                                        type = "存在自相交";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing:
                                        type = "存在未关闭的环";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleEmptyPart:
                                        type = "存在空部件";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleMismatchedAttributes:
                                        type = "几何图形具有不匹配的属性";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleDiscontinuousParts:
                                        type = "几何图形包含不连续的部分";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleEmptyZValues:
                                        type = "几何图形Z值为空";
                                        break;
                                    case esriNonSimpleReasonEnum.esriNonSimpleDuplicateVertex:
                                        type = "几何图形有重复的顶点";
                                        break;
                                    default:
                                        type = reson.ToString();
                                        break;
                                }
                                if (!string.IsNullOrWhiteSpace(type))
                                {
                                    result.Add(new RuleEntity
                                    {
                                        ErrorTip = "【DTBDLTBGX】图形错误：" + type,
                                        ErrorId = BSM,
                                        BGFWBSM = BSM,
                                        CheckObject = "单图斑建库成果",
                                        ErrorType = "一类错误",
                                        RuleCode = "TX006",
                                        RuleName = "图形内拓扑检查",
                                        RuleContent = "面层内要素若存在图形错误，认定为错误图斑"
                                    });
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            ErrorTip = "【DTBDLTBGX】存在自相交图斑规则检查失败：" + ex.Message,
                            ErrorId = TBBSM,
                            CheckObject = "单图斑建库成果",
                            ErrorType = "一类错误",
                            RuleCode = "TX006",
                            RuleContent = "面层内要素若存在图形错误，认定为错误图斑",
                            RuleName = "图形内拓扑检查"
                        });
                    }
                    #endregion

                    #region 组合图斑检查
                    try
                    {
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88"))
                        {
                            // ExteriorRingBag holds one geometry per outer ring. More than one
                            // outer ring means the record holds a multi-ring polygon, and it is
                            // reported as TX007. Inner rings (holes) are not counted.
                            GeometryBag exRing = ((IPolygon4)IGeomSource).ExteriorRingBag as GeometryBag;
                            IGeometryCollection gc = exRing as IGeometryCollection;
                            if (gc.GeometryCount > 1)
                            {
                                result.Add(new RuleEntity
                                {
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在组合图斑",
                                    CheckObject = "单图斑建库成果",
                                    ErrorType = "一类错误",
                                    RuleCode = "TX007",
                                    RuleContent = "面层内要素若存在组合图斑，认定为错误图斑",
                                    RuleName = "组合图斑检查"
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在组合图斑规则检查失败：" + ex.Message,
                            CheckObject = "单图斑建库成果",
                            ErrorType = "一类错误",
                            RuleCode = "TX007",
                            RuleContent = "面层内要素若存在组合图斑，认定为错误图斑",
                            RuleName = "组合图斑检查"
                        });
                    }
                    #endregion
                    #region 图斑不规则检查
                    try
                    {
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88") && string.IsNullOrEmpty(czctbbh))
                        {
                            // These exempt codes include the A-suffixed variants, unlike the
                            // fragment exemption list, and include neither 1203 nor 1107A-only
                            // forms.
                            var DLBM_List = new List<string>() { "1001", "1001A", "1002", "1002A", "1003", "1003A", "1004", "1004A", "1006", "1009", "1101", "1107", "1107A" };
                            // Area divided by perimeter measures compactness in projected units. A
                            // 10 by 10 square gives 100/40 = 2.5 and passes. A 0.1 by 100 strip
                            // gives 10/200.2 ≈ 0.05, which is below 0.2 and gives TX011. A 1 by
                            // 100 strip gives 100/202 ≈ 0.50 and falls in the TX102 band below.
                            if (area.Area / length < 0.2 && !DLBM_List.Contains(string.IsNullOrWhiteSpace(DLBM) ? "" : DLBM.ToString()))
                            {
                                result.Add(new RuleEntity
                                {
                                    CheckObject = "单图斑建库成果",
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在图形不规则的错误图斑",
                                    ErrorType = "二类错误",
                                    RuleCode = "TX011",
                                    RuleName = "不规则图形检查",
                                    RuleContent = "除地类编码为1001、1001A、1002、1002A、1003、1003A、1004、1004A、1006、1009、1101、1107、1107A的图斑外，图层内若存在面积/周长<0.2的图斑，认定为错误图斑"
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在图形不规则的错误图斑规则检查失败：" + ex.Message,
                            ErrorType = "二类错误",
                            RuleCode = "TX011",
                            RuleName = "不规则图形检查",
                            RuleContent = "除地类编码为1001、1001A、1002、1002A、1003、1003A、1004、1004A、1006、1009、1101、1107、1107A的图斑外，图层内若存在面积/周长<0.2的图斑，认定为错误图斑"
                        });
                    }
                    #endregion

                    #region
                    try
                    {
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88") && string.IsNullOrEmpty(czctbbh))
                        {

                            // This is the softer sharp-angle band, from 10 inclusive to 20
                            // exclusive. It shares errorJson with TX010, so both kinds of entry
                            // point to the same location.
                            if (result_MinAngle < 20 && result_MinAngle >= 10)
                            {
                                result.Add(new RuleEntity
                                {
                                    CheckObject = "单图斑建库成果",
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在尖锐角或局部狭长错误图斑，需核实",
                                    ErrorType = "二类错误",
                                    RuleCode = "TX101",
                                    RuleName = "尖锐角及局部狭长检查",
                                    RuleContent = "图层内若存在一个角度大于等于10度且小于20度，或局部狭长的图斑，认定为错误图斑",
                                    Geometry = errorJson,
                                    GeometryType = 1
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在尖锐角或局部狭长错误图斑，需核实规则检查失败：" + ex.Message,
                            ErrorType = "二类错误",
                            RuleCode = "TX101",
                            RuleName = "尖锐角及局部狭长检查",
                            RuleContent = "图层内若存在一个角度大于等于10度且小于20度，或局部狭长的图斑，认定为错误图斑"
                        });
                    }
                    #endregion
                    #region 图形不规则
                    try
                    {
                        if (!DLBM.StartsWith("99") && !DLBM.StartsWith("88") && string.IsNullOrEmpty(czctbbh))
                        {
                            var DLBM_List = new List<string>() { "1001", "1001A", "1002", "1002A", "1003", "1003A", "1004", "1004A", "1006", "1009", "1101", "1107", "1107A" };
                            // This band, from 0.2 inclusive to 1.2 exclusive, starts exactly where
                            // TX011 stops. A polygon therefore gets at most one of the two codes.
                            // Example: 0.2 gives TX102, and 0.19 gives TX011.
                            if (0.2 <= area.Area / length && area.Area / length < 1.2 && !DLBM_List.Contains(DLBM == null ? "" : DLBM.ToString()))
                            {
                                result.Add(new RuleEntity
                                {
                                    CheckObject = "单图斑建库成果",
                                    ErrorId = BSM,
                                    BGFWBSM = BSM,
                                    ErrorTip = "【DTBDLTBGX】存在图形不规则的错误图斑",
                                    ErrorType = "二类错误",
                                    RuleCode = "TX102",
                                    RuleName = "不规则图形检查",
                                    RuleContent = "除地类编码为1001、1001A、1002、1002A、1003、1003A、1004、1004A、1006、1009、1101、1107、1107A的图斑外，图层内若存在0.2≤面积/周长<1.2的图斑，认定为错误图斑"
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            ErrorTip = "【DTBDLTBGX】存在图形不规则的错误图斑规则检查失败：" + ex.Message,
                            ErrorType = "二类错误",
                            RuleCode = "TX102",
                            RuleName = "不规则图形检查",
                            RuleContent = "除地类编码为1001、1001A、1002、1002A、1003、1003A、1004、1004A、1006、1009、1101、1107、1107A的图斑外，图层内若存在0.2≤面积/周长<1.2的图斑，认定为错误图斑"
                        });
                    }
                    #endregion

                    #region 释放内存
                    // The row geometry is released at the end of each pass and the variable set to
                    // null. This stops the finally block from releasing the same object a second
                    // time when the loop ends normally.
                    if (IGeomSource != null)
                    {
                        Marshal.ReleaseComObject(IGeomSource);
                        IGeomSource = null;
                    }
                    #endregion
                }



            }
            catch (Exception ex)
            {
                // Entries already added for earlier rows stay in the result. This single entry
                // marks that processing stopped partway through.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "单图斑建库成果",
                    ErrorId = TBBSM,
                    ErrorTip = "【DTBDLTBGX】图形属性检查异常：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TXSXJC",
                    RuleName = "图形属性检查",
                    RuleContent = "图形属性检查。"
                };
                result.Add(ruleEntity);
            }
            finally
            {
                // This only runs on an object when an exception left a row before its own release
                // step.
                if (IGeomSource != null)
                {
                    Marshal.ReleaseComObject(IGeomSource);
                }
            }
            return result;
        }
        /// <summary>
        ///单时相图层内部要素不可相互重叠
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TX001()
        {
            // Reports whether any non-99/88 polygon of this task intersects any other polygon in
            // the whole layer, whatever its task. It returns right after the first overlap, so it
            // produces at most one TX001 entry, located at the overlap outline.
            List<RuleEntity> result = new List<RuleEntity>();
            IGeometry sourceGeo = null;
            IGeometry compareGeo = null;
            try
            {
                // Columns are read by position later: 0 is egeometry, 1 is bsm and 2 is dlbm.
                // Changing the select order would change what every index refers to.
                DataTable sourceTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry,bsm,dlbm from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "'");
                if (sourceTable == null || sourceTable.Rows.Count <= 0)
                {
                    return result;
                }
                ISpatialReference spatialReference = new SpatialReferenceEnvironmentClass().CreateSpatialReference(4490);
                // The comparison set is the whole table with no TBBSM filter. So overlaps with
                // polygons of other tasks are also found, and the cost grows with task rows times
                // all rows.
                DataTable compareTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry,bsm from dtbdltbgx");
                for (int i = 0; i < sourceTable.Rows.Count; i++)
                {
                    // A DBNull or non-string dlbm gives null from the as cast. StartsWith then
                    // throws, and the catch records a TX001 failure entry.
                    if ((sourceTable.Rows[i][2] as string).StartsWith("99") || (sourceTable.Rows[i][2] as string).StartsWith("88"))
                    {
                        continue;
                    }
                    sourceGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(sourceTable.Rows[i][0] as string, esriGeometryType.esriGeometryPolygon, 4490, true);
                    for (int j = 0; j < compareTable.Rows.Count; j++)
                    {
                        // A row is not compared with itself. Skipping is by BSM value, so other
                        // rows that share this BSM are skipped too.
                        if (compareTable.Rows[j][1].Equals(sourceTable.Rows[i][1]))
                            continue;
                        compareGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(compareTable.Rows[j][0] as string, esriGeometryType.esriGeometryPolygon, 4490, true);
                        // Disjoint pairs are released and skipped. Whether a shared edge alone
                        // counts as non-empty depends on CommonHelper.InterSect.
                        IGeometry interSectGeo = CommonHelper.InterSect(sourceGeo, compareGeo);
                        if (interSectGeo.IsEmpty)
                        {
                            Marshal.ReleaseComObject(compareGeo);
                            continue;
                        }
                        // The overlap is turned into a polyline, projected to the 4490 reference
                        // and serialised. The entry therefore carries the overlap as line
                        // geometry, GeometryType 2.
                        IPolyline polyline = CommonHelper.GeometryToPolyline(interSectGeo);
                        (polyline as IGeometry2).Project(spatialReference);
                        string geoJson = GeometryConvertHelper.GeometryToJsonString(polyline);
                        result.Add(
                            new RuleEntity
                            {
                                ErrorTip = "【DTBDLTBGX】图层内存在相互重叠要素",
                                ErrorId = TBBSM,
                                CheckObject = "单图斑建库成果",
                                ErrorType = "一类错误",
                                RuleCode = "TX001",
                                RuleContent = "若同一图层内存在面与面重叠（包括完全重叠与部分重叠，容差超过0.0001米）的图斑，认定为错误图斑",
                                RuleName = "图斑重叠检查",
                                GeometryType = 2,
                                Geometry = geoJson
                            }
                            );
                        return result;
                    }
                    Marshal.ReleaseComObject(sourceGeo);
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    ErrorTip = "【DTBDLTBGX】图层内存在相互重叠要素规则检查失败：" + ex.Message,
                    ErrorId = TBBSM,
                    CheckObject = "单图斑建库成果",
                    ErrorType = "一类错误",
                    RuleCode = "TX001",
                    RuleContent = "若同一图层内存在面与面重叠（包括完全重叠与部分重叠，容差超过0.0001米）的图斑，认定为错误图斑",
                    RuleName = "图斑重叠检查"
                };
                result.Add(ruleEntity);
            }

            return result;
        }
        /// <summary>
        /// 相同属性相邻图斑
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TX002()
        {
            // Finds polygons of this task that share all grouping attributes with a neighbouring
            // polygon. Pairs where neither polygon has a county remark (bz) go under TX002. Every
            // other adjacent pair goes under TX027.
            List<RuleEntity> result = new List<RuleEntity>();
            IGeometry source = null, dest = null;
            try
            {

                // Groups by the eight attribute columns and keeps only groups with two or more
                // rows, each as a comma-joined BSM list. For example, three rows with identical
                // attributes give one row like a,b,c, while a polygon whose attributes are unique
                // produces no row.
                DataTable sourceTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select group_concat(bsm) as bsmstr,dlbm from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "' group by dlbm,zzsxdm,tbxhdm,gdlx,ddtcbz,czcsxm,xzdwkd,ljlx having count(1)>1");
                if (sourceTable == null || sourceTable.Rows.Count <= 0)
                    return result;
                HashSet<string> hashsetA = new HashSet<string>();
                HashSet<string> hashsetB = new HashSet<string>();
                foreach (DataRow drow in sourceTable.Rows)
                {
                    // drow[1] is the group's dlbm. A null value throws on StartsWith, just as in
                    // TX001.
                    if ((drow[1] as string).StartsWith("99") || (drow[1] as string).StartsWith("88"))
                    {
                        continue;
                    }
                    List<string> bsmList = (drow[0] as string).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    // The geometries are reloaded by BSM alone, so any row with one of these BSM
                    // values is included, whatever its task. Columns by position: 0 is egeometry,
                    // 1 is bz and 2 is bsm.
                    DataTable compareTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry,bz,bsm from dtbdltbgx where BSM in ('" + string.Join("','", bsmList.Select(x => EscapeSql(x))) + "') ");
                    for (int i = 0; i < compareTable.Rows.Count; i++)
                    {
                        source = GeometryConvertHelper.ConverJsonToIGeoemtry(compareTable.Rows[i][0] as string, esriGeometryType.esriGeometryPolygon, 4490, true);
                        string sourceBsm = compareTable.Rows[i][2] + string.Empty;
                        string sourceXJBZ = compareTable.Rows[i][1] + string.Empty;
                        // Each unordered pair is tested once, with j starting after i. A group of
                        // three rows gives the pairs (0,1), (0,2) and (1,2).
                        for (int j = i + 1; j < compareTable.Rows.Count; j++)
                        {
                            dest = GeometryConvertHelper.ConverJsonToIGeoemtry(compareTable.Rows[j][0] as string, esriGeometryType.esriGeometryPolygon, 4490, true);
                            if (!CommonHelper.IsAdjacent(source, dest))
                            {
                                Marshal.ReleaseComObject(dest);
                                continue;
                            }
                            string destXJBZ = compareTable.Rows[j][1] + string.Empty;
                            // A pair goes to set A only when the source remark is empty and equal
                            // to the target's, which means both are empty. Otherwise it goes to
                            // set B. Only the source, the earlier row of the pair, is recorded.
                            // The later row appears only if it is the source of another adjacent
                            // pair. A BSM can end up in both sets.
                            if (string.IsNullOrEmpty(sourceXJBZ) && sourceXJBZ == destXJBZ)
                                hashsetA.Add(sourceBsm);
                            else
                                hashsetB.Add(sourceBsm);

                        }
                        Marshal.ReleaseComObject(source);
                    }
                }
                // Each BSM in set A becomes one TX002 entry. Because it is a HashSet, a polygon
                // adjacent to several matching neighbours is still reported only once.
                foreach (string errorbsm in hashsetA)
                {
                    result.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = errorbsm,
                        BGFWBSM = errorbsm,
                        ErrorTip = "同一任务图斑下的单图斑成果，若为相邻相同属性图斑，应合并上图",
                        ErrorType = "一类错误",
                        RuleCode = "TX002",
                        RuleContent = "对于DTBDLTBGX层中的图斑，若其地类编码、种植属性代码、图斑细化代码、耕地类型、单独图层代码、城镇村属性码与同一任务包下相邻的其他单图斑均相同的图斑进行提取，若相应图斑的“县级备注”字段均为空，判定为错误图斑",
                        RuleName = "相同属性相邻图斑合并情况检查"
                    });
                }
                // Each BSM in set B becomes one TX027 entry, with second-class severity, for
                // manual checking against the remark.
                foreach (string errorbsm in hashsetB)
                {
                    result.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = errorbsm,
                        BGFWBSM = errorbsm,
                        ErrorTip = "同一任务图斑下的单图斑成果，若为相邻相同属性图斑，依据“县级备注”字段核实是否需要合并上图",
                        ErrorType = "二类错误",
                        RuleCode = "TX027",
                        RuleContent = "对于DTBDLTBGX层中的图斑，若其地类编码、种植属性代码、图斑细化代码、耕地类型、单独图层代码、城镇村属性码与同一任务包下相邻的其他单图斑均相同的图斑进行提取，若相应图斑的“县级备注”字段不为空，判定为错误图斑",
                        RuleName = "相同属性相邻图斑合并情况检查"
                    });
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    ErrorTip = "TX002规则检查失败：" + ex.Message,
                    ErrorId = TBBSM,
                    CheckObject = "DTBDLTBGX",
                    ErrorType = "一类错误",
                    RuleCode = "TX002",
                    RuleContent = "对于DTBDLTBGX层中的图斑，若其地类编码、种植属性代码、图斑细化代码、耕地类型、单独图层代码、城镇村属性码与同一任务包下相邻的其他单图斑均相同，认定为错误图斑。",
                    RuleName = "相同属性相邻图斑合并情况检查"
                };
                result.Add(ruleEntity);
            }
            finally
            {
                // On normal completion both variables still point at objects released inside the
                // loop, so these calls only matter after an exception.
                if (source != null)
                {
                    Marshal.ReleaseComObject(source);
                }
                if (dest != null)
                {
                    Marshal.ReleaseComObject(dest);
                }
            }
            return result;
        }

        /// <summary>
        /// 图斑标识码存在重复
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BSM001()
        {
            List<RuleEntity> result = new List<RuleEntity>();
            try
            {
                // Rows with dlbm 9904 are left out before grouping. Each BSM value that occurs
                // more than once among the other rows of this task gives exactly one entry,
                // however many copies it has.
                DataTable sourceTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "SELECT BSM FROM DTBDLTBGX WHERE TBBSM ='" + EscapeSql(TBBSM) + "' AND dlbm<>'9904' GROUP BY BSM having count(1)>1");
                if (sourceTable != null && sourceTable.Rows.Count > 0)
                {
                    foreach (DataRow drow in sourceTable.Rows)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = drow[0].ToString(),
                            BGFWBSM = drow[0].ToString(),
                            ErrorTip = "【DTBDLTBGX】内图斑标识码不唯一",
                            ErrorType = "一类错误",
                            RuleCode = "BSM001",
                            RuleName = "标识码唯一性检查",
                            RuleContent = "图层内图斑标识码若不唯一，认定为错误图斑。"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "单图斑建库成果",
                    ErrorId = TBBSM,
                    ErrorTip = "【DTBDLTBGX】内图斑标识码不唯一规则检查失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "BSM001",
                    RuleName = "标识码唯一性检查",
                    RuleContent = "图层内图斑标识码若不唯一，认定为错误图斑。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }


        /// <summary>
        /// 外业任务图斑与单图斑范围不一致——已建库任务的工作量是否满足实地应调查监测图斑总面积0.15‰
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TX012()
        {
            List<RuleEntity> result = new List<RuleEntity>();
            HashSet<string> IDList = new HashSet<string>();
            List<IGeometry> XJTBList = null;
            try
            {
                // Sums the absolute tbmj of this task's polygons, leaving out tasks whose TBBSM
                // characters 7 to 10 (SQLite substr is 1-based) read ZZBG. It then joins the WYRW
                // task row and keeps it only when abs(MJ*0.0015/C.tbmj) < 0.8. Any row returned
                // means the area test failed.
                string sql = "select C.TBBSM,B.MJ,C.jcmj " +
                                " from (SELECT TBBSM,sum(abs(A.tbmj)) as MJ FROM DTBDLTBGX A where TBBSM='" + EscapeSql(TBBSM) + "' AND substr(TBBSM,7,4)<>'ZZBG') as b" +
                                " left join WYRW c on c.TBBSM=b.TBBSM" +
                                " WHERE abs(B.MJ*0.0015/C.tbmj)<0.8";

                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // When the area test fails, the geometric test is skipped and one TX012 entry is
                // returned.
                if (dt != null && dt.Rows.Count > 0) {
                    result.Add(new RuleEntity
                    {
                        CheckObject = "单图斑建库成果",
                        ErrorId = TBBSM,
                        BGFWBSM = TBBSM,
                        ErrorTip = "下发任务图斑未完全响应",
                        ErrorType = "二类错误",
                        RuleCode = "TX012",
                        RuleName = "单图斑待上报范围规范性检查",
                        RuleContent = "（1）将同一任务图斑下所有单图斑成果的面积和记为A；任务图斑面积记为B；当A/B的比例小于90%时，认定为错误图斑。或（2）将任务图斑擦除同一任务图斑下所有单图斑成果，剩余部分进行打散为各个小图斑，若存在某一小图斑的面积≥50平方米，认定为错误图斑。"
                    });
                    return result;
                }

                // The task polygon must appear in WYRW exactly once. Zero rows or duplicate rows
                // throw, and the catch turns that into a TX012 failure entry.
                dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry from WYRW WHERE TBBSM ='" + EscapeSql(TBBSM) + "'");
                if (!(dt != null && dt.Rows.Count == 1))
                {
                    throw new Exception("WYRW表未找到TBBSM=" + TBBSM + "的外业任务图斑！");
                }
                IGeometry XJTBGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(dt.Rows[0][0].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);


                // No polygons for this task, or a ZZBG task, ends the rule here with no entry.
                dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry from DTBDLTBGX WHERE TBBSM ='" + EscapeSql(TBBSM) + "' AND substr(TBBSM,7,4)<>'ZZBG'");
                if (!(dt != null && dt.Rows.Count > 0))
                    return result;
                ITopologicalOperator union = null;
                // All polygons of the task are merged one by one, so union ends up holding the
                // union of every row's geometry.
                foreach (DataRow drow in dt.Rows)
                {
                    IGeometry DTBGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(drow[0].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                    if (union == null)
                    {
                        union = DTBGeo as ITopologicalOperator;
                    }
                    else
                    {
                        union = union.Union(DTBGeo) as ITopologicalOperator;
                    }
                }
                // union stays null only if no row produced a geometry the as cast could use. That
                // case is reported as an unanswered task.
                if (union == null)
                {
                    result.Add(new RuleEntity
                    {
                        CheckObject = "单图斑建库成果",
                        ErrorId = TBBSM,
                        BGFWBSM = TBBSM,
                        ErrorTip = "下发任务图斑未完全响应",
                        ErrorType = "二类错误",
                        RuleCode = "TX012",
                        RuleName = "单图斑待上报范围规范性检查",
                        RuleContent = "（1）将同一任务图斑下所有单图斑成果的面积和记为A；任务图斑面积记为B；当A/B的比例小于90%时，认定为错误图斑。"
                    });
                    return result;
                }
                IGeometry DTBDLTBGXunion = union as IGeometry;
                // The remainder of the task area is split into single parts. Any part of 200 square
                // metres or more (ellipsoidal area) is reported once; the loop breaks after the
                // first such part.
                XJTBList = CommonHelper.DifferenceWithSingle(XJTBGeo, DTBDLTBGXunion);
                // Empty or null parts are ignored. A part that meets the area threshold adds one
                // entry and stops the loop.
                foreach (IGeometry geo in XJTBList)
                {
                    if (geo == null || geo.IsEmpty)
                        continue;
                    if (RuleCommon.GetArea(geo) >= 200)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "单图斑建库成果",
                            ErrorId = TBBSM,
                            BGFWBSM = TBBSM,
                            ErrorTip = "下发任务图斑未完全响应",
                            ErrorType = "二类错误",
                            RuleCode = "TX012",
                            RuleName = "单图斑待上报范围规范性检查",
                            RuleContent = "（2）将同一任务图斑下所有单图斑成果擦除任务图斑，剩余部分进行打散为各个小图斑，若存在某一小图斑的面积≥200平方米，认定为错误图斑。"
                        });
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "单图斑建库成果",
                    ErrorId = TBBSM,
                    ErrorTip = "下发任务图斑未完全响应规则检查失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TX012",
                    RuleName = "单图斑待上报范围规范性检查",
                    RuleContent = "（1）将同一任务图斑下所有单图斑成果的面积和记为A；任务图斑面积记为B；当A/B的比例小于90%时，认定为错误图斑；（2）将同一任务图斑下所有单图斑成果擦除任务图斑，剩余部分进行打散为各个小图斑，若存在某一小图斑的面积≥200平方米，认定为错误图斑。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }

        /// <summary>
        /// 扣除地类编码只能为1203、1207或空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> SX002()
        {
            // SX002 checks that KCDLBM for this task is empty, 1203 or 1207, and gives one entry
            // per row that is not. It is not in ruleMethodNames.
            List<RuleEntity> result = new List<RuleEntity>();
            try
            {

                // Under SQL rules, NOT IN gives NULL for a NULL KCDLBM, so rows where KCDLBM is
                // NULL are not selected. Only an empty string counts as allowed empty here.
                string sql = "SELECT * from DTBDLTBGX where TBBSM='" + EscapeSql(TBBSM) + "' and KCDLBM not in ('','1203','1207')";
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow drow in table.Rows)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = drow[0].ToString(),
                            ErrorTip = "扣除地类编码只能为1203、1207或空。",
                            ErrorType = "一类错误",
                            RuleCode = "SX002",
                            RuleName = "扣除地类编码规范性检查",
                            RuleContent = "当扣除地类编码值域须为1203、1207、空，其中之一，若不是，认定为错误图斑。"
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "扣除地类编码只能为1203、1207或空规则检查失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "SX002",
                    RuleName = "扣除地类编码规范性检查",
                    RuleContent = "当扣除地类编码值域须为1203、1207、空，其中之一，若不是，认定为错误图斑。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }
        /// <summary>
        /// TX028 requires that a task with land class code 9903, 9904 or 9905 has exactly one
        /// polygon, stored with the same geometry text as its WYRW task polygon. It is not in
        /// ruleMethodNames.
        /// </summary>
        public List<RuleEntity> TX028()
        {
            List<RuleEntity> result = new List<RuleEntity>();
            try
            {
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select dlbm,egeometry,bsm from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "'");
                if (dt == null || dt.Rows.Count <= 0)
                    return result;
                var specialCode = new List<string>() { "9903", "9904", "9905" };
                // With a single row, only a special code triggers the WYRW lookup. A missing WYRW
                // row throws, and the catch records a failure entry.
                if (dt.Rows.Count == 1)
                {
                    string dlbm = dt.Rows[0][0]?.ToString();
                    string bsm = dt.Rows[0][2]?.ToString();
                    if (specialCode.Contains(dlbm))
                    {
                        DataTable wyrw = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry from wyrw where tbbsm='" + EscapeSql(TBBSM) + "'");
                        if (wyrw == null || wyrw.Rows.Count <= 0)
                        {
                            throw new Exception("WYRW表中未找到TBBSM为：" + TBBSM + "的图斑");
                        }
                        // This is exact equality of the stored geometry values, compared as text.
                        // Two shapes that match in geometry but differ in vertex order or
                        // formatting are still reported.
                        if (!dt.Rows[0][1].Equals(wyrw.Rows[0][0]))
                        {
                            RuleEntity ruleEntity = new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = TBBSM,
                                BGFWBSM = bsm,
                                ErrorTip = "界线外图斑及申请灭失图斑范围必须与任务图斑范围相同",
                                ErrorType = "一类错误",
                                RuleCode = "TX028",
                                RuleName = "界线外图斑及申请灭失图斑范围检查",
                                RuleContent = "当地类编码为9903、9904或9905时，相应任务图斑范围下仅可存在一个单图斑建库成果，且图形与任务图斑范围相同。"
                            };
                            result.Add(ruleEntity);
                        }
                    }
                }
                else { 
                    // With several rows, any special code breaks the one-polygon rule. The first
                    // such row gives one entry, and the break stops further reporting.
                    foreach (DataRow drow in dt.Rows)
                    {
                        string dlbm = drow[0]?.ToString();
                        if (!specialCode.Contains(dlbm))
                            continue;
                        string bsm = drow[2]?.ToString();
                        RuleEntity ruleEntity = new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = TBBSM,
                            BGFWBSM = bsm,
                            ErrorTip = "界线外图斑及申请灭失图斑范围必须与任务图斑范围相同",
                            ErrorType = "一类错误",
                            RuleCode = "TX028",
                            RuleName = "界线外图斑及申请灭失图斑范围检查",
                            RuleContent = "当地类编码为9903、9904或9905时，相应任务图斑范围下仅可存在一个单图斑建库成果，且图形与任务图斑范围相同。"
                        };
                        result.Add(ruleEntity);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "TX028规则执行失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TX028",
                    RuleName = "界线外图斑及申请灭失图斑范围检查",
                    RuleContent = "当地类编码为9903时，相应任务图斑范围下仅可存在一个单图斑建库成果，且图形于任务图斑范围相同。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }
        /// <summary>
        /// 跨越界线图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TX029()
        {
            // TX029 reports each polygon of this task that is not contained in the union of the
            // JC_XZQ administrative areas it intersects. It is not in ruleMethodNames.
            List<RuleEntity> result = new List<RuleEntity>();
            IFeatureCursor cursor = null;
            IFeatureClass xzqClass = null;
            IGeometry sourceGeo = null;
            try
            {
                // JC_XZQ must be in DicFeatureClass and not null. Otherwise the rule throws, and
                // the catch records one failure entry.
                if (DicFeatureClass.ContainsKey("JC_XZQ") && DicFeatureClass["JC_XZQ"] != null)
                    xzqClass = DicFeatureClass["JC_XZQ"];
                else
                    throw new Exception("未找到基础库行政区图层");
                var xzqSpatialReference = (xzqClass as IGeoDataset).SpatialReference;
                if (xzqSpatialReference == null)
                    throw new Exception("基础库行政区图层坐标参考为空，质检失败！");

                ISpatialFilter sfilter = new SpatialFilterClass();
                sfilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

                DataTable sourceTable = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry,bsm from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "'");
                if (sourceTable == null || sourceTable.Rows.Count <= 0)
                {
                    return result;
                }
                foreach (DataRow row in sourceTable.Rows)
                {
                    var bsm = row["bsm"].ToString();
                    sourceGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                    // Each polygon is built with code 4490 and then projected into the reference
                    // of the administrative layer, so the filter and the containment test work in
                    // that layer's coordinates.
                    sourceGeo.Project(xzqSpatialReference);
                    IGeometryCollection geoBag = new GeometryBagClass();
                    ITopologicalOperator mergeGeo = new PolygonClass() as ITopologicalOperator;
                    sfilter.Geometry = sourceGeo;
                    // The search uses a recycling cursor, which reuses one feature object per row.
                    // ShapeCopy returns a separate geometry, so each shape put into the bag is not
                    // changed by the next NextFeature call.
                    cursor = xzqClass.Search(sfilter, true);
                    IFeature pFeature = null;
                    while ((pFeature = cursor.NextFeature()) != null)
                    {
                        // The spatial filter gives candidates, and CommonHelper.IsInterSect
                        // decides which of them go into the union.
                        if (!CommonHelper.IsInterSect(sourceGeo, pFeature.ShapeCopy))
                            continue;
                        object before = Type.Missing;
                        object after = Type.Missing;
                        geoBag.AddGeometry(pFeature.ShapeCopy, ref before, ref after);
                    }
                    Marshal.ReleaseComObject(cursor);
                    // The candidate areas are merged into one polygon, so containment is tested
                    // against their combined outline. A polygon that straddles two adjacent areas
                    // inside the union is therefore not reported.
                    mergeGeo.ConstructUnion(geoBag as IEnumGeometry);
                    IGeometry xzqRelateGeo = mergeGeo as IGeometry;
                    // The polygon is reported when it does not lie wholly inside the unioned
                    // administrative areas.
                    var result_Contains = CommonHelper.IsContains(xzqRelateGeo, sourceGeo);
                    if (!result_Contains)
                    {
                        RuleEntity ruleEntity = new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "单图斑成果存在部分位于县级行政区界线外情况，请核实是否为零米线调整图斑",
                            ErrorType = "二类错误",
                            RuleCode = "TX029",
                            RuleName = "跨越界线图斑检查",
                            RuleContent = "提取基础库XZQ层，按最外围图形形成新的的图层A。若DTBDLTBGX层图斑未完全位于图层A范围内，提示为错误图斑。"
                        };
                        result.Add(ruleEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "TX029规则执行失败：" + ex.Message,
                    ErrorType = "二类错误",
                    RuleCode = "TX029",
                    RuleName = "跨越界线图斑检查",
                    RuleContent = "提取基础库XZQ层，按最外围图形形成新的的图层A。若DTBDLTBGX层图斑未完全位于图层A范围内，提示为错误图斑。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }
        /// <summary>
        /// 99类图形检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> TX990()
        {
            // TX990 requires that a task with land class code 9902, 9903, 9904 or 9905 has one
            // polygon matching its WYRW task polygon, within an area tolerance.
            List<RuleEntity> result = new List<RuleEntity>();
            IFeatureClass jcFeatureClass = null;
            try
            {
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select dlbm,egeometry,bsm from dtbdltbgx where tbbsm='" + EscapeSql(TBBSM) + "'");
                if (dt == null || dt.Rows.Count <= 0)
                    return result;
                var specialCode = new List<string>() { "9902", "9903", "9904", "9905" };
                if (dt.Rows.Count == 1)
                {
                    string dlbm = dt.Rows[0][0]?.ToString();
                    string bsm = dt.Rows[0][2]?.ToString();
                    // The WYRW row is looked up before the land class code is checked. So for a
                    // single-polygon task, a missing WYRW row throws even when the code is not
                    // special.
                    DataTable wyrw = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, "select egeometry from wyrw where tbbsm='" + EscapeSql(TBBSM) + "'");
                    if (wyrw == null || wyrw.Rows.Count <= 0)
                    {
                        throw new Exception("WYRW表中未找到TBBSM为：" + TBBSM + "的图斑");
                    }
                    if (!specialCode.Contains(dlbm))
                        return result;
                    // If JC_DLTB is absent, jcFeatureClass stays null, and reading its
                    // SpatialReference below throws. The catch then records a TX990 failure entry.
                    if (DicFeatureClass.ContainsKey("JC_DLTB") && DicFeatureClass["JC_DLTB"] != null)
                    {
                        jcFeatureClass = DicFeatureClass["JC_DLTB"];
                    }
                    string geoStr1 = dt.Rows[0][1]?.ToString();
                    // Both geometries are built with the JC_DLTB factory code and the flag false,
                    // so both areas are measured in that same reference.
                    IGeometry tastgeo = GeometryConvertHelper.ConverJsonToIGeoemtry(geoStr1, esriGeometryType.esriGeometryPolygon, (jcFeatureClass as IGeoDataset).SpatialReference.FactoryCode, false);
                    IArea a1 = tastgeo as IArea;
                    double area1 = a1.Area;
                    string geoStr2 = wyrw.Rows[0][0]?.ToString();
                    IGeometry wyrwtastgeo = GeometryConvertHelper.ConverJsonToIGeoemtry(geoStr2, esriGeometryType.esriGeometryPolygon, (jcFeatureClass as IGeoDataset).SpatialReference.FactoryCode, false);
                    IArea a2 = wyrwtastgeo as IArea;
                    double area2 = a2.Area;
                    // The WYRW geometry is serialised again and compared with the raw stored text
                    // of the polygon.
                    string geoBsm = GeometryConvertHelper.GeometryToJsonString(wyrwtastgeo);
                    // A finding needs both a text mismatch and an area difference greater than
                    // 0.05. For example, 1000.00 against 1000.04 passes, and 1000.00 against
                    // 1000.10 is reported. Equal text never reports.
                    if (!geoStr1.Equals(geoBsm) && Math.Abs(area2 - area1) > 0.05)
                    {

                        RuleEntity ruleEntity = new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = TBBSM,
                            BGFWBSM = bsm,
                            ErrorTip = "地类为9902、9903、9904、9905的，单图斑的范围边界必须与任务图斑范围相一致",
                            ErrorType = "一类错误",
                            RuleCode = "TX990",
                            RuleName = "99类图形检查",
                            RuleContent = "地类为9902、9903、9904、9905的，单图斑的范围边界必须与任务图斑范围相一致。"
                        };
                        result.Add(ruleEntity);
                    }
                }
                else { 
                    // With several polygons in the task, any special code is reported once, for
                    // the first matching row, and the loop ends.
                    foreach (DataRow drow in dt.Rows)
                    {
                        string dlbm = drow[0]?.ToString(); 
                        if (!specialCode.Contains(dlbm))
                            continue;
                        string bsm = drow[2]?.ToString();
                        RuleEntity ruleEntity = new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = TBBSM,
                            BGFWBSM = bsm,
                            ErrorTip = "地类为9902、9903、9904、9905的，单图斑的范围边界必须与任务图斑范围相一致",
                            ErrorType = "一类错误",
                            RuleCode = "TX990",
                            RuleName = "99类图形检查",
                            RuleContent = "地类为9902、9903、9904、9905的，单图斑的范围边界必须与任务图斑范围相一致。"
                        };
                        result.Add(ruleEntity);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "TX990规则执行失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TX990",
                    RuleName = "99类图形检查",
                    RuleContent = "地类为9902、9903、9904、9905的，单图斑的范围边界必须与任务图斑范围相一致。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }


        #region 拓扑镶嵌图形检查
        /// <summary>
        /// 拓扑分析
        /// </summary>
        /// <param name="tableName">要检查的数据集</param>
        /// <param name="topologyRuleType">检查规则</param>
        /// <param name="topologyRuleName">规则名</param>
        /// <returns></returns>
        private List<RuleEntity> CheckRule(string tableName, esriTopologyRuleType topologyRuleType, string topologyRuleName)
        {
            // Runs one topology rule of the given type on tableName, using a copy of the source
            // Access database named with the _Topo.mdb suffix, and returns whatever CreateTopology
            // produces. It returns an empty list when there is no usable source file, and null
            // when the table is missing or has no features. Callers must handle both results.
            IWorkspace workspace = null;
            IWorkspaceFactory2 factory = null;
            List<RuleEntity> result = new List<RuleEntity>();
            try
            {
                // No workspace, a blank path or a missing file all give an empty list, not null.
                if (sourceWorkSpace == null || string.IsNullOrWhiteSpace(sourceWorkSpace.PathName) || !File.Exists(sourceWorkSpace.PathName))
                {
                    return result;
                }
                // The copy sits next to the source: x.mdb becomes x_Topo.mdb. It is overwritten on
                // every call, so the source file is never changed by the topology build.
                var filePath = Path.Combine(Path.GetDirectoryName(sourceWorkSpace.PathName), Path.GetFileNameWithoutExtension(sourceWorkSpace.PathName) + "_Topo.mdb");
                File.Copy(sourceWorkSpace.PathName, filePath, true);

                factory = new AccessWorkspaceFactoryClass();//实例化工厂类
                workspace = factory.OpenFromFile(filePath, 0);
                bool tableNameIsHave = (workspace as IWorkspace2).get_NameExists(esriDatasetType.esriDTFeatureClass, tableName);
                if (!tableNameIsHave)
                {
                    return null;
                }
                IDatabaseCompact dbc = (IDatabaseCompact)workspace;
                //会数据库进行压缩
                dbc.Compact();
                var tableClass = (workspace as IFeatureWorkspace).OpenFeatureClass(tableName);
                if (tableClass.FeatureCount(null) <= 0)
                {
                    return null;
                }

                // The rule covers every subtype of the one class. Origin and destination therefore
                // refer to the same feature class.
                ITopologyRule topologyRule = new TopologyRuleClass();
                topologyRule.TopologyRuleType = topologyRuleType;
                topologyRule.Name = topologyRuleName;
                topologyRule.OriginClassID = tableClass.FeatureClassID;
                topologyRule.AllOriginSubtypes = true;
                // The topology is created inside the dataset named by dataSetName in the copied
                // workspace. The entries that come back become the result of this method.
                result = DataCheckTopologyHelper.CreateTopology(new List<ITopologyRule>() { topologyRule }, workspace, new List<string>() { tableName }, this.dataSetName);
            }
            catch (Exception ex)
            {
                // The exception is passed on to the caller. Unlike the public rules, this helper
                // adds no failure entry of its own.
                throw ex;
            }
            finally
            {
                if (workspace != null)
                {
                    Marshal.ReleaseComObject(workspace);
                }
                if (factory != null)
                {
                    Marshal.ReleaseComObject(factory);
                }
            }
            return result;
        }

        /// <summary>
        /// Finds polygons in tableName that share a boundary with a neighbour having the same DLBM,
        /// TBXHDM, ZZSXDM, GDLX, DDTCBZ and CZCSXM. It works on a copy of the source database named
        /// with the _Diss.mdb suffix. As in the other overload, it returns an empty list for an
        /// unusable source path and null for a missing or empty table.
        /// </summary>
        private List<RuleEntity> CheckRule(string tableName)
        {
            IWorkspace workspace = null;
            IWorkspaceFactory2 factory = null;
            List<RuleEntity> result = new List<RuleEntity>();
            try
            {
                if (sourceWorkSpace == null || string.IsNullOrWhiteSpace(sourceWorkSpace.PathName) || !File.Exists(sourceWorkSpace.PathName))
                {
                    return result;
                }
                // The _Diss copy is overwritten on every call. The neighbour table is written into
                // this copy, not into the source.
                string disPath = Path.Combine(Path.GetDirectoryName(sourceWorkSpace.PathName), Path.GetFileNameWithoutExtension(sourceWorkSpace.PathName) + "_Diss.mdb");
                File.Copy(sourceWorkSpace.PathName, disPath, true);
                factory = new AccessWorkspaceFactoryClass();
                workspace = factory.OpenFromFile(disPath, 0);
                bool tableNameIsHave = (workspace as IWorkspace2).get_NameExists(esriDatasetType.esriDTFeatureClass, tableName);
                if (!tableNameIsHave)
                {
                    return null;
                }
                IDatabaseCompact dbc = (IDatabaseCompact)workspace;
                //会数据库进行压缩
                dbc.Compact();
                var tableClass = (workspace as IFeatureWorkspace).OpenFeatureClass(tableName);
                if (tableClass.FeatureCount(null) <= 0)
                {
                    return null;
                }
                // PolygonNeighbors writes, for each pair of neighbouring polygons, the listed
                // fields as src_ and nbr_ columns into a result table inside the copy.
                GeoprocessorHelper.PolygonNeighbors(tableClass, disPath + "//result", "BSM;DLBM;TBXHDM;ZZSXDM;GDLX;DDTCBZ;CZCSXM");

                MDBHelper db = new MDBHelper(disPath);
                db.connOpen();
                // LENGTH > 0 keeps only pairs with a shared edge, so polygons touching at a single
                // point are left out. All six attribute pairs must be equal. BSM is carried along
                // only so that it can be reported.
                DataTable dbtable = db.ExecuteDataTable("SELECT src_BSM from result where LENGTH >0 AND src_DLBM = nbr_DLBM AND src_TBXHDM = nbr_TBXHDM AND src_ZZSXDM = nbr_ZZSXDM AND src_GDLX = nbr_GDLX AND src_DDTCBZ = nbr_DDTCBZ AND src_CZCSXM = nbr_CZCSXM");
                if (dbtable != null)
                    foreach (DataRow drow in dbtable.Rows)
                    {
                        // These entries hold nothing but ErrorId, the source BSM. Because each
                        // neighbour pair can list both sides, one BSM may appear more than once.
                        RuleEntity re = new RuleEntity();
                        re.ErrorId = drow[0] + string.Empty;
                        result.Add(re);
                    }
                db.DisConn();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The copied workspace and its factory are released on every path, including the
                // early null returns and any rethrown exception.
                if (workspace != null)
                {
                    Marshal.ReleaseComObject(workspace);
                }
                if (factory != null)
                {
                    Marshal.ReleaseComObject(factory);
                }
            }
            return result;
        }
        #endregion
    }
}
