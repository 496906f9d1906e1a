/*
 * Static wrappers around ArcGIS geoprocessing tools (check geometry, intersect, buffer, dissolve,
 * polygon neighbors, erase, multipart to singlepart, select, feature class conversion, calculate
 * field), plus a few direct geodatabase operations: deleting a dataset or a field by name, testing
 * one geometry for simplicity and identifying features under a geometry. Each tool method creates
 * its own Geoprocessor with OverwriteOutput on, sets the tool's parameters and runs it. On failure
 * most methods throw a new Exception made of a Chinese prefix plus either the caught message or
 * the geoprocessor messages gathered by ReturnMessages. Methods that hand back a feature class
 * either open the tool's return value or decode output 0 through GetOutPutFeatureClass. No state
 * is kept between calls.
 */
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace Elrozo.RuleCheck.CheckHelper
{
    /// <summary>
    /// 尽量使用输出工作空间mdb临时数据库，可以避免很多问题
    /// </summary>
    public class GeoprocessorHelper
    {
        /// <summary>
        /// 图形自相交
        /// </summary>
        /// <param name="inFeatureClass">图层</param>
        /// <param name="outputPath">输出路径</param>
        /// <returns>成功返回true</returns>
        public static bool CheckGeometry(string inFeatureClass, string outTableName, string outPutMDBPath)
        {
            // Never changes, so the method either returns true or throws; failure is reported only
            // by exception.
            bool result = true;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                ESRI.ArcGIS.DataManagementTools.CheckGeometry tCheckGeometry = new ESRI.ArcGIS.DataManagementTools.CheckGeometry();
                // A null, empty or whitespace-only layer argument is rejected before the tool
                // runs. The catch below rewraps that exception, so its message arrives with the
                // prefix.
                if (!string.IsNullOrWhiteSpace(inFeatureClass))
                {
                    tCheckGeometry.in_features = inFeatureClass;
                }
                else
                {
                    throw new Exception("请输入要检查的图层！");
                }
                //要加上路径，如果不加路径情况下利用环境变量，不同的机器设置环境变量不同，导致目录不同生成不了要素
                tCheckGeometry.out_table = Path.Combine(outPutMDBPath, outTableName);
                //输出图层
                IGeoProcessorResult gpResult = gp.Execute(tCheckGeometry, null) as IGeoProcessorResult;
                // A null result or any job status other than succeeded counts as failure.
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception("CheckGeometryGP工具发生异常！");
                }
                // After a successful run, the calling thread is blocked for five seconds before
                // the method returns.
                Thread.Sleep(5000);
                return result;
            }
            catch (Exception ex)
            {
                // Every failure, including the two thrown above, is rethrown as a new Exception
                // with this prefix and the inner message. The original exception type and stack
                // trace are not carried along.
                throw new Exception("检查图形自相交发生异常：" + ex.Message.ToString());
            }

        }

        /// <summary>
        /// 计算2个时间点的差值
        /// </summary>
        /// <param name="dateTimeStart"></param>
        /// <param name="dateTimeEnd"></param>
        /// <returns></returns>
        public static decimal DateDiff(DateTime DateTimeStart, DateTime DateTimeEnd)
        {
            // Both instants become spans counted from tick zero so that their difference can be
            // taken. Duration makes the difference non-negative, so argument order does not
            // matter.
            TimeSpan start = new TimeSpan(DateTimeStart.Ticks);
            TimeSpan end = new TimeSpan(DateTimeEnd.Ticks);
            TimeSpan result = start.Subtract(end).Duration();
            // Rebuilds total seconds from the span's parts, with milliseconds as a decimal
            // fraction. Example: 10:00:00.000 and 10:01:30.250 give 0 days, 0 hours, 1 minute, 30
            // seconds and 250 ms, so 60 + 30 + 250/1000 = 90.25. Ticks finer than a millisecond
            // are dropped.
            decimal Diff = result.Days * 24 * 60 * 60 + result.Hours * 60 * 60 + result.Minutes * 60 + result.Seconds + decimal.Parse(result.Milliseconds.ToString()) / 1000;
            return Diff;
        }

        /// <summary>
        /// 检查单点图形
        /// </summary>
        /// <param name="pGeometry"></param>
        public static List<string> CheckGeometry(IGeometry pGeometry)
        {
            // Stays empty when the geometry is simple. Otherwise it receives at most one message,
            // because IsSimpleEx reports a single reason and every check below compares that same
            // value.
            List<string> re = new List<string>();
            try
            {
                // Copies the input into a new polygon so the simplicity test always runs with
                // polygon rules, whatever the input geometry type. A polygon keeps its rings (parts
                // and holes); the vertices of any other geometry form one ring.
                IPointCollection pTempGeometry = new PolygonClass();
                IPointCollection pPointCollection = pGeometry as IPointCollection;
                if (pGeometry is IPolygon)
                    (pTempGeometry as IGeometryCollection).AddGeometryCollection(pGeometry as IGeometryCollection);
                else
                    pTempGeometry.AddPointCollection(pPointCollection);

                ITopologicalOperator3 pTopologicalOperator3 = pTempGeometry as ITopologicalOperator3;
                // Initial value only; IsSimpleEx overwrites it through the out parameter.
                esriNonSimpleReasonEnum pReason = esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections;
                // Clearing the flag makes IsSimpleEx recompute simplicity rather than rely on a
                // simple state recorded on the geometry.
                pTopologicalOperator3.IsKnownSimple = false;//总是检查图形
                if (pTopologicalOperator3.get_IsSimpleEx(out pReason) == false)//当图形不是SIMPLE的时候，诊断其具体原因
                {
                    // Only these four reasons are mapped. A non-simple geometry with any other
                    // reason yields an empty list, exactly like a simple one.
                    if (pReason == esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections) //自相交图形
                    {
                        re.Add("图形存在自相交");
                    }
                    if (pReason == esriNonSimpleReasonEnum.esriNonSimpleShortSegments)  //存在短线段
                    {
                        re.Add("图形存在短线段");
                    }
                    if (pReason == esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing)  //存在不闭合的环
                    {
                        re.Add("图形存在不闭合的环");
                    }
                    if (pReason == esriNonSimpleReasonEnum.esriNonSimpleEmptyPart)  //部分为空
                    {
                        re.Add("图形部分为空");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return re;
        }

        #region tool 相交

        /// <summary>
        /// 现状图层与其他图层做相交分析，产生与现状图层同一位置的面图层。
        /// </summary>
        /// <param name="inputFeatClass">输入图层（一般为现状图层或待检查图层）</param>
        /// <param name="clipFeatClass">裁剪的图层</param>
        /// <param name="outShpFileName">输出图层名称</param>
        public static void IntersectAnalysis(IFeatureClass inputFeatClass, IFeatureClass clipFeatClass, string outShpFileName)
        {
            Geoprocessor gp = null;
            IGpValueTableObject pValueTable = null;
            try
            {
                gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                //构造分析工具
                ESRI.ArcGIS.AnalysisTools.Intersect p = new ESRI.ArcGIS.AnalysisTools.Intersect();

                // Both feature class objects go into one multi-value input, one row each, with the
                // input class first.
                pValueTable = new GpValueTableObjectClass();
                pValueTable.SetColumns(2);

                object inFeatureLayer = inputFeatClass;
                object clipFeatureLayer = clipFeatClass;

                pValueTable.AddRow(ref inFeatureLayer);
                pValueTable.AddRow(ref clipFeatureLayer);

                //设定输入输出对象
                p.in_features = pValueTable;
                p.out_feature_class = outShpFileName;
                //保留与裁剪图层同一位置的现状图层面积

                p.join_attributes = "ALL";
                // INPUT makes the tool output the lowest geometry dimension among the inputs, so
                // two polygon classes give polygons. ALL carries every attribute of both inputs
                // into the output.
                p.output_type = "INPUT";

                //执行该工具
                gp.Execute(p, null);

            }
            catch (Exception ex)
            {
                // Only an exception raised by Execute reaches here; this overload never inspects
                // the returned result status.
                throw new Exception("相交分析发生异常：" + ex.Message.ToString());
            }
        }

        #endregion

        #region tool 缓冲区

        /// <summary>
        /// 缓冲区分析
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <param name="outputPath"></param>
        /// <param name="tolerance"></param>
        /// <param name="pFeatureLayer"></param>
        public static void BufferAnalysis(IFeatureClass pFeatureClass, string outputPath, double tolerance, ref IFeatureLayer pFeatureLayer)
        {
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                //缓冲区操作
                ESRI.ArcGIS.AnalysisTools.Buffer p = new ESRI.ArcGIS.AnalysisTools.Buffer();
                p.in_features = pFeatureClass;
                p.out_feature_class = outputPath;
                // The distance is the number with a linear unit appended. For example, tolerance 5
                // becomes "5 Meters" and 0.5 becomes "0.5 Meters".
                p.buffer_distance_or_field = tolerance + " Meters";
                // NONE keeps one buffer polygon per input feature. FULL buffers both sides of
                // lines, and ROUND gives lines rounded ends.
                p.dissolve_option = "NONE";
                p.line_side = "FULL";
                p.line_end_type = "ROUND";

                gp.Execute(p, null);
                IGeoProcessorResult gpResult = gp.Execute(p, null) as IGeoProcessorResult;
                // A null result or an unsuccessful status becomes an exception, which the catch
                // rewraps with the buffer-failure prefix.
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                    throw new Exception("缓冲异常");
            }
            catch (Exception ex)
            {
                throw new Exception("缓冲区建立失败:" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 删除要素数据集下的要素类（按名称）
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="name"></param>
        public static void DeleteFeatureDataset(IWorkspace ws, string name)
        {
            // A null workspace or an empty name makes the call a silent no-op.
            if (ws == null || string.IsNullOrEmpty(name))
            {
                return;
            }
            try
            {
                IEnumDatasetName pDsName;
                //要素工作空间
                IFeatureWorkspace pFeaWorkspace = ws as IFeatureWorkspace;

                // Enumerates every top-level dataset name of the workspace, whatever its type.
                pDsName = ws.get_DatasetNames(esriDatasetType.esriDTAny);
                pDsName.Reset();
                IDatasetName pTempDataname;
                //遍历要素集，查找数据
                pTempDataname = pDsName.Next();
                while (pTempDataname != null)
                {
                    //要素数据集下的要素类
                    if (pTempDataname.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IEnumDatasetName Fc_datasets;
                        // For a feature dataset, only the feature classes inside it are compared
                        // with the name. The feature dataset's own name is never matched, so this
                        // method never deletes a whole feature dataset.
                        Fc_datasets = (pTempDataname as IFeatureDatasetName).FeatureClassNames;

                        IDatasetName pFCname;
                        pFCname = Fc_datasets.Next();

                        while (pFCname != null)
                        {
                            // Case-sensitive match of the whole name. Only the first matching dataset
                            // is deleted, because the method returns straight after.
                            if (pFCname.Name.Equals(name))
                            {
                                DeleteByName(pFeaWorkspace, pFCname);//删除图层
                                return;
                            }

                            pFCname = Fc_datasets.Next();
                        }
                    }
                    else
                    {
                        // Top-level datasets of any other type are matched by their own name.
                        if (pTempDataname.Name.Equals(name))
                        {
                            DeleteByName(pFeaWorkspace, pTempDataname);//删除图层
                            return;
                        }
                    }

                    // If no name matches anywhere, the loop ends without deleting or reporting
                    // anything.
                    pTempDataname = pDsName.Next();
                }
            }
            catch (Exception ex) { throw ex; }
        }

        //删除数据集
        private static void DeleteByName(IFeatureWorkspace pFeaWorkspace, IDatasetName pDatasetName)
        {
            // The workspace must also implement IFeatureWorkspaceManage. Deletion works through
            // the dataset name object, so the dataset is never opened.
            IFeatureWorkspaceManage pWoekspaceManager = pFeaWorkspace as IFeatureWorkspaceManage;
            //删除数据
            pWoekspaceManager.DeleteByName(pDatasetName);
        }
        /// <summary>
        /// Joins all current geoprocessor messages, each prefixed with '$' and followed by two
        /// newlines, and returns an empty string when there are none. The failure paths use it to
        /// build exception text.
        /// </summary>
        private static string ReturnMessages(Geoprocessor gp)
        {
            string sMsg = "";
            //Geoprocessor
            if (gp.MessageCount > 0)
            {
                // The index runs from 0 to MessageCount-1 inclusive. For example, three messages
                // give "$m0\n\n$m1\n\n$m2\n\n".
                for (int Count = 0; Count <= gp.MessageCount - 1; Count++)
                {
                    sMsg += "$" + gp.GetMessage(Count) + "\n\n";
                }
            }
            return sMsg;
        }

        #region 字段计算

        /// <summary>
        /// 执行字段计算
        /// </summary>
        /// <param name="calc"></param>
        public static void CalculateField(CalculateField calc)
        {
            // The caller builds and configures the CalculateField tool. This method only runs it
            // and turns a null result or an unsuccessful status into an exception.
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                IGeoProcessorResult gpResult = gp.Execute(calc, null) as IGeoProcessorResult;
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception("字段计算执行失败！");
                }
            }
            catch
            {
                // Rethrows unchanged, keeping the original exception and stack trace.
                throw;
            }
        }

        /// <summary>
        /// 删除字段
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="fieldName"></param>
        public static void DeleteField(IFeatureClass layer, string fieldName)
        {
            // Any exception during lookup or deletion is swallowed, so the caller gets no signal
            // when the field is still there.
            try
            {
                ITable ipTable = (ITable)layer;
                IFields ipFields = ipTable.Fields;
                IField ipField;
                int fieldIndex = ipFields.FindField(fieldName);
                // FindField returns -1 for an unknown name, so a missing field is skipped without
                // error.
                if (fieldIndex >= 0)
                {
                    ipField = ipFields.get_Field(fieldIndex);
                    ipTable.DeleteField(ipField);
                }
            }
            catch { }
        }

        #endregion


        /// <summary>
        /// 获取与图形相交的要素
        /// </summary>
        /// <param name="iGeoMetry"></param>
        /// <param name="layer1"></param>
        /// <returns></returns>
        public static List<IFeature> FeatureIntersectFeatureClass(IGeometry pGeometry, List<IFeatureLayer> pLayers)
        {
            // Results from all layers are appended in layer order. A feature returned by several
            // layers appears once per layer.
            List<IFeature> pFeatureList = new List<IFeature>();
            try
            {
                // A null or empty geometry, or a null layer list, returns an empty list.
                if (pGeometry != null && !pGeometry.IsEmpty && pLayers != null)
                {
                    foreach (IFeatureLayer layer in pLayers)
                    {
                        //图层识别
                        IIdentify identify = layer as IIdentify;
                        // Layers that do not support IIdentify are skipped.
                        if (identify == null)
                            continue;
                        // A null array moves on to the next layer; otherwise each element is read
                        // as a row identify object.
                        IArray pIdentifyObject = identify.Identify(pGeometry);
                        if (pIdentifyObject == null)
                            continue;
                        for (int j = 0; j < pIdentifyObject.Count; j++)
                        {
                            IRowIdentifyObject pRowIdentifyObject = (IRowIdentifyObject)pIdentifyObject.get_Element(j);
                            if (pRowIdentifyObject == null)
                                continue;
                            IFeature pFeature = pRowIdentifyObject.Row as IFeature;
                            pFeatureList.Add(pFeature);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return pFeatureList;
        }
        /// <summary>
        /// 图形融合
        /// </summary>
        /// <param name="sourceFeatureClassPath"></param>
        /// <param name="out_feature_class"></param>
        /// <param name="dissolve_field"></param>
        /// <returns></returns>
        public static IFeatureClass Dissolve(IFeatureClass sourceFClass, string out_feature_class, string dissolve_field)
        {
            // The geoprocessor is created outside the try so that the catch can still read its
            // messages.
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {
                ESRI.ArcGIS.DataManagementTools.Dissolve pDissolve = new ESRI.ArcGIS.DataManagementTools.Dissolve();
                pDissolve.in_features = sourceFClass;
                pDissolve.out_feature_class = out_feature_class;
                pDissolve.multi_part = "false";
                // Features that share the same values in the dissolve field are merged into one
                // feature.
                pDissolve.dissolve_field = dissolve_field;
                gp.Execute(pDissolve, null);
                IGeoProcessorResult gpResult = gp.Execute(pDissolve, null) as IGeoProcessorResult;

                // ReturnValue holds the output location; Open turns it into a feature class
                // object.
                return gp.Open(gpResult.ReturnValue) as IFeatureClass;
            }
            catch
            {
                // The caught exception is discarded, and only the geoprocessor messages are
                // reported.
                throw new Exception("图形融合发生异常：" + ReturnMessages(gp));
            }
        }

        /// <summary>
        /// 邻接分析，结果保存到dbase表中
        /// </summary>
        /// <param name="sourceFClass"></param>
        /// <param name="out_table"></param>
        public static void PolygonNeighbors(IFeatureClass sourceFClass, string out_table, string in_fields)
        {
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {
                ESRI.ArcGIS.AnalysisTools.PolygonNeighbors pPolygonNeighbors = new ESRI.ArcGIS.AnalysisTools.PolygonNeighbors();
                pPolygonNeighbors.in_features = sourceFClass;
                pPolygonNeighbors.out_table = out_table;
                // Names the attribute fields that are written to the table to identify each
                // polygon and its neighbour.
                pPolygonNeighbors.in_fields = in_fields;
                // Nothing is returned; callers read the result from out_table. Only an exception
                // from Execute signals failure.
                gp.Execute(pPolygonNeighbors, null);
            }
            catch
            {
                throw new Exception("面邻域发生异常：" + ReturnMessages(gp));
            }
        }


        /// <summary>
        /// 擦除
        /// </summary>
        /// <param name="in_features"></param>
        /// <param name="erase_features"></param>
        /// <param name="out_feature_class"></param>
        public static IFeatureClass Erase(IFeatureClass in_features, IFeatureClass erase_features, string out_feature_class)
        {
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {

                ESRI.ArcGIS.AnalysisTools.Erase pErase = new ESRI.ArcGIS.AnalysisTools.Erase();
                // Parts of in_features covered by erase_features are removed, and the remainder is
                // written to out_feature_class.
                pErase.in_features = in_features;
                pErase.erase_features = erase_features;
                pErase.out_feature_class = out_feature_class;
                gp.Execute(pErase, null);
                IGeoProcessorResult gpResult = gp.Execute(pErase, null) as IGeoProcessorResult;

                return gp.Open(gpResult.ReturnValue) as IFeatureClass;
            }
            catch
            {
                throw new Exception("擦除发生异常：" + ReturnMessages(gp));
            }
        }

        /// <summary>
        /// 多部件转单部件
        /// </summary>
        /// <param name="sourceFClass"></param>
        /// <param name="out_feature_class">图层必须在一个可编辑的地理数据库中</param>
        public static IFeatureClass MultipartToSinglepart(IFeatureClass sourceFClass, string out_feature_class)
        {
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {
                ESRI.ArcGIS.DataManagementTools.MultipartToSinglepart pMultipartToSinglepart = new ESRI.ArcGIS.DataManagementTools.MultipartToSinglepart();
                // Each multipart feature becomes one output feature per part.
                pMultipartToSinglepart.in_features = sourceFClass;
                pMultipartToSinglepart.out_feature_class = out_feature_class;
                gp.Execute(pMultipartToSinglepart, null);
                IGeoProcessorResult gpResult = gp.Execute(pMultipartToSinglepart, null) as IGeoProcessorResult;

                // As in Dissolve and Erase, the output is opened through the tool's return value.
                return gp.Open(gpResult.ReturnValue) as IFeatureClass;
            }
            catch
            {
                throw new Exception("多部件至单部件发生异常：" + ReturnMessages(gp));
            }
        }

        /// <summary>
        /// 导出要素类Feature Class To Feature Class_conversion
        /// </summary>
        /// <param name="inputFClass"></param>
        /// <param name="outPath"></param>
        /// <param name="outName"></param>
        /// <param name="outFeatureClass"></param>
        public static void FeatureClassToFeatureClass(string inputFeatureClass, string outPath, string outName, ref IFeatureClass featureClass, bool getResult = true)
        {
            // FeatureClassToFeatureClass（in_features、out_path、out_name、{where_clause}、
            //{field_mapping}、{config_keyword}）[0][1][2][3][4][5]
            try
            {
                // The input is a path or layer name string, not a feature class object.
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                FeatureClassToFeatureClass to = new FeatureClassToFeatureClass();
                to.in_features = inputFeatureClass;
                to.out_path = outPath;
                to.out_name = outName;

                IGeoProcessorResult gpResult = null;
                try
                {
                    // An exception from Execute is replaced by one that carries all messages read
                    // through GetMessages.
                    gpResult = gp.Execute(to, null) as IGeoProcessorResult;
                }
                catch
                {
                    object pSeverity = null;
                    string msg = gp.GetMessages(ref pSeverity);
                    throw new Exception(msg);
                }
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception("导出要素类失败：" + ReturnMessages(gp));
                }
                // When getResult is false, the ref argument is left as the caller passed it.
                if (getResult)
                    featureClass = GetOutPutFeatureClass(gpResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 相交分析  Intersect_analysis
        /// </summary>
        /// <param name="listPath"></param>
        /// <param name="outPath"></param>
        /// <param name="featureClass"></param>
        /// <param name="getResult"></param>
        /// <param name="join_attributes"></param>
        /// <param name="output_type"></param>
        /// <param name="cluster_tolerance"></param>
        public static void IntersectAnalysis(List<string> listPath, string outPath, ref IFeatureClass featureClass, bool getResult = true, string join_attributes = "ALL", string output_type = "INPUT", string cluster_tolerance = "0.0001")
        {
            Geoprocessor gp = null;
            IGeoProcessorResult gpResult = null;
            IGpValueTableObject pValueTable = null;
            try
            {
                gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                //构造分析工具
                ESRI.ArcGIS.AnalysisTools.Intersect config = new ESRI.ArcGIS.AnalysisTools.Intersect();

                pValueTable = new GpValueTableObjectClass();
                pValueTable.SetColumns(listPath.Count);

                // Each path becomes one row of the multi-value input, in list order.
                foreach (string tInputPath in listPath)
                {
                    object valueTableInFeatureClassFileName = tInputPath;
                    pValueTable.AddRow(ref valueTableInFeatureClassFileName);
                }
                config.in_features = pValueTable;

                //设定输出对象
                config.out_feature_class = outPath;
                //按属性相交
                config.join_attributes = join_attributes;
                //输入图层类型
                config.output_type = output_type;
                // The tolerance is passed as text with no unit, so it is read in the units of the
                // data. The default is 0.0001.
                config.cluster_tolerance = cluster_tolerance;
                //执行
                try
                {
                    gpResult = gp.Execute(config, null) as IGeoProcessorResult;
                }
                catch (Exception e)
                {
                    object pSeverity = null;
                    string msg = gp.GetMessages(ref pSeverity);
                    throw new Exception(msg);
                }
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception(ReturnMessages(gp));
                }
                if (getResult)
                    featureClass = GetOutPutFeatureClass(gpResult);
            }
            catch (Exception ex)
            {
                // Every failure, including the message-bearing exceptions thrown above, is
                // rewrapped with this prefix.
                throw new Exception("相交异常：" + ex.Message.ToString());
            }
            finally
            {
                // Releases the COM objects created here whether the run succeeds or fails. The
                // feature class handed back through featureClass is not released.
                if (pValueTable != null)
                {
                    Marshal.ReleaseComObject(pValueTable);
                }
                if (gpResult != null)
                {
                    Marshal.ReleaseComObject(gpResult);
                }
            }
        }

        /// <summary>
        /// 筛选Select_Analysis
        /// </summary>
        /// <param name="in_features"></param>
        /// <param name="out_feature_class"></param>
        /// <param name="where_clause"></param>
        /// <param name="featureClass"></param>
        /// <param name="getResult"></param>
        public static void SelectAnalysis(string in_features, string out_feature_class, string where_clause, ref IFeatureClass featureClass, bool getResult = true)
        {
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {
                ESRI.ArcGIS.AnalysisTools.Select pSelect = new ESRI.ArcGIS.AnalysisTools.Select();
                pSelect.in_features = in_features;
                pSelect.out_feature_class = out_feature_class;
                // This is an SQL expression in the syntax of the input's data source, and it
                // decides which features are copied to the output.
                pSelect.where_clause = where_clause;

                IGeoProcessorResult gpResult = null;
                gpResult = gp.Execute(pSelect, null) as IGeoProcessorResult;
                if (getResult)
                    featureClass = GetOutPutFeatureClass(gpResult);
            }
            catch
            {
                // Any failure, whether from Execute or from decoding the output, is reported only
                // through the geoprocessor messages.
                throw new Exception("筛选发生异常：" + ReturnMessages(gp));
            }
        }

        /// <summary>
        /// String-based variant of Erase. It reports failures through geoprocessor messages and,
        /// when getResult is true, decodes the output feature class into the ref argument.
        /// </summary>
        public static void EraseAnalysis(string in_features, string erase_features, string out_feature_class, ref IFeatureClass featureClass, bool getResult = true, double tolerance = 0.0001)
        {
            try
            {
                // Erase_analysis（in_features、erase_features、out_feature_class、{cluster_tolerance}）[0][1][2][3]
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                Erase erase = new Erase();
                erase.in_features = in_features;
                erase.erase_features = erase_features;
                erase.out_feature_class = out_feature_class;
                // A plain number, so it is read in the units of the data.
                erase.cluster_tolerance = tolerance;

                IGeoProcessorResult gpResult = null;
                try
                {
                    gpResult = gp.Execute(erase, null) as IGeoProcessorResult;
                }
                catch (Exception ex1)
                {
                    object pSeverity = null;
                    string msg = gp.GetMessages(ref pSeverity);
                    throw new Exception(msg);
                }
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception(ReturnMessages(gp));
                }
                if (getResult)
                    featureClass = GetOutPutFeatureClass(gpResult);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// String-path variant that returns the output through the ref argument when getResult is
        /// true.
        /// </summary>
        public static void MultipartToSinglepart(string in_features, string out_feature_class, ref IFeatureClass featureClass, bool getResult = true)
        {
            Geoprocessor gp = new Geoprocessor();
            gp.OverwriteOutput = true;
            try
            {
                ESRI.ArcGIS.DataManagementTools.MultipartToSinglepart multPartToSinglePart = new ESRI.ArcGIS.DataManagementTools.MultipartToSinglepart();
                multPartToSinglePart.in_features = in_features;
                multPartToSinglePart.out_feature_class = out_feature_class;
                gp.Execute(multPartToSinglePart, null);
                IGeoProcessorResult gpResult = null;
                try
                {
                    gpResult = gp.Execute(multPartToSinglePart, null) as IGeoProcessorResult;
                }
                catch (Exception ex2)
                {
                    object pSeverity = null;
                    string msg = gp.GetMessages(ref pSeverity);
                    throw new Exception(msg);
                }
                if (gpResult == null || gpResult.Status != esriJobStatus.esriJobSucceeded)
                {
                    throw new Exception(ReturnMessages(gp));
                }
                if (getResult)
                    featureClass = GetOutPutFeatureClass(gpResult);
            }
            catch
            {
                // Any failure, including the message-bearing exceptions thrown inside, is replaced
                // by this prefix plus the geoprocessor messages as they stand after the failure.
                throw new Exception("多部件转单部件发生异常：" + ReturnMessages(gp));
            }
        }

        /// <summary>
        /// 运行结果要素类
        /// </summary>
        /// <param name="tGeoResult"></param>
        /// <returns></returns>
        private static IFeatureClass GetOutPutFeatureClass(IGeoProcessorResult tGeoResult)
        {
            // Decodes the first output of a finished tool into its feature class. The query filter
            // that DecodeFeatureLayer also yields is discarded.
            IGPUtilities pGPUtilities = new GPUtilitiesClass();
            IFeatureClass ipFeatureClass = null;
            IQueryFilter ipFilter = null;
            try
            {
                pGPUtilities.DecodeFeatureLayer(tGeoResult.GetOutput(0), out ipFeatureClass, out ipFilter);
                return ipFeatureClass;
            }
            catch (Exception ex)
            {
                throw new Exception("获取生成图层异常：" + ex.Message);
            }
        }
    }
}
