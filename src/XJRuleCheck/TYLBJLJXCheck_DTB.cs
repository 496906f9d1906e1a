/*
 * Runs land-class quality rules over the patches of one task, identified by TBBSM. The patches
 * live in a SQLite source at SourcePath, and the spatial rules also use reference feature classes
 * looked up by name in DicFeatureClass; all three members come from the base classes. The
 * ExcuteCheck overloads hand the rule-name list to the inherited StartCheck overloads. Attribute
 * rules run one SQL statement through SQLiteDBOperate.Instance.ExceDataTable, with TBBSM passed
 * through EscapeSql. Spatial rules turn each stored egeometry JSON into an ArcObjects polygon,
 * project it into a reference layer, union the reference features it touches, and compare areas or
 * containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using Elrozo.RuleCheck.CheckHelper;
using ESRI.ArcGIS.Geometry;
using System.Data;

namespace Elrozo.RuleCheck.XJRuleCheck
{
   /// <summary>
   /// Each public rule method returns a list of RuleEntity findings. ErrorId, and in most findings
   /// BGFWBSM, carries the offending patch BSM, and RuleCode names the sub-rule that fired.
   /// ErrorType is either '一类错误' or '二类错误'; the second is used where the tip asks for the case to
   /// be verified rather than declaring it wrong. ruleMethodNames is the only state this class
   /// adds. The task id, source path and layer dictionary that every rule reads are members of the
   /// base classes.
   /// </summary>
   public class TYLBJLJXCheck_DTB:RuleCheckBase_DTB
    {
        //规则方法名称的集合
        private List<string> ruleMethodNames = new List<string>() {
            "LS101",
            "GFB101",
            "TTQ101",
            "CCWJQ101",
            "DDTC101",
            "DDTC102",
            "LMFW101",
            "LMFW102",
            "CZC101",
            "CZC102",
            "CZC103",
            "GD103",
            "HDGD001",
            "TTQ001",
            "HFSX",
            "DDTC20X",
            "GXGC101",
            "HFSX006",
            "XZQ001",
            "XZQ002",
            "TTQ201",
            "TTQ202",
            "CCWJQ201",
            "CCWJQ202",
            "LHGXGD",
            "LHGXGCGD",
            "GFBQ201",
            "GFBQ202",
            "TTQ203"
        };
        /// <summary>
        /// The four ExcuteCheck overloads differ only in how the source is supplied. The options
        /// are a path plus a workspace, a workspace plus layer and dataset names, a path plus a
        /// name-to-feature-class dictionary, or a task id plus path plus dictionary. Each overload
        /// forwards the same ruleMethodNames list to the StartCheck overload with matching
        /// parameters, so changing that list changes the rule set for every entry point at once.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            return StartCheck(workspace, ruleMethodNames, layerNames, dataSetNames);
        }
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> dicFeatureClass)
        {
            return StartCheck(tbbsm, sourePath, dicFeatureClass, ruleMethodNames);
        }
        /// <summary>
        /// 临时用地上图范围检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> LS101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Selects this task's DTBDLTBGX patches whose DDTCBZ is '1301' and whose BSM has
                // no row in DTBLSYDGX. A patch counts as placed as soon as its BSM exists in that
                // subtable; shapes are not compared. Under SQL NOT IN semantics, a NULL BSM
                // anywhere in DTBLSYDGX makes the test unknown for every patch, and the query then
                // returns no rows.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1301' AND bsm NOT IN (SELECT BSM FROM DTBLSYDGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                // When nothing matches, the method returns null rather than the empty list created
                // above, so a caller must treat null as 'no findings'. GFB101, TTQ101, CCWJQ101,
                // DDTC102, LMFW101, LMFW102, CZC101 to CZC103, GD103, HDGD001, TTQ001, GXGC101 and
                // HFSX006 return null the same way.
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    // One finding is added per returned patch, with ErrorId and BGFWBSM both set
                    // to its BSM. A NULL BSM would give an empty string, because ToString on
                    // DBNull yields an empty string, so the ?? fallback never changes the value.
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBLSYDGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "临时用地图斑上图范围需与地类图斑层相应图斑范围保持一致。",
                        ErrorType = "一类错误",
                        RuleCode = "LS101",
                        RuleName = "临时用地上图范围检查",
                        RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1301”的图斑“标识码”字段，其均需位于DTBLSYDGX表中的“关联图斑标识码”字段中；否则，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                // Any exception from the query ends the rule with one finding whose ErrorId is the
                // task id TBBSM rather than a patch BSM, and whose tip appends the exception
                // message. Findings already added before the failure stay in the list ahead of it.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBLSYDGX",
                    ErrorId = TBBSM,
                    ErrorTip = "临时用地图斑上图范围需与地类图斑层相应图斑范围保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LS101",
                    RuleName = "临时用地上图范围检查",
                    RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1301”的图斑“标识码”字段，其均需位于DTBLSYDGX表中的“关联图斑标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 临时用地上图搭接检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> LS102()
        {
            IFeatureWorkspace featureWorkspace = null;
            IFeatureClass featureClass = null;
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            return ruleEntities;
        }
        /// <summary>
        /// 光伏板区图斑上图范围检查
        /// </summary>
        public List<RuleEntity> GFB101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Same membership test as LS101, for DDTCBZ '1302'. Every such patch of the task
                // must have its BSM in DTBGFBQGX; otherwise it is reported with DTBGFBQGX as
                // CheckObject.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1302' AND bsm NOT IN (SELECT BSM FROM DTBGFBQGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBGFBQGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "光伏板区图斑上图范围需与地类图斑层相应图斑范围保持一致。",
                        ErrorType = "一类错误",
                        RuleCode = "GFB101",
                        RuleName = "光伏板区上图范围检查",
                        RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1302”的图斑“标识码”字段，其均需位于DTBGFBQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                    });
                }

            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBGFBQGX",
                    ErrorId = TBBSM,
                    ErrorTip = "光伏板区图斑上图范围需与地类图斑层相应图斑范围保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "GFB101",
                    RuleName = "光伏板区上图范围检查",
                    RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1302”的图斑“标识码”字段，其均需位于DTBGFBQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 推土区图斑上图范围检查
        /// </summary>
        public List<RuleEntity> TTQ101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Same membership test, for DDTCBZ '1303' against DTBTTQGX. Example: a task patch
                // with BSM 'X', DDTCBZ '1303' and no DTBTTQGX row 'X' yields one TTQ101 finding
                // with ErrorId 'X'.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1303' AND bsm NOT IN (SELECT BSM FROM DTBTTQGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBTTQGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "推土区图斑上图范围需与地类图斑层相应图斑范围保持一致。",
                        ErrorType = "一类错误",
                        RuleCode = "TTQ101",
                        RuleName = "推土区上图范围检查",
                        RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1303”的图斑“标识码”字段，其均需位于DTBTTQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                    });
                }

            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBTTQGX",
                    ErrorId = TBBSM,
                    ErrorTip = "推土区图斑上图范围需与地类图斑层相应图斑范围保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TTQ101",
                    RuleName = "推土区上图范围检查",
                    RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1303”的图斑“标识码”字段，其均需位于DTBTTQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 拆除未尽区上图范围检查
        /// </summary>
        public List<RuleEntity> CCWJQ101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Same membership test, for DDTCBZ '1304' against DTBCCWJQGX. The match is by BSM
                // only, so a subtable row with the right BSM passes whatever its shape.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1304' AND bsm NOT IN (SELECT BSM FROM DTBCCWJQGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBCCWJQGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "拆除未尽区图斑上图范围需与地类图斑层相应图斑范围保持一致。",
                        ErrorType = "一类错误",
                        RuleCode = "CCWJQ101",
                        RuleName = "拆除未尽区上图范围检查",
                        RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1304”的图斑“标识码”字段，其均需位于DTBCCWJQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                    });
                }

            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBCCWJQGX",
                    ErrorId = TBBSM,
                    ErrorTip = "拆除未尽区图斑上图范围需与地类图斑层相应图斑范围保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CCWJQ101",
                    RuleName = "拆除未尽区上图范围检查",
                    RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1304”的图斑“标识码”字段，其均需位于DTBCCWJQGX表中的“标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 单独图层多余上图检查
        /// </summary>
        public List<RuleEntity> DDTC101()
        {
            string Sql = string.Empty;
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // The five subtables are checked one after another with the same query shape, and
                // each finding carries its subtable name as CheckObject. A stray BSM present in
                // two of these subtables therefore yields two findings, one per subtable.
                List<string> SubtablesNames = new List<string> { "DTBLSYDGX", "DTBGFBQGX", "DTBTTQGX", "DTBCCWJQGX", "DTBLMFWGX" };
                foreach (var name in SubtablesNames)
                {
                    // Only subtable rows of this task's patches are checked.
                    Sql = $@"SELECT BSM FROM {name} WHERE BSM IN (SELECT BSM FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}') AND BSM NOT IN (SELECT BSM FROM DTBDLTBGX WHERE DDTCBZ is not null and DDTCBZ<>'' and DDTCBZ<>'一般地类')";
                    // The second condition of the query built above looks at DTBDLTBGX as a whole,
                    // not only at this task. A subtable BSM passes if any DTBDLTBGX row with that
                    // BSM has DDTCBZ set to something other than empty or '一般地类'. A NULL DDTCBZ
                    // counts as unset, because the explicit is-not-null test fails for it.
                    var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, Sql, "");
                    // An empty or null result moves on to the next subtable instead of returning,
                    // so every subtable is queried even when an earlier one has nothing to report.
                    if (data == null || data.Rows.Count <= 0) continue;

                    foreach (DataRow row in data.Rows)
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = name,
                            ErrorId = row["BSM"].ToString() ?? "",
                            BGFWBSM = row["BSM"].ToString() ?? "",
                            ErrorTip = $"【{name}】未标记单独图层的地类图斑处不应存在单独图层",
                            ErrorType = "一类错误",
                            RuleCode = "DDTC101",
                            RuleName = "单独图层多余上图检查",
                            RuleContent = "对于DTBDLTBGX层未标记“单独图层代码”字段的图斑，若相应位置处存在DTBLSYDGX层、DTBGFBQGX层、DTBTTQGX层、DTBCCWJQGX层、DTBLMFWGX层图斑，认定为错误图斑"
                        });
                    }
                }
            }
            catch (Exception err)
            {
                // An exception stops the loop, so subtables after the failing one are not checked.
                // That failure is reported only through this single finding, with CheckObject
                // naming DTBDLTBGX rather than the subtable.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = $"DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = $"【单独图层】未标记单独图层的地类图斑处不应存在单独图层规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "DDTC101",
                    RuleName = "单独图层多余上图检查",
                    RuleContent = "对于DTBDLTBGX层未标记“单独图层代码”字段的图斑，若相应位置处存在DTBLSYDGX层、DTBGFBQGX层、DTBTTQGX层、DTBCCWJQGX层、DTBLMFWGX层图斑，认定为错误图斑"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 单独图层重叠情况检查
        /// </summary>
        public List<RuleEntity> DDTC102()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // pairs remembers, for each BSM, the first subtable name it appeared with in the
                // query result; a later row with the same BSM is what triggers a finding.
                Dictionary<string, string> pairs = new Dictionary<string, string>();
                // Each UNION branch tags its subtable's BSM values with the subtable name. UNION
                // drops duplicate (BSM, name) pairs, so repeats inside one subtable collapse to
                // one row, and only presence in two different subtables gives a BSM two rows. The
                // outer filter keeps BSMs of this task's patches whose DDTCBZ is neither empty nor
                // '一般地类'. A NULL DDTCBZ makes the <> test unknown, so those patches drop out here.
                string Sql = $@"select BSM,LNAME from (select BSM,'DTBLSYDGX' as LNAME from DTBLSYDGX UNION select BSM,'DTBGFBQGX' as LNAME from DTBGFBQGX UNION select BSM,'DTBTTQGX' as LNAME from DTBTTQGX UNION select BSM,'DTBCCWJQGX' as LNAME from DTBCCWJQGX UNION select BSM,'DTBLMFWGX' as LNAME from DTBLMFWGX) where BSM in (select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ<>'' AND DDTCBZ<>'一般地类')";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, Sql, "");
                if (data == null || data.Rows.Count <= 0) return null;
                foreach (DataRow row in data.Rows)
                {
                    var bsm = $"{row[0]}";
                    var tname = $"{row[1]}";
                    // Example: BSM 'A' in both DTBLSYDGX and DTBTTQGX gives two rows. The first
                    // row stores 'A' with its table, and the second adds one finding naming both
                    // tables. A BSM in three subtables yields two findings, each pairing a later
                    // table with the first one stored. Which table counts as first depends on the
                    // row order the query returns.
                    if (pairs.ContainsKey(bsm))
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBLSYDGX层（表）、DTBGFBQGX层（表）、DTBTTQGX层（表）、DTBCCWJQGX层（表）、DTBLMFWGX层（表）",
                            ErrorId = row["BSM"].ToString() ?? "",
                            BGFWBSM = row["BSM"].ToString() ?? "",
                            ErrorTip = $"【{tname}】与【{pairs[bsm]}】存在重叠",
                            ErrorType = "一类错误",
                            RuleCode = "DDTC102",
                            RuleName = "单独图层重叠情况检查",
                            RuleContent = "通过DLTDLTBGX层中“单独图层代码”不为空的图斑，依据其“标识码”，查看其“标识码”是否同时位于DTBLSYDGX层、DTBGFBQGX层、DTBTTQGX层、DTBCCWJQGX层、DTBLMFWGX层中两个以上图层的标识码字段中，若存在，认定为错误图斑。"
                        });
                    }
                    else
                    {
                        pairs[bsm] = tname;
                    }
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBLSYDGX层（表）、DTBGFBQGX层（表）、DTBTTQGX层（表）、DTBCCWJQGX层（表）、DTBLMFWGX层（表）",
                    ErrorId = TBBSM,
                    ErrorTip = "【单独图层】与【单独图层】存在重叠规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "DDTC102",
                    RuleName = "单独图层重叠情况检查",
                    RuleContent = "通过DLTDLTBGX层中“单独图层代码”不为空的图斑，依据其“标识码”，查看其“标识码”是否同时位于DTBLSYDGX层、DTBGFBQGX层、DTBTTQGX层、DTBCCWJQGX层、DTBLMFWGX层中两个以上图层的标识码字段中，若存在，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;

        }
        /// <summary>
        /// 路面范围图层上图检查
        /// </summary>
        public List<RuleEntity> LMFW101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Membership test like LS101, for DDTCBZ '1305'. Each such patch of the task must
                // have its BSM in DTBLMFWGX.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1305' AND bsm NOT IN (SELECT BSM FROM DTBLMFWGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBLMFWGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "路面范围图层范围应与公路图斑和铁路图斑范围相一致。",
                        ErrorType = "一类错误",
                        RuleCode = "LMFW101",
                        RuleName = "路面范围图层上图检查",
                        RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1305”的图斑“标识码”字段，均需位于DTBLMFWGX表中的“标识码”字段中；否则，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBLMFWGX",
                    ErrorId = TBBSM,
                    ErrorTip = "路面范围图层范围应与公路图斑和铁路图斑范围相一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LMFW101",
                    RuleName = "路面范围图层上图检查",
                    RuleContent = "通过DTBDLTBGX层中，“单独图层代码”为“1305”的图斑“标识码”字段，均需位于DTBLMFWGX表中的“标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 路面范围图层地类编码逻辑性检查
        /// </summary>
        public List<RuleEntity> LMFW102()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // The left join keeps every flagged patch. However, A.DLBM<>B.DLBM is unknown when
                // no DTBLMFWGX row matches or either code is NULL, so only patches with an
                // existing DTBLMFWGX row carrying a different DLBM are returned. Patches with no
                // such row are left to LMFW101. In every returned row A.BSM equals the patch BSM,
                // through the join condition.
                string sql2 = $@"SELECT A.BSM FROM DTBDLTBGX B LEFT JOIN DTBLMFWGX A ON A.BSM=B.BSM WHERE b.TBBSM='{EscapeSql(TBBSM)}' AND  B.DDTCBZ='1305' AND A.DLBM<>B.DLBM";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBLMFWGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "路面范围图层需与相应地类图斑地类编码保持一致",
                        ErrorType = "一类错误",
                        RuleCode = "LMFW102",
                        RuleName = "路面范围图层地类编码逻辑性检查",
                        RuleContent = "若DTBLMFWGX层地类编码与相应位置处的DTBDLTBGX层地类编码不一致，认定为错误图斑"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBLMFWGX",
                    ErrorId = TBBSM,
                    ErrorTip = "路面范围图层需与相应地类图斑地类编码保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LMFW102",
                    RuleName = "路面范围图层地类编码逻辑性检查",
                    RuleContent = "若DTBLMFWGX层地类编码与相应位置处的DTBDLTBGX层地类编码不一致，认定为错误图斑"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 城镇村等用地范围上图检查
        /// </summary>
        public List<RuleEntity> CZC101()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // CZCSXM<>'' is false for both the empty string and NULL. Only patches with a
                // non-empty CZCSXM must therefore appear by BSM in DTBCZCDYDGX.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' AND CZCSXM<>'' AND bsm NOT IN (SELECT BSM FROM DTBCZCDYDGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBCZCDYDGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "城镇村等用地图层应与标注城镇村属性码图斑范围相一致",
                        ErrorType = "一类错误",
                        RuleCode = "CZC101",
                        RuleName = "城镇村等用地范围上图检查",
                        RuleContent = "通过DTBDLTBGX层中，“城镇村属性码”不为空的图斑“标识码”字段，均需位于DTBCZCDYDGX表中的“标识码”字段中；否则，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBCZCDYDGX",
                    ErrorId = TBBSM,
                    ErrorTip = "城镇村等用地图层应与标注城镇村属性码图斑范围相一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CZC101",
                    RuleName = "城镇村等用地范围上图检查",
                    RuleContent = "通过DTBDLTBGX层中，“城镇村属性码”不为空的图斑“标识码”字段，均需位于DTBCZCDYDGX表中的“标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 城镇村范围外地类图斑城镇村标注检查
        /// </summary>
        public List<RuleEntity> CZC102()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // This is the reverse direction of CZC101: a patch whose CZCSXM is the empty
                // string must not have a DTBCZCDYDGX row. A NULL CZCSXM does not satisfy
                // CZCSXM='', so patches with NULL are not tested by either rule.
                string sql2 = $@"SELECT BSM FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}' AND  CZCSXM='' AND BSM IN (SELECT BSM FROM DTBCZCDYDGX)";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBCZCDYDGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "未标注城镇村属性码的图斑不应位于城镇村等用地范围中",
                        ErrorType = "一类错误",
                        RuleCode = "CZC102",
                        RuleName = "城镇村范围外地类图斑城镇村标注检查",
                        RuleContent = "通过DLTDLTBGX层中“城镇村属性码”为空的图斑，依据其“标识码”，查看其“标识码”是否位于DTBCZCDYDGX表中的“标识码”字段中，若存在，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBCZCDYDGX",
                    ErrorId = TBBSM,
                    ErrorTip = "未标注城镇村属性码的图斑不应位于城镇村等用地范围中规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CZC102",
                    RuleName = "城镇村范围外地类图斑城镇村标注检查",
                    RuleContent = "通过DLTDLTBGX层中“城镇村属性码”为空的图斑，依据其“标识码”，查看其“标识码”是否位于DTBCZCDYDGX表中的“标识码”字段中，若存在，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 城镇村等用地层城镇村标注逻辑性检查
        /// </summary>
        public List<RuleEntity> CZC103()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // For each task patch, the DTBCZCDYDGX row with the same BSM must carry CZCLX
                // equal to the patch's CZCSXM. The comparison is unknown when the join finds no
                // row or either value is NULL. Only a present row with two differing non-NULL
                // values is reported: CZCLX 'X' against CZCSXM 'Y' is reported, while CZCLX NULL
                // is not.
                string sql2 = $@"SELECT A.BSM FROM DTBDLTBGX B LEFT JOIN DTBCZCDYDGX A ON A.BSM=B.BSM WHERE b.TBBSM='{EscapeSql(TBBSM)}' AND A.CZCLX<>B.CZCSXM";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBCZCDYDGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "标注城镇村属性码的地类图斑，其城镇村属性码必须与城镇村等用地层城镇村等用地类型保持一致。",
                        ErrorType = "一类错误",
                        RuleCode = "CZC103",
                        RuleName = "城镇村等用地层城镇村标注逻辑性检查",
                        RuleContent = "若DTBCZCDYDGX层中的“标识码”字段找到相应DTBDLTBGX层中的图斑，查看DTBCZCDYDGX层中“城镇村类型”字段是否与DTBDLTBGX层中“城镇村属性码”相一致，若不相同，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBCZCDYDGX",
                    ErrorId = TBBSM,
                    ErrorTip = "标注城镇村属性码的地类图斑，其城镇村属性码必须与城镇村等用地层城镇村等用地类型保持一致规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CZC103",
                    RuleName = "城镇村等用地层城镇村标注逻辑性检查",
                    RuleContent = "若DTBCZCDYDGX层中的“标识码”字段找到相应DTBDLTBGX层中的图斑，查看DTBCZCDYDGX层中“城镇村类型”字段是否与DTBDLTBGX层中“城镇村属性码”相一致，若不相同，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 不得新增可调整地类检查
        /// </summary>
        public List<RuleEntity> GD103()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Takes this task's patches whose DLBM ends in 'K' and joins them to their
                // DTBDLTBGXGC process rows by BGHTBBSM. A patch is reported when any of its
                // process rows changes the land-class code, that is, BGQDLBM differs from BGHDLBM.
                // The B comparison in WHERE drops patches with no process row. DISTINCT keeps one
                // finding per patch when several process rows qualify.
                string sql2 = $@"SELECT DISTINCT A.BSM FROM DTBDLTBGX A LEFT JOIN DTBDLTBGXGC B ON A.BSM=B.BGHTBBSM WHERE A.TBBSM='{EscapeSql(TBBSM)}' AND A.DLBM LIKE '%K' AND B.BGQDLBM<>B.BGHDLBM";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "不得新增可调整地类图斑",
                        ErrorType = "一类错误",
                        RuleCode = "GD103",
                        RuleName = "新增可调整地类检查"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "不得新增可调整地类图斑规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "GD103",
                    RuleName = "新增可调整地类检查"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 河道耕地种植属性标注检查
        /// </summary>
        public List<RuleEntity> HDGD001()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Patches with TBXHDM 'HDGD' must not carry ZZSXDM 'WG'. Every column is selected,
                // but only BSM is read from each row.
                string sql2 = $@"SELECT * FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}' AND  TBXHDM='HDGD' AND ZZSXDM='WG'";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "河道耕地不得标注未耕种",
                        ErrorType = "一类错误",
                        RuleCode = "HDGD001",
                        RuleName = "河道耕地种植属性标注检查",
                        RuleContent = "检查单图斑地类图斑更新层中图斑细化代码为HDGD的图斑；若种植属性代码为WG，认定为错误图斑"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "河道耕地不得标注未耕种规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "HDGD001",
                    RuleName = "河道耕地种植属性标注检查",
                    RuleContent = "检查单图斑地类图斑更新层中图斑细化代码为HDGD的图斑；若种植属性代码为WG，认定为错误图斑"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 推土区范围内的耕地种植属性应为“WG”
        /// </summary>
        public List<RuleEntity> TTQ001()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // DLParams.gd_dlbms is spliced into the IN list as SQL text. Patches with DDTCBZ
                // '1303' and a DLBM in that list must have ZZSXDM 'WG'. A NULL ZZSXDM makes the <>
                // test unknown, so such patches are not reported.
                string sql2 = $@"SELECT * FROM DTBDLTBGX WHERE TBBSM='{EscapeSql(TBBSM)}' AND DDTCBZ='1303' AND DLBM IN ({DLParams.gd_dlbms}) AND ZZSXDM<>'WG'";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = row["BSM"].ToString() ?? "",
                        BGFWBSM = row["BSM"].ToString() ?? "",
                        ErrorTip = "推土区范围内的耕地种植属性应为“WG”",
                        ErrorType = "一类错误",
                        RuleCode = "TTQ001",
                        RuleName = "推土区下耕地种植属性标注检查",
                        RuleContent = "检查DTBDLTBGX层中标注“推土区”、且地类编码为“01类”的图斑，其种植属性代码是否为WG；若不为WG，认定为错误图斑"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "推土区范围内的耕地种植属性应为“WG”规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TTQ001",
                    RuleName = "推土区下耕地种植属性标注检查",
                    RuleContent = "检查DTBDLTBGX层中标注“推土区”、且地类编码为“01类”的图斑，其种植属性代码是否为WG；若不为WG，认定为错误图斑"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }


        /// <summary>
        /// 推土区下可不变更地类上图检查(质检代码相互矛盾)
        /// </summary>
        public List<RuleEntity> TTQ201()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            return ruleEntities;
        }
        /// <summary>
        /// 推土区下可不变更地类上图检查
        /// </summary>
        public List<RuleEntity> TTQ202()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = $"DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "TTQ202规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TTQ202",
                    RuleName = "推土区下可不变更地类上图检查",
                    RuleContent = "提取单独图层代码为1303的图斑，若地类编码为8801，检查其相应DTBDLTBGXGC层，变更前与变更后地类编码、种植属性代码、图斑细化代码、耕地类型必须一致；否则，否则认定为错误图斑。（所有单个不一致部分均小于50平）"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 拆除未尽区下基础库地类为建设用地上图检查
        /// </summary>
        public List<RuleEntity> CCWJQ201()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();

            try
            {
                // Joins each of the task's DDTCBZ '1304' patches whose DLBM is in
                // DLParams.jsyd_dlbms to its process rows. A process row qualifies when three
                // things hold: its before-code is in that list or is '1202'; at least one
                // before/after pair of DLBM, TBXHDM or ZZSXDM differs; and TBBGMJ exceeds 200. The
                // conditions on b in WHERE drop patches without a process row, and the extra
                // selected columns are not read.
                string sql2 = $@"select a.BSM,b.BGQDLBM, b.BGHDLBM, b.BGQTBXHDM,b.BGHTBXHDM,b.bgqGDLX,b.BGHGDLX from DTBDLTBGX as a
                            left join DTBDLTBGXGC as b on a.BSM=b.BGHTBBSM where a.TBBSM='{EscapeSql(TBBSM)}' and a.DDTCBZ='1304' AND A.DLBM IN ({DLParams.jsyd_dlbms}) and (B.BGQDLBM in ({DLParams.jsyd_dlbms}) or B.BGQDLBM = '1202')
                             and (b.BGQDLBM<> b.BGHDLBM or b.BGQTBXHDM<> b.BGHTBXHDM or b.BGQZZSXDM <> b.BGHZZSXDM) AND B.TBBGMJ>200";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                // Unlike the membership rules above, an empty result here returns the empty list
                // rather than null.
                if (data == null || data.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                // row[0] is a.BSM. The query has no DISTINCT, so a patch with two qualifying
                // process rows is reported twice.
                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = row[0].ToString() ?? "",
                        BGFWBSM = row[0].ToString() ?? "",
                        ErrorTip = "基础库为建设用地的拆除未尽区应按建设用地上图",
                        ErrorType = "一类错误",
                        RuleCode = "CCWJQ201",
                        RuleName = "拆除未尽区下基础库地类为建设用地上图检查",
                        RuleContent = "提取单独图层代码为1304的图斑，若地类为建设用地，找到相应DTBDLTBGXGC层，若存在变更前地类编码也为建设用地或设施农用地；同时存在变更前与变更后地类编码、种植属性代码、图斑细化代码不一致的，且不一致部分面积大于200平的，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "CCWJQ201规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CCWJQ201",
                    RuleName = "拆除未尽区下基础库地类为建设用地上图检查",
                    RuleContent = "提取单独图层代码为1304的图斑，若地类为建设用地，找到相应DTBDLTBGXGC层，若存在变更前地类编码也为建设用地或设施农用地；同时存在变更前与变更后地类编码、种植属性代码、图斑细化代码不一致的，且不一致部分面积大于200平的，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 拆除未尽区下基础库地类为设施农用地上图检查
        /// </summary>
        public List<RuleEntity> CCWJQ202()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();

            try
            {
                // Same test as CCWJQ201, but for patches whose own DLBM is exactly '1202'.
                // DISTINCT applies to the whole selected tuple, so one patch can still give
                // several findings when its qualifying process rows differ in any selected column.
                // row[0] is b.BGHTBBSM, which equals the patch BSM through the join.
                string sql2 = $@"select distinct b.BGHTBBSM,b.BGQDLBM, b.BGHDLBM, b.BGQTBXHDM,b.BGHTBXHDM,b.bgqGDLX,b.BGHGDLX from DTBDLTBGX as a
                            left join DTBDLTBGXGC as b on a.bsm=b.bghtbbsm where a.TBBSM='{EscapeSql(TBBSM)}' and a.DDTCBZ='1304' AND A.DLBM ='1202' and (B.BGQDLBM in ({DLParams.jsyd_dlbms}) or B.BGQDLBM = '1202')
                             and (b.BGQDLBM<> b.BGHDLBM or b.BGQTBXHDM<> b.BGHTBXHDM or b.BGQZZSXDM <> b.BGHZZSXDM) AND B.TBBGMJ>200";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBDLTBGX",
                        ErrorId = row[0].ToString() ?? "",
                        BGFWBSM = row[0].ToString() ?? "",
                        ErrorTip = "基础库为设施农用地的拆除未尽区应按建设用地上图",
                        ErrorType = "一类错误",
                        RuleCode = "CCWJQ202",
                        RuleName = "拆除未尽区下基础库地类为设施农用地上图检查",
                        RuleContent = "提取单独图层代码为1304的图斑，若地类为设施农用地，找到相应DTBDLTBGXGC层，若存在变更前地类编码也为建设用地或设施农用地；同时存在变更前与变更后地类编码、种植属性代码、图斑细化代码不一致的，且不一致部分面积大于200平的，认定为错误图斑。"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "CCWJQ202规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "CCWJQ202",
                    RuleName = "拆除未尽区下基础库地类为设施农用地上图检查",
                    RuleContent = "提取单独图层代码为1304的图斑，若地类为设施农用地，找到相应DTBDLTBGXGC层，若存在变更前地类编码也为建设用地或设施农用地；同时存在变更前与变更后地类编码、种植属性代码、图斑细化代码不一致的，且不一致部分面积大于200平的，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 历年耕地范围荒草地上图检查
        /// </summary>
        public List<RuleEntity> LNGD()
        {
            // geometry, feature and cursor are shared across rows. At the end of each row, that
            // row's geometry and remaining feature are released and nulled, so the finally block
            // only meets what an exception left behind, plus the cursor opened last.
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            IFeatureCursor cursor = null;
            IGeometry geometry = null;
            IFeature feature = null;

            IFeatureClass LNGDFW = null;//历年耕地范围
            IFeatureClass DLDC = null;//省级下发坡度图
            IFeatureClass HFJSYDCSFW = null;//合法建设用地存量
            IFeatureClass JC_DLTY = null;//基础库地类图斑

            try
            {
                //查询地类图斑更新层符合条件的数据
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, $"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}' and length(dlbm)>=2", "");
                // If the task has no patch with a DLBM of at least two characters, there is
                // nothing to check. The empty list is returned before any reference layer is
                // required.
                if (table == null || table.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                //判断参考图层存不存在

                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    // Each required reference layer must be present and non-null. A missing layer
                    // throws, and the catch turns it into a single LHGD001-coded failure finding
                    // naming that layer. The checks run in a fixed order, so when several layers
                    // are missing only the first is named.
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                if (!DicFeatureClass.ContainsKey("LNGDFW") || DicFeatureClass["LNGDFW"] == null)
                {
                    throw new Exception("未找到“基础_历年耕地”参考图层！");
                }
                if (!DicFeatureClass.ContainsKey("HFJSYDFW") || DicFeatureClass["HFJSYDFW"] == null)
                {
                    throw new Exception("未找到“基础_合法建设用地范围”参考图层！");
                }
                if (!DicFeatureClass.ContainsKey("SJXF_PDT") || DicFeatureClass["SJXF_PDT"] == null)
                {
                    throw new Exception("未找到“基础_省级下发坡度图”参考图层！");
                }
                // DLDC holds the SJXF_PDT layer, which is searched further down for features with
                // PDJB '5'. HFJSYDCSFW holds HFJSYDFW, and JC_DLTY holds JC_DLTB.
                LNGDFW = DicFeatureClass["LNGDFW"];
                DLDC = DicFeatureClass["SJXF_PDT"];
                HFJSYDCSFW = DicFeatureClass["HFJSYDFW"];
                JC_DLTY = DicFeatureClass["JC_DLTB"];


                //待查数据
                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };

                // The LNGDFW layer's spatial reference is the first working frame. Each patch is
                // projected into it before the LNGDFW and HFJSYDFW searches, and a null reference
                // fails the whole rule.
                var queryspatialRef = ((IGeoDataset)LNGDFW).SpatialReference;
                if (queryspatialRef == null)
                {
                    throw new Exception("历年耕地参考数据坐标参考为空，质检失败！");
                }

                foreach (DataRow dr in table.Rows)
                {
                    var bsm = dr["BSM"] == null ? "" : dr["BSM"].ToString().Trim();
                    var dlbm = dr["DLBM"] == null ? "" : dr["DLBM"].ToString().Trim();
                    var zzsxdm = dr["ZZSXDM"] == null ? "" : dr["ZZSXDM"].ToString().Trim();
                    // DDTCBZ is compared with DBNull.Value, so a database NULL becomes an empty
                    // string. For the other columns the null test never matches a DataRow value,
                    // but ToString on DBNull already gives an empty string, so NULL ends up as
                    // empty there too.
                    var ddtcbz = dr["DDTCBZ"] == DBNull.Value ? "" : dr["DDTCBZ"].ToString().Trim();
                    var gdlx = dr["GDLX"] == null ? "" : dr["GDLX"].ToString().Trim();

                    // Only patches whose DLBM starts with '01', or occurs as a substring of the
                    // literal text "'0404','0404A'", go on to the checks. '0404' and '0404A' both
                    // pass the substring test.
                    if (!dlbm.StartsWith("01") && !"'0404','0404A'".Contains(dlbm))
                    {
                        continue;
                    }
                    // Patches marked with any DDTCBZ other than '一般地类' are left out; an empty or
                    // whitespace-only DDTCBZ counts as unmarked.
                    if (!string.IsNullOrWhiteSpace(ddtcbz) && !ddtcbz.Equals("一般地类"))
                    {
                        continue;
                    }

                    // The stored JSON is built as a polygon with factory code 4490 and projected
                    // into the LNGDFW reference. queryOldArea is measured in that reference and is
                    // the denominator of every ratio test below.
                    geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(dr["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                    queryspatialRef = ((IGeoDataset)LNGDFW).SpatialReference;
                    geometry.Project(queryspatialRef);

                    //地类斑图斑的面积
                    IArea queryArea = geometry as IArea;
                    double queryOldArea = queryArea.Area;

                    //查询相交的历年耕地范围
                    pSpatialFilter.Geometry = geometry;
                    pSpatialFilter.WhereClause = null;
                    // All LNGDFW features intersecting the patch are unioned one at a time into
                    // operatorunion. It stays null when none intersects, which leaves operatorGeo
                    // null below.
                    cursor = LNGDFW.Search(pSpatialFilter, true);
                    ITopologicalOperator operatorunion = null;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        if (operatorunion == null)
                        {
                            operatorunion = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            operatorunion = operatorunion.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    IGeometry operatorGeo = operatorunion as IGeometry;

                    #region 合并耕地后处理
                    if (operatorGeo != null && !operatorGeo.IsEmpty)
                    {
                        // Geometries produced by Union can come back without a spatial reference.
                        // Assigning queryspatialRef keeps the following search and Difference in
                        // the LNGDFW frame, and the same guard recurs after each derived geometry
                        // below.
                        if (operatorGeo.SpatialReference == null)
                        {
                            operatorGeo.SpatialReference = queryspatialRef;
                        }
                        //排除合法建设用地范围
                        pSpatialFilter.Geometry = operatorGeo;
                        // This HFJSYDFW search filters with the unioned LNGDFW shape, not with the
                        // patch. Only the parts of each HFJSYDFW feature lying inside that union
                        // are collected, and their union is subtracted next. operatorGeo thus
                        // becomes the LNGDFW area minus the HFJSYDFW area.
                        cursor = HFJSYDCSFW.Search(pSpatialFilter, true);
                        operatorunion = null;
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            var tempResult = CommonHelper.InterSect(feature.ShapeCopy, operatorGeo);
                            if (tempResult == null || tempResult.IsEmpty)
                            {
                                continue;
                            }
                            if (operatorunion == null)
                            {
                                operatorunion = tempResult as ITopologicalOperator;
                            }
                            else
                            {
                                operatorunion = operatorunion.Union(tempResult) as ITopologicalOperator;
                            }
                        }
                        IGeometry operatorGeoHe = operatorunion as IGeometry;
                        if (operatorGeoHe != null && !operatorGeoHe.IsEmpty)
                        {
                            if (operatorGeoHe.SpatialReference == null)
                            {
                                operatorGeoHe.SpatialReference = queryspatialRef;
                            }
                            ITopologicalOperator geometryJsonSymmetricDifference = operatorGeo as ITopologicalOperator;
                            operatorGeo = geometryJsonSymmetricDifference.Difference(operatorGeoHe);
                            if (operatorGeo.SpatialReference == null)
                            {
                                operatorGeo.SpatialReference = queryspatialRef;
                            }
                        }
                    }

                    #endregion
                    // For the rest of this row queryspatialRef refers to the base land-class layer,
                    // and the patch is reprojected into it. Empty reference systems set below take
                    // this system.
                    queryspatialRef = ((IGeoDataset)JC_DLTY).SpatialReference;
                    geometry.Project(queryspatialRef);
                    #region 解析数据
                    //与基础耕地重叠情况
                    IGeometry resultGeo = null;
                    double resultArea = 0;

                    // resultGeo is the CommonHelper.InterSect result of the patch and the
                    // remaining LNGDFW area. With no remaining area it stays null and resultArea
                    // stays 0, which the ratio tests below depend on.
                    if (operatorGeo != null && !operatorGeo.IsEmpty)
                    {
                        operatorunion = operatorGeo as ITopologicalOperator;
                        if (operatorGeo.SpatialReference == null)
                        {
                            operatorGeo.SpatialReference = queryspatialRef;
                        }
                        resultGeo = CommonHelper.InterSect(geometry, operatorGeo);
                        resultArea = (resultGeo as IArea).Area;
                    }
                    // First branch: DLBM exactly '0404' with no ZZSXDM. A null or empty resultGeo
                    // means no overlap with the remaining LNGDFW area, and no finding.
                    if (dlbm.Equals("0404") && string.IsNullOrWhiteSpace(zzsxdm))
                    {

                        if (resultGeo != null && !resultGeo.IsEmpty)
                        {
                            // Example: a patch of 1,000 units with 950 inside the remaining LNGDFW
                            // area gives 0.95 > 0.9, so the patch goes on to the slope test. With
                            // 900 inside, the ratio is exactly 0.9 and the slope test is skipped,
                            // though the part check below still runs.
                            if (resultArea / queryOldArea > 0.9)
                            {
                                bool isslope = false;
                                // resultGeo is reprojected into the SJXF_PDT reference and tested
                                // against its PDJB '5' features. The first intersection larger
                                // than 50 sets isslope and ends the search. With no such slope the
                                // finding is LHGD001 ('一类错误'); otherwise it is LHGD005 ('二类错误').
                                resultGeo.Project(((IGeoDataset)DLDC).SpatialReference);
                                pSpatialFilter.Geometry = resultGeo;
                                pSpatialFilter.WhereClause = "PDJB='5'";
                                cursor = DLDC.Search(pSpatialFilter, true);

                                while ((feature = cursor.NextFeature()) != null)
                                {
                                    var tempRsult = CommonHelper.InterSect(feature.ShapeCopy, resultGeo);
                                    if (tempRsult == null || tempRsult.IsEmpty)
                                    {
                                        continue;
                                    }
                                    if ((tempRsult as IArea).Area > 50)
                                    {
                                        isslope = true;
                                        break;
                                    }
                                    // Intersections of 50 or less are released as soon as they are
                                    // ruled out.
                                    Marshal.ReleaseComObject(tempRsult);
                                }
                                if (!isslope)
                                {
                                    ruleEntities.Add(new RuleEntity
                                    {
                                        CheckObject = "DTBDLTBGX层",
                                        ErrorId = bsm,
                                        BGFWBSM = bsm,
                                        ErrorTip = "实地为荒草地图斑与存量耕地重叠比例大于90%，且不存在大于50平的坡度，整图斑应按耕地未耕种上图。",
                                        ErrorType = "一类错误",
                                        RuleCode = "LHGD001",
                                        RuleName = "荒草地上图检查",
                                        RuleContent = "实地为荒草地图斑与存量耕地重叠比例大于90%，且不存在大于50平的坡度，整图斑应按耕地未耕种上图。"
                                    });
                                }
                                else
                                {
                                    ruleEntities.Add(new RuleEntity
                                    {
                                        CheckObject = "DTBDLTBGX层",
                                        ErrorId = bsm,
                                        BGFWBSM = bsm,
                                        ErrorTip = "实地为荒草地图斑与存量耕地重叠比例大于90%，存在达到最小上图面积的5级坡度部分，核实整图斑是否应按耕地未耕种上图。",
                                        ErrorType = "二类错误",
                                        RuleCode = "LHGD005",
                                        RuleName = "荒草地上图检查",
                                        RuleContent = "实地为荒草地图斑与存量耕地重叠比例大于90%，存在达到最小上图面积的5级坡度部分，核实整图斑是否应按耕地未耕种上图。"
                                    });
                                }

                            }

                            // This check is independent of the 0.9 ratio. The overlap is split
                            // into single parts, and the first part larger than 400 adds one
                            // LHGD002 and stops, so a patch gets at most one LHGD002. Example:
                            // parts of 300 and 500 give one finding, while two parts of 300 give
                            // none even though they total 600.
                            CommonHelper.IsMuiltPart(resultGeo, out List<IGeometry> polygonParts);
                            foreach (var item in polygonParts)
                            {
                                IArea hasArea = item as IArea;
                                if (hasArea.Area > 400)
                                {
                                    ruleEntities.Add(new RuleEntity
                                    {
                                        CheckObject = "DTBDLTBGX层",
                                        ErrorId = bsm,
                                        BGFWBSM = bsm,
                                        ErrorTip = "实地为荒草地图斑与存量耕地重叠大于400平，重叠部分核实是否应按耕地未耕种上图。",
                                        ErrorType = "二类错误",
                                        RuleCode = "LHGD002",
                                        RuleName = "荒草地上图检查",
                                        RuleContent = "实地为荒草地图斑与存量耕地重叠大于400平，重叠部分核实是否应按耕地未耕种上图。"
                                    });
                                    break;
                                }

                            }
                        }
                    }
                    else if (dlbm.StartsWith("01") && zzsxdm.Equals("WG", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Second branch: DLBM starting with '01' and ZZSXDM 'WG' in any letter
                        // case. A ratio under 0.1 means the patch lies almost wholly outside the
                        // remaining LNGDFW area. When operatorGeo is null, resultArea is 0, so any
                        // patch of positive area gets LHGD003. Example: 80 of 1,000 inside gives
                        // 0.08 and is reported; 100 inside gives exactly 0.1 and is not.
                        if (resultArea / queryOldArea < 0.1)
                        {
                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                ErrorTip = "实地为荒草地图斑与存量耕地不重叠比例大于90%，整图斑应按荒草地上图。",
                                ErrorType = "一类错误",
                                RuleCode = "LHGD003",
                                RuleName = "耕地未耕种上图检查",
                                RuleContent = "实地为荒草地图斑与存量耕地不重叠比例大于90%，整图斑应按荒草地上图。"
                            });
                        }
                        if (operatorGeo != null)
                        {
                            // DifferenceWithSingle returns the single parts of the patch outside
                            // operatorGeo. The first part larger than 400 adds one LHGD004. This
                            // step is skipped when no LNGDFW area remains at all.
                            foreach (var item in CommonHelper.DifferenceWithSingle(geometry, operatorGeo))
                            {
                                IArea temparea = item as IArea;
                                if (temparea.Area > 400)
                                {
                                    ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                        ErrorTip = "实地为荒草地图斑与存量耕地不重叠面积大于400平，核实不重叠部分是否应按荒草地上图。",
                                        ErrorType = "二类错误",
                                        RuleCode = "LHGD004",
                                        RuleName = "耕地未耕种上图检查",
                                        RuleContent = "实地为荒草地图斑与存量耕地不重叠面积大于400平，核实不重叠部分是否应按荒草地上图。"
                                    });
                                    break;
                                }

                            }
                        }

                        // Patches with GDLX 'PD' are also tested against level-5 slope. The
                        // reprojection here moves geometry into the SJXF_PDT reference, so it is
                        // no longer in the JC_DLTB frame after this point.
                        if (gdlx.Equals("PD", StringComparison.CurrentCultureIgnoreCase))
                        {
                            geometry.Project(((IGeoDataset)DLDC).SpatialReference);
                            pSpatialFilter.Geometry = geometry;
                            pSpatialFilter.WhereClause = "PDJB='5'";
                            cursor = DLDC.Search(pSpatialFilter, true);
                            while ((feature = cursor.NextFeature()) != null)
                            {
                                IGeometry geo = CommonHelper.InterSect(feature.ShapeCopy, geometry);
                                if (geo == null || geo.IsEmpty)
                                {
                                    continue;
                                }


                                CommonHelper.IsMuiltPart(geo, out List<IGeometry> listgeos);
                                foreach (var item in listgeos)
                                {
                                    if (item == null || item.IsEmpty)
                                    {
                                        continue;
                                    }
                                    IArea temparea = item as IArea;
                                    // break only leaves the loop over parts; the cursor loop
                                    // continues. A patch can therefore get one LHGD006 for each
                                    // level-5 feature that has a part larger than 100.
                                    if (temparea.Area > 100)
                                    {
                                        ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                                ErrorTip = "核实坡耕地图斑5级部分是否应按耕地未耕种上图。",
                                                ErrorType = "二类错误",
                                                RuleCode = "LHGD006",
                                                RuleName = "荒草地上图检查",
                                                RuleContent = "核实坡耕地图斑5级部分是否应按耕地未耕种上图。"
                                            });
                                        Marshal.ReleaseComObject(item);
                                        break;
                                    }

                                }
                                Marshal.ReleaseComObject(geo);
                            }
                        }
                    }
                    #endregion
                    // feature is non-null here only when a search loop ended with break. Releasing
                    // and nulling it, and likewise the geometry, keeps the finally block from
                    // releasing them a second time.
                    if (feature != null)
                    {
                        Marshal.ReleaseComObject(feature);
                        feature = null;
                    }
                    if (geometry != null)
                    {
                        Marshal.ReleaseComObject(geometry);
                        geometry = null;
                    }

                }
            }
            catch (Exception err)
            {
                // A failure anywhere, including a missing layer or a null spatial reference,
                // yields one finding under code LHGD001 with the task id as ErrorId. Findings for
                // patches processed earlier are kept.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    ErrorTip = $"LHGD质检规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LHGD001",
                    RuleName = "荒草地上图检查",
                    RuleContent = "实地为荒草地图斑与存量耕地重叠比例大于90%，整图斑应按耕地未耕种上图。"
                };
                ruleEntities.Add(ruleEntity);
            }
            finally
            {
                // geometry is non-null here only if an exception struck in the middle of a row.
                // cursor refers to whichever search was opened last.
                if (geometry != null)
                {
                    Marshal.ReleaseComObject(geometry);
                }
                if (cursor != null)
                {
                    Marshal.ReleaseComObject(cursor);
                }
            }
            return ruleEntities;
        }
        /// <summary>
        /// 根据荒草图层，质检规则检查
        /// </summary>
        public List<RuleEntity> LHGXGD()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            IFeatureCursor cursor = null;
            IFeature feature = null;
            IGeometry geometry = null;
            IFeatureClass DLTB = null;//基础_地类图斑
            //DTBDLTBGX层待查询的图层

            try
            {
                //参考图层
                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    // JC_DLTB is required before the patch query runs, so a missing layer fails
                    // the rule even for a task with no patches.
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                //查询DTBDLTBGX层符合图层
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, $"select t.bsm,t.dlbm,t.egeometry,t.ddtcbz,t.zzsxdm from dtbdltbgx t WHERE t.TBBSM='{EscapeSql(TBBSM)}'", "");
                // The query returns every patch of the task. The DDTCBZ filter below reduces them
                // to codes 1306, 1307 and 1308.
                if (table == null || table.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                DLTB = DicFeatureClass["JC_DLTB"];

                // JC_DLTB's spatial reference is the working frame for every patch; a null
                // reference fails the whole rule through the catch.
                var queryspatialRef = ((IGeoDataset)DLTB).SpatialReference;
                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };
                if (queryspatialRef == null)
                {
                    throw new Exception("基础_地类图斑参考数据坐标参考为空，质检失败！");
                }
                //开始遍历图层
                foreach (DataRow dr in table.Rows)
                {
                    var bsm = dr["bsm"] == null ? "" : dr["bsm"].ToString().Trim();
                    var dlbm = dr["dlbm"] == null ? "" : dr["dlbm"].ToString().Trim();

                    var ddtcbz = dr["ddtcbz"] == DBNull.Value ? "" : dr["ddtcbz"].ToString().Trim();

                    // lhFiedsValues is a string array, so Contains here is an exact element match:
                    // '1306' passes, while '130' or '13060' does not.
                    var lhFiedsValues = "1306,1307,1308".Split(',');

                    if (!lhFiedsValues.Contains(ddtcbz))
                    {
                        continue;
                    }
                    // The patch JSON is read as a polygon with the JC_DLTB layer's own factory
                    // code and then projected. The filter geometry and the later intersections
                    // therefore share that reference.
                    geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(dr["egeometry"]?.ToString(), esriGeometryType.esriGeometryPolygon, ((IGeoDataset)DLTB).SpatialReference.FactoryCode, false);
                    geometry.Project(queryspatialRef);
                    pSpatialFilter.Geometry = geometry;
                    #region 1-3检查荒草规则检查

                    // LHGD001: codes 1306 and 1307 require DLBM '8801'. This check does not end
                    // the row, so the spatial checks below can add more findings for the same BSM;
                    // the final de-duplication then discards them.
                    if ((ddtcbz.Equals("1306") || ddtcbz.Equals("1307")) && !dlbm.Equals("8801"))
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "当单独图层代码为1306、1307时，地类编码必须为8801。",
                            ErrorType = "一类错误",
                            RuleCode = "LHGD001",
                            RuleName = "标记荒草特征图斑单独图层代码与地类编码逻辑一致性检查",
                            RuleContent = "当单独图层代码为1306、1307时，地类编码必须为8801。否则，认定为错误图斑。"
                        });
                    }
                    if (ddtcbz.Equals("1306"))
                    {
                        // For 1306, the base-layer features whose DLBM is in DLParams.jsyd_dlbms
                        // or equals '1202' are gathered into a geometry bag and merged with
                        // ConstructUnion. More than 200 of that union inside the patch gives
                        // LHGD002.
                        pSpatialFilter.WhereClause = $"DLBM IN ({DLParams.jsyd_dlbms}) OR DLBM = '1202'";
                        cursor = DLTB.Search(pSpatialFilter, true);
                        IGeometryCollection pGeometryColl = new GeometryBagClass();
                        ITopologicalOperator ptopOperator = new PolygonClass();
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            feature.ShapeCopy.Project(queryspatialRef);
                            pGeometryColl.AddGeometry(feature.ShapeCopy, Type.Missing, Type.Missing);

                        }
                        ptopOperator.ConstructUnion(pGeometryColl as IEnumGeometry);
                        IGeometry resultCheckGeo = ptopOperator as IGeometry;
                        resultCheckGeo.SpatialReference = queryspatialRef;
                        //检查是否存在接触
                        IGeometry resultGeo = CommonHelper.InterSect(resultCheckGeo, geometry);
                        IArea resultArea = resultGeo as IArea;
                        // Example: a 1306 patch that overlaps such base features by 250 is
                        // reported, while an overlap of exactly 200 is not. The null and empty
                        // checks come first, so the area is read only for a real result.
                        if (resultGeo != null && !resultGeo.IsEmpty && resultArea.Area > 200)
                        {

                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                ErrorTip = "单独图层代码为1306时，相应范围内基础库地类必须不为建设用地或设施农用地。",
                                ErrorType = "一类错误",
                                RuleCode = "LHGD002",
                                RuleName = "标记荒草特征图斑单独图层代码与基础库逻辑一致性检查",
                                RuleContent = "当单独图层代码为1306时，相应范围内的基础库地类必须不为建设用地或设施农用地。若存在为建设用地或设施农用地的部分，大于200平的情况，认定为错误图斑"

                            });
                        }
                    }
                    if (ddtcbz.Equals("1307"))
                    {
                        // For 1307 the filter is inverted: it selects base features whose DLBM is
                        // neither in DLParams.jsyd_dlbms nor '1202'. The threshold rises to more
                        // than 400 inside the patch, for LHGD003.
                        pSpatialFilter.WhereClause = $"DLBM NOT IN ({DLParams.jsyd_dlbms}) AND DLBM <> '1202'";
                        cursor = DLTB.Search(pSpatialFilter, true);
                        IGeometryCollection pGeometryColl = new GeometryBagClass();
                        ITopologicalOperator ptopOperator = new PolygonClass();
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            feature.ShapeCopy.Project(queryspatialRef);
                            pGeometryColl.AddGeometry(feature.ShapeCopy, Type.Missing, Type.Missing);

                        }
                        ptopOperator.ConstructUnion(pGeometryColl as IEnumGeometry);
                        IGeometry resultCheckGeo = ptopOperator as IGeometry;
                        resultCheckGeo.SpatialReference = queryspatialRef;
                        //检查是否存在接触
                        IGeometry resultGeo = CommonHelper.InterSect(resultCheckGeo, geometry);
                        IArea resultArea = resultGeo as IArea;
                        if (resultGeo != null && !resultGeo.IsEmpty && resultArea.Area > 400)
                        {

                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                ErrorTip = "单独图层代码为1307时，相应范围内基础库地类必须为建设用地或设施农用地。",
                                ErrorType = "一类错误",
                                RuleCode = "LHGD003",
                                RuleName = "标记荒草特征图斑单独图层代码与基础库逻辑一致性检查",
                                RuleContent = "当单独图层代码为1307时，相应范围内的基础库地类必须为建设用地或设施农用地。若存在不为建设用地或设施农用地的部分，大于400平的情况，认定为错误图斑。"

                            });
                        }
                    }
                    // LHGD004: code 1308 allows only DLBM '8801' or a DLBM starting with '01'.
                    if (ddtcbz.Equals("1308") && !dlbm.Equals("8801") && !dlbm.StartsWith("01"))
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "当单独图层代码为1308时，地类编码必须为8801或耕地。",
                            ErrorType = "一类错误",
                            RuleCode = "LHGD004",
                            RuleName = "标记荒草特征图斑单独图层代码与地类编码逻辑一致性检查",
                            RuleContent = "当单独图层代码为1308时，变更后地类编码必须为8801或01类。否则，认定为错误图斑。"
                        });
                    }
                    // LHGD005: a 1308 patch with DLBM 0101, 0102 or 0103 must carry ZZSXDM 'WG' in
                    // any letter case. A NULL ZZSXDM reads as an empty string and is reported.
                    if (ddtcbz.Equals("1308") && (dlbm.Equals("0101") || dlbm.Equals("0102") || dlbm.Equals("0103")) && !dr["zzsxdm"].ToString().Equals("WG", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = bsm,
                            BGFWBSM = bsm,
                            ErrorTip = "当单独图层代码为1308，地类编码为01类时，种植属性代码必须为WG。",
                            ErrorType = "一类错误",
                            RuleCode = "LHGD005",
                            RuleName = "标记翻土特征图斑单独图层代码与耕地地类逻辑一致性检查",
                            RuleContent = "当单独图层代码为1308时，变更后地类编码必须为0101、0102、0103时，种植属性代码必须为WG。否则，认定为错误图斑。"
                        });
                    }


                    // Per-row cleanup. feature is normally null after a search loop, and geometry
                    // is released and nulled so the next row starts with nothing held.
                    if (feature != null)
                    {
                        Marshal.ReleaseComObject(feature);
                        feature = null;
                    }
                    if (geometry != null)
                    {
                        Marshal.ReleaseComObject(geometry);
                        geometry = null;
                    }
                    #endregion

                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = $"LHGD规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LHGD001",
                    RuleName = "标记荒草特征图斑单独图层代码与地类编码逻辑一致性检查",
                    RuleContent = "当单独图层代码为1306、1307时，地类编码必须为8801。否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }

            // Keeps only the first finding for each ErrorId, so each patch ends with at most one
            // finding: the one added first. Example: a 1306 patch with DLBM '0101' and 250 of
            // overlap gets LHGD001 and LHGD002, and only LHGD001 is returned.
            return ruleEntities.Where((x, i) => ruleEntities.FindIndex(s => s.ErrorId == x.ErrorId) == i).ToList();
        }
        /// <summary>
        /// 历年耕地荒草质检
        /// </summary>
        public List<RuleEntity> LHGXGCGD()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            IFeatureCursor cursor = null;
            IFeature feature = null;
            IGeometry geometry = null;
            IFeatureClass _LNGDFW = null;//历年耕地范围
            IFeatureClass _SJXF_PDT = null;//省局下发坡度图

            try
            {
                //判断参考图层

                if (!DicFeatureClass.ContainsKey("LNGDFW") || DicFeatureClass["LNGDFW"] == null)
                {
                    // LNGDFW and SJXF_PDT must both exist before the patch query runs; either one
                    // missing produces the LHGD101-coded failure finding.
                    throw new Exception("未找到“基础_历年耕地”参考图层！");
                }
                if (!DicFeatureClass.ContainsKey("SJXF_PDT") || DicFeatureClass["SJXF_PDT"] == null)
                {
                    throw new Exception("未找到“基础_省级下发坡度图”参考图层！");
                }

                //DTBDLTBGXGC层中待查询的图层
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, $"select t.bsm,t.dlbm,t1.egeometry,t.ddtcbz,t.zzsxdm,t1.bghdlbm from dtbdltbgx t left join DTBDLTBGXGC  t1 on t.BSM=t1.BGHTBBSM WHERE t.TBBSM='{EscapeSql(TBBSM)}'", "");
                // The query built above left-joins each task patch to its DTBDLTBGXGC process
                // rows, taking geometry and BGHDLBM from the process row. A patch with several
                // process rows is checked once per row, and the findings are cut back to one per
                // BSM at the end.
                if (table == null || table.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                _LNGDFW = DicFeatureClass["LNGDFW"];
                _SJXF_PDT = DicFeatureClass["SJXF_PDT"];
                // LNGDFW's spatial reference is the working frame, and each process piece is built
                // with that layer's factory code.
                var queryspatialRef = ((IGeoDataset)_LNGDFW).SpatialReference;
                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };

                if (queryspatialRef == null)
                {
                    throw new Exception("历年耕地参考数据坐标参考为空，质检失败！");
                }
                //开始遍历图层
                foreach (DataRow dr in table.Rows)
                {
                    var bsm = dr["bsm"] == null ? "" : dr["bsm"].ToString().Trim();
                    var dlbm = dr["dlbm"] == null ? "" : dr["dlbm"].ToString().Trim();

                    var ddtcbz = dr["ddtcbz"] == DBNull.Value ? "" : dr["ddtcbz"].ToString().Trim();
                    // BGHDLBM from a missing process row is DBNull, whose ToString is empty. Such
                    // a row fails the next test and is skipped.
                    var bghdlbm = dr["bghdlbm"]?.ToString() == null ? "" : dr["bghdlbm"]?.ToString().Trim();
                    var zzsxdw = dr["zzsxdm"] == DBNull.Value ? "" : dr["zzsxdm"].ToString().Trim();



                    // Only process rows whose after-code is '0404' or starts with '01' are
                    // checked.
                    if (!bghdlbm.Equals("0404") && !bghdlbm.StartsWith("01"))
                    {
                        continue;
                    }
                    // geoMian is the denominator of both ratio tests below. It is measured before
                    // projection, in the reference created from LNGDFW's factory code.
                    geometry = GeometryConvertHelper.ConverJsonToIGeoemtryWithoutSimple(dr["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ((IGeoDataset)_LNGDFW).SpatialReference.FactoryCode, false);
                    IArea geoBeginArea = geometry as IArea;
                    double geoMian = geoBeginArea.Area;
                    geometry.Project(queryspatialRef);
                    pSpatialFilter.Geometry = geometry;

                    #region 检查逻辑一致性

                    //查询相交的历年耕地范围
                    pSpatialFilter.WhereClause = null;
                    // geojsonOflnan becomes the union of all LNGDFW features intersecting the
                    // piece, or stays null when none does.
                    cursor = _LNGDFW.Search(pSpatialFilter, true);
                    ITopologicalOperator operatorunion = null;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        if (operatorunion == null)
                        {
                            operatorunion = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            operatorunion = operatorunion.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    var geojsonOflnan = operatorunion as IGeometry;

                    // gxgdnotinJsonOflnan starts as an empty polygon. Together with the level-5
                    // slope union, it forms the mask that is subtracted from the LNGDFW union.
                    IPolygon gxgdnotinJsonOflnan = new PolygonClass();
                    gxgdnotinJsonOflnan.SetEmpty();

                    // From here on, geometry is in the SJXF_PDT reference, and the later
                    // intersection and difference use it in that frame.
                    geometry.Project(((IGeoDataset)_SJXF_PDT).SpatialReference);
                    pSpatialFilter.Geometry = geometry;
                    pSpatialFilter.WhereClause = "PDJB='5'";
                    cursor = _SJXF_PDT.Search(pSpatialFilter, true);
                    operatorunion = null;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        if (operatorunion == null)
                        {
                            operatorunion = feature.ShapeCopy as ITopologicalOperator;
                        }
                        else
                        {
                            operatorunion = operatorunion.Union(feature.ShapeCopy) as ITopologicalOperator;
                        }
                    }
                    var geojsonofpdOflnan = operatorunion as IGeometry;

                    // geojsonOflnanAndpdOflnan combines gxgdnotinJsonOflnan with the slope union.
                    // It is their union when both are non-empty, whichever one is non-empty
                    // otherwise, and null when neither has area.
                    IGeometry geojsonOflnanAndpdOflnan = null;
                    if (!gxgdnotinJsonOflnan.IsEmpty && geojsonofpdOflnan != null && !geojsonofpdOflnan.IsEmpty)
                    {

                        if (gxgdnotinJsonOflnan.SpatialReference == null)
                        {
                            gxgdnotinJsonOflnan.SpatialReference = queryspatialRef;
                        }
                        if (geojsonofpdOflnan.SpatialReference == null)
                        {
                            geojsonofpdOflnan.SpatialReference = queryspatialRef;
                        }
                        geojsonOflnanAndpdOflnan = CommonHelper.Union(gxgdnotinJsonOflnan, geojsonofpdOflnan);
                    }
                    if (gxgdnotinJsonOflnan.IsEmpty && geojsonofpdOflnan != null && !geojsonofpdOflnan.IsEmpty)
                    {
                        if (geojsonofpdOflnan.SpatialReference == null)
                        {
                            geojsonofpdOflnan.SpatialReference = queryspatialRef;
                        }
                        geojsonOflnanAndpdOflnan = geojsonofpdOflnan;
                    }
                    if (gxgdnotinJsonOflnan != null && !gxgdnotinJsonOflnan.IsEmpty && geojsonofpdOflnan == null)
                    {
                        if (gxgdnotinJsonOflnan.SpatialReference == null)
                        {
                            gxgdnotinJsonOflnan.SpatialReference = queryspatialRef;
                        }
                        geojsonOflnanAndpdOflnan = gxgdnotinJsonOflnan;
                    }

                    //上图数据减去表达图斑范围
                    IGeometry geojsonOfnotSynchronousLnan = null;
                    // geojsonOfnotSynchronousLnan is the LNGDFW union minus that mask, or the
                    // whole LNGDFW union when there is no mask. It stays null when no LNGDFW
                    // feature touched the piece.
                    if (geojsonOflnan != null && !geojsonOflnan.IsEmpty)
                    {
                        if (geojsonOflnan.SpatialReference == null)
                        {
                            geojsonOflnan.SpatialReference = queryspatialRef;
                        }
                        ITopologicalOperator geometryJsonSymmetricDifference = geojsonOflnan as ITopologicalOperator;
                        if (geojsonOflnanAndpdOflnan != null && !geojsonOflnanAndpdOflnan.IsEmpty)
                        {
                            geojsonOfnotSynchronousLnan = geometryJsonSymmetricDifference.Difference(geojsonOflnanAndpdOflnan);
                        }
                        else
                        {
                            geojsonOfnotSynchronousLnan = geojsonOflnan;
                        }
                        if (geojsonOfnotSynchronousLnan.SpatialReference == null)
                        {
                            geojsonOfnotSynchronousLnan.SpatialReference = queryspatialRef;
                        }
                    }



                    // LHGD101 applies to pieces with after-code '0404' that are larger than 200
                    // and overlap what remains of the LNGDFW union.
                    if (bghdlbm.Equals("0404") && geoMian > 200 && geojsonOfnotSynchronousLnan != null && !geojsonOfnotSynchronousLnan.IsEmpty)
                    {

                        string wgErrorGeoJson = string.Empty;
                        bool flag001WG = false;

                        // The overlap is split into parts. The first part larger than 200 sets
                        // flag001WG, and its JSON is kept as the finding's geometry.
                        var tempResult = CommonHelper.InterSect(geometry, geojsonOfnotSynchronousLnan);
                        var tempResultArea = (tempResult as IArea).Area;
                        CommonHelper.IsMuiltPart(tempResult, out List<IGeometry> iGeometries);
                        foreach (var item in iGeometries)
                        {
                            IArea tempArea = item as IArea;
                            if (tempArea.Area > 200)
                            {
                                flag001WG = true;
                                wgErrorGeoJson = GeometryConvertHelper.GeometryToJsonString(item);
                                break;
                            }
                        }

                        // Example: a piece of 1,000 with 920 inside gives 0.92 > 0.9 and is
                        // reported. With 150 inside as a single part it is not. With parts of 150
                        // and 210 it is reported through the flag, even though the ratio is only
                        // 0.36. When only the ratio fires, Geometry stays empty.
                        if (tempResultArea / geoMian > 0.9 || flag001WG)
                        {

                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGXGC层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                ErrorTip = "实地为荒草地状态，与撂荒耕地参考图层重叠比例大于90%或面积大于200平，核实是否应标注历年耕地内荒草地参考图层。",
                                ErrorType = "二类错误",
                                RuleCode = "LHGD101",
                                RuleName = "荒草地状态图斑检查",
                                RuleContent = "实地为荒草地状态，与撂荒耕地参考图层重叠比例大于90%或面积大于200平，核实是否应标注历年耕地内荒草地参考图层。",
                                Geometry = wgErrorGeoJson,
                                GeometryType = 3
                            });
                        }
                    }
                    // LHGD102 covers pieces larger than 200 with an after-code starting with '01'
                    // and ZZSXDM 'WG'. It looks at the part of the piece left after
                    // CommonHelper.Difference removes the remaining LNGDFW area.
                    if (bghdlbm.StartsWith("01") && zzsxdw.Equals("WG", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (geoMian > 200)
                        {
                            string wgErrorGeoJson = string.Empty;
                            bool flag002WG = false;

                            double differerntArea = 0;
                            if (geojsonOfnotSynchronousLnan != null && !geojsonOfnotSynchronousLnan.IsEmpty)
                            {
                                var differerntResult = CommonHelper.Difference(geometry, geojsonOfnotSynchronousLnan);
                                differerntArea = (differerntResult as IArea).Area;
                                CommonHelper.IsMuiltPart(differerntResult, out List<IGeometry> differerntiGeometries);
                                foreach (var item in differerntiGeometries)
                                {
                                    IArea tempArea = item as IArea;
                                    if (tempArea.Area > 200)
                                    {
                                        flag002WG = true;
                                        wgErrorGeoJson = GeometryConvertHelper.GeometryToJsonString(item);
                                        break;
                                    }
                                }
                            }
                            // A piece is reported when the outside share exceeds 0.9, when a
                            // single outside part exceeds 200, or when no LNGDFW area touched the
                            // piece at all. Example: 950 outside out of 1,000 gives 0.95. With no
                            // LNGDFW overlap, differerntArea stays 0, but the null test still
                            // reports the piece with an empty Geometry.
                            if (differerntArea / geoMian > 0.9 || flag002WG || geojsonOfnotSynchronousLnan == null)
                            {
                                ruleEntities.Add(new RuleEntity
                                {
                                    CheckObject = "DTBDLTBGXGC层",
                                    ErrorId = bsm,
                                    BGFWBSM = bsm,
                                    ErrorTip = "实地为荒草地状态或翻土状态，与撂荒耕地参考图层不重叠比例大于90%或面积大于200平。",
                                    ErrorType = "一类错误",
                                    RuleCode = "LHGD102",
                                    RuleName = "历年耕地范围内荒草地状态图斑检查",
                                    RuleContent = "实地为荒草地状态或翻土状态，与撂荒耕地参考图层不重叠比例大于90%或面积大于200平。",
                                    Geometry = wgErrorGeoJson,
                                    GeometryType = 3
                                });
                            }
                        }

                    }

                    #endregion
                    // Per-row cleanup, so the next process row starts with no feature or geometry
                    // held.
                    if (feature != null)
                    {
                        Marshal.ReleaseComObject(feature);
                        feature = null;
                    }
                    if (geometry != null)
                    {
                        Marshal.ReleaseComObject(geometry);
                        geometry = null;
                    }
                }
            }
            catch (Exception err)
            {
                // A failure, such as a missing layer or a null spatial reference, yields one
                // finding under LHGD101 with the task id, ahead of the de-duplication.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGXGC层",
                    ErrorId = TBBSM,
                    ErrorTip = $"LHGD规则执行失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "LHGD101",
                    RuleName = "荒草地状态图斑检查",
                    RuleContent = "实地为荒草地状态，与撂荒耕地参考图层重叠比例大于90%或面积大于200平，核实是否应标注历年耕地内荒草地参考图层。"
                };
                ruleEntities.Add(ruleEntity);
            }

            // As in LHGXGD, only the first finding per ErrorId survives. This also collapses the
            // repeated findings of patches that have several process rows.
            return ruleEntities.Where((x, i) => ruleEntities.FindIndex(s => s.ErrorId == x.ErrorId) == i).ToList();
        }
       
        /// <summary>
        /// 耕地恢复属性检查
        /// </summary>
        public List<RuleEntity> HFSX()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            IGeometry geometry = null;
            IFeatureCursor cursor = null;
            try
            {
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, $"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}'", "");
                // The task's patches are read before the GDHFSX layer is required, so a task with
                // no patches returns the empty list without needing the layer.
                if (table == null || table.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                //判断参考图层
                if (!DicFeatureClass.ContainsKey("GDHFSX") || DicFeatureClass["GDHFSX"] == null)
                {
                    throw new Exception("未检测到“耕地恢复属性”图层");
                }
                IFeatureClass GDHFSXFeatureclass = DicFeatureClass["GDHFSX"];
                var queryspatialRef = ((IGeoDataset)GDHFSXFeatureclass).SpatialReference;
                if (queryspatialRef == null)
                {
                    throw new Exception("耕地恢复属性参考图层层坐标参考为空，质检失败！");
                }

                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };
                // zzsxdmindex locates the ZZSXDM field of GDHFSX; each intersecting feature's
                // value is read through it below.
                int zzsxdmindex = GDHFSXFeatureclass.FindField("ZZSXDM");

                //规范总纲附录46-查询条件与图层对应关系index7-8-9-12
                var dlbmindex7 = new List<string>
                {
                    "0201",
                    "0202",
                    "0203",
                    "0204",
                    "0301",
                    "0302",
                    "0305",
                    "0307",
                    "0404A",
                    "1104",
                    "1104A",
                    "0404"
                };


                // Only patches whose DLBM exactly matches an entry of dlbmindex7 are checked.
                foreach (DataRow dr in table.Rows)
                {
                    string bsm = dr["BSM"].ToString();
                    string dlbm = dr["DLBM"].ToString();
                    string zzsxdm = dr["ZZSXDM"].ToString();
                    if (!dlbmindex7.Contains(dlbm))
                    {
                        continue;
                    }
                    // The patch is built with factory code 4490 and projected into the GDHFSX
                    // reference. targetarea is the denominator of every coverage ratio below.
                    geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(dr["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                    geometry.Project(queryspatialRef);
                    IArea targetarea = geometry as IArea;

                    IGeometryCollection pGeometryColl = new GeometryBagClass();
                    ITopologicalOperator ptopOperator = new PolygonClass();



                    pSpatialFilter.Geometry = geometry;
                    cursor = GDHFSXFeatureclass.Search(pSpatialFilter, true);
                    IFeature feature = null;


                    // Features from the search are rechecked with CommonHelper.IsInterSect before
                    // being added to the bag, and the bag is then merged with ConstructUnion into
                    // one shape.
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        if (!CommonHelper.IsInterSect(geometry, feature.ShapeCopy))
                        {
                            continue;
                        }
                        var zzsxdmpd = feature.get_Value(zzsxdmindex) + "";
                        pGeometryColl.AddGeometry(feature.ShapeCopy, Type.Missing, Type.Missing);
                    }

                    ptopOperator.ConstructUnion(pGeometryColl as IEnumGeometry);
                    IGeometry resultCheckGeo = ptopOperator as IGeometry;
                    // resultGeo is the part of the patch covered by GDHFSX. Its area divided by
                    // the patch area is the coverage ratio that the four tests below compare.
                    IGeometry resultGeo = CommonHelper.InterSect(resultCheckGeo, geometry);
                    IArea resultArea = resultGeo as IArea;




                    // Coverage thresholds by ZZSXDM: JKHF below 0.8 gives HFSX001, JKHF from 0.8
                    // to 0.9 inclusive gives HFSX004, GCHF below 0.4 gives HFSX002, and an empty
                    // value above 0.5 gives HFSX003. Example: with 850 of 1,000 covered, JKHF gets
                    // HFSX004 and GCHF is clean. With 300 covered, JKHF gets HFSX001 and GCHF gets
                    // HFSX002.
                    if (zzsxdm == "JKHF" && resultArea.Area / targetarea.Area < 0.8)
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = bsm,
                            BGFWBSM = dr["BSM"].ToString() ?? "",
                            ErrorTip = "JKHF图斑与参考图层重叠部分不够比例。",
                            ErrorType = "一类错误",
                            RuleCode = "HFSX001",
                            RuleName = "即可恢复图斑上图检查",
                            RuleContent = "JKHF图斑与参考图层重叠部分不够比例。"
                        });
                    }
                    if (zzsxdm == "GCHF" && resultArea.Area / targetarea.Area < 0.4)
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = bsm,
                            BGFWBSM = dr["BSM"].ToString() ?? "",
                            ErrorTip = "GCHF图斑与参考图层重叠部分不够比例。",
                            ErrorType = "一类错误",
                            RuleCode = "HFSX002",
                            RuleName = "工程恢复图斑上图检查",
                            RuleContent = "GCHF图斑与参考图层重叠部分不够比例。"
                        });
                    }
                    // An empty ZZSXDM includes a NULL column, since ToString on DBNull is empty.
                    // Such patches are expected to be marked once coverage passes half.
                    if (zzsxdm == "" && resultArea.Area / targetarea.Area > 0.5)
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = bsm,
                            BGFWBSM = dr["BSM"].ToString() ?? "",
                            ErrorTip = "图斑恢复属性应标注未标注",
                            ErrorType = "二类错误",
                            RuleCode = "HFSX003",
                            RuleName = "未标注恢复属性图斑上图检查",
                            RuleContent = "图斑恢复属性应标注未标注"
                        });
                    }
                    if (zzsxdm == "JKHF" && resultArea.Area / targetarea.Area >= 0.8 && resultArea.Area / targetarea.Area <= 0.9)
                    {
                        ruleEntities.Add(new RuleEntity
                        {
                            CheckObject = "DTBDLTBGX层",
                            ErrorId = bsm,
                            BGFWBSM = dr["BSM"].ToString() ?? "",
                            ErrorTip = "图斑与参考图层重叠部分是否可按JKHF标注，需核实",
                            ErrorType = "二类错误",
                            RuleCode = "HFSX004",
                            RuleName = "即可恢复图斑上图检查",
                            RuleContent = "图斑与参考图层重叠部分是否可按JKHF标注，需核实"
                        });
                    }


                }
            }
            catch (Exception err)
            {
                // Failures are reported under HFSX001, with the task id in both ErrorId and
                // BGFWBSM.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    ErrorId = TBBSM,
                    BGFWBSM = TBBSM,
                    ErrorTip = $"JKHF图斑与参考图层重叠部分不够比例规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "HFSX001",
                    RuleName = "荒草地上图检查",
                    RuleContent = "JKHF图斑与参考图层重叠部分不够比例。"
                };
                ruleEntities.Add(ruleEntity);
            }
            finally
            {
                // Only the last row's geometry and cursor are still referenced when this block
                // runs.
                if (geometry != null)
                {
                    Marshal.ReleaseComObject(geometry);
                }
                if (cursor != null)
                {
                    Marshal.ReleaseComObject(cursor);
                }
            }

            return ruleEntities;
        }
        /// <summary>
        /// 单独图层补充规则与用地边界及作物更新层的规则检查（无用地边界有暂缺）
        /// </summary>
        public List<RuleEntity> DDTC20X()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            IGeometry geometry = null;
            IFeatureCursor cursor = null;
            IFeatureClass dltb = null;
            try
            {
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, $"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}'", "");
                // The task's patches are read first; an empty task returns before any layer is
                // checked.
                if (table == null || table.Rows.Count <= 0)
                {
                    return ruleEntities;
                }

                //判断参考图层
                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    throw new Exception("未找到“基础库地类图斑层”！");
                }
                // Both JC_DLTB and NYZXMTB must exist. All spatial work below uses NYZXMTB, held
                // in dltb, as the management-area reference and as the frame for every patch.
                if (!DicFeatureClass.ContainsKey("NYZXMTB") || DicFeatureClass["NYZXMTB"] == null)
                {
                    throw new Exception("未找到用“地管理信息农转用项目图斑”图层！");
                }


                IFeatureClass queryfeatureClass = DicFeatureClass["JC_DLTB"];

                if (DicFeatureClass.ContainsKey("NYZXMTB")) dltb = DicFeatureClass["NYZXMTB"];

                // A null spatial reference on NYZXMTB fails the whole rule through the outer
                // catch.
                var queryspatialRef = ((IGeoDataset)dltb).SpatialReference;
                if (queryspatialRef == null)
                {
                    throw new Exception("基础库地类信息参考数据坐标参考为空，质检失败！");
                }
                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };

                foreach (DataRow dr in table.Rows)
                {
                    IFeatureCursor qletfcurso = null;
                    IGeometry geometryJsonComparision = null;
                    List<IGeometry> iGeometryListIsnot = null, iGeometriesList = null;
                    // Each row runs in its own try so that its COM objects are released in the
                    // finally even when the row fails. The exception is then rethrown and ends the
                    // loop.
                    try
                    {

                        string bsm = dr["BSM"].ToString();
                        string dlbm = dr["DLBM"].ToString();
                        // A NULL DDTCBZ reads as an empty string, so the sub-rules keyed on '1302'
                        // and '1303' skip such patches.
                        string ddtcbz = dr["DDTCBZ"] == null ? "" : dr["DDTCBZ"].ToString().Trim();
                        // The patch is built with factory code 4490 and projected into the NYZXMTB
                        // reference; all areas for this row are measured there.
                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(dr["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                        geometry.Project(queryspatialRef);
                        IArea queryArea = geometry as IArea;

                        if (dltb != null)
                        {
                            // operatorUnion collects the union of every NYZXMTB feature
                            // intersecting the patch, and stays null when nothing intersects.
                            ITopologicalOperator operatorUnion = null;
                            pSpatialFilter.Geometry = geometry;
                            qletfcurso = dltb.Search(pSpatialFilter, true);
                            IFeature feature = null;
                            while ((feature = qletfcurso.NextFeature()) != null)
                            {
                                if (operatorUnion == null)
                                {
                                    operatorUnion = feature.ShapeCopy as ITopologicalOperator;
                                }
                                else
                                {
                                    operatorUnion = operatorUnion.Union(feature.ShapeCopy) as ITopologicalOperator;
                                }
                            }
                            geometryJsonComparision = operatorUnion as IGeometry;
                            if (geometryJsonComparision != null && geometryJsonComparision.SpatialReference == null)
                            {
                                geometryJsonComparision.SpatialReference = ((IGeoDataset)dltb).SpatialReference;
                                geometryJsonComparision.Project(queryspatialRef);
                            }
                        }
                        else
                        {
                            geometryJsonComparision = new PolygonClass();
                            geometryJsonComparision.SetEmpty();

                        }
                        double returnvalue = -1;
                        // The CommonHelper.InterSect result is the patch inside the
                        // management-area union. Its single parts go into iGeometriesList, which
                        // GFBQ201 tests below.
                        IGeometry geometryComparisonInterSect = CommonHelper.InterSect(geometryJsonComparision, geometry);
                        if (geometryComparisonInterSect != null && !geometryComparisonInterSect.IsEmpty)
                        {

                            geometryComparisonInterSect.Project(((IGeoDataset)dltb).SpatialReference);
                            IArea geojsonComparisonInterSectArea = geometryComparisonInterSect as IArea;
                            returnvalue = geojsonComparisonInterSectArea.Area;
                        }
                        CommonHelper.IsMuiltPart(geometryComparisonInterSect, out iGeometriesList);

                        // A null union means no management area touched the patch. An empty
                        // polygon replaces it, so the difference below is taken against an empty
                        // shape rather than null.
                        if (geometryJsonComparision == null)
                        {
                            geometryJsonComparision = new PolygonClass();
                            geometryJsonComparision.SetEmpty();

                        }

                        // The part of the patch outside the management-area union. Its parts of
                        // 200 or more drive GFBQ202.
                        IGeometry geometryIsnot = CommonHelper.Difference(geometry, geometryJsonComparision);
                        if (geometryIsnot != null && !geometryIsnot.IsEmpty)
                        {
                            geometryIsnot.Project(((IGeoDataset)dltb).SpatialReference);
                        }
                        CommonHelper.IsMuiltPart(geometryIsnot, out iGeometryListIsnot);
                        // This flag is set when any single part outside the management area is 200
                        // or more.
                        var tempisgreaterThanHundred1303 = false;
                        foreach (var item in iGeometryListIsnot)
                        {
                            IArea temparea = item as IArea;
                            if (temparea.Area >= 200)
                            {
                                tempisgreaterThanHundred1303 = true;
                                break;
                            }
                        }
                        // GFBQ202: a '1302' patch with such an outside part is reported unless its
                        // DLBM occurs in the listed text. The test is a substring search on that
                        // '、'-separated string, so each listed code passes. Example: DLBM '0601'
                        // with a 250 outside part is not reported, while a code absent from the
                        // text is reported.
                        if (tempisgreaterThanHundred1303 && ddtcbz == "1302" && !"0101、0102、0103、0204、0307、0401、0403、0404、0404A、0601、1101、1102、1103、1104、1104K、1105、1106、1107、1204、1205、1206、1207、8801、9901".Contains(dlbm))
                        {

                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBDLTBGX层",
                                ErrorId = bsm,
                                BGFWBSM = bsm,
                                ErrorTip = "位于用地管理信息范围外光伏板区下地类未按地表地类上图，需核实",
                                ErrorType = "二类错误",
                                RuleCode = "GFBQ202",
                                RuleName = "位于用地管理信息范围外光伏板区下地类上图检查",
                                RuleContent = "位于用地管理信息范围外光伏板区下地类未按地表地类上图，需核实"

                            });

                        }

                        // TTQ203: a '1303' patch whose DLBM is contained in DLParams.jsyd_dlbms is
                        // reported when DifferenceWithSingle yields a part of 200 or more.
                        // Example: outside parts of 150 and 199 pass, while one part of exactly
                        // 200 is reported.
                        if (ddtcbz == "1303" && DLParams.jsyd_dlbms.Contains(dlbm))
                        {
                            List<IGeometry> outsideParts = CommonHelper.DifferenceWithSingle(geometry, geometryJsonComparision);
                            bool isOutside = false;
                            foreach (var item in outsideParts)
                            {
                                IArea temparea = item as IArea;
                                if (temparea.Area >= 200)
                                {
                                    isOutside = true;
                                    break;
                                }
                            }
                            if (isOutside)
                            {
                                ruleEntities.Add(new RuleEntity
                                {
                                    CheckObject = "DTBDLTBGX层",
                                    ErrorId = bsm,
                                    BGFWBSM = bsm,
                                    ErrorTip = "推土区下按建设用地上图，应位于用地管理信息范围内。",
                                    ErrorType = "一类错误",
                                    RuleCode = "TTQ203",
                                    RuleName = "推土区下用地管理信息上图检查",
                                    RuleContent = "提取单独图层代码为1303的图斑，若地类编码为建设用地的图斑，必须与用地管理信息存在重叠；否则，认定为错误图斑。（所有单个不一致部分均小于200平）",

                                });
                            }

                        }

                        // GFBQ201: a '1302' patch whose DLBM is not '0601' is reported once when a
                        // part inside the management area exceeds 200. The boundary is strict
                        // here, unlike the 200-or-more tests above, so an inside part of exactly
                        // 200 passes.
                        if (ddtcbz == "1302" && !"0601".Equals(dlbm))
                        {
                            foreach (var item in iGeometriesList)
                            {
                                IArea temparea = item as IArea;
                                if (temparea.Area > 200)
                                {
                                    ruleEntities.Add(new RuleEntity
                                    {
                                        CheckObject = "DTBDLTBGX层",
                                        ErrorId = bsm,
                                        BGFWBSM = bsm,
                                        ErrorTip = "位于用地管理信息范围内光伏板区下地类未按工业用地上图，需核实",
                                        ErrorType = "二类错误",
                                        RuleCode = "GFBQ201",
                                        RuleName = "位于用地管理信息范围内光伏板区下地类上图检查",
                                        RuleContent = "位于用地管理信息范围内光伏板区下地类未按工业用地上图，需核实"
                                    });
                                    break;
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // Rethrowing sends the failure to the outer catch. That catch records one
                        // finding coded TTQ203 and stops checking the remaining patches.
                        throw ex;
                    }
                    finally
                    {
                        // Releases the part lists, the union and the cursor created for this row,
                        // whether the row succeeded or failed.
                        if (iGeometryListIsnot != null)
                        {
                            foreach (var item in iGeometryListIsnot)
                            {
                                if (item != null)
                                {
                                    Marshal.ReleaseComObject(item);
                                }
                            }
                        }
                        if (iGeometriesList != null)
                        {
                            foreach (var item in iGeometriesList)
                            {
                                if (item != null)
                                {
                                    Marshal.ReleaseComObject(item);
                                }
                            }
                        }

                        if (geometryJsonComparision != null)
                        {
                            Marshal.ReleaseComObject(geometryJsonComparision);
                        }
                        if (qletfcurso != null)
                        {
                            Marshal.ReleaseComObject(qletfcurso);
                        }

                    }
                }
            }
            catch (Exception err)
            {
                // A failure in any of the three sub-rules is reported under TTQ203, with the task
                // id in ErrorId and BGFWBSM.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX层",
                    BGFWBSM = TBBSM,
                    ErrorId = TBBSM,
                    ErrorTip = $"推土区下按建设用地上图，应位于用地管理信息范围内，需核实规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "TTQ203",
                    RuleName = "推土区下用地管理信息上图检查",
                    RuleContent = "位于用地管理信息范围内推土区下耕地未按原地类上图，需核实"
                };
                ruleEntities.Add(ruleEntity);
            }
            finally
            {
                if (geometry != null)
                {
                    Marshal.ReleaseComObject(geometry);
                }
                if (cursor != null)
                {
                    Marshal.ReleaseComObject(cursor);
                }
            }
            return ruleEntities;
        }
        /// <summary>
        /// 更新过程层检查，DTBLQGC层中图斑“变更后标识码”
        /// </summary>
        public List<RuleEntity> GXGC101()
        {
            IFeatureClass dltyFeatureClass = null;
            IGeometry geometry = null;
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // The JC_XZQ layer is required, and its spatial reference is the working frame for
                // every patch.
                if (!DicFeatureClass.ContainsKey("JC_XZQ") || DicFeatureClass["JC_XZQ"] == null)
                    throw new Exception("未找到基础库行政区图层");
                dltyFeatureClass = DicFeatureClass["JC_XZQ"];
                ISpatialReference queryspatialRef = (dltyFeatureClass as IGeoDataset).SpatialReference;
                if (queryspatialRef == null)
                    throw new Exception("基础库行政区图层坐标参考为空，质检失败！");
                ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                {
                    SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                };

                // Patches with DLBM '9902' or '9903' are excluded. A NULL DLBM also drops out,
                // because NOT IN against NULL is unknown.
                string sql2 = $"select BSM,egeometry from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' and dlbm not in('9902','9903')";
                DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                // An empty task returns null, as the SQL-only rules do.
                if (table == null || table.Rows.Count <= 0) return null;
                foreach (DataRow row in table.Rows)
                {
                    IFeatureCursor cursor = null;
                    string dltbbsm = row["bsm"].ToString();
                    geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                    geometry.Project(queryspatialRef);
                    IGeometryCollection pGeometryColl = new GeometryBagClass();
                    ITopologicalOperator ptopOperator = new PolygonClass();
                    pSpatialFilter.Geometry = geometry;
                    cursor = dltyFeatureClass.Search(pSpatialFilter, true);
                    IFeature feature = null;
                    // Features from the search are rechecked with CommonHelper.IsInterSect and
                    // then merged with ConstructUnion into one JC_XZQ shape.
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        if (!CommonHelper.IsInterSect(geometry, feature.ShapeCopy))
                        {
                            continue;
                        }
                        pGeometryColl.AddGeometry(feature.ShapeCopy, Type.Missing, Type.Missing);
                    }
                    ptopOperator.ConstructUnion(pGeometryColl as IEnumGeometry);
                    IGeometry resultCheckGeo = ptopOperator as IGeometry;
                    // A process row is required only for patches where
                    // CommonHelper.IsContains(union, patch) returns true; other patches get no
                    // finding from this rule.
                    bool flag = CommonHelper.IsContains(resultCheckGeo, geometry);
                    if (flag)
                    {
                        // table is reassigned here, but the foreach took its enumerator from the
                        // first result, so iteration over the patches continues unaffected. The
                        // patch BSM passes through EscapeSql just as TBBSM does.
                        sql2 = $"select BGHTBBSM from DTBDLTBGXGC where BGHTBBSM='{EscapeSql(dltbbsm)}'";
                        table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                        if (table == null || table.Rows.Count <= 0)
                        {
                            ruleEntities.Add(new RuleEntity
                            {
                                CheckObject = "DTBGXGC",
                                ErrorId = dltbbsm,
                                BGFWBSM = dltbbsm,
                                ErrorTip = "更新过程层图斑需与地类图斑层对应",
                                ErrorType = "一类错误",
                                RuleCode = "GXGC101",
                                RuleName = "更新过程层检查",
                                RuleContent = "通过DTBDLTBGX层中图斑“标识码”字段，其均需位于DTBDLTBGXGC表中的“变更后标识码”字段中；否则，认定为错误图斑。"
                            });
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // A failure yields one GXGC101 finding with the task id; the exception message is
                // appended directly to the tip.
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBGXGC",
                    ErrorId = TBBSM,
                    ErrorTip = $"更新过程层图斑需与地类图斑层对应规则检查失败" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "GXGC101",
                    RuleName = "更新过程层检查",
                    RuleContent = "通过DTBDLTBGX层中图斑“标识码”字段，其均需位于DTBDLTBGXGC表中的“变更后标识码”字段中；否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);
            }


            return ruleEntities;
        }
        /// <summary>
        /// 工程恢复图斑变更检查（暂时非3月规则，后期在作为补充检查）
        /// </summary>
        public List<RuleEntity> HFSX006()
        {
            List<RuleEntity> ruleEntities = new List<RuleEntity>();
            try
            {
                // Reports task patches that have a process row where the land-class code stayed
                // the same (BGQDLBM=BGHDLBM) while ZZSXDM changed from 'GCHF' to 'JKHF'. IN with
                // the subquery gives one finding per patch even when several such rows exist.
                string sql2 = $@"select BSM from DTBDLTBGX where TBBSM='{EscapeSql(TBBSM)}' and bsm IN (SELECT bghtbbsm FROM DTBDLTBGXGC WHERE BGQDLBM=BGHDLBM and BGQZZSXDM='GCHF' and BGHZZSXDM='JKHF')";
                var data = CheckHelper.SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                if (data == null || data.Rows.Count <= 0) return null;

                foreach (DataRow row in data.Rows)
                {
                    ruleEntities.Add(new RuleEntity
                    {
                        CheckObject = "DTBGXGC",
                        ErrorId = row["BSM"].ToString() ?? "",
                        ErrorTip = "地类未发生变化的GCHF图斑，不可更改为JKHF图斑",
                        ErrorType = "一类错误",
                        RuleCode = "HFSX006",
                        RuleName = "工程恢复变更为即可恢复图斑上图检查",
                        RuleContent = "地类未发生变化的GCHF图斑，不可更改为JKHF图斑"
                    });
                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBGXGC",
                    ErrorId = TBBSM,
                    ErrorTip = $"地类未发生变化的GCHF图斑，不可更改为JKHF图斑规则检查失败" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "HFSX006",
                    RuleName = "工程恢复变更为即可恢复图斑上图检查",
                    RuleContent = "地类未发生变化的GCHF图斑，不可更改为JKHF图斑"
                };
                ruleEntities.Add(ruleEntity);
            }
            return ruleEntities;
        }
        /// <summary>
        /// 变更范围是否在行政区范围内上图检查
        /// </summary>
        public List<RuleEntity> XZQ001()
        {
            IFeatureClass featureClass = null;
            List<RuleEntity> ruleEntities = null;
            IGeometry geometry = null, resultgeo = null;
            IFeature feature = null;
            IFeatureCursor cursor = null;
            try
            {
                ruleEntities = new List<RuleEntity>();
                //查询
                string sql = $"select tbbsm,egeometry from wyrw where tbbsm='{EscapeSql(TBBSM)}'";
                DataTable date = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql, "");
                // The task outline comes from the wyrw table. When there is no such row, the empty
                // list is returned before JC_XZQ is required.
                if (date == null || date.Rows.Count <= 0)
                {
                    return ruleEntities;
                }
                if (!DicFeatureClass.ContainsKey("JC_XZQ") || DicFeatureClass["JC_XZQ"] == null)
                    throw new Exception("未找到“基础_行政区”参考图层！");
                featureClass = DicFeatureClass["JC_XZQ"];
                // JC_XZQ's spatial reference is the frame for both the task outline and each
                // patch.
                var spatialRefing = (featureClass as IGeoDataset).SpatialReference;
                foreach (DataRow row in date.Rows)
                {
                    {
                        //地类图斑更新层
                        string sql2 = $"select * from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}'";
                        // The task's DTBDLTBGX patches are read inside the loop, once per wyrw
                        // row. With none, the method returns at once with whatever was found so
                        // far.
                        DataTable table = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql2, "");
                        if (table == null || table.Rows.Count <= 0)
                        {
                            return ruleEntities;
                        }
                        // The task outline is built with factory code 4490 and projected into
                        // JC_XZQ's reference.
                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                        geometry.Project(spatialRefing);
                        //查询图斑是否位于基础库行政区范围内
                        ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                        {
                            SubFields = "objectid,shape",
                            Geometry = geometry,
                            SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                        };
                        ITopologicalOperator unionGeo = null;
                        cursor = featureClass.Search(pSpatialFilter, true);
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            if (unionGeo == null)
                            {
                                unionGeo = feature.ShapeCopy as ITopologicalOperator;
                            }
                            else
                            {
                                unionGeo = unionGeo.Union(feature.ShapeCopy) as ITopologicalOperator;
                            }
                        }

                        // A task outline that touches no JC_XZQ feature is skipped without a
                        // finding.
                        if (unionGeo == null)
                            continue;
                        resultgeo = unionGeo as IGeometry;
                        // A non-null but empty union is treated as bad reference data and fails
                        // the rule through the catch.
                        if (resultgeo == null || resultgeo.IsEmpty)
                            throw new Exception("“基础_行政区”图层数据为空！");
                        if (resultgeo.SpatialReference == null)
                            resultgeo.SpatialReference = spatialRefing;

                        // Patches are checked only when CommonHelper.IsContains reports the whole
                        // task outline inside the union of the JC_XZQ features it touches.
                        if (!CommonHelper.IsContains(resultgeo, geometry))
                            continue;

                        // Each patch gets its own union of the JC_XZQ features it touches. Either
                        // no touching feature, or a union that does not contain the patch, gives
                        // an XZQ001 finding. Example: a patch lying half outside every region
                        // touches one feature, is not contained, and is reported.
                        foreach (DataRow row2 in table.Rows)
                        {
                            var changgeo = GeometryConvertHelper.ConverJsonToIGeoemtry(row2["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                            changgeo.Project(spatialRefing);
                            //查询图斑是否位于基础库行政区范围内
                            pSpatialFilter = new SpatialFilterClass()
                            {
                                SubFields = "objectid,shape",
                                Geometry = changgeo,
                                SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                            };
                            unionGeo = null;
                            cursor = featureClass.Search(pSpatialFilter, true);
                            while ((feature = cursor.NextFeature()) != null)
                            {
                                if (unionGeo == null)
                                {
                                    unionGeo = feature.ShapeCopy as ITopologicalOperator;
                                }
                                else
                                {
                                    unionGeo = unionGeo.Union(feature.ShapeCopy) as ITopologicalOperator;
                                }
                            }
                            //未找到相交情况
                            resultgeo = unionGeo as IGeometry;
                            // No JC_XZQ feature touches this patch at all, so it is reported
                            // without the containment test.
                            if (resultgeo == null || resultgeo.IsEmpty)
                            {
                                Marshal.ReleaseComObject(changgeo);
                                ruleEntities.Add(new RuleEntity
                                {
                                    CheckObject = "DTBDLTBGX",
                                    ErrorId = row2["BSM"].ToString() ?? "",
                                    ErrorTip = "任务图斑完全位于基础库行政区范围内，但变更范围不在基础库行政区范围内。",
                                    ErrorType = "一类错误",
                                    RuleCode = "XZQ001",
                                    RuleName = "变更范围是否在行政区范围内上图检查",
                                    RuleContent = "若任务图斑完全位于相应基础库行政区范围内，其相应的变更范围如果未完全在行政区范围内，判定为错误图斑。"
                                });
                                continue;
                            }
                            //判断变更图斑包含于参考图斑里
                            if (CommonHelper.IsContains(resultgeo, changgeo))
                            {
                                Marshal.ReleaseComObject(changgeo);
                                continue;
                            }
                            else
                            {
                                Marshal.ReleaseComObject(changgeo);
                                ruleEntities.Add(new RuleEntity
                                {
                                    CheckObject = "DTBDLTBGX",
                                    ErrorId = row2["BSM"].ToString() ?? "",
                                    BGFWBSM = row2["BSM"].ToString() ?? "",
                                    ErrorTip = "任务图斑完全位于基础库行政区范围内，但变更范围不在基础库行政区范围内。",
                                    ErrorType = "一类错误",
                                    RuleCode = "XZQ001",
                                    RuleName = "变更范围是否在行政区范围内上图检查",
                                    RuleContent = "若任务图斑完全位于相应基础库行政区范围内，其相应的变更范围如果未完全在行政区范围内，判定为错误图斑。"
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {

                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    BGFWBSM = TBBSM,
                    ErrorTip = $"XZQ001规则检查失败：" + err.Message,
                    ErrorType = "一类错误",
                    RuleCode = "XZQ001",
                    RuleName = "变更范围是否在行政区范围内上图检查",
                    RuleContent = "若任务图斑完全位于相应基础库行政区范围内，其相应的变更范围如果未完全在行政区范围内，判定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);

            }
            finally
            {
                // Releases the feature, union, task outline and cursor still referenced after the
                // loop or after a failure.
                if (feature != null)
                {
                    Marshal.ReleaseComObject(feature);
                }
                if (resultgeo != null)
                {
                    Marshal.ReleaseComObject(resultgeo);
                }
                if (geometry != null)
                {
                    Marshal.ReleaseComObject(geometry);
                }
                if (cursor != null)
                {
                    Marshal.ReleaseComObject(cursor);
                }
            }
            return ruleEntities;
        }
        /// <summary>
        /// 界线外图斑检查
        /// </summary>
        public List<RuleEntity> XZQ002()
        {
            List<RuleEntity> ruleEntities = null;
            IFeatureClass queryFeatureClass = null;
            try
            {
                ruleEntities = new List<RuleEntity>();
                //查询
                string sql = $"select tbbsm,egeometry from dtbdltbgx where tbbsm='{EscapeSql(TBBSM)}' and dlbm='9902'";

                DataTable date = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql, "");
                // Only the task's patches with DLBM '9902' are tested; when there are none, the
                // empty list is returned.
                if (date == null || date.Rows.Count <= 0)
                {
                    return ruleEntities;
                }
                if (!DicFeatureClass.ContainsKey("JC_XZQ") || DicFeatureClass["JC_XZQ"] == null)
                    throw new Exception("未找到“基础_行政区”参考图层！");
                queryFeatureClass = DicFeatureClass["JC_XZQ"];
                var spatialRef = ((IGeoDataset)queryFeatureClass).SpatialReference;
                foreach (DataRow row in date.Rows)
                {
                    IGeometry geometry = null;
                    IFeature feature = null;
                    IFeatureCursor cursor = null;
                    try
                    {
                        // The patch is built with factory code 4490 and projected into JC_XZQ's
                        // reference.
                        geometry = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490);
                        geometry.Project(spatialRef);
                        //查询图斑是否位于基础库行政区范围内
                        ISpatialFilter pSpatialFilter = new SpatialFilterClass()
                        {
                            SubFields = "objectid,shape",
                            Geometry = geometry,
                            SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects,
                        };
                        cursor = queryFeatureClass.Search(pSpatialFilter, true);
                        //判断图斑是否与参考图斑相交
                        feature = cursor.NextFeature();
                        // No touching JC_XZQ feature means the patch lies outside all of them.
                        // continue moves to the next patch, and the finally still releases this
                        // row's objects.
                        if (feature == null)
                        {
                            continue;
                        }
                        // In a do-while, continue jumps to the while condition, so an empty
                        // intersection simply fetches the next feature.
                        do
                        {
                            IGeometry resultgeo = CommonHelper.InterSect(feature.ShapeCopy, geometry);
                            if (resultgeo == null || resultgeo.IsEmpty)
                            {
                                continue;
                            }

                            IArea interarea = resultgeo as IArea;
                            // Any intersection with positive area reports the patch once and stops
                            // its search. ErrorId comes from row[0], the tbbsm column of this
                            // query, so it holds the task id rather than a patch BSM.
                            if (interarea.Area > 0)
                            {
                                RuleEntity ruleEntity = new RuleEntity
                                {
                                    CheckObject = "DTBDLTBGX",
                                    BGFWBSM = row[0]?.ToString(),
                                    ErrorId = row[0]?.ToString(),
                                    ErrorTip = $"县级界线范围内图斑不得标注“界线外图斑”",
                                    ErrorType = "二类错误",
                                    RuleCode = "XZQ002",
                                    RuleName = "界线外图斑检查",
                                    RuleContent = "若地类编码为9902，图斑必须与行政界线（县级）不存在重叠，容差0.0001，否则，认定为错误图斑。"
                                };
                                ruleEntities.Add(ruleEntity);
                                break;
                            }
                        }
                        while ((feature = cursor.NextFeature()) != null);
                    }
                    catch (Exception err)
                    {

                        // The exception is rethrown to the outer catch, which records one '二类错误'
                        // failure finding and skips the remaining patches.
                        throw err;
                    }
                    finally
                    {
                        // Releases this row's cursor, last feature and geometry, both after normal
                        // completion and after continue.
                        if (cursor != null)
                        {
                            Marshal.ReleaseComObject(cursor);
                        }
                        if (feature != null)
                        {
                            Marshal.ReleaseComObject(feature);
                        }

                        if (geometry != null)
                        {
                            Marshal.ReleaseComObject(geometry);
                        }



                    }


                }
            }
            catch (Exception err)
            {
                RuleEntity ruleEntity = new RuleEntity
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    BGFWBSM=TBBSM,
                    ErrorTip = $"XZQ002规则执行失败：" + err.Message,
                       ErrorType = "二类错误",
                    RuleCode = "XZQ002",
                    RuleName = "界线外图斑检查",
                    RuleContent = "若地类编码为9902，图斑必须与行政界线（县级）不存在重叠，容差0.0001，否则，认定为错误图斑。"
                };
                ruleEntities.Add(ruleEntity);

            }

            return ruleEntities;
        }
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal; "a'b"
            // becomes "a''b". A null value stays null, and string interpolation then writes
            // nothing in its place.
            return value?.Replace("'", "''");
        }
    }
}
