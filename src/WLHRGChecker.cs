/*
 * Runs a named set of rule checks against one parcel record in a SQLite database and reports the
 * name of the first rule that matches. CheckDL and CheckCZC each pass a fixed, ordered list of
 * rule names to DoCheck. DoCheck narrows that list to the rules the caller chose and finds the
 * private method of each name by reflection. Each rule method builds one SQL query keyed on the
 * identifier given at construction, runs it through SQLiteDBOperate, and returns its own name when
 * any row comes back, or null otherwise. The instance holds only the identifier, the database path
 * and the rule filter set in the constructor, so the two checks can be called in any order and
 * more than once.
 */
using Elrozo.RuleCheck.CheckHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Elrozo.RuleCheck
{
    /// <summary>
    /// 基于文件服务的规则引擎
    /// </summary>
    public class WLHRGChecker
    {
        /// <summary>
        /// Quote-escaped identifier, spliced into every rule's WHERE clause as BSM='...'.
        /// </summary>
        private string _bgfwbsm;
        /// <summary>
        /// Database path, passed unchanged to every SQLiteDBOperate call.
        /// </summary>
        private string _dbpath;

        //实际需要被判定的规则集合
        private List<string> _excuteRules { get; set; }

        /// <summary>
        ///带参数构造方法
        /// </summary>
        /// <param name="bgfwsm"></param>
        /// <param name="db"></param>
        public WLHRGChecker(string bgfwsm, string db, List<string> ExcuteRules)
        {
            // Doubling each single quote keeps the value inside the SQL string literal it is
            // pasted into. For example, O'K becomes O''K, which SQLite reads back as O'K. A null
            // identifier stays null.
            _bgfwbsm = bgfwsm == null ? null : bgfwsm.Replace("'", "''");
            _dbpath = db;
            // The list is kept by reference, so if the caller later changes the same list object,
            // that changes which rules DoCheck runs.
            _excuteRules = ExcuteRules;
        }

        /// <summary>
        /// 判定地类图斑规则
        /// </summary>
        /// <returns></returns>
        public string CheckDL()
        {
            try
            {
                // Passing true makes DoCheck stop at the first matching rule, so the result is one
                // rule name or null.
                return DoCheck(DLRuleNames, true);
            }
            catch (Exception)
            {

                // Any exception ends the check with null. That includes a database failure inside
                // a rule, which reflection wraps in TargetInvocationException. Null is also the
                // value returned when no rule matches, so callers cannot tell the two cases apart.
                return null;
            }

        }

        /// <summary>
        /// 判定耕地质量等级规则
        /// </summary>
        /// <returns></returns>
        public string CheckCZC()
        {
            try
            {
                // Same flow as CheckDL but over the quality-grade list: the result is the first
                // matching name from CZCRuleNames, or null.
                return DoCheck(CZCRuleNames, true);
            }
            catch (Exception)
            {

                return null;
            }

        }

        /// <summary>
        /// 具体开展检查
        /// unique:检查到第一个错误后是否返回
        /// </summary>
        /// <param name="ruleNames"></param>
        /// <param name="unique"></param>
        /// <returns></returns>
        private string DoCheck(List<string> ruleNames, bool unique) {

            // A null or empty filter means every rule in ruleNames runs; otherwise only names
            // found in both lists run.
            if (_excuteRules != null && _excuteRules.Count > 0)
            {
                List<string> exceRules = _excuteRules;

                // Intersect keeps the order of ruleNames and drops duplicates, so evaluation order
                // still follows the static list. For example, a filter of GD301, KZST001 applied
                // to DLRuleNames runs KZST001 first, then GD301. Filter names not in ruleNames are
                // ignored.
                ruleNames = ruleNames.Intersect(exceRules).ToList();
            }

            foreach (string rName in ruleNames)
            {
                // The lookup uses the exact, case-sensitive name among private instance methods,
                // so each list entry must match a private method of this class; a name with no
                // method is skipped silently. Rule methods must take no parameters, because Invoke
                // passes none.
                MethodInfo mi = this.GetType().GetMethod(rName, BindingFlags.NonPublic | BindingFlags.Instance);

                //找到规则函数
                if (mi != null)
                {
                    //执行规则检查
                    object o = mi.Invoke(this, null);

                    // Concatenating with an empty string turns a null return into an empty string,
                    // so one emptiness test covers both cases.
                    string result = o + string.Empty;

                    if (!String.IsNullOrEmpty(result))
                    {
                        //返回第一个报错的规则
                        if (unique)
                        {
                            // The first non-empty result wins, which makes list order matter: an
                            // earlier rule shadows any later rule that matches the same parcel.
                            return result;
                        }

                    }
                }
            }
            // Reached when no rule returned a name or the narrowed list was empty.
            return null;
        }

        //地类图斑规则

        #region KZST 空闲生地

        private string KZST001()
        {
            // Returns a row when all of these hold: the parcel has TBLX KZST; its dlbm is 0101,
            // 0102 or 0103 while bgqdlbm is none of those; ddtcbz is empty; zzsxdm is not WG. In
            // addition, the joined DTBDLTBGXGC rows must have a TBBGMJ total over 200 or at least
            // half of tbmj. For example, with real-valued areas, tbmj 300 and a total of 160 give
            // about 0.53 and match, although 160 is not over 200.
            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and TBLX='KZST' and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";

            // Rows are grouped per parcel, so at most one row comes back; only whether a row
            // exists matters.
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            // A null table from the helper counts as no rows, so the rule does not fire.
            if (dt!=null && dt.Rows.Count > 0)
            {
                return "KZST001";
            }

            return null;
        }
        #endregion



        #region  BCGD 不存在地物

        /// <summary>
        /// Same query as KZST001 with TBLX BCGD; this is the second entry in DLRuleNames.
        /// </summary>
        private string BCGD001()
        {

            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and TBLX='BCGD' and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "BCGD001";
            }

            return null;
        }
        #endregion

        #region ZFFL 在建房屋用地
        /// <summary>
        /// Same joined-area query as KZST001, for TBLX ZFFL.
        /// </summary>
        private string ZFFL001()
        {
            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and TBLX='ZFFL' and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";



            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "ZFFL001";
            }

            return null;
        }
        #endregion

        #region CJFK 采建方块
        /// <summary>
        /// Same joined-area query as KZST001, for TBLX CJFK.
        /// </summary>
        private string CJFK001()
        {
            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and TBLX='CJFK' and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";


            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "CJFK001";
            }

            return null;
        }
        #endregion

        #region ZJGCJ 养老院规则，基本与残疾人重合
        /// <summary>
        /// Same joined-area query as KZST001, for TBLX ZJGCJ.
        /// </summary>
        private string ZJGCJ001()
        {
            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and TBLX='ZJGCJ' and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";


            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "ZJGCJ001";
            }

            return null;



        }
        #endregion

        #region XZGD 薪柴林等规则
        private string XZGD001()
        {
            // Unlike the four rules before it, this query has no TBLX filter, so it applies the
            // same class and area test to a parcel of any type. It runs after those rules, so a
            // KZST, BCGD, ZFFL, CJFK or ZJGCJ parcel that passes the test is already reported by
            // its own rule when that rule is executed.
            string sql = "select 1 from DTBDLTBGX A left join DTBDLTBGXGC b " +
                            "on a.bsm=b.BGHTBBSM where A.BSM='" + _bgfwbsm + "' " +
                            "and bgqdlbm not in('0101','0102','0103') and dlbm " +
                            "in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='') and (zzsxdm<>'WG' or zzsxdm is null) " +
                        "group by a.bsm,a.tbmj HAVING sum(TBBGMJ)>200 or sum(TBBGMJ)/a.tbmj>=0.5";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "XZGD001";
            }

            return null;
        }
        #endregion

        #region GQWP 构确未定类图斑规则
        private string GDWP001()
        {
            // Drops the join and the area test. It checks only TBLX GDWP, a dlbm of 0101, 0102 or
            // 0103 and an empty ddtcbz on the parcel row itself.
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='GDWP' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "GDWP001";
            }

            return null;
        }
        /// <summary>
        /// A KZST parcel that failed KZST001's area test still matches here if its dlbm is 0101,
        /// 0102 or 0103 and its ddtcbz is empty.
        /// </summary>
        private string KZST002()
        {
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='KZST' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "KZST002";
            }

            return null;
        }
        /// <summary>
        /// Same parcel-only test as KZST002, for TBLX BCGD.
        /// </summary>
        private string BCGD002()
        {
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='BCGD' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "BCGD002";
            }

            return null;
        }
        /// <summary>
        /// Same parcel-only test, for TBLX ZFFL.
        /// </summary>
        private string ZFFL002()
        {
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='ZFFL' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "ZFFL002";
            }

            return null;
        }
        /// <summary>
        /// Same parcel-only test, for TBLX GJFK.
        /// </summary>
        private string GJFK002()
        {
            string sql = "";
            // The second assignment replaces the empty initial value, so sql holds only the query.
            sql = sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='GJFK' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "GJFK002";
            }

            return null;
        }
        /// <summary>
        /// Same parcel-only test, for TBLX ZJGCJ.
        /// </summary>
        private string ZJGCJ002()
        {
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' " +
                        "and TBLX='ZJGCJ' and dlbm in ('0101','0102','0103') and (ddtcbz is null or ddtcbz='')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "ZJGCJ002";
            }

            return null;
        }
        /// <summary>
        /// 图斑类型为GDWP
        /// </summary>
        /// <returns></returns>
        private string GDWP003()
        {
            // Matches any GDWP parcel whatever its dlbm or ddtcbz. It therefore catches GDWP
            // parcels that GDWP001 skipped because of those two fields.
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' and TBLX='GDWP'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GDWP003";
            }

            return null;
        }

        /// <summary>
        /// 图斑类型为KZST
        /// </summary>
        /// <returns></returns>
        private string KZST003()
        {
            // Same type-only test, for KZST parcels not reported by KZST001 or KZST002.
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' and TBLX='KZST'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "KZST003";
            }

            return null;
        }

        /// <summary>
        /// 图斑类型为BCGD
        /// </summary>
        /// <returns></returns>
        private string BCGD003()
        {
            // Same type-only test, for BCGD parcels not reported by BCGD001 or BCGD002.
            string sql = "select 1 from DTBDLTBGX A where A.BSM='" + _bgfwbsm + "' and TBLX='BCGD'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "BCGD003";
            }

            return null;
        }
        #endregion

        #region ZXHS 自选核实类图斑
        private string ZXHS001()
        {
            // Matches TBLX HSL with DLBM 0303 and an empty ddtcbz. HS001 later tests DLBM 0303
            // alone, so it reports only the 0303 parcels this rule leaves out.
            string sql = "SELECT 1 FROM DTBDLTBGX A WHERE A.BSM='" + _bgfwbsm + "' AND TBLX='HSL' and " +
                "(ddtcbz is null or ddtcbz='') AND  A.DLBM='0303'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");


            if (dt != null && dt.Rows.Count > 0)
            {
                return "ZXHS001";
            }

            return null;
        }
        #endregion

        #region JCGD 监测更到图斑
        private string JCGD001()
        {
            // The conditions on W.JCDL discard parcels without a WYRW row sharing their TBBSM,
            // even though this is a left join. This rule takes TBLX values outside 01, 02, 03, 04
            // and SM, and JCGD002 takes those inside. A parcel with NULL TBLX satisfies neither,
            // because both IN and NOT IN yield NULL for it. DLBM 01 is accepted alongside 0101,
            // 0102 and 0103.
            string sql = "SELECT 1 FROM DTBDLTBGX A LEFT JOIN WYRW W ON A.TBBSM=W.TBBSM WHERE W.JCDL is not null and W.JCDL<>'' AND A.BSM='" + _bgfwbsm + "' AND A.TBLX NOT IN('01','02','03','04','SM') and (ddtcbz is null or ddtcbz='') AND  A.DLBM IN ('0101','0102','0103','01')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JCGD001";
            }
            return null;
        }

        /// <summary>
        /// 线状面地物，只能耕地 文件服务这种是不能检测的，只能数据库检查
        /// </summary>
        /// <returns></returns>
        private string JCGD002()
        {
            // Counterpart of JCGD001 on TBLX: the same WYRW-backed test, restricted to TBLX 01,
            // 02, 03, 04 or SM.
            string sql = "SELECT 1 FROM DTBDLTBGX A LEFT JOIN WYRW W ON A.TBBSM=W.TBBSM WHERE W.JCDL is not null and W.JCDL<>'' AND A.BSM='" + _bgfwbsm + "' AND A.TBLX IN('01','02','03','04','SM') and (ddtcbz is null or ddtcbz='') AND  A.DLBM IN ('0101','0102','0103','01')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JCGD002";
            }
            return null;
        }
        #endregion

        #region DDTC301 自然灾害差异地类图斑
        /// <summary>
        /// DDTCBZ=1301
        /// </summary>
        /// <returns></returns>
        private string DDTC301()
        {
            // Exact match on one DDTCBZ code; DDTC302 to DDTC304 repeat the pattern with 1302,
            // 1303 and 1304.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and DDTCBZ='1301'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC301";
            }

            return null;
        }

        private string DDTC302()
        {
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ='1302'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC302";
            }

            return null;
        }

        private string DDTC303()
        {
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ='1303'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC303";
            }

            return null;
        }


        private string DDTC304()
        {
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ='1304'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC304";
            }

            return null;
        }


        //堆积体
        private string DDTC305()
        {
            // One rule covers two codes, 1306 and 1307. Code 1305 is handled by DL301 further down
            // the list.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ in('1306','1307')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC305";
            }

            return null;
        }

        //全压覆变化图斑
        private string DDTC306()
        {
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ in('1308')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DDTC306";
            }

            return null;
        }
        #endregion

        #region Hcd 核查地图斑
        private string HCD001()
        {

            // Matches on DLBM 0404 alone. GD305 tests 0404 plus an empty ZZSXDM, so when both run
            // in list order, every parcel GD305 would match is reported here first.
            string sql = "SELECT 1 FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DLBM='0404'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "HCD001";
            }

            return null;
        }
        #endregion

        #region DL 滑坡崩塌

        private string DL301()
        {
            // Matches DDTCBZ 1305, the code that the DDTC rules above do not test.
            string sql = "SELECT 1 FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DDTCBZ in('1305')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DL301";
            }

            return null;
        }
        #endregion


        #region 设施农用地 含坑塘

        /// <summary>
        /// 设施农用地判定
        /// </summary>
        /// <returns></returns>
        private string DL302()
        {

            // Matches when DLBM is any listed code; 1004A is listed next to 1004.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  DLBM IN('1001','1002','1003','1004','1004A','1006')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DL302";
            }

            return null;
        }

        private string DL303()
        {

            // The A-suffixed codes 1001A, 1002A and 1003A are not in DL302's list, so they report
            // under DL303.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and DLBM IN('1001A','1002A','1003A')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "DL303";
            }

            return null;
        }
        #endregion

        #region Gd 耕地类图斑判定

        private string GD301()
        {
            // The subquery totals TBBGMJ per BGHTBBSM over two kinds of rows: BGQDLBM 0102 or 0103
            // with BGHDLBM 0101, and BGQDLBM 0103 with BGHDLBM 0102. A parcel with no such rows
            // gets NULL BGMJ, which makes the area test NULL and excludes it. The test needs a
            // share over 0.3 or a total over 2000; with real-valued areas, TBMJ 5000 and BGMJ 1800
            // give 0.36 and match. A.ZZSXDM<>'WG' is not true when ZZSXDM is NULL, so such parcels
            // are excluded here, unlike in GD303.
            string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT " +
                          "BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC " +
                          "WHERE ((BGQDLBM='0102' OR  BGQDLBM='0103') " +
                          "AND BGHDLBM='0101') OR (BGQDLBM='0103' AND BGHDLBM='0102') " +
                          "GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM " +
                          "WHERE  A.BSM='" + _bgfwbsm + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') " +
                          "OR DDTCBZ IS NULL) OR A.DDTCBZ IS NULL) AND  A.ZZSXDM<>'WG' AND A.DLBM IN (" + DLParams.gd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>2000)";




            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GD301";
            }

            return null;
        }

        private string GD302()
        {
            // Same as GD301 with the code pairs reversed: BGQDLBM 0101 with BGHDLBM 0102 or 0103,
            // and BGQDLBM 0102 with BGHDLBM 0103. The area thresholds and other filters are the
            // same.
            string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT " +
                        "BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC " +
                        "WHERE ((BGHDLBM='0102' OR  BGHDLBM='0103') " +
                        "AND BGQDLBM='0101') OR (BGQDLBM='0102' AND BGHDLBM='0103') " +
                        "GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM " +
                        "WHERE  A.BSM='" + _bgfwbsm + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) " +
                        "OR A.DDTCBZ IS NULL) AND  A.ZZSXDM<>'WG' AND A.DLBM IN (" + DLParams.gd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>2000)";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GD302";
            }

            return null;
        }

        private string GD303()
        {
            // DLParams.gd_dlbms is pasted into the IN list as text, so it must be a
            // comma-separated list of quoted SQL literals. This rule and GD304 split the same
            // classes on ZZSXDM: here any value but WG, including NULL.
            string sql = "SELECT 1 FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN (" + DLParams.gd_dlbms + ") AND (zzsxdm<>'WG' or zzsxdm is null) ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GD303";
            }

            return null;
        }


        private string GD304()
        {
            // Takes exactly the gd_dlbms parcels that GD303 leaves out, those with ZZSXDM WG.
            // Because GD303 runs first, only these parcels reach this rule.
            string sql = "SELECT 1 FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN (" + DLParams.gd_dlbms + ") AND zzsxdm='WG' ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GD304";
            }

            return null;
        }

        private string GD305()
        {
            // Besides DLBM 0404, an empty or NULL ZZSXDM is required here.
            string sql = "SELECT 1 FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM='0404' AND (ZZSXDM IS NULL OR ZZSXDM='')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "GD305";
            }

            return null;
        }

        #endregion

        #region SX 设施农用地
        /// <summary>
        /// 设施农用地
        /// </summary>
        /// <returns></returns>
        private string SX301()
        {
            // DLBM LIKE '02%' matches every class code that starts with 02. A NULL TBXHDM counts
            // as empty, so only LQYD parcels are left out.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) " +
                        "AND (DLBM LIKE '02%' OR " +
                        "DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) " +
                        "AND (ZZSXDM='' OR ZZSXDM IS NULL) AND  ifnull(TBXHDM,'') NOT IN ('LQYD')";
            // Parcels in these classes that carry a non-empty ZZSXDM fall through to SX302 and
            // SX303, which match only JKHF and GCHF respectively.
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "SX301";
            }

            return null;
        }




        private string SX302()
        {
            // Same class and DDTCBZ filters as SX301, selecting ZZSXDM JKHF.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) " +
                        "AND (DLBM LIKE '02%' OR " +
                        "DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) " +
                        "AND ZZSXDM='JKHF'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "SX302";
            }

            return null;
        }




        private string SX303()
        {
            // Same filters as SX301, selecting ZZSXDM GCHF. A parcel with any other non-empty
            // ZZSXDM matches none of the three SX rules.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE   BSM='" + _bgfwbsm + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304','1306','1307','1308') OR DDTCBZ IS NULL) " +
                        "AND (DLBM LIKE '02%' OR " +
                        "DLBM in ('0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K')) " +
                        "AND ZZSXDM='GCHF' ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "SX303";
            }

            return null;
        }

        #endregion





        #region JSYD 建设用地判定
        private string JSYD301()
        {
            // DLParams.jsyd_dlbms must form a valid SQL IN list. DLBM 1201 is left to JSYD302.
            // DDTCBZ 1305 is excluded here but not in JSYD302 or JSYD303.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and DLBM IN (" + DLParams.jsyd_dlbms + ") AND DLBM<>'1201' AND (DDTCBZ NOT IN ('1301','1302','1303','1304','1305') OR DDTCBZ IS NULL) ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JSYD301";
            }

            return null;
        }
        //采矿用地判定
        private string JSYD302()
        {

            // The query ends with AND; the next line appends the clause that completes it.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM ='1201' AND ";
            // A NULL DDTCBZ makes NOT IN yield NULL, so the IS NULL branch is what keeps parcels
            // without a code.
            sql += " (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL)  ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JSYD302";
            }

            return null;
        }

        //村庄用地判定
        private string JSYD303()
        {

            // Same structure as JSYD302, for DLBM 1202.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM ='1202' AND ";
            sql += " (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JSYD303";
            }

            return null;
        }

        #endregion


        #region QT非建设用地转其他土地
        #region 1 非建设用地转其他土地
        //交通水利之外其他农用地转交通水利及其他用地：
        private string QT301()
        {
            // The subquery totals TBBGMJ over rows with BGQDLBM in DLParams.nyd_dlbms and BGHDLBM
            // in DLParams.wlyd_dlbms. The parcel's own DLBM must also be in wlyd_dlbms. The
            // threshold is a share over 0.3 or a total of at least 600, so a total of exactly 600
            // matches; with real-valued areas, TBMJ 1000 and BGMJ 400 also match through the 0.4
            // share. A parcel with no such rows gets NULL BGMJ and is excluded.
            string sql = "SELECT BSM FROM DTBDLTBGX A LEFT JOIN (SELECT " +
                          "BGHTBBSM,SUM(TBBGMJ) AS BGMJ FROM DTBDLTBGXGC " +
                          "WHERE BGQDLBM IN (" + DLParams.nyd_dlbms + ") AND BGHDLBM IN (" + DLParams.wlyd_dlbms + ") " +
                          "GROUP BY BGHTBBSM ) B ON A.BSM=B.BGHTBBSM " +
                          "WHERE  A.BSM='" + _bgfwbsm + "' and ((A.DDTCBZ NOT IN ('1301','1302','1303','1304') " +
                          "OR DDTCBZ IS NULL) OR A.DDTCBZ IS NULL) AND   A.DLBM IN (" + DLParams.wlyd_dlbms + ") AND  (B.BGMJ/A.TBMJ>0.3 OR B.BGMJ>=600)";


            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "QT301";
            }

            return null;
        }
        #endregion



        #region 2 水域及水利用地变其他土地

        private string HS001()
        {

            // Tests DLBM 0303 only, with no DDTCBZ or TBLX condition.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM ='0303' ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "HS001";
            }

            return null;
        }



        private string QT302()
        {
            // DLParams.sd_dlbms is pasted in as the IN list. DDTCBZ 1301, 1302, 1303 and 1304 are
            // excluded, while NULL is kept through the IS NULL branch.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and (DDTCBZ NOT IN ('1301','1302','1303','1304') OR DDTCBZ IS NULL) AND DLBM IN (" + DLParams.sd_dlbms + ")";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "QT302";
            }

            return null;
        }

        #endregion




        #region 3 未调查地类变其他土地
        private string MS001()
        {

            // Single-code test on DLBM 9903 with no other condition.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN ('9903')";

            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "MS001";
            }

            return null;
        }

        private string JW001()
        {
            // Single-code test on DLBM 9902 with no other condition.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN ('9902')";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "JW001";
            }

            return null;
        }

        #endregion






        #region 4 零星独立地类变离块地类

        private string BB001()
        {
            // Requires an empty or NULL DDTCBZ as well as DLBM 9904, while BB002 tests 9905 with
            // no DDTCBZ condition.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN ('9904') and (DDTCBZ  = '' or DDTCBZ is null) ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "BB001";
            }

            return null;
        }

        private string BB002()
        {
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE  BSM='" + _bgfwbsm + "' and  DLBM IN ('9905') ";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "BB002";
            }

            return null;
        }

        #endregion

        private string QT303()
        {

            // Returns its name without a query. As the last entry in DLRuleNames, it reports any
            // parcel that no earlier rule matched. CheckDL can then return null only when this
            // rule is filtered out or an exception occurs.
            return "QT303";
        }
        #endregion

        #region CZC 耕地质量等级
        private string CZ001()
        {
            // Matches when CZCTBBH is set and non-empty. As the first entry in CZCRuleNames, it is
            // reported before any of the CZC30x rules.
            string sql = "SELECT BSM FROM DTBDLTBGX WHERE BSM='" + _bgfwbsm + "' and  CZCTBBH<>'' and CZCTBBH is not null";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZ001";
            }

            return null;
        }

        private string CZC301()
        {
            // CZC301 to CZC306 each test one ordered pair of different codes from 201, 202 and 203
            // in BGQCZCSXM and BGHCZCSXM, six pairs in all, so a given pair of values can match
            // only one of them. Here BGQCZCSXM is 201 and BGHCZCSXM is 202.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='202' and bgqczcsxm='201'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC301";
            }

            return null;
        }
        private string CZC302()
        {
            // BGQCZCSXM 201 with BGHCZCSXM 203.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='203' and bgqczcsxm='201'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC302";
            }

            return null;
        }

        private string CZC303()
        {
            // BGQCZCSXM 202 with BGHCZCSXM 201.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='201' and bgqczcsxm='202'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC303";
            }

            return null;
        }
        private string CZC304()
        {
            // BGQCZCSXM 202 with BGHCZCSXM 203.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='203' and bgqczcsxm='202'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC304";
            }

            return null;
        }

        private string CZC305()
        {
            // BGQCZCSXM 203 with BGHCZCSXM 201.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='201' and bgqczcsxm='203'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC305";
            }

            return null;
        }
        private string CZC306()
        {
            // BGQCZCSXM 203 with BGHCZCSXM 202, the last pair in the set.
            string sql = "select gx.bsm from dtbdltbgx gx left join dtbdltbgxgc gc on gx.bsm=gc.bghtbbsm where gx.bsm='" + _bgfwbsm + "' and bghczcsxm='202' and bgqczcsxm='203'";
            DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(_dbpath, sql, "");

            if (dt != null && dt.Rows.Count > 0)
            {
                return "CZC306";
            }

            return null;
        }


        #endregion


        #region 成员定义

        /// <summary>
        /// 地类规则集合
        /// </summary>
        public static List<string> DLRuleNames = new List<string>() {  "KZST001", "BCGD001", "ZFFL001", "CJFK001", "ZJGCJ001", "XZGD001",
                        "GDWP001","KZST002","BCGD002","ZFFL002","GJFK002","ZJGCJ002","GDWP003","KZST003","BCGD003","ZXHS001","JCGD001","JCGD002",
                        "DDTC301","DDTC302","DDTC303","DDTC304","DDTC305","DDTC306","HCD001","DL301","DL302","DL303","GD301","GD302","GD303","GD304","GD305",
                        "SX301","SX302","SX303","JSYD301","JSYD302","JSYD303","QT301","HS001","QT302","MS001","JW001","BB001","BB002","QT303" };


        /// <summary>
        /// 耕地等级规则集合
        /// </summary>
        public static List<string> CZCRuleNames = new List<string>() {  "CZ001","CZC301","CZC302","CZC303","CZC304","CZC305","CZC306"};
        #endregion
    }
}
