/*
 * Adds a fixed set of shape-metric fields to a feature class, fills them for each feature, and
 * measures the smallest vertex angle of polygons by walking their WKT text. CheckExtFiled has to
 * run before SetFeatureAttribute, which looks the fields up by name and writes area, perimeter, an
 * envelope side ratio, an area-to-perimeter ratio, a minimum angle and a point count. The angle
 * path converts an ArcObjects geometry to WKB, reads it with OGR, exports it as WKT, and splits
 * that text into rings and vertices. The six-argument GetAngle then measures the angle at one
 * vertex between its two neighbours. ConvertWkt and the one-argument GetAngle differ in which
 * vertex they treat as the centre and in how they handle parse errors.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using OSGeo.OGR;
using OSGeo.GDAL;
using System.Data.SQLite;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace Elrozo.RuleCheck.CheckHelper
{
    /// <summary>
    /// Every member is static, and no state is kept between calls.
    /// </summary>
    public class GenerateAttributeHelper
    {
        #region //【属性检查】
        /// <summary>
        /// 检查是否存在五要素相关字段
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <returns></returns>
        public static void CheckExtFiled(IFeatureClass pFeatureClass)
        {
            try
            {
                // Each field is added only when FindField returns a negative index, so calling
                // this again adds nothing, and an existing field keeps its type. Seven of the
                // fields are doubles and PointCount is an integer.
                IClass pClass = pFeatureClass as IClass;
                //①、最小拐点角度
                if (pFeatureClass.Fields.FindField("MinAngle_Extra") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "MinAngle_Extra";
                    // On rows that already exist, a new field starts out null; those null rows are
                    // what the isCoverData=false filter in SetFeatureAttribute selects.
                    pClass.AddField(pField);
                }
                if (pFeatureClass.Fields.FindField("CenterPointX_Extra") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "CenterPointX_Extra";
                    pClass.AddField(pField);
                }
                if (pFeatureClass.Fields.FindField("CenterPointY_Extra") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "CenterPointY_Extra";
                    pClass.AddField(pField);
                }
                #region //⑪面积周长比--当面积和周长合理设置，其值小于1即可，如果为0或负数为异常
                if (pFeatureClass.Fields.FindField("CKB_Extra") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "CKB_Extra";
                    pClass.AddField(pField);
                }
                if (pFeatureClass.Fields.FindField("MJZCB_Extra") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "MJZCB_Extra";
                    pClass.AddField(pField);
                }
                #endregion
                if (pFeatureClass.Fields.FindField("MJ_EXTRA") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "MJ_EXTRA";
                    pClass.AddField(pField);
                }
                if (pFeatureClass.Fields.FindField("ZC_EXTRA") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    pFieldEdit.Name_2 = "ZC_EXTRA";
                    pClass.AddField(pField);
                }
                // PointCount is the one integer field, and it is not part of the null filter in
                // SetFeatureAttribute.
                if (pFeatureClass.Fields.FindField("PointCount") < 0)
                {
                    IField pField = new FieldClass();
                    IFieldEdit2 pFieldEdit = pField as IFieldEdit2;
                    pFieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                    pFieldEdit.Name_2 = "PointCount";
                    pClass.AddField(pField);
                }

            }
            catch (Exception ex)
            {
                // Any failure while adding fields comes back as an Exception with the
                // field-creation prefix.
                throw new Exception("新建五要素字段异常：" + ex.Message.ToString());
            }
        }


        /// <summary>
        /// 设置面积(平方米)、周长(米)、长宽比、面积周长比、角度、节点数字段属性值
        /// </summary>
        /// <param name="pFeatureClass"></param>
        public static void SetFeatureAttribute(IFeatureClass pFeatureClass, bool isCoverData = true)
        {
            if (pFeatureClass == null) return;
            IFeature pFeature = null;
            IFeatureCursor pFeaCur = null;
            try
            {
                double dArea = 0;
                double dLength = 0;
                // Indexes are looked up once. A field that is missing gives -1, and the first
                // set_Value call then fails, so CheckExtFiled must have run first.
                int intMjIndex = pFeatureClass.FindField("MJ_EXTRA");
                int intZcIndex = pFeatureClass.FindField("ZC_EXTRA");
                int intXIndex = pFeatureClass.FindField("CenterPointX_Extra");
                int intYIndex = pFeatureClass.FindField("CenterPointY_Extra");
                int intChangKuanIndex = pFeatureClass.FindField("CKB_Extra");
                int intMjzcbIndex = pFeatureClass.FindField("MJZCB_Extra");
                int intAngleIndex = pFeatureClass.FindField("MinAngle_Extra");
                int intPointCountIndex = pFeatureClass.FindField("PointCount");
                int iCount = 0;
                // When isCoverData is true, every feature is rewritten. When it is false, only
                // features where any of the seven double fields is null are rewritten, for example
                // rows that existed before their fields were added.
                if (isCoverData)
                {
                    iCount = pFeatureClass.FeatureCount(null);
                    // The cursor is recycling, so pFeature is the same object refilled on each
                    // NextFeature call; each feature is stored before the cursor moves on.
                    pFeaCur = pFeatureClass.Search(null, true);
                }
                else
                {
                    QueryFilter pFilterTemp = new QueryFilter();
                    pFilterTemp.WhereClause = " MJ_EXTRA IS NULL OR ZC_EXTRA IS NULL OR CenterPointX_Extra IS NULL OR CenterPointY_Extra IS NULL OR CKB_Extra IS NULL OR MJZCB_Extra IS NULL OR MinAngle_Extra IS NULL";

                    pFeaCur = pFeatureClass.Search(pFilterTemp, true);
                    iCount = pFeatureClass.FeatureCount(pFilterTemp);
                }
                // When nothing matches, the method returns before reading the cursor, and the
                // finally block still releases it.
                if (iCount <= 0)
                {
                    return;
                }
                while ((pFeature = pFeaCur.NextFeature()) != null)
                {
                    // Features with no shape, or with an empty shape, keep their current values.
                    if (pFeature.Shape == null || pFeature.Shape.IsEmpty) { continue; }

                    try
                    {
                        dArea = RuleCommon.GetArea(pFeature.ShapeCopy);
                        pFeature.set_Value(intMjIndex, dArea);
                        ITopologicalOperator ptopOperator = pFeature.ShapeCopy as ITopologicalOperator;
                        // The boundary of a polygon includes every ring, so ZC_EXTRA counts holes
                        // as well: a 10×10 square with a 2×2 hole gives 40 + 8 = 48.
                        IPolyline outerLine = ptopOperator.Boundary as IPolyline;
                        dLength = outerLine.Length;
                        //取得周长
                        pFeature.set_Value(intZcIndex, dLength);

                        IEnvelope pEnvelope = pFeature.ShapeCopy.Envelope;

                        // The longer envelope side is divided by the shorter. Width 200 and height
                        // 50 give 4, while a zero-height envelope of width 30 divides by 1 and
                        // gives 30.
                        if (pEnvelope.Width > pEnvelope.Height)//长宽比
                        {
                            pFeature.set_Value(intChangKuanIndex, pEnvelope.Width / (pEnvelope.Height == 0 ? 1 : pEnvelope.Height));
                        }
                        else
                        {
                            pFeature.set_Value(intChangKuanIndex, pEnvelope.Height / (pEnvelope.Width == 0 ? 1 : pEnvelope.Width));
                        }

                        //面积周长比
                        pFeature.set_Value(intMjzcbIndex, dArea / (dLength == 0 ? 1 : dLength));
                        // The area-to-perimeter ratio above also divides by 1 when the perimeter
                        // is 0: area 100 and perimeter 40 give 2.5.
                        string strAngle = string.Empty;

                        // The minimum angle written here comes from CommonHelper, not from this
                        // class's GetMinAngle.
                        double dMinAngle = CommonHelper.GetMinAngle(pFeature.ShapeCopy, out strAngle);
                        pFeature.set_Value(intAngleIndex, dMinAngle);
                        pFeature.set_Value(intPointCountIndex, (pFeature.ShapeCopy as IPointCollection).PointCount);
                        // Store writes this feature's new values before the next one is read; a
                        // failure stops the loop, and features stored before it keep their values.
                        pFeature.Store();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                // An error on any one feature ends the whole pass and reaches the caller with the
                // set-attribute prefix.
                throw new Exception("设置要素属性异常：" + ex.Message);
            }
            finally
            {
                if (pFeature != null)
                {
                    pFeature = null;
                }
                if (pFeaCur != null)
                {
                    // The cursor is released on every exit path, including the early return when
                    // the count is zero.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeaCur);
                }
            }
        }

        /// <summary>
        /// Driver registration has to happen before OGR opens any data source. GDAL reads the
        /// filename option when it opens a file, so the setting applies only to files opened after
        /// this call.
        /// </summary>
        private static void RegisterAll()
        {
            //　Register all of the supported drivers
            OSGeo.OGR.Ogr.RegisterAll();

            //开启对中文路径的支持
            Gdal.SetConfigOption("GDAL_FILENAME_IS_UTF8", "NO");
        }

        /// <summary>
        /// 计算多边形最小拐点角度
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        private static double ConvertWkt(OSGeo.OGR.Geometry geometry)
        {
            // Returns -1 when the text is not a polygon, or when parsing fails before any angle is
            // measured. A failure part-way through returns the smallest angle found so far.
            double dMinAngle = -1;
            try
            {
                string wkt = "";
                geometry.ExportToWkt(out wkt);

                if (wkt.StartsWith("POLYGON"))
                {
                    // Removing the outer brackets and splitting on "),(" gives one string per
                    // ring, so POLYGON ((0 0,4 0,4 3,0 0),(1 1,2 1,1 2,1 1)) gives two rings.
                    string str = wkt.Replace("POLYGON ((", "").Replace("))", "");
                    string[] strs = str.Replace("),(", "@").Split('@');
                    for (int j = 0; j < strs.Length; j++)
                    {
                        string[] vt_str = strs[j].Split(',');
                        // vt_str holds every vertex plus the closing copy of the first. With n
                        // entries, the loop visits the n-1 distinct vertices, each one as the
                        // centre.
                        for (int i = 0; i < vt_str.Length - 1; i++)
                        {
                            string[] v1 = null;
                            string[] v2 = vt_str[i].ToString().Split(' ');
                            string[] v3 = null;
                            if (i == 0)
                            {
                                // At the first vertex, the previous neighbour is index n-2, the
                                // last distinct vertex, because index n-1 repeats the centre
                                // itself.
                                v1 = vt_str[vt_str.Length - 2].ToString().Split(' ');
                                v3 = vt_str[i + 1].ToString().Split(' ');
                            }
                            else if (i == vt_str.Length - 2)
                            {
                                v1 = vt_str[i - 1].ToString().Split(' ');
                                // At the last distinct vertex, the next neighbour is the closing
                                // point, which is the first vertex again.
                                v3 = vt_str[vt_str.Length - 1].ToString().Split(' ');
                            }
                            else
                            {
                                v1 = vt_str[i - 1].ToString().Split(' ');
                                v3 = vt_str[i + 1].ToString().Split(' ');
                            }
                            // x and y are the first two space-separated numbers of each vertex.
                            // For the square 0 0,4 0,4 4,0 4,0 0 every vertex gives 90, so the
                            // result is 90.
                            double curAngle = GenerateAttributeHelper.GetAngle(Convert.ToDouble(v2[0]), Convert.ToDouble(v2[1]), Convert.ToDouble(v1[0]), Convert.ToDouble(v1[1]), Convert.ToDouble(v3[0]), Convert.ToDouble(v3[1]));
                            // Both the starting value of -1 and a NaN minimum are replaced by the
                            // next angle measured.
                            if (dMinAngle == -1 || double.IsNaN(dMinAngle))
                            { dMinAngle = curAngle; }
                            else if (dMinAngle > curAngle)
                            { dMinAngle = curAngle; }
                        }
                    }
                }
                return dMinAngle;
            }
            catch
            { }
            return dMinAngle;
        }



        /// <summary>
        /// Moves from ArcObjects to OGR through WKB and passes the result to the WKT-based
        /// GetAngle, so anything other than a single polygon yields 0.
        /// </summary>
        public static double GetMinAngle(IGeometry geometry)
        {
            IGeometryFactory3 geometryFactory = new GeometryEnvironmentClass() as IGeometryFactory3;
            byte[] wkb = geometryFactory.CreateWkbVariantFromGeometry(geometry) as byte[];
            OSGeo.OGR.Geometry geo_ogr = OSGeo.OGR.Geometry.CreateFromWkb(wkb);
            //得到最小角度
            return GenerateAttributeHelper.GetAngle(geo_ogr);
        }
        /// <summary>
        /// 计算最小拐点角度，而不是多边形内角大小
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static double GetAngle(OSGeo.OGR.Geometry geometry)
        {
            string wkt = "";
            geometry.ExportToWkt(out wkt);
            double dMinAngle = -1;
            double sumAngle = 0;
            // Only text that starts with POLYGON is measured; a MULTIPOLYGON, a line or a point
            // returns 0. Parse errors are not caught here and reach the caller.
            if (wkt.StartsWith("POLYGON"))
            {
                string str = wkt.Replace("POLYGON ((", "").Replace("))", "");
                string[] strs = str.Replace("),(", "@").Split('@');
                for (int j = 0; j < strs.Length; j++)
                {
                    string[] vt_str = strs[j].Split(',');
                    // Unlike ConvertWkt, the centre is the vertex after i. For the ring A,B,C,D,A
                    // the loop measures B, C and D between their neighbours, then measures A at
                    // i=n-2, and skips the last index.
                    for (int i = 0; i < vt_str.Length; i++)
                    {
                        // At i=n-2 the centre is the closing point. Its neighbours are the last
                        // distinct vertex and, when the closing and first coordinates match as
                        // text, the second vertex, so the first corner is measured once, between
                        // its real neighbours.
                        if (i == vt_str.Length - 2)//倒数第二个
                        {
                            string[] v1 = vt_str[i + 1].ToString().Split(' ');
                            string[] v2 = vt_str[i].ToString().Split(' ');
                            string[] v3 = vt_str[0].ToString().Split(' ');
                            if (v1[0] == v3[0] && v1[1] == v3[1])
                                //最后一个坐标与第一个坐标相同时，另一端点使用第二个坐标
                                v3 = vt_str[1].ToString().Split(' ');
                            // The argument order is the centre first, then the two neighbours.
                            double curAngle1 = GenerateAttributeHelper.GetAngle(Convert.ToDouble(v1[0]), Convert.ToDouble(v1[1]), Convert.ToDouble(v2[0]), Convert.ToDouble(v2[1]), Convert.ToDouble(v3[0]), Convert.ToDouble(v3[1]));
                            sumAngle = sumAngle + curAngle1;
                            if (dMinAngle == -1 || double.IsNaN(dMinAngle))
                            { dMinAngle = curAngle1; }
                            else if (dMinAngle > curAngle1)
                            { dMinAngle = curAngle1; }

                        }
                        else if (i == vt_str.Length - 1)
                        {
                            continue;
                        }
                        else
                        {

                            string[] v1 = vt_str[i + 1].ToString().Split(' ');
                            string[] v2 = vt_str[i].ToString().Split(' ');
                            string[] v3 = vt_str[i + 2].ToString().Split(' ');
                            double curAngle = GenerateAttributeHelper.GetAngle(Convert.ToDouble(v1[0]), Convert.ToDouble(v1[1]), Convert.ToDouble(v2[0]), Convert.ToDouble(v2[1]), Convert.ToDouble(v3[0]), Convert.ToDouble(v3[1]));
                            sumAngle = sumAngle + curAngle;
                            if (dMinAngle == -1 || double.IsNaN(dMinAngle))
                            { dMinAngle = curAngle; }
                            else
                            {
                                if (curAngle < dMinAngle)
                                {
                                    dMinAngle = curAngle;
                                }
                            }
                        }
                    }
                }
                // For the triangle 0 0,4 0,0 3,0 0 the corners measure 90, 36.87 and 53.13, and
                // 36.87 is returned.
                return dMinAngle;
            }
            else return 0;
        }

        /// <summary>
        /// 计算图形两点组成的线段与其中一点组成的夹角，图形为地物多边形
        /// </summary>
        /// <param name="cenX"></param>
        /// <param name="cenY"></param>
        /// <param name="firstX"></param>
        /// <param name="firstY"></param>
        /// <param name="secondX"></param>
        /// <param name="secondY"></param>
        /// <returns></returns>
        public static double GetAngle(double cenX, double cenY, double firstX, double firstY, double secondX, double secondY)
        {
            // Finds the unsigned angle at (cenX, cenY) between the vectors to the two neighbours,
            // using their dot product, in degrees from 0 to 180.
            double a1 = firstX - cenX;
            double a2 = firstY - cenY;
            double b1 = secondX - cenX;
            double b2 = secondY - cenY;
            double Ndot = a1 * b1 + a2 * b2;
            double Al = Math.Sqrt(a1 * a1 + a2 * a2);
            double Bl = Math.Sqrt(b1 * b1 + b2 * b2);
            // If either neighbour equals the centre, this is 0/0, which gives NaN; the callers
            // replace a NaN minimum with the next angle measured.
            double cosV = Ndot / (Al * Bl);
            // Clamping keeps rounding from pushing the cosine just past ±1, where Acos would
            // return NaN.
            cosV = Math.Max(-1, Math.Min(1, cosV));
            // Acos cannot tell a reflex corner from a convex one, so an interior angle of 270
            // degrees comes out as 90. Around (0,0), neighbours (1,0) and (0,1) give 90, (1,0) and
            // (-1,0) give 180, and a narrow spike gives close to 0.
            double theta = Math.Acos(cosV) * 180 / Math.PI;

            //返回计算的角度

            return theta;
        }
        #endregion
    }
}
