/*
 * Runs named rule checks by reflection: each rule is a public parameterless method of the concrete
 * subclass, found by its name and invoked on this instance. The StartCheck overloads first set the
 * state that rules read: the source path and feature workspace, an MDBHelper connection in two of
 * them, and in the first also the WKID from WJMetadata and the bgfw geometries. Each overload then
 * calls Check, which filters names through ExcuteRules and DisExecuteRules, gathers the RuleEntity
 * results and closes the connection in its finally. InterSect is a geometry helper available to
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.CheckHelper;

namespace Elrozo.RuleCheck
{
    /// <summary>
    /// 检查基础，读取相关的图斑和辅助地物
    /// </summary>
    public abstract class RuleCheckBase
    {
        /// <summary>
        /// Replaced by each OpenConnection call and closed by DisposeConnect when Check finishes,
        /// so rule methods can query it only while Check is running.
        /// </summary>
        public MDBHelper mdbHelper { get; set; }
        public IWorkspace sourceWorkSpace;
        public string SourcePath { get; set; }
        public string ProcessDataPath { get; set; }

        /// <summary>
        /// Keyed by the bsm column; rebuilt only by the overload taking a single workspace, while
        /// the other overloads leave it as it was.
        /// </summary>
        public Dictionary<string, BGFWEntity> BGFWDic { get; set; }//背景

        public bool FirstRun { get; set; } = true;
        /// <summary>
        /// When non-null and non-empty, this is an allow-list matched by exact, case-sensitive
        /// equality on Item1; null or empty lets every rule name through.
        /// </summary>
        public List<Tuple<string>> ExcuteRules { get; set; }

        public List<string> DisExecuteRules { get; set; }

        public IFeatureWorkspace Workspace { get; set; }

        /// <summary>
        /// Taken from the WKID column of the first WJMetadata row; an empty or null result leaves
        /// the previous value, 0 by default.
        /// </summary>
        public int Wkid { get; set; }

        public List<string> LayerNames { get; set; }
        public List<string> DataSetNames { get; set; }
        public Dictionary<string, IWorkspace> WorkspaceDic { get; set; }

        public List<RuleEntity> AllRGError { get; set; } = new List<RuleEntity>();


        protected List<RuleEntity> StartCheck(string sourePath, IWorkspace workSpace, List<string> ruleNames)
        {
            this.SourcePath = sourePath;
            Workspace = workSpace as IFeatureWorkspace;
            this.OpenConnection(sourePath);
            try
            {
                System.Data.DataTable wjMetaDataTable = this.mdbHelper.ExecuteDataTable("select * from WJMetadata");
                if (wjMetaDataTable != null && wjMetaDataTable.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on DBNull or non-numeric text, which lands in the
                    // catch below.
                    Wkid = Convert.ToInt32(wjMetaDataTable.Rows[0]["WKID"]);
                }
                this.ConvertBGFW();
            }
            catch
            {
                // Check, whose finally closes the connection, does not run after a failure here.
                this.DisposeConnect();
                throw;
            }
            // Check stays outside the try because its own finally closes the connection.
            return Check(ruleNames);
        }

        protected List<RuleEntity> StartCheck(string sourePath, Dictionary<string, IWorkspace> workspace, List<string> ruleNames)
        {
            // The same path is opened twice, as a personal geodatabase workspace and as an MDB
            // connection; no WKID or bgfw data is read here.
            sourceWorkSpace = OpenWorkspace(sourePath);
            Workspace = sourceWorkSpace as IFeatureWorkspace;
            this.SourcePath = sourePath;
            WorkspaceDic = workspace;
            this.OpenConnection(sourePath);
            return Check(ruleNames);
        }

        protected List<RuleEntity> StartCheck(IWorkspace workspace, List<string> ruleNames, List<string> layerNames, List<string> dataSetNames)
        {
            // Opens no MDB connection and reads neither WKID nor bgfw rows; only the workspace and
            // the two name lists change.
            Workspace = workspace as IFeatureWorkspace;
            this.LayerNames = layerNames;
            this.DataSetNames = dataSetNames;
            return Check(ruleNames);
        }

        /// <summary>
        /// 执行指定的规则并返回结果
        /// </summary>
        /// <returns></returns>
        private List<RuleEntity> Check(List<string> ruleNames)
        {
            List<RuleEntity> allErrors = new List<RuleEntity>();
            try
            {
                foreach (string item in ruleNames)
                {
                    if (this.ExcuteRules != null && this.ExcuteRules.Count > 0 && this.ExcuteRules.FirstOrDefault(x => x.Item1.Equals(item)) == null)
                        continue;
                    if (this.DisExecuteRules != null && this.DisExecuteRules.Contains(item))
                        continue;
                    // GetMethod matches a public method by exact name, throws
                    // AmbiguousMatchException when that name is overloaded, and returns null for
                    // unknown names, which are then skipped.
                    MethodInfo method = this.GetType().GetMethod(item);
                    if (method != null)
                    {
                        // No arguments are passed, so only parameterless rules can run; an
                        // exception inside a rule arrives wrapped in TargetInvocationException and
                        // still passes through the finally below.
                        object result = method.Invoke(this, null);
                        if (result != null)
                        {
                            // Any other return type, and null from a void method, adds nothing;
                            // with names [A, B] and an allow-list holding only A, only A's entity
                            // or list reaches allErrors.
                            if (result is RuleEntity)
                            {
                                allErrors.Add(result as RuleEntity);
                            }
                            else if (result is List<RuleEntity>)
                            {
                                allErrors.AddRange(result as List<RuleEntity>);
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                return allErrors;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.DisposeConnect();//释放连接
            }
        }
        /// <summary>
        ///  创建gdb工作空间
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <returns></returns>
        private IWorkspace OpenWorkspace(string sourcePath)
        {
            AccessWorkspaceFactory workspaceFactory = new AccessWorkspaceFactoryClass();
            IPropertySet propertySet = new PropertySetClass();
            propertySet.SetProperty("DATABASE", sourcePath);
            return workspaceFactory.Open(propertySet, 0);

        }

        /// <summary>
        /// 创建MDB连接
        /// </summary>
        /// <param name="connectionString"></param>
        private void OpenConnection(string connectionString)
        {
            this.mdbHelper = new MDBHelper(connectionString);
            this.mdbHelper.connOpen();
        }

        /// <summary>
        /// 提取BGFW涉及到的数据
        /// </summary>
        private void ConvertBGFW()
        {
            // A new dictionary is made on every call, so earlier entries are dropped even when the
            // bgfw table is empty.
            this.BGFWDic = new Dictionary<string, BGFWEntity>();
            string getbgfw = "select * from bgfw";
            DataTable dtbgfw = mdbHelper.ExecuteDataTable(getbgfw);
            if (dtbgfw == null || dtbgfw.Rows.Count <= 0)
            {
                return;
            }
            foreach (DataRow dr in dtbgfw.Rows)
            {
                string bsm = dr["bsm"].ToString();
                IGeometry shape = GeometryConvertHelper.ConvertWKTToIGeometry(dr["geometry"].ToString());
                // Rows sharing a bsm keep one entry whose shape comes from the last such row; two
                // rows with bsm "1" leave the second row's geometry.
                if (this.BGFWDic.ContainsKey(bsm))
                {
                    this.BGFWDic[bsm].Shape = shape;
                }
                else
                {
                    this.BGFWDic.Add(bsm, new BGFWEntity() { BSM = bsm, Shape = shape });
                }
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        private void DisposeConnect()
        {
            // The null check covers a run in which no connection was ever opened.
            if (this.mdbHelper != null)
            {
                this.mdbHelper.DisConn();
            }
        }


        public abstract List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace);

        public abstract List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IWorkspace> workspace);

        public abstract List<RuleEntity> ExcuteCheck(IWorkspace workspace, List<string> layerNames, List<string> dataSetNames);


        /// <summary>
        /// 求交函数
        /// </summary>
        /// <returns></returns>
        public IGeometry InterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry resultGeo = null;
                if (pGeo1 == null || pGeo2 == null) return null;

                ITopologicalOperator topo = pGeo1 as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                if (topo != null)
                {
                    // Simplify changes both input geometries in place, so the caller's objects are
                    // altered by this call.
                    topo.Simplify();
                    ITopologicalOperator topo2 = pGeo2 as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                    topo2.Simplify();
                    // Any polyline input gives a 1D result, otherwise any polygon gives 2D,
                    // otherwise pGeo2's own dimension is used; a polygon against a polyline yields
                    // the line parts inside the polygon.
                    if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolyline || pGeo2.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        resultGeo = topo.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    }
                    else if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolygon || pGeo2.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        resultGeo = topo.Intersect(pGeo2, esriGeometryDimension.esriGeometry2Dimension);
                    }
                    else
                    {
                        resultGeo = topo.Intersect(pGeo2, pGeo2.Dimension);
                    }

                    if (resultGeo != null)
                    {
                        ESRI.ArcGIS.Geometry.ITopologicalOperator topo3 = resultGeo as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                        topo3.Simplify();
                    }
                    return resultGeo;
                }
                return null;
            }
            catch (System.Exception ex)
            {

                throw ex;
            }
        }
    }
}
