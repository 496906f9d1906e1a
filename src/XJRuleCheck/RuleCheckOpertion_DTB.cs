/*
 * Static entry points for the check-then-review mode. Each one builds or receives a dictionary of
 * layer keys to feature classes and calls StartCheck once per entry in a fixed list of rule types,
 * adding each type's results in list order. StartCheck maps a rule type to a new RuleCheckBase_DTB
 * subclass and copies the rule filters into it before running ExcuteCheck. The overloads that take
 * BasicDataInfo open their own workspaces and feature classes and release them in finally. The
 * dictionary overload leaves its feature classes to the caller. DLParams.Init is called before any
 * checking and again inside each StartCheck.
 */
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// 先检后审模式
    /// </summary>
    public class RuleCheckOpertion_DTB
    {
        /// <summary>
        /// Checks the database path and the data list, opens every listed feature class, and runs
        /// six rule types, including 城镇村属性上图检查. Rules JZ005 and JZ007 are always passed as the skip
        /// list, while excuteRules comes from the caller.
        /// </summary>
        public static List<RuleEntity> StartXJSHCheck(string tbbsm, string dbPath, List<BasicDataInfo> lstBasicDataInfo, string primityKey = "", List<Tuple<string>> excuteRules = null)
        {
            List<IWorkspaceAPI> lstWorkspace = null;
            Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass> dicFeatureclass = null;
            try
            {
                // When the path is missing or the list is null or empty, this exception reaches
                // the finally block with both collections still null, so nothing is released.
                if (!File.Exists(dbPath) || lstBasicDataInfo == null || lstBasicDataInfo.Count <= 0)
                {
                    throw new Exception("输入参数错误");
                }

                List<RuleEntity> islandCheckedResult = new List<RuleEntity>();
                List<RuleType> ruleTypes = new List<RuleType>
                    { RuleType.地类属性与举证照片逻辑性检查 ,RuleType.数学基础规范性检查,RuleType.图形属性规范性检查 ,RuleType.通用类表内逻辑性检查 ,RuleType.通用类表间逻辑性检查 ,RuleType.城镇村属性上图检查 };

                DLParams.Init();
                dicFeatureclass = new Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass>();
                lstWorkspace = new List<IWorkspaceAPI>();

                foreach (var basicData in lstBasicDataInfo)
                {
                    var workspaceAPI = new WorkspaceAPI(basicData.WorkspacePath, basicData.WorkspaceType);
                    // Listed before its classes are opened, so finally closes it if an open or a key fails.
                    lstWorkspace.Add(workspaceAPI);
                    foreach (var item in basicData.FeatureClassName)
                    {
                        // Keys must be unique across all BasicDataInfo entries. A second entry
                        // mapping the same key makes Dictionary.Add throw ArgumentException, and
                        // finally then releases what was already opened.
                        dicFeatureclass.Add(item.Key, workspaceAPI.OpenFeatureClass(item.Value).FeatureClass);
                    }
                }

                foreach (var ruleType in ruleTypes)
                {
                    // Each rule type gets a fresh checker instance, with dbPath passed as its
                    // source path through the tbbsm overload of ExcuteCheck.
                    var list = StartCheck(tbbsm, dbPath, dicFeatureclass, ruleType, excuteRules, new List<string>() { "JZ005", "JZ007" });
                    if (list != null && list.Count > 0)
                    {
                        islandCheckedResult.AddRange(list);
                    }
                }
                return islandCheckedResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Feature classes are released before their workspaces are closed.
                if (dicFeatureclass != null)
                {
                    foreach (var item in dicFeatureclass)
                    {
                        if (item.Value != null)
                            Marshal.ReleaseComObject(item.Value);
                    }
                }

                if (lstWorkspace != null)
                {
                    foreach (var workspace in lstWorkspace)
                    {
                        workspace.CloseWorkspace(true);
                    }
                }
            }



        }

        /// <summary>
        /// Works on a dictionary owned by the caller: nothing is opened or released here and dbPath
        /// is not checked. It runs five rule types, omitting 城镇村属性上图检查, and passes the caller's
        /// skip list in place of the fixed JZ005 and JZ007.
        /// </summary>
        public static List<RuleEntity> StartXJSHCheck(string tbbsm, string dbPath, Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass> dicFeatureClass, List<Tuple<string>> excuteRules= null,List<string> disExecuteRules=null)
        {
            try
            {
                List<RuleEntity> islandCheckedResult = new List<RuleEntity>();
                List<RuleType> ruleTypes = new List<RuleType>
                    { RuleType.地类属性与举证照片逻辑性检查,RuleType.数学基础规范性检查,RuleType.图形属性规范性检查 ,RuleType.通用类表内逻辑性检查 ,RuleType.通用类表间逻辑性检查 };

                DLParams.Init();

                foreach (var ruleType in ruleTypes)
                {
                    var list = StartCheck(tbbsm, dbPath, dicFeatureClass, ruleType, excuteRules,disExecuteRules);
                    if (list != null && list.Count > 0)
                    {
                        islandCheckedResult.AddRange(list);
                    }
                }
                return islandCheckedResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same flow as the first BasicDataInfo overload, but with five rule types and a fixed
        /// allow list that replaces whatever excuteRules the caller passed.
        /// </summary>
        public static List<RuleEntity> StartXJSHCheckTypeTwoErrors(string tbbsm, string dbPath, List<BasicDataInfo> lstBasicDataInfo, string primityKey = "", List<Tuple<string>> excuteRules = null)
        {
            List<IWorkspaceAPI> lstWorkspace = null;
            Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass> dicFeatureclass = null;
            try
            {
                if (!File.Exists(dbPath) || lstBasicDataInfo == null || lstBasicDataInfo.Count <= 0)
                {
                    throw new Exception("输入参数错误");
                }

                // Any rule not named here is filtered out by Check. For example, SJJCCheck_DTB
                // lists only JC001, which is absent here, so the 数学基础规范性检查 rule type contributes
                // no entries on this path.
                excuteRules = new List<Tuple<string>>
                    { new Tuple<string>("LNGD"),new Tuple<string>("HFSX"),new Tuple<string>("DDTC20X")
                    ,new Tuple<string>("TX002"),new Tuple<string>("TXSXJC"),new Tuple<string>("TX02X")};

                List<RuleEntity> islandCheckedResult = new List<RuleEntity>();
                List<RuleType> ruleTypes = new List<RuleType>
                    { RuleType.地类属性与举证照片逻辑性检查 ,RuleType.数学基础规范性检查  ,RuleType.图形属性规范性检查,RuleType.通用类表内逻辑性检查 ,RuleType.通用类表间逻辑性检查};

                DLParams.Init();
                dicFeatureclass = new Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass>();
                lstWorkspace = new List<IWorkspaceAPI>();

                foreach (var basicData in lstBasicDataInfo)
                {
                    var workspaceAPI = new WorkspaceAPI(basicData.WorkspacePath, basicData.WorkspaceType);
                    lstWorkspace.Add(workspaceAPI);
                    foreach (var item in basicData.FeatureClassName)
                    {
                        dicFeatureclass.Add(item.Key, workspaceAPI.OpenFeatureClass(item.Value).FeatureClass);
                    }
                }

                foreach (var ruleType in ruleTypes)
                {
                    var list = StartCheck(tbbsm, dbPath, dicFeatureclass, ruleType, excuteRules, new List<string>() { "JZ005", "JZ007" });
                    if (list != null && list.Count > 0)
                    {
                        islandCheckedResult.AddRange(list);
                    }
                }
                return islandCheckedResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dicFeatureclass != null)
                {
                    foreach (var item in dicFeatureclass)
                    {
                        if (item.Value != null)
                            Marshal.ReleaseComObject(item.Value);
                    }
                }

                if (lstWorkspace != null)
                {
                    foreach (var workspace in lstWorkspace)
                    {
                        workspace.CloseWorkspace(true);
                    }
                }
            }
        }


        /// <summary>
        /// A rule type with no case below leaves ruleCheck null, and an empty list is returned.
        /// </summary>
        public static List<RuleEntity> StartCheck(string tbbsm, string sourcePath, Dictionary<string, ESRI.ArcGIS.Geodatabase.IFeatureClass> dicFeatureClass, RuleType ruleType, List<Tuple<string>> excuteRules = null, List<string> disExecuteRules = null)
        {
            DLParams.Init();
            var checkedResultList = new List<RuleEntity>();
            RuleCheckBase_DTB ruleCheck = null;
            switch (ruleType)
            {
                case RuleType.地类属性与举证照片逻辑性检查:

                    ruleCheck = new DLSXYJZZPCheck_DTB();
                    break;
                case RuleType.数学基础规范性检查:
                    ruleCheck = new SJJCCheck_DTB();
                    break;
                case RuleType.图形属性规范性检查:
                    ruleCheck = new TXSXCheck_DTB();
                    break;
                case RuleType.通用类表内逻辑性检查:
                    ruleCheck = new TYLBBNLJXCheck_DTB();
                    break;
                case RuleType.通用类表间逻辑性检查:
                    ruleCheck = new TYLBJLJXCheck_DTB();
                    break;
                case RuleType.城镇村属性上图检查:
                    ruleCheck = new CZCSXCheck_DTB();
                    break;
            }

            if (ruleCheck != null)
            {
                // The filters must be set before ExcuteCheck, because the base Check reads
                // ExcuteRules and DisExecuteRules while it iterates.
                ruleCheck.TBBSM = tbbsm;
                ruleCheck.ExcuteRules = excuteRules;
                ruleCheck.DisExecuteRules = disExecuteRules;

                checkedResultList = ruleCheck.ExcuteCheck(tbbsm, sourcePath, dicFeatureClass);
                if(ruleType==RuleType.单图斑建库人工检查) checkedResultList = ruleCheck.AllRGError;
            }
            return checkedResultList;
        }
    }
}
