/*
 * Runs a geodatabase topology check on one feature dataset, turns each reported topology error
 * into a RuleEntity, and can also create an empty personal geodatabase file. The public
 * CreateTopology drives the sequence. It finds the dataset by its unqualified name, takes an
 * exclusive schema lock and deletes any leftover topology named TopologyDataCheck. It then creates
 * a new topology, adds the named feature classes and the supplied rules, validates the dirty area
 * over the topology's extent, and reads the errors rule by rule. The topology exists only for one
 * call: it is deleted again in the finally block, and only then does the lock go back to shared.
 * The private CreateTopology overload shares that exclusive lock and leaves it in place when it
 * succeeds.
 */
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;


namespace Elrozo.RuleCheck.CheckHelper
{
    /// <summary>
    /// 梳理挂接工具箱拓扑工具类
    /// </summary>
    public class DataCheckTopologyHelper
    {
        #region //【拓扑检查】
        /// <summary>
        /// 创建拓扑
        /// </summary>
        /// <param name="lstTopologyRule"></param>
        /// <param name="m_Workspace"></param>
        /// <param name="lstFeatureClassTabelName"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public static List<RuleEntity> CreateTopology(List<ITopologyRule> lstTopologyRule, IWorkspace m_Workspace, List<string> lstFeatureClassTabelName, string objectName = "TDBZSJJ")
        {
            // Passed on to the private CreateTopology overload; because it is not 0 it is used as
            // the cluster tolerance itself, whereas 0 would select the dataset's
            // DefaultClusterTolerance.
            double clusterTolerance = 0.0001;
            IFeatureDataset featureDataset = null;
            ISchemaLock pSchemaLock = null;
            ITopology pTopology = null;
            try
            {
                if (m_Workspace == null) throw new Exception("获取默认工作空间为空！");
                // Matching uses the part after the last dot, so an owner-qualified dataset such as
                // X.TDBZSJJ also matches the default name; a null result is turned into the
                // exception below.
                featureDataset = GetFeatureDatasetByName(m_Workspace, objectName);
                if (featureDataset == null)
                {
                    throw new Exception("当前工程数据中不存在【" + objectName + "】");
                }
                pSchemaLock = featureDataset as ISchemaLock;
                // The exclusive lock is held for the whole check, because deleting, creating and
                // filling the topology all change the dataset's schema. If another connection
                // holds a lock on the dataset, this call throws and the check ends in the catch
                // below.
                pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                // Removes a topology left by an earlier run under the same fixed name, so the name
                // is free for the create that follows.
                CheckTopologyExist(m_Workspace, featureDataset, "TopologyDataCheck");
                // This overload asks for the exclusive lock again; when it succeeds it leaves the
                // lock in place for the steps below.
                pTopology = CreateTopology(featureDataset, "TopologyDataCheck", clusterTolerance);
                if (pTopology == null) throw new Exception("创建拓扑失败");
                List<IFeatureClass> lstFeatureclass = new List<IFeatureClass>();
                foreach (var item in lstFeatureClassTabelName)
                {
                    // Each name is opened from the whole workspace, but AddClass only accepts
                    // classes inside the topology's own feature dataset, so a class from elsewhere
                    // makes the check fail.
                    IFeatureClass featureclass = (m_Workspace as IFeatureWorkspace).OpenFeatureClass(item);
                    string tabelName = Path.Combine((featureclass as IDataset).Workspace.PathName, featureclass.FeatureDataset.Name, item);
                    // Every class gets weight 1.0 and XY and Z ranks of 1, so no class ranks above
                    // another when vertices are clustered; event notification on validate is off.
                    pTopology.AddClass(featureclass, 1.0, 1, 1, false);
                    // Kept so these classes can be released once the errors have been read.
                    lstFeatureclass.Add(featureclass);
                }

                // Rules are added in list order. The first rule the container refuses aborts the
                // whole check, and the partly built topology is still deleted in finally.
                foreach (var item in lstTopologyRule)
                {
                    ITopologyRuleContainer pRuleCont = pTopology as ITopologyRuleContainer;
                    // Check to see if the rule can be added to the topology.
                    if (pRuleCont.get_CanAddRule(item))
                    {
                        //Add the rule to the topology.
                        pRuleCont.AddRule(item);
                    }
                    else
                    {
                        //The rule cannot be added using this geodatabase.
                        throw new ArgumentException("无法将指定的规则添加到拓扑中");

                    }
                }


                IGeoDataset pGeoDS = pTopology as IGeoDataset; // Dynamic cast
                // The same extent is used as the area to validate and as the area searched for
                // errors, so every error inside the topology is reported.
                IEnvelope pEnvelope = pGeoDS.Extent; // Get the extent of the topology.  

                // Must come before reading errors: a newly built topology holds no error features
                // until it has been validated.
                ValidateTopology(pTopology, pEnvelope);
                List<RuleEntity> lstRuleEntity = FindAllErrorFeatures(pTopology, pEnvelope, lstFeatureclass);

                // Cleanup
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pGeoDS);
                // On this success path the feature classes and the caller's rule objects are fully
                // released, so the caller must not use the rules in lstTopologyRule after this
                // method returns.
                foreach (var item in lstFeatureclass)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(item);
                }
                foreach (var item in lstTopologyRule)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(item);
                }
                return lstRuleEntity;
            }
            catch (Exception ex)
            {
                // Any failure, including the ArgumentException for a refused rule, reaches the
                // caller as a plain Exception whose message carries the check prefix; the original
                // exception type is not kept.
                throw new Exception("拓扑检查发生异常：" + ex.Message.ToString());
            }
            finally
            {
                // The topology reference is dropped before the delete below, which looks the
                // topology up again by name.
                if (pTopology != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pTopology);
                }
                if (m_Workspace != null && featureDataset != null)
                {
                    // The topology is deleted again whether the check succeeded or failed. The errors
                    // have already been copied into RuleEntity objects. A failed delete is not raised
                    // here, so it neither hides the check's result nor skips the releases below; the
                    // next check deletes a topology left behind before it creates its own.
                    try
                    {
                        CheckTopologyExist(m_Workspace, featureDataset, "TopologyDataCheck");
                    }
                    catch { }
                }
                // The lock goes back to shared only after the delete, because the delete itself
                // needs the exclusive lock.
                if (pSchemaLock != null)
                {
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pSchemaLock);
                }
                if (featureDataset != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureDataset);
                }
                // The caller's workspace wrapper is released here as well, so the caller's own
                // reference to it may no longer be usable after this call.
                if (m_Workspace != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Workspace);
                }
            }
        }
        /// <summary>
        /// 检查要素数据集是否存在拓扑，若存在则删除
        /// </summary>
        /// <param name="m_Workspace"></param>
        /// <param name="pFeatDS"></param>
        /// <param name="topologyName"></param>
        private static void CheckTopologyExist(IWorkspace m_Workspace, IFeatureDataset pFeatDS, string topologyName)
        {
            try
            {
                // Null inputs make this method do nothing instead of raising an error.
                if (m_Workspace == null || pFeatDS == null)
                {
                    return;
                }

                // The name is checked across the whole workspace through IWorkspace2, but the
                // topology is then fetched from this feature dataset's container only.
                bool pNameExists = (m_Workspace as IWorkspace2).get_NameExists(esriDatasetType.esriDTTopology, topologyName);
                if (pNameExists)
                {
                    ITopologyContainer pTopologyContainer = pFeatDS as ITopologyContainer;
                    if (pTopologyContainer != null)
                    {
                        ITopology pTopology = pTopologyContainer.get_TopologyByName(topologyName);
                        if (pTopology != null)
                        {
                            IDataset pDataset = pTopology as IDataset;
                            // Deleting the topology removes it and its error features; the member
                            // feature classes and their rows stay.
                            pDataset.Delete();
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(pDataset);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures come back as an Exception with a delete prefix. CreateTopology lets
                // this end the check on its first call but swallows it in its finally block.
                throw new Exception("删除拓扑失败：" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a one-class rule that covers every subtype of featureClass, linked to the class
        /// by FeatureClassID, and adds it to topology. It throws ArgumentException when the
        /// container refuses the rule.
        /// </summary>
        private void AddRuleToTopology(ITopology topology, esriTopologyRuleType ruleType, string ruleName, IFeatureClass featureClass)
        {
            //Create a topology rule and set its properties.
            ITopologyRule topologyRule = new TopologyRule();
            topologyRule.TopologyRuleType = ruleType;
            topologyRule.Name = ruleName;
            topologyRule.OriginClassID = featureClass.FeatureClassID;
            topologyRule.AllOriginSubtypes = true;

            //Add the topology rule to the topology.
            ITopologyRuleContainer pRuleCont = topology as ITopologyRuleContainer;
            if (pRuleCont.get_CanAddRule(topologyRule))
            {
                pRuleCont.AddRule(topologyRule);
            }
            else
            {
                //The rule cannot be added using this geodatabase.
                throw new ArgumentException("无法将指定的规则添加到拓扑中");
            }
        }
        /// <summary>
        /// Two-class form of the method above. The origin and destination are set by class id and
        /// subtype, and the same CanAddRule test decides between adding the rule and throwing
        /// ArgumentException.
        /// </summary>
        private void AddRuleToTopology(ITopology topology, esriTopologyRuleType ruleType, string ruleName,
                          IFeatureClass originClass, int originSubtype, IFeatureClass destinationClass, int destinationSubtype)
        {
            //Create a topology rule and set its properties.
            ITopologyRule topologyRule = new TopologyRule();
            topologyRule.TopologyRuleType = ruleType;
            topologyRule.Name = ruleName;
            topologyRule.OriginClassID = originClass.FeatureClassID;
            topologyRule.AllOriginSubtypes = true;
            topologyRule.OriginSubtype = originSubtype;

            topologyRule.DestinationClassID = destinationClass.FeatureClassID;
            topologyRule.AllDestinationSubtypes = true;
            topologyRule.DestinationSubtype = destinationSubtype;

            //Add the topology rule to the topology.
            ITopologyRuleContainer pRuleCont = topology as ITopologyRuleContainer;
            if (pRuleCont.get_CanAddRule(topologyRule))
            {
                pRuleCont.AddRule(topologyRule);
            }
            else
            {
                //The rule cannot be added using this geodatabase.
                throw new ArgumentException("无法将指定的规则添加到拓扑中");
            }
        }

        /// <summary>
        /// 创建Geodatabase拓扑
        /// </summary>
        /// <param name="pFtDs"></param>
        /// <param name="pTopologyName"></param>
        /// <param name="clusterTolerance"></param>
        private static ITopology CreateTopology(IFeatureDataset pFtDs, string pTopologyName, double clusterTolerance = 0)
        {
            // A null dataset yields null, which the public caller turns into its create-failed
            // exception.
            if (pFtDs == null) return null;
            ISchemaLock pSchemaLock = pFtDs as ISchemaLock;
            ITopology pTopology = null;
            try
            {
                pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                ITopologyContainer2 pTopologyContainer = pFtDs as ITopologyContainer2;
                // A tolerance of 0 means the dataset default; the public caller passes 0.0001,
                // which is used unchanged. -1 puts no limit on the number of errors generated, and
                // the empty string selects the default configuration keyword.
                pTopology = pTopologyContainer.CreateTopology(pTopologyName, clusterTolerance == 0 ? pTopologyContainer.DefaultClusterTolerance : clusterTolerance, -1, "");
                return pTopology;
            }
            catch (Exception ex)
            {
                // The wrapped failure leaves pTopology null, so the finally block below still
                // returns the lock to shared.
                throw new Exception("创建拓扑异常：" + ex.Message.ToString());
            }
            finally
            {
                // Only a failed create goes back to a shared lock. On success the exclusive lock
                // stays, because the caller adds classes and rules and deletes the topology under
                // it, and goes back to shared itself.
                if (pTopology == null)
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// 根据名称获取要素数据集
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public static IFeatureDataset GetFeatureDatasetByName(IWorkspace workspace, string dsName)
        {
            string objectName = "";
            IFeatureDataset featureDataset = null;
            // Walks every feature dataset in the workspace and returns the first one whose name,
            // without any qualifier, equals dsName; it returns null if none does.
            IEnumDataset pEnumDataset = workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            pEnumDataset.Reset();
            IDataset pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                objectName = GetFeatureObjectName(pDataset.Name);
                // string.Equals compares ordinally, so the case must match: abc does not match
                // ABC.
                if (objectName.Equals(dsName))
                {
                    featureDataset = pDataset as IFeatureDataset;
                    break;
                }
                pDataset = pEnumDataset.Next();
            }
            // Only the enumerator is released here. The returned dataset belongs to the caller;
            // CreateTopology releases it in its finally block.
            Marshal.ReleaseComObject(pEnumDataset);
            return featureDataset;
        }

        /// <summary>
        /// 去除名称中的前缀（如所有者）
        /// </summary>
        /// <param name="objectName"></param>
        /// <returns></returns>
        private static string GetFeatureObjectName(string objectName)
        {
            // Keeps the text after the last dot, so DB.OWNER.ROADS gives ROADS. A name without a
            // dot is returned as it is, and a name ending in a dot gives an empty string.
            int index = objectName.LastIndexOf(".");
            if (index >= 0)
            {
                return objectName.Substring(index + 1);
            }
            else
            {
                return objectName;
            }
        }

        /// <summary>
        /// 验证拓扑
        /// </summary>
        /// <param name="topology"></param>
        /// <param name="envelope"></param>
        private static void ValidateTopology(ITopology topology, IEnvelope envelope)
        {
            // Create a polygon from the input envelope. We'll use this polygon to get the region of the topology that is dirty.
            IPolygon pDirtyPolygon = new PolygonClass() as IPolygon;
            ISegmentCollection pSegCol = pDirtyPolygon as ISegmentCollection; // Dynamic cast
            // SetRectangle gives the polygon the envelope's four sides, so the envelope can be
            // passed as an area.
            pSegCol.SetRectangle(envelope);

            // Use the geometry of the polygon to get the part of the topology that needs to be revalidated.
            IPolygon pValidatePoly = topology.get_DirtyArea(pDirtyPolygon);
            // An empty dirty area means nothing needs validating, and ValidateTopology is not
            // called at all.
            if (!pValidatePoly.IsEmpty)
            {
                IEnvelope pValidateEnv = pValidatePoly.Envelope;
                // Validation is limited to the envelope of the dirty area, which can be smaller
                // than the envelope passed in.
                IEnvelope pValidatedEnv = topology.ValidateTopology(pValidateEnv);
            }

            // Clean up.
            Marshal.ReleaseComObject(pDirtyPolygon);
            Marshal.ReleaseComObject(pValidatePoly);
        }

        /// <summary>
        /// 查找所有错误
        /// </summary>
        /// <param name="topology"></param>
        /// <param name="searchExtent"></param>
        public static List<RuleEntity> FindAllErrorFeatures(ITopology topology, IEnvelope searchExtent, List<IFeatureClass> lstFeatureClass)
        {

            // Returns one RuleEntity per reported error, collected rule by rule in the order the
            // topology lists its rules; only ErrorId is filled in.
            List<RuleEntity> lstRuleEntity = new List<RuleEntity>();
            try
            {
                // Get the error features container that will hold each rule's error features
                IErrorFeatureContainer pErrFeatCont = topology as IErrorFeatureContainer;
                IGeoDataset pGeoDS = topology as IGeoDataset;

                // Get the spatial reference of the topology's feature classes
                ISpatialReference pSpatRef = pGeoDS.SpatialReference;

                // Get the topology's rules
                ITopologyRuleContainer pRuleCont = topology as ITopologyRuleContainer;
                IEnumRule pEnumRule = pRuleCont.Rules;
                pEnumRule.Reset();
                IRule pIRule;
                while ((pIRule = pEnumRule.Next()) != null)
                {
                    ITopologyRule pRule = pIRule as ITopologyRule; // Dynamic cast
                    // Get the topology's error features
                    IEnumTopologyErrorFeature pEnumTopoErrFeat = pErrFeatCont.get_ErrorFeatures(pSpatRef, pRule, searchExtent, true, true);

                    // Iterate through the error features
                    ITopologyErrorFeature pTopoErrFeat;
                    while ((pTopoErrFeat = pEnumTopoErrFeat.Next()) != null)
                    {
                        RuleEntity entity = new RuleEntity();
                        // ErrorId is the origin feature's ObjectID as text, for example 42 becomes
                        // "42".
                        entity.ErrorId = pTopoErrFeat.OriginOID.ToString();


                        // An error whose OriginOID is 0 or less is kept only if its shape is
                        // non-empty and is a geometry collection; otherwise it is released and
                        // skipped. A kept one has an ErrorId such as "0" or "-1".
                        if (pTopoErrFeat.OriginOID <= 0)
                        {
                            // PolygonNoDuplicate 规则,pIErrorFeature.OriginOID小于0
                            if (pTopoErrFeat == null || (pTopoErrFeat as IFeature).ShapeCopy.IsEmpty)
                            {
                                Marshal.ReleaseComObject(pTopoErrFeat);
                                continue;
                            }
                            else
                            {
                                var map = (pTopoErrFeat as IFeature).ShapeCopy as IGeometryCollection;
                                if (null == map)
                                {
                                    Marshal.ReleaseComObject(pTopoErrFeat);
                                    continue;
                                }
                            }
                        }


                        // No duplicates are removed, so the same ErrorId can appear several times
                        // when one feature breaks several rules or breaks one rule in several
                        // places.
                        lstRuleEntity.Add(entity);
                        // A garbage collection is forced after every error entity, and again in
                        // the finally block below on every exit.
                        System.GC.Collect();
                        Marshal.ReleaseComObject(pTopoErrFeat);
                    }
                    Marshal.ReleaseComObject(pEnumTopoErrFeat);
                }
                return lstRuleEntity;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                System.GC.Collect();
                System.GC.WaitForFullGCComplete();
            }
        }

        /// <summary>
        /// 创建个人地理数据库（mdb）文件
        /// </summary>
        /// <param name="strMdbFileName"></param>
        public static void CreateMdbfile(string strMdbFileName)
        {

            // Does nothing when the path already exists, so an existing file is never overwritten.
            if (!File.Exists(strMdbFileName))
            {
                // The file name without its extension becomes the geodatabase name and the
                // directory becomes its location: out\check.mdb gives the name check in the folder
                // out.
                string strMdbName = System.IO.Path.GetFileNameWithoutExtension(strMdbFileName);
                string sFileName = System.IO.Path.GetFileName(strMdbFileName);
                string strDirectoryName = System.IO.Path.GetDirectoryName(strMdbFileName);

                // A path with no file-name part, such as one ending in a separator, gives an empty
                // name, and nothing is created.
                if (strMdbName == "")
                    return;

                IWorkspaceFactory pWorkspaceFactory;
                pWorkspaceFactory = new AccessWorkspaceFactoryClass();
                IWorkspaceName pWorkspaceName;
                // The null property set and the window handle of 0 are passed to the factory's
                // Create call.
                pWorkspaceName = pWorkspaceFactory.Create(strDirectoryName, strMdbName, null, 0);

                IName pName;
                IWorkspace pWorkspace;
                pName = (IName)pWorkspaceName;
                // The new workspace is opened once and released straight away; nothing is written
                // into it here.
                pWorkspace = (IWorkspace)pName.Open();
                IFeatureWorkspace pAccessFWorkSpace; // Explicit Cast
                pAccessFWorkSpace = pWorkspace as IFeatureWorkspace;

                System.Runtime.InteropServices.Marshal.ReleaseComObject(pWorkspace);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pWorkspaceFactory);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pWorkspaceName);
            }
            else
            {
            }
        }
    }
    #endregion
}
