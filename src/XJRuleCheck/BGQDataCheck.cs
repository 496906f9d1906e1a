/*
 * Runs attribute and geometry rule checks on ArcObjects polygon features and returns the findings
 * as CheckResult records on the CheckParametr passed in. FeatureCheck takes one feature and picks
 * the full or the reduced attribute routine by the feature class alias, adding geometry checks for
 * one alias; FeatureClassCheck walks every feature of a class with a recycling cursor. An
 * attribute routine copies field values into the shared dltbBGEntity, loads code dictionaries from
 * the project's SQLite dictionary database on first use, then calls rule methods that report
 * through LogicCheck. All findings go into the shared dataCheckResults list, which an entry method
 * must create before any rule or geometry method runs; only FeatureCheck holds a lock while using
 * this state.
 */
using System;
using System.Collections.Generic;
using TALDAVEL.Framework.Utils;
using Elrozo.PluginServiceInterface;
using ESRI.ArcGIS.Geodatabase;
using TALDAVEL.Framework.Utils.ExtensionMethod;
using TALDAVEL.Framework.Utils.Utility;
using TALDAVEL.Framework.Maps;
using TALDAVEL.Framework.Platform;
using System.Data;
using System.Linq;
using TALDAVEL.Framework.DBOperator;
using NetTopologySuite.Dissolve;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using System.Reflection;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using TALDAVEL.Framework.AE.ExtensionMethod;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// 变更图斑数据检查
    /// </summary>
    public class BGQDataCheck
    {
        /// <summary>
        /// Holds the values of the feature under check. Each AssignmentEntity or
        /// AssignmentEntityDTB call replaces it with a new object, and every rule method and
        /// ExecuteGraphicCheck reads from it, so rules must run after the assignment for the same
        /// feature.
        /// </summary>
        private DLTBBGEntity dltbBGEntity = null;
        /// <summary>
        /// Findings of the current call. FeatureCheck and FeatureClassCheck create it afresh and
        /// hand it to CheckParametr.CheckResults; LogicCheck and ExecuteGraphicCheck only append to
        /// it, so calling an Execute method before either entry method finds it null and fails at
        /// the first append.
        /// </summary>
        private List<CheckResult> dataCheckResults = null;
        /// <summary>
        /// Refreshed from the map service at the start of each attribute routine; ZLDW compares its
        /// CODE with the first six characters of ZLDWDM, so that method needs an attribute routine
        /// to have run first.
        /// </summary>
        ProjectInfo projectInfo = null;

        #region 属性检查错误码
        /// <summary>
        /// Base of every attribute error code: each rule call appends a four-character suffix, so
        /// "0004" yields "1001000200000004". Several rules share a suffix, such as "0001" for both
        /// DLBM/DLMC rules and "0023" for both GDPDJB rules.
        /// </summary>
        private string AttributeErrorCode = "100100020000";
        #endregion

        /// <summary>
        /// Code dictionaries loaded lazily, once per instance, by the attribute routines through
        /// GetNoGroupDic. A loaded list starts with a placeholder entry whose CODE and NAME are
        /// empty, so DicFirstOrDefault treats an empty code, or an empty code with an empty name,
        /// as present. A null result leaves the field null, so the load is tried again for the next
        /// feature.
        /// </summary>
        private List<DataDicTionary> DLBMdataDic = null;
        private List<DataDicTionary> TBXHdataDic = null;
        private List<DataDicTionary> ZZSXdataDic = null;
        private List<DataDicTionary> QSXZdataDic = null;
        private List<DataDicTionary> GDPDJBdataDic = null;

        /// <summary>
        /// Written into ErrorLayer of every attribute finding by LogicCheck; the geometry methods
        /// put the same text in as a literal.
        /// </summary>
        public string IDataCheckName
        {
            get { return "BGQDataCheck"; }
        }

        /// <summary>
        /// 单个要素检查
        /// </summary>
        /// <param name="pParm"></param>
        public void FeatureCheck(object pParm)
        {
            // Exceptions here are logged and swallowed, and the CheckResults assignment at the end
            // of the block is then skipped, so the caller sees whatever CheckResults held before.
            try
            {
                // Serialises FeatureCheck calls on one instance, since each call resets
                // dataCheckResults and dltbBGEntity and reads them back; FeatureClassCheck and
                // direct Execute calls do not take this lock.
                lock (this)
                {
                    // A pParm that is not a CheckParametr makes this null, and the DataSource
                    // access on the next line throws into the handler below.
                    var CheckParm = pParm as CheckParametr;
                    // Only a single IFeature is handled here; any other source returns before the
                    // result list is reset or CheckResults is set.
                    if (!(CheckParm.DataSource is IFeature)) return;
                    dataCheckResults = new List<CheckResult>();

                    // The flag test masks one bit, so a CheckType carrying both AttributeCheck and
                    // GraphicCheck runs both blocks. The alias picks the routine: 地类图斑变更层 gets the
                    // full rule set, 单图斑地类图斑更新 gets ExecuteAttributeCheckDTB, and any other alias
                    // gets no attribute rules.
                    if ((CheckParm.CheckType & CheckType.AttributeCheck) == CheckType.AttributeCheck && (CheckParm.DataSource as IFeature).Class.AliasName == "地类图斑变更层")
                    {
                        ExecuteAttributeCheck(CheckParm.DataSource, CheckParm.RuleName);
                    }
                    else if ((CheckParm.CheckType & CheckType.AttributeCheck) == CheckType.AttributeCheck && (CheckParm.DataSource as IFeature).Class.AliasName == "单图斑地类图斑更新")
                    {
                        ExecuteAttributeCheckDTB(CheckParm.DataSource, CheckParm.RuleName);
                    }
                    // Geometry rules run only for the 地类图斑变更层 alias, independently of which
                    // attribute branch ran; ExecuteGraphicCheck reassigns dltbBGEntity from the
                    // same feature.
                    if ((CheckParm.CheckType & CheckType.GraphicCheck) == CheckType.GraphicCheck && (CheckParm.DataSource as IFeature).Class.AliasName == "地类图斑变更层")
                    {
                        ExecuteGraphicCheck(CheckParm.DataSource);
                    }
                    (pParm as CheckParametr).CheckResults = dataCheckResults;
                }
            }
            catch (System.Exception ex)
            {
                LogAPI.Debug("单图层图形检查异常：" + ex.Message);
                LogAPI.Debug(ex);
            }
        }

        /// <summary>
        /// 图层检查
        /// </summary>
        /// <param name="pParm"></param>
        public void FeatureClassCheck(object pParm)
        {
            // Declared outside the try so the finally block can release the COM objects on every
            // exit path.
            IFeature pFeature = null;
            IFeatureCursor pCursor = null;
            try
            {
                var CheckParm = pParm as CheckParametr;
                // A null or wrong-typed parameter returns silently, with nothing written back.
                if (CheckParm == null) return;
                dataCheckResults = new List<CheckResult>();
                // A source that is not an IFeatureClass falls through without setting
                // CheckResults.
                var pFeatureClass = CheckParm.DataSource as IFeatureClass;
                if (pFeatureClass != null)
                {
                    // A null filter selects every row; the true argument asks for a recycling
                    // cursor, which reuses one feature object across NextFeature calls, so
                    // dltbBGEntity.feature is valid only until the next row is fetched.
                    pCursor = pFeatureClass.Search(null, true);
                    while ((pFeature = pCursor.NextFeature()) != null)
                    {
                        // Unlike FeatureCheck, no alias is tested: every feature goes through the
                        // full ExecuteAttributeCheck, and one shared dataCheckResults gathers the
                        // findings of all rows, told apart by ObjectID.
                        if ((CheckParm.CheckType & CheckType.AttributeCheck) == CheckType.AttributeCheck)
                        {
                            ExecuteAttributeCheck(pFeature, CheckParm.RuleName);
                        }
                        if ((CheckParm.CheckType & CheckType.GraphicCheck) == CheckType.GraphicCheck)
                        {
                            ExecuteGraphicCheck(pFeature);
                        }
                    }
                    (pParm as CheckParametr).CheckResults = dataCheckResults;
                }
            }
            catch (System.Exception ex)
            {
                LogAPI.Debug("单图层图形检查异常：" + ex.Message);
                // Failures here are rethrown after logging, whereas FeatureCheck swallows them.
                throw ex;
            }
            finally
            {
                // After a complete loop pFeature is null, so the feature is released here only
                // when an exception leaves the loop mid-row.
                if (pFeature != null) Marshal.ReleaseComObject(pFeature);
                if (pCursor != null) Marshal.ReleaseComObject(pCursor);
            }

        }

        #region 属性检查
        /// <summary>
        /// 执行属性检查
        /// </summary>
        /// <param name="feature"></param>
        public void ExecuteAttributeCheck(object feature, string ruleName = "")
        {
            // Rule order matters: the two DLBM/DLMC rules may end the feature's checks early, and
            // everything after them reads the first two characters of DLBM. ruleName filters only
            // those two gated rules; all later rules run whatever rule is named. Exceptions are
            // logged and rethrown to the caller.
            try
            {
                AssignmentEntity(feature as IFeature);
                if (dltbBGEntity == null) return;
                // Each dictionary is fetched once per instance; every fetch opens the dictionary
                // database in GetDicTypeID and again in GetAllDic, so the first feature can cost
                // up to ten connections.
                if (DLBMdataDic == null) DLBMdataDic = GetNoGroupDic(DicTypeEnum.DLDM);
                if (TBXHdataDic == null) TBXHdataDic = GetNoGroupDic(DicTypeEnum.TBXH);
                if (ZZSXdataDic == null) ZZSXdataDic = GetNoGroupDic(DicTypeEnum.ZZSX);
                if (QSXZdataDic == null) QSXZdataDic = GetNoGroupDic(DicTypeEnum.QSXZ);
                if (GDPDJBdataDic == null) GDPDJBdataDic = GetNoGroupDic(DicTypeEnum.GDPDJB);
                projectInfo = MapsManager.Instance.MapService.GetProjectInfo() as ProjectInfo;

                var badwje = AttributeErrorCode;

                // A whitespace-only DLBM or an empty DLMC records one finding and stops all
                // further rules for this feature, since they rely on DLBM.
                if (ruleName == "地类编码/地类名称不允许为空！" || string.IsNullOrEmpty(ruleName))
                {
                    if (string.IsNullOrWhiteSpace(dltbBGEntity.DLBM) || string.IsNullOrEmpty(dltbBGEntity.DLMC))
                    {
                        LogicCheck("地类编码/地类名称不允许为空！", "地类编码/名称错误！", badwje + "0001", dltbBGEntity.OBJECTID);
                        return;
                    }
                }
                // Each of the two tests runs when its own rule or no rule is named.
                if (ruleName == "地类图斑变更层DLBM和DLMC在第三次全国土地调查工作分类表（最末级分类）中有对应项且匹配！" || string.IsNullOrEmpty(ruleName))
                {
                    // DicFirstOrDefault returns true when no entry matches both code and name, so
                    // true here means the pair is absent: DLBM "0101" with a DLMC different from
                    // the dictionary's name for 0101 is reported and ends the checks.
                    if (DicFirstOrDefault(DLBMdataDic, dltbBGEntity.DLBM, dltbBGEntity.DLMC))
                    {
                        LogicCheck("地类图斑变更层DLBM和DLMC在第三次全国土地调查工作分类表（最末级分类）中有对应项且匹配！", "地类编码/名称错误！", badwje + "0001", dltbBGEntity.OBJECTID);
                        return;
                    }
                }
                // An empty DLBM ends the feature's checks whichever rule is named, as the later
                // rules read its first two characters.
                if (string.IsNullOrWhiteSpace(dltbBGEntity.DLBM)) return;
                // These three run regardless of ruleName and each reports at most one finding for
                // the feature: TBXHDM and CZCSXM through else-if chains, ZZSXDM because its
                // trailing LQYD test is skipped when its chain has already reported under the same
                // Synopsis.
                TBXHDM(dltbBGEntity, badwje + "0004", "图斑细化标注错误");
                ZZSXDM(dltbBGEntity, badwje + "0005", "种植属性标注错误!");
                CZCSXM(dltbBGEntity, badwje + "0007", "城镇村属性码赋值错误！");
                // GDPDJB rules apply only when DLBM starts with "01": an empty value is reported
                // first, so the code-only lookup in the next branch never receives an empty value
                // and cannot match the placeholder entry. Both branches use suffix 0023.
                if (dltbBGEntity.DLBM.Substring(0, 2) == "01" && string.IsNullOrEmpty(dltbBGEntity.GDPDJB))
                {
                    LogicCheck("耕地坡度级别赋值错误！", "耕地坡度级别错误！", badwje + "0023", dltbBGEntity.OBJECTID);
                }
                else if (dltbBGEntity.DLBM.Substring(0, 2) == "01" && DicFirstOrDefault(GDPDJBdataDic, dltbBGEntity.GDPDJB.ToTrim(), "", true))
                {
                    LogicCheck("地类图斑变更层GDPDJB字段取值规范性，字典中不存在！", "耕地坡度级别错误!", badwje + "0023", dltbBGEntity.OBJECTID);
                }
                // GD covers the opposite case, DLBM not starting with "01".
                GD(dltbBGEntity, badwje + "0008", "非耕地类型数据赋值错误！");
                // DLBM values exempt from the small-area rule below; the match is on the whole
                // code.
                List<string> list = new List<string>() { "1001", "1002", "1003", "1004", "1006", "1009", "1101", "1107", "1107A", "1203" };
                // Short-circuit order means SHAPE_Area is parsed only for DLBM outside the list:
                // "1001" with area "12" passes untouched, while "0301" with "25.4" gives 25.4 < 30
                // and a finding with suffix 0013. An empty or non-numeric area makes
                // Convert.ToDecimal throw, which ends the feature's checks through the rethrow.
                // The bool overload skips the finding if one with this Synopsis already exists for
                // the ObjectID.
                LogicCheck(!list.Contains(dltbBGEntity.DLBM) && Convert.ToDecimal(dltbBGEntity.SHAPE_Area) < 30, "存在碎片多边形（要求面积大于30平方米）不检查以下地'1001','1002','1003','1004','1006','1009','1101','1107','1107A','1203'！", "面积小于30，属于碎片多边形！", badwje + "0013", dltbBGEntity.OBJECTID);
                // Project fields, DDTCBZ against DLBM, and the 1003/1303/1305 pairing run last and
                // never end the feature's checks early.
                FeatureXMInfo(dltbBGEntity, badwje + "0014", "项目信息检查！");
                DDTCAndDLBM(dltbBGEntity, badwje + "0015", "单独图层图斑与地类逻辑性检查！");
                LMFWAndDLBM(dltbBGEntity, badwje + "0016", "路面范围与地类编码逻辑性检查！");
            }
            catch (Exception ex)
            {
                LogAPI.Debug("属性检查失败信息：" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Reduced attribute routine for the 单图斑地类图斑更新 alias: it reads fewer fields through
        /// AssignmentEntityDTB and leaves out the GDPDJB and GD rules, otherwise following
        /// ExecuteAttributeCheck step for step, including the early returns and the rules that
        /// ignore ruleName.
        /// </summary>
        public void ExecuteAttributeCheckDTB(object feature, string ruleName = "")
        {
            try
            {
                // AssignmentEntityDTB does not read TBXHMC, GDPDJB, QSXZ or the QSDW/ZLDW fields,
                // so any rule added to this routine must not rely on them.
                AssignmentEntityDTB(feature as IFeature);
                if (dltbBGEntity == null) return;
                if (DLBMdataDic == null) DLBMdataDic = GetNoGroupDic(DicTypeEnum.DLDM);
                if (TBXHdataDic == null) TBXHdataDic = GetNoGroupDic(DicTypeEnum.TBXH);
                if (ZZSXdataDic == null) ZZSXdataDic = GetNoGroupDic(DicTypeEnum.ZZSX);
                if (QSXZdataDic == null) QSXZdataDic = GetNoGroupDic(DicTypeEnum.QSXZ);
                if (GDPDJBdataDic == null) GDPDJBdataDic = GetNoGroupDic(DicTypeEnum.GDPDJB);
                projectInfo = MapsManager.Instance.MapService.GetProjectInfo() as ProjectInfo;

                var badwje = AttributeErrorCode;

                if (ruleName == "地类编码/地类名称不允许为空！" || string.IsNullOrEmpty(ruleName))
                {
                    if (string.IsNullOrWhiteSpace(dltbBGEntity.DLBM) || string.IsNullOrEmpty(dltbBGEntity.DLMC))
                    {
                        LogicCheck("地类编码/地类名称不允许为空！", "地类编码/名称错误！", badwje + "0001", dltbBGEntity.OBJECTID);
                        return;
                    }
                }
                if (ruleName == "地类图斑变更层DLBM和DLMC在第三次全国土地调查工作分类表（最末级分类）中有对应项且匹配！" || string.IsNullOrEmpty(ruleName))
                {
                    if (DicFirstOrDefault(DLBMdataDic, dltbBGEntity.DLBM, dltbBGEntity.DLMC))
                    {
                        LogicCheck("地类图斑变更层DLBM和DLMC在第三次全国土地调查工作分类表（最末级分类）中有对应项且匹配！", "地类编码/名称错误！", badwje + "0001", dltbBGEntity.OBJECTID);
                        return;
                    }
                }
                if (string.IsNullOrWhiteSpace(dltbBGEntity.DLBM)) return;
                TBXHDM(dltbBGEntity, badwje + "0004", "图斑细化标注错误");
                ZZSXDM(dltbBGEntity, badwje + "0005", "种植属性标注错误!");
                CZCSXM(dltbBGEntity, badwje + "0007", "城镇村属性码赋值错误！");
                List<string> list = new List<string>() { "1001", "1002", "1003", "1004", "1006", "1009", "1101", "1107", "1107A", "1203" };
                // Same small-area rule as the full routine, with the same exempt codes and suffix
                // 0013.
                LogicCheck(!list.Contains(dltbBGEntity.DLBM) && Convert.ToDecimal(dltbBGEntity.SHAPE_Area) < 30, "存在碎片多边形（要求面积大于30平方米）不检查以下地'1001','1002','1003','1004','1006','1009','1101','1107','1107A','1203'！", "面积小于30，属于碎片多边形！", badwje + "0013", dltbBGEntity.OBJECTID);
                FeatureXMInfo(dltbBGEntity, badwje + "0014", "项目信息检查！");
                DDTCAndDLBM(dltbBGEntity, badwje + "0015", "单独图层图斑与地类逻辑性检查！");
                LMFWAndDLBM(dltbBGEntity, badwje + "0016", "路面范围与地类编码逻辑性检查！");
            }
            catch (Exception ex)
            {
                LogAPI.Debug("属性检查失败信息：" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 飞入地标识(FRDBS)检查
        /// 1：表示该图斑为飞入地,0：表示该图斑不是飞入地
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void FRDBS(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Accepts only "0" or "1"; the else-if chain reports at most one finding. The later
            // branches take Substring(0, 6) and Substring(0, 12) of QSDWDM and ZLDWDM, so a
            // non-empty code shorter than that throws ArgumentOutOfRangeException rather than
            // being reported.
            if (dltbBGEntity.FRDBS != "0" && dltbBGEntity.FRDBS != "1")
            { LogicCheck("地类图斑变更层FRDBS字段取值规范性，0或者1！", Synopsis, code, dltbBGEntity.OBJECTID); }

            else if (!string.IsNullOrEmpty(dltbBGEntity.QSDWDM) && !string.IsNullOrEmpty(dltbBGEntity.ZLDWDM) && dltbBGEntity.QSDWDM.Substring(0, 6) == dltbBGEntity.ZLDWDM.Substring(0, 6) && (dltbBGEntity.QSXZ == "10" || dltbBGEntity.QSXZ == "20") && dltbBGEntity.FRDBS == "1")
            {
                // Reached for FRDBS "1" when both codes share their first six characters and QSXZ
                // is "10" or "20", e.g. two codes both starting "123456" with QSXZ "10".
                LogicCheck("地类图斑变更层权属和坐落属于同一区县的国有土地飞入地标识不能为1！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (!string.IsNullOrEmpty(dltbBGEntity.QSDWDM) && !string.IsNullOrEmpty(dltbBGEntity.ZLDWDM) && dltbBGEntity.QSDWDM.Substring(0, 12) == dltbBGEntity.ZLDWDM.Substring(0, 12) && dltbBGEntity.FRDBS == "1")
            {
                // Only reached when the previous branch did not fire: codes sharing their first
                // twelve characters with FRDBS "1" are reported whatever QSXZ holds.
                LogicCheck("ZLDWDM前12位与QSDWDM前12位不致,地类图斑变更层FRDBS字段值不能为1！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 城镇村属性码(CZCSXM)赋值错误！
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void CZCSXM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // DLBM codes that must carry a CZCSXM. The else-if chain reports at most one finding:
            // a listed code with empty CZCSXM, then 0601 outside its eight values, then a filled
            // CZCSXM on a code in czcxmworng outside 201 to 205. For example DLBM "1001" with
            // CZCSXM "206" skips the first two branches and is reported by the third.
            List<string> czcsxmlist = new List<string>() { "05H1", "0508", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1004", "1005", "1201" };
            if (czcsxmlist.Contains(dltbBGEntity.DLBM) && string.IsNullOrEmpty(dltbBGEntity.CZCSXM))
            {
                LogicCheck("地类图斑变更层建设用地（05H1、0508、0602、0603、0701、0702、08H1、08H2、08H2A、0809、0810、0810A、09、1004、1005、1201），CZCSXM取值在201、202、203、204、205范围内，不允许为空！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM == "0601")
            {
                // For 0601 an empty CZCSXM is not in this list, so it is reported here too; "201A"
                // passes.
                czcsxmlist = new List<string>() { "201", "202", "203", "204", "205", "201A", "202A", "203A" };
                if (!czcsxmlist.Contains(dltbBGEntity.CZCSXM))
                {
                    LogicCheck("地类图斑变更层工业用地0601，CZCSXM字段取值在201、202、203、201A、202A、203A、204、205范围内！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
            else if (!string.IsNullOrEmpty(dltbBGEntity.CZCSXM))
            {
                List<string> czcxmworng = new List<string>() { "1001", "1002", "1003", "1006", "1007", "1008", "1009", "1109" };
                czcsxmlist = new List<string>() { "201", "202", "203", "204", "205", "" };
                if (czcxmworng.Contains(dltbBGEntity.DLBM) && !czcsxmlist.Contains(dltbBGEntity.CZCSXM))
                {
                    LogicCheck("地类图斑变更层非建设用地、交通运输用地(1001, 1002, 1003, 1006, 1007, 1008, 1009)、水工建筑用地（1109），CZCSXM字段取值在201、202、203、204、205范围内，或取值为空！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
        }

        /// <summary>
        /// 种植属性代码(ZZSXDM)检查！
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void ZZSXDM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Checks ZZSXDM against the dictionary, against DLBM and against TBXHDM. The
            // if/else-if chain reports at most one finding: a mismatched code/name pair, then DLBM
            // starting "01" whose code is not one of the six listed, then nested DLBM groups that
            // apply only when a code is filled.
            List<string> havezzsxdm = new List<string>() { "LS", "FLS", "LYFL", "XG", "LLJZ", "WG" };
            List<string> dlbmlist = null;
            // Both name and code must be filled for the pair test; true from DicFirstOrDefault
            // means no dictionary entry has that code with that name.
            if (!string.IsNullOrEmpty(dltbBGEntity.ZZSXMC) && !string.IsNullOrEmpty(dltbBGEntity.ZZSXDM) && DicFirstOrDefault(ZZSXdataDic, dltbBGEntity.ZZSXDM.ToTrim(), dltbBGEntity.ZZSXMC))
            {
                LogicCheck("地类图斑变更层ZZSXMC与ZZSXDM字段取值匹配！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM.Substring(0, 2) == "01" && !havezzsxdm.Contains(dltbBGEntity.ZZSXDM.ToTrim()))
            {
                // For DLBM starting "01" an empty ZZSXDM is not in the list either, so such
                // features must carry one of the six codes.
                LogicCheck("地类图斑变更层DLBM前2位为01时，ZZSXDM取值在LS、FLS、LYFL、XG、LLJZ、WG范围内!", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (!string.IsNullOrEmpty(dltbBGEntity.ZZSXDM))
            {
                // From here ZZSXDM is non-empty, so for these seven codes only JKHF or GCHF
                // passes; an empty value never reaches this test.
                dlbmlist = new List<string>() { "0301", "0302", "0305", "0307", "0404", "1104", "1104A" };
                havezzsxdm = new List<string>() { "JKHF", "GCHF" };
                if (dlbmlist.Contains(dltbBGEntity.DLBM) && !havezzsxdm.Contains(dltbBGEntity.ZZSXDM.ToTrim()))
                {
                    LogicCheck("地类图斑变更层DLBM为0301、0302、0305、0307、0404、1104、1104A时，ZZSXDM取值在JKHF、GCHF、空范围内！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else
                {
                    // The K-suffixed codes get the same JKHF/GCHF rule; havezzsxdm still holds
                    // those two values.
                    dlbmlist = new List<string>() { "0201K", "0202K", "0203K", "0204K", "0301K", "0302K", "0307K", "0403K", "1104K" };
                    if (dlbmlist.Contains(dltbBGEntity.DLBM) && !havezzsxdm.Contains(dltbBGEntity.ZZSXDM.ToTrim()))
                    {
                        LogicCheck("地类图斑变更层DLBM为0201K、0202K、0203K、0204K、0301K、0302K、0307K、0403K、1104K时，ZZSXDM取值在JKHF、GCHF、空范围内！", Synopsis, code, dltbBGEntity.OBJECTID);
                    }
                    else
                    {
                        // For 0201 to 0204 this rule applies only while TBXHDM is empty; with
                        // TBXHDM filled these codes fall through to the prefix test below, which
                        // does not list 02, so they pass there and only the trailing LQYD test can
                        // report them.
                        dlbmlist = new List<string>() { "0201", "0202", "0203", "0204" };
                        if (dlbmlist.Contains(dltbBGEntity.DLBM) && string.IsNullOrEmpty(dltbBGEntity.TBXHDM) && !havezzsxdm.Contains(dltbBGEntity.ZZSXDM.ToTrim()))
                        {
                            LogicCheck("地类图斑变更层DLBM为0201、0202、0203、0204，且TBXHDM为空时，ZZSXDM取值在JKHF、GCHF、空范围内！", Synopsis, code, dltbBGEntity.OBJECTID);
                        }
                        else
                        {
                            // havezzsxdm is reused as a list of DLBM prefixes and whole codes that
                            // may carry no ZZSXDM at all. DLBM "0603" matches by prefix "06" and
                            // is reported; "0404" matches prefix "04" but is excused by dlbmlist,
                            // and "0303" matches as a whole code.
                            havezzsxdm = new List<string>() { "04", "05", "06", "07", "08", "09", "10", "11", "12", "0303", "0304", "0306", "0402", "0603", "1105", "1106", "1108" };
                            dlbmlist = new List<string>() { "0404", "0403K", "1104", "1104A", "1104K" };
                            if ((havezzsxdm.Contains(dltbBGEntity.DLBM.Substring(0, 2)) || havezzsxdm.Contains(dltbBGEntity.DLBM)) && !dlbmlist.Contains(dltbBGEntity.DLBM))
                            {
                                LogicCheck("地类图斑变更层DLBM前2位为04（不包括0404、0403K)、05、06、07、08、09、10、11（不包括1104、1104A、1104K）、12，或属于湿地的，不允许填写种植属性代码！", Synopsis, code, dltbBGEntity.OBJECTID);
                            }
                        }

                    }
                }
            }
            // Runs after whichever branch above was taken, as a filled ZZSXDM is what it reports;
            // a finding already recorded for the feature under this Synopsis is not repeated.
            if (dltbBGEntity.TBXHDM == "LQYD")
            {
                dlbmlist = new List<string>() { "0201", "0202", "0203", "0204" };
                if (dlbmlist.Contains(dltbBGEntity.DLBM))
                {
                    LogicCheck(!string.IsNullOrEmpty(dltbBGEntity.ZZSXDM), "地类图斑变更层地类为0201、0202、0203、0204，且标注林区种植园用地的不能标注种植属性！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
        }

        /// <summary>
        /// 权属单位
        /// 权属单位代码(QSDWDM)不能为空，长度为19位,必须为纯数值!
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void QSDW(DLTBBGEntity dltbBGEntity, string code, string Synopsis, string ruleName)
        {
            // Runs when its own rule or no rule is named. At most one finding: a missing code or
            // name, then a QSDWDM that is not exactly 19 digits, then a QSDWMC failing the name
            // pattern, whose set includes CJK ideographs U+4E00 to U+9FA5, ASCII letters, digits
            // and round brackets of both widths. An 18-digit code, for example, is reported by the
            // second branch.
            if (ruleName == "地类图斑变更层QSDWDM/QSDWMC不能为空！" || string.IsNullOrEmpty(ruleName))
            {
                if (string.IsNullOrEmpty(dltbBGEntity.QSDWDM) || string.IsNullOrEmpty(dltbBGEntity.QSDWMC))
                {
                    LogicCheck("地类图斑变更层QSDWDM/QSDWMC不能为空！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else if (!Regex.IsMatch(dltbBGEntity.QSDWDM, @"^\d{19}$"))
                {
                    LogicCheck("地类图斑变更层QSDWDM不能为空，长度为19位,必须为纯数值！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else if (!Regex.IsMatch(dltbBGEntity.QSDWMC, @"^[\u4E00-\u9FA5A-Za-z0-9-()（）]+$"))
                {
                    LogicCheck("地类图斑变更层QSDWMC不能为空、不存在特殊字符！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
        }

        /// <summary>
        /// 坐落单位
        /// 坐落单位代码(ZLDWDM)不能为空，长度为19位,必须为纯数值!
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void ZLDW(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Same shape as QSDW without the ruleName gate, plus a county test: once ZLDWDM is 19
            // digits, its first six characters must equal projectInfo.CODE, so CODE "123456"
            // rejects a code starting "654321". projectInfo is set by the attribute routines, so
            // this method relies on one having run.
            if (string.IsNullOrEmpty(dltbBGEntity.ZLDWDM) || string.IsNullOrEmpty(dltbBGEntity.ZLDWMC))
            {
                LogicCheck("地类图斑变更层ZLDWDM/ZLDWMC不能为空！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (!Regex.IsMatch(dltbBGEntity.ZLDWDM, @"^\d{19}$"))
            {
                LogicCheck("地类图斑变更层ZLDWDM不能为空，长度为19位，必须为纯数值！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (projectInfo.CODE != dltbBGEntity.ZLDWDM.Substring(0, 6))
            {
                LogicCheck("地类图斑变更层ZLDWDM前6位为县级行政区代码！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (!Regex.IsMatch(dltbBGEntity.ZLDWMC, @"^[\u4E00-\u9FA5A-Za-z0-9-()（）]+$"))
            {
                LogicCheck("地类图斑变更层ZLDWMC不能为空、不存在特殊字符！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 图斑细化代码TBXHDM检查
        /// 地类为0602、1001、1003时，TBXHDM字段为FQ或空值
        /// DLBM字段为01时，TBXHDM字段取值在HDGD、HQGD、LQGD、MQGD、SHGD、SMGD、YJGD或空范围内。
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void TBXHDM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Semarcation lists two-character prefixes and whole DLBM codes that may carry a TBXH
            // value. The else-if chain gives at most one finding: first a code/name pair missing
            // from the dictionary, then a TBXH value on a DLBM outside both lists ("1101" with
            // TBXHDM "FQ" is reported), then per-class allowed values. DLBM "0603" passes the
            // second branch by whole code and matches none of the later ones, so any value is
            // accepted for it.
            List<string> Semarcation = new List<string>() { "01", "02", "03", "04", "0601", "0602", "1001", "1003", "0303", "0304", "0306", "0402", "0603", "1105", "1106", "1108" };
            if (!string.IsNullOrEmpty(dltbBGEntity.TBXHMC) && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM) && DicFirstOrDefault(TBXHdataDic, dltbBGEntity.TBXHDM, dltbBGEntity.TBXHMC))
            {
                LogicCheck("地类图斑变更层TBXHMC与TBXHDM字段取值匹配！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (!(Semarcation).Contains(dltbBGEntity.DLBM.Substring(0, 2)) && !(Semarcation).Contains(dltbBGEntity.DLBM) && (!string.IsNullOrEmpty(dltbBGEntity.TBXHDM) || !string.IsNullOrEmpty(dltbBGEntity.TBXHMC)))
            {
                LogicCheck("地类图斑变更层DLBM字段前2位非01、02、03、04，且DLBM不在0601、0602、1001、1003取值范围内，或属于湿地的地类，不能进行图斑细化标注！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM == "0601")
            {
                // The empty entry lets 0601 carry no value; the value goes through ToTrim before
                // the lookup.
                Semarcation = new List<string>() { "HDGY", "GTGY", "MTGY", "SNGY", "BLGY", "DLGY", "" };
                if (!Semarcation.Contains(dltbBGEntity.TBXHDM.ToTrim()))
                {
                    LogicCheck("地类图斑变更层工业用地(0601)，TBXHDM字段为HDGY、GTGY、MTGY、SNGY、BLGY、DLGY，或空值！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
            else if ((dltbBGEntity.DLBM == "0602" || dltbBGEntity.DLBM == "1001" || dltbBGEntity.DLBM == "1003") && dltbBGEntity.TBXHDM != "FQ" && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM))
            {
                LogicCheck("地类图斑变更层DLBM为0602、1001、1003时，TBXHDM字段为FQ或空值!", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM.Substring(0, 2) == "01")
            {
                // Prefix tests come after the whole-code tests: for prefix 01 only the seven
                // listed values or empty pass, and prefixes 04 (except 0404), 03 and 02 each allow
                // one value or empty.
                Semarcation = new List<string>() { "HDGD", "HQGD", "LQGD", "MQGD", "SHGD", "SMGD", "YJGD", "" };
                if (!Semarcation.Contains(dltbBGEntity.TBXHDM) && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM))
                {
                    LogicCheck("地类图斑变更层DLBM前2位为01时，TBXHDM字段取值在HDGD、HQGD、LQGD、MQGD、SHGD、SMGD、YJGD或空范围内!", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
            else if (dltbBGEntity.DLBM.Substring(0, 2) == "04" && dltbBGEntity.DLBM != "0404" && dltbBGEntity.TBXHDM != "GCCD" && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM))
            {
                LogicCheck("地类图斑变更层DLBM前2位为04时（不含0404），TBXHDM取值在GCCD、空范围内!", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM.Substring(0, 2) == "03" && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM) && dltbBGEntity.TBXHDM != "LJTM")
            {
                LogicCheck("地类图斑变更层DLBM前2位为03时，TBXHDM取值在LJTM、空范围内!", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DLBM.Substring(0, 2) == "02" && !string.IsNullOrEmpty(dltbBGEntity.TBXHDM) && dltbBGEntity.TBXHDM != "LQYD")
            {
                LogicCheck("地类图斑变更层DLBM前2位为02时，TBXHDM取值在LQYD、空范围内!", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 线状地物宽度XZDWKD检查
        /// 地类图斑变更层铁路、公路、管道用地、农村道路和沟渠等线形地物，线状图斑宽度大于0；非河流、铁路、公路、管道用地、农村道路和沟渠等线形地物，线状图斑宽度等于0。
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void XZDWKD(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Runs only when a width is filled. The pattern passes "12" and "3.5" and reports
            // "3.55". After that, a width above zero is reported for any DLBM outside the second,
            // wider list: DLBM "0101" with "2.0" is reported, while "1101" with "2.0" passes.
            List<string> Semarcation = new List<string>() { "1001", "1002", "1003", "1006", "1007", "1008", "1009", "1109", "1107", "1107A" };
            if (!string.IsNullOrEmpty(dltbBGEntity.XZDWKD))
            {
                if (!Regex.IsMatch(dltbBGEntity.XZDWKD, @"^[0-9]+(.[0-9]{1})?$"))
                { LogicCheck("地类图斑变更层线状地物宽度字段小数位数检查，保留1位小数！", Synopsis, code, dltbBGEntity.OBJECTID); }
                else if (Semarcation.Contains(dltbBGEntity.DLBM) && Convert.ToDouble(dltbBGEntity.XZDWKD) < 0)
                {
                    LogicCheck("地类图斑变更层铁路、公路、管道用地、农村道路和沟渠等线形地物，线状图斑宽度XZDWKD大于0！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else
                {
                    Semarcation = new List<string>() { "1001", "1002", "1003", "1004", "1006", "1007", "1008", "1009", "1109", "1107", "1107A", "1101" };
                    if (!Semarcation.Contains(dltbBGEntity.DLBM) && Convert.ToDouble(dltbBGEntity.XZDWKD) > 0)
                    {
                        LogicCheck("地类图斑变更层非河流、铁路、公路、管道用地、农村道路和沟渠等线形地物，线状图斑宽度XZDWKD等于0，允许为空！", Synopsis, code, dltbBGEntity.OBJECTID);
                    }
                }
            }
        }

        /// <summary>
        /// 描述说明（MSSM）检查
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void MSSM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Only "00" and "01" are accepted; after that, QSXZ "21" or "41" requires "01", so
            // MSSM "00" with QSXZ "21" is reported. At most one finding.
            if (dltbBGEntity.MSSM != "00" && dltbBGEntity.MSSM != "01")
            {
                LogicCheck("地类图斑变更层MSSM字段取值为00或01！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if ((dltbBGEntity.QSXZ == "21" || dltbBGEntity.QSXZ == "41") && dltbBGEntity.MSSM != "01")
            {
                LogicCheck("地类图斑变更层权属性质为21或41，描述说明须为01！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 权属性质（QSXZ）检查
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void QSXZ(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // An empty QSXZ is reported before the lookup, so the placeholder entry in QSXZdataDic
            // never lets it pass; a filled value is looked up by code only, and a code absent from
            // the dictionary is reported.
            if (string.IsNullOrEmpty(dltbBGEntity.QSXZ))
            {
                LogicCheck("地类图斑变更层QSXZ字段取值规范性,不能为空！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (DicFirstOrDefault(QSXZdataDic, dltbBGEntity.QSXZ.ToTrim(), "", true))
            {
                LogicCheck("地类图斑变更层QSXZ字段取值规范性，权属字典中不存在！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 非耕地类型数据不允许填写耕地坡度级别、耕地类型、扣除系数
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void GD(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Only for DLBM not starting "01". GDPDJB and KCXS may hold "0" or nothing and GDLX
            // must be empty; only the first breach is reported. DLBM "0301" with GDPDJB "0", empty
            // GDLX and KCXS "0.1" is reported for KCXS.
            if (dltbBGEntity.DLBM.Substring(0, 2) != "01")
            {
                if (!string.IsNullOrEmpty(dltbBGEntity.GDPDJB) && dltbBGEntity.GDPDJB != "0")
                {
                    LogicCheck("非耕地类型数据不允许填写耕地坡度级别！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else if (!string.IsNullOrEmpty(dltbBGEntity.GDLX))
                {
                    LogicCheck("非耕地类型数据不允许填写耕地类型！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
                else if (!string.IsNullOrEmpty(dltbBGEntity.KCXS) && dltbBGEntity.KCXS != "0")
                {
                    LogicCheck("非耕地类型数据不允许填写扣除系数！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
        }

        /// <summary>
        /// 项目信息检查
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        private void FeatureXMInfo(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // SFXML must be filled; "1" requires all four project fields filled and "0" requires
            // all four blank, so SFXML "0" with XMMC filled is reported. Any other SFXML value
            // passes without further checks.
            if (string.IsNullOrWhiteSpace(dltbBGEntity.SFXML))
            { LogicCheck("“是否项目类”字段不允许为空！", Synopsis, code, dltbBGEntity.OBJECTID); }
            else if (dltbBGEntity.SFXML == "1")
            {
                if (string.IsNullOrWhiteSpace(dltbBGEntity.XMLX) || string.IsNullOrWhiteSpace(dltbBGEntity.XMMC) || string.IsNullOrWhiteSpace(dltbBGEntity.XMBH) || string.IsNullOrWhiteSpace(dltbBGEntity.DKMC))
                {
                    LogicCheck("“是否项目类”字段选择“是”时，项目类型、项目名称、项目编号和地块名称字段不能为空！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
            else if (dltbBGEntity.SFXML == "0")
            {
                if (!string.IsNullOrWhiteSpace(dltbBGEntity.XMLX) || !string.IsNullOrWhiteSpace(dltbBGEntity.XMMC) || !string.IsNullOrWhiteSpace(dltbBGEntity.XMBH) || !string.IsNullOrWhiteSpace(dltbBGEntity.DKMC))
                {
                    LogicCheck("“是否项目类”字段选择“否”时，项目类型、项目名称、项目编号和地块名称字段都为空！", Synopsis, code, dltbBGEntity.OBJECTID);
                }
            }
        }

        /// <summary>
        /// 单独图层代码检查，根据规则单独图层代码为1301，1304进行地类编码检查
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        /// <param name="code"></param>
        private void DDTCAndDLBM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // dlbm holds the codes accepted for DDTCBZ 1301; 1304 also accepts the codes in dlbm1.
            // The quoted list is stripped of its quotes and split, so Contains compares whole
            // elements: DDTCBZ "1304" with DLBM "0101" passes, with "1101" it is reported. Other
            // DDTCBZ values are not checked here.
            List<string> dlbm = new List<string>() { "05H1", "0508", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1001A", "1002A", "1003A", "1004A", "1004", "1005", "1201" };
            string dlbm1 = "'0101','0102','0103','0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0303','0304','0305','0306','0307','0307K','0401','0402','0403','0403K','1006','1103','1104','1104A','1104K','1107','1107A','1202','1203'";
            string[] strDLBM1 = dlbm1.Replace("'", "").Split(',');
            if (dltbBGEntity.DDTCBZ == "1301" && !dlbm.Contains(dltbBGEntity.DLBM))
            {
                LogicCheck("当单独图层代码为“1301 临时用地”时，地类必须为建设用地；否则，认定为错误图斑！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            else if (dltbBGEntity.DDTCBZ == "1304" && (!dlbm.Contains(dltbBGEntity.DLBM) && !strDLBM1.Contains(dltbBGEntity.DLBM)))
            {
                LogicCheck("当单独图层代码为“1304 拆除未尽区”时，地类必须为建设用地或设施农用地；否则，认定为错误图斑。！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }

        /// <summary>
        /// 单独图层代码检查，根据规则单独图层代码为1305或1303，1304进行地类编码检查
        /// </summary>
        /// <param name="dltbBGEntity"></param>
        /// <param name="code"></param>
        private void LMFWAndDLBM(DLTBBGEntity dltbBGEntity, string code, string Synopsis)
        {
            // Three separate tests whose conditions exclude one another, so at most one finding
            // per call: 1305 needs DLBM 1003, DLBM 1003 needs DDTCBZ 1303, 1304 or 1305, and 1303
            // needs a DLBM from dlbm or dlbm1.
            if (dltbBGEntity.DDTCBZ == "1305" && dltbBGEntity.DLBM != "1003")
            {
                LogicCheck("当“单独图层代码”为1305时，若地类编码不为1003，认定为错误图斑！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            if (dltbBGEntity.DLBM == "1003" && !new List<string>() { "1303", "1304", "1305" }.Contains(dltbBGEntity.DDTCBZ))
            {
                LogicCheck("地类编码为1003（不含A），单独图层代码不为1303或1304或1305的，认定为错误图斑！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
            List<string> dlbm = new List<string>() { "05H1", "0508", "0602", "0603", "0701", "0702", "08H1", "08H2", "08H2A", "0809", "0810", "0810A", "09", "1001A", "1002A", "1003A", "1004A", "1004", "1005", "1201" };
            // Unlike DDTCAndDLBM, this list stays one string, so Contains searches for a
            // substring: DLBM "0102" passes because its text appears inside it.
            string dlbm1 = "'0101','0102','0103','01'";
            if (dltbBGEntity.DDTCBZ == "1303" && (!dlbm.Contains(dltbBGEntity.DLBM) && !dlbm1.Contains(dltbBGEntity.DLBM)))
            {
                LogicCheck("当单独图层代码为1303时，地类编码必须为耕地、建设用地。！", Synopsis, code, dltbBGEntity.OBJECTID);
            }
        }
        #endregion

        #region 图形检查
        /// <summary>
        /// 执行图形检查
        /// </summary>
        /// <param name="feature"></param>
        public void ExecuteGraphicCheck(object feature)
        {
            // Reassigns dltbBGEntity from the feature, then runs the simplicity, sharp-angle and
            // narrow-part, and segment-length tests in that order. Any exception is logged and
            // swallowed: findings appended before the failure stay, and the later tests are
            // skipped for this feature.
            try
            {
                AssignmentEntity(feature as IFeature);
                List<CheckResult> resultlist = CheckGeometry(dltbBGEntity.feature);
                if (resultlist != null && resultlist.Count > 0)
                {
                    dataCheckResults.AddRange(resultlist);
                }
                resultlist = AcuteAngle(dltbBGEntity.feature);
                if (resultlist.Count > 0)
                {
                    dataCheckResults.AddRange(resultlist);
                }
                // PointToPoint yields at most one finding and returns null when the average
                // segment length is in range.
                var pResult = PointToPoint(dltbBGEntity.feature);

                if (pResult != null)
                {
                    dataCheckResults.Add(pResult);
                }
            }
            catch (System.Exception ex)
            {
                LogAPI.Debug("变更数据检查异常：" + ex.Message);
                LogAPI.Debug(ex);
            }
        }
        #endregion

        #region -基本属性赋值-
        /// <summary>
        /// 实体赋值
        /// </summary>
        /// <param name="feature"></param>
        private void AssignmentEntity(IFeature feature)
        {
            // Builds a new entity even for a null feature, so dltbBGEntity is never null after
            // this call. Each field is located by name with FindField, which returns -1 for a
            // field the class lacks; reading a value with that index raises an error, which is
            // rethrown, so the layer must carry all these fields.
            dltbBGEntity = new DLTBBGEntity();
            try
            {
                if (feature != null)
                {
                    dltbBGEntity.OBJECTID = feature.OID;
                    var DLBM = feature.Fields.FindField("DLBM");
                    var DLMC = feature.Fields.FindField("DLMC");
                    var QSDWDM = feature.Fields.FindField("QSDWDM");
                    var QSDWMC = feature.Fields.FindField("QSDWMC");
                    var ZLDWDM = feature.Fields.FindField("ZLDWDM");
                    var ZLDWMC = feature.Fields.FindField("ZLDWMC");
                    var GDLX = feature.Fields.FindField("GDLX");
                    var GDPDJB = feature.Fields.FindField("GDPDJB");
                    var TBXHDM = feature.Fields.FindField("TBXHDM");
                    var TBXHMC = feature.Fields.FindField("TBXHMC");
                    var ZZSXDM = feature.Fields.FindField("ZZSXDM");
                    var ZZSXMC = feature.Fields.FindField("ZZSXMC");
                    var KCDLBM = feature.Fields.FindField("KCDLBM");
                    var QSXZ = feature.Fields.FindField("QSXZ");
                    var BZ = feature.Fields.FindField("BZ");
                    var XZDWKD = feature.Fields.FindField("XZDWKD");
                    var FRDBS = feature.Fields.FindField("FRDBS");
                    var MSSM = feature.Fields.FindField("MSSM");
                    var CZCSXM = feature.Fields.FindField("CZCSXM");
                    var KCXS = feature.Fields.FindField("KCXS");
                    var GDDB = feature.Fields.FindField("GDDB");
                    var SHAPE_Area = feature.Fields.FindField("SHAPE_Area");
                    var DDTCBZ = feature.Fields.FindField("DDTCBZ");
                    var DDTCMC = feature.Fields.FindField("DDTCMC");
                    var SFXML = feature.Fields.FindField("SFXML");
                    var XMLX = feature.Fields.FindField("XMLX");
                    var XMMC = feature.Fields.FindField("XMMC");
                    var XMBH = feature.Fields.FindField("XMBH");
                    var DKMC = feature.Fields.FindField("DKMC");

                    dltbBGEntity.iDLBM = DLBM;
                    dltbBGEntity.iDLMC = DLMC;
                    dltbBGEntity.iQSDWDM = QSDWDM;
                    dltbBGEntity.iQSDWMC = QSDWMC;
                    dltbBGEntity.iZLDWDM = ZLDWDM;
                    dltbBGEntity.iZLDWMC = ZLDWMC;
                    dltbBGEntity.iGDLX = GDLX;
                    dltbBGEntity.iGDPDJB = GDPDJB;
                    dltbBGEntity.iTBXHDM = TBXHDM;
                    dltbBGEntity.iTBXHMC = TBXHMC;
                    dltbBGEntity.iZZSXDM = ZZSXDM;
                    dltbBGEntity.iZZSXMC = ZZSXMC;
                    dltbBGEntity.iKCDLBM = KCDLBM;
                    dltbBGEntity.iQSXZ = QSXZ;
                    dltbBGEntity.iBZ = BZ;
                    dltbBGEntity.iXZDWKD = XZDWKD;
                    dltbBGEntity.iFRDBS = FRDBS;
                    dltbBGEntity.iMSSM = MSSM;
                    dltbBGEntity.iCZCSXM = CZCSXM;
                    dltbBGEntity.iKCXS = KCXS;
                    dltbBGEntity.iGDDB = GDDB;
                    dltbBGEntity.iSHAPE_Area = SHAPE_Area;
                    dltbBGEntity.iDDTCBZ = SHAPE_Area;
                    dltbBGEntity.iDDTCMC = SHAPE_Area;
                    dltbBGEntity.iSFXML = SHAPE_Area;
                    dltbBGEntity.iXMLX = SHAPE_Area;
                    dltbBGEntity.iXMMC = SHAPE_Area;
                    dltbBGEntity.iXMBH = SHAPE_Area;
                    dltbBGEntity.iDKMC = SHAPE_Area;

                    // A null field value comes back as DBNull, whose ToString is empty, so the
                    // rules test for empty strings rather than null.
                    dltbBGEntity.DLBM = feature.get_Value(DLBM).ToString().ToTrim();
                    dltbBGEntity.DLMC = feature.get_Value(DLMC).ToString().ToTrim();
                    dltbBGEntity.QSDWDM = feature.get_Value(QSDWDM).ToString().ToTrim();
                    dltbBGEntity.QSDWMC = feature.get_Value(QSDWMC).ToString().ToTrim();
                    dltbBGEntity.ZLDWDM = feature.get_Value(ZLDWDM).ToString().ToTrim();
                    dltbBGEntity.ZLDWMC = feature.get_Value(ZLDWMC).ToString().ToTrim();
                    dltbBGEntity.GDLX = feature.get_Value(GDLX).ToString().ToTrim();
                    dltbBGEntity.GDPDJB = feature.get_Value(GDPDJB).ToString().ToTrim();
                    dltbBGEntity.TBXHDM = feature.get_Value(TBXHDM).ToString().ToTrim();
                    dltbBGEntity.TBXHMC = feature.get_Value(TBXHMC).ToString().ToTrim();
                    dltbBGEntity.ZZSXDM = feature.get_Value(ZZSXDM).ToString().ToTrim();
                    dltbBGEntity.ZZSXMC = feature.get_Value(ZZSXMC).ToString().ToTrim();
                    dltbBGEntity.KCDLBM = feature.get_Value(KCDLBM).ToString().ToTrim();
                    dltbBGEntity.QSXZ = feature.get_Value(QSXZ).ToString().ToTrim();
                    dltbBGEntity.BZ = feature.get_Value(BZ).ToString().ToTrim();
                    dltbBGEntity.XZDWKD = feature.get_Value(XZDWKD).ToString().ToTrim();
                    dltbBGEntity.FRDBS = feature.get_Value(FRDBS).ToString().ToTrim();
                    dltbBGEntity.MSSM = feature.get_Value(MSSM).ToString().ToTrim();
                    dltbBGEntity.CZCSXM = feature.get_Value(CZCSXM).ToString().ToTrim();
                    dltbBGEntity.KCXS = feature.get_Value(KCXS).ToString().ToTrim();
                    dltbBGEntity.GDDB = feature.get_Value(GDDB).ToString().ToTrim();
                    dltbBGEntity.SHAPE_Area = feature.get_Value(SHAPE_Area).ToString().ToTrim();
                    dltbBGEntity.DDTCBZ = feature.get_Value(DDTCBZ).ToString().ToTrim();
                    dltbBGEntity.DDTCMC = feature.get_Value(DDTCMC).ToString().ToTrim();
                    dltbBGEntity.SFXML = feature.get_Value(SFXML).ToString().ToTrim();
                    dltbBGEntity.XMLX = feature.get_Value(XMLX).ToString().ToTrim();
                    dltbBGEntity.XMMC = feature.get_Value(XMMC).ToString().ToTrim();
                    dltbBGEntity.XMBH = feature.get_Value(XMBH).ToString().ToTrim();
                    dltbBGEntity.DKMC = feature.get_Value(DKMC).ToString().ToTrim();

                    // Kept for the geometry methods; when it comes from a recycling cursor, this
                    // object is overwritten by the next row.
                    dltbBGEntity.feature = feature;
                    dltbBGEntity.CheckResult = new List<DataCheckResult>();
                }
            }
            catch (Exception ex) { throw ex; }
        }

        private void AssignmentEntityDTB(IFeature feature)
        {
            // Reads only the eighteen fields used by ExecuteAttributeCheckDTB; the same FindField
            // rule applies to them, and the entity's other values are left unset.
            dltbBGEntity = new DLTBBGEntity();
            try
            {
                if (feature != null)
                {
                    dltbBGEntity.OBJECTID = feature.OID;
                    var DLBM = feature.Fields.FindField("DLBM");
                    var DLMC = feature.Fields.FindField("DLMC");
                    var GDLX = feature.Fields.FindField("GDLX");
                    var TBXHDM = feature.Fields.FindField("TBXHDM");
                    var ZZSXDM = feature.Fields.FindField("ZZSXDM");
                    var ZZSXMC = feature.Fields.FindField("ZZSXMC");
                    var KCDLBM = feature.Fields.FindField("KCDLBM");
                    var BZ = feature.Fields.FindField("BZ");
                    var XZDWKD = feature.Fields.FindField("XZDWKD");
                    var CZCSXM = feature.Fields.FindField("CZCSXM");
                    var SHAPE_Area = feature.Fields.FindField("SHAPE_Area");
                    var DDTCBZ = feature.Fields.FindField("DDTCBZ");
                    var DDTCMC = feature.Fields.FindField("DDTCMC");
                    var SFXML = feature.Fields.FindField("SFXML");
                    var XMLX = feature.Fields.FindField("XMLX");
                    var XMMC = feature.Fields.FindField("XMMC");
                    var XMBH = feature.Fields.FindField("XMBH");
                    var DKMC = feature.Fields.FindField("DKMC");

                    dltbBGEntity.iDLBM = DLBM;
                    dltbBGEntity.iDLMC = DLMC;
                    dltbBGEntity.iGDLX = GDLX;
                    dltbBGEntity.iTBXHDM = TBXHDM;
                    dltbBGEntity.iZZSXDM = ZZSXDM;
                    dltbBGEntity.iZZSXMC = ZZSXMC;
                    dltbBGEntity.iKCDLBM = KCDLBM;
                    dltbBGEntity.iBZ = BZ;
                    dltbBGEntity.iXZDWKD = XZDWKD;
                    dltbBGEntity.iCZCSXM = CZCSXM;
                    dltbBGEntity.iSHAPE_Area = SHAPE_Area;
                    dltbBGEntity.iDDTCBZ = SHAPE_Area;
                    dltbBGEntity.iDDTCMC = SHAPE_Area;
                    dltbBGEntity.iSFXML = SHAPE_Area;
                    dltbBGEntity.iXMLX = SHAPE_Area;
                    dltbBGEntity.iXMMC = SHAPE_Area;
                    dltbBGEntity.iXMBH = SHAPE_Area;
                    dltbBGEntity.iDKMC = SHAPE_Area;

                    dltbBGEntity.DLBM = feature.get_Value(DLBM).ToString().ToTrim();
                    dltbBGEntity.DLMC = feature.get_Value(DLMC).ToString().ToTrim();
                    dltbBGEntity.GDLX = feature.get_Value(GDLX).ToString().ToTrim();
                    dltbBGEntity.TBXHDM = feature.get_Value(TBXHDM).ToString().ToTrim();
                    dltbBGEntity.ZZSXDM = feature.get_Value(ZZSXDM).ToString().ToTrim();
                    dltbBGEntity.ZZSXMC = feature.get_Value(ZZSXMC).ToString().ToTrim();
                    dltbBGEntity.KCDLBM = feature.get_Value(KCDLBM).ToString().ToTrim();
                    dltbBGEntity.BZ = feature.get_Value(BZ).ToString().ToTrim();
                    dltbBGEntity.XZDWKD = feature.get_Value(XZDWKD).ToString().ToTrim();
                    dltbBGEntity.CZCSXM = feature.get_Value(CZCSXM).ToString().ToTrim();
                    dltbBGEntity.SHAPE_Area = feature.get_Value(SHAPE_Area).ToString().ToTrim();
                    dltbBGEntity.DDTCBZ = feature.get_Value(DDTCBZ).ToString().ToTrim();
                    dltbBGEntity.DDTCMC = feature.get_Value(DDTCMC).ToString().ToTrim();
                    dltbBGEntity.SFXML = feature.get_Value(SFXML).ToString().ToTrim();
                    dltbBGEntity.XMLX = feature.get_Value(XMLX).ToString().ToTrim();
                    dltbBGEntity.XMMC = feature.get_Value(XMMC).ToString().ToTrim();
                    dltbBGEntity.XMBH = feature.get_Value(XMBH).ToString().ToTrim();
                    dltbBGEntity.DKMC = feature.get_Value(DKMC).ToString().ToTrim();

                    dltbBGEntity.feature = feature;
                    dltbBGEntity.CheckResult = new List<DataCheckResult>();
                }
            }
            catch (Exception ex) { throw ex; }
        }
        #endregion

        /// <summary>
        /// Unconditional report used by the branch chains: every call appends a finding tagged as
        /// Attribute, with no duplicate check.
        /// </summary>
        private void LogicCheck(string ErrorDesc, string Synopsis, string ErrorCode, int ObjectID)
        {
            dataCheckResults.Add(new CheckResult() { ErrorDesc = ErrorDesc, Synopsis = Synopsis, ErrorCode = ErrorCode, ErrorLayer = IDataCheckName, ObjectID = ObjectID, ErrorType = EnumErrorType.错误, ErrorCategory = "Attribute" });
        }

        /// <summary>
        /// Conditional report: adds nothing when istrue is false, and skips the finding when
        /// dataCheckResults already holds one with the same Synopsis and ObjectID, from either
        /// overload. The check scans the whole list, which in FeatureClassCheck spans all features
        /// read so far.
        /// </summary>
        private void LogicCheck(bool istrue, string ErrorDesc, string Synopsis, string ErrorCode, int ObjectID)
        {
            if (istrue)
            {
                if (!dataCheckResults.Any(x => x.Synopsis == Synopsis && x.ObjectID == ObjectID))
                    dataCheckResults.Add(new CheckResult() { ErrorDesc = ErrorDesc, Synopsis = Synopsis, ErrorCode = ErrorCode, ErrorLayer = IDataCheckName, ObjectID = ObjectID, ErrorType = EnumErrorType.错误, ErrorCategory = "Attribute" });
            }
        }
        #region 字典表管理
        /// <summary>
        /// Maps dictionary type IDs to their alias names; GetDicTypeID adds each ID the first time
        /// it is seen and keeps that first alias.
        /// </summary>
        private Dictionary<string, string> DicTypes = new Dictionary<string, string>();
        /// <summary>
        /// Finds the ID of the Sys_DicManage row whose ALIASNAME equals the enum member's name,
        /// e.g. DicTypeEnum.DLDM is compared with "DLDM". dt starts null, so the database is
        /// queried on every call whatever GetNewDic is. A failed query is logged and the method
        /// returns an empty string, which GetNoGroupDic treats as no dictionary.
        /// </summary>
        public string GetDicTypeID(DicTypeEnum pDicType, bool GetNewDic = false)
        {
            string DicTypeID = string.Empty;
            DataTable dt = null;
            try
            {
                if (dt == null || GetNewDic)
                {
                    IRDBHelper myDBHelp = null;
                    try
                    {
                        // An empty path is only logged; the connection attempt still goes ahead,
                        // and any failure lands in the catch below.
                        string DicDataPath = (MapsManager.Instance.CurrProjectInfo as ProjectInfo).GetDicDataPath();
                        if (string.IsNullOrWhiteSpace(DicDataPath))
                        {
                            LogAPI.Debug("GetDicDataPath 获取失败");
                        }
                        myDBHelp = RDBFactory.CreateDbHelper("Data Source=" + DicDataPath, DatabaseType.SqliteDB);
                        string sql = "select ID,ALIASNAME from Sys_DicManage ";
                        dt = myDBHelp.ExecuteDatatable("DicType", sql, true);
                    }
                    catch (Exception exc)
                    {
                        LogAPI.Debug(exc);
                    }
                    finally
                    {
                        if (myDBHelp != null)
                        {
                            myDBHelp.DisConnect();
                        }
                    }
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Rows with a null ID are skipped; if several rows match the alias, the
                        // last one wins.
                        if (row[0] != null && !(row[0] is System.DBNull))
                        {
                            if (row[1].ToString() == pDicType.ToString())
                                DicTypeID = row[0].ToString();
                            if (DicTypes.ContainsKey(row[0].ToString()))
                            {
                                continue;
                            }
                            DicTypes.Add(row[0].ToString(), row[1].ToString());
                        }
                    }
                }
                return DicTypeID;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                // The table is cleared only after its rows have been copied into DicTypeID and
                // DicTypes.
                if (dt != null)
                {
                    dt.Clear(); dt.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取当前不分组的全部字典 list
        /// </summary>
        /// <param name="pDicType"></param>
        /// <param name="dicList"></param>
        /// <returns></returns>
        public List<DataDicTionary> GetNoGroupDic(DicTypeEnum pDicType, List<DataDicTionary> dicList = null)
        {
            // Returns null when the type ID is not found or no entry belongs to it; otherwise a
            // list that starts with a placeholder of empty CODE, NAME and DisplayName, followed by
            // the entries whose OWNERDIC equals the ID, in the CODE order GetAllDic gives. With ID
            // "7" and entries A and B owned by it, the result is placeholder, A, B. A null or
            // empty dicList makes it read every entry from the database.
            List<DataDicTionary> result = null;
            try
            {
                string DicTypeID = GetDicTypeID(pDicType);
                if (string.IsNullOrWhiteSpace(DicTypeID))
                    return result;

                List<DataDicTionary> dataDicTionaries = dicList;
                if (dicList == null || dicList.Count == 0)
                    dataDicTionaries = GetAllDic();
                if (dataDicTionaries == null) return result;
                foreach (var row in dataDicTionaries)
                {
                    if (row.OWNERDIC == DicTypeID)
                    {
                        if (result == null)
                        {
                            result = new List<DataDicTionary>();
                            result.Add(new DataDicTionary { CODE = "", NAME = "", DisplayName = "" });
                        }
                        result.Add(row);
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return result;
        }

        /// <summary>
        /// 获取字典表里面的全部CODE NAME
        /// </summary>
        /// <returns></returns>
        public static List<DataDicTionary> GetAllDic()
        {
            // Reads every Sys_DicDetail row, maps the table to DataDicTionary objects, sorts them
            // by CODE and sets DisplayName to CODE, a hyphen and NAME, so CODE "01" with NAME "X"
            // gives "01-X". Errors are logged and the list built so far, starting empty, is
            // returned, never null; the connection and table are released in the finally block.
            DataTable dt = null;
            List<DataDicTionary> list = new List<DataDicTionary>(); ;
            string sql, path = "";
            IRDBHelper myDBHelp = null;

            try
            {
                path = (MapsManager.Instance.CurrProjectInfo as ProjectInfo).GetDicDataPath();
                if (!string.IsNullOrWhiteSpace(path))
                {
                    myDBHelp = RDBFactory.CreateDbHelper("Data Source=" + path, DatabaseType.SqliteDB);
                    sql = "select * from Sys_DicDetail";
                    dt = myDBHelp.ExecuteDatatable("Dic", sql, true);
                    if (dt != null)
                    {
                        list = TBToList.ToList<DataDicTionary>(dt).OrderBy(x => x.CODE).ToList();
                        list.ForEach(x => x.DisplayName = x.CODE + "-" + x.NAME);
                    }
                }
            }
            catch (Exception e)
            {
                LogAPI.Debug(e);
            }
            finally
            {
                if (myDBHelp != null)
                {
                    myDBHelp.DisConnect();
                }
                if (dt != null)
                {
                    dt.Clear(); dt.Dispose();
                }
            }
            return list;
        }

        /// <summary>
        /// 执行判断
        /// </summary>
        /// <param name="dataDics">字典</param>
        /// <param name="Code">代码</param>
        /// <param name="Name">名称</param>
        /// <param name="ISQSXZ">只按代码判断</param>
        private bool DicFirstOrDefault(List<DataDicTionary> dataDics, string Code, string Name, bool ISQSXZ = false)
        {
            // Returns true when the value is missing, and callers report on true. With ISQSXZ only
            // CODE is compared; otherwise CODE and NAME must both match. For a list of the
            // placeholder and an entry with CODE "10", a code-only lookup of "10" gives false and
            // of "99" gives true. A null dictionary makes Where throw; the error is logged and
            // rethrown.
            bool result = true;
            try
            {
                var QSXZdata = ISQSXZ ? dataDics.Where(x => x.CODE == Code).ToList() : dataDics.Where(x => x.CODE == Code && x.NAME == Name).ToList();
                if (QSXZdata != null && QSXZdata.Count > 0) { result = false; }
                return result;
            }
            catch (Exception ex)
            {
                LogAPI.Debug("变更数据检查异常：" + ex.Message);
                throw ex;
            }
        }

        #endregion
        /// <summary>
        /// Copies the shape's points into a new empty polygon and asks that polygon for its
        /// non-simple reason, so the test runs on this copy rather than on the stored shape. Only
        /// three reasons give findings: self-intersection, an unclosed ring when the original shape
        /// has more than one exterior ring, and short segments; any other reason, or a simple
        /// shape, yields an empty list. Since one reason is returned, there is at most one finding.
        /// </summary>
        private static List<CheckResult> CheckGeometry(IFeature pfeature)
        {
            List<CheckResult> resultList = new List<CheckResult>();
            IPointCollection pPointCollection = null;
            IPointCollection pPointCollection1 = null;
            ITopologicalOperator3 pTopologicalOperator3 = null;
            IPolygon4 pPolygon1 = null;
            IGeometryBag pGeometryBag = null;
            try
            {
                var BSM = pfeature.Fields.FindField("BSM");
                var areaIndex = pfeature.Fields.FindField("SHAPE_AREA");
                pPointCollection = new PolygonClass();
                pPointCollection1 = pfeature.ShapeCopy as IPointCollection;
                pPointCollection.AddPointCollection(pPointCollection1);
                pTopologicalOperator3 = pPointCollection as ITopologicalOperator3;
                esriNonSimpleReasonEnum pEsriNonSimpleReasonEnum = new esriNonSimpleReasonEnum();
                // Clearing IsKnownSimple makes get_IsSimpleEx examine the geometry instead of
                // trusting a cached flag.
                pTopologicalOperator3.IsKnownSimple = false;
                if (!pTopologicalOperator3.get_IsSimpleEx(out pEsriNonSimpleReasonEnum))
                {
                    if (pEsriNonSimpleReasonEnum == esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections)
                    {
                        resultList.Add(new CheckResult()
                        {
                            ErrorDesc = "要素存在自相交！",
                            Synopsis = "要素存在自相交！",
                            ErrorCode = "2001000399990015",
                            ErrorLayer = "BGQDataCheck",
                            ErrorCategory = "Graphic",
                            ObjectID = pfeature.OID,
                            ErrorType = EnumErrorType.错误
                        });
                    }
                    if (pEsriNonSimpleReasonEnum == esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing)
                    {
                        // The multi-part count comes from a fresh copy of the feature's shape, not
                        // from the polygon tested above.
                        pPolygon1 = pfeature.ShapeCopy as IPolygon4;
                        pGeometryBag = pPolygon1.ExteriorRingBag;
                        if ((pGeometryBag as IGeometryCollection).GeometryCount > 1)
                        {
                            resultList.Add(new CheckResult()
                            {
                                ErrorDesc = "要素存在组合图斑（多部件）!",
                                Synopsis = "要素存在组合图斑（多部件）!",
                                ErrorCode = "2001000399990016",
                                ErrorLayer = "BGQDataCheck",
                                ErrorCategory = "Graphic",
                                ObjectID = pfeature.OID,
                                ErrorType = EnumErrorType.错误
                            });
                        }
                    }
                    if (pEsriNonSimpleReasonEnum == esriNonSimpleReasonEnum.esriNonSimpleShortSegments)
                    {
                        resultList.Add(new CheckResult()
                        {
                            ErrorDesc = "要素存在短线段!",
                            Synopsis = "要素存在短线段!",
                            ErrorCode = "2001000399990017",
                            ErrorLayer = "BGQDataCheck",
                            ErrorCategory = "Graphic",
                            ObjectID = pfeature.OID,
                            ErrorType = EnumErrorType.错误
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (pPointCollection != null) Marshal.ReleaseComObject(pPointCollection);
                if (pPointCollection1 != null) Marshal.ReleaseComObject(pPointCollection1);
                if (pTopologicalOperator3 != null) Marshal.ReleaseComObject(pTopologicalOperator3);
                if (pPolygon1 != null) Marshal.ReleaseComObject(pPolygon1);
                if (pGeometryBag != null) Marshal.ReleaseComObject(pGeometryBag);
            }
            return resultList;
        }
        /// <summary>
        /// Two tests on fresh copies of the shape: the smallest vertex angle, and a narrow-part
        /// test comparing the perimeter before and after an inward buffer. Each adds at most one
        /// finding.
        /// </summary>
        private List<CheckResult> AcuteAngle(IFeature pFeature)
        {
            List<CheckResult> resultList = new List<CheckResult>();
            IGeometry minAngleMinBuffGeo = null;
            ITopologicalOperator pTopo = null;
            IPolyline polyline1 = null;
            IGeometry buffGeo = null;
            ITopologicalOperator pTopo1 = null;
            IPolyline polyline = null;
            try
            {
                var BSM = pFeature.Fields.FindField("BSM");
                var areaIndex = pFeature.Fields.FindField("SHAPE_AREA");

                double kkj = GetMinAngle(pFeature.ShapeCopy, ref minAngleMinBuffGeo);
                // Angles are in degrees; a -1 from a zero-length side is also below 10 and is
                // reported. ErrorArea carries, as JSON, the polyline of vertex triples that
                // GetMinAngle collected.
                if (kkj < 10)
                {
                    resultList.Add(new CheckResult()
                    {
                        ErrorDesc = "要素存在尖锐角!",
                        Synopsis = "要素存在尖锐角!",
                        ErrorCode = "2001000399990018",
                        ErrorLayer = "BGQDataCheck",
                        ErrorCategory = "Graphic",
                        ObjectID = pFeature.OID,
                        ErrorType = EnumErrorType.错误,
                        ErrorArea = minAngleMinBuffGeo.ToJson()
                    });
                }
                // Sides is the perimeter length, not a count of sides, and Nodes is the point
                // count including each ring's closing point, so a square gives Nodes 5.
                pTopo = pFeature.ShapeCopy as ITopologicalOperator;
                polyline1 = pTopo.Boundary as IPolyline;
                var Sides = polyline1.Length;
                var Nodes = (pFeature.ShapeCopy as IPointCollection).PointCount;

                // Shrinking by 0.05 map units shortens the boundary slightly for a broad shape but
                // removes parts narrower than 0.1 outright, so their boundary length drops out of
                // chicun.
                buffGeo = pTopo.Buffer(-0.05);
                pTopo1 = buffGeo as ITopologicalOperator;
                polyline = pTopo1.Boundary as IPolyline;
                var chicun = polyline.Length;
                var chicunNodes = (buffGeo as IPointCollection).PointCount - 1;

                // Va is computed in integers as half the interior angle of a regular polygon with
                // Nodes - 1 vertices: Nodes 5 gives 180*2/4/2 = 45 and Nodes 4 gives 30; Hs is
                // 0.1/tan(Va). A 10 by 10 square has LV = 40 - 39.6 = 0.4 against 8*0.1*4 = 3.2,
                // so no finding; a 100 by 0.08 rectangle disappears under the buffer, LV is the
                // whole 200.16, and it is reported.
                var LV = Sides - chicun;
                var Va = 180 * (Nodes - 1 - 2) / (Nodes - 1) / 2;
                var Hs = 0.1 / Math.Tan(Va * (Math.PI / 180));
                if (LV > 8 * Hs * (Nodes - 1))
                {
                    resultList.Add(new CheckResult()
                    {
                        ErrorDesc = "要素存在局部狭长图形!",
                        Synopsis = "要素存在局部狭长图形!",
                        ErrorCode = "2001000399990019",
                        ErrorLayer = "BGQDataCheck",
                        ErrorCategory = "Graphic",
                        ObjectID = pFeature.OID,
                        ErrorType = EnumErrorType.错误
                    });
                }
                return resultList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (minAngleMinBuffGeo != null) Marshal.ReleaseComObject(minAngleMinBuffGeo); 
                if (pTopo != null) Marshal.ReleaseComObject(pTopo); 
                if (polyline1 != null) Marshal.ReleaseComObject(polyline1); 
                if (pTopo1 != null) Marshal.ReleaseComObject(pTopo1); 
                if (polyline != null) Marshal.ReleaseComObject(polyline);
            }
        }
        /// <summary>
        /// Returns the smallest vertex angle in degrees over every exterior ring and each of its
        /// interior rings, or -1 for a null or empty geometry or when no exterior ring bag is
        /// found. Simplify runs on the passed geometry itself, which is why callers pass a
        /// ShapeCopy. Each new minimum adds its previous, current and next points to the path that
        /// refgeometry exposes, with the input's spatial reference.
        /// </summary>
        private static double GetMinAngle(IGeometry pGeo, ref IGeometry refgeometry)
        {
            var resultValue = -1.0;
            IPolygon4 pPolygon = null;
            ITopologicalOperator pTop = null;
            GeometryBag gBag = null;
            IGeometryCollection collection = null;
            IGeometryCollection sorage = null;
            IPointCollection pointCollection = null;
            try
            {
                if (pGeo == null || pGeo.IsEmpty) return resultValue;
                pPolygon = pGeo as IPolygon4;
                pTop = pPolygon as ITopologicalOperator;
                if (pTop != null)
                {
                    pTop.Simplify();
                }
                gBag = pPolygon.ExteriorRingBag as GeometryBag;
                if (gBag == null) return resultValue;
                collection = gBag as IGeometryCollection;
                List<IGeometry> igeoList = new List<IGeometry>();
                for (int i = 0; i < collection.GeometryCount; i++)
                {
                    IGeometry geoRing = collection.get_Geometry(i);
                    igeoList.Add(geoRing);
                    IGeometryBag innerRingBag = (pGeo as IPolygon4).get_InteriorRingBag(geoRing as IRing);
                    if (innerRingBag != null)
                    {
                        IGeometryCollection col_inner = innerRingBag as IGeometryCollection;
                        for (int k = 0; k < col_inner.GeometryCount; k++)
                        {
                            igeoList.Add(col_inner.get_Geometry(k));
                        }
                    }
                }

                sorage = new PolylineClass() as IGeometryCollection;
                pointCollection = new PathClass();
                foreach (var igeo in igeoList)
                {
                    if (igeo.IsEmpty) continue;
                    var pPointColl = igeo as IPointCollection;
                    // A ring repeats its first point at the end, so n counts distinct vertices;
                    // neighbours wrap round, so for a square with n = 4, vertex 0 uses point 3 as
                    // previous and point 1 as next, and vertex 3 uses point 0 as next.
                    var n = pPointColl.PointCount - 1;
                    for (int i = 0; i < n; i++)
                    {
                        IPoint pBackCurrPoint = null;
                        IPoint pCurrPoint = pPointColl.get_Point(i);
                        IPoint pFrontPoint = null;
                        if (i == 0)
                        {
                            pBackCurrPoint = pPointColl.get_Point(n - 1);
                            pFrontPoint = pPointColl.get_Point(i + 1);
                        }
                        else if (i == n - 1)
                        {
                            pBackCurrPoint = pPointColl.get_Point(i - 1);
                            pFrontPoint = pPointColl.get_Point(0);
                        }
                        else
                        {
                            pBackCurrPoint = pPointColl.get_Point(i - 1);
                            pFrontPoint = pPointColl.get_Point(i + 1);
                        }
                        var angle = GetAngle(pCurrPoint, pBackCurrPoint, pFrontPoint);
                        // -1 marks that no angle is recorded yet, so the first vertex always sets
                        // the minimum. A later vertex coinciding with a neighbour gets -1 from
                        // GetAngle, which is below every real angle and so becomes the minimum; on
                        // the first vertex such a -1 is read as no value yet and replaced by the
                        // next angle.
                        if (resultValue == -1)
                        {
                            resultValue = angle;
                            pointCollection.AddPoint(pBackCurrPoint, Type.Missing, Type.Missing);
                            pointCollection.AddPoint(pCurrPoint, Type.Missing, Type.Missing);
                            pointCollection.AddPoint(pFrontPoint, Type.Missing, Type.Missing);
                            sorage.AddGeometry(pointCollection as IGeometry, Type.Missing, Type.Missing);
                            refgeometry = sorage as IGeometry;
                            refgeometry.SpatialReference = pGeo.SpatialReference;
                            continue;
                        }
                        if (resultValue > angle)
                        {
                            resultValue = angle;
                            pointCollection.AddPoint(pBackCurrPoint, Type.Missing, Type.Missing);
                            pointCollection.AddPoint(pCurrPoint, Type.Missing, Type.Missing);
                            pointCollection.AddPoint(pFrontPoint, Type.Missing, Type.Missing);
                            sorage.AddGeometry(pointCollection as IGeometry, Type.Missing, Type.Missing);
                            refgeometry = sorage as IGeometry;
                            refgeometry.SpatialReference = pGeo.SpatialReference;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return resultValue;
        }
        /// <summary>
        /// Angle at cenPoint between the directions to firstPoint and secondPoint, from the dot
        /// product divided by the product of the lengths, converted to degrees in the range 0 to
        /// 180. Centre (0,0) with (1,0) and (0,1) gives 90; with (1,0) and (1,0.1) it gives about
        /// 5.7, which AcuteAngle reports.
        /// </summary>
        private static double GetAngle(IPoint cenPoint, IPoint firstPoint, IPoint secondPoint)
        {
            double a = firstPoint.X - cenPoint.X;
            double b = firstPoint.Y - cenPoint.Y;
            double c = secondPoint.X - cenPoint.X;
            double e = secondPoint.Y - cenPoint.Y;
            // 数量积
            double d = a * c + b * e;
            //模长

            double len1 = Math.Sqrt(a * a + b * b);
            double len2 = Math.Sqrt(c * c + e * e);
            // A zero-length side leaves the cosine undefined, so -1 is returned instead.
            if (len1 * len2 == 0) return -1;
            double dis = d / (len1 * len2);
            double number = Math.Acos(dis) * 180 / Math.PI;
            return number;
        }
        /// <summary>
        /// Averages the length of every segment in every part of the shape and reports when the
        /// average is above 70 or below 1 map unit. A 10 by 10 square averages 10 and passes; a 400
        /// by 400 square drawn with only its four corners averages 400 and is reported. An empty
        /// segment list makes Average throw, which ExecuteGraphicCheck logs.
        /// </summary>
        private CheckResult PointToPoint(IFeature pFeature)
        {

            var BSM = pFeature.Fields.FindField("BSM");
            var areaIndex = pFeature.Fields.FindField("SHAPE_AREA");

            CheckResult checkResult = null;
            List<double> sidelenList = new List<double>();
            IGeometryCollection pGeo = pFeature.ShapeCopy as IGeometryCollection;
            for (int polyNum = 0; polyNum < pGeo.GeometryCount; polyNum++)
            {
                ISegmentCollection congtomerate = pGeo.get_Geometry(polyNum) as ISegmentCollection;
                for (int segNum = 0; segNum < congtomerate.SegmentCount; segNum++)
                {
                    sidelenList.Add(congtomerate.get_Segment(segNum).Length);

                }
            }
            if (sidelenList.Average() > 70 || sidelenList.Average() < 1)
            {
                checkResult = new CheckResult()
                {
                    ErrorDesc = "地类图斑变更层平均节点密度大于1米小于70米!",
                    Synopsis = "平均节点密度不在1-70米!",
                    ErrorCode = "200400",
                    ErrorLayer = "BGQDataCheck",
                    ErrorCategory = "Graphic",
                    ObjectID = pFeature.OID,
                    ErrorType = EnumErrorType.错误
                };
            }
            return checkResult;
        }
    }
}
