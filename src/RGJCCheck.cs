/*
 * Finds parcels in the DTBDLTBGX table that need manual review and reports each one as a
 * RuleEntity of error type "三类错误（人工核查）". The ExcuteCheck overloads pass the ruleMethodNames codes
 * to the inherited StartCheck. Each public rule method builds a SQL filter scoped to the current
 * TBBSM, runs it through SQLiteDBOperate.Instance.ExceDataTable against SourcePath, and turns
 * every returned BSM into one entry. A rule returns its own full list and also feeds it to
 * AddErrors, which adds to the shared AllRGError only ids not yet recorded; a failed query yields
 * one entry whose ErrorId starts with "规则检查失败：". QT303 reads AllRGError to flag the parcels that
 * no rule has recorded by the time it runs, so its output depends on which rules ran before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;

namespace Elrozo.RuleCheck
{
    /// <summary>
    /// TBBSM, SourcePath, AllRGError and StartCheck are used unqualified but not declared in this
    /// class, so they are members inherited from RuleCheckBase_DTB or its bases. Every rule method
    /// below follows one shape: an empty result list, a query, one entry per row, a call to
    /// AddErrors, and a catch that appends a single failure entry.
    /// </summary>
    public class RGJCCheck : RuleCheckBase_DTB
    {
        //规则编码的方法名匹配集合
        private List<string> ruleMethodNames = new List<string>()
        {

            //人工检查规则
            "DDTC301","DDTC302","DDTC303","DDTC304","DL301","DL302","DL303",
            "GD301","GD302","GD303","GD304","GD305","SX301","SX302","SX303","JSYD301",
            "JSYD302","JSYD303","QT301","QT302","MS001","JW001","BB001","BB002",
            "DDTC305","DDTC306","HCD001","QT303"
        };
        #region 上交版的重写重载方法

        /// <summary>
        /// All four overloads forward to StartCheck with the same ruleMethodNames list, so this
        /// class never passes on a code that is not in that list. The list ends with QT303, the
        /// rule that reads what the others have recorded.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }
        /// <summary>
        /// Forwards the same way as the IWorkspace overload, with a dictionary of feature classes
        /// in place of the workspace.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// Takes layer and dataset names instead of a source path and passes them after the rule
        /// list, so its StartCheck argument order differs from the other overloads.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames,List<string> dataSetNames)
        {
            return StartCheck(workspace, ruleMethodNames,layerNames, dataSetNames);
        }

        /// <summary>
        /// Only this overload receives a tbbsm argument, and it hands that value to StartCheck
        /// ahead of the path; the rule methods themselves filter on the inherited TBBSM member, not
        /// on a parameter.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(tbbsm, sourePath, workspace, ruleMethodNames);
        }
        #endregion
        /// <summary>
        /// Copies a rule's results into the shared AllRGError list and skips any entry whose
        /// ErrorId is already there. It leaves the caller's rstList unchanged, so a rule still
        /// returns parcels that another rule recorded first; only AllRGError holds each id once.
        /// </summary>
        private void AddErrors(List<RuleEntity> rstList)
        {
            // ForEach walks rstList in order and checks AllRGError again for each entry. When two
            // entries share an ErrorId, the earlier one is the copy AllRGError keeps, and a repeat
            // inside the same batch is caught too.
            rstList.ForEach(r =>
            {
                // Worked case: AllRGError holds ids 7 and 9, and rstList holds 9, 12, 12. The 9 is
                // skipped, the first 12 is added, and the second 12 finds that copy and is
                // skipped. An ErrorId that begins with "规则检查失败" makes the predicate false for
                // every existing item, so such an entry is always added.
                if (AllRGError.FirstOrDefault(t => t.ErrorId == r.ErrorId && !r.ErrorId.StartsWith("规则检查失败")) == null) AllRGError.Add(r);
            });
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, a'b becomes a''b.
        /// </summary>
        private static string SqlText(string value)
        {
            // With ?. a null input returns null instead of throwing.
            return value?.Replace("'", "''");
        }
        #region 人工论证
        #region 语义类错误
        /// <summary>
        /// DDTC301 临时用地图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC301()
        {
            // Starting from an empty list means a null table or zero rows still yields a non-null,
            // empty result.
            List<RuleEntity> rstList = new List<RuleEntity>();
            // The try spans the query, the row loop and AddErrors, so an exception from any of
            // them becomes a failure entry instead of reaching the caller.
            try
            {
                // Selects the current TBBSM's parcels whose DDTCBZ is exactly '1301'; parcels with
                // a NULL DDTCBZ never match an equality test.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and DDTCBZ='1301'";
                // SourcePath and the SQL text go to the shared SQLiteDBOperate.Instance, and only
                // the BSM column of the returned DataTable is read.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);

                // A null table is handled like an empty one: no entries are built, and AddErrors
                // still runs on the empty list.
                if (dt != null)
                {
                    // Entries are built in the row order ExceDataTable returns. That order also
                    // decides which copy AddErrors keeps when ids repeat.
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        // ErrorId and BGFWBSM both carry the parcel's BSM. ErrorId is the value
                        // AddErrors deduplicates on and QT303 later excludes, so changing it
                        // affects both.
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "临时用地图斑上图情况待核查";
                        // ErrorType, CheckObject, RuleCode and RuleName are fixed per rule, so
                        // entries from one rule differ only in their BSM.
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC301";
                        re.RuleName = "临时用地图斑检查";

                        rstList.Add(re);
                    }
                }
                // AddErrors runs only after every row is built. If an exception occurs earlier,
                // AllRGError gets nothing from this rule.
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                // The failure entry is added only in the catch, outside the AddErrors call, so it
                // is returned to the caller but never placed in AllRGError. Entries built before
                // the exception stay in the list ahead of it.
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "临时用地图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC301", RuleName = "临时用地图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DDTC302 光伏板区图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same flow as DDTC301 but matches DDTCBZ '1302'; only the code, tip and rule name
                // differ.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ='1302'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "光伏板区图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC302";
                        re.RuleName = "光伏板区图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "光伏板区图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC302", RuleName = "光伏板区图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DDTC303 推土区图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC303()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same flow as DDTC301 for DDTCBZ '1303'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ='1303'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "推土区图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC303";
                        re.RuleName = "推土区图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "推土区图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC303", RuleName = "推土区图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DDTC304 拆除未尽区图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC304()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {

                // Same flow as DDTC301 for DDTCBZ '1304'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ='1304'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "拆除未尽区图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC304";
                        re.RuleName = "拆除未尽区图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "拆除未尽区图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC304", RuleName = "拆除未尽区图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DDTC305 荒草特征图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC305()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Matches two DDTCBZ codes through IN, so a parcel marked '1306' or '1307' is
                // reported under the single rule code DDTC305.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ in ('1306','1307')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "荒草特征图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC305";
                        re.RuleName = "荒草特征图斑检查";
                        // DDTC305 and DDTC306 are the only rules here that set RuleContent, and
                        // each repeats the text in its failure entry.
                        re.RuleContent = "提取图斑“单独图层代码”字段标记为“1306”“1307”的图斑，纳入人工核查。";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "荒草特征图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC305", RuleName = "荒草特征图斑检查", RuleContent = "提取图斑“单独图层代码”字段标记为“1306”“1307”的图斑，纳入人工核查。" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DDTC306 翻土特征图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DDTC306()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same flow as DDTC305 but for the single DDTCBZ code '1308'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ='1308'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "翻土特征图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DDTC306";
                        re.RuleName = "翻土特征图斑检查";
                        re.RuleContent = "提取图斑“单独图层代码”字段标记为“1308”的图斑，纳入人工核查。";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "翻土特征图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DDTC306", RuleName = "翻土特征图斑检查", RuleContent = "提取图斑“单独图层代码”字段标记为“1308”的图斑，纳入人工核查。" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// 荒草地图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> HCD001()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Filters on DLBM '0404' alone, with no DDTCBZ condition, so a parcel already
                // flagged by a DDTCBZ rule can match here as well. AddErrors then keeps the
                // earlier record in AllRGError, but HCD001 still returns the parcel.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DLBM='0404'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "荒草地图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "HCD001";
                        re.RuleName = "荒草地图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "荒草地图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "HCD001", RuleName = "荒草地图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DL301 路面范围图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL301()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // DL302 and DL303 both exclude DDTCBZ '1305', so a road parcel with that mark is
                // reported by this rule and not by them.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  DDTCBZ='1305'";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "存在路面范围图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DL301";
                        re.RuleName = "路面范围图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "存在路面范围图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DL301", RuleName = "路面范围图斑检查" };
                rstList.Add(re);
            }

            return rstList;
        }

        /// <summary>
        /// DL302 一般道路图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Keeps parcels that have no DDTCBZ or whose DDTCBZ is outside the five listed
                // codes. The explicit IS NULL branch is needed: in SQL, NULL NOT IN (...) is not
                // true, so without it every unmarked road parcel would be dropped.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE TBBSM='" + SqlText(TBBSM) + "' and  (DDTCBZ NOT IN ('1301','1302','1303','1304','1305') OR DDTCBZ IS NULL) AND  DLBM IN ('1001','1002','1003','1004','1004A','1006')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);

                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "公路图斑和铁路图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DL302";
                        re.RuleName = "一般道路图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "公路图斑和铁路图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DL302", RuleName = "一般道路图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// DL303 道路附属设施图斑上图情况待核查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL303()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Uses the same DDTCBZ screen as DL302 over the codes 1001A, 1002A and 1003A. The
                // two DLBM lists share no code, so a parcel falls under DL302 or DL303 by its
                // DLBM, never under both.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  (DDTCBZ NOT IN ('1301','1302','1303','1304','1305') OR DDTCBZ IS NULL) AND  DLBM IN ('1001A','1002A','1003A')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "道路附属设施图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "DL303";
                        re.RuleName = "道路附属设施图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "道路附属设施图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "DL303", RuleName = "道路附属设施图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// GD301 耕地升级图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> GD301()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // The subquery sums TBBGMJ per BGHTBBSM over DTBDLTBGXGC records whose DLBM
                // changed from 0102 or 0103 to 0101, or from 0103 to 0102, giving each resulting
                // parcel its total area of such changes. A parcel is kept when that sum is more
                // than 30 percent of TBMJ or more than 2000. For example, TBMJ 10000 with a sum of
                // 2500 passes on the second test even though its share is 25 percent.
                string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC WHERE ((BGQDLBM='0102' OR  BGQDLBM='0103') AND BGHDLBM='0101') OR (BGQDLBM='0103' AND BGHDLBM='0102') GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM WHERE  A.TBBSM='" + SqlText(TBBSM) + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) OR A.DDTCBZ IS NULL) AND  A.ZZSXDM<>'WG' AND A.DLBM IN (" + DLParams.gd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>2000)";
                // Because the join is LEFT, a parcel with no matching change record gets a NULL
                // sum, neither area test is true, and it drops out. ZZSXDM<>'WG' is also not true
                // for a NULL ZZSXDM, so those parcels are left out too. DLParams.gd_dlbms is
                // pasted into the IN clause as raw SQL and must already be a valid value list.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "发生耕地升级的图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "GD301";
                        re.RuleName = "耕地升级图斑检查";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { ErrorId = "规则检查失败：" + ex.Message, CheckObject = "DTBDLTBGX", ErrorTip = "发生耕地升级的图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "GD301", RuleName = "耕地升级图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// GD302 耕地降级图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> GD302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Mirrors GD301 with the direction reversed: 0101 to 0102 or 0103, or 0102 to
                // 0103. The thresholds, DDTCBZ screen, ZZSXDM test and LEFT JOIN behaviour are the
                // same, so a parcel with both kinds of change record can be returned by both
                // rules, while AllRGError keeps only the first.
                string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC WHERE ((BGHDLBM='0102' OR  BGHDLBM='0103') AND BGQDLBM='0101') OR (BGQDLBM='0102' AND BGHDLBM='0103') GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM WHERE  A.TBBSM='" + SqlText(TBBSM) + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) OR A.DDTCBZ IS NULL) AND  A.ZZSXDM<>'WG' AND A.DLBM IN (" + DLParams.gd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>2000)";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);

                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "发生耕地降低的图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "GD302";
                        re.RuleName = "耕地降级图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorId = "规则检查失败：" + ex.Message, ErrorTip = "发生耕地降低的图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "GD302", RuleName = "耕地降级图斑检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// GD303 一般耕地图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> GD303()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Has no DDTCBZ or change-area condition, so every parcel with a DLBM in
                // DLParams.gd_dlbms and a ZZSXDM other than 'WG' is returned, including those
                // GD301 or GD302 already reported. A NULL ZZSXDM again fails the <> test. SELECT *
                // fetches every column, but only BSM is read.
                string sql = "SELECT * FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM IN (" + DLParams.gd_dlbms + ") AND ZZSXDM<>'WG' ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);

                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "一般耕地图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "GD303";
                        re.RuleName = "一般耕地图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "一般耕地图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "GD303", RuleName = "一般耕地图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);

            }
            return rstList;
        }


        public List<RuleEntity> GD304()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            return rstList;
        }

        /// <summary>
        /// SX301 涉及标注恢复属性图斑上图检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> SX301()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Flags garden, forest, grass and pond codes whose recovery attribute ZZSXDM is
                // empty or NULL. Parcels with TBXHDM equal to LQYD are excluded; a NULL TBXHDM
                // counts as empty, so those parcels are returned.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) AND (DLBM LIKE '02%' OR DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) AND (ZZSXDM='' OR ZZSXDM IS NULL) AND  ifnull(TBXHDM,'') NOT IN ('LQYD')";

                // The same DDTCBZ screen and DLBM set, LIKE '02%' plus the listed codes, appear in
                // SX302 and SX303, which differ from SX301 only in the ZZSXDM value they require.
                // SX301 alone adds the TBXHDM condition.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();

                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "恢复属性为空的【园地/林地/草地/坑塘水面】地类上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "SX301";
                        re.RuleName = "涉及标注恢复属性图斑上图检查";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "恢复属性为空的【园地/林地/草地/坑塘水面】地类上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "SX301", RuleName = "涉及标注恢复属性图斑上图检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// SX302 涉及标注恢复属性图斑属性检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> SX302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Requires ZZSXDM to equal 'JKHF' exactly, with no TBXHDM condition.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) AND (DLBM LIKE '02%' OR DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) AND ZZSXDM='JKHF'";

                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();

                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "恢复属性为即可恢复的【园地/林地/草地/坑塘水面】上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "SX302";
                        re.RuleName = "涉及标注恢复属性图斑属性检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { ErrorId = "规则检查失败：" + ex.Message, CheckObject = "DTBDLTBGX", ErrorTip = "恢复属性为即可恢复的【园地/林地/草地/坑塘水面】上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "SX302", RuleName = "涉及标注恢复属性图斑属性检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// SX303 涉及标注恢复属性图斑属性检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> SX303()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Requires ZZSXDM 'GCHF'. Because SX301 takes empty or NULL, SX302 'JKHF' and
                // SX303 'GCHF', no parcel can satisfy more than one of the three.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE   TBBSM='" + SqlText(TBBSM) + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) AND (DLBM LIKE '02%' OR DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) AND ZZSXDM='GCHF' ";

                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();

                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "恢复属性为工程恢复的【园地/林地/草地/坑塘水面】上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "SX303";
                        re.RuleName = "涉及标注恢复属性图斑属性检查";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "恢复属性为工程恢复的【园地/林地/草地/坑塘水面】上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "SX303", RuleName = "涉及标注恢复属性图斑属性检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// JSYD301 建设用地图斑上图检查（不包括空闲地）
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> JSYD301()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Takes every DLBM in DLParams.jsyd_dlbms except '1201', which JSYD302 reports
                // separately. The DDTCBZ screen matches DL302's and keeps NULL. Only '1201' is
                // excluded, so if jsyd_dlbms contains '1202', such a parcel matches both this rule
                // and JSYD303.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and DLBM IN (" + DLParams.jsyd_dlbms + ") AND DLBM<>'1201' AND (DDTCBZ NOT IN ('1301','1302','1303','1304','1305') OR DDTCBZ IS NULL) ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);

                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "建设用地地类上图待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "JSYD301";
                        re.RuleName = "建设用地图斑上图检查（不包括空闲地）";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { ErrorId = "规则检查失败：" + ex.Message, CheckObject = "DTBDLTBGX", ErrorTip = "建设用地地类上图待核查", ErrorType = "三类错误（人工核查）", RuleCode = "JSYD301", RuleName = "建设用地图斑上图检查（不包括空闲地）" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// JSYD302 空闲地图斑上图检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> JSYD302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Only DLBM '1201'. The DDTCBZ screen here stops at '1304', so a parcel with that
                // code marked '1305' is still returned.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM ='1201' AND  (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "空闲地上图待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "JSYD302";
                        re.RuleName = "空闲地图斑上图检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { ErrorId = "规则检查失败：" + ex.Message, CheckObject = "DTBDLTBGX", ErrorTip = "空闲地上图待核查", ErrorType = "三类错误（人工核查）", RuleCode = "JSYD302", RuleName = "空闲地图斑上图检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// JSYD303 设施农用地图斑上图检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> JSYD303()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same shape as JSYD302, for DLBM '1202'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM ='1202' AND  (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "设施农用地上图待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "JSYD303";
                        re.RuleName = "设施农用地图斑上图检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { ErrorId = "规则检查失败：" + ex.Message, CheckObject = "DTBDLTBGX", ErrorTip = "设施农用地上图待核查", ErrorType = "三类错误（人工核查）", RuleCode = "JSYD303", RuleName = "设施农用地图斑上图检查" };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// QT301 农用地变未利用地检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> QT301()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Works like GD301, except the summed change area comes from records whose former
                // code is in DLParams.nyd_dlbms and whose new code is in DLParams.wlyd_dlbms, and
                // the parcel's current DLBM must itself be in wlyd_dlbms. The area test is more
                // than 30 percent of TBMJ or at least 600, so a sum of exactly 600 qualifies.
                // Parcels without such records drop out through the NULL sum.
                string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC WHERE BGQDLBM IN (" + DLParams.nyd_dlbms + ") AND BGHDLBM IN (" + DLParams.wlyd_dlbms + ") GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM WHERE  A.TBBSM='" + SqlText(TBBSM) + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) OR A.DDTCBZ IS NULL) AND   A.DLBM IN (" + DLParams.wlyd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>=600)";

                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "农用地变未利用地上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "QT301";
                        re.RuleName = "农用地变未利用地上图检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "农用地变未利用地上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "QT301", RuleName = "农用地变未利用地上图检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// QT302 湿地类图斑上图检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> QT302()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Returns the current TBBSM's parcels with a DLBM in DLParams.sd_dlbms. It
                // excludes DDTCBZ '1301' to '1304' and keeps unmarked parcels.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) AND DLBM IN (" + DLParams.sd_dlbms + ")  ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "湿地类图斑上图情况待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "QT302";
                        re.RuleName = "湿地类图斑上图检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "湿地类图斑上图情况待核查", ErrorType = "三类错误（人工核查）", RuleCode = "QT302", RuleName = "湿地类图斑上图检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// MS001 申请灭失图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> MS001()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // MS001, JW001 and BB002 each match a single DLBM and apply no DDTCBZ screen, so
                // any mark on such a parcel does not affect them.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM IN ('9903')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "申请灭失图斑检查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "MS001";
                        re.RuleName = "申请灭失图斑检查";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "申请灭失图斑检查", ErrorType = "三类错误（人工核查）", RuleCode = "MS001", RuleName = "申请灭失图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// JW001 界线外图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> JW001()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same shape as MS001, for DLBM '9902'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM IN ('9902')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "界线外图斑检查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "JW001";
                        re.RuleName = "界线外图斑检查";
                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "界线外图斑检查", ErrorType = "三类错误（人工核查）", RuleCode = "JW001", RuleName = "界线外图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// BB001 相对于基础库不变图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BB001()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Besides DLBM '9904', requires DDTCBZ to be empty or NULL. A marked '9904' parcel
                // is left out here, though a DDTCBZ rule whose code it carries can still report
                // it.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM IN ('9904') and (DDTCBZ  = '' or DDTCBZ is null) ";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "相对于基础库不变图斑检查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "BB001";
                        re.RuleName = "相对于基础库不变图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "相对于基础库不变图斑检查", ErrorType = "三类错误（人工核查）", RuleCode = "BB001", RuleName = "相对于基础库不变图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// BB002 补充材料图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BB002()
        {
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Same shape as MS001, for DLBM '9905'.
                string sql = "SELECT BSM FROM DTBDLTBGX WHERE  TBBSM='" + SqlText(TBBSM) + "' and  DLBM IN ('9905')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        re.CheckObject = "DTBDLTBGX";
                        re.ErrorId = row["BSM"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "补充材料图斑检查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "BB002";
                        re.RuleName = "补充材料图斑检查";

                        rstList.Add(re);
                    }
                }
                AddErrors(rstList);

            }
            catch (Exception ex)
            {
                RuleEntity re = new RuleEntity() { CheckObject = "DTBDLTBGX", ErrorTip = "补充材料图斑检查", ErrorType = "三类错误（人工核查）", RuleCode = "BB002", RuleName = "补充材料图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        /// <summary>
        /// QT303 其他类图斑检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> QT303()
        {
            // The query is built from AllRGError at call time, so the result depends on which
            // other rules have already run. If nothing has been recorded, it reports every parcel
            // of the current TBBSM.
            List<RuleEntity> rstList = new List<RuleEntity>();
            try
            {
                // Builds the exclusion list from every ErrorId in AllRGError, escaping each with
                // SqlText and joining them with ','. For example, ids 11 and 12 give 11','12,
                // which the query then wraps as ('11','12').
                string ids = string.Join("','", AllRGError.Select(x => SqlText(x.ErrorId)).ToArray());
                // An empty AllRGError joins to an empty string, and the first branch then drops
                // the NOT IN clause. Failure entries never reach AllRGError through the rules
                // here, so the parcels of a rule that failed are not excluded and can fall through
                // to QT303.
                string sql = string.IsNullOrEmpty(ids)
                    ? "SELECT BSM FROM DTBDLTBGX where TBBSM='" + SqlText(TBBSM) + "'"
                    : "SELECT BSM FROM DTBDLTBGX where TBBSM='" + SqlText(TBBSM) + "' and bsm not in ('" + ids + "')";
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                if (dt != null)
                {
                    rstList = new List<RuleEntity>();
                    foreach (DataRow row in dt.Rows)
                    {
                        RuleEntity re = new RuleEntity();
                        // QT303 alone tags its entries with CheckObject 'BGFW' instead of
                        // 'DTBDLTBGX'.
                        re.CheckObject = "BGFW";
                        // The lowercase name still finds the BSM column because DataRow lookup by
                        // name falls back to a case-insensitive match. Both fields end up holding
                        // the same BSM.
                        re.ErrorId = row["bsm"]?.ToString();
                        re.BGFWBSM = row["BSM"]?.ToString();
                        re.ErrorTip = "其他类图斑待核查";
                        re.ErrorType = "三类错误（人工核查）";
                        re.RuleCode = "QT303";
                        re.RuleName = "其他类图斑检查";

                        rstList.Add(re);
                    }
                }
                // After this call, the parcels returned here are also in AllRGError, so they are
                // excluded from any later QT303 query built from it.
                AddErrors(rstList);
            }
            catch (Exception ex)
            {
                // As in the other rules, this failure entry is returned to the caller but never
                // added to AllRGError.
                RuleEntity re = new RuleEntity() { CheckObject = "BGFW", ErrorTip = "其他类图斑待核查", ErrorType = "三类错误（人工核查）", RuleCode = "QT303", RuleName = "其他类图斑检查", ErrorId = "规则检查失败：" + ex.Message };
                rstList.Add(re);
            }
            return rstList;
        }

        #endregion
        #endregion

    }
}
