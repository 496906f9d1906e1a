/*
 * Runs a list of named rule checks against shared input state and gathers their results. Each
 * StartCheck overload first stores its inputs in the public properties; some overloads also open
 * an Access workspace or a data connection, and one reads the WKID and the bgfw geometries. Each
 * overload then calls Check. Check finds each rule by name among the subclass's public
 * parameterless methods and invokes it by reflection. Rule methods take no arguments, so they read
 * DicFeatureClass, Workspace, BGFWDic and the other properties instead. ExcuteRules acts as an
 * allow list and DisExecuteRules as a skip list, and Check closes any data connection whether the
 * rules succeed or throw.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.CheckHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Elrozo.RuleCheck.XJRuleCheck
{
    public abstract class RuleCheckBase_DTB
    {
        public MDBHelper mdbHelper { get; set; }
        public bool FirstRun { get; set; } = true;
        public List<RuleEntity> AllRGError { get; set; } = new List<RuleEntity>();

        /// <summary>
        /// Each subclass implements these four overloads by forwarding to the matching protected
        /// StartCheck with its own list of rule method names.
        /// </summary>
        public abstract List<RuleEntity> ExcuteCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> dicFeatureClass);
        public abstract List<RuleEntity> ExcuteCheck(string sourePath, IWorkspace workspace);
        public abstract List<RuleEntity> ExcuteCheck(string sourePath, Dictionary<string, IFeatureClass> dicFeatureClass);
        public abstract List<RuleEntity> ExcuteCheck(IWorkspace workspace,List<string> layerNames,List<string> dataSetNames);


        /// <summary>
        /// Set only by the StartCheck overload that takes a dictionary of feature classes, which
        /// releases this COM object in its finally block, so after that call returns the field
        /// holds a released reference.
        /// </summary>
        public IWorkspace sourceWorkSpace;
        public string TBBSM { get; set; }
        public string SourcePath { get; set; }


        public string ProcessDataPath { get; set; }

        /// <summary>
        /// Keyed by bsm and filled by ConvertBGFW, which only the workspace overload of StartCheck
        /// calls; with the other overloads it stays null unless set elsewhere.
        /// </summary>
        public Dictionary<string, BGFWEntity> BGFWDic { get; set; }
        /// <summary>
        /// Allow list matched against Item1. A null or empty list lets every rule name through;
        /// otherwise only names with a matching tuple run.
        /// </summary>
        public List<Tuple<string>> ExcuteRules { get; set; }
        /// <summary>
        /// Skip list applied after ExcuteRules, so a name present in both is skipped.
        /// </summary>
        public List<string> DisExecuteRules { get; set; }

        public IFeatureWorkspace Workspace { get; set; }
        /// <summary>
        /// Taken from the WKID column of the first WJMetadata row; stays 0 when that table returns
        /// no rows.
        /// </summary>
        public int Wkid { get; set; }
        public List<string> LayerNames { get; set; }
        public List<string> DataSetNames { get; set; }
        public Dictionary<string, IFeatureClass> DicFeatureClass { get; set; }

        /// <summary>
        /// Order matters: the connection must be open before WJMetadata and bgfw are read, and
        /// Check closes it in its finally block (or the catch below if reading them throws).
        /// </summary>
        protected List<RuleEntity> StartCheck(string sourePath, IWorkspace workSpace, List<string> ruleNames)
        {
            SourcePath = sourePath;
            Workspace = workSpace as IFeatureWorkspace;

            OpenConnection(sourePath);
            try
            {
                var dt = mdbHelper.ExecuteDataTable("select * from WJMetadata");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Convert.ToInt32 throws on a DBNull or non-numeric value, and the catch below
                    // then closes the connection before rethrowing.
                    Wkid = Convert.ToInt32(dt.Rows[0]["WKID"]);

                }
                ConvertBGFW();
            }
            catch
            {
                DisposeConnect();
                throw;
            }
            return Check(ruleNames);
        }


        /// <summary>
        /// Opens no connection or workspace, so rules run on this path see only TBBSM, SourcePath
        /// and DicFeatureClass from this call.
        /// </summary>
        protected List<RuleEntity> StartCheck(string tbbsm, string sourePath, Dictionary<string, IFeatureClass> dicFeatureClass, List<string> ruleNames)
        {

            TBBSM = tbbsm;
            SourcePath = sourePath;
            DicFeatureClass = dicFeatureClass;
            return Check(ruleNames);
        }

        protected List<RuleEntity> StartCheck(string sourePath, Dictionary<string, IFeatureClass> workspace, List<string> ruleNames)
        {

            // Opens the same file both as an Access workspace and as a data connection; the
            // workspace is released once the rules have run.
            sourceWorkSpace = OpenWorkspace(sourePath);
            Workspace = sourceWorkSpace as IFeatureWorkspace;
            SourcePath = sourePath;
            DicFeatureClass = workspace;
            try
            {
                // The connection is opened inside the try so that a failure to open still releases
                // the workspace; Check's own finally closes the connection.
                OpenConnection(sourePath);
                return Check(ruleNames);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(sourceWorkSpace);
            }
        }

        /// <summary>
        /// Sets only the workspace and the name lists; mdbHelper is not opened here, so
        /// DisposeConnect has nothing to close unless an earlier call left a helper.
        /// </summary>
        protected List<RuleEntity> StartCheck(IWorkspace workspace, List<string> ruleNames,List<string> layerNames, List<string> dataSetNames)
        {
            Workspace = workspace as IFeatureWorkspace;
            LayerNames = layerNames;
            DataSetNames = dataSetNames;
            return Check(ruleNames);
        }

        /// <summary>
        /// The source path is passed unchanged as the MDBHelper argument, and the helper stays in
        /// mdbHelper until DisposeConnect disconnects it.
        /// </summary>
        private void OpenConnection(string connectionString)
        {
            mdbHelper = new MDBHelper(connectionString);
            mdbHelper.connOpen();
        }

        private void  ConvertBGFW()
        {
            // Replaced on each call, so a null result or an empty bgfw table leaves an empty
            // dictionary rather than null.
            BGFWDic = new Dictionary<string, BGFWEntity>();

            string sql = "select * from bgfw";

            var dt = mdbHelper.ExecuteDataTable(sql);
            if (dt == null || dt.Rows.Count <= 0)
            {
            }
            else
            {              
                foreach (DataRow dr in dt.Rows)
                {
                    var bsm = dr["bsm"].ToString();
                    var geo = GeometryConvertHelper.ConvertWKTToIGeometry(dr["geometry"].ToString());

                    // Duplicate bsm values keep one entry, and the geometry from the last such row
                    // wins; two rows with bsm "A" give one entry holding the second row's shape.
                    if (BGFWDic.ContainsKey(bsm))
                    {
                        BGFWDic[bsm].Shape = geo;
                    }
                    else
                    {
                        BGFWDic.Add(bsm, new BGFWEntity() { BSM = bsm, Shape = geo });
                    }

                }
            }
        }

        private void DisposeConnect()
        {
            // Null when the overload used never called OpenConnection.
            if (mdbHelper != null)
            {
                mdbHelper.DisConn();
            }
        }

        private List<RuleEntity> Check(List<string> ruleNames)
        {

            var checkedResultList = new List<RuleEntity>();
            try
            {

                foreach (var item in ruleNames)
                {
                    // With ExcuteRules holding only ("JC001") and ruleNames JC001 and JC002, JC002
                    // is skipped here. The match uses string.Equals, so it is case-sensitive.
                    if ((ExcuteRules != null && ExcuteRules.Count > 0 && ExcuteRules.FirstOrDefault(x => x.Item1.Equals(item)) == null)) continue;

                    if (DisExecuteRules != null && DisExecuteRules.Contains(item)) continue;
                                  
                    //反射获取指定的方法名
                    MethodInfo checkMethod = this.GetType().GetMethod(item);

                    // Type.GetMethod(string) finds only public methods, so a name with no such
                    // method is skipped silently. Invoke is passed no arguments, so the method
                    // found must take no parameters.
                    if (checkMethod != null)
                    {
                        //调用指定的方法
                        var obj = checkMethod.Invoke(this, null);
                        // A null return adds nothing, and any return type other than RuleEntity or
                        // List<RuleEntity> is dropped.
                        if (obj != null)
                        {
                            if (obj is RuleEntity)
                            {
                                checkedResultList.Add(obj as RuleEntity);
                            }
                            else if (obj is List<RuleEntity>)
                            {
                                checkedResultList.AddRange(obj as List<RuleEntity>);
                            }
                        }


                    }
                }

                return checkedResultList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after success and after failure alike, so every Check ends with the data
                // connection closed if one was open.
                DisposeConnect();
            }

        }

        /// <summary>
        /// Opens the file as a personal geodatabase by passing the path under the DATABASE property
        /// of the Access workspace factory.
        /// </summary>
        private IWorkspace OpenWorkspace(string sourcePath)
        {
            AccessWorkspaceFactory pWSF = new AccessWorkspaceFactoryClass();
            IPropertySet pPro = new PropertySetClass();
            pPro.SetProperty("DATABASE", sourcePath);
            return pWSF.Open(pPro, 0);
        }

        /// <summary>
        /// Returns null when either geometry is null or pGeo1 is not an ITopologicalOperator. Both
        /// inputs are simplified in place first, so the caller's geometries are changed. The output
        /// dimension is chosen as follows: if either input is a point the result is 0-dimensional;
        /// otherwise, if either is a polyline the result is 1-dimensional; otherwise it takes
        /// pGeo2's dimension. For example, a polygon with a polyline yields lines, and two polygons
        /// yield a polygon.
        /// </summary>
        public IGeometry InterSect(IGeometry pGeo1, IGeometry pGeo2)
        {
            try
            {
                IGeometry tempInterSectGeo = null;
                if (pGeo1 == null || pGeo2 == null)
                    return null;
                ITopologicalOperator pTopo = pGeo1 as ITopologicalOperator;
                if (pTopo != null)
                {
                    pTopo.Simplify();
                    ITopologicalOperator pTopoOther = pGeo2 as ITopologicalOperator;
                    pTopoOther.Simplify();

                    if (pGeo1.GeometryType == esriGeometryType.esriGeometryPoint || pGeo2.GeometryType == esriGeometryType.esriGeometryPoint)
                    {
                        tempInterSectGeo = pTopo.Intersect(pGeo2, esriGeometryDimension.esriGeometry0Dimension);
                    }
                    else if (pGeo1.GeometryType == esriGeometryType.esriGeometryPolyline || pGeo2.GeometryType == esriGeometryType.esriGeometryPolyline)
                    {
                        tempInterSectGeo = pTopo.Intersect(pGeo2, esriGeometryDimension.esriGeometry1Dimension);
                    }
                    else
                    {
                        tempInterSectGeo = pTopo.Intersect(pGeo2, pGeo2.Dimension);
                    }
                    if (tempInterSectGeo != null)
                    {
                        // The result is simplified too, so callers receive a topologically
                        // simplified geometry.
                        ITopologicalOperator pTopo5 = tempInterSectGeo as ITopologicalOperator;
                        pTopo5.Simplify();
                    }

                    return tempInterSectGeo;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                throw e;
            }

        }
    }


    public class BGFWEntity
    {
        public string BSM { get; set; }
        public IGeometry Shape { get; set; }
    }
}
