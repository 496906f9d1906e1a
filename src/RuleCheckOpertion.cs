/*
 * Static entry points that choose and run checker classes by rule type. StartSJSHCheck decrypts a
 * database through DBToMDBHelper into a temporary MDB, then calls StartCheck for six rule types
 * and, under each, for every row of the returned table, deleting the temporary file at the end.
 * StartCheck maps one RuleType to a checker, hands it the allow and deny lists and returns its
 * errors. GetAllRules builds the name-to-type list by reflecting over the same checker classes,
 * and StartYCLCheck forwards a file to YCLOverlapCheck.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Elrozo.RuleCheck
{
    public class RuleCheckOpertion
    {
        public static List<RuleEntity> StartSJSHCheck(string dbPath, Dictionary<String, IFeatureClass> workspace, string primityKey = "", List<Tuple<string>> excuteRules = null)
        {
            // An empty workspace dictionary passes this test; only null is refused.
            if (!File.Exists(dbPath) || workspace == null)
            {
                throw new Exception("输入参数错误");
            }

            DBToMDBHelper dBToMDBHelper = new DBToMDBHelper();

            // tempMdbPath names the decrypted copy that every check reads and the finally below
            // deletes; each row of dtDb supplies one tbbsm.
            DataTable dtDb = dBToMDBHelper.SJDecryptDB(dbPath, primityKey, out string tempMdbPath);

            List<RuleEntity> allErrors = new List<RuleEntity>();

            // The manual-check type is absent, so it never runs from here; six types over three
            // rows make eighteen StartCheck calls, with errors grouped by type, then by row.
            List<RuleType> ruleTypes = new List<RuleType> { RuleType.地类属性与举证照片逻辑性检查, RuleType.数学基础规范性检查, RuleType.图形属性规范性检查, RuleType.通用类表内逻辑性检查, RuleType.通用类表间逻辑性检查, RuleType.城镇村属性上图检查 };

            DLParams.Init();

            try
            {
                foreach (RuleType rt in ruleTypes)
                {
                    foreach (DataRow drDB in dtDb.Rows)
                    {
                        // Appending string.Empty turns a DBNull first column into an empty string
                        // instead of throwing.
                        List<RuleEntity> rgErrors = StartCheck(drDB[0] + string.Empty, tempMdbPath, workspace, rt, excuteRules);

                        if (rgErrors != null && rgErrors.Count > 0)
                        {
                            allErrors.AddRange(rgErrors);
                        }
                    }
                }
            }
            finally
            {
                // The decrypted copy is not left on disk.
                File.Delete(tempMdbPath);
            }
            return allErrors;
        }

        public static List<RuleEntity> StartCheck(string tbbsm, string sourcePath, Dictionary<String, IFeatureClass> workspace, RuleType ruleType, List<Tuple<string>> excuteRules = null, List<string> disExecuteRules = null)
        {
            DLParams.Init();
            List<RuleEntity> allErrors = new List<RuleEntity>();
            RuleCheckBase_DTB checker = null;
            switch (ruleType)
            {
                case RuleType.地类属性与举证照片逻辑性检查:
                    checker = new DLSXYJZZPCheck_DTB();
                    break;

                case RuleType.数学基础规范性检查:
                    checker = new SJJCCheck_DTB();
                    break;

                case RuleType.图形属性规范性检查:
                    checker = new TXSXCheck_DTB();
                    break;

                case RuleType.通用类表内逻辑性检查:
                    checker = new TYLBBNLJXCheck_DTB();
                    break;

                case RuleType.通用类表间逻辑性检查:
                    checker = new TYLBJLJXCheck_DTB();
                    break;

                case RuleType.单图斑建库人工检查:
                    checker = new RGJCCheck();
                    break;

                case RuleType.城镇村属性上图检查:
                    checker = new CZCSXCheck_DTB();
                    break;

                // An unmapped type leaves checker null, and the empty list is returned.
                default:
                    break;
            }
            if (null != checker)
            {
                checker.TBBSM = tbbsm;
                checker.ExcuteRules = excuteRules;
                checker.DisExecuteRules = disExecuteRules;
                allErrors = checker.ExcuteCheck(tbbsm, sourcePath, workspace);
                // For the manual-check type the return of ExcuteCheck is discarded in favour of
                // the AllRGError list the checker filled.
                if (ruleType == RuleType.单图斑建库人工检查)
                    allErrors = checker.AllRGError;
            }
            return allErrors;
        }

        public static List<Tuple<string, string>> GetAllRules()
        {
            List<Tuple<string, string>> lisRules = new List<Tuple<string, string>>();
            Type type = typeof(DLSXYJZZPCheck_DTB);
            // GetMethods returns every public method, inherited ones and object members such as
            // ToString included; the filter at the end strips these.
            MethodInfo[] minfos = type.GetMethods();
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.地类属性与举证照片逻辑性检查.ToString())));
            type = typeof(SJJCCheck_DTB);
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.数学基础规范性检查.ToString())));
            type = typeof(TXSXCheck_DTB);
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.图形属性规范性检查.ToString())));
            type = typeof(TYLBBNLJXCheck_DTB);
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.通用类表内逻辑性检查.ToString())));
            type = typeof(TYLBJLJXCheck_DTB);
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.通用类表间逻辑性检查.ToString())));
            type = typeof(CZCSXCheck_DTB);
            type.GetMethods().Select(m => m.Name).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.城镇村属性上图检查.ToString())));

            // Union drops names present in both lists before they are tagged with the manual-check
            // type.
            WLHRGChecker.DLRuleNames.Union(WLHRGChecker.CZCRuleNames).ToList().ForEach(x => lisRules.Add(new Tuple<string, string>(x, RuleType.单图斑建库人工检查.ToString())));

            type = typeof(RuleCheckBase_DTB);

            // A name is dropped when RuleCheckBase_DTB also has a public method of that name,
            // which removes base and object members; Distinct compares tuples by value, so one
            // name under two types stays twice.
            List<Tuple<string, string>> actions = lisRules.Where(x => !type.GetMethods().Select(m => m.Name).Contains(x.Item1)).Distinct().ToList();
            // Sorted by type text, then by rule name, each with culture-sensitive CompareTo.
            actions.Sort((x, y) => x.Item2 == y.Item2 ? x.Item1.CompareTo(y.Item1) : x.Item2.CompareTo(y.Item2));
            return actions;
        }

        public static List<RuleEntity> StartYCLCheck(string dbPath, string primityKey = "")
        {
            try
            {
                if (!File.Exists(dbPath))
                {
                    throw new Exception("输入参数错误");
                }

                // Only the file's existence is checked before YCLOverlapCheck does the work.
                return YCLOverlapCheck.YCLCheck(dbPath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
