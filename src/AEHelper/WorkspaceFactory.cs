/*
 * Creates ArcGIS workspace factories by type, builds new simple and annotation feature classes,
 * and starts and stops edit sessions on a dataset's workspace. Feature class creation deletes any
 * class with the same name, validates the caller's fields against the target workspace, and
 * appends the usable ones to the required fields of a simple feature class description. The shape
 * field of that description takes the geometry type and spatial reference of the source geometry
 * field. Annotation creation supplies a default text symbol and label engine properties when none
 * are given, and both share one reference scale. BeginEdit and EndEdit are meant to be called as a
 * pair, because BeginEdit opens an edit operation that EndEdit closes before it stops the session.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using stdole;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// 要素工作空间工厂
    /// 1、根据要素工作空间类型创建对应的要素工作空间对象
    /// 2、根据创建好的要素工作空间对象创建要素类
    /// </summary>
    public class WorkspaceFactory
    {
        /// <summary>
        ///  获取要素工作空间工厂对象
        /// </summary>
        /// <param name="c">要素工作空间类型枚举</param>
        /// <returns>要素工作空间工厂对象</returns>
        public static IWorkspaceFactory2 GetWorkspaceFactory(WorkspaceTypeEnum c)
        {
            // Each enum value maps to a new factory instance, so callers get a fresh COM object on
            // every call.
            switch (c)
            {
                // SDEConn and SDEFile both resolve to the same SDE factory. Only the way the
                // caller opens the workspace afterwards tells them apart.
                case WorkspaceTypeEnum.SDEConn:
                    return new SdeWorkspaceFactoryClass();
                case WorkspaceTypeEnum.ShapeFile:
                    return new ShapefileWorkspaceFactoryClass();
                case WorkspaceTypeEnum.CADFile:
                    return new CadWorkspaceFactoryClass();
                case WorkspaceTypeEnum.MDBFile:
                    return new AccessWorkspaceFactoryClass();
                case WorkspaceTypeEnum.GDBFile:
                    return new FileGDBWorkspaceFactoryClass();
                case WorkspaceTypeEnum.SDEFile:
                    return new SdeWorkspaceFactoryClass();
                // SQLite maps to the SQL workspace factory.
                case WorkspaceTypeEnum.SQLite:
                    return new SqlWorkspaceFactoryClass();
                // Default, RasterConn and RasterFile fall through to here, so callers must check
                // for null before opening a workspace.
                default:
                    return null;
            }
        }

        #region 创建本地要素类
        /// <summary>
        /// 创建FeatureClass
        /// </summary>
        /// <param name="pFeatureWorkspace">Workspace</param>
        /// <param name="pFeatureDataSet">要素数据集，如果没有要素数据集传入空</param>
        /// <param name="pFields">字段</param>
        /// <param name="sFeatureClassName">FeatureClass名字</param>
        /// <param name="format">输出数据格式</param>
        /// <returns></returns> 
        public IFeatureClass CreateFeatureClass(IFeatureWorkspace pFeatureWorkspace, IFeatureDataset pFeatureDataSet, IFields pFields, string sFeatureClassName, enumDataOutputFormat format)
        {
            // The feature class name is not checked here, so an empty name is passed on to the
            // creation call.
            if (pFeatureWorkspace == null || pFields == null)
            {
                return null;
            }
            // The name check below needs IWorkspace2. A workspace without it skips the deletion,
            // and creation then proceeds against any existing class.
            IWorkspace2 pWorkspace2 = pFeatureWorkspace as IWorkspace2;
            IFeatureClass pFeatureClass = null;
            // An existing class with the same name is deleted with all its data, so the new class
            // replaces it rather than failing on a name clash.
            if(pWorkspace2 != null && IsExistFeatureClass(pWorkspace2, sFeatureClassName, out pFeatureClass))
            {
                IDataset pDataset = pFeatureClass as IDataset; 
                pDataset.Delete();
            }
            // The description provides the required fields, the instance and extension CLSIDs, and
            // the shape field name that the create calls use.
            IFeatureClassDescription pFeatureClassDescri = new FeatureClassDescriptionClass();
            IObjectClassDescription pObjectClassDescript = (IObjectClassDescription)pFeatureClassDescri;
            IFieldChecker pFieldChecker = new FieldCheckerClass();
            IFields outFields = null;
            pFieldChecker.ValidateWorkspace = pFeatureWorkspace as IWorkspace;
            // Validation yields outFields, whose names are adjusted to the target workspace's
            // rules. The error enumeration is not read, so renamed or invalid fields pass silently
            // into the loop.
            pFieldChecker.Validate(pFields, out IEnumFieldError pEnumFieldError, out outFields);


            // pReqFields becomes the complete field set of the new class, because every field
            // accepted by the loop is appended to it through pFieldsEdit.
            IFields pReqFields = pObjectClassDescript.RequiredFields;
            IFieldsEdit pFieldsEdit = pReqFields as IFieldsEdit;
            // Holds every name added so far, so that truncated Access names can be made unique
            // against all earlier fields.
            List<string> names = new List<string>();//字段改名后可能重名

            // The shape definition is copied from the source's geometry field, whatever its name.
            if (pReqFields.get_Field(1).Type == esriFieldType.esriFieldTypeGeometry)
            {
                // The geometry field is looked up in the unvalidated pFields. If pFields holds no
                // geometry field, First throws InvalidOperationException.
                IFieldEdit edit1 = pFields.get_Field(Enumerable.Range(0, pFields.FieldCount).First(i => pFields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry)) as IFieldEdit;
                IFieldEdit edit2 = pReqFields.get_Field(1) as IFieldEdit;
                // Only the geometry type and spatial reference are carried over to the new
                // GeometryDef. Other settings of the source geometry definition keep the new
                // object's defaults.
                edit2.Name_2 = "Shape";
                edit2.Type_2 = esriFieldType.esriFieldTypeGeometry;
                IGeometryDef geometryDef = new GeometryDefClass();
                IGeometryDefEdit edit4 = geometryDef as IGeometryDefEdit;
                edit4.GeometryType_2 = edit1.GeometryDef.GeometryType;
                edit4.SpatialReference_2 = edit1.GeometryDef.SpatialReference;
                edit2.GeometryDef_2 = geometryDef;
            }
            // Source fields are taken from the validated set, so the names used here are the ones
            // the checker produced.
            for (int i = 0; i < outFields.FieldCount; i++)
            {
                IField field = outFields.get_Field(i);
                // The comparison ignores case, so a source OBJECTID or SHAPE field is not added a
                // second time next to the required fields.
                if (IsExist(field.Name, pReqFields))
                {
                    continue;
                }

                // These checks drop fields whose alias contains a dot, and any name containing
                // SHAPE for Access and FGDB (for example SHAPE_Length). They also drop names
                // containing FID anywhere, so both FID and OLD_FID go, and names containing
                // SE_ANNO_CAD_DATA. Every geometry field and the exact name LAST_EDITED_USER are
                // dropped as well. The name tests compare in upper case, so they ignore case.
                if (field.AliasName.Contains(".")||
                    ((format==enumDataOutputFormat.Access || format==enumDataOutputFormat.FGDB) && field.Name.ToUpper().Contains("SHAPE"))||//access、fgdb加shape_Area属性会出错
                    field.Name.ToUpper().Contains("FID")||//原数据库中是否存在FID默认字段，若存在，则跳过FID写入
                    field.Name.ToUpper().Contains("SE_ANNO_CAD_DATA")||
                    field.Type==esriFieldType.esriFieldTypeGeometry||
                    field.Name.ToUpper() == "LAST_EDITED_USER") continue;
                IFieldEdit item = field as IFieldEdit;
                // The checked field object is edited in place here and then added directly, so
                // renaming it also changes the caller's field set when the checker kept it.
                item.Length_2 = field.Length;
                // For Access, names over 10 characters are cut to their first 10. For example,
                // LANDUSE_CODE_A becomes LANDUSE_CO.
                if (field.Name.Length > 10 && format == enumDataOutputFormat.Access)//access字段长度小于10
                {
                    string tempStr = field.Name.Substring(0, 10);
                    int j = 1;
                    // A clash replaces the tail with a counter. LANDUSE_CO becomes LANDUSE_C1,
                    // then LANDUSE_C2 comes from the previous value, and at j = 10 LANDUSE_C9
                    // becomes LANDUSE_10. The names.Contains check is case-sensitive.
                    while (names.Contains(tempStr))
                    {
                        string str2 = j.ToString();
                        tempStr = tempStr.Remove(10 - str2.Length) + str2;
                        j++;
                    }
                    item.Name_2 = tempStr;
                }
                else { item.Name_2 = field.Name; }

                // This match is case-sensitive, so only lowercase st_area and st_length are
                // dropped. The rename above has already been applied to the field before it is
                // skipped.
                if (item.Name.Contains("st_area") || item.Name.Contains("st_length"))
                {
                    continue;
                }

                // The final name is recorded before the field is added, so later truncated names
                // are checked against it.
                names.Add(item.Name);
                pFieldsEdit.AddField(field);
            }

            IFeatureClass featureClass = null;

            // A feature dataset takes priority and the class inherits its spatial reference. The
            // class is always a simple feature type with an empty configuration keyword.
            if (pFeatureDataSet != null)
            {
                featureClass = pFeatureDataSet.CreateFeatureClass(sFeatureClassName, pReqFields, pObjectClassDescript.InstanceCLSID,
                        pObjectClassDescript.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFeatureClassDescri.ShapeFieldName, "");
            }
            else if(pFeatureDataSet == null && pFeatureWorkspace != null)
            {
                // Without a dataset, the class is created at the workspace root. The null check on
                // the workspace at the top of the method guarantees this branch can run.
                featureClass = pFeatureWorkspace.CreateFeatureClass(sFeatureClassName, pReqFields, pObjectClassDescript.InstanceCLSID,
                        pObjectClassDescript.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFeatureClassDescri.ShapeFieldName, "");
            }
            
         
            return featureClass;
        }

        /// <summary>
        /// 检查要素类是否存在
        /// </summary>
        /// <param name="pWorkspace">工作空间</param>
        /// <param name="sFeatureClassName">要素类名称</param>
        /// <param name="pFeatureClass">要素类</param>
        /// <returns></returns>
        private bool IsExistFeatureClass(IWorkspace2 pWorkspace, string sFeatureClassName, out IFeatureClass pFeatureClass)
        {
            bool bExists = false;

            // Only names registered as feature classes count, so a table with the same name
            // returns false.
            bExists = pWorkspace.get_NameExists(esriDatasetType.esriDTFeatureClass, sFeatureClassName);

            if (bExists)
            {
                IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                // The class is opened so that the caller can delete it through IDataset.
                pFeatureClass = pFeatureWorkspace.OpenFeatureClass(sFeatureClassName);
            }
            else
                pFeatureClass = null;

            return bExists;
        }

        /// <summary>
        /// 判断某个字段是否存在
        /// </summary>
        /// <param name="name">字段名</param>
        /// <param name="fields">要素类的所有必须字段</param>
        /// <returns></returns>
        private bool IsExist(string name, IFields fields)
        {
            // This is a linear scan over the required fields, with names compared regardless of
            // case.
            for (int i = 0; i < fields.FieldCount; i++)
            {
                if (name.Equals(fields.get_Field(i).Name, StringComparison.OrdinalIgnoreCase)) //忽略大小写
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 创建注记要素类
        /// <summary>
        /// 创建注记类
        /// </summary>
        /// <param name="pWorkspace">工作空间</param>
        /// <param name="pFeatureDataSet">要素数据集，如果没有要素数据集传入空</param>
        /// <param name="pFeatureClassRelated">注记类相关联要素类</param>
        /// <param name="pFields">字段集合</param>
        /// <param name="pSpatialReference">空间参考对象</param>
        /// <param name="pAnnoFeatureClassName">注记要素类名称</param>
        /// <param name="symbolCollection">文本符号</param>
        /// <param name="annoPropsColl">注记特征对象</param>
        /// <returns></returns>
        public IFeatureClass CreateFeatureClassAnno(IWorkspace pWorkspace, IFeatureDataset pFeatureDataSet, IFeatureClass pFeatureClassRelated, IFields pFields,
              ISpatialReference pSpatialReference, double pScale, string pAnnoFeatureClassName, ISymbolCollection symbolCollection, IAnnotateLayerPropertiesCollection annoPropsColl)
        {
            // A null dataset is allowed here and means the annotation class is created at the
            // workspace root.
            if (pWorkspace == null || string.IsNullOrEmpty(pAnnoFeatureClassName))
                return null;

            // This explicit cast throws InvalidCastException when the workspace does not support
            // annotation classes.
            IFeatureWorkspaceAnno pFeatureWorkspaceAnno = (IFeatureWorkspaceAnno)pWorkspace; //创建注记类需要
            // One scale object, in meters at pScale, feeds both the default label properties and
            // the created class, so both use the same reference scale.
            IGraphicsLayerScale pAnnotatePropsScale = new GraphicsLayerScaleClass();
            IGeoDataset pGeoDataset = (IGeoDataset)pFeatureDataSet;
            pAnnotatePropsScale.Units = esriUnits.esriMeters;
            pAnnotatePropsScale.ReferenceScale = pScale;

            // The default collection puts the text symbol in slot 0, which is the SymbolID that
            // the default label properties refer to.
            if (symbolCollection == null)//默认文本显示
            {
                symbolCollection = new SymbolCollectionClass();
                symbolCollection.set_Symbol(0, (ISymbol)CreateDefaultTextSymbol());
            }
            // Only one annotation class is created by default, and it uses the label engine
            // defaults built below.
            if (annoPropsColl == null)//默认引擎显示
            {
                annoPropsColl = new AnnotateLayerPropertiesCollectionClass();
                annoPropsColl.Add(CreateDefaultAnnotationLayerPro(pAnnotatePropsScale));
            }

            #region 创建注记要素类
            // Only the CLSIDs and shape field name come from this description. The fields of the
            // class are the caller's pFields after validation.
            IFeatureClassDescription pFCDescr = new AnnotationFeatureClassDescriptionClass();
            IObjectClassDescription pOCDescr = (IObjectClassDescription)pFCDescr;

            IFieldChecker pFieldChecker = new FieldCheckerClass();
            IEnumFieldError pEnumFieldError = null;
            IFields pValidatedFields = null;

            // When a dataset is given, fields are validated against the dataset's own workspace,
            // which is where the class will be created.
            if(pFeatureDataSet != null)
            {
                pFieldChecker.ValidateWorkspace = pFeatureDataSet.Workspace;
            }
            else
            {
                pFieldChecker.ValidateWorkspace = pWorkspace;
            }
            
            pFieldChecker.Validate(pFields, out pEnumFieldError, out pValidatedFields);

            // Validation can yield no field set, for example when pFields is null, and then
            // nothing is created.
            if (pValidatedFields == null)
                return null;
            // The shape field takes the requested spatial reference.
            int shapeIndex = pValidatedFields.FindField(pFCDescr.ShapeFieldName);
            // The spatial reference is replaced only when one is given and a field with the
            // description's shape field name exists. Otherwise the validated field keeps its own
            // reference.
            if (pSpatialReference != null && shapeIndex != -1)
                ((IGeometryDefEdit)pValidatedFields.get_Field(shapeIndex).GeometryDef).SpatialReference_2 = pSpatialReference;

            IFeatureClass pAnnoFeatureClass = null;

            try
            {
                 // The related feature class is passed through as given, and the default
                 // properties mark the annotation as feature-linked to it.
                 pAnnoFeatureClass = pFeatureWorkspaceAnno.CreateAnnotationClass(pAnnoFeatureClassName, pValidatedFields,
                            pOCDescr.InstanceCLSID, pOCDescr.ClassExtensionCLSID, pFCDescr.ShapeFieldName,
                            "", pFeatureDataSet, pFeatureClassRelated, annoPropsColl as object, pAnnotatePropsScale, symbolCollection as object, true);
            }
            catch (Exception)
            {
                return null;
            }

            return pAnnoFeatureClass;
            #endregion

        }

        /// <summary>
        /// 创建默认的文本符号
        /// </summary>
        /// <returns></returns>
        private ITextSymbol CreateDefaultTextSymbol()
        {
            IFormattedTextSymbol pTxtSym = new TextSymbolClass();
            IFontDisp pFont = new StdFontClass() as IFontDisp;

            // A standard OLE font is used, because the text symbol's Font property takes an
            // IFontDisp.
            pFont.Name = "Courier New";
            pFont.Size = 9;
            pTxtSym.Font = pFont;

            IRgbColor pRgbColor = new RgbColorClass();
            pRgbColor.Red = 150;
            pRgbColor.Green = 0;
            pRgbColor.Blue = 0;
            pTxtSym.Color = pRgbColor;
            pTxtSym.Angle = 0;
            pTxtSym.RightToLeft = false;
            pTxtSym.VerticalAlignment = esriTextVerticalAlignment.esriTVABaseline;
            pTxtSym.HorizontalAlignment = esriTextHorizontalAlignment.esriTHAFull;
            pTxtSym.CharacterSpacing = 200;
            pTxtSym.Case = esriTextCase.esriTCNormal;

            return pTxtSym;
        }

        /// <summary>
        /// 创建默认的注记属性引擎
        /// </summary>
        /// <param name="graphicLayerScale"></param>
        /// <returns></returns>
        private IAnnotateLayerProperties CreateDefaultAnnotationLayerPro(IGraphicsLayerScale graphicLayerScale)
        {

            IAnnotateLayerProperties pProps = new LabelEngineLayerPropertiesClass();

            // The labels are feature-linked, so each annotation is tied to the feature it was
            // drawn from.
            pProps.FeatureLinked = true;
            pProps.AddUnplacedToGraphicsContainer = false;
            // Labels that cannot be placed are still stored as unplaced annotation, not dropped,
            // and they are kept out of the graphics container.
            pProps.CreateUnplacedElements = true;
            pProps.DisplayAnnotation = true;
            pProps.UseOutput = true;
            pProps.Class = "Annotation Class 1";

            ILabelEngineLayerProperties pAnnoLayerProps = (ILabelEngineLayerProperties)pProps;
            IAnnotationExpressionEngine pAnnoExpEngine = new AnnotationVBScriptEngineClass();
            pAnnoLayerProps.ExpressionParser = pAnnoExpEngine;
            // Labels are built from the value of a field named DESCRIPTION, using the simple
            // VBScript expression form.
            pAnnoLayerProps.Expression = "[DESCRIPTION]";
            pAnnoLayerProps.IsExpressionSimple = true;
            pAnnoLayerProps.Offset = 0;
            // Slot 0 matches the symbol that the default symbol collection stores.
            pAnnoLayerProps.SymbolID = 0;
            pAnnoLayerProps.Symbol = CreateDefaultTextSymbol();

            IAnnotateLayerTransformationProperties pAnnoLayerTransProps = (IAnnotateLayerTransformationProperties)pProps;
            // The label scale and units are copied from the class scale, so label sizes agree with
            // the stored annotation at the reference scale.
            pAnnoLayerTransProps.ReferenceScale = graphicLayerScale.ReferenceScale;
            pAnnoLayerTransProps.Units = graphicLayerScale.Units;
            pAnnoLayerTransProps.ScaleRatio = 1;

            return pProps;
        }
        #endregion


        #region 编辑本地要素类
        /// <summary>
        /// 开始编辑
        /// </summary>
        /// <param name="pDataset"></param>
        /// <returns></returns>
        public static bool BeginEdit(IDataset pDataset)
        {
            // pDataset must not be null, because its workspace is read without a check.
            IWorkspace workspace = pDataset.Workspace;
            if (workspace != null)
            {
                IFeatureWorkspace m_pFeatWorks = workspace as IFeatureWorkspace;
                IWorkspaceEdit m_pWorkEdit = m_pFeatWorks as IWorkspaceEdit;
                // If a session is already running, starting one is skipped and only a new edit
                // operation is opened below.
                if (!m_pWorkEdit.IsBeingEdited())
                {
                    IVersionedObject m_pVerObj = pDataset as IVersionedObject;
                    // Non-versioned data tries a non-versioned multiuser session first, where the
                    // workspace supports it. Any failure or lack of support falls back to a plain
                    // session without undo and redo.
                    if ((m_pVerObj == null) || !m_pVerObj.IsRegisteredAsVersioned)
                    {
                        IMultiuserWorkspaceEdit workspace3 = m_pFeatWorks as IMultiuserWorkspaceEdit;
                        if (workspace3 != null)
                        {
                            if (workspace3.SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode.esriMESMNonVersioned))
                            {
                                try
                                {
                                    workspace3.StartMultiuserEditing(esriMultiuserEditSessionMode.esriMESMNonVersioned);
                                }
                                catch (Exception)
                                {
                                    m_pWorkEdit.StartEditing(false);
                                }
                            }
                            else
                            {
                                m_pWorkEdit.StartEditing(false);
                            }
                        }
                        else
                        {
                            m_pWorkEdit.StartEditing(false);
                        }
                    }
                    else
                    {
                        // Versioned data is edited in a plain session, without undo and redo.
                        m_pWorkEdit.StartEditing(false);
                    }
                    // The session state is checked again, because the start calls may return
                    // without actually editing.
                    if (!m_pWorkEdit.IsBeingEdited())
                        return false;
                }
                // An operation is opened on every successful call, even when the session already
                // existed, so each call needs a matching EndEdit.
                m_pWorkEdit.StartEditOperation();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 结束编辑
        /// </summary>
        /// <param name="pDataset"></param>
        /// <returns></returns>
        public static bool EndEdit(IDataset pDataset)
        {
            IWorkspace workspace = pDataset.Workspace;
            if (workspace == null)
                return false;

            IWorkspaceEdit workspaceEdit = null;
            IFeatureWorkspace pFeatureWorkspace = workspace as IFeatureWorkspace;
            workspaceEdit = pFeatureWorkspace as IWorkspaceEdit;
            // Only a running session is touched. The open operation is closed first, then the
            // session is stopped with its edits saved.
            if (workspaceEdit.IsBeingEdited())
            {
                try
                {
                    workspaceEdit.StopEditOperation();
                    workspaceEdit.StopEditing(true);
                    return true;
                }
                catch (Exception)
                {
                    // An exception from stopping is swallowed, and the caller only sees false.
                    return false;
                }
            }
            else
            {
                // A workspace that is not being edited counts as already ended, so the call
                // succeeds.
                return true;//本来就是停止状态
            }
        }

         /// <summary>
         /// 结束编辑
         /// </summary>
         /// <param name="pDataset"></param>
         /// <returns></returns>
        public static bool EndEdit(IDataset pDataset,bool isSave)
        {
            IWorkspace workspace = pDataset.Workspace;
            if (workspace == null)
                return false;

            IWorkspaceEdit workspaceEdit = null;
            IFeatureWorkspace pFeatureWorkspace = workspace as IFeatureWorkspace;
            workspaceEdit = pFeatureWorkspace as IWorkspaceEdit;
            // This works like the other overload, except that isSave decides whether the session's
            // edits are kept or discarded.
            if (workspaceEdit.IsBeingEdited())
            {
                try
                {
                    workspaceEdit.StopEditOperation();
                    workspaceEdit.StopEditing(isSave);
                    return true;
                }
                catch (Exception)
                {
                    // A failure to stop the operation or the session is reported as false, and the
                    // exception is discarded.
                    return false;
                }
            }
            else
            {
                return true;//本来就是停止状态
            }
        }
        #endregion
    }
}
