/*
 * Runs quality rules on the CZCSXM and related fields of DTBDLTBGX rows. Each query is scoped by
 * the inherited TBBSM value and read from the inherited SourcePath through
 * SQLiteDBOperate.Instance.ExceDataTable. Each ExcuteCheck overload passes ruleMethodNames to
 * StartCheck. Every rule method builds SQL, filters rows in SQL or in memory, and turns each
 * flagged BSM into a RuleEntity whose ErrorId and BGFWBSM both hold that BSM. CZC401 and CZC403
 * parse egeometry with the JC_DLTB reference's spatial reference and compare parcels with each
 * other, while CZC501–CZC506 overlay parcels on the CZCDYDI layer and test part areas against 10
 * or 30. A rule that throws adds one failure entity instead of letting the exception escape.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.CheckHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// 城镇村属性码检查
    /// </summary>
    public class CZCSXCheck_DTB : RuleCheckBase_DTB
    {
        /// <summary>
        /// Rule codes handed to StartCheck by every ExcuteCheck overload below. Each entry matches
        /// the name of a public method in this class. Only codes in this list are passed on, so
        /// adding a code here is how another rule method gets included in those calls.
        /// </summary>
        public static List<string> ruleMethodNames = new List<string>()
        {
            "CZC001",
            "CZC002",
            "CZC101",
            "CZC20X"
        };
        /// <summary>
        /// 执行质检规则
        /// </summary>
        /// <param name="sourePath">数据源路径</param>
        /// <param name="workspace">工作空间，这里传地理数据库面数据集路径（含面数据集）</param>
        /// <returns>检查结果</returns>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            // Path-plus-workspace entry point. The rule list is fixed, so callers cannot choose a
            // subset of rules through this overload.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            // Variant that names the layers and datasets to use. It passes the same fixed rule
            // list.
            return StartCheck(workspace, ruleMethodNames, layerNames, dataSetNames);
        }
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            // Variant that receives feature classes already opened and keyed by name, instead of a
            // workspace.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            // Variant that also receives a tbbsm string, which StartCheck receives first. All four
            // overloads differ only in the arguments forwarded.
            return StartCheck(tbbsm, sourePath, workspace, ruleMethodNames);
        }
        #region 规则实现
        #region 图斑属性

        /// <summary>
        /// 地类编码为1001、1002、1003、1007、1008、1009、1109的图斑，城镇村属性码字段必须为空。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC001()
        {
            // Collects one RuleEntity per offending BSM. The list stays empty until the query
            // returns rows.
            List<RuleEntity> result = new List<RuleEntity>();

            // Template for this rule. Its fields are copied into every per-row result. The
            // template itself is added only in the catch block, where ErrorId = TBBSM points the
            // failure at the whole task rather than a single parcel. RuleContent is not set here,
            // so the copies carry its default value.
            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "地类编码为1001、1002、1003、1007、1008、1009、1109的图斑，城镇村属性码字段必须为空。",
                ErrorType = "一类错误",
                RuleCode = "CZC001",
                RuleName = "线状地物城镇村属性赋值情况检查",
            };
            try
            {
                // Single quotes in TBBSM are doubled so the value stays inside the SQL literal.
                // For example, a'b becomes 'a''b'. If TBBSM is null, the ?. yields null, which
                // interpolates as an empty string, so the query looks for tbbsm=''. The code list
                // is wider than the summary: it also holds the 1001A, 1002A, 1003A and 1004A
                // codes. A row is flagged only when CZCSXM is neither NULL nor the empty string.
                string sql = $"select BSM from DTBDLTBGX where tbbsm='{TBBSM?.Replace("'", "''")}' and  dlbm in ('1001','1001A','1002','1002A','1003','1003A','1004A','1007','1008','1009','1109') and CZCSXM is not null and czcsxm<>''";
                // The query is run against the SQLite file at SourcePath. The result is a
                // DataTable whose first column is BSM.
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // When nothing matches, this method returns null rather than an empty list.
                // Callers that merge results must accept null from CZC001 and CZC002.
                if (dt == null || dt.Rows.Count <= 0) return null;

                // Each matching row becomes one error. row[0] is BSM because it is the only
                // selected column. The same value goes into ErrorId and BGFWBSM.
                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = row[0].ToString(),
                        BGFWBSM = row[0].ToString(),//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
            }
            catch (Exception ex)
            {
                // Reached for any exception from the query or the loop. Entities already added for
                // earlier rows stay in the list, and the failure entity follows them, with the
                // exception message appended to RuleName.
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 地类编码为88类、99类的图斑，城镇村属性码字段必须为空。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC002()
        {
            // Same structure as CZC001, but for four fixed DLBM codes.
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "地类编码为88类、99类的图斑，城镇村属性码字段必须为空。",
                ErrorType = "一类错误",
                RuleCode = "CZC002",
                RuleName = "特殊地类城镇村属性赋值情况检查",
            };
            try
            {
                // Only the exact codes 8801, 9902, 9903 and 9905 are matched. Any other 88 or 99
                // code is not checked by this rule. CZCSXM must be non-NULL and non-empty for a
                // row to be reported.
                string sql = $"select BSM from DTBDLTBGX where tbbsm='{TBBSM?.Replace("'", "''")}' and  dlbm in ('8801','9902','9903','9905') and CZCSXM is not null and czcsxm<>''";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Like CZC001, this returns null rather than an empty list when no row matches.
                if (dt == null || dt.Rows.Count <= 0) return null;

                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = row[0].ToString(),
                        BGFWBSM = row[0].ToString(),//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 非建设用地，单图斑阶段不得标注201A、202A、204、205。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC101()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "非建设用地，单图斑阶段不得标注201A、202A、204、205。",
                ErrorType = "一类错误",
                RuleCode = "CZC101",
                RuleName = "非建设用地标注城镇村属性情况检查",
            };
            try
            {
                // Flags parcels whose DLBM is outside the listed codes and whose CZCSXM is one of
                // 201A, 202A, 204 or 205. Under SQL NULL rules, a row with NULL DLBM makes NOT IN
                // evaluate to NULL and is skipped. A row with NULL CZCSXM fails the IN test, so
                // neither kind is reported.
                string sql = $"select BSM from DTBDLTBGX where tbbsm='{TBBSM?.Replace("'", "''")}' and  dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109') and CZCSXM in ('201A','202A','204','205')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Returns null on no match, the same as CZC001 and CZC002.
                if (dt == null || dt.Rows.Count <= 0) return null;

                foreach (DataRow row in dt.Rows)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = row[0].ToString(),
                        BGFWBSM = row[0].ToString(),//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 原则上地类相对上轮数据库发生变化，但均属于建设用地的图斑，城镇村属性码应与上轮保持一致。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC20X()
        {
            List<RuleEntity> result = new List<RuleEntity>();
            // Unlike the rules above, failure and empty input both return a list: empty when no
            // rows match, and one CZC20X entity on failure.
            try
            {
                // listJS1 is the set that makes a code count as construction, for both the
                // previous-round code gjdlbm and the current DLBM.
                List<string> listJS1 = new List<string>() { "05H1", "0508", "0601", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1004", "1005", "1201" };
                // listJS2 is listJS1 plus 1001, 1002, 1003, 1007, 1008, 1009 and 1109. A
                // previous-round code outside listJS2 counts as non-construction. A code in
                // listJS2 but not in listJS1 gets neither label, so its row can only match CZC204.
                List<string> listJS2 = new List<string>() { "05H1", "0508", "0601", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1004", "1005", "1201", "1001", "1002", "1003", "1007", "1008", "1009", "1109" };
                //选择表中所有的地类编码
                List<string> dlbmList = new List<string>() { "05H1", "0508", "0601", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1004", "1005", "1201", "1001", "1001A", "1002", "1002A", "1003", "1003A", "1004A", "1007", "1008", "1009", "1109" };

                // The left join keeps parcels with no wyrw match; their gjdlbm is DBNull, which
                // ToString turns into an empty string. If wyrw holds several rows for the same
                // tbbsm, the parcel appears once per joined row and can be reported more than
                // once.
                string sql = $"select d.bsm,w.gjdlbm,d.dlbm,d.bz from DTBDLTBGX d left join wyrw w on d.tbbsm=w.tbbsm where d.tbbsm='{TBBSM?.Replace("'", "''")}'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // An empty query result returns the empty list, not null.
                if (dt == null || dt.Rows.Count <= 0) return result;
                foreach (DataRow row in dt.Rows)
                {
                    // Both labels start empty. An empty label never equals any of the tested
                    // values, so an unclassified code blocks rules CZC201 to CZC203 for that row.
                    string DQ_GJ = string.Empty, DQ_ZB = string.Empty;
                    string BSM = row["bsm"].ToString();
                    string DLBM_GJ = row["gjdlbm"].ToString();
                    string DLBM_ZB = row["dlbm"].ToString();
                    // The two checks are independent. The second one can overwrite the first only
                    // for codes outside listJS2, and those codes are never in listJS1, so the two
                    // labels never conflict.
                    if (listJS1.Contains(DLBM_GJ)) DQ_GJ = "SL_JS"; //建设用地
                    //选择表中不属于以上类名的地类编码
                    if (!listJS2.Contains(DLBM_GJ)) DQ_GJ = "SL_FJS"; //非建设用地1
                    // The current-code test uses dlbmList, which adds the A-suffixed codes and
                    // 1004A to listJS2. For example, DLBM 1001A is in dlbmList but not in listJS1,
                    // so DQ_ZB stays empty.
                    if (listJS1.Contains(DLBM_ZB)) DQ_ZB = "BL_JS"; //建设用地2
                    if (!dlbmList.Contains(DLBM_ZB)) DQ_ZB = "BL_FJS"; //非建设用地
                    // Worked case: gjdlbm 0701 and dlbm 0702 are both in listJS1, so the labels
                    // are SL_JS and BL_JS. The codes differ, so CZC201 is raised. The first three
                    // branches require different codes and CZC204 requires equal codes, so each
                    // row raises at most one of the four rules.
                    if (DLBM_ZB != DLBM_GJ && DQ_ZB == "BL_JS" && DQ_GJ == "SL_JS") // 地类发生变化,都属于建设用地
                    {
                        // This entity uses RuleCode CZC201, not the method's own code, and carries
                        // the parcel BSM in both identifier fields. It is marked 二类错误 like the
                        // rest of this group.
                        RuleEntity entity = new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = BSM,
                            BGFWBSM = BSM,
                            ErrorTip = "原则上地类相对上轮数据库发生变化，但均属于建设用地的图斑，城镇村属性码应与上轮保持一致。",
                            ErrorType = "二类错误",
                            RuleCode = "CZC201",
                            RuleName = "相对于上轮发生建设用地内部变化城镇村属性标注检查",
                            RuleContent = "原则上地类相对上轮数据库发生变化，但均属于建设用地的图斑，城镇村属性码应与上轮保持一致"
                        };
                        result.Add(entity);
                    }
                    // Worked case: a row with no wyrw match has gjdlbm "", which is outside
                    // listJS2 and gets SL_FJS. If its DLBM is also outside dlbmList, it gets
                    // BL_FJS, and because "" differs from that DLBM, CZC202 is raised.
                    if (DLBM_ZB != DLBM_GJ && DQ_ZB == "BL_FJS" && DQ_GJ == "SL_FJS") // 地类发生变化,都属于非建设用地
                    {
                        RuleEntity entity = new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = BSM,
                            BGFWBSM = BSM,
                            ErrorTip = "原则上地类相对上轮数据库发生变化，但均属于非建设用地的图斑，城镇村属性码应与上轮保持一致。",
                            ErrorType = "二类错误",
                            RuleCode = "CZC202",
                            RuleName = "相对于上轮发生建设用地内部变化城镇村属性标注检查",
                            RuleContent = "原则上地类相对上轮数据库发生变化，但均属于非建设用地的图斑，城镇村属性码应与上轮保持一致。",
                        };
                        result.Add(entity);
                    }
                    // Raised when the previous-round code is construction and the current code is
                    // outside dlbmList. The reverse change, from non-construction to construction,
                    // has no branch here and produces no entity.
                    if (DLBM_ZB != DLBM_GJ && DQ_ZB == "BL_FJS" && DQ_GJ == "SL_JS") // 地类发生变化,属于建设用地更新为非建设用地
                    {
                        RuleEntity entity = new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            ErrorId = BSM,
                            BGFWBSM = BSM,
                            ErrorTip = "原则上地类相对上轮数据库发生建设用地更新为非建设用地的情况，城镇村属性应参照CZCDYDI层进行标注。",
                            ErrorType = "二类错误",
                            RuleCode = "CZC203",
                            RuleName = "相对于上轮发生建设用地内部变化城镇村属性标注检查",
                            RuleContent = "原则上地类相对上轮数据库发生建设用地更新为非建设用地的情况，城镇村属性应参照CZCDYDI层进行标注。",
                        };
                        result.Add(entity);
                    }
                    // Raised only when the code is unchanged and bz is exactly 9904, 9905 or 8801.
                    // ErrorId is not set in this initializer; only BGFWBSM identifies the parcel.
                    if (DLBM_ZB == DLBM_GJ && (row["bz"].ToString() == "9904" || row["bz"].ToString() == "9905" || row["bz"].ToString() == "8801"))
                    {
                        RuleEntity entity = new RuleEntity()
                        {
                            CheckObject = "DTBDLTBGX",
                            BGFWBSM = BSM,
                            ErrorTip = "地类保持一致的国家意见图斑，城镇村属性待核查。",
                            ErrorType = "二类错误",
                            RuleCode = "CZC204",
                            RuleName = "相对于上轮发生建设用地内部变化城镇村属性标注检查",
                            RuleContent = "地类保持一致的国家意见图斑，城镇村属性待核查。",
                        };
                        result.Add(entity);
                    }
                }
            }
            catch (Exception ex)
            {
                // One entity with RuleCode CZC20X records the failure against TBBSM. Entities
                // already added for earlier rows remain ahead of it.
                RuleEntity entity = new RuleEntity()
                {
                    CheckObject = "DTBDLTBGX",
                    ErrorId = TBBSM,
                    ErrorTip = "原则上地类相对上轮数据库发生变化，但均属于建设用地的图斑，城镇村属性码应与上轮保持一致。" + "规则检查失败：" + ex.Message,
                    ErrorType = "二类错误",
                    RuleCode = "CZC20X",
                    RuleName = "相对于上轮发生建设用地内部变化城镇村属性标注检查",
                    RuleContent = "原则上地类相对上轮数据库发生变化，但均属于建设用地的图斑，城镇村属性码应与上轮保持一致"
                };
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 201变更为202情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC301()
        {
            // CZC301 to CZC306 share one pattern. Each reads the change-process table dtbdltbgxgc
            // and reports every post-change parcel whose CZCSXM moved between one fixed pair of
            // values.
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "201变更为202情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC301",
                RuleName = "201变更为202情况检查",
            };
            try
            {
                // bgqczcsxm is the value before the change and bghczcsxm the value after it. This
                // query picks the 201 to 202 direction. The selected column is the post-change
                // parcel id, not the BSM of DTBDLTBGX.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}' and bghczcsxm='202' and bgqczcsxm='201'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Unlike CZC001, no matching rows means an empty list is returned, not null.
                if (dt == null || dt.Rows.Count <= 0) return result;

                // The first column is projected to strings. A DBNull id becomes an empty string
                // and is reported like any other id.
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//201变更为202的图斑
                // Duplicate ids are removed so each post-change parcel produces one entity, even
                // when several process rows point to it.
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    // The post-change id fills both ErrorId and BGFWBSM, in the same way that BSM
                    // does in the rules above.
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                // A failure appends the template entity, with ErrorId = TBBSM and the message
                // added to RuleName.
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 201变更为203情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC302()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "201变更为203情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC302",
                RuleName = "201变更为203情况检查",
            };
            try
            {
                // Same as CZC301 but for the 201 to 203 direction.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}' and bghczcsxm='203' and bgqczcsxm='201'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // No process rows for this direction gives an empty list.
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//201变更为203的图斑
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 202变更为201情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC303()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "202变更为201情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC303",
                RuleName = "202变更为201情况检查",
            };
            try
            {
                // Same pattern, 202 to 201 direction. The before and after columns are reversed
                // compared with CZC301.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}'and bghczcsxm='201' and bgqczcsxm='202'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//202变更为201的图斑
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 202变更为203情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC304()
        {
            List<RuleEntity> result = new List<RuleEntity>();
            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "202变更为203情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC304",
                RuleName = "202变更为203情况检查",
            };
            try
            {
                // Same pattern, 202 to 203 direction.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}' and bghczcsxm='203' and bgqczcsxm='202'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//202变更为203的图斑
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 203变更为201情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC305()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "203变更为201情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC305",
                RuleName = "203变更为201情况检查",
            };
            try
            {
                // Same pattern, 203 to 201 direction.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}'and bghczcsxm='201' and bgqczcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//203变更为201的图斑
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 203变更为202情况检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC306()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "203变更为202情况检查",
                ErrorType = "二类错误",
                RuleCode = "CZC306",
                RuleName = "203变更为202情况检查",
            };
            try
            {
                // Same pattern, 203 to 202 direction, completing all six ordered pairs of 201, 202
                // and 203.
                string sql = $"select bghtbbsm from dtbdltbgxgc where tbbsm = '{TBBSM?.Replace("'", "''")}' and bghczcsxm='202' and bgqczcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();//203变更为202的图斑
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 因203属性分割的图斑，必须均标记“城镇村图斑编号”
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC401()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "因203属性分割的图斑，必须均标记“城镇村图斑编号”",
                ErrorType = "一类错误",
                RuleCode = "CZC401",
                RuleName = "城镇村图斑编号标记情况检查",
            };

            // CZC401 takes its spatial reference from the JC_DLTB feature class. The layer's
            // features are not read; only its SpatialReference and FactoryCode are used to build
            // parcel polygons.
            IFeatureClass DLTB_JC = null;
            try
            {
                // A missing or null JC_DLTB entry throws. The catch block then turns the throw
                // into a failure entity for the task.
                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                DLTB_JC = DicFeatureClass["JC_DLTB"];
                // The reference must have a spatial reference because its FactoryCode is passed to
                // the JSON-to-geometry conversion for every row.
                ISpatialReference ptrSpatialRef = (DLTB_JC as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("基础_地类图斑数据坐标参考为空，质检失败！");
                }
                // Candidates are parcels with CZCSXM equal to 203, the empty string, or NULL.
                // Parcels with any other CZCSXM are neither checked nor used as neighbours.
                string sql = $"select bsm,egeometry,dlbm,zzsxdm,tbxhdm,ddtcbz,gdlx,CZCTBBH from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and (czcsxm='203' or czcsxm='' or czcsxm is null)";//城镇村图斑编号
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                // Tuple layout: Item1 is BSM, Item2 the polygon, Item3 a composite attribute key,
                // and Item4 the CZCTBBH text.
                List<Tuple<string, IGeometry, string, string>> wyTbList = new List<Tuple<string, IGeometry, string, string>>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each egeometry string becomes a polygon in the reference's coordinate
                    // system. The conversion runs once per row, before any comparison.
                    IGeometry g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    // Item3 concatenates DLBM, ZZSXDM, TBXHDM, DDTCBZ and GDLX with no separator.
                    // Interpolation turns DBNull into "", so a NULL CZCTBBH and an empty CZCTBBH
                    // give the same Item4.
                    wyTbList.Add(new Tuple<string, IGeometry, string, string>($"{row["bsm"]}", g, $"{row["dlbm"]}{row["zzsxdm"]}{row["tbxhdm"]}{row["ddtcbz"]}{row["gdlx"]}", $"{row["CZCTBBH"]}"));
                }

                // BSMs of neighbours that should share a CZCTBBH value but do not. Values may
                // repeat here and are de-duplicated later.
                List<string> wyBSMS = new List<string>();
                //将相同地类、种植属性、图斑细化、单独图斑、耕地类型的图斑进行分组
                var groupTB = wyTbList.GroupBy(x => x.Item3);
                //循环地类、种植属性、图斑细化、单独图斑、耕地类型的组
                foreach (var item in groupTB)
                {
                    #region 判断是否与本身有相邻
                    //循环地类、种植属性、图斑细化、单独图斑、耕地类型的组的每一个元素（图斑）
                    foreach (var itemTemp in item)
                    {
                        string czcbh = itemTemp.Item4;//城镇村图斑标记
                        // Every ordered pair within a group is visited, so work grows with the
                        // square of the group size, and each adjacent pair is examined from both
                        // sides.
                        foreach (var itemChild in item)
                        {
                            // Skips comparing a parcel with itself by matching BSM. Two rows
                            // sharing one BSM would also skip each other.
                            if (itemChild.Item1 == itemTemp.Item1) continue;//判断是是否为本身
                            // Adjacency comes from CommonHelper.IsAdjacent. Parcels in different
                            // attribute groups are never compared.
                            if (CommonHelper.IsAdjacent(itemTemp.Item2, itemChild.Item2))
                            {
                                // The neighbour is flagged when its CZCTBBH differs from the
                                // current parcel's or is empty. Example: adjacent A and B both
                                // empty, so each is added when the other is visited. A = 7 and B =
                                // 7 adds neither. A = "" and B = 7 adds both, B for differing and
                                // A for being empty.
                                if (itemChild.Item4 != itemTemp.Item4 || string.IsNullOrEmpty(itemChild.Item4))
                                {
                                    wyBSMS.Add(itemChild.Item1);
                                }
                            }
                        }
                    }
                    #endregion 判断是否与本身有相邻
                }
                // De-duplication gives each flagged parcel one entity, however many neighbours
                // triggered it.
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 标记“城镇村图斑编号”的图斑，城镇村属性码应为203或空。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC402()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标记“城镇村图斑编号”的图斑，城镇村属性码应为203或空。",
                ErrorType = "一类错误",
                RuleCode = "CZC402",
                RuleName = "城镇村图斑编号标记正确性检查",
            };
            try
            {
                // Flags parcels that have a non-empty CZCTBBH while CZCSXM is set to something
                // other than 203. For example, CZCSXM 202 with CZCTBBH filled is flagged, while a
                // NULL or empty CZCSXM is never flagged.
                string sql = $"select bsm from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and CZCTBBH<>'' and CZCTBBH is not null and  (czcsxm not in('203','') and czcsxm is not null)";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // No offending rows gives an empty list.
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = dt.AsEnumerable().Select(x => x[0].ToString()).ToList();
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 标记“城镇村图斑编号”的图斑，应共边且地类编码、种植属性代码、图斑细化代码、单独图层代码、耕地类型保持一致
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC403()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标记“城镇村图斑编号”的图斑，应共边且地类编码、种植属性代码、图斑细化代码、单独图层代码、耕地类型保持一致",
                ErrorType = "一类错误",
                RuleCode = "CZC403",
                RuleName = "城镇村图斑编号标记正确性与地类逻辑检查",
            };

            IFeatureClass DLTB_JC = null;
            try
            {
                if (!DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null)
                {
                    throw new Exception("未找到“基础_地类图斑”参考图层！");
                }
                DLTB_JC = DicFeatureClass["JC_DLTB"];
                ISpatialReference ptrSpatialRef = (DLTB_JC as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("基础_地类图斑数据坐标参考为空，质检失败！");
                }
                // Only parcels with a non-empty CZCTBBH are loaded. Unlike CZC401, CZCSXM is not
                // filtered here.
                string sql = $"select bsm,egeometry,dlbm,zzsxdm,tbxhdm,ddtcbz,gdlx,CZCTBBH from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and CZCTBBH <>'' and CZCTBBH is not null";//城镇村图斑编号
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<Tuple<string, IGeometry, string, string>> wyTbList = new List<Tuple<string, IGeometry, string, string>>();
                foreach (DataRow row in dt.Rows)
                {
                    IGeometry g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    wyTbList.Add(new Tuple<string, IGeometry, string, string>($"{row["bsm"]}", g, $"{row["dlbm"]}{row["zzsxdm"]}{row["tbxhdm"]}{row["ddtcbz"]}{row["gdlx"]}", $"{row["CZCTBBH"]}"));
                }

                // Groups are keyed by CZCTBBH, and one group can be flagged by either test below.
                // The distinct pass later removes double entries.
                List<string> wyBSMS = new List<string>();
                //将相同图斑编号的图斑进行分组
                var groupTB = wyTbList.GroupBy(x => x.Item4);
                foreach (var item in groupTB)
                {
                    #region 判断城镇村编制不相同的属性
                    // Counts distinct composite attribute keys in the group. Example: three
                    // parcels sharing one CZCTBBH, two with key K1 and one with K2, give a count
                    // of 2, so all three are flagged, not just the odd one.
                    int czcbhCount = item.GroupBy(x => x.Item3).Count();
                    if (czcbhCount > 1) 
                    {
                        foreach (var item1 in item)
                        {
                            wyBSMS.Add(item1.Item1);
                        }
                    }
                    #endregion 判断城镇村编制不相同的属性

                    #region 判断独立图斑
                    // Unions all polygons of the group. A fresh PolygonClass serves as the
                    // ITopologicalOperator whose ConstructUnion fills it with the result.
                    IGeometryCollection pGeometryCollection = new GeometryBagClass();
                    ITopologicalOperator pUnion = new PolygonClass();
                    foreach (var item1 in item)
                    {
                        pGeometryCollection.AddGeometry(item1.Item2);
                    }
                    // The geometry bag is passed as IEnumGeometry because ConstructUnion takes an
                    // enumeration of geometries.
                    pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                    IGeometry temppGeometry = pUnion as IGeometry;
                    // A union of more than one part means the group does not form one connected
                    // area, so every member is flagged. A one-parcel group is flagged here only if
                    // that polygon is itself multipart.
                    if (CommonHelper.IsMuiltPart(temppGeometry, out _))
                    {
                        foreach (var item1 in item)
                        {
                            wyBSMS.Add(item1.Item1);
                        }
                    }
                    #endregion 判断独立图斑
                }

                // Removes duplicates when a parcel was flagged by both the attribute test and the
                // connectivity test.
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 特殊地类不需填写种植属性代码、图斑细化代码、单独图层代码、耕地类型、城镇村属性码、城镇村图斑编号字段
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC404()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "特殊地类不需填写种植属性代码、图斑细化代码、单独图层代码、耕地类型、城镇村属性码、城镇村图斑编号字段",
                ErrorType = "一类错误",
                RuleCode = "CZC404",
                RuleName = "特殊地类标注城镇村图斑编号检查",
            };

            try
            {
                // LIKE '%88%' and '%99%' match the digits anywhere in DLBM, not only as a prefix.
                // The CZC50X rules use prefix patterns instead.
                string sql = $"select bsm,zzsxdm,tbxhdm,gdlx,CZCTBBH from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and (dlbm like '%88%' or dlbm like '%99%')";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;
                List<string> ls_BSM = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // A row is flagged when ZZSXDM, TBXHDM or GDLX holds text, or when CZCTBBH
                    // holds text. DBNull reads as empty through ToString. DDTCBZ and CZCSXM are
                    // not selected or tested.
                    if (!(string.IsNullOrEmpty(dr["zzsxdm"].ToString()) && string.IsNullOrEmpty(dr["tbxhdm"].ToString()) && string.IsNullOrEmpty(dr["gdlx"].ToString()))
                    || (!string.IsNullOrEmpty(dr["CZCTBBH"].ToString())))
                    {
                        ls_BSM.Add(dr["bsm"].ToString());
                    }
                }
                ls_BSM = ls_BSM.Distinct().ToList();
                foreach (var item in ls_BSM)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }
        #endregion 图斑属性

        #region 咨询阶段检查
        /// <summary>
        /// Key of the reference feature class in DicFeatureClass that CZC501 to CZC506 overlay. It
        /// must carry CZSX and CZCLX fields for their filters.
        /// </summary>
        private string key_czcdyd = "CZCDYDI";
        /// <summary>
        /// 标注村庄属性的非建设用地与三调村庄范围重叠面积大于10平方米时，应切割图斑、并去除重叠部分村庄属性标注。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC501()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标注村庄属性的非建设用地与三调村庄范围重叠面积大于10平方米时，应切割图斑、并去除重叠部分村庄属性标注。",
                ErrorType = "一类错误",
                RuleCode = "CZC501",
                RuleName = "标注203非建设用地疑似位于三调203范围内检查",
            };

            // Declared outside try so the loop can reuse the same variables. Each iteration
            // overwrites g, cursor and listGeometry.
            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                // Missing layer, null spatial reference, or no CZSX field all throw into the catch
                // block, producing one failure entity for TBBSM.
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                // Parcel polygons are built with this layer's FactoryCode, so overlays and areas
                // are computed in the CZCDYDI coordinate system. Areas are in that system's units,
                // so the thresholds of 10 and 30 are square metres only if those units are metres.
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                // FindField returns -1 when the field is absent. Only CZSX is checked, although
                // the where clause also uses CZCLX.
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                // Selects non-construction parcels labelled 203. DLBM must not be in the long list
                // and must not start with 88 or 99. CZC501 to CZC504 use this same selection.
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109','1001A','1002A','1003A') and dlbm not like '88%' and dlbm not like '99%' and czcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    // g is rebuilt for every row and also serves as the filter geometry, so the
                    // spatial query and the later overlay use the same polygon.
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '三调村庄范围'" };
                    // A new bag and union target are created per parcel, so features found for one
                    // parcel never leak into the next parcel's union.
                    IGeometryCollection pGeometryCollection = new GeometryBagClass();
                    ITopologicalOperator pUnion = new PolygonClass();
                    pSpatialFilter.Geometry = g;
                    // The filter keeps CZCDYDI features that intersect the parcel, have CZCLX
                    // starting with 203, and have CZSX equal to the third-survey text.
                    cursor = TDYD_XZ.Search(pSpatialFilter, false);
                    feature = null;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        // ShapeCopy gives an independent geometry for each feature, so the bag
                        // stays valid as the cursor advances. CZC502, CZC504, CZC505 and CZC506
                        // use recycling cursors, where this matters.
                        pGeometryCollection.AddGeometry(feature.ShapeCopy);
                    }
                    // The COM cursor is released on every iteration rather than left for garbage
                    // collection.
                    Marshal.ReleaseComObject(cursor);
                    pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                    IGeometry temppGeometry = pUnion as IGeometry;
                    // The overlap is the intersection of the parcel with the union of the matched
                    // features.
                    IGeometry intersectGeometry = CommonHelper.InterSect(temppGeometry, g);
                    // IsMuiltPart is called for its out list of parts; the bool result is ignored.
                    // Each part is judged separately, so two pieces of 6 each do not add up to a
                    // flag.
                    CommonHelper.IsMuiltPart(intersectGeometry, out listGeometry);
                    foreach (IGeometry g1 in listGeometry)
                    {
                        IArea pArea1 = g1 as IArea;
                        // Any single part strictly larger than 10 flags the parcel. Example: parts
                        // of 4 and 12 flag it, while parts of 4 and exactly 10 do not.
                        if (pArea1.Area > 10)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                }
                // A parcel with several large parts was added once per part, so duplicates are
                // removed here.
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 标注村庄属性的非建设用地与三调村庄范围重叠面积小于10平方米时，核实未重叠部分与二调村庄范围的重叠情况。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC502()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标注村庄属性的非建设用地与三调村庄范围重叠面积小于10平方米时，核实未重叠部分与二调村庄范围的重叠情况。",
                ErrorType = "二类错误",
                RuleCode = "CZC502",
                RuleName = "标注203非建设用地存在与三调203部分重叠检查",
            };
            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                // Same selection as CZC501: non-construction, non-88/99 parcels labelled 203.
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109','1001A','1002A','1003A') and dlbm not like '88%' and dlbm not like '99%' and czcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '三调村庄范围'" };
                    pSpatialFilter.Geometry = g;
                    // FeatureCount runs the same filter first, so the union-and-intersect work is
                    // skipped when nothing overlaps.
                    if (TDYD_XZ.FeatureCount(pSpatialFilter) == 0)
                    {
                        // With no third-survey overlap at all, a parcel is flagged only if its
                        // whole area is below 10. A parcel of 10 or more with no overlap is not
                        // reported by this rule.
                        if ((g as IArea).Area < 10)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                    else
                    {
                        IGeometryCollection pGeometryCollection = new GeometryBagClass();
                        ITopologicalOperator pUnion = new PolygonClass();
                        // A recycling cursor is used here; ShapeCopy keeps each added shape
                        // independent of the reused feature.
                        cursor = TDYD_XZ.Search(pSpatialFilter, true);
                        feature = null;
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            pGeometryCollection.AddGeometry(feature.ShapeCopy);
                        }
                        Marshal.ReleaseComObject(cursor);
                        pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                        IGeometry temppGeometry = pUnion as IGeometry;
                        IGeometry intersectGeometry = CommonHelper.InterSect(temppGeometry, g);
                        CommonHelper.IsMuiltPart(intersectGeometry, out listGeometry);
                        // Set when any overlap part reaches 10. The parcel is flagged only if it
                        // stays false, meaning every part is smaller than 10.
                        bool true_isOverlap = false;
                        foreach (IGeometry g1 in listGeometry)
                        {
                            IArea pArea1 = g1 as IArea;
                            // The test is ≥ 10 while CZC501 uses > 10. Example: parts 4 and 7 are
                            // flagged here. Parts 4 and 12 are flagged only by CZC501. A part of
                            // exactly 10 stops this flag and is too small for CZC501, so that
                            // parcel is flagged by neither rule.
                            if (pArea1.Area >= 10)
                            {
                                true_isOverlap = true;
                                break;
                            }
                        }
                        // Parcels whose pieces are all small overlaps are reported for manual
                        // review, as the 二类错误 level shows.
                        if (true_isOverlap == false)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                }
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 标注村庄属性的非建设用地与二调村庄范围不重叠面积大于10平方米时，应切割图斑、并去除不重叠部分村庄属性标注。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC503()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标注村庄属性的非建设用地与二调村庄范围不重叠面积大于10平方米时，应切割图斑、并去除不重叠部分村庄属性标注。",
                ErrorType = "一类错误",
                RuleCode = "CZC503",
                RuleName = "标注203非建设用地疑似落在二调203范围外检查",
            };

            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                // Same parcel selection as CZC501, but from here on the overlay is against the
                // second-survey range rather than the third.
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109','1001A','1002A','1003A') and dlbm not like '88%' and dlbm not like '99%' and czcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '二调村庄范围'" };
                    pSpatialFilter.Geometry = g;
                    // No intersecting second-survey feature means the whole parcel lies outside
                    // the range.
                    if (TDYD_XZ.FeatureCount(pSpatialFilter) == 0)
                    {
                        // In that case the whole parcel counts as the outside part: area above 10
                        // flags it. A parcel of exactly 10 is not flagged.
                        if ((g as IArea).Area > 10)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                    else
                    {
                        IGeometryCollection pGeometryCollection = new GeometryBagClass();
                        ITopologicalOperator pUnion = new PolygonClass();
                        cursor = TDYD_XZ.Search(pSpatialFilter, false);
                        feature = null;
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            pGeometryCollection.AddGeometry(feature.ShapeCopy);
                        }
                        Marshal.ReleaseComObject(cursor);
                        pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                        IGeometry temppGeometry = pUnion as IGeometry;
                        // Subtracts the union of second-survey features from the parcel. The
                        // returned list holds the leftover pieces outside the range, and the loop
                        // judges each one.
                        listGeometry = CommonHelper.DifferenceWithSingle(g, temppGeometry);
                        foreach (IGeometry g1 in listGeometry)
                        {
                            IArea pArea1 = g1 as IArea;
                            // Any outside piece strictly larger than 10 flags the parcel, and each
                            // such piece adds the BSM again until the distinct pass.
                            if (pArea1.Area > 10)
                            {
                                wyBSMS.Add(row[0].ToString());
                            }
                        }
                    }
                }
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 标注村庄属性的非建设用地与二调村庄范围不重叠面积小于10平方米时，核实重叠部分与203范围重叠情况。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC504()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "标注村庄属性的非建设用地与二调村庄范围不重叠面积小于10平方米时，核实重叠部分与203范围重叠情况。",
                ErrorType = "二类错误",
                RuleCode = "CZC504",
                RuleName = "标注203非建设用地存在新增203情况检查",
            };
            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109','1001A','1002A','1003A') and dlbm not like '88%' and dlbm not like '99%' and czcsxm='203'";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '二调村庄范围'" };
                    pSpatialFilter.Geometry = g;
                    // Mirrors CZC503's split between no overlap and partial overlap, but with the
                    // opposite thresholds.
                    if (TDYD_XZ.FeatureCount(pSpatialFilter) == 0)
                    {
                        // Without any second-survey overlap, a parcel of 10 or less is flagged.
                        // This is inclusive, unlike the < 10 test in CZC502.
                        if ((g as IArea).Area <= 10)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                    else
                    {
                        IGeometryCollection pGeometryCollection = new GeometryBagClass();
                        ITopologicalOperator pUnion = new PolygonClass();
                        cursor = TDYD_XZ.Search(pSpatialFilter, true);
                        feature = null;
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            pGeometryCollection.AddGeometry(feature.ShapeCopy);
                        }
                        Marshal.ReleaseComObject(cursor);
                        pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                        IGeometry temppGeometry = pUnion as IGeometry;
                        // Takes the outside pieces with the same difference as CZC503.
                        listGeometry = CommonHelper.DifferenceWithSingle(g, temppGeometry);
                        bool true_isOverlap = false;
                        foreach (IGeometry g1 in listGeometry)
                        {
                            IArea pArea1 = g1 as IArea;
                            // A piece of area 0 or of 10 or more stops the flag. Example: pieces 3
                            // and 6 flag the parcel; pieces 3 and 12 do not, and CZC503 reports
                            // that case. A zero-area piece, or an exactly-10 piece, makes neither
                            // CZC503 nor this rule flag the parcel.
                            if (pArea1.Area == 0 || pArea1.Area >= 10)
                            {
                                true_isOverlap = true;
                                break;
                            }
                        }
                        // An empty difference list leaves the flag false, so a parcel wholly
                        // inside the range is reported here.
                        if (true_isOverlap == false)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                }
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 未标注村庄属性的非建设用地与二调村庄范围重叠面积大于30平方米时，应切割图斑、并将重叠部分标注村庄属性。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC505()
        {
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "未标注村庄属性的非建设用地与二调村庄范围重叠面积大于30平方米时，应切割图斑、并将重叠部分标注村庄属性。",
                ErrorType = "一类错误",
                RuleCode = "CZC505",
                RuleName = "未标注城镇村属性的非建设用地疑似位于二调203范围内检查",

            };

            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                // Selects non-construction, non-88/99 parcels with no CZCSXM label, the opposite
                // of the 203 selection used by CZC501 to CZC504.
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1002','1003','1007','1008','1009','1109','1001A','1002A','1003A') and dlbm not like '88%' and dlbm not like '99%' and (czcsxm='' or czcsxm is null)";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '二调村庄范围'" };
                    IGeometryCollection pGeometryCollection = new GeometryBagClass();
                    ITopologicalOperator pUnion = new PolygonClass();
                    pSpatialFilter.Geometry = g;
                    // This rule has no FeatureCount pre-check. The cursor runs and the union is
                    // built even when no second-survey feature intersects.
                    cursor = TDYD_XZ.Search(pSpatialFilter, true);
                    feature = null;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        pGeometryCollection.AddGeometry(feature.ShapeCopy);
                    }
                    Marshal.ReleaseComObject(cursor);
                    pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                    IGeometry temppGeometry = pUnion as IGeometry;
                    IGeometry intersectGeometry = CommonHelper.InterSect(temppGeometry, g);
                    CommonHelper.IsMuiltPart(intersectGeometry, out listGeometry);
                    foreach (IGeometry g1 in listGeometry)
                    {
                        IArea pArea1 = g1 as IArea;
                        // The threshold is 30 instead of 10. Any single intersection part strictly
                        // above 30 flags the parcel, so parts of 20 and 25 together do not.
                        if (pArea1.Area > 30)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                }
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 未标注村庄属性的非建设用地与二调村庄范围重叠面积小于30平方米时，核实未重叠部分与203范围重叠情况。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> CZC506()
        {
            // CZC506 checks second-survey overlaps against a threshold of 30. Like CZC505, its
            // query selects the unlabelled parcels (CZCSXM empty or NULL).
            List<RuleEntity> result = new List<RuleEntity>();

            RuleEntity entity = new RuleEntity()
            {
                CheckObject = "DTBDLTBGX",
                ErrorId = TBBSM,
                ErrorTip = "未标注村庄属性的非建设用地与二调村庄范围重叠面积小于30平方米时，核实未重叠部分与203范围重叠情况。",
                ErrorType = "二类错误",
                RuleCode = "CZC506",
                RuleName = "未标注城镇村属性的非建设用地存在灭失203情况检查",
            };

            IFeatureClass TDYD_XZ = null;
            IGeometry g = null;
            IFeatureCursor cursor = null;
            IFeature feature = null;
            List<IGeometry> listGeometry = null;
            try
            {
                if (!DicFeatureClass.ContainsKey(key_czcdyd) || DicFeatureClass[key_czcdyd] == null)
                {
                    throw new Exception("未找到“下发城镇村等用地”参考图层！");
                }
                TDYD_XZ = DicFeatureClass[key_czcdyd];
                ISpatialReference ptrSpatialRef = (TDYD_XZ as IGeoDataset).SpatialReference;
                if (ptrSpatialRef == null)
                {
                    throw new Exception("下发城镇村等用地数据坐标参考为空，质检失败！");
                }
                if (TDYD_XZ.Fields.FindField("CZSX") == -1) throw new Exception("“下发城镇村等用地”参考图层 未包含CZSX字段");
                // The code list is the same set as CZC505 in a different order, so CZC505 and
                // CZC506 examine the same parcels.
                string sql = $"select bsm,egeometry from dtbdltbgx where tbbsm = '{TBBSM?.Replace("'", "''")}' and dlbm not in ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201','1001','1001A','1002','1002A','1003','1003A','1007','1008','1009','1109') and dlbm not like '88%' and dlbm not like '99%' and (czcsxm='' or czcsxm is null)";
                var dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt == null || dt.Rows.Count <= 0) return result;

                List<string> wyBSMS = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    g = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, ptrSpatialRef.FactoryCode, false);
                    //空间查询
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass { SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects, WhereClause = "CZCLX like '203%' and CZSX = '二调村庄范围'" };
                    pSpatialFilter.Geometry = g;
                    // With no second-survey overlap, the decision rests on the parcel's own area.
                    if (TDYD_XZ.FeatureCount(pSpatialFilter) == 0)
                    {
                        // Unoverlapped unlabelled parcels under 30 are flagged; at 30 or more they
                        // are not.
                        if ((g as IArea).Area < 30)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                    else
                    {
                        IGeometryCollection pGeometryCollection = new GeometryBagClass();
                        ITopologicalOperator pUnion = new PolygonClass();
                        cursor = TDYD_XZ.Search(pSpatialFilter, true);
                        feature = null;
                        while ((feature = cursor.NextFeature()) != null)
                        {
                            pGeometryCollection.AddGeometry(feature.ShapeCopy);
                        }
                        Marshal.ReleaseComObject(cursor);
                        pUnion.ConstructUnion(pGeometryCollection as IEnumGeometry);
                        IGeometry temppGeometry = pUnion as IGeometry;
                        IGeometry intersectGeometry = CommonHelper.InterSect(temppGeometry, g);
                        CommonHelper.IsMuiltPart(intersectGeometry, out listGeometry);
                        bool true_isOverlap = false;
                        foreach (IGeometry g1 in listGeometry)
                        {
                            IArea pArea1 = g1 as IArea;
                            // Any part of 30 or more counts as a real overlap. Example: parts 20
                            // and 25 are flagged here, parts 20 and 31 are flagged only by CZC505,
                            // and a part of exactly 30 is flagged by neither rule.
                            if (pArea1.Area >= 30)
                            {
                                true_isOverlap = true;
                                break;
                            }
                        }
                        // All overlap parts below 30 lead to the parcel being reported as a 二类错误
                        // for review.
                        if (true_isOverlap == false)
                        {
                            wyBSMS.Add(row[0].ToString());
                        }
                    }
                }
                wyBSMS = wyBSMS.Distinct().ToList();
                foreach (var item in wyBSMS)
                {
                    result.Add(new RuleEntity()
                    {
                        CheckObject = entity.CheckObject,
                        ErrorId = item,
                        BGFWBSM = item,//此处必须添加，因为要与xj图层关联
                        ErrorTip = entity.ErrorTip,
                        ErrorType = entity.ErrorType,
                        RuleCode = entity.RuleCode,
                        RuleName = entity.RuleName,
                        RuleContent = entity.RuleContent
                    });
                }
                ;
            }
            catch (Exception ex)
            {
                entity.ErrorTip = entity.RuleName + "失败：" + ex.Message;
                result.Add(entity);
            }
            return result;
        }


        #endregion 咨询阶段检查

        /// <summary>
        /// Writes the rows of dt into a DLTBGX feature class in a fixed file geodatabase. dt must
        /// contain dlbm, czcsxm, bsm and egeometry columns.
        /// </summary>
        private void InsertTB(DataTable dt)
        {
            // Opens the file geodatabase through the FileGDB workspace factory. The path is fixed
            // in code, not taken from SourcePath.
            FileGDBWorkspaceFactory pWsF = new FileGDBWorkspaceFactoryClass();
            IWorkspace ws = (pWsF as IWorkspaceFactory).OpenFromFile(@"D:\2022变更修改\单图斑建库软件\新建文件地理数据库.gdb", 0);//测试数据库
            // After opening DLTBGX, the next statement deletes every existing row, so each call
            // replaces the class contents with dt.
            IFeatureClass newFeaClass = (ws as IFeatureWorkspace).OpenFeatureClass("DLTBGX");
            (newFeaClass as ITable).DeleteSearchedRows(null);
            // The field indexes are looked up once, outside the loop. A field missing from DLTBGX
            // yields -1, and set_Value with -1 fails on the first row.
            int pDlbm = newFeaClass.Fields.FindField("DLBM");
            int pCzcsxm = newFeaClass.Fields.FindField("CZCSXM");
            int pBsm = newFeaClass.Fields.FindField("BSM");
            foreach (DataRow row in dt.Rows)
            {
                IFeature pFeature = newFeaClass.CreateFeature();
                string dlbm = row["dlbm"].ToString();
                pFeature.set_Value(pDlbm, dlbm);
                string czcsxm = row["czcsxm"].ToString();
                pFeature.set_Value(pCzcsxm, czcsxm);
                string bsm = row["bsm"].ToString();
                pFeature.set_Value(pBsm, bsm);
                #region 空间字段赋值
                // Unlike the rule methods, the factory code here is the fixed value 4490 instead
                // of a reference layer's code, and the last argument is true.
                pFeature.Shape = GeometryConvertHelper.ConverJsonToIGeoemtry(row["egeometry"].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                #endregion 空间字段赋值
                // Store writes each feature as soon as it is created. An exception on a later row
                // leaves the earlier rows stored and the class only partly filled.
                pFeature.Store();
            }
        }
        #endregion
    }
}
