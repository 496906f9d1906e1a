/*
 * Runs attribute-logic checks on the rows of the DTBDLTBGX table in a SQLite database, one TBBSM
 * value at a time. Each ExcuteCheck overload passes the rule-code list to StartCheck along with
 * the workspace, path or feature-class map it received. Each rule method builds a SQL query
 * filtered by EscapedTBBSM and runs it through SQLiteDBOperate.Instance against SourcePath. It
 * turns every returned row into a RuleEntity keyed by that row's BSM. A rule method that queries
 * returns null when the table is null or empty, and a list of findings otherwise. On any exception
 * it returns a list holding one entity whose ErrorTip carries the exception message. All queries
 * read the shared TBBSM and SourcePath values, so their results depend on what those hold when the
 * method is called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Elrozo.PluginServiceInterface;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// Rule set for the DTBDLTBGX layer, built on RuleCheckBase_DTB. Every RuleEntity created here
    /// has CheckObject "DTBDLTBGX" and ErrorType "一类错误". Per-row findings set ErrorId from the
    /// row's BSM. Failure entities set ErrorId from TBBSM instead, so the two kinds can be told
    /// apart by that field.
    /// </summary>
    public class TYLBBNLJXCheck_DTB :RuleCheckBase_DTB
    {
        /// <summary>
        /// Rule codes handed to StartCheck by all four ExcuteCheck overloads. Most entries share
        /// their exact name with a public parameterless method below that returns
        /// List&lt;RuleEntity&gt;, so keep an entry and its method in step when renaming either.
        /// The list is a plain instance field, so each instance carries its own copy.
        /// </summary>
        List<string> ruleMethodNames = new List<string>()
        {
            //表内逻辑性
            "BN001" ,//地类编码与地类名称逻辑一致性检查
            "BN002" ,//种植属性代码与种植属性名称逻辑一致性检查
            "BN003" ,//图斑细化代码与图斑细化名称逻辑一致性检查
            //表间逻辑关系
            //地类表
            "DL010" ,
            "DL011" ,
            "DL021" ,
            "DL022" ,
            "DL023" ,
            "DL031" ,
            "DL032" ,
            "DL033" ,
            "DL041" ,
            "DL042" ,
            "DL043" ,
            "DL044" ,
            "DL045" ,
            "DL046" ,
            "DL051" ,
            "DL052" ,
            "DL053" ,
            "DL054" ,
            "DL055" ,
            "DL056" ,
            "DL057" ,
            "XKDW001" ,
            "DL061" ,
            "DL062" ,
            "DL071" ,//判断图斑细化代码和种植属性代码逻辑关系
            "DL072" ,//DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致
            "DL073" ,
            "BN004" ,//单独图层代码与单独图层名称逻辑一致性检查
            "BN005" ,//图层信息不能为空
            //2024集中预检查临时新增关联检查规则
            "DL082" ,//只有铁路和公路路面范围（不含护坡等道路附属设施）可上路面范围层
            "DL083" ,//铁路和公路，必须标注“单独图层代码”为1303或1304或1305
            "DL091" ,//只有地类为水田时，方可标注“水旱轮作”
            "DL092" ,//只有地类为未利用地时，方可标注“农变未”
            "DL101" ,//当地类编码为1202、1006时，用地用海分类字段不可为空
            "DL102" ,//当单独图层代码为1303时，地类编码必须为耕地、建设用地或9904
            "DL103" ,//当地类编码为8801时，单独图层代码必须为1303
            "DL104" ,//当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类。
            "DL081" ,//只有耕地类可填写扣除地类编码
            "DL063" ,//拆除未尽区需按原数据库地类进行上图
            "XH001" ,//河道、湖区、林区、牧区耕地与未耕种属性逻辑性检查
        };

        /// <summary>
        /// 用于拼接SQL的图斑标识码（单引号已转义）
        /// </summary>
        private string EscapedTBBSM => (TBBSM ?? "").Replace("'", "''");

        #region 对外公开的方法
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="sourePath"></param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            // Path-plus-workspace form. The rule list is always this instance's ruleMethodNames,
            // so no overload lets a caller narrow the rules run.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            // Workspace form restricted to the given layer and dataset names. Those two lists go
            // to StartCheck unchanged, and this class applies no filtering of its own.
            return StartCheck(workspace, ruleMethodNames, layerNames, dataSetNames);
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <param name="sourePath"></param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            // Same as the path form, but the layers arrive as a name-to-feature-class dictionary
            // instead of an IWorkspace.
            return StartCheck(sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// 按图斑标识码执行检查
        /// </summary>
        /// <param name="tbbsm"></param>
        /// <param name="sourePath"></param>
        /// <returns></returns>
        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            // Form that also takes a tbbsm value. Every query in the rule methods filters on
            // TBBSM, so this is the entry point that matches a single identifier.
            return StartCheck(tbbsm, sourePath, workspace, ruleMethodNames);
        }
        #endregion


        #region 表内逻辑性
        #region BN001地类编码与地类名称逻辑一致性检查
        /// <summary>
        /// BN001地类编码与地类名称逻辑一致性检查
        /// 判定关系为DLBMDIC这本字典
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BN001()
        {
            // Collects one entity per row whose code and name disagree. It stays empty when every
            // row passes, which is different from the null returned when the query finds no rows.
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
              
                // No filter on empty fields, so every row with this TBBSM is checked. EscapedTBBSM
                // doubles each single quote so the value stays one SQL literal; for example ab'c
                // becomes ab''c. A null TBBSM is turned into an empty string before escaping.
                string sql = $"SELECT BSM,DLBM,DLMC FROM DTBDLTBGX where tbbsm='{EscapedTBBSM}'";
                // The table comes from the database file at SourcePath. Each rule method opens its
                // own query, so results are not shared between rules.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null, not an empty list, signals that the query found no rows or returned no
                // table. A caller combining results must skip null before adding the entries.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // DBNull.ToString() yields an empty string, so a NULL DLBM or DLMC takes part
                    // in the lookup and comparison as an empty string rather than throwing.
                    string dlbm = dr["DLBM"].ToString();
                    string dlmc = dr["DLMC"].ToString();
                    // Two outcomes lead to an error. The code is missing from DLBMDIC, or it is
                    // present but mapped to another name. For example, if DLBMDIC maps code A to
                    // name N, row (A, N) passes, row (A, M) is reported, and row (Z, anything) is
                    // reported when Z is not a key.
                    if (DLParams.DLBMDIC.ContainsKey(dlbm))
                    {
                        // Exact ordinal string comparison, so a name that differs only by trailing
                        // spaces or full-width characters is reported.
                        if (DLParams.DLBMDIC[dlbm] != dlmc)
                        {
                            errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                                BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑地类编码与地类名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN001", RuleName = "地类编码与地类名称逻辑一致性检查" });
                        }
                    }
                    else
                    {
                        // Unknown codes get the same ErrorTip as mismatched names, so the tip
                        // alone does not say which of the two cases fired.
                        errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                            BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑地类编码与地类名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN001", RuleName = "地类编码与地类名称逻辑一致性检查"});
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the query or from reading a row, ends the loop. The
                // rows already added stay in the list, and this failure entity is appended with
                // ErrorId set to TBBSM and no BGFWBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"图斑地类编码与地类名称对应关系不符合要求规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "BN001", RuleName = "地类编码与地类名称逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings, possibly empty. An exception never leaves this method, because
            // it is always converted into a list entry.
            return errorList;

        }
        #endregion


        #region BN002种植属性代码与种植属性名称逻辑一致性检查
        /// <summary>
        /// BN002种植属性代码与种植属性名称逻辑一致性检查
        /// 快速核对，判定关系为ZZSCDIC这本字典 
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BN002()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // Concatenating code and name with || and excluding '' skips rows where both
                // fields are empty; a NULL field counts as ''. For example, 'WG' with '' or NULL
                // gives 'WG' and is checked; '' with '' is skipped.
                string sql = $"SELECT BSM,ZZSXDM,ZZSXMC from DTBDLTBGX  where tbbsm='{EscapedTBBSM}'and ifnull(ZZSXDM,'')||ifnull(ZZSXMC,'') NOT IN('')";
                // The concatenation test means a row with only a code, or only a name, is still
                // checked. A code with no name is compared against the dictionary name as an empty
                // string, and a name with no code looks up the empty-string key.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // A TBBSM whose rows all leave both ZZSXDM and ZZSXMC blank yields no rows here,
                // so this rule returns null for it.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Read with ToString() so a NULL that slipped past the filter becomes an empty
                    // string rather than DBNull.
                    string zzsxdm = dr["ZZSXDM"].ToString();
                    string zzsxmc = dr["ZZSXMC"].ToString();
                    // Codes not present in ZZSCDIC are reported just like mismatched names. The
                    // dictionary is the only source of valid pairs for this rule.
                    if (DLParams.ZZSCDIC.ContainsKey(zzsxdm))
                    {
                        // A code found in ZZSCDIC passes only when ZZSXMC equals the mapped name
                        // exactly, for example code C mapped to name N accepts (C, N) and rejects
                        // (C, N2).
                        if (DLParams.ZZSCDIC[zzsxdm] != zzsxmc)
                        {
                           errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                                BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑种植属性代码与种植属性名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN002", RuleContent = "检查DTBDLTBGX层中种植属性代码与种植属性名称的对应关系是否满足建库方案相关规定。若不符合建库方案要求，认定为错误图斑。", RuleName = "种植属性代码与种植属性名称逻辑一致性检查" });
                        }
                    }
                    else
                    {
                        // This branch sets no RuleContent, unlike the mismatch branch above, so
                        // entities from the two branches differ in that field.
                        errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                            BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑种植属性代码与种植属性名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN002", RuleName = "种植属性代码与种植属性名称逻辑一致性检查" });
                    }
                }

            }
            catch (Exception ex)
            {
                // A failure yields one entity keyed by TBBSM. Findings collected before the
                // exception remain in the list ahead of it.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"图斑种植属性代码与种植属性名称对应关系不符合要求规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "BN002", RuleName =  "种植属性代码与种植属性名称逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the accumulated findings, or an empty list when every checked row matches
            // ZZSCDIC.
            return errorList;
        }
        #endregion

        #region BN003图斑细化代码与图斑细化名称逻辑一致性检查
        /// <summary>
        /// BN003图斑细化代码与图斑细化名称逻辑一致性检查
        /// 快速核对，判定关系为TBXHDMDIC这本字典 
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BN003()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // Same pairing rule as BN002. Rows with both fields empty or NULL are never
                // checked.
                string sql = $"SELECT BSM,TBXHDM,TBXHMC from DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and ifnull(TBXHDM,'')||ifnull(TBXHMC,'') NOT IN ('')";
                // Runs the filtered query. Rows with a code or a name in TBXHDM or TBXHMC reach
                // the loop below.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null is returned both when the database returns no table and when no row passes
                // the blank-pair filter.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // NULL TBXHDM becomes an empty string here and is then looked up as a key in
                    // TBXHDMDIC.
                    string tbxhdm = dr["TBXHDM"].ToString();
                    string tbxhmc = dr["TBXHMC"].ToString();
                    // As in BN002, a missing key and a mismatched name are both reported, with the
                    // same ErrorTip text.
                    if (DLParams.TBXHDMDIC.ContainsKey(tbxhdm))
                    {
                        // A code present in TBXHDMDIC passes only if TBXHMC matches the mapped
                        // name character for character.
                        if (DLParams.TBXHDMDIC[tbxhdm] != tbxhmc)
                        {
                          errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                                BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑图斑细化代码与图斑细化名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN003", RuleContent = "检查DTBDLTBGX层中图斑细化代码与图斑细化名称的对应关系是否满足建库方案相关规定。若不符合建库方案要求，认定为错误图斑。", RuleName = "图斑细化代码与图斑细化名称逻辑一致性检查" });
                        }
                    }
                    else
                    {
                        // Entity for a code absent from TBXHDMDIC. Unlike the mismatch branch, it
                        // carries no RuleContent.
                        errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                            BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑图斑细化代码与图斑细化名称对应关系不符合要求", ErrorType ="一类错误", RuleCode = "BN003", RuleName = "图斑细化代码与图斑细化名称逻辑一致性检查" });
                    }
                }

            }
            catch (Exception ex)
            {
                // Exception path: one entity with ErrorId set to TBBSM and the exception message
                // appended to the tip.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"图斑图斑细化代码与图斑细化名称对应关系不符合要求规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "BN003", RuleName = "图斑细化代码与图斑细化名称逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Findings list, empty when all non-blank pairs match the dictionary.
            return errorList;
        }
        #endregion
        #endregion

        #region 地类表
        #region 耕地
        #region DL010 耕地类图斑“耕地类型”字段必须依据实地情况填写"TT"或"PD"
        /// <summary>
        /// DL010 耕地类图斑“耕地类型”项必须依据实地情况填写"TT"或"PD"
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL010()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // A NULL GDLX is reported like an empty or other value. gd_dlbms is inserted as
                // raw SQL and must already be a quoted, comma-separated list.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM IN ({DLParams.gd_dlbms}) AND (GDLX IS NULL OR GDLX<>'TT' AND GDLX<>'PD')" ;
                // Because AND binds tighter than OR, the GDLX test inside the parentheses means
                // NULL, or neither TT nor PD. So for a DLBM in gd_dlbms, GDLX 'PD' passes while
                // 'XX', '' or NULL is reported.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // No row means every matching row already carries TT or PD, or no row of this
                // TBBSM has a DLBM in gd_dlbms; both return null.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                // Each returned BSM becomes one finding. The query selects only BSM, so no other
                // field is available to the message.
                foreach (DataRow dr in dt.Rows)
                {
                    // RuleContent describes both directions of the GDLX rule. This query covers
                    // only the direction where the DLBM is in gd_dlbms, and DL011 covers the
                    // other.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "耕地类图斑“耕地类型”字段必须依据实地情况填写“TT”或“PD”", 
                        ErrorType ="一类错误", RuleCode = "DL010",
                        RuleContent = "对于调查为耕地类的图斑，耕地类型不为TT 梯田或PD 坡地的，认定为错误图斑。对于图斑地类不为01类，耕地类型不能标记TT和PD的图斑。",
                        RuleName = "耕地类型与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // The failure entity repeats RuleContent and RuleName so it groups with normal
                // findings of this rule.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"耕地类图斑“耕地类型”字段必须依据实地情况填写“TT”或“PD”规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "DL010",
                                        RuleContent = "对于调查为耕地类的图斑，耕地类型不为TT 梯田或PD 坡地的，认定为错误图斑。对于图斑地类不为01类，耕地类型不能标记TT和PD的图斑。",
                                        RuleName =  "耕地类型与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings; an exception never escapes because the catch block converts it
            // into an entry.
            return errorList;

        }
        #endregion


        #region DL011 标记耕地类型的图斑地类编码必须为耕地
        /// <summary>
        /// DL011 标记耕地类型的图斑地类编码必须为耕地
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL011()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Mirror of DL010: a row whose DLBM is outside gd_dlbms but whose GDLX is TT or PD
                // is reported. A NULL DLBM makes NOT IN unknown, so such a row is not reported
                // here. gd_dlbms is spliced in as raw SQL, like in DL010.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM not IN ({DLParams.gd_dlbms}) AND GDLX IN ('TT','PD')";
                // Query against SourcePath; each rule method issues its own independent query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no row breaks the rule, so callers must treat null as no findings.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per returned BSM, with BGFWBSM equal to ErrorId.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "标记耕地类型的图斑地类编码必须为耕地", 
                        ErrorType ="一类错误", RuleCode = "DL011",
                        RuleContent = "对于耕地类型为TT 梯田或PD 坡地的，若地类编码不为01类，认定为错误图斑",
                        RuleName = "耕地类型与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM; rows already added before the failure stay in
                // the list.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"标记耕地类型的图斑地类编码必须为耕地规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "DL011",
                    RuleContent = "对于耕地类型为TT 梯田或PD 坡地的，若地类编码不为01类，认定为错误图斑",
                    RuleName =  "耕地类型与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Findings, possibly empty.
            return errorList;

        }
        #endregion

        #region DL021 图斑标注恢复属性时，地类编码必须为工作分类中的02类、03类、0403K、0404、0404A及1104类（包括带K地类）
        /// <summary>
        /// DL021 图斑标注恢复属性时，地类编码必须为工作分类中的02类、03类、0403K、0404、0404A及1104类（包括带K地类）
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL021()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
              
                // Only rows with ZZSXDM 'JKHF' or 'GCHF' are tested, against a fixed list of 21
                // accepted DLBM values. For example, JKHF with 0101 is reported, while GCHF with
                // 0404 or 1104K passes. A NULL DLBM makes NOT IN unknown, so such a row is not
                // reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and (ZZSXDM in ('JKHF','GCHF') and DLBM not in('0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0305','0307','0307K','0403K','0404A','1104','1104A','1104K','0404'))";
                // Query results feed the loop below, which only reads BSM.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null signals no rows. Every row carrying JKHF or GCHF then has an accepted DLBM,
                // or none carries those codes.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per row. RuleContent spells out the same 21 accepted codes as
                    // the SQL list, so change both together.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "图斑标注恢复属性时，地类编码必须为工作分类中的02类、03类、0403K、0404、0404A及1104类（包括带K地类）", ErrorType ="一类错误", 
                        RuleContent = "当图斑种植属性代码为JKHF、GCHF时，若地类编码不为0201、0201K、0202、0202K、0203、0203K、0204、0204K、0301、0301K、0302、0302K、0305、0307、0307K、0403K、0404、0404A、1104、1104A、1104K、其中之一，认定为错误图斑",
                        RuleCode = "DL021", RuleName = "恢复属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Failure entity built with the same RuleContent so the rule's text stays
                // consistent across both paths.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"图斑标注恢复属性时，地类编码必须为工作分类中的02类、03类、0403K、0404、0404A及1104类（包括带K地类）规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleContent = "当图斑种植属性代码为JKHF、GCHF时，若地类编码不为0201、0201K、0202、0202K、0203、0203K、0204、0204K、0301、0301K、0302、0302K、0305、0307、0307K、0403K、0404、0404A、1104、1104A、1104K、其中之一，认定为错误图斑",
                                        RuleCode = "DL021", RuleName = "恢复属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings list.
            return errorList;

        }
        #endregion


        #region DL022 图斑地类编码为工作分类中的02类、03类、0404、0404A及1104类时（不包括带K地类），种植属性代码必须为JKHF、GCHF或空
        /// <summary>
        /// DL022 图斑地类编码为工作分类中的02类、03类、0404、0404A及1104类时（不包括带K地类），种植属性代码必须为JKHF、GCHF或空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL022()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Only exact plain codes in the list are tested; K-suffixed codes are left to
                // DL023. NULL ZZSXDM makes NOT IN unknown, so a NULL value is not reported, while
                // '' is explicitly accepted. For example, 0201 with 'WG' is reported, and 0201
                // with '' or 'JKHF' passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and (DLBM IN ('0201','0202','0203','0204','0301','0302','0305','0307','0404A','1104','1104A','0404') AND ZZSXDM NOT in ('JKHF','GCHF',''))";
                // Runs the query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no row violates the rule for this TBBSM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Finding carries ErrorTip but no RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "图斑地类编码为工作分类中的02类、03类、0404、0404A及1104类时（不包括带K地类），种植属性代码必须为JKHF、GCHF或空", 
                        ErrorType ="一类错误",
                        RuleCode = "DL022", RuleName = "恢复属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"图斑地类编码为工作分类中的02类、03类、0404、0404A及1104类时（不包括带K地类），种植属性代码必须为JKHF、GCHF或空规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleCode = "DL022",  RuleName = "恢复属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings, possibly empty.
            return errorList;

        }
        #endregion


        #region DL023 图斑地类编码为带K地类时，种植属性代码必须为JKHF或GCHF
        /// <summary>
        /// DL023 图斑地类编码为带K地类时，种植属性代码必须为JKHF或GCHF
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL023()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Any value other than JKHF and GCHF is reported, NULL included.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM IN ('0201K','0202K','0203K','0204K','0301K','0302K','0307K','0403K','1104K') AND (ZZSXDM IS NULL OR ZZSXDM<>'JKHF' AND ZZSXDM<>'GCHF') ";
                // Unlike DL022, a NULL ZZSXDM is reported here. For example, 0201K with NULL or ''
                // is reported, and 0201K with 'GCHF' passes.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every K-coded row carries JKHF or GCHF.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per returned BSM, without RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图斑地类编码为带K地类时，种植属性代码必须为JKHF或GCHF", ErrorType ="一类错误", RuleCode = "DL023", RuleName =  "恢复属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity with the message appended to the tip.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"图斑地类编码为带K地类时，种植属性代码必须为JKHF或GCHF规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", RuleCode = "DL023", RuleName = "恢复属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL031 地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一
        /// <summary>
        /// DL031  地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL031()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {  //当 DLBM NOT 01类 种植属性码为 WG LS LLJZ FLS LYFL
                // Two-way check on the 01 codes 0101, 0102 and 0103. A row is reported when it has
                // one of WG, LS, LLJZ, FLS, LYFL but a DLBM outside 01, or a 01 DLBM with any
                // other ZZSXDM. For example, 0201 with 'WG' and 0101 with 'JKHF' are reported, and
                // 0101 with 'LS' passes. A NULL in ZZSXDM or DLBM makes both branches unknown, so
                // such rows are not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and ((DLBM NOT IN ('0101','0102','0103') AND ZZSXDM IN ('WG','LS','LLJZ','FLS','LYFL')) or (DLBM IN ('0101','0102','0103') AND ZZSXDM NOT IN ('WG','LS','LLJZ','FLS','LYFL')))";
                // Runs the combined query; a row matching either branch appears once, because it
                // is a single SELECT.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when neither direction is broken.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Every finding gets the same tip, whichever of the two branches selected the
                    // row.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "种植属性代码为WG、LS、LLJZ、FLS、LYFL时，地类编码需为01类", ErrorType ="一类错误", RuleCode = "DL031", 
                                    RuleContent = "当图斑种植属性代码为WG、LS、LLJZ、FLS、LYFL时，若地类编码不为01类，认定为错误图斑",
                                    RuleName = "种植属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"种植属性代码为WG、LS、LLJZ、FLS、LYFL时，地类编码需为01类规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "DL031", 
                                RuleContent = "当图斑种植属性代码为WG、LS、LLJZ、FLS、LYFL时，若地类编码不为01类，认定为错误图斑",
                                RuleName =  "种植属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL032 地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一
        /// <summary>
        /// DL032  地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL032()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Uses the shared gd_dlbms list rather than the three literal codes in DL031. A
                // row whose DLBM is in both sets can therefore be reported by DL031 and DL032
                // together. A NULL ZZSXDM is not reported, because NOT IN with NULL is unknown.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM IN ({DLParams.gd_dlbms}) AND ZZSXDM NOT IN ('WG','LS','LLJZ','FLS','LYFL') ";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every row with a DLBM in gd_dlbms carries one of the five accepted
                // codes.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一", ErrorType ="一类错误", RuleCode = "DL032", RuleName =  "种植属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity with the message appended.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"地类编码需为01类时，种植属性代码需为WG、LS、LLJZ、FLS、LYFL其中之一规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "DL032", RuleName =  "种植属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion



        #region DL033 非工作分类中的"01类、02类、03类、0403K、0404、0404A及1104类"时，不可填写"种植属性代码"
        /// <summary>
        /// DL033  非工作分类中的"01类、02类、03类、0403K、0404、0404A及1104类"时，不可填写"种植属性代码"
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL033()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // A row is reported when ZZSXDM is non-empty and its DLBM is outside the 24-code
                // list. For example, 1001 with 'WG' is reported. A ZZSXDM of '' or NULL is never
                // reported, because NULL<>'' is unknown.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and (ZZSXDM<>'' and DLBM not in ('0101','0102','0103','0201','0202','0203','0204','0301','0302','0305','0307','0404A','1104','1104A','1104K','0201K','0202K','0203K','0204K','0301K','0302K','0307K','0403K','0404'))";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no row with a filled ZZSXDM falls outside the listed codes.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM. RuleContent lists the accepted codes, so keep it
                    // aligned with the SQL list.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "非工作分类中的01类、02类、03类、0403K、0404、0404A及1104类，不可填写种植属性代码", 
                        ErrorType ="一类错误",
                        RuleContent = "当图斑地类编码为0101、0102、0103、0201、0202、0203、0204、0301、0302、0305、0307、0404A、1104、1104A、0201K、0202K、0203K、0204K、0301K、0302K、0307K、0403K外的其余地类编码，若图斑种植属性代码不为空，认定为错误图斑",
                        RuleCode = "DL033", RuleName = "种植属性代码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity, keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"非工作分类中的01类、02类、03类、0403K、0404A及1104类，不可填写种植属性代码规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleContent = "当图斑地类编码为0101、0102、0103、0201、0202、0203、0204、0301、0302、0305、0307、0404A、1104、1104A、0201K、0202K、0203K、0204K、0301K、0302K、0307K、0403K外的其余地类编码，若图斑种植属性代码不为空，认定为错误图斑",
                                        RuleCode = "DL033", RuleName = "种植属性代码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion
        #endregion





        #region 建设用地及交通图斑
        #region DL041  非工业用地的建设用地，城镇村属性码不可为空，或标注"201A"、"202A"或"203A" 
        /// <summary>
        /// DL041  非工业用地的建设用地，城镇村属性码不可为空，或标注"201A"、"202A"或"203A"
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL041()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // For the 16 listed DLBM values, a row fails when CZCSXM is NULL, '', 201A, 202A
                // or 203A. NULL is tested explicitly, because IN or = alone would skip it. For
                // example, 0701 with '201A' is reported, and 0701 with '202' passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM IN ('05H1','0508','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1004','1005','1201') AND (CZCSXM IS NULL OR CZCSXM='' OR CZCSXM='201A' OR CZCSXM='202A' OR CZCSXM='203A') ";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every listed-code row has an acceptable CZCSXM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM; RuleContent repeats the 16 codes from the SQL.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "非工业用地的建设用地，城镇村属性码不可为空，或标注201A、202A或203A", 
                        ErrorType ="一类错误",
                        RuleCode = "DL041", 
                        RuleContent = "地类编码为05H1、0508、0602、0603、0701、0702、08H1、08H2、08H2A、0809、0810、0810A、09、1004、1005、1201其中之一时，若城镇村属性码为空、201A、202A或203A其中之一时，认定为错误图斑。",
                        RuleName = "城镇村属性码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity carrying the same RuleContent.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"非工业用地的建设用地，城镇村属性码不可为空，或标注201A、202A或203A规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleCode = "DL041", 
                                        RuleContent = "地类编码为05H1、0508、0602、0603、0701、0702、08H1、08H2、08H2A、0809、0810、0810A、09、1004、1005、1201其中之一时，若城镇村属性码为空、201A、202A或203A其中之一时，认定为错误图斑。",
                                        RuleName = "城镇村属性码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL042  工业用地城镇村属性码不可为空
        /// <summary>
        /// DL042  工业用地城镇村属性码不可为空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL042()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Both '' and NULL CZCSXM on 0601 are reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM='0601' AND ifnull(CZCSXM,'')='' ";
                // Only DLBM exactly '0601' is tested.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every 0601 row has a non-empty CZCSXM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, without RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "工业用地城镇村属性码不可为空", ErrorType ="一类错误",  RuleCode = "DL042", RuleName = "城镇村属性码与地类编码逻辑一致性检查"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"工业用地城镇村属性码不可为空规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleCode = "DL042", RuleName = "城镇村属性码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL043  农村宅基地城镇村属性码只能标注“201A”、“202A”或“203A”
        /// <summary>
        /// DL043  农村宅基地城镇村属性码只能标注“201A”、“202A”或“203A” 
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL043()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            return errorList;
        }
        #endregion


        #region DL044  有条件可建房的城镇村属性码只能标注"201B"、"202B"或"203B" 
        /// <summary>
        /// DL044  有条件可建房的城镇村属性码只能标注"201B"、"202B"或"203B"
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL044()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            return errorList;
        }
        #endregion


        #region DL045  常住居民点（已建区）的城镇村属性码只能标注"201"、"202"或"203" 
        /// <summary>
        /// DL045  常住居民点（已建区）的城镇村属性码只能标注"201"、"202"或"203"
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL045()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            return errorList;
        }
        #endregion


        #region DL046  城镇村属性码为201A、202A、203A时，地类编码必须为0601
        /// <summary>
        /// DL046  城镇村属性码为201A、202A、203A时，地类编码必须为0601 
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL046()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // Reverse of DL041's 0601 case: a row whose CZCSXM is 201A, 202A or 203A fails
                // unless its DLBM is 0601. For example, 0702 with '202A' is reported. A NULL DLBM
                // makes NOT IN unknown, so such a row is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM NOT IN ('0601') AND CZCSXM in ('201A','202A','203A')";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract as the other rules: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent restating the rule.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                            BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "城镇村属性码为201A、202A、203A时，地类编码必须为0601", ErrorType ="一类错误",
                                    RuleCode = "DL046", RuleContent = "当城镇村属性码为201A、202A、203A时，地类编码必须为0601", RuleName = "城镇村属性码与地类编码逻辑一致性检查" });
                }
            }
            catch (Exception ex)
            {
                // The failure tip is prefixed with the rule code DL046.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                                        ErrorTip = $"DL046(城镇村属性码为201A、202A、203A时，地类编码必须为0601)规则检查失败：{ex.Message}", 
                                        ErrorType = "一类错误", 
                                        RuleCode = "DL046", RuleContent = "城镇村属性码为201A、202A、203A时，地类编码必须为0601", RuleName = "城镇村属性码与地类编码逻辑一致性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL051 地类编码不为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，不可填写图斑细化标注
        /// <summary>
        ///  DL051 地类编码不为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，不可填写图斑细化标注
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL051()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // A row is reported when TBXHDM is non-empty and its DLBM is outside the 27-code
                // list. For example, 1101 with 'FQ' is reported. '' and NULL TBXHDM both pass, the
                // latter because NULL<>'' is unknown.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DLBM NOT IN ('0101','0102','0103','0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0305','0307','0307K','0401','0403','0403K','0404','0404A','0601','0602','1001','1003') AND TBXHDM<>'' ";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no row with a filled TBXHDM has an unlisted DLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "地类编码不为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，不可填写图斑细化标注", 
                        ErrorType ="一类错误", 
                        RuleContent = "当地类编码不为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，图斑细化标注不为空时，认定为错误图斑。",
                        RuleCode = "DL051", RuleName = "图斑细化标注逻辑性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                    ErrorTip = $"地类编码为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，不可填写图斑细化标注规则检查失败：{ex.Message}", 
                    ErrorType = "一类错误", 
                    RuleContent = "当地类编码不为01类、02类、03类、04类、0601、0602、1001、1003，或属于湿地的，图斑细化标注不为空时，认定为错误图斑。",
                    RuleCode = "DL051", RuleName = "图斑细化标注逻辑性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL052 当图斑细化代码为HDGD、HQGD、LQGD、MQGD、SHGD、SMGD、YJGD时，地类编码必须为01类
        /// <summary>
        ///  DL052 当图斑细化代码为HDGD、HQGD、LQGD、MQGD、SHGD、SMGD、YJGD时，地类编码必须为01类
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL052()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // The TBXHDM values tested here are exactly the five in this IN list, checked
                // against the gd_dlbms set spliced in as raw SQL. For example, 'LQGD' with a DLBM
                // outside gd_dlbms is reported. A NULL DLBM is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM IN ('LQGD','MQGD','SHGD','SMGD','YJGD') AND DLBM NOT IN ({DLParams.gd_dlbms}) ";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every listed-TBXHDM row already has a DLBM in gd_dlbms.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为LQGD、MQGD、SHGD、SMGD、YJGD时，地类编码必须为01类", ErrorType ="一类错误",
                                        RuleCode = "DL052", RuleName = "图斑细化标注逻辑性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity with the message appended.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当图斑细化代码为HDGD、HQGD、LQGD、MQGD、SHGD、SMGD、YJGD时，地类编码必须为01类规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL052", RuleName = "图斑细化标注逻辑性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion



        #region DL053 当图斑细化代码为HDGY、GTGY、MTGY、SNGY、BLGY、DLGY的，地类编码必须为0601工业用地
        /// <summary>
        ///  DL053 当图斑细化代码为HDGY、GTGY、MTGY、SNGY、BLGY、DLGY的，地类编码必须为0601工业用地
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL053()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Any of the six TBXHDM values with a DLBM other than exactly '0601' is reported;
                // for example, 'GTGY' with 0602 is reported. A NULL DLBM makes <> unknown, so such
                // a row is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM IN ('HDGY','GTGY','MTGY','SNGY','BLGY','DLGY') AND DLBM<>'0601' ";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every listed-TBXHDM row has DLBM 0601.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为HDGY、GTGY、MTGY、SNGY、BLGY、DLGY的，地类编码必须为0601", ErrorType ="一类错误" ,  RuleCode = "DL053", RuleName = "图斑细化标注逻辑性检查"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当图斑细化代码为HDGY、GTGY、MTGY、SNGY、BLGY、DLGY的，地类编码必须为0601规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL053", RuleName = "图斑细化标注逻辑性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL054 当图斑细化代码为FQ时，地类编码需为0602，1001或1003
        /// <summary>
        ///  DL054 当图斑细化代码为FQ时，地类编码需为0602，1001或1003
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL054()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // 'FQ' rows must have DLBM 0602, 1001 or 1003; for example, 'FQ' with 0601 is
                // reported. The match is exact, so 'fq' in lower case is not tested.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM='FQ' AND DLBM NOT IN ('0602','1001','1003') ";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no FQ row breaks the rule.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为FQ时，地类编码需为0602、1001、1003其中之一", 
                        ErrorType ="一类错误",
                        RuleCode = "DL054", RuleName = "图斑细化标注逻辑性检查" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity with the message appended.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"当图斑细化代码为FQ时，地类编码需为0602、1001、1003其中之一规则检查失败：{ex.Message}"
                        , ErrorType = "一类错误",
                        RuleCode = "DL054", RuleName = "图斑细化标注逻辑性检查"  };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion
        #region DL055 当当图斑细化代码为LQYD时，地类编码需为0201、0202、0203、0204其中之一
        /// <summary>
        ///  DL055  当当图斑细化代码为LQYD时，地类编码需为0201、0202、0203、0204其中之一
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL055()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Only the four plain codes pass for 'LQYD', so K-suffixed codes fail; for
                // example, 'LQYD' with 0201K is reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM='LQYD' AND DLBM NOT IN ('0201','0202','0203','0204') ";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every LQYD row has one of the four codes.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为LQYD时，地类编码需为0201、0202、0203、0204", ErrorType ="一类错误" ,
                                        RuleCode = "DL055", RuleName = "图斑细化标注逻辑性检查", RuleContent = "当图斑细化代码为LQYD时，地类编码不为0201、0202、0203、0204的，认定为错误图斑" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当当图斑细化代码为LQYD时，地类编码需为0201、0202、0203、0204规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL055", RuleName = "图斑细化标注逻辑性检查", RuleContent = "当图斑细化代码为LQYD时，地类编码不为0201、0202、0203、0204的，认定为错误图斑" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL056 当当图斑细化代码为GCCD时，地类编码需为04类(不包括0404A)
        /// <summary>
        ///  DL056  当当图斑细化代码为GCCD时，地类编码需为04类(不包括0404A)
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL056()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Accepted codes for 'GCCD' are the six in the list, including the bare '04'.
                // 0404A is absent, so 'GCCD' with 0404A is reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM='GCCD' AND DLBM NOT IN ('04','0401','0402','0403','0403K','0404') ";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every GCCD row has an accepted DLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为GCCD时，地类编码需为04类(不包括0404A)", 
                        ErrorType ="一类错误", 
                        RuleCode = "DL056", RuleContent = "图斑细化代码为GCCD时，地类编码需为04类(不包括0404A)",  RuleName = "图斑细化标注逻辑性检查" });
                }
            }
            catch (Exception ex)
            {
                // The failure tip is prefixed with the rule code DL056.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL056(图斑细化代码为GCCD时，地类编码需为04类(不包括0404A))规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  
                        RuleCode = "DL056", RuleContent = "图斑细化代码为GCCD时，地类编码需为04类(不包括0404A)", RuleName = "图斑细化标注逻辑性检查" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL057 当图斑细化代码为LJTM时，地类编码需为0404、0404A、0301K、0303、0304、0306、0307、0307K、0403K其中之一。
        /// <summary>
        ///  DL057  当图斑细化代码为LJTM时，地类编码需为0404、0404A、0301K、0303、0304、0306、0307、0307K、0403K其中之一。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL057()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // The accepted set is exactly the nine codes in this IN list.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  TBXHDM='LJTM' AND DLBM NOT IN ('0404','0404A','0301K','0303','0304','0306','0307','0307K','0403K') ";
                // Runs the query; for example, 'LJTM' with 0101 is returned.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every LJTM row has one of the nine codes.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为LJTM时，地类编码需为0404、0404A或03类。", ErrorType ="一类错误" ,
                                        RuleCode = "DL057", RuleName = "图斑细化标注逻辑性检查" , RuleContent= "当图斑细化代码为LJTM时，地类编码不为03类、0404、0404A的，认定为错误图斑"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当图斑细化代码为LJTM时，地类编码需为0404、0404A或03类规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL057", RuleName = "图斑细化标注逻辑性检查" , RuleContent= "当图斑细化代码为LJTM时，地类编码不为03类、0404、0404A的，认定为错误图斑"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region XKDW001  线状地物宽度值域检查
        /// <summary>
        ///  XKDW001  线状地物宽度值域检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> XKDW001()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Two-way width check. A row fails when its DLBM is one of 1009, 1101, 1107 or
                // 1107A and XZDWKD is 0 or NULL, or when its DLBM is any other code and XZDWKD is
                // non-zero and not NULL. For example, 1101 with 0 is reported, 0101 with 2.5 is
                // reported, and 0101 with NULL or 0 passes. DISTINCT keeps one finding per BSM if
                // the table repeats a BSM.
                string sql = $"SELECT distinct BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and  ((DLBM IN ('1009','1101','1107','1107A') AND (XZDWKD=0 OR XZDWKD IS NULL)) OR (DLBM NOT IN ('1009','1101','1107','1107A') AND (XZDWKD<>0 and  XZDWKD IS NOT NULL)))";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when all widths match their DLBM category.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per distinct BSM.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "河流水面、干渠和沟渠等线状地物必须填写宽度值（不包括0），其他地类宽度值域必须为0或空值", 
                        ErrorType ="一类错误",
                        RuleCode = "XKDW001",
                        RuleName = "线状地物宽度值域检查", RuleContent = "河流水面、干渠和沟渠等线状地物必须填写宽度值（不包括0），其他地类宽度值域必须为0或空值" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"河流水面、干渠和沟渠等线状地物必须填写宽度值（不包括0），其他地类宽度值域必须为0或空值规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "XKDW001",
                        RuleName =  "线状地物宽度值域检查", RuleContent = "河流水面、干渠和沟渠等线状地物必须填写宽度值（不包括0），其他地类宽度值域必须为0或空值"  };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL061  标记临时用地的图斑，地类编码必须为建设用地
        /// <summary>
        ///  DL061  标记临时用地的图斑，地类编码必须为建设用地
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL061()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // A row with DDTCBZ '1301' must have one of the 27 listed DLBM values. For
                // example, 1301 with 0101 is reported, and 1301 with 1001A passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DDTCBZ='1301' AND DLBM NOT IN ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1001','1002','1003','1004','1005','1007','1008','1009','1109','1001A','1002A','1003A','1004A')  ";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every 1301 row has a listed DLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "标记临时用地的图斑，地类编码必须为建设用地", ErrorType ="一类错误",
                            RuleCode = "DL061", RuleName = "单独图层图斑与地类逻辑性检查",  RuleContent = "当单独图层代码为“1301 临时用地”时，地类必须为建设用地；否则，认定为错误图斑"  });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"标记临时用地的图斑，地类编码必须为建设用地规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL061", RuleName = "单独图层图斑与地类逻辑性检查",  RuleContent = "当单独图层代码为“1301 临时用地”时，地类必须为建设用地；否则，认定为错误图斑"  };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL062  标记拆除未尽区的图斑，地类编码必须为建设用地或设施农用地
        /// <summary>
        ///  DL062  标记拆除未尽区的图斑，地类编码必须为建设用地或设施农用地
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL062()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Same list as DL061 plus '1202', applied to DDTCBZ '1304'. So 1202 passes under
                // 1304 but would be reported under 1301.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and DDTCBZ='1304' AND DLBM NOT IN ('05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1001','1002','1003','1004','1005','1007','1008','1009','1109','1202','1001A','1002A','1003A','1004A')";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every 1304 row has a listed DLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "标记拆除未尽区的图斑，地类编码必须为建设用地或设施农用地", 
                        ErrorType ="一类错误", 
                        RuleCode = "DL062", RuleName = "单独图层图斑与地类逻辑性检查",  RuleContent = "当单独图层代码为“1304 拆除未尽区”时，地类必须为建设用地或设施农用地；否则，认定为错误图斑"  });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"标记拆除未尽区的图斑，地类编码必须为建设用地或设施农用地规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                        RuleCode = "DL062", RuleName = "单独图层图斑与地类逻辑性检查",  RuleContent = "当单独图层代码为“1304 拆除未尽区”时，地类必须为建设用地或设施农用地；否则，认定为错误图斑"  };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL071  当图斑细化代码为LQYD时，种植属性代码必须为空
        /// <summary>
        ///  DL071  当图斑细化代码为LQYD时，种植属性代码必须为空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL071()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Both NULL and '' count as empty ZZSXDM. For example, 'LQYD' with 'WG' is
                // reported, while 'LQYD' with '' passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}'and TBXHDM='LQYD' AND ZZSXDM IS NOT NULL AND ZZSXDM<>''  ";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every LQYD row has an empty ZZSXDM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "当图斑细化代码为LQYD时，种植属性代码必须为空", ErrorType ="一类错误",
                         RuleCode= "DL071", RuleName = "图斑细化代码与种植属性代码逻辑性检查", RuleContent = "当图斑细化代码为LQYD时，种植属性代码必须为空；否则，认定为错误图斑"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当图斑细化代码为LQYD时，种植属性代码必须为空规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误", 
                         RuleCode= "DL071", RuleName = "图斑细化代码与种植属性代码逻辑性检查", RuleContent = "当图斑细化代码为LQYD时，种植属性代码必须为空；否则，认定为错误图斑"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL072  DTBLSYDGX层要素的图斑标识码与图形对应DTBDLTBGX层图斑标识码一致
        /// <summary>
        ///  DL072  DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL072()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Joins each DTBDLTBGX row of this TBBSM to the DTBLSYDGX row with the same BSM.
                // It reports the DTBDLTBGX BSM when that row's GLTBBSM matches no BSM in
                // DTBDLTBGX. When no DTBLSYDGX row joins, GLTBBSM is NULL, NOT IN is unknown, and
                // the row is not reported. The inner subquery scans the whole DTBDLTBGX table, not
                // just this TBBSM.
                string sql = $"select B.BSM from DTBDLTBGX b left join DTBLSYDGX A ON A.BSM =b.bsm WHERE b.tbbsm='{EscapedTBBSM}'and GLTBBSM NOT IN (SELECT BSM FROM DTBDLTBGX)";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every joined GLTBBSM is found in DTBDLTBGX.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // ErrorId is the DTBDLTBGX BSM selected as B.BSM, so the finding points at the
                    // DTBDLTBGX feature.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = "DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致", ErrorType ="一类错误",
                        RuleCode = "DL072", RuleName = "临时用地与地类图斑逻辑性检查",
                        RuleContent = "DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致，若不一致，认定为错误图斑"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM,
                    ErrorTip = $"DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致规则检查失败：{ex.Message}", ErrorType = "一类错误",
                        RuleCode = "DL072", RuleName = "临时用地与地类图斑逻辑性检查",
                        RuleContent = "DTBLSYDGX层要素的关联图斑标识码与图形对应DTBDLTBGX层图斑标识码一致，若不一致，认定为错误图斑"  };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region BN004 单独图层代码与单独图层名称逻辑一致性检查
        /// <summary>
        /// BN004单独图层代码与单独图层名称逻辑一致性检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BN004()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // Code and name are concatenated and matched against the allowed joined strings.
                // For example, '1301' with '临时用地' gives '1301临时用地' and passes, while '1301' with
                // '光伏板区' is reported. Both fields '' gives '' and passes here. A NULL in either
                // field makes the concatenation NULL, so NOT IN is unknown and the row is not
                // reported; BN005 reports both cases.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and DDTCBZ||DDTCMC NOT IN('','一般地类一般地类','1301临时用地','1302光伏板区','1303推土区','1304拆除未尽区','1305路面范围','1306荒草地特征图斑（基础库地类非建设用地、设施农用地）','1307荒草地特征图斑（基础库地类建设用地或设施农用地）','1308翻土特征图斑')";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every pair matches one of the allowed strings or is empty or NULL.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"单独图层代码与单独图层名称对应关系不符合要求", ErrorType ="一类错误", 
                        RuleCode = "BN004", RuleName = "单独图层代码与单独图层名称逻辑一致性检查",  RuleContent = "检查DTBDLTBGX层中单独图层代码与单独图层名称的对应关系是否满足建库方案相关规定。若不符合建库方案要求，认定为错误图斑"  });
                }

            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"单独图层代码与单独图层名称对应关系不符合要求规则检查失败：{ex.Message}", ErrorType = "一类错误", RuleCode = "BN004", RuleName =  "单独图层代码与单独图层名称逻辑一致性检查" ,RuleContent = "检查DTBDLTBGX层中单独图层代码与单独图层名称的对应关系是否满足建库方案相关规定。若不符合建库方案要求，认定为错误图斑" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;
        }
        #endregion

        #region BN005 图层信息不能为空
        /// <summary>
        /// BN005图层信息不能为空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> BN005()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Reports the pairs that BN004 lets pass as empty: both fields '', or either NULL.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and ifnull(DDTCBZ||DDTCMC,'')=''";
                // For example, DDTCBZ NULL with any DDTCMC gives NULL, becomes '' and is reported,
                // while '1301' with '临时用地' is non-empty and passes.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every row has a non-empty concatenated code and name.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"图层信息不能为空", ErrorType ="一类错误",
                        RuleCode ="BN005",RuleName = "单独图层代码与单独图层名称逻辑一致性检查", RuleContent = "图层信息不能为空" });
                }

            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"图层信息不能为空规则检查失败：{ex.Message}", ErrorType = "一类错误",
                        RuleCode ="BN005",RuleName = "单独图层代码与单独图层名称逻辑一致性检查", RuleContent = "图层信息不能为空"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL081 只有耕地类可填写扣除地类编码
        /// <summary>
        /// DL081 只有耕地类可填写扣除地类编码
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL081()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // KCDLBM '' and NULL both pass, the latter because NULL<>'' is unknown. DLBM is
                // tested by prefix, so any code starting with 01 is allowed. SQLite LIKE is
                // case-insensitive for ASCII, so the pattern behaves the same for digits. A NULL
                // DLBM is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and  KCDLBM<>'' and DLBM not like '01%'";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no non-01 row has a KCDLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // This finding sets ErrorId only, so its BGFWBSM is whatever RuleEntity
                    // defaults to.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        ErrorTip = $"只有耕地类可填写扣除地类编码", ErrorType ="一类错误", RuleCode= "DL081", RuleName = "扣除地类编码与地类编码逻辑性检查",
                        RuleContent = "当扣除地类编码不为空时，地类编码必须为01类；否则，认定为错误图斑。" });
                }

            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, ErrorTip = $"只有耕地类可填写扣除地类编码规则检查失败：{ex.Message}", ErrorType = "一类错误",  RuleCode= "DL081", RuleName = "扣除地类编码与地类编码逻辑性检查",
                        RuleContent = "当扣除地类编码不为空时，地类编码必须为01类；否则，认定为错误图斑。"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL082 只有铁路和公路路面范围（不含护坡等道路附属设施）可上路面范围层
        /// <summary>
        /// DL082 只有铁路和公路路面范围（不含护坡等道路附属设施）可上路面范围层
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL082()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // A row with DDTCBZ '1305' must have DLBM exactly 1001 or 1003; for example, 1305
                // with 1001A is reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and  DDTCBZ='1305' and DLBM not in('1001','1003')";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every 1305 row is 1001 or 1003.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"只有铁路和公路路面范围（不含护坡等道路附属设施）可上路面范围层", ErrorType ="一类错误", RuleCode= "DL082", RuleName = "路面范围与地类编码逻辑性检查",
                        RuleContent = "当“单独图层代码”为1305时，若地类编码不为1001或1003（不含A），认定为错误图斑。" });
                }

            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"只有铁路和公路路面范围（不含护坡等道路附属设施）可上路面范围层规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  
                        RuleCode= "DL082", RuleName = "路面范围与地类编码逻辑性检查",
                        RuleContent = "当“单独图层代码”为1305时，若地类编码不为1001或1003（不含A），认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL083 铁路和公路，必须标注“单独图层代码”为1303或1304或1305
        /// <summary>
        /// DL083 铁路和公路，必须标注“单独图层代码”为1303或1304或1305
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL083()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // A NULL DDTCBZ counts as '', so 1001 or 1003 with no layer code is reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and  ifnull(DDTCBZ,'') not in('1303','1304','1305') and DLBM in('1001','1003')";
                // Runs the query; for example, 1003 with DDTCBZ '1301' or NULL is returned, and
                // 1003 with '1305' is not.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every 1001 or 1003 row has 1303, 1304 or 1305.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"铁路和公路，必须标注“单独图层代码”为1303或1304或1305", ErrorType ="一类错误", RuleCode= "DL083", RuleName = "路面范围与地类编码逻辑性检查",
                        RuleContent = "地类编码为1001、1003（不含A），单独图层代码不为1303或1304或1305的，认定为错误图斑。" });
                }

            }
            catch (Exception ex)
            {
                // The failure tip is just the rule code plus the exception message.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL083规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  
                        RuleCode= "DL083", RuleName = "路面范围与地类编码逻辑性检查",
                        RuleContent = "地类编码为1001、1003（不含A），单独图层代码不为1303或1304或1305的，认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL063 拆除未尽区需按原数据库地类进行上图
        /// <summary>
        /// DL063 拆除未尽区需按原数据库地类进行上图
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL063()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // Joins each 1304 row to its DTBDLTBGXGC history rows by BGHTBBSM. It reports the
                // row when the current DLBM and the BGQDLBM are both in jsyd_dlbms or equal 1202,
                // and BGQDLBM differs from BGHDLBM. jsyd_dlbms is spliced in as raw SQL. A row
                // with no history record has NULL t1 fields and drops out, because the comparisons
                // become unknown. A row with several qualifying history records is returned, and
                // reported, once per record.
                string sql = $"SELECT t.BSM FROM DTBDLTBGX t LEFT JOIN DTBDLTBGXGC t1 on t.BSM=t1.BGHTBBSM WHERE t.TBBSM='{EscapedTBBSM}' AND t.DDTCBZ='1304' AND (t.DLBM in ({DLParams.jsyd_dlbms}) or t.DLBM='1202') AND t1.BGQDLBM<>t1.BGHDLBM AND (t1.BGQDLBM in({DLParams.jsyd_dlbms}) or t1.BGQDLBM='1202')";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when no 1304 row meets all the join conditions.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per returned row, which may repeat a BSM as noted above.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"拆除未尽区需按原数据库地类进行上图", ErrorType ="一类错误", RuleCode= "DL063", RuleName = "拆除未尽区还原地类逻辑性检查",
                        RuleContent = "当单独图层代码为“1304 拆除未尽区”时,若地类为建设用地、设施农用地，相应DTBDLTBGXGC层中，变更前地类编码与变更后地类编码需一致；若不一致，变更前地类编码需不为建设用地、设施农用地；否则，认定为错误图斑。" });
                }

            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL063规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  
                        RuleCode= "DL063", RuleName = "拆除未尽区还原地类逻辑性检查",
                        RuleContent = "当单独图层代码为“1304 拆除未尽区”时,若地类为建设用地、设施农用地，相应DTBDLTBGXGC层中，变更前地类编码与变更后地类编码需一致；若不一致，变更前地类编码需不为建设用地、设施农用地；否则，认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL091 只有地类为水田时，方可标注“水旱轮作”
        /// <summary>
        /// DL091 只有地类为水田时，方可标注“水旱轮作”
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL091()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // SQLite identifiers are case-insensitive, so ljlx names the same column in any
                // casing. For example, '水旱轮作' with 0102 is reported. A NULL DLBM is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and ljlx='水旱轮作' and DLBM<>'0101'";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every '水旱轮作' row has DLBM 0101.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"只有地类为水田时，方可标注“水旱轮作”", ErrorType ="一类错误", RuleCode= "DL091", RuleName = "水旱轮作地类逻辑性检查",
                        RuleContent = "当类举类型为“水旱轮作”时，若地类编码不为0101，认定为错误图斑。" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"只有地类为水田时，方可标注“水旱轮作”规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode= "DL091", RuleName = "水旱轮作地类逻辑性检查",
                        RuleContent = "当类举类型为“水旱轮作”时，若地类编码不为0101，认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion
        #region DL092 只有地类为未利用地时，方可标注“农变未”
        /// <summary>
        /// DL092 只有地类为未利用地时，方可标注“农变未”
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL092()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // '农变未' rows must have one of the 11 listed DLBM values. For example, '农变未' with
                // 0101 is reported, and with 1204 it passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and ljlx='农变未' and DLBM not in ('0404','0404A','1101','1102','1105','1106','1108','1204','1205','1206','1207')";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Null when every '农变未' row has a listed DLBM.
                if (dt == null || !(dt.Rows.Count > 0)) return null;
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent repeating the 11 codes.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"只有地类为未利用地时，方可标注“农变未”", 
                        ErrorType ="一类错误", RuleCode= "DL092", RuleName = "农变未地类逻辑性检查",
                        RuleContent = "当类举类型为“农变未”时，若地类编码不为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，认定为错误图斑"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"只有地类为未利用地时，方可标注“农变未”规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode= "DL092", RuleName = "农变未地类逻辑性检查",
                        RuleContent = "当类举类型为“农变未”时，若地类编码不为0404、0404A、1101、1102、1105、1106、1108、1204、1205、1206、1207的，认定为错误图斑"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL101 当地类编码为1202、1006时，用地用海分类字段不可为空
        /// <summary>
        /// DL101 当地类编码为1202、1006时，用地用海分类字段不可为空
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL101()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // ydyhfl and YDYHFL name the same column, because SQLite matches identifiers
                // case-insensitively. Both '' and NULL are reported for DLBM 1202 or 1006.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and DLBM in ('1202','1006') and (ydyhfl='' or YDYHFL is null)";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"当地类编码为1202、1006时，用地用海分类字段不可为空", 
                        ErrorType ="一类错误", RuleCode= "DL101", RuleName = "用地用海分类字段填写",
                        RuleContent = "当地类编码为1202、1006时，用地用海分类字段不可为空"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"当地类编码为1202、1006时，用地用海分类字段不可为空规则检查失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode= "DL101", RuleName = "用地用海分类字段填写" ,
                        RuleContent = "当地类编码为1202、1006时，用地用海分类字段不可为空"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region DL102 当单独图层代码为1303时，地类编码必须为耕地、建设用地或8801、9904
        /// <summary>
        /// DL102 当单独图层代码为1303时，地类编码必须为耕地、建设用地或8801、9904
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL102()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // A 1303 row passes when its DLBM is in the literal list or starts with 05, 06,
                // 07, 08 or 09. For example, 0701 passes through '07%', 9904 passes through the
                // list, and 0301 is reported. A NULL DLBM makes NOT IN unknown, so it is not
                // reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and DLBM not in('0101','0102','0103','1001','1002','1003','1004','1005','1007','1008','1009','1109','8801','9904') AND DLBM NOT like '05%' AND DLBM NOT like '06%' AND DLBM NOT like '07%' AND DLBM NOT like '08%' AND DLBM NOT like '09%' and DDTCBZ = '1303'";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"当单独图层代码为1303时，地类编码必须为耕地、建设用地或8801、9904", 
                        ErrorType ="一类错误", RuleCode= "DL102", RuleName = "推土区下地类检查",
                        RuleContent = "当单独图层代码为1303时，地类编码必须为0101、0102、0103、05-09开头、1001、1002、1003、1004、1005、1007、1008、1009、1109、8801、9904其中之一。否则，认定为错误图斑。"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL102规则执行失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode= "DL102", RuleName = "推土区下地类检查" , 
                        RuleContent = "当单独图层代码为1303时，地类编码必须为0101、0102、0103、05-09、1001、1002、1003、1004、1005、1007、1008、1009、1109、9901其中之一。否则，认定为错误图斑。"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL103 当地类编码为8801其时，单独图层代码必须为1303
        /// <summary>
        /// DL103 当地类编码为8801其时，单独图层代码必须为1303其中之一。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL103()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // 8801 rows need DDTCBZ exactly '1303'; for example, 8801 with '1305' is reported.
                // A NULL DDTCBZ makes NOT IN unknown, so it is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and DLBM ='8801' and DDTCBZ not in('1303')";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"当地类编码为8801其时，单独图层代码必须为1303其中之一。",
                        ErrorType ="一类错误", RuleCode = "DL103", RuleName = "推土区下地类检查",
                        RuleContent = "当地类编码为8801其时，单独图层代码必须为1303其中之一。否则，认定为错误图斑。" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL103规则执行失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode = "DL103", RuleName = "推土区下地类检查",
                        RuleContent = "当地类编码为8801其时，单独图层代码必须为1303、1306、1307、1308其中之一。否则，认定为错误图斑。"};
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion


        #region DL104 当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类
        /// <summary>
        /// DL104 当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> DL104()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
               
                // The DDTCBZ value is compared with the text '一般地类'. For example, 9902 with '1303'
                // is reported. A NULL DDTCBZ makes <> unknown, so it is not reported.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and DLBM in('9902','9903','9904','9905') and DDTCBZ <> '一般地类'";
                // Query against SourcePath.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类。",
                        ErrorType ="一类错误", RuleCode = "DL104", RuleName = "特殊地类单独图层标注检查",
                        RuleContent = "当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类。否则，认定为错误图斑。" });
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"DL104规则执行失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode = "DL104", RuleName = "特殊地类单独图层标注检查",
                        RuleContent = "当地类编码为9902、9903、9904、9905时，单独图层代码必须为一般地类。否则，认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings.
            return errorList;

        }
        #endregion

        #region XH001 河道、湖区、林区、牧区耕地与未耕种属性逻辑性检查
        /// <summary>
        /// XH001 河道、湖区、林区、牧区耕地与未耕种属性逻辑性检查
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> XH001()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // Reports rows whose TBXHDM is HDGD, HQGD, LQGD or MQGD and whose ZZSXDM is
                // exactly 'WG'. For example, 'HQGD' with 'WG' is reported, and with 'LS' it
                // passes.
                string sql = $"SELECT BSM FROM DTBDLTBGX WHERE tbbsm='{EscapedTBBSM}' and TBXHDM in ('HDGD','HQGD','LQGD','MQGD') and ZZSXDM='WG'";
                // Runs the query.
                DataTable dt = SQLiteDBOperate.Instance.ExceDataTable(SourcePath, sql);
                // Same no-rows contract: the block below returns null.
                if (dt == null || !(dt.Rows.Count > 0))
                {
                    return null;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    // One finding per BSM, with RuleContent.
                    errorList.Add(new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = dr["BSM"].ToString() ?? "",//错误ID主要是为了结果导出到GDB后，将错误值一键筛选导出做准备的，这里不存过ID的话，会提示 不是要素类的提示
                        BGFWBSM = dr["BSM"].ToString() ?? "" , ErrorTip = $"当河道、湖区、林区、牧区耕地不得标注未耕种", 
                        ErrorType ="一类错误", RuleCode= "XH001", RuleName = "河道、湖区、林区、牧区耕地与未耕种属性逻辑性检查",
                        RuleContent = "当图斑细化代码为HDGD、HQGD、LQGD、MQGD时，种植属性代码为WG，认定为错误图斑。"});
                }
            }
            catch (Exception ex)
            {
                // Exception entity keyed by TBBSM.
                RuleEntity ruleEntity = new RuleEntity { CheckObject = "DTBDLTBGX", ErrorId = TBBSM, 
                        ErrorTip = $"XH001规则执行失败：{ex.Message}", 
                        ErrorType = "一类错误",  RuleCode = "XH001", RuleName = "河道、湖区、林区、牧区耕地与未耕种属性逻辑性检查",
                        RuleContent = "当图斑细化代码为HDGD、HQGD、LQGD、MQGD时，种植属性代码为WG，认定为错误图斑。" };
                errorList.Add(ruleEntity);
            }
            // Returns the findings, possibly empty.
            return errorList;

        }
        #endregion
        #endregion
        #endregion
    }
}
