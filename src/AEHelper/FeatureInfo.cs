/*
 * Wraps one geodatabase feature class and runs queries, inserts, updates, deletes, schema changes
 * and copies against it through ArcObjects. Queries walk a search cursor into a list of features
 * or a DataTable. Inserts fill a feature buffer by matching field names and types from a source
 * feature or a list of K_Field items, then write through a buffered insert cursor that is flushed.
 * Schema changes raise the class's schema lock to exclusive and drop it back to shared in finally.
 * CloseFeatureClass releases one COM reference without clearing the stored field, and any
 * ArcObjects exception is rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;


namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// 要素信息类
    /// </summary>
    class FeatureInfo
    {
        /// <summary>
        /// 坐落单位代码
        /// </summary>
        public string ZLDWDM { get; set; }
        /// <summary>
        /// 权属单位代码
        /// </summary>
        public string QSDWDM { get; set; }
        /// <summary>
        /// 要素集合
        /// </summary>
        public List<IFeature> FeatureList { get; set; }
        /// <summary>
        ///几何图形集合
        /// </summary>
        public List<IGeometry> GeometryList { get; set; }
    }

    public class FeatureClassAPI : IFeatureClassAPI
    {
        /// <summary>
        /// The wrapped class, set once by the constructor and never replaced; every method except
        /// GetFeature tests it for null and then returns false, an empty result or 0 instead of
        /// calling into it.
        /// </summary>
        private IFeatureClass _CurrentFeatureClass;
        /// <summary>
        /// Stores the reference as given, with no validation, so a null class is accepted here.
        /// </summary>
        public FeatureClassAPI(IFeatureClass pFeatureClass)
        {
            _CurrentFeatureClass = pFeatureClass;
        }
        #region 要素类操作
        /// <summary>
        /// 当前要素类
        /// </summary>
        public IFeatureClass FeatureClass
        {
            get
            {
                return _CurrentFeatureClass;
            }
        }

        /// <summary>
        /// 关闭要素类
        /// </summary>
        /// <returns></returns>
        public bool CloseFeatureClass()
        {
            try
            {
                if (_CurrentFeatureClass != null)
                {
                    // Decrements the runtime wrapper's reference count once; the field keeps
                    // pointing at the wrapper, so later calls on this instance still see a
                    // non-null class.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_CurrentFeatureClass);
                }
                // Returns true also when there was no class to release.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询当前要素类中的要素
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <returns></returns>
        public List<IFeature> QueryFeatures(IQueryFilter pQueryFilter)
        {
            var result = new List<IFeature>();
            try
            {
                if (FeatureClass != null)
                {
                    // Recycling is off so each NextFeature yields a distinct object, which matters
                    // because the features outlive the cursor in the list; with recycling every
                    // entry would be the same reused object. A null filter returns all features.
                    IFeatureCursor featureCursor = FeatureClass.Search(pQueryFilter, false);
                    IFeature temp = featureCursor.NextFeature();
                    while (temp != null)
                    {
                        result.Add(temp);
                        temp = featureCursor.NextFeature();
                    }
                    // Only the cursor is released; the collected features stay alive for the
                    // caller.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursor);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询当前要素类中的要素
        /// </summary>
        /// <param name="pFilter"></param>
        /// <param name="IsCut"></param>
        /// <returns></returns>
        public List<IFeature> SpatialFilterQueryFeatures(ISpatialFilter pFilter, bool IsCut = false)
        {
            var result = new List<IFeature>();
            try
            {
                if (FeatureClass != null)
                {
                    // The operator is null when the filter geometry does not support
                    // ITopologicalOperator, and then clipping is skipped even if IsCut is true.
                    ITopologicalOperator topo = pFilter.Geometry as ITopologicalOperator;
                    IFeatureCursor fCursor = FeatureClass.Search(pFilter, false);
                    IFeature feature = fCursor.NextFeature();
                    while (feature != null)
                    {
                        if (IsCut && topo != null)
                        {
                            // Clips each feature to the filter geometry in its own dimension, so a
                            // polygon half inside a filter polygon comes back with Shape set to
                            // that half. The change is in memory only; nothing calls Store, so the
                            // stored row is unchanged unless the caller passes it to
                            // UpdateFeature.
                            feature.Shape = topo.Intersect(feature.ShapeCopy, feature.ShapeCopy.Dimension);
                            result.Add(feature);
                        }
                        else
                        {
                            result.Add(feature);
                        }
                        feature = fCursor.NextFeature();
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fCursor);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询要素
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <param name="pQueryCount"></param>
        /// <param name="pResult"></param>
        /// <returns></returns>
        public int QueryFeaturesToDataTable(IQueryFilter pQueryFilter, int pQueryCount, out System.Data.DataTable pResult)
        {
            // Counts features read, which equals the number of rows added to the table.
            int rfCount = 0;
            try
            {
                // The out table is created before the null check, so a missing class still yields
                // an empty table and a count of 0.
                pResult = new System.Data.DataTable();
                if (FeatureClass != null)
                {
                    for (int i = 0; i < FeatureClass.Fields.FieldCount; i++)
                    {
                        IField field = FeatureClass.Fields.get_Field(i);
                        // Matching is by substring on the upper-cased name, so SHAPE_Length and
                        // SHAPE_Area are skipped along with the geometry field itself.
                        if (field.Name.ToUpper().Contains("SHAPE")) continue; //几何字段不添加
                        System.Data.DataColumn col = new System.Data.DataColumn();
                        // Records the field's position in the class because skipped fields shift
                        // the columns; with fields OBJECTID(0), SHAPE(1), NAME(2), column 0 maps
                        // to 0 and column 1 to 2, and the row loop reads values through this
                        // index.
                        col.ExtendedProperties.Add("index", i);
                        col.ColumnName = field.Name;
                        col.Caption = field.AliasName;
                        // Types with no assignment here (Single, GUID, GlobalID, Blob and others)
                        // keep the DataColumn default type of string.
                        switch (field.Type)
                        {
                            case esriFieldType.esriFieldTypeSmallInteger:
                                col.DataType = typeof(short);
                                break;
                            case esriFieldType.esriFieldTypeInteger:
                                col.DataType = typeof(int);
                                break;
                            case esriFieldType.esriFieldTypeSingle:
                                break;
                            case esriFieldType.esriFieldTypeDouble:
                                col.DataType = typeof(double);
                                break;
                            case esriFieldType.esriFieldTypeString:
                                col.DataType = typeof(string);
                                break;
                            case esriFieldType.esriFieldTypeDate:
                                col.DataType = typeof(DateTime);
                                break;
                            case esriFieldType.esriFieldTypeOID:
                                col.DataType = typeof(int);
                                break;
                            case esriFieldType.esriFieldTypeGeometry:
                                break;
                            case esriFieldType.esriFieldTypeBlob:
                                break;
                            case esriFieldType.esriFieldTypeRaster:
                                break;
                            case esriFieldType.esriFieldTypeGUID:
                                break;
                            case esriFieldType.esriFieldTypeGlobalID:
                                break;
                            case esriFieldType.esriFieldTypeXML:
                                break;
                            default:
                                break;
                        }
                        // Mirrors the field's Editable flag, so the OID column, for instance, is
                        // marked read-only.
                        col.ReadOnly = !field.Editable;

                        pResult.Columns.Add(col);
                        // Each field object is released once its column has been built.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(field);
                    }

                    IFeatureCursor featureCursor = FeatureClass.Search(pQueryFilter, false);
                    IFeature temp = null;
                    // A non-recycling cursor, so each feature is its own object and is released by
                    // the ComReleaser when its row is done.
                    while ((temp = featureCursor.NextFeature()) != null)
                    {
                        rfCount++;
                        using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                        {
                            comReleaser.ManageLifetime(temp);
                            System.Data.DataRow dr = pResult.NewRow();

                            for (int i = 0; i < pResult.Columns.Count; i++)
                            {
                                var value = temp.get_Value((int)pResult.Columns[i].ExtendedProperties["index"]);
                                // A null value leaves the cell at DBNull; ArcObjects normally
                                // reports empty fields as DBNull, which falls through to the
                                // checks below.
                                if (value == null) continue;
                                // A value whose text contains this date literal is stored as
                                // DBNull instead; the test is on ToString output, so it depends on
                                // the current culture's date format.
                                if (value.ToString().Contains("1899/12/30 0:00:00"))
                                {
                                    value = DBNull.Value;
                                }
                                if (value is string)
                                {
                                    value = value.ToString().Trim();
                                }

                                // Integer and OID columns take the value only if its text parses
                                // as an int; DBNull gives an empty string, fails the parse and
                                // leaves the cell at DBNull.
                                if (pResult.Columns[i].DataType == typeof(int))
                                {
                                    int intValue;
                                    if (int.TryParse(value.ToString(), out intValue))
                                    {
                                        dr[i] = value;
                                    }
                                    continue;
                                }

                                // Other values are assigned as they are and the DataRow converts
                                // them to the column type, throwing if it cannot.
                                dr[i] = value;
                            }
                            pResult.Rows.Add(dr);
                        }
                    }

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursor);
                }
                return rfCount;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取要素对象
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        public IFeature GetFeature(int OID)
        {
            // ArcObjects throws when no feature has this OID, and a null class raises here because
            // nothing tests for it.
            return FeatureClass.GetFeature(OID);
        }
        /// <summary>
        /// 向当前要素类添加要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public bool AddFeature(IFeature pFeature)
        {
            bool rf = false;
            IFeatureCursor fCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
                    {
                        IFeatureBuffer featureBuffer = this.FeatureClass.CreateFeatureBuffer();
                        comReleaser.ManageLifetime(featureBuffer);
                        // ShapeCopy gives the buffer its own geometry, so the source feature's
                        // shape is never shared with the new row.
                        IGeometry shape = pFeature.ShapeCopy;
                        featureBuffer.Shape = shape;

                        for (int i = 0; i < featureBuffer.Fields.FieldCount; i++)
                        {
                            IField field = featureBuffer.Fields.get_Field(i);
                            if (!field.Editable) continue;
                            // The shape was set above through Shape, so the geometry field is not
                            // copied a second time.
                            if (field.Name.ToUpper() == "SHAPE") continue;
                            var index = pFeature.Fields.FindField(field.Name);
                            if (index == -1) continue;

                            // Values are copied only between fields of the same type; a source
                            // Integer field named like a target Double field is skipped and the
                            // buffer keeps its default.
                            if (pFeature.Fields.get_Field(index).Type == field.Type)
                            {
                                featureBuffer.set_Value(i, pFeature.get_Value(index));
                            }
                        }

                        // A buffered insert cursor holds rows in memory, so the Flush that follows
                        // is what writes the feature.
                        fCursor = FeatureClass.Insert(true);
                        comReleaser.ManageLifetime(fCursor);

                        fCursor.InsertFeature(featureBuffer);

                        fCursor.Flush();
                        // Returns false only when the class is null; every other failure throws.
                        rf = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return rf;
        }
        /// <summary>
        /// 向当前要素类添加要素,返回添加的要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public IFeature AddFeatureAndReturn(IFeature pFeature)
        {
            IFeature rf = null;
            IFeatureCursor fCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    IFeatureBuffer featureBuffer = this.FeatureClass.CreateFeatureBuffer();

                    IGeometry shape = pFeature.ShapeCopy;
                    ITopologicalOperator2 topo2 = shape as ITopologicalOperator2;
                    // Simplify normalizes the copied geometry before it is stored, leaving the
                    // source feature's shape as it was.
                    topo2.Simplify();
                    featureBuffer.Shape = shape;

                    for (int i = 0; i < featureBuffer.Fields.FieldCount; i++)
                    {
                        IField field = featureBuffer.Fields.get_Field(i);
                        if (!field.Editable) continue;
                        if (field.Name.ToUpper() == "SHAPE") continue;
                        var index = pFeature.Fields.FindField(field.Name);
                        if (index == -1) continue;

                        if (pFeature.Fields.get_Field(index).Type == field.Type)
                        {
                            featureBuffer.set_Value(i, pFeature.get_Value(index));
                        }
                    }

                    fCursor = FeatureClass.Insert(true);
                    // InsertFeature returns the new OID as a boxed value.
                    object oid = fCursor.InsertFeature(featureBuffer);

                    fCursor.Flush();

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureBuffer);
                    // After Flush the new row exists, so it is fetched again by OID to give the
                    // caller a feature bound to the stored record.
                    rf = FeatureClass.GetFeature(Convert.ToInt32(oid));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fCursor != null)
                {
                    // Runs on success and on exception, so the insert cursor is always released
                    // once it was created.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fCursor);
                }
            }

            return rf;
        }
        /// <summary>
        /// 向当前要素类添加要素
        /// </summary>
        /// <param name="pDicData"></param>
        /// <returns></returns>
        public bool AddFeature(List<K_Field> pDicData)
        {
            bool rf = false;
            IFeatureCursor fCursor = null;
            try
            {
                if (FeatureClass != null)
                {
                    IFeatureBuffer featureBuffer = this.FeatureClass.CreateFeatureBuffer();

                    for (int i = 0; i < featureBuffer.Fields.FieldCount; i++)
                    {
                        IField field = featureBuffer.Fields.get_Field(i);
                        if (!field.Editable) continue;

                        // Names are compared case-insensitively, and when the list holds two items
                        // with the same name the first one wins.
                        var temp = pDicData.FirstOrDefault(e => e.Name.ToUpper() == field.Name.ToUpper());
                        if (temp == null) continue;

                        // The item's Type must equal the field's type and its value must not be
                        // DBNull. There is no shape-name check here, so an item named like the
                        // geometry field with a Geometry type sets the shape.
                        if (temp.Type == field.Type && !(temp.Value is DBNull))
                        {
                            featureBuffer.set_Value(i, temp.Value);
                        }
                    }

                    fCursor = FeatureClass.Insert(true);
                    fCursor.InsertFeature(featureBuffer);
                    fCursor.Flush();


                    rf = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (fCursor != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fCursor);
                }
            }

            return rf;
        }
        /// <summary>
        /// 获取当前要素类所有字段信息
        /// </summary>
        /// <returns></returns>
        public List<K_Field> GetFields()
        {
            var result = new List<K_Field>();
            try
            {
                if (FeatureClass != null)
                {
                    for (int i = 0; i < FeatureClass.Fields.FieldCount; i++)
                    {
                        // Value stays null, so after the caller fills in values these items can be
                        // passed to AddFeature with a list.
                        K_Field tpfd = new K_Field()
                        {
                            Name = FeatureClass.Fields.get_Field(i).Name,
                            AliasName = FeatureClass.Fields.get_Field(i).AliasName,
                            Type = FeatureClass.Fields.get_Field(i).Type
                        };
                        result.Add(tpfd);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 更新要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        public bool UpdateFeature(IFeature pFeature)
        {
            bool rf = false;
            try
            {
                // Requires the feature to belong to this same class object, a reference
                // comparison; a feature from another class returns false without changes.
                if (FeatureClass != null && pFeature != null && FeatureClass == pFeature.Class)
                {
                    // Re-fetches the stored row by OID and copies onto it, so in-memory edits on
                    // pFeature, such as a clipped shape from SpatialFilterQueryFeatures, are what
                    // get written.
                    IFeature newFeature = GetFeature(pFeature.OID);

                    newFeature.Shape = pFeature.ShapeCopy;

                    for (int i = 0; i < newFeature.Fields.FieldCount; i++)
                    {
                        // As in the insert paths, non-editable fields (OID, shape length and
                        // area) are skipped, since set_Value on them throws.
                        IField field = newFeature.Fields.get_Field(i);
                        if (!field.Editable) continue;
                        if (field.Name.ToUpper() == "SHAPE") continue;
                        var index = pFeature.Fields.FindField(field.Name);
                        if (index == -1) continue;

                        // Attributes are copied only between fields of equal type, as in the
                        // insert methods.
                        if (pFeature.Fields.get_Field(index).Type == field.Type)
                        {
                            newFeature.set_Value(i, pFeature.get_Value(index));
                        }
                    }
                    // Store writes the shape and attributes to the data source.
                    newFeature.Store();
                    rf = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rf;
        }

        /// <summary>
        /// 删除要素
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        public bool DelFeatures(int OID)
        {
            bool rf = false;
            try
            {
                if (FeatureClass != null)
                {
                    // GetFeature throws when the OID does not exist, so a missing OID raises an
                    // exception rather than returning false.
                    IFeature pFeature = FeatureClass.GetFeature(OID);
                    // Delete removes the row at once; a Store after it would throw.
                    pFeature.Delete();
                    rf = true;
                }
                return rf;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion
        #region 属性操作
        /// <summary>
        /// 增加一个字段
        /// </summary>
        /// <param name="pField"></param>
        /// <returns></returns>
        public bool AddField(IField pField)
        {
            ISchemaLock schemaLock = FeatureClass as ISchemaLock;
            try
            {
                if (schemaLock == null)
                {
                    return false;
                }
                // The exclusive lock is requested before the name check, and requesting it fails
                // with an exception while other connections hold locks on the class.
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                // A field whose name already exists is not added, yet the method still returns
                // true.
                if (FeatureClass.Fields.FindField(pField.Name) == -1)
                    FeatureClass.AddField(pField);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Always drops back to a shared lock, unless there is no schema lock at all.
                schemaLock?.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// 增加一个字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        public bool AddField(string pFieldName, esriFieldType pFieldType, string pAliasName)
        {
            ISchemaLock schemaLock = FeatureClass as ISchemaLock;
            try
            {
                // A blank name returns false, and the shared lock is still requested in finally.
                if (schemaLock == null || string.IsNullOrWhiteSpace(pFieldName))
                {
                    return false;
                }
                // The exclusive lock is requested only when the field is actually missing; an
                // existing name returns true with no schema change.
                if (FeatureClass.Fields.FindField(pFieldName) == -1)
                {
                    // Only name, alias and type are set; every other field property keeps its
                    // default.
                    IField pFd = new FieldClass();
                    IFieldEdit pfde = pFd as IFieldEdit;
                    pfde.Name_2 = pFieldName;
                    pfde.AliasName_2 = pAliasName;
                    pfde.Type_2 = pFieldType;
                    schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    FeatureClass.AddField(pFd);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on every path, including those that never requested the exclusive lock.
                schemaLock?.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// 删除一个字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        public bool DeleteField(string pFieldName)
        {
            ISchemaLock schemaLock = FeatureClass as ISchemaLock;
            try
            {
                if (schemaLock == null) return false;
                schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                // A name that is not found counts as success.
                int j = FeatureClass.FindField(pFieldName);
                if (j == -1) return true;
                FeatureClass.DeleteField(FeatureClass.Fields.get_Field(j));
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                schemaLock?.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
            }
        }

        /// <summary>
        /// 重命名要素类
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public bool RenameFeatureClass(string newName)
        {
            try
            {
                IDataset dataset = FeatureClass as IDataset;
                // Returns false when the class is not a dataset or the data source refuses
                // renaming; a failing Rename throws.
                if (dataset == null || !dataset.CanRename()) return false;
                dataset.Rename(newName);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// 图层拷贝
        /// </summary>
        /// <param name="pFc"></param>
        /// <param name="pFilter"></param>
        /// <param name="pIsCut"></param>
        /// <returns></returns>
        public bool FcToFc(IFeatureClass pFc, IQueryFilter pFilter, bool pIsCut)
        {
            IFeatureCursor pCursor = null;
            IFeatureCursor pFeatureCursor = null;
            IFeatureBuffer pBuffer = null;
            try
            {
                if (this.FeatureClass == null || pFc == null) return false;
                // Maps each field index in the target pFc to the matching field index in this
                // class, which is the source of the copied rows.
                Dictionary<int, int> dicAtt = new Dictionary<int, int>();
                for (int i = 0; i < pFc.Fields.FieldCount; i++)
                {
                    IField f = pFc.Fields.get_Field(i);
                    // Skips the target's geometry field, any field whose name contains the
                    // geometry field name (such as its length and area fields), the OID and any
                    // field that is not editable.
                    if (f.Name == pFc.ShapeFieldName ||
                        f.Name.Contains(pFc.ShapeFieldName) ||
                        f.Name == pFc.OIDFieldName ||
                        !f.Editable) continue;
                    int index = this.FeatureClass.Fields.FindField(f.Name);
                    // Falls back to the alias, so a target field named A with alias X still picks
                    // up a source field named B whose alias is also X.
                    if (index == -1) { index = this.FeatureClass.Fields.FindFieldByAliasName(f.AliasName); }
                    if (index == -1) continue;
                    // Keys are target indices, which are unique, so Add never meets a duplicate
                    // key.
                    dicAtt.Add(i, index);
                }
                // A recycling cursor is enough here because each feature is copied into the buffer
                // before the next call reuses the object.
                pCursor = this.FeatureClass.Search(pFilter, true);
                IFeature pFeature = null;
                // One buffer serves every insert; each pass overwrites the shape and every mapped
                // field, and unmapped fields keep their defaults.
                pBuffer = pFc.CreateFeatureBuffer();
                pFeatureCursor = pFc.Insert(true);
                while ((pFeature = pCursor.NextFeature()) != null)
                {
                    pBuffer.Shape = pFeature.ShapeCopy;
                    // Clipping happens only for a spatial filter with pIsCut set; features for
                    // which FeatureAPI.IsInterSect returns false are skipped, and the rest take
                    // the shape returned by FeatureAPI.InterSect.
                    if (pFilter is ISpatialFilter && pIsCut)
                    {
                        if (FeatureAPI.IsInterSect((pFilter as ISpatialFilter).Geometry, pFeature.ShapeCopy))
                        {
                            pBuffer.Shape =
                                FeatureAPI.InterSect(pFeature.ShapeCopy, (pFilter as ISpatialFilter as SpatialFilterClass).Geometry);
                        }
                        else continue;
                    }

                    foreach (var itm in dicAtt.Keys)
                    {
                        // Writes the target field at index itm from the source field mapped to it.
                        pBuffer.set_Value(itm, pFeature.get_Value(dicAtt[itm]));
                    }
                    pFeatureCursor.InsertFeature(pBuffer);
                }
                // Without Flush the buffered inserts may never be written. Cursors and buffer are
                // released in finally.
                pFeatureCursor.Flush();
                return true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (pCursor != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(pCursor);
                if (pFeatureCursor != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor);
                if (pBuffer != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(pBuffer);
            }
        }
    }
    /// <summary>
    /// 字段数据项
    /// </summary>
    public class K_Field
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 字段别名
        /// </summary>
        public string AliasName { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
        public esriFieldType Type { get; set; }
        /// <summary>
        /// 字段值
        /// </summary>
        public object Value { get; set; }
    }
}
