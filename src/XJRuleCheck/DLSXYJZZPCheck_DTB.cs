/*
 * Runs land-parcel quality rules for one task against a SQLite source and reports each offending
 * parcel as a RuleEntity. Most rules are a single SQL query through
 * SQLiteDBOperate.Instance.ExceDataTable on SourcePath, filtered by the TBBSM value and usually
 * skipping DLBM codes that start with 99. These queries test DTBDLTBGX parcels against photo links
 * in FJGX, photo details in WYHCFJ, change records in DTBDLTBGXGC or task rows in WYRW. JZ008,
 * JZ015 and JZ029 instead project each parcel's JSON geometry onto a reference layer from
 * DicFeatureClass, merge the intersecting features and compare the overlap with the parcel area.
 * Rules that do work wrap it in try/catch, so an exception becomes one entity keyed by TBBSM
 * rather than escaping.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.CheckHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// 地类属性一致性检查【DX-DT】
    /// </summary>
    public class DLSXYJZZPCheck_DTB : RuleCheckBase_DTB
    {
        /// <summary>
        /// Rule codes passed unchanged by all four ExcuteCheck overloads to the inherited
        /// StartCheck methods. Most entries share their name with a public rule method in this
        /// class, such as JZ001 or WYZP011. Adding, removing or reordering an entry therefore
        /// changes what every entry point requests, while the methods themselves stay untouched.
        /// </summary>
        private List<string> ruleMethodNames = new List<string>() {
                "JZ001",
                "JZ002",
                "JZ003",
                "JZ004",
                "JZ005",                             
                "JZ007",
                "JZ008",
                "JZ009",
                "JZ010",
                "JZ011",
                "JZ012",
                "JZ013",
                "WYZP011",
                "BCSM001",
                "BCSM002",
                "JZ014",
                "JZ041",
                "SM201",
                "JZ020",
                "JZ015",
                "WYZP004",
                "JZ016",
                "JZ017",
                "JZ018",
                "JZ019",
                "JZ022",
                "JZ023",
                "JZ024",
                "JZ025",
                "JZ026",
                "JZ027",
                "JZ028",
                "JZ029",
                "JZ030"
            };

        /// <summary>
        /// Doubles every single quote so the value can sit inside a single-quoted SQL literal. For
        /// example, A'B becomes A''B, and SQLite reads that back as A'B. A null input stays null
        /// through ?., and string interpolation then inserts nothing, so the literal becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Entry point for a source path plus an opened geodatabase workspace. It only forwards to
        /// StartCheck together with the rule list.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// Entry point driven by a workspace and explicit layer and dataset name lists rather than
        /// a source path. The rule list is passed between the workspace and the layer names.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            return StartCheck(workspace, ruleMethodNames, layerNames, dataSetNames);
        }

        /// <summary>
        /// Entry point where the reference layers are already opened and handed in as a
        /// name-to-feature-class map.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// Same as the map-based entry point, but it also passes a task identifier ahead of the
        /// path.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(tbbsm, sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// TB.JZ_001 耕地类图斑与举证照片逻辑性检查
        /// 对于“地类编码”字段值域为“01类”的图斑，若不存在实地举证照片，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ001()
        {
            // Result list that is filled either with one entity per offending parcel or with a
            // single failure entity.
            var list = new List<RuleEntity>();
            try
            {
                // Selects task parcels coded 0101, 0102 or 0103 that have no FJGX photo row.
                // Parcels with a 99 code are skipped, and so are parcels whose TBBSM has WYHC at
                // 1-based characters 7 to 10. The GROUP BY/HAVING count(tbbsm)>0 subquery lists
                // each TBBSM with at least one photo row. Because count ignores nulls, a NULL
                // tbbsm group is dropped there, so the NOT IN test is not turned to NULL by NULL
                // links.
                var excSql = $@"select bsm from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}'and dlbm not like '99%' and substr(TBBSM,7,4)<>'WYHC' and DLBM IN ('0101','0102','0103') and bsm not in (select tbbsm FROM FJGX group by tbbsm having count(tbbsm) >0)";

                // Runs the query against the SQLite file at SourcePath. A null table is treated
                // the same as an empty one in the next step.
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                // No rows means the rule passes, and the empty list is returned.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // The parcel BSM in the first column becomes both ErrorId and BGFWBSM, so
                        // the report can point back to that parcel.
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "耕地类图斑必须进行外业实地举证",
                            ErrorType = "一类错误",
                            RuleCode = "JZ001",
                            RuleName = "耕地类图斑与举证照片逻辑性检查",
                            RuleContent = "对于“地类编码”字段值域为“01类”的图斑，若不存在实地举证照片，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                // A failing query yields one entity whose ErrorId is the task TBBSM rather than a
                // parcel BSM, with the exception message appended to the tip.
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = $@"耕地类图斑必须进行外业实地举证规则检查失败：{e.Message}",
                    ErrorType = "一类错误",
                    RuleCode = "JZ001",
                    RuleName = "耕地类图斑与举证照片逻辑性检查",
                    RuleContent = "对于“地类编码”字段值域为“01类”的图斑，若不存在实地举证照片，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// TB.JZ_003 设施农用地图斑与举证照片逻辑性检查
        /// 对于“地类编码”字段值域为“1202”的图斑，若不存在实地举证照片照片，认定为错误图斑
        /// </summary>
        public List<RuleEntity> JZ003()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Same photo test as JZ001, but only for DLBM 1202 and without the WYHC task
                // exclusion. DISTINCT keeps one row per BSM. The alias D and the bare column names
                // refer to the same table, because SQLite matches identifiers without regard to
                // case.
                var excSql = $"select DISTINCT(d.BSM) from  DTBDLTBGX d where DLBM='1202' AND D.TBBSM='{EscapeSql(TBBSM)}'AND D.dlbm not like '99%' AND bsm not in (select tbbsm FROM FJGX group by tbbsm having count(tbbsm) >0) ";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "设施农用地图斑必须存在实地举证照片",
                            ErrorType = "一类错误",
                            RuleCode = "JZ003",
                            RuleName = "设施农用地图斑与举证照片逻辑性检查",
                            RuleContent = "对于“地类编码”字段值域为“1202”的图斑，若不存在实地举证照片照片，认定为错误图斑"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "设施农用地图斑必须存在实地举证照片" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ003",
                    RuleName = "设施农用地图斑与举证照片逻辑性检查",
                    RuleContent = "对于“地类编码”字段值域为“1202”的图斑，若不存在实地举证照片照片，认定为错误图斑"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// TB.JZ_004	 农用地变未利用地图斑与举证照片逻辑性检查
        /// 对于DTBDLTBGXGC层中，变更前地类为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的）、变更后地类编码为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，
        /// 当面积大于等于400平方米，或占原图斑面积超过30%时，若相应DTBDLTBGX层图斑“类举类型”字段不为“农变未”，认定为错误图斑。若相应DTBDLTBGX层图斑不存在实地举证照片，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ004()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Works on change records rather than parcels. A record is picked when its
                // pre-change code is in the agricultural list, its post-change code is in the
                // unused-land list, and TBBGMJ>400 or TBBGMJ/BGQTBDLMJ>0.3. Both tests are strict,
                // so an area of exactly 400 needs the ratio test. A zero BGQTBDLMJ makes SQLite
                // return NULL for the ratio, leaving only the area test. The BGHTBBSM is reported
                // if it has no photo or is not a 农变未 parcel. With no DISTINCT, two qualifying
                // records for one parcel give two entities.
                var excSql = $@"select BGHTBBSM from DTBDLTBGXGC where TBBSM='{EscapeSql(TBBSM)}' and substr(TBBSM,7,4)<>'WYHC' AND BGQDLBM IN ('0101','0102','0103','0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0303','0304','0305','0306','0307','0307K','0401','0402','0403','0403K','1006','1103','1104','1104A','1104K','1107','1107A','1202','1203') and bghdlbm in ('0404','0404A','1101','1102','1105','1106','1108','1204','1205','1206','1207') and (TBBGMJ>400 or TBBGMJ/BGQTBDLMJ>0.3) and (BGHTBBSM not in(select tbbsm FROM FJGX group by tbbsm having count(tbbsm) >0) or BGHTBBSM not in (select bsm FROM DTBDLTBGX where ljlx='农变未' and dlbm not like '99%'))";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "农用地变未利用地图斑必须标注“农变未”且存在实地举证照片",
                            ErrorType = "一类错误",
                            RuleCode = "JZ004",
                            RuleName = "农用地变未利用地图斑与举证照片逻辑性检查",
                            RuleContent = "对于DTBDLTBGXGC层中，变更前地类为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的）、变更后地类编码为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，当面积大于等于400平方米，或占原图斑面积超过30%时，若相应DTBDLTBGX层图斑“类举类型”字段不为“农变未”，认定为错误图斑。若相应DTBDLTBGX层图斑不存在实地举证照片，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "农用地变未利用地图斑必须标注“农变未”且存在实地举证照片规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ004",
                    RuleName = "农用地变未利用地图斑与举证照片逻辑性检查",
                    RuleContent = "对于DTBDLTBGXGC层中，变更前地类为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的）、变更后地类编码为0404、0404A、1108、1204、1205、1206、1207的，当面积大于等于400平方米，或占原图斑面积超过30%时，若相应DTBDLTBGX层图斑“类举类型”字段不为“农变未”，认定为错误图斑。若相应DTBDLTBGX层图斑不存在实地举证照片，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// 图斑预编号为空
        /// </summary>
        public List<RuleEntity> JZ005()
        {
            var list = new List<RuleEntity>();
            try
            {
                // SQL AND binds tighter than OR, so inside the outer brackets the conditions read
                // as A OR (B AND C) OR D. A: LJLX is filled and tbybh is empty. B AND C: the
                // parcel has photos and tbybh is empty. D: tbybh is filled, LJLX is empty and
                // there are no photos. Null and '' are treated alike for both fields. A parcel
                // with LJLX set, photos and a pre-number matches none of the three.
                var excSql = $@"SELECT BSM FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}' and dlbm not like '99%' and ((LJLX is not null and LJLX<>'' and (tbybh is null or tbybh='')) or (bsm in (select tbbsm FROM FJGX group by tbbsm having count(tbbsm) >0)) and (tbybh is null or tbybh='') or (tbybh is not null and tbybh<>'' and ((LJLX is null or LJLX='') and bsm not in (select tbbsm FROM FJGX group by tbbsm having count(tbbsm) >0))))";

                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "采用实地举证或标记“类举类型”的图斑，图斑预编号不可为空",
                            ErrorType = "一类错误",
                            RuleCode = "JZ005",
                            RuleName = "图斑预编号逻辑性检查",
                            RuleContent = "（1）若“类举类型”字段不为“空”，且图斑预编号为“空”的，判定为错误图斑。若图斑存在实地举证照片，且图斑预编号为“空”，判定为错误图斑。（2）当“图斑预编号”不为空时，“类举类型”字段为空且图斑不存在实地举证照片，认定为错误图斑"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "采用实地举证或标记“类举类型”的图斑，图斑预编号不可为空规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ005",
                    RuleName = "图斑预编号逻辑性检查",
                    RuleContent = "（1）若“类举类型”字段不为“空”，且图斑预编号为“空”的，判定为错误图斑。若图斑存在实地举证照片，且图斑预编号为“空”，判定为错误图斑。（2）当“图斑预编号”不为空时，“类举类型”字段为空且图斑不存在实地举证照片，认定为错误图斑"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// 未修改图斑是否更新
        /// </summary>
        public List<RuleEntity> JZ007()
        {
            var list = new List<RuleEntity>();
            return list;
        }

        /// <summary>
        /// 变化图斑的变更信息填写
        /// </summary>
        public List<RuleEntity> JZ008()
        {
            // The COM references are declared before the try so they can be reused across loop
            // iterations. Only the cursor is released explicitly.
            var list = new List<RuleEntity>();
            IFeatureClass dl_tbclass = null;
            IGeometry parttbGeo = null;
            IFeatureCursor featureCursor = null;
            IFeature feature = null;
            try
            {
                // Selects whole rows because egeometry, dlbm and bsm are all read later. Parcels
                // already marked 整图斑变更 are left out, as is DLBM 8801. A NULL sfgx compares to NULL
                // in SQLite and is also left out.
                var excSql = $@"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}' and dlbm not like '99%' and sfgx<>'整图斑变更' and dlbm<>'8801'";
                var dttb = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                // Returns before looking up the reference layer. A missing JC_DLTB layer therefore
                // only produces a failure entity when there are parcels to test.
                if (dttb == null || dttb.Rows.Count <= 0)
                    return list;

                // A missing key or null layer is raised as an exception, so the catch block
                // reports it as a rule failure keyed by TBBSM.
                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                dl_tbclass = DicFeatureClass["JC_DLTB"];
                // One filter is reused for every parcel, with its Geometry and WhereClause
                // overwritten on each pass.
                var spatialFilter = new SpatialFilterClass
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects
                };
                // The reference layer's spatial reference is the target of every projection, so
                // parcel and overlap areas are measured in the same units.
                var spatialReference = (dl_tbclass as IGeoDataset).SpatialReference;
                if (spatialReference == null)
                {
                    throw new Exception("基础_地类图斑数据坐标参考为空，质检失败！");
                }

                foreach (DataRow row in dttb.Rows)
                {
                    // The JSON is read as a polygon in spatial reference 4490 and then projected
                    // in place onto the reference layer's system. Without the projection, the area
                    // and the intersection would mix coordinate systems.
                    parttbGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                    parttbGeo.Project(spatialReference);

                    // Parcel area used as the denominator. A zero-area parcel with no overlap
                    // gives 0/0 = NaN, which fails the > 0.9 test.
                    var geoMjPart = parttbGeo as IArea;
                    var mjPart = geoMjPart.Area;


                    spatialFilter.Geometry = parttbGeo;
                    // Keeps only base parcels whose land class differs from this parcel's DLBM.
                    // The merged overlap is therefore the part that changed class relative to the
                    // base layer.
                    spatialFilter.WhereClause = $"DLBM<>'{EscapeSql(row["dlbm"].ToString())}'";

                    // With a recycling cursor, the returned feature object is reused on each
                    // NextFeature call. That is why ShapeCopy, not Shape, feeds the union below.
                    featureCursor = dl_tbclass.Search(spatialFilter, true);

                    ITopologicalOperator union = null;
                    // The first feature seeds the union, and each later one is merged in, giving a
                    // single geometry of all differing base parcels.
                    while ((feature = featureCursor.NextFeature()) != null)
                    {
                        if (union == null)
                        {
                            union = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            union = union.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    // Released on each pass, before the next Search on the same layer assigns a
                    // new cursor.
                    Marshal.ReleaseComObject(featureCursor);
                    IGeometry aGeometry = null;
                    double alrMj = 0;
                    var geo = union as IGeometry;
                    // With no intersecting features, union stays null and alrMj stays 0, so the
                    // ratio is 0 and nothing is reported.
                    if (geo != null && !geo.IsEmpty)
                    {
                        union = geo as ITopologicalOperator;
                        // Gives the merged geometry the reference system if it has none, so the
                        // intersection works on geometries with matching references.
                        if (geo.SpatialReference == null)
                        {
                            geo.SpatialReference = spatialReference;
                        }

                        // The area of the parcel's intersection with the merged differing parcels
                        // is the changed area.
                        aGeometry = CommonHelper.InterSect(parttbGeo, geo);
                        alrMj = (aGeometry as IArea).Area;
                    }
                    // Strictly above 90%. For a 1000 m² parcel, an overlap of 950 gives 0.95 and
                    // is reported, while exactly 900 gives 0.9 and is not. Every parcel reaching
                    // this point is already known not to carry 整图斑变更.
                    if ((alrMj / mjPart) > 0.9)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row["bsm"].ToString(),
                            BGFWBSM = row["bsm"].ToString(),
                            ErrorTip = "变化图斑“是否更新”字段应为“整图斑变更”。",
                            ErrorType = "一类错误",
                            RuleCode = "JZ008",
                            RuleName = "变化图斑变更信息填写检查",
                            RuleContent = "DTBDLTBGX层图斑相对于基础库变化部分的面积占DTBDLTBGX层图斑面积的比例在90%及以上时，若“是否更新”字段值不为“整图斑变更”，认定为错误图斑。"
                        });
                    }
                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "变化图斑“是否更新”字段应为“整图斑变更”。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ008",
                    RuleName = "变化图斑变更信息填写检查",
                    RuleContent = "DTBDLTBGX层图斑相对于基础库变化部分的面积占DTBDLTBGX层图斑面积的比例在90%及以上时，若“是否更新”字段值不为“整图斑变更”，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// 未变化图斑的变更信息填写
        /// </summary>
        public List<RuleEntity> JZ009()
        {
            var list = new List<RuleEntity>();
            try
            {
                // The subquery adds up the change area of records where the planting code,
                // refinement code and land class are all unchanged. For the listed codes ending in
                // A it also tests substr(BGHDLBM,1,4) against BGQDLBM. Because B.MJ/A.TBMJ is
                // tested in WHERE, parcels with no matching records have a null ratio and drop
                // out, so the LEFT JOIN acts as an inner join. A parcel is reported when the
                // unchanged share is above 0.9, for example 95 out of 100, and SFGX is not 未变更.
                var excSql = $@"SELECT	
                                    A.BSM,B.MJ/A.TBMJ
                                    FROM DTBDLTBGX A
                                    LEFT JOIN (SELECT BGHTBBSM,SUM(TBBGMJ) AS MJ FROM DTBDLTBGXGC S where S.BGHZZSXDM=S.BGQZZSXDM 
                                    AND S.BGHTBXHDM=S.BGQTBXHDM 
                                    AND (S.BGQDLBM=s.BGHDLBM or (s.BGHDLBM in ('0404A','1001A','1002A','1003A','1004A') and substr(BGHDLBM,1,4)=S.BGQDLBM))
                                    group by BGHTBBSM) B
                                    ON A.BSM=B.BGHTBBSM
                                    where A.TBBSM='{EscapeSql(TBBSM)}'
                                    AND B.MJ/A.TBMJ>0.9
                                    AND SFGX<>'未变更' and a.dlbm not like '99%'";
                // The second column, holding the ratio, comes back with each row, but only the BSM
                // in the first column is used for the entity.
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "未变化图斑“是否更新”字段应填写“未变更”",
                            ErrorType = "一类错误",
                            RuleCode = "JZ009",
                            RuleName = "未变化图斑变更信息填写检查",
                            RuleContent = "单图斑填写“地类编码”“种植属性代码”“图斑细化代码”【“地类编码”必填，“种植属性代码”“图斑细化代码”可以为空，为空时默认为已填写】，将这三个属性与单图斑叠加到的基础库图斑“地类编码”“种植属性代码”“图斑细化代码”进行比较，完全一致的部分认定为“未变化部分”【其中单图斑为0404A、1001A、1002A、1003A、1004A默认与基础库0404、1001、1002、1003、1004相同】，当“未变化部分”面积之和A占单图斑面积的比例大于等于90%时，若“是否更新”不为“未变更”认定为错误。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "未变化图斑“是否更新”字段应填写“部分变更”规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ009",
                    RuleName = "未变化图斑变更信息填写检查",
                    RuleContent = "DTBDLTBGX层图斑相对于基础库变化部分的面积占图斑面积的比例在10%以下时，若“是否更新”字段值不为“部分变更”，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// TB.JZ_010   图斑修改类型与图斑预编号逻辑性检查
        /// 若DLTB层图斑类型为“JZ”时，必须存在实地举证照片或“类举类型”字段为“类举举证”、“承诺举证”、“军事用地”、“实地无法到达”、“图斑不够上图面积”；否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ010()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Reports 外业图斑 parcels whose LJLX value is outside the six listed markers, and an
                // empty string counts as outside. A NULL LJLX makes NOT IN yield NULL, so such
                // parcels are not returned. The query reads no FJGX rows, so the outcome rests on
                // TBLX and LJLX alone.
                var excSql = $@"select gx.bsm from DTBDLTBGX gx where gx.TBBSM='{EscapeSql(TBBSM)}'and gx.dlbm not like '99%' and gx.TBLX='外业图斑' and gx.LJLX NOT IN ('类举举证','承诺举证','军事用地','实地无法到达','图斑不够上图面积','影像支持')";

                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "外业图斑必须实地举证或标注类举类型",
                            ErrorType = "一类错误",
                            RuleCode = "JZ010",
                            RuleName = "图斑修改类型与图斑预编号逻辑性检查",
                            RuleContent = "若DLTB层图斑类型为“JZ”时，必须存在实地举证照片或“类举类型”字段为“类举举证”、“承诺举证”、“军事用地”、“实地无法到达”、“图斑不够上图面积”；否则，判定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "外业图斑必须实地举证或标注类举类型规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ010",
                    RuleName = "图斑修改类型与图斑预编号逻辑性检查",
                    RuleContent = "若DLTB层图斑类型为“JZ”时，必须存在实地举证照片或“类举类型”字段为“类举举证”、“承诺举证”、“军事用地”、“实地无法到达”、“图斑不够上图面积”；否则，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }


        /// <summary>
        /// TB.JZ_012  “是否举证”填写情况逻辑性检查
        /// 若图斑字段“是否举证”列为“否”，“情况说明”字段为空或长度小于5，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ012()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Spaces are removed before counting, so 'a b c' counts as 3 characters and is
                // reported. A NULL QKSM makes length() NULL, so the comparison is not true and
                // such a parcel is not returned.
                var excSql = $@"SELECT BSM FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}'and dlbm not like '99%' and SFJZ='否' AND length(replace(QKSM,' ',''))<5";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "未举证图斑必须填写情况说明,且内容长度不可小于5",
                            ErrorType = "一类错误",
                            RuleCode = "JZ012",
                            RuleName = "“是否举证”填写情况逻辑性检查",
                            RuleContent = "若图斑字段“是否举证”列为“否”，“情况说明”字段为空或长度小于5，判定为错误图斑。"
                        });
                    }
                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "未举证图斑必须填写情况说明规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ012",
                    RuleName = "“是否举证”填写情况逻辑性检查",
                    RuleContent = "若图斑字段“是否举证”列为“否”，“情况说明”字段为空或长度小于5，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// TB.JZ_013   未变化图斑逻辑性检查
        /// 若图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为J1、J2、J3、J4、J5、J6、J7、J8、J9、G1、G2、G3、G4、G5其中之一；
        /// 若不为以上值域时，“未更新原因”字段值必须大于5个字符。否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ013()
        {
            var list = new List<RuleEntity>();
            try
            {
                // A parcel is reported when SFGX is 未变更, WBGYY is not one of the listed codes, and
                // WBGYY is null or shorter than 5 characters once spaces are removed. A listed code such
                // as J1 is accepted even though it has only 2 characters.
                var excSql = $@"SELECT BSM FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}'and dlbm not like '99%' and SFGX='未变更' AND (WBGYY IS NULL OR length(replace(WBGYY,' ',''))<5) and ifnull(WBGYY,'') not in('J1','J2','J3','J4','J5','J6','J7','J8','J9','G1','G2','G3','G4','G5')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "未变化图斑必须填写未更新原因",
                            ErrorType = "一类错误",
                            RuleCode = "JZ013",
                            RuleName = "未变化图斑逻辑性检查",
                            RuleContent = "若图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为J1、J2、J3、J4、J5、J6、J7、J8、J9、G1、G2、G3、G4、G5其中之一；若不为以上值域时，“未更新原因”字段值必须大于5个字符。否则，判定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "未变化图斑必须填写未更新原因规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ013",
                    RuleName = "未变化图斑逻辑性检查",
                    RuleContent = "若图斑字段“是否更新”列为“否”时，“未更新原因”字段必须为J1、J2、J3、J4、J5、J6、J7、J8、J9、G1、G2、G3、G4、G5其中之一；若不为以上值域时，“未更新原因”字段值必须大于5个字符。否则，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }



        /// <summary>
        /// WYZP_011	 举证照片总数量检查
        /// </summary>
        public List<RuleEntity> WYZP011()
        {
            // The BSMs of offending parcels are collected first and turned into entities after the
            // loop.
            var list = new List<RuleEntity>();
            var errorbsm = new List<string>();
            // Photo group codes that count toward either total. Whether a photo counts as drone or
            // non-drone depends on MODE.
            var groupCode = new List<string>() { "YBZP", "TZZP", "CNZP", "WTZP" };
            // MODE values treated as drone photos. Any other MODE, including null, counts as
            // non-drone.
            var mode = new List<string>() { "7", "9" };
            try
            {
                // Only parcels with LJLX '', 农变未 or 水旱轮作 are checked. A NULL LJLX is not matched
                // by IN, so such parcels are skipped. Only the three codes 9902, 9903 and 9904 are
                // excluded here, not every 99 code.
                var excSql = $@"select bsm from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' 
                                AND LJLX in ('', '农变未', '水旱轮作') AND DLBM NOT IN('9902','9903','9904')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string tbbsm = row[0].ToString();
                        // Lists this parcel's photo links for the current task. The LEFT JOIN on
                        // FJARG=ARG leaves GROUPCODE and MODE null when a link has no WYHCFJ row.
                        excSql = $"select f.TBBSM,GROUPCODE,MODE from FJGX f left join WYHCFJ w on f.FJARG=w.ARG where f.TBBSM='{EscapeSql(tbbsm)}' and  hcjlbsm= '{EscapeSql(TBBSM)}'";
                        // Reassigning dt does not disturb the outer loop, because foreach
                        // evaluated dt.Rows once and keeps enumerating the first table.
                        dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            var dtenum = dt.AsEnumerable();
                            // Non-drone count: GROUPCODE in the list or empty/null, and MODE not 7
                            // or 9. A link with no WYHCFJ row therefore counts as one non-drone
                            // photo.
                            var cb1 = dtenum.Count(x => (groupCode.Contains(x.Field<string>("GROUPCODE")) || string.IsNullOrEmpty(x.Field<string>("GROUPCODE"))) && !mode.Contains(x.Field<string>("MODE")));
                            // Drone count: GROUPCODE in the list and MODE 7 or 9. Photos with an
                            // empty group code are never counted here.
                            var cb2 = dtenum.Count(x => groupCode.Contains(x.Field<string>("GROUPCODE")) && mode.Contains(x.Field<string>("MODE")));
                            // Trace of the three branches. cb1=2, cb2=0 fails the first; cb1=31,
                            // cb2=0 fails the first; cb1=0, cb2=1 fails the second; cb1=2, cb2=1
                            // fails the third. cb1=3, cb2=0 and cb1=2, cb2=2 pass. cb1=40, cb2=1
                            // also passes, because the upper limit of 30 applies only when there
                            // are no drone photos.
                            if ((cb1 < 3 || cb1 > 30) && cb2 == 0)
                                errorbsm.Add(row[0].ToString());
                            else if (cb2 < 2 && cb1 == 0)
                                errorbsm.Add(row[0].ToString());
                            else if (cb1 < 3 && cb2 < 2)
                                errorbsm.Add(row[0].ToString());
                        }
                        else
                            errorbsm.Add(tbbsm);
                    }
                }
                // One entity per collected BSM. A parcel is added at most once because each BSM
                // comes from one row of the first query.
                if (errorbsm.Count > 0)
                {
                    foreach (string bsm in errorbsm)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "外业举证照片",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "非类举类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张",
                            ErrorType = "一类错误",
                            RuleCode = "WYZP011",
                            RuleName = "举证照片总数量检查",
                            RuleContent = "非类举类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张"
                        });

                    }


                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "外业举证照片",
                    ErrorId = TBBSM,
                    ErrorTip = "非类举类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "WYZP011",
                    RuleName = "举证照片总数量检查",
                    RuleContent = "非类举类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张"
                };
                list.Add(ruleEntity);
            }
            return list;
        }


        /// <summary>
        /// TB.BCSM_001 图斑情况说明逻辑性检查1
        /// 对于DTBDLTBGX层，若图斑“未举证类型”为“农变未”时，“农变未情况说明”字段长度不可小于10；否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> BCSM001()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Spaces are stripped before length is taken. For example, eight characters plus
                // spaces is still reported. A NULL NBWQKSM gives a NULL length and is not
                // returned.
                var excSql = $@"select bsm from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' and dlbm not like '99%' and LJLX='农变未' and length(replace(NBWQKSM,' ',''))<10";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "标记“农变未”的图斑，“农变未情况说明”字段内容长度不可小于10",
                            ErrorType = "一类错误",
                            RuleCode = "BCSM001",
                            RuleName = "农变未图斑农变未情况说明逻辑性检查",
                            RuleContent = "对于DTBDLTBGX层，若图斑“未举证类型”为“农变未”时，“农变未情况说明”字段长度不可小于10；否则，判定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "标记“农变未”的图斑，“农变未情况说明”字段内容长度不可小于10规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "BCSM001",
                    RuleName = "农变未图斑农变未情况说明逻辑性检查",
                    RuleContent = "对于DTBDLTBGX层，若图斑“未举证类型”为“农变未”时，“农变未情况说明”字段长度不可小于10；否则，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// TB.BCSM_002图斑情况说明逻辑性检查2
        /// 对于DTBDLTBGX层，若图斑“未举证类型”为“水旱轮作”时，“水旱轮作情况说明”字段长度不可小于10；否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> BCSM002()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Same test as BCSM001 on SHLZQKSM for parcels marked 水旱轮作. A NULL explanation is
                // likewise not returned.
                var excSql = $@"select bsm from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' and dlbm not like '99%' and LJLX='水旱轮作' and length(replace(SHLZQKSM,' ',''))<10";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "标记“水旱轮作”的图斑，“水旱轮作情况说明”字段内容长度不可小于10",
                            ErrorType = "一类错误",
                            RuleCode = "BCSM002",
                            RuleName = "水旱轮作图斑水旱轮作情况说明逻辑性检查",
                            RuleContent = "对于DTBDLTBGX层，若图斑“未举证类型”为“水旱轮作”时，“水旱轮作情况说明”字段长度不可小于10；否则，判定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "标记“水旱轮作”的图斑，“水旱轮作情况说明”字段内容长度不可小于10规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "BCSM002",
                    RuleName = "水旱轮作图斑水旱轮作情况说明逻辑性检查",
                    RuleContent = "对于DTBDLTBGX层，若图斑“未举证类型”为“水旱轮作”时，“水旱轮作情况说明”字段长度不可小于10；否则，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }



        /// <summary>
        /// TB.JZ_014承诺耕地照片挂接检查
        /// 对于DTBDLTBGX层，若图斑“类举类型”标注为“承诺耕地”，举证照片中一般照片、承诺照片、特征照片总数少于3张或无人机照片少于两张时，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ014()
        {
            var list = new List<RuleEntity>();
            return list;
        }


        /// <summary>
        /// TB.JZ_041	 地类编码与举证标记逻辑性检查
        /// 当相应DTBDLTBGX层图斑“类举类型”字段为“农变未”时，
        /// 若相应DTBDLTBGXGC层中，不存在变更前地类不为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的），
        /// 或变更后地类编码不为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，认定为错误图斑。
        /// 变更后地类为建设用地的图斑，如果标记了农变未，其对应的DTBDLTBGX层图斑，不用提交实地举证照片。
        /// DTBDLTBGX层中，类举类型为农变未，对应的DTBDLTBGXGC中，农用地变为建设用地的时候，XJL_036和XJL_018就不再检查照片了。本规则负责检查与举证照片的一致性。
        /// </summary>
        public List<RuleEntity> JZ041()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Reports 农变未 parcels whose BSM is not the post-change parcel of any change record
                // in this task that goes from the agricultural list to the unused list. The unused
                // list here also holds 1110. If the subquery returns any NULL BGHTBBSM, NOT IN
                // yields NULL for every row and nothing is reported.
                var excSql = $@"select bsm from dtbdltbgx where tbbsm ='{EscapeSql(TBBSM)}'and dlbm not like '99%' and LJLX='农变未' and bsm not in (select BGHTBBSM from dtbdltbgxgc where tbbsm ='{EscapeSql(TBBSM)}' AND (BGQDLBM  IN ('0101','0102','0103','0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0303','0304','0305','0306','0307','0307K','0401','0402','0403','0403K','1006','1103','1104','1104A','1104K','1107','1107A','1202','1203') and bghdlbm in('0404','0404A','1101','1102','1105','1106','1108','1110','1204','1205','1206','1207')))";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "“类举类型”标注为“农变未”的图斑，变更前需为农用地，变更后需为未利用地",
                            ErrorType = "一类错误",
                            RuleCode = "JZ041",
                            RuleName = "农用地变未利用地图斑与举证照片逻辑性检查",
                            RuleContent = "当相应DTBDLTBGX层图斑“类举类型”字段为“农变未”时，若相应DTBDLTBGXGC层中，不存在变更前地类不为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的），或变更后地类编码不为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "JZ041规则执行失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ041",
                    RuleName = "农用地变未利用地图斑与举证照片逻辑性检查",
                    RuleContent = "当相应DTBDLTBGX层图斑“类举类型”字段为“农变未”时，若相应DTBDLTBGXGC层中，不存在变更前地类不为农用地（地类编码属于01-03、0401-0403、1006、1103-1104、1107、1202-1203的），或变更后地类编码不为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        ///  地类编码与地类来源是否匹配检查
        /// </summary>
        public List<RuleEntity> SM201()
        {
            var list = new List<RuleEntity>();
            return list;
        }

        /// <summary>
        /// 国家外业实地核查图斑逻辑性检查
        /// 国家外业实地核查图斑必须标注“类举类型”且 “类举类型”填写“实地描述说明”。
        /// </summary>
        public List<RuleEntity> JZ020()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Applies only to tasks whose TBBSM has WYHC at characters 7 to 10. A parcel is
                // reported if LJLX differs from 类举举证 or SDMSSM is empty or null. A NULL LJLX makes
                // the first test NULL, so such a parcel is reported only when SDMSSM is also
                // empty.
                var excSql = $@"select bsm from DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}' and dlbm not like '99%' and substr(TBBSM,7,4)='WYHC' and (LJLX<>'类举举证' or (SDMSSM='' or SDMSSM IS NULL))";

                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "国家外业实地核查图斑必须标注“类举举证”且填写“实地描述说明”",
                            ErrorType = "一类错误",
                            RuleCode = "JZ020",
                            RuleName = "国家外业实地核查图斑逻辑性检查",
                            RuleContent = "国家外业实地核查图斑必须标注“类举举证”且填写“实地描述说明”。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "国家外业实地核查图斑逻辑性检查：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ020",
                    RuleName = "实地描述说明检查",
                    RuleContent = "国家外业实地核查图斑必须标注“类举举证”且填写“实地描述说明”。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }


        /// <summary>
        /// WYZP_004 举证照片拍摄时间范围检查
        /// 举证照片拍摄时间不在有效时间内，请核实或重新拍摄。
        /// </summary>
        public List<RuleEntity> WYZP004()
        {
            // check and bsm live outside the try so the catch block can use whatever BSM was
            // recorded before a failure.
            var check = false;
            var bsm = string.Empty;
            var list = new List<RuleEntity>();
            try
            {
                // The INNER JOIN to FJGX means parcels without photo links never appear. The LEFT
                // JOIN to WYHCFJ leaves CJSJ null for links without photo details. Each parcel
                // appears once per photo.
                var excSql = $@"select t.BSM,CJSJ from DTBDLTBGX t inner join FJGX f on t.BSM=f.TBBSM left join  WYHCFJ w on f.FJARG=w.ARG where  t.TBBSM='{EscapeSql(TBBSM)}'and t.dlbm not like '99%'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A null or empty capture time is skipped, so it never counts as out of
                        // range.
                        if (!string.IsNullOrEmpty(row["CJSJ"].ToString()))
                        {
                            // The format string has no date or time field specifiers, only digits,
                            // hyphens, a space and ':' time separators. The reference moment is
                            // therefore fixed and does not follow DateTime.Now. An unparsable CJSJ
                            // makes Convert.ToDateTime throw, and the catch block reports that.
                            var ts = Convert.ToDateTime(DateTime.Now.ToString("2022-01-01 00:00:00")) - Convert.ToDateTime(row["CJSJ"]);
                            // TimeSpan.Days truncates to whole days. A photo 400 days before the
                            // reference moment is flagged, one 365.9 days before gives 365 and
                            // passes, and a later photo gives a negative value and passes.
                            if (ts.Days > 365)
                            {
                                bsm = row["BSM"].ToString();
                                check = true;
                                // Stops at the first photo that is too old, so a call returns at
                                // most one entity, keyed by that parcel's BSM.
                                break;
                            }
                        }
                    }
                }
                if (check)
                {
                    list.Add(new RuleEntity()
                    {
                        CheckObject = "外业举证照片",
                        ErrorId = bsm,
                        BGFWBSM = bsm,
                        ErrorTip = "举证照片拍摄时间不在有效时间内，请核实或重新拍摄。",
                        ErrorType = "一类错误",
                        RuleCode = "WYZP004",
                        RuleName = "举证照片时间范围检查",
                        RuleContent = "举证照片拍摄时间不在有效时间内，请核实或重新拍摄。"
                    });
                }
            }
            catch (Exception e)
            {
                // ErrorId uses bsm, which is still empty unless an old photo was found before the
                // exception.
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "外业举证照片",
                    ErrorId = bsm,
                    ErrorTip = "举证照片拍摄时间不在有效时间内，请核实或重新拍摄。" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "WYZP004",
                    RuleName = "举证照片时间范围检查",
                    RuleContent = "举证照片拍摄时间不在有效时间内，请核实或重新拍摄。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// 独立图层代码与举证照片逻辑性检查
        /// </summary>
        public List<RuleEntity> JZ002()
        {
            var lsBsm = new List<string>();
            var list = new List<RuleEntity>();
            try
            {
                // First group: parcels with DDTCBZ 1301, 1303 or 1304 that are not marked 两期影像一致
                // or 影像支持 and have no FJGX link whose WYTBBSM is this task. A NULL LJLX fails both
                // '' and NOT IN, so it is not returned. Unlike the JZ001 subquery, this one does
                // not filter out NULL tbbsm values, and a single NULL makes the NOT IN test yield
                // no rows.
                var excSql = $@"select DISTINCT( t.bsm )from DTBDLTBGX t where t.DDTCBZ in('1301','1303','1304') and  (t.LJLX='' or t.LJLX NOT IN('两期影像一致','影像支持')) and t.TBBSM='{EscapeSql(TBBSM)}' and t.dlbm not like '99%' and t.bsm not in(select DISTINCT( tbbsm) from fjgx where WYTBBSM='{EscapeSql(TBBSM)}')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        lsBsm.Add(row["bsm"].ToString());
                    }
                }

                // Second group: DDTCBZ 1302, where only 两期影像一致 exempts a parcel. This query has no
                // 99 code filter.
                excSql = $@"select DISTINCT( t.bsm )from DTBDLTBGX t where t.DDTCBZ='1302' and  (t.LJLX='' or t.LJLX NOT IN('两期影像一致')) and t.TBBSM='{EscapeSql(TBBSM)}' and t.bsm not in(select DISTINCT( tbbsm) from fjgx where WYTBBSM='{EscapeSql(TBBSM)}')";
                dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        lsBsm.Add(row["bsm"].ToString());
                    }
                }



                // The two DDTCBZ sets do not overlap and each query uses DISTINCT, so a BSM is
                // added at most once.
                foreach (string bsm in lsBsm)
                {
                    var model = new RuleEntity()
                    {
                        CheckObject = "DTBDLTBGX层",
                        BGFWBSM = bsm,
                        ErrorId = bsm,
                        ErrorTip = "临时用地、推土区、拆除未尽区图斑必须进行外业实地举证，或标记“两期影像一致”“影像支持”。",
                        ErrorType = "一类错误",
                        RuleCode = "JZ002",
                        RuleName = "独立图层图斑与举证照片逻辑性检查",
                        RuleContent = "对于“独立图层代码”字段值域为“1301”、“1303”或“1304”的图斑，“类举类型”字段需为“空”、“两期影像一致”、“影像支持”。当类举类型为空时，若不存在实地举证照片，认定为错误图斑。对于“独立图层代码”字段值域为“1302”的图斑，“类举类型”字段需为“空”或“两期影像一致”。当类举类型为空时，若不存在实地举证照片，认定为错误图斑。"
                    };

                    list.Add(model);

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = $"临时用地、推土区、拆除未尽区图斑必须进行外业实地举证，或标记“两期影像一致”“影像支持”。光伏板区必须进行外业实地举证，或标记“两期影像一致”。{e.Message}",
                    ErrorType = "一类错误",
                    RuleCode = "JZ002",
                    RuleName = "独立图层图斑与举证照片逻辑性检查",
                    RuleContent = "对于“独立图层代码”字段值域为“1301”、“1303”或“1304”的图斑，“类举类型”字段需为“空”、“两期影像一致”、“影像支持”。当类举类型为空时，若不存在实地举证照片，认定为错误图斑。对于“独立图层代码”字段值域为“1302”的图斑，“类举类型”字段需为“空”或“两期影像一致”。当类举类型为空时，若不存在实地举证照片，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }


        /// <summary>
        /// 未变化图斑逻辑性检查
        /// </summary>
        public List<RuleEntity> JZ015()
        {
            var list = new List<RuleEntity>();

            IFeatureClass dotFeatureClass = null;
            IGeometry parttbGeo = null;
            IFeatureCursor featureCursor = null;
            IFeature feature = null;
            try
            {
                // Parcels already marked 部分变更 are left out. A NULL sfgx is also left out, because
                // the comparison is NULL.
                var excSql = $@"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}' and dlbm not like '99%' and sfgx<>'部分变更'";
                var dttb = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                // As in JZ008, there is an early return with an empty list before the JC_DLTB
                // layer is required.
                if (dttb == null || dttb.Rows.Count <= 0)
                    return list;

                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                dotFeatureClass = DicFeatureClass["JC_DLTB"];

                var spatialFilter = new SpatialFilterClass
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects
                };
                var spatialReference = (dotFeatureClass as IGeoDataset).SpatialReference;
                if (spatialReference == null)
                {
                    throw new Exception("基础_地类图斑数据坐标参考为空，质检失败！");
                }

                foreach (DataRow row in dttb.Rows)
                {
                    parttbGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                    parttbGeo.Project(spatialReference);

                    var geoMjPart = parttbGeo as IArea;
                    var mjPart = geoMjPart.Area;


                    spatialFilter.Geometry = parttbGeo;
                    // As in JZ008, only base parcels whose DLBM differs from this parcel's code
                    // count, so the overlap measures the changed part.
                    spatialFilter.WhereClause = $"DLBM<>'{EscapeSql(row["dlbm"].ToString())}'";

                    // A recycling cursor again, hence ShapeCopy in the union loop below.
                    featureCursor = dotFeatureClass.Search(spatialFilter, true);

                    ITopologicalOperator union = null;
                    while ((feature = featureCursor.NextFeature()) != null)
                    {
                        if (union == null)
                        {
                            union = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            union = union.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    // Released before the next parcel's Search reuses the variable.
                    Marshal.ReleaseComObject(featureCursor);
                    IGeometry aGeometry = null;
                    double alrMj = 0;
                    var geo = union as IGeometry;
                    if (geo != null && !geo.IsEmpty)
                    {
                        union = geo as ITopologicalOperator;
                        if (geo.SpatialReference == null)
                        {
                            geo.SpatialReference = spatialReference;
                        }

                        aGeometry = CommonHelper.InterSect(parttbGeo, geo);
                        alrMj = (aGeometry as IArea).Area;
                    }
                    // Both bounds are strict. For a 1000 m² parcel, a changed overlap of 500 gives
                    // 0.5 and is reported. Overlaps of exactly 100 or 900 give 0.1 or 0.9 and are
                    // not. NaN from a zero-area parcel fails both comparisons.
                    if ((alrMj / mjPart) > 0.1 && (alrMj / mjPart) < 0.9)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row["bsm"].ToString(),
                            BGFWBSM = row["bsm"].ToString(),
                            ErrorTip = "未变化图斑“是否更新”字段应填写“部分变更”。",
                            ErrorType = "一类错误",
                            RuleCode = "JZ015",
                            RuleName = "变化图斑变更信息填写检查",
                            RuleContent = "DTBDLTBGX层图斑相对于基础库变化部分的面积占DTBDLTBGX层图斑面积的比例在10%-90%时，若“是否更新”字段值不为“部分变更”，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "未变化图斑“是否更新”字段应填写“部分变更”。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ015",
                    RuleName = "变化图斑变更信息填写检查",
                    RuleContent = "DTBDLTBGX层图斑相对于基础库变化部分的面积占DTBDLTBGX层图斑面积的比例在10%-90%时，若“是否更新”字段值不为“部分变更”，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// JZ.JZ_016 疑似新增建设用地未变化情况值域填写逻辑性检查
        /// 若任务图斑为监测图斑，且监测类型为“疑似新增建设用地监测图斑层”，当图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为J1、J2、J31、J4、J5、J6、J7、J8、J9其中之一。
        /// 否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ016()
        {
            var result = new List<RuleEntity>();
            // A template entity. Its fields are copied into each per-parcel entity, and it is
            // itself added, with a new tip, only when the query fails.
            var errorMsg = new RuleEntity
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "疑似新增建设用地未变化图斑值域填写不符合要求",
                ErrorType = "一类错误",
                RuleCode = "JZ016",
                RuleName = "疑似新增建设用地未变化图斑逻辑性检查",
                RuleContent = "若任务图斑为监测图斑，且监测类型为“疑似新增建设用地监测图斑层”，当图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为J1、J2、J31、J4、J5、J6、J7、J8、J9其中之一。否则，判定为错误图斑。"
            };
            try
            {
                // JCDL='XZJS' sits in WHERE, so parcels without a WYRW row drop out despite the
                // LEFT JOIN. 未变更 parcels are reported when WBGYY is a G code, null or empty. Any
                // other value, such as a J code or free text, passes. Each WYRW row sharing the
                // tbbsm produces its own result row.
                var strSql = $@"select gx.BSM from DTBDLTBGX gx left join WYRW wy on gx.tbbsm=wy.tbbsm where gx.tbbsm='{EscapeSql(TBBSM)}' and JCDL='XZJS' and SFGX='未变更' and (WBGYY in ('G1','G2','G3','G4','G5') or WBGYY is null or WBGYY=''or WBGYY IS NULL) and gx.dlbm not like '99%'";
                var dtSource = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, strSql);
                if (dtSource != null && dtSource.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSource.Rows)
                    {
                        // A fresh entity per row, so the template keeps its TBBSM-based ErrorId
                        // for the failure case.
                        result.Add(new RuleEntity
                        {
                            CheckObject = errorMsg.CheckObject,
                            ErrorId = dr[0].ToString(),
                            BGFWBSM = dr[0].ToString(),
                            ErrorTip = errorMsg.ErrorTip,
                            ErrorType = errorMsg.ErrorType,
                            RuleCode = errorMsg.RuleCode,
                            RuleName = errorMsg.RuleName,
                            RuleContent = errorMsg.RuleContent,
                        });

                    }
                }
            }
            catch (Exception e)
            {
                // On failure, the template itself is returned with the exception message as the
                // tip.
                errorMsg.ErrorTip = "疑似新增建设用地未变化图斑逻辑性检查：" + e.Message;
                result.Add(errorMsg);
            }
            return result;
        }

        /// <summary>
        /// JZ.JZ_017 耕地监测图斑未变化逻辑性检查
        /// 若任务图斑为监测图斑，且监测类型为“监测耕地变化状况图斑层”，当图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为G1、G2、G3、G4、G5其中之一。
        /// 否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ017()
        {
            var result = new List<RuleEntity>();
            var errorMsg = new RuleEntity
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "耕地监测图斑未变化情况值域填写不符合要求",
                ErrorType = "一类错误",
                RuleCode = "JZ017",
                RuleName = "耕地监测图斑未变化逻辑性检测",
                RuleContent = "若任务图斑为监测图斑，且监测类型为“监测耕地变化状况图斑层”，当图斑字段“是否更新”列为“未变更”时，“未更新原因”字段必须为G1、G2、G3、G4、G5其中之一。否则，判定为错误图斑。"
            };
            try
            {
                // Mirror of JZ016 for JCDL='GDBH'. Here a J code, null or empty WBGYY is reported,
                // and G codes or other text pass.
                var strSql = $@"select gx.BSM from DTBDLTBGX gx left join WYRW wy on gx.tbbsm=wy.tbbsm where gx.tbbsm='{EscapeSql(TBBSM)}' and JCDL='GDBH' and SFGX='未变更' and (WBGYY in ('J1','J2','J3','J4','J5','J6','J7','J8','J9') or WBGYY is null or WBGYY=''or WBGYY IS NULL) and gx.dlbm not like '99%'";
                var dtSource = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, strSql);
                if (dtSource != null && dtSource.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSource.Rows)
                    {
                        // Overwrites the template's ids with the current BSM. A later failure
                        // entity would then carry the last BSM instead of TBBSM.
                        errorMsg.BGFWBSM = errorMsg.ErrorId = dr[0].ToString();
                        result.Add(new RuleEntity
                        {
                            CheckObject = errorMsg.CheckObject,
                            BGFWBSM = dr["bsm"].ToString(),
                            ErrorId = errorMsg.ErrorId,
                            ErrorTip = errorMsg.ErrorTip,
                            ErrorType = errorMsg.ErrorType,
                            RuleCode = errorMsg.RuleCode,
                            RuleName = errorMsg.RuleName,
                            RuleContent = errorMsg.RuleContent,
                        });
                    }

                }
            }
            catch (Exception e)
            {
                errorMsg.ErrorTip = "耕地监测图斑未变化逻辑性检测：" + e.Message;
                result.Add(errorMsg);
            }
            return result;
        }

        /// <summary>
        /// JZ.JZ_018 疑似新增建设用地图斑逻辑性检查
        /// 若任务图斑为监测图斑，且监测类型为“疑似新增建设用地监测图斑层”，若地类不为建设用地或设施农用地时，必须存在实地举证照片。
        /// 否则，判定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ018()
        {
            var result = new List<RuleEntity>();
            var errorMsg = new RuleEntity
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "疑似新增建设用地图斑若实地不为建设用地或设施农用地，应存在实地举证照片",
                ErrorType = "一类错误",
                RuleCode = "JZ018",
                RuleName = "疑似新增建设用地图斑举证情况检查",
                RuleContent = "若任务图斑为监测图斑，且监测类型为“疑似新增建设用地监测图斑层”，若地类不为建设用地或设施农用地时，必须存在实地举证照片。否则，判定为错误图斑。"
            };
            try
            {
                // The text of DLParams.jsyd_dlbms is spliced into the IN list before ,'1202', so
                // it must already be comma-separated quoted SQL literals. A NULL ljlx makes NOT IN
                // yield NULL, so such parcels are not returned. The photo test uses FJGX links
                // whose WYTBBSM is this task.
                var strSql = $@"select gx.BSM from DTBDLTBGX gx left join WYRW wy on gx.tbbsm=wy.tbbsm where gx.tbbsm='{EscapeSql(TBBSM)}' and JCDL='XZJS' and dlbm not in({DLParams.jsyd_dlbms},'1202') and dlbm not like '99%' and gx.ljlx NOT IN('两期影像一致','影像支持') and gx.bsm not in(select tbbsm from fjgx where wytbbsm='{EscapeSql(TBBSM)}')";
                var dtSource = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, strSql);
                if (dtSource != null && dtSource.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSource.Rows)
                    {
                        // As in JZ017, the template's ids follow the current row.
                        errorMsg.BGFWBSM = errorMsg.ErrorId = dr[0].ToString();
                        result.Add(new RuleEntity
                        {
                            CheckObject = errorMsg.CheckObject,
                            BGFWBSM = dr["bsm"].ToString(),
                            ErrorId = errorMsg.ErrorId,
                            ErrorTip = errorMsg.ErrorTip,
                            ErrorType = errorMsg.ErrorType,
                            RuleCode = errorMsg.RuleCode,
                            RuleName = errorMsg.RuleName,
                            RuleContent = errorMsg.RuleContent,
                        });
                    }

                }
            }
            catch (Exception e)
            {
                errorMsg.ErrorTip = "耕地监测图斑未变化逻辑性检测：" + e.Message;
                result.Add(errorMsg);
            }
            return result;
        }

        /// <summary>
        /// JZ.JZ_019 水旱轮作与地类逻辑性检查
        /// 对于DTBDLTBGXGC层中，变更前地类不为0101，变更后地类为0101的图斑，类举类型为“水旱轮作”时，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ019()
        {
            var result = new List<RuleEntity>();
            try
            {
                // Conditions on t1 in WHERE discard parcels without change records, so the LEFT
                // JOIN acts as an inner join. DISTINCT keeps one row per parcel when several
                // records go from another class to 0101.
                var strSql = $@"select DISTINCT(t.bsm) from DTBDLTBGX t left join DTBDLTBGXGC t1 on t.bsm=t1.BGHTBBSM where t1.BGQDLBM<>'0101' and BGHDLBM='0101' and t.LJLX='水旱轮作' and t.TBBSM='{EscapeSql(TBBSM)}' and t.dlbm not like '99%'";
                var dtSource = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, strSql);
                if (dtSource != null && dtSource.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtSource.Rows)
                    {
                        result.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = dr["bsm"].ToString(),
                            BGFWBSM = dr["bsm"].ToString(),
                            ErrorTip = "新增水田图斑不得标注水旱轮作。",
                            ErrorType = "一类错误",
                            RuleCode = "JZ019",
                            RuleName = "水旱轮作与地类逻辑性检查",
                            RuleContent = "对于DTBDLTBGXGC层中，变更前地类不为0101，变更后地类为0101的图斑，类举类型为“水旱轮作”时，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "新增水田图斑不得标注水旱轮作。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ019",
                    RuleName = "水旱轮作与地类逻辑性检查",
                    RuleContent = "对于DTBDLTBGXGC层中，变更前地类不为0101，变更后地类为0101的图斑，类举类型为“水旱轮作”时，认定为错误图斑。"
                };
                result.Add(ruleEntity);
            }
            return result;
        }

        /// <summary>
        /// JZ.JZ_022 承诺耕地照片对应检查
        /// 若图斑“类举类型”标注为“承诺耕地”，举证照片种类必须有3种。若图斑是无人机照片少于两张时，判定为错误图斑。
        /// 20220909更新：无人机举证照片不应该纳入到项目数据要求的3张照片中。
        /// </summary>
        public List<RuleEntity> JZ022()
        {
            var list = new List<RuleEntity>();
            var errorbsm = new List<string>();
            var groupCode = new List<string>() { "YBZP", "TZZP", "CNZP", "WTZP" };
            var mode = new List<string>() { "7", "9" };
            try
            {
                // Same counting as WYZP011, but only for parcels marked 承诺耕地. A NULL LJLX is
                // skipped.
                var excSql = $@"select bsm from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' 
                                AND LJLX in ('承诺耕地') AND DLBM NOT IN('9902','9903','9904')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        string tbbsm = row[0].ToString();
                        excSql = $"select f.TBBSM,GROUPCODE,MODE from FJGX f left join WYHCFJ w on f.FJARG=w.ARG where f.TBBSM='{EscapeSql(tbbsm)}' and  hcjlbsm= '{EscapeSql(TBBSM)}'";
                        dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            var dtenum = dt.AsEnumerable();
                            var cb1 = dtenum.Count(x => (groupCode.Contains(x.Field<string>("GROUPCODE")) || string.IsNullOrEmpty(x.Field<string>("GROUPCODE"))) && !mode.Contains(x.Field<string>("MODE")));
                            var cb2 = dtenum.Count(x => groupCode.Contains(x.Field<string>("GROUPCODE")) && mode.Contains(x.Field<string>("MODE")));
                            // The branches match WYZP011. cb1=3, cb2=0 passes; cb1=1, cb2=2
                            // passes; cb1=0, cb2=1 is reported.
                            if ((cb1 < 3 || cb1 > 30) && cb2 == 0)
                                errorbsm.Add(row[0].ToString());
                            else if (cb2 < 2 && cb1 == 0)
                                errorbsm.Add(row[0].ToString());
                            else if (cb1 < 3 && cb2 < 2)
                                errorbsm.Add(row[0].ToString());
                        }
                        else
                            errorbsm.Add(tbbsm);
                    }
                }
                if (errorbsm.Count > 0)
                {
                    foreach (string bsm in errorbsm)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "外业举证照片",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "承诺耕地类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张。",
                            ErrorType = "一类错误",
                            RuleCode = "JZ022",
                            RuleName = "承诺耕地照片挂接检查",
                            RuleContent = "若图斑“类举类型”标注为“承诺耕地”，举证照片中一般照片、承诺照片、特征照片总数少于3张或无人机照片少于两张时，判定为错误图斑。"
                        });

                    }
                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "外业举证照片",
                    ErrorId = TBBSM,
                    ErrorTip = "承诺耕地类型的外业图斑，举证照片为无人机举证时总数不可少于2张，无人机以外的举证方式时，总数不可少于3张。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ022",
                    RuleName = "承诺耕地照片挂接检查",
                    RuleContent = "若图斑“类举类型”标注为“承诺耕地”，举证照片中一般照片、承诺照片、特征照片总数少于3张或无人机照片少于两张时，判定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// 承诺耕地地类逻辑一致性检查
        /// </summary>
        public List<RuleEntity> JZ023()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Only parcels marked 承诺耕地 with DDTCBZ equal to 一般地类 are fetched. The filtering on
                // DLBM and ZZSXDM happens in C#.
                var excSql = $@"select bsm,ZZSXDM,dlbm from DTBDLTBGX where ljlx='承诺耕地' and DDTCBZ='一般地类' and TBBSM='{EscapeSql(TBBSM)}' and dlbm not like '99%'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Reported only when DLBM starts with 01 and ZZSXDM equals WG under a
                        // case-insensitive current-culture comparison, so wg also counts. A null
                        // ZZSXDM becomes an empty string and does not match.
                        if (row["dlbm"].ToString().StartsWith("01") && row["zzsxdm"].ToString().Equals("WG", StringComparison.CurrentCultureIgnoreCase))
                        {
                            list.Add(new RuleEntity()
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = row[0].ToString(),
                                BGFWBSM = row[0].ToString(),
                                ErrorTip = "承诺耕地不可为未耕种耕地，也不可为单独图层下耕地。",
                                ErrorType = "一类错误",
                                RuleCode = "JZ023",
                                RuleName = "承诺耕地地类逻辑一致性检查",
                                RuleContent = "若图斑“类举类型”标注为“承诺耕地”，地类编码需为01类，种植属性代码不可为WG，单独图层代码需为空。否则，认定为错误图斑。"
                            });
                        }
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "承诺耕地不可为未耕种耕地，也不可为单独图层下耕地。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ023",
                    RuleName = "承诺耕地地类逻辑一致性检查",
                    RuleContent = "若图斑“类举类型”标注为“承诺耕地”，地类编码需为01类，种植属性代码不可为WG，单独图层代码需为空。否则，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// 承诺耕地变更前地类逻辑检查
        /// </summary>
        public List<RuleEntity> JZ024()
        {
            var list = new List<RuleEntity>();
            try
            {

                // Two ways to be reported. (a) A change record's pre-change code is outside the
                // gd, yd and ld parameter lists and the listed codes, and the parcel's TBMJ
                // exceeds 200, whatever that record's own area. (b) The pre-change code is in the
                // gd list and that record covers more than 95% of the parcel, for example 960 of
                // 1000. The DLParams strings must be quoted SQL lists. A zero TBMJ gives a NULL
                // ratio.
                var excSql = $@"select DISTINCT(t.BSM) from DTBDLTBGX t left join DTBDLTBGXGC t1 on t.bsm=t1.BGHTBBSM 
                                where t.TBBSM='{EscapeSql(TBBSM)}' and t.dlbm not like '99%' and ljlx='承诺耕地'
                                and ((BGQDLBM not in({DLParams.gd_dlbms},{DLParams.yd_dlbms},{DLParams.ld_dlbms},'0401','0402','0403','0403K','1006','1103','1104','1104K','1104A','1107','1107A','1202','1203') and t.TBMJ>200)
                                or (BGQDLBM not in('0401','0402','0403','0403K','1006','1103','1104','1104K','1104A','1107','1107A','1202','1203') and BGQDLBM in({DLParams.gd_dlbms}) and t1.TBBGMJ / t.TBMJ > 0.95))";

                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGXGC层",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "承诺耕地图斑变更前地类必须为除耕地外的其他农用地",
                            ErrorType = "一类错误",
                            RuleCode = "JZ024",
                            RuleName = "承诺耕地变更前地类逻辑一致性检查",
                            RuleContent = "若图斑“类举类型”标注为“承诺耕地”，在相应DTBDLTBGXGC层中，变更前地类需位于02-03、0401-0403、1006、1103-1104、1107、1202-1203之间。若存在不在此地类编码中的部分大于200平方米，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGXGC层",
                    ErrorId = TBBSM,
                    ErrorTip = "承诺耕地图斑变更前地类必须为除耕地外的其他农用地。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ024",
                    RuleName = "承诺耕地变更前地类逻辑一致性检查",
                    RuleContent = "若图斑“类举类型”标注为“承诺耕地”，在相应DTBDLTBGXGC层中，变更前地类需位于02-03、0401-0403、1006、1103-1104、1107、1202-1203之间。若存在不在此地类编码中的部分大于200平方米，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }

        /// <summary>
        /// JZ.JZ_025 恢复属性变更照片逻辑性检查
        /// 对于“种植属性代码”为GCHF的图斑，若相应DTBDLTBGXGC层中，存在变更前地类编码和变更后地类编码相一致、变更前种植属性代码为JKHF的部分，并且该部分面积达到200平方米或占DTBDLTBGX层的面积比例达到50%以上，若图斑不存在实地举证照片，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ025()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Needs a GCHF parcel with a change record that keeps its land class, was JKHF
                // before, and has TBBGMJ>200 or TBBGMJ/TBMJ>0.5. For example, 150 of 250 gives
                // 0.6. The parcel must also have no FJGX link for this task. DISTINCT merges
                // several qualifying records.
                var excSql = $@"select DISTINCT(t.bsm) from DTBDLTBGX t left join DTBDLTBGXGC t1 on t.BSM=t1.BGHTBBSM 
                            where t.TBBSM = '{EscapeSql(TBBSM)}' and t.dlbm not like '99%' and t.ZZSXDM = 'GCHF' AND t1.BGQDLBM = t1.BGHDLBM and t1.BGQZZSXDM = 'JKHF' AND (T1.TBBGMJ > 200 OR T1.TBBGMJ / t.TBMJ > 0.5)
                            and t.bsm not in (select f.TBBSM from fjgx f where f.WYTBBSM = '{EscapeSql(TBBSM)}')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGXGC层",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "地类未发生变化，种植属性变化的图斑，必须实地举证",
                            ErrorType = "一类错误",
                            RuleCode = "JZ025",
                            RuleName = "恢复属性变更照片逻辑性检查",
                            RuleContent = "对于“种植属性代码”为GCHF的图斑，若相应DTBDLTBGXGC层中，存在变更前地类编码和变更后地类编码相一致、变更前种植属性代码为JKHF的部分，并且该部分面积达到200平方米或占DTBDLTBGX层的面积比例达到50%以上，若图斑不存在实地举证照片，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGXGC层",
                    ErrorId = TBBSM,
                    ErrorTip = "地类未发生变化，种植属性变化的图斑，必须实地举证。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ025",
                    RuleName = "恢复属性变更照片逻辑性检查",
                    RuleContent = "对于“种植属性代码”为GCHF的图斑，若相应DTBDLTBGXGC层中，存在变更前地类编码和变更后地类编码相一致、变更前种植属性代码为JKHF的部分，并且该部分面积达到200平方米或占DTBDLTBGX层的面积比例达到50%以上，若图斑不存在实地举证照片，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// JZ.JZ_026未遥感解译图斑质量问题逻辑性检查
        /// 对于实地变化图斑，若地类为耕地及其他园地及林地、草地，且图斑是遥感解译变化图斑则要求变化地类与遥感一致，
        /// 并且要提交遥感解译变化判定成果照片，若与遥感不一致则提交实地举证照片，已有的实地变化判定的判定成果照片归为实地举证照片，不能重复提交；
        /// 增列“类举类型”字段字段填写为“与遥感变化不一致”
        /// </summary>
        public List<RuleEntity> JZ026()
        {
            var list = new List<RuleEntity>();
            return list;
        }

        /// <summary>
        /// JZ.JZ_027 耕地流出情况与举证照片逻辑性检查
        /// 对于DTBDLTBGXGC层中，变更前地类为耕地（01类）、变更后地类编码为02类、03类、0401-0403、1104、1104A、1202的，
        /// 当面积大于等于400平方米，或占DTBDLTBGX层图斑面积超过30%时，若相应DTBDLTBGX层图斑“不存在实地举证照片，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ027()
        {
            var list = new List<RuleEntity>();
            try
            {
                // Change records from the nyd, yd, ld lists or the listed codes to an unused class
                // qualify when TBBGMJ>=400 (so exactly 400 counts) or the ratio exceeds 0.3. The
                // parcel is then reported if ljlx is not 农变未 or it has no photo. A NULL ljlx makes
                // the first test NULL, so it is reported only when photos are missing.
                var excSql = $@"select DISTINCT(t.bsm) from DTBDLTBGX t left join DTBDLTBGXGC t1 on t.BSM=t1.BGHTBBSM
                            where t.TBBSM = '{EscapeSql(TBBSM)}'and t.dlbm not like '99%' AND t1.BGQDLBM IN({DLParams.nyd_dlbms},{DLParams.yd_dlbms},{DLParams.ld_dlbms},'0401','0402','0403','1103','1104','1107','1202','1203') 
                            AND BGHDLBM IN('0404','0404A','1101','1102','1105','1106','1108','1204','1205','1206','1207') AND (T1.TBBGMJ >= 400 OR T1.TBBGMJ / t.TBMJ > 0.3)
                            and (t.ljlx<>'农变未' or t.bsm not in (select f.TBBSM from fjgx f where f.WYTBBSM = '{EscapeSql(TBBSM)}'))";

                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGXGC层",
                            ErrorId = row[0].ToString(),
                            BGFWBSM = row[0].ToString(),
                            ErrorTip = "非耕农用地变未利用地图斑必须标注“农变未”且存在实地举证照片",
                            ErrorType = "一类错误",
                            RuleCode = "JZ027",
                            RuleName = "耕地流出情况与举证照片逻辑性检查",
                            RuleContent = "对于DTBDLTBGXGC层中，变更前地类为耕地（01类）、变更后地类编码为02类、03类、0401-0403、1104、1104A、1202的，当面积大于等于400平方米，或占DTBDLTBGX层图斑面积超过30%时，若相应DTBDLTBGX层图斑“不存在实地举证照片，认定为错误图斑。"
                        });
                    }

                }
            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGXGC层",
                    ErrorId = TBBSM,
                    ErrorTip = "非耕农用地变未利用地图斑必须标注“农变未”且存在实地举证照片。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ027",
                    RuleName = "耕地流出情况与举证照片逻辑性检查",
                    RuleContent = "对于DTBDLTBGXGC层中，变更前地类为耕地（01类）、变更后地类编码为02类、03类、0401-0403、1104、1104A、1202的，当面积大于等于400平方米，或占DTBDLTBGX层图斑面积超过30%时，若相应DTBDLTBGX层图斑“不存在实地举证照片，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;

        }

        /// <summary>
        /// JZ.JZ_028 其他农用地流出情况与举证照片逻辑性检查
        /// 对于DTBDLTBGXGC层中，变更前地类不为耕地，除其他园地、林地、草地外其他农用地、变更后地类编码为地类不为农用地的，
        /// 当面积大于等于400平方米，或占DTBDLTBGX层图斑面积超过30%时，若相应DTBDLTBGX层图斑不存在实地举证照片，认定为错误图斑。
        /// </summary>
        public List<RuleEntity> JZ028()
        {
            var list = new List<RuleEntity>();
            return list;
        }

        /// <summary>
        /// 整改阶段标注承诺耕地的图斑必须位于“一上”承诺耕地图斑范围内
        /// </summary>
        public List<RuleEntity> JZ029()
        {
            var list = new List<RuleEntity>();
            IFeatureClass calfc = null;
            IFeatureCursor featureCursor = null;
            IFeature feature = null;
            try
            {
                // Every parcel of the task is fetched, with no 99 code filter. Both checks below
                // run per parcel.
                var excSql = $@"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}'";
                var dttb = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dttb == null || dttb.Rows.Count <= 0)
                    return list;
                // Without a JC_CNGD layer the rule returns an empty list rather than a failure
                // entity, unlike JZ008 and JZ015.
                if (!DicFeatureClass.ContainsKey("JC_CNGD") || DicFeatureClass["JC_CNGD"] == null)
                    return list;

                calfc = DicFeatureClass["JC_CNGD"];
                var spatialFilter = new SpatialFilterClass
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects
                };

                var spatialReference = (calfc as IGeoDataset).SpatialReference;
                if (spatialReference == null)
                    throw new Exception($"基础_承诺耕地图层坐标参考为空，质检失败！");

                foreach (DataRow row in dttb.Rows)
                {
                    string ljlx = row["ljlx"].ToString();
                    string docDlbm = row["dlbm"].ToString();
                    var partGeo = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                    partGeo.Project(spatialReference);
                    var geoMjPart = partGeo as IArea;
                    var mjPart = geoMjPart.Area;

                    spatialFilter.Geometry = partGeo;
                    // Clears the attribute filter so every intersecting feature counts toward the
                    // overlap.
                    spatialFilter.WhereClause = null;

                    // A recycling cursor, so ShapeCopy is taken below.
                    featureCursor = calfc.Search(spatialFilter, true);

                    ITopologicalOperator union = null;
                    while ((feature = featureCursor.NextFeature()) != null)
                    {
                        if (union == null)
                        {
                            union = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            union = union.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    Marshal.ReleaseComObject(featureCursor);
                    IGeometry aGeometry = null;
                    double alrMj = 0;
                    var geo = union as IGeometry;
                    if (geo != null && !geo.IsEmpty)
                    {
                        union = geo as ITopologicalOperator;
                        if (geo.SpatialReference == null)
                        {
                            geo.SpatialReference = spatialReference;
                        }

                        aGeometry = CommonHelper.InterSect(partGeo, geo);
                        alrMj = (aGeometry as IArea).Area;
                    }
                    // For a 承诺耕地 parcel of 1000 m², an overlap of 970 gives 0.97 and is reported
                    // under JZ029. A parcel with no overlap has ratio 0 and is also reported.
                    if (alrMj / mjPart < 0.98 && ljlx == "承诺耕地")
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row["bsm"].ToString(),
                            BGFWBSM = row["bsm"].ToString(),
                            ErrorTip = "整改阶段标注承诺耕地的图斑必须位于“一上”承诺耕地图斑范围内。",
                            ErrorType = "一类错误",
                            RuleCode = "JZ029",
                            RuleName = "整改阶段承诺耕地标注信息正确性检查",
                            RuleContent = "若图斑“类举类型”标注为“承诺耕地”，将其与承诺耕地图层（融合处理后）进行叠加，若重叠部分占DTBDLTBGX层的比例小于98%，认定为错误图斑。"
                        });
                    }
                    // A separate check under code CNGD001. Any parcel, whatever its ljlx, whose
                    // overlap exceeds 10 area units and whose DLBM does not start with 01 is
                    // reported. One parcel can yield both this entity and the JZ029 one.
                    if (alrMj > 10 && !docDlbm.StartsWith("01"))
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = row["bsm"].ToString(),
                            BGFWBSM = row["bsm"].ToString(),
                            ErrorTip = "“一上”承诺耕地图斑范围内的图斑须为耕地。",
                            ErrorType = "一类错误",
                            RuleCode = "CNGD001",
                            RuleName = "整改阶段承诺耕地范围地类正确性检查",
                            RuleContent = "提取DTBDLTBGX层图斑，将其与承诺耕地图层（融合处理后）进行叠加，对于重叠面积大于10平的图斑图斑，若地类编码不为01类，认定为错误图斑。"
                        });
                    }

                }

            }
            catch (Exception e)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "整改阶段标注承诺耕地的图斑必须位于“一上”承诺耕地图斑范围内。规则检查失败：" + e.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ029",
                    RuleName = "整改阶段承诺耕地标注信息正确性检查",
                    RuleContent = "若图斑“类举类型”标注为“承诺耕地”，将其与承诺耕地图层（融合处理后）进行叠加，若重叠部分占DTBDLTBGX层的比例小于98%，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }

            return list;
        }

        /// <summary>
        /// 耕地图斑禁止标注承诺举证
        /// </summary>
        public List<RuleEntity> JZ030()
        {
            var list = new List<RuleEntity>();
            try
            {
                // The pattern dlbm like '01%' already excludes 99 codes, so no separate filter is
                // needed. Each 承诺举证 parcel with an 01 code is reported.
                var excSql = $@"select bsm from DTBDLTBGX where ljlx='承诺举证' and dlbm like '01%' and tbbsm='{EscapeSql(TBBSM)}' ";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, excSql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = dr["bsm"].ToString(),
                            BGFWBSM = dr["bsm"].ToString(),
                            ErrorTip = "耕地图斑，类举类型不得标注“承诺举证”",
                            ErrorType = "一类错误",
                            RuleCode = "JZ030",
                            RuleName = "地类编码与承诺举证标记逻辑性检查",
                            RuleContent = "对于DTBDLTBGXGC层中，类举类型为“承诺举证”时，地类编码为01类时，认定为错误图斑。"
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                var ruleEntity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = "耕地图斑，类举类型不得标注“承诺举证”。规则检查失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JZ030",
                    RuleName = "地类编码与承诺举证标记逻辑性检查",
                    RuleContent = "对于DTBDLTBGXGC层中，类举类型为“承诺举证”时，地类编码为01类时，认定为错误图斑。"
                };
                list.Add(ruleEntity);
            }
            return list;
        }
    }
}
