/*
 * Checks the coordinate system of the JC_DLTB feature class. Its one listed rule, JC001,
 * upper-cases the spatial reference name and can add a datum error, a projection error or both.
 * All four ExcuteCheck overloads hand the same name list to the matching base StartCheck, which
 * invokes JC001 by reflection.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GaussCalculateLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    /// <summary>
    /// 数学基础检查
    /// </summary>
    public class SJJCCheck_DTB : RuleCheckBase_DTB
    {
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

        public override List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> workspace)
        {
            return StartCheck(tbbsm, sourePath, workspace, ruleMethodNames);
        }

        /// <summary>
        /// Check resolves these names by reflection, so JC002 is never run unless its name is added
        /// here.
        /// </summary>
        private List<string> ruleMethodNames = new List<string> { "JC001" };

        /// <summary>
        /// 检查矢量数据是否采用2000国家大地坐标系，若不是，认定为错误图斑。
        /// 检查矢量数据是否采用 高斯-克吕格投影，若不是，认定为错误图斑。
        /// </summary>
        /// <returns></returns>
        public List<RuleEntity> JC001()
        {
            List<RuleEntity> errorList = new List<RuleEntity>();
            try
            {
                // A missing or null layer is reported through the catch below as a single error
                // carrying the exception message.
                if ((DicFeatureClass == null || !DicFeatureClass.ContainsKey("JC_DLTB") || DicFeatureClass["JC_DLTB"] == null))
                {
                    throw new Exception("未找到“基础_地类图斑”层！");
                }
                var inputFeatureClass = DicFeatureClass["JC_DLTB"];
                var pGeo = inputFeatureClass as IGeoDataset;
                // Upper-casing makes both tests below case-insensitive.
                var name= (pGeo as IGeoDataset).SpatialReference.Name.ToUpper();
                // A geographic name such as GCS_China_Geodetic_Coordinate_System_2000 fails this
                // test, because the name must begin with CGCS2000.
                if (!name.StartsWith("CGCS2000"))
                {
                    errorList.Add(new RuleEntity()
                    {
                        ErrorId = "-1",
                        CheckObject = "内业预处理、单图斑建库所有矢量图层",
                        ErrorTip = "【基础_地类图斑】" + "坐标系错误，未采用2000国家大地坐标系",
                        ErrorType = "一类错误",
                        RuleCode = "JC001",
                        RuleContent = "检查矢量数据是否采用2000 国家大地坐标系，若不是，认定为错误图斑。",
                        RuleName = "矢量图形平面坐标系检查"
                    });
                }

                // Both substrings must be present. For example, CGCS2000_3_DEGREE_GK_CM_117E
                // passes, while CGCS2000_GK_ZONE_39 contains GK but not CGCS2000_3 and so fails.
                if (!name.Contains("GK")||!name.Contains("CGCS2000_3"))
                {
                    // This entry carries RuleCode JC003 even though it is produced by JC001.
                    errorList.Add(new RuleEntity()
                    {
                        ErrorId = "-1",
                        CheckObject = "内业预处理、单图斑建库所有矢量图层",
                        ErrorTip = "【基础_地类图斑】" + "投影方式错误，未采用高斯-克吕格投影，或按 3°分带",
                        ErrorType = "一类错误",
                        RuleCode = "JC003",
                        RuleContent = "检查矢量数据是否采用高斯-克吕格投影，并按 3°分带，若不是，认定为错误图斑。",
                        RuleName = "矢量图形投影方式检查"
                    });
                }

            }
            catch (Exception ex)
            {
                // Unlike the entries above, which use ErrorId "-1", this one takes TBBSM as its
                // ErrorId.
                var checkedEntity = new RuleEntity
                {
                    ErrorId = TBBSM,
                    CheckObject = "内业预处理、单图斑建库所有矢量图层",
                    ErrorTip = "【图层名称】" + "坐标系错误，未采用2000国家大地坐标系规则检查失败：" + ex.Message,
                    ErrorType = "一类错误",
                    RuleCode = "JC001",
                    RuleContent = "检查矢量数据是否采用2000 国家大地坐标系，若不是，认定为错误图斑。",
                    RuleName = "矢量图形平面坐标系检查"
                };
                errorList.Add(checkedEntity);
                
            }

            return errorList;
        }

        /// <summary>
        /// Returns null, which Check would drop without adding any entry.
        /// </summary>
        public List<RuleEntity> JC002()
        {
            return null;
        }
    }
}
