/*
 * Scans the wyrw table of a SQLite database for field-task polygons with a missing administrative,
 * township or village code, then compares every pair of polygon geometries for overlap. Both kinds
 * of finding are collected in one RuleEntity list. The static YCLCheck does all the work through
 * SQLiteDBOperate and the geometry helpers, while the three ExcuteCheck overrides return null.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.CheckHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;

namespace Elrozo.RuleCheck
{
    class YCLOverlapCheck : RuleCheckBase
    {
        /// <summary>
        /// SQLite数据库外业任务图斑检查。
        /// 检查内容：行政区代码、乡镇代码或村级代码为空的图斑，以及图形相互重叠的图斑
        /// </summary>
        /// <returns></returns>
        public static List<RuleEntity> YCLCheck(string dbPath)
        {
            List<RuleEntity> ret = null;
            IGeometry igeometry = null;
            IGeometry igeometry1 = null;
            try
            {
                // The list is created before any query runs, so a database with no matching rows
                // yields an empty list rather than null.
                ret = new List<RuleEntity>();
                DataTable dataTable = null;
                RuleEntity ruleEntity = null;
                //1、行政区代码、村级代码、乡镇代码
                string xzqdmQury = "SELECT * from wyrw where XZQDM IS NULL OR XZQDM=''" +
                    " OR XZDM IS NULL OR XZDM='' OR CJDM IS NULL OR CJDM=''";
                // The query tests each code for both NULL and '', so a code stored as an empty
                // string is caught as well as a missing one.
                dataTable = SQLiteDBOperate.Instance.ExceDataTable(dbPath, xzqdmQury);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow drr in dataTable.Rows)
                    {
                        // A TBBSM stored as a number gives its text, and a NULL one gives an
                        // empty ErrorId.
                        string tbbsm = drr["TBBSM"].ToString();
                        // The duplicate lookup covers every entry already in the list, so each
                        // TBBSM is recorded at most once by this check.
                        if (ret.FirstOrDefault(x => x.ErrorId.Equals(tbbsm)) != null)
                        {
                            continue;
                        }
                        else
                        {
                            ruleEntity = new RuleEntity()
                            {
                                ErrorId = tbbsm,
                                CheckObject = "数据库WYRW图层",
                                ErrorTip = "外业任务图斑行政区代码、乡镇代码或村级代码为空",
                                ErrorType = "一类错误",
                                RuleCode = "YCLSX",
                                RuleName = "外业任务图斑行政区代码为空",
                                RuleContent = "外业任务图斑图层所有图斑行政区代码、乡镇代码和村级代码不能为空。",
                            };
                            ret.Add(ruleEntity);
                        }
                    }

                }
                //2、相互重叠的图斑
                dataTable = SQLiteDBOperate.Instance.ExceDataTable(dbPath, "SELECT TBBSM,egeometry from wyrw");
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        igeometry = GeometryConvertHelper.ConverJsonToIGeoemtry(dataTable.Rows[i][1].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                        // Each pair is compared once because j starts at i + 1: for 4 rows that is
                        // 3+2+1 = 6 comparisons. The inner geometry is rebuilt from JSON for every
                        // pair.
                        for (int j = i + 1; j < dataTable.Rows.Count; j++)
                        {
                            igeometry1 = GeometryConvertHelper.ConverJsonToIGeoemtry(dataTable.Rows[j][1].ToString(), esriGeometryType.esriGeometryPolygon, 4490, true);
                            if (CommonHelper.IsInterSect(igeometry,igeometry1))
                            {
                                // Only row i's TBBSM is recorded, and there is no duplicate lookup
                                // here. A polygon that overlaps three later polygons yields three
                                // entries, the later polygons get none for those pairs, and the
                                // same id may already be in the list from step 1.
                                ruleEntity = new RuleEntity
                                {
                                    ErrorId = dataTable.Rows[i][0].ToString(),
                                    CheckObject = "数据库WYRW图层",
                                    ErrorTip = "外业任务图斑存在重叠",
                                    ErrorType = "一类错误",
                                    RuleCode = "YCLOverlap",
                                    RuleName = "外业任务图斑重叠检查",
                                    RuleContent = "外业任务图斑图层所有图斑不能相互重叠。",
                                };
                                ret.Add(ruleEntity);
                            }
                            if (igeometry1 != null)
                            {
                                Marshal.ReleaseComObject(igeometry1);
                                // Setting the variable to null after release keeps the finally
                                // block from releasing the same COM object a second time.
                                igeometry1 = null;
                            }
                        }
                        if (igeometry != null)
                        {
                            Marshal.ReleaseComObject(igeometry);
                            igeometry = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Releases whichever geometry was still held when an exception left a loop early.
                if (igeometry != null)
                {
                    Marshal.ReleaseComObject(igeometry);
                }
                if (igeometry1 != null)
                {
                    Marshal.ReleaseComObject(igeometry1);
                }
            }
            return ret;
        }
        /// <summary>
        /// Holds the name of the static check method above.
        /// </summary>
        List<string> ruleMethodNames = new List<string>
            {
                "YCLCheck"
            };
        /// <summary>
        /// Each of these overrides returns null, so any caller using them must handle a null list.
        /// </summary>
        public override List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace)
        {
            return null;
        }

        public override List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IWorkspace> workspace)
        {
            return null;
        }

        public override List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames)
        {
            return null;
        }
    }
}
