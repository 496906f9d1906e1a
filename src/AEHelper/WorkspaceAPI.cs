/*
 * Wraps an ArcGIS geodatabase workspace, which may be an SDE connection string, an SDE connection
 * file, or a personal (mdb) or file (gdb) database, and exposes listing, opening, creating and
 * deleting of its feature classes and tables. The path-based constructor stores the connection
 * text and type, obtains a factory, and opens the workspace through a property set built from that
 * text; the other constructors take a ready workspace or none. Most members read the single stored
 * workspace. CreateLocalWorkspace is the only method that replaces it after construction. Opened
 * classes and tables come back wrapped in FeatureClassAPI or TableAPI. CloseWorkspace releases the
 * COM references when the caller is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using System.Runtime.InteropServices;
namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// Holds one current workspace plus the factory and connection text used to open it.
    /// Constructors that return early leave the workspace null, so the Open*, Create* and Get*
    /// members depend on construction having succeeded.
    /// </summary>
    public class WorkspaceAPI : IWorkspaceAPI
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        string StrConn = null;
        /// <summary>
        /// 工作空间厂工具
        /// </summary>
        public IWorkspaceFactory2 wsFactory { get; private set; }
        /// <summary>
        /// 工作空间类型
        /// </summary>
        private WorkspaceTypeEnum _workSpaceType;
        /// <summary>
        /// The public setter lets the type change after construction, which changes how propertySet
        /// interprets the stored connection text on its next read.
        /// </summary>
        public WorkspaceTypeEnum workSpaceType
        {
            get { return _workSpaceType; }
            set { _workSpaceType = value; }
        }
        /// <summary>
        /// 当前工作空间
        /// </summary>
        private IWorkspace _CurrentWorkspace;
        /// <summary>
        /// 属性集合
        /// </summary>
        IPropertySet propertySet
        {
            // Builds a new property set on every read rather than caching one, so it always
            // reflects the current StrConn and workspace type.
            get
            {
                // A blank connection yields null instead of an empty set, and the constructor
                // never calls Open in that case.
                if (!string.IsNullOrWhiteSpace(StrConn))
                {
                    IPropertySet ptset = new PropertySetClass();
                    if (_workSpaceType == WorkspaceTypeEnum.SDEConn)
                    {
                        // SDE connection strings are parsed into key/value pairs, and each pair
                        // becomes one connection property with its key exactly as written.
                        Dictionary<string, string> dic = GetConn(StrConn);
                        foreach (var item in dic.Keys)
                        {
                            ptset.SetProperty(item, dic[item]);
                        }
                    }
                    else if (_workSpaceType == WorkspaceTypeEnum.SDEFile)
                    {
                        // For an SDE connection file the stored text is treated as the file path,
                        // and the factory reads the properties from it, replacing the empty set
                        // created above.
                        ptset = wsFactory.ReadConnectionPropertiesFromFile(StrConn);
                    }
                    else
                    {
                        // Personal and file databases need only the database path, stored under
                        // the DATABASE property.
                        ptset.SetProperty("DATABASE", StrConn);
                    }
                    return ptset;
                }
                return null;
            }
        }

        /// <summary>
        /// Parses semicolon-separated key=value text, for example "SERVER=host;INSTANCE=5151" into
        /// {SERVER: host, INSTANCE: 5151}. Empty segments such as a trailing ';' are dropped, a
        /// repeated key makes Dictionary.Add throw, and a segment without a value makes the
        /// keyvalue[1] index throw; both exceptions propagate to the caller.
        /// </summary>
        private Dictionary<string, string> GetConn(string pStrConn)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                string[] paramArr = pStrConn.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string param in paramArr)
                {
                    // With RemoveEmptyEntries, "A=b=c" splits into three pieces and only "b" is
                    // kept as the value, while "A=" leaves a single piece.
                    string[] keyvalue = param.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    dic.Add(keyvalue[0], keyvalue[1]);
                }
                return dic;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 构造函数，会打开连接字符串指示的工作空间
        /// </summary>
        /// <param name="pStrConnection"></param>
        /// <param name="pWorkspaceType"></param>
        public WorkspaceAPI(string pStrConnection, WorkspaceTypeEnum pWorkspaceType)
        {
            try
            {
                // File-based types are checked on disk first: an mdb must be an existing file and
                // a gdb an existing directory. Otherwise the constructor returns quietly with no
                // workspace and no exception.
                if (pWorkspaceType == WorkspaceTypeEnum.MDBFile)
                {
                    if (!File.Exists(pStrConnection))
                    { return; }
                }
                else if (pWorkspaceType == WorkspaceTypeEnum.GDBFile)
                {
                    if (!Directory.Exists(pStrConnection))
                    { return; }
                }
                // These guards run after the disk checks, so a blank path or the Default type also
                // ends construction silently, leaving StrConn, wsFactory and the workspace unset.
                if (string.IsNullOrWhiteSpace(pStrConnection)) return;
                if (pWorkspaceType == WorkspaceTypeEnum.Default) return;
                StrConn = pStrConnection;
                workSpaceType = pWorkspaceType;
                // StrConn and the workspace type must be assigned before this point, because
                // propertySet reads both when Open is called below.
                wsFactory = WorkspaceFactory.GetWorkspaceFactory(pWorkspaceType);
                if (wsFactory != null && !string.IsNullOrWhiteSpace(StrConn))
                {
                    // Opening the workspace is the step most likely to fail. Any exception here,
                    // or earlier in the try block, is rethrown as a new Exception whose message
                    // adds a fixed prefix to the original message.
                    _CurrentWorkspace = wsFactory.Open(propertySet, 0);
                }

            }
            catch (Exception ex)
            {
                throw new Exception("打开工作空间失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkspaceAPI(IWorkspace pWorkspace)
        {
            // Adopts an already opened workspace. wsFactory and StrConn stay null, so
            // CloseWorkspace releases only this workspace.
            _CurrentWorkspace = pWorkspace;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WorkspaceAPI()
        {
        }

        /// <summary>
        /// 获取要素集名称
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetFeatureClassName(esriDatasetType pDatasetType)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Returns a map from display key to dataset name. The key is the alias for feature
            // classes and the browse name for anything else. The value is the browse name, or Name
            // when the browse name is blank.
            var itp = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (itp == null)
                return dic;
            itp.Reset();
            var ds = itp.Next();
            // When the requested type has nothing, the enumeration falls back to the other type:
            // feature datasets fall back to feature classes, and feature classes fall back to
            // feature datasets. Any other type with no entries returns the empty map. pDatasetType
            // keeps its original value, so the top-level check below still uses the requested
            // type.
            if (ds == null)
                switch (pDatasetType)
                {
                    case esriDatasetType.esriDTFeatureDataset:
                        itp = _CurrentWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
                        if (itp == null)
                        {
                            return dic;
                        }
                        itp.Reset();
                        ds = itp.Next();
                        break;
                    case esriDatasetType.esriDTFeatureClass:
                        itp = _CurrentWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
                        if (itp == null)
                        {
                            return dic;
                        }
                        itp.Reset();
                        ds = itp.Next();
                        break;
                }
            while (ds != null)
            {
                // Top-level entries are added only when feature datasets were not requested. A
                // request for feature datasets therefore lists only the feature classes found
                // inside their subsets.
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureClass fcTest = ds as IFeatureClass;
                    // A repeated alias keeps the first dataset seen, because later duplicates are
                    // skipped instead of overwriting it.
                    string key = (fcTest == null) ? ds.BrowseName : fcTest.AliasName;
                    if (!dic.Keys.Contains(key))
                        dic.Add(key, string.IsNullOrWhiteSpace(ds.BrowseName) ? ds.Name : ds.BrowseName);
                }
                // Subsets are walked for every top-level dataset, so feature classes inside a
                // feature dataset appear beside the top-level ones. Subsets that are not feature
                // classes are ignored.
                var subsetEnum = ds.Subsets;
                if (subsetEnum != null)
                {
                    IDataset pSubDs = subsetEnum.Next();
                    while (pSubDs != null)
                    {
                        var pFeatureClass = pSubDs as IFeatureClass;
                        if (pFeatureClass != null)
                        {
                            string subkey = (pFeatureClass == null) ? pSubDs.BrowseName : pFeatureClass.AliasName;
                            if (!dic.Keys.Contains(subkey))
                                dic.Add(subkey, string.IsNullOrWhiteSpace(pSubDs.BrowseName) ? pSubDs.Name : pSubDs.BrowseName);
                        }
                        pSubDs = subsetEnum.Next();
                    }
                }
                ds = itp.Next();
            }
            return dic;
        }

        /// <summary>
        /// 获取要素集名称
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetDataSetAndFeatureClassName(esriDatasetType pDatasetType)
        {
            // Each dataset adds its browse name, and for non-dataset types it also adds an alias
            // or browse name; a key already present is skipped, so the first entry wins.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Unlike GetFeatureClassName, this method neither falls back to another dataset type
            // nor descends into subsets.
            var itp = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (itp == null)
                return dic;
            itp.Reset();
            IDataset pDataset = itp.Next();
            while (pDataset != null)
            {
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureClass fc = pDataset as IFeatureClass;
                    string key = (fc == null) ? pDataset.BrowseName : fc.AliasName;
                    if (!dic.Keys.Contains(key))
                        dic.Add(key, string.IsNullOrWhiteSpace(pDataset.BrowseName) ? pDataset.Name : pDataset.BrowseName);
                }
                if (!dic.Keys.Contains(pDataset.BrowseName))
                    dic.Add(pDataset.BrowseName, pDataset.BrowseName);
                pDataset = itp.Next();
            }
            return dic;
        }

        /// <summary>
        /// 获取属性表名称
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetPropertyTable(esriDatasetType pDatasetType)
        {
            // Only the esriDTTable type fills the map. Any other type still walks the enumeration
            // but returns an empty map. Names go through Dictionary.Add, so a repeated browse name
            // throws.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var itp = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (itp == null)
                return dic;
            itp.Reset();
            IDataset pDataset = null;
            while ((pDataset = itp.Next()) != null)
            {
                if (pDatasetType == esriDatasetType.esriDTTable)
                    dic.Add(pDataset.BrowseName, pDataset.BrowseName);
            }
            return dic;
        }
        /// <summary>
        /// 获取所有要素类
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        public List<IFeatureClass> GetAllFeatureClass(esriDatasetType pDatasetType)
        {
            // Collects feature class objects rather than names, using the same top-level and
            // subset rules as GetFeatureClassName, but with no fallback between types and no
            // removal of duplicates.
            List<IFeatureClass> lstFC = new List<IFeatureClass>();
            var itp = _CurrentWorkspace.get_Datasets(pDatasetType);
            if (itp == null) return lstFC;
            itp.Reset();
            IDataset pDataset = itp.Next();
            while (pDataset != null)
            {
                // Skipping the top level for feature dataset requests means only the classes
                // nested inside those datasets are returned.
                if (pDatasetType != esriDatasetType.esriDTFeatureDataset)
                {
                    var fc = pDataset as IFeatureClass;
                    if (fc != null) lstFC.Add(fc);
                }
                var subDataset = pDataset.Subsets;
                if (subDataset != null)
                {
                    IDataset pSubDs = subDataset.Next();
                    while (pSubDs != null)
                    {
                        var pFeatureClass = pSubDs as IFeatureClass;
                        if (pFeatureClass != null) lstFC.Add(pFeatureClass);
                        pSubDs = subDataset.Next();
                    }
                }
                pDataset = itp.Next();
            }
            return lstFC;
        }
        /// <summary>
        /// 当前工作空间
        /// </summary>
        public IWorkspace CurrentWorkspace { get { return _CurrentWorkspace; } }

        /// <summary>
        /// 打开要素类
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <returns></returns>
        public IFeatureClassAPI OpenFeatureClass(string pFeatureClassName)
        {
            try
            {
                if (CurrentWorkspace != null)
                {
                    // The name is opened directly through the feature workspace, and the result is
                    // wrapped in FeatureClassAPI.
                    return new FeatureClassAPI((CurrentWorkspace as IFeatureWorkspace).OpenFeatureClass(pFeatureClassName));
                }
                throw new Exception("打开要素类前，必须先打开对应的工作空间！");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 打开要素类
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <returns></returns>
        public IFeatureClassAPI OpenFeatureClass2(string pFeatureClassName)
        {
            try
            {
                if (CurrentWorkspace != null)
                {
                    // Behaves exactly like OpenFeatureClass.
                    return new FeatureClassAPI((CurrentWorkspace as IFeatureWorkspace).OpenFeatureClass(pFeatureClassName));
                }
                throw new Exception("打开要素类前，必须先打开对应的工作空间！");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Opens a non-spatial table by name from the current workspace and wraps it in TableAPI.
        /// It throws when no workspace is open.
        /// </summary>
        public ITableAPI OpenTable(string pTableName)
        {
            try
            {
                if (CurrentWorkspace != null)
                {
                    return new TableAPI((CurrentWorkspace as IFeatureWorkspace).OpenTable(pTableName));
                }
                throw new Exception("打开表前，必须先打开对应的工作空间！");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Releases the COM references to the workspace and, if present, its factory. Release
        /// failures are rethrown, and the method otherwise returns true. compactAccess is not read.
        /// </summary>
        public bool CloseWorkspace(bool compactAccess = true)
        {
            try
            {
                if (_CurrentWorkspace != null)
                {
                    // Objects released here should not be used again through this instance.
                    Marshal.ReleaseComObject(_CurrentWorkspace);
                }
                if (wsFactory != null)
                {
                    Marshal.ReleaseComObject(wsFactory);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 创建本地个人或文件地理数据库.
        /// </summary>
        /// <param name="pPath">指定路径</param>
        /// <returns>返回工作空间接口；如果发生错误，返回空值.</returns>
        public IWorkspace CreateLocalWorkspace(string pPath)
        {
            // The extension is lower-cased, so ".GDB" and ".gdb" both match. A null path makes
            // GetExtension return null, and the ToLower call then throws.
            string sExt = System.IO.Path.GetExtension(pPath).ToLower();
            switch (sExt)
            {
                case ".gdb":
                    // On success the new database also becomes the current workspace used by every
                    // other member.
                    _CurrentWorkspace = CreateWorkspace<FileGDBWorkspaceFactoryClass>(pPath);
                    return _CurrentWorkspace;
                case ".mdb":
                    _CurrentWorkspace = CreateWorkspace<AccessWorkspaceFactoryClass>(pPath);
                    return _CurrentWorkspace;
                // Any other extension returns null and leaves the current workspace unchanged.
                default:
                    return null;
            }
        }
        /// <summary>
        /// 创建地理数据库.
        /// </summary>
        /// <typeparam name="T">IWorkspaceFactory类型.</typeparam>
        /// <param name="pPath">地理数据库完整路径</param>
        /// <returns>地理数据库工作空间.</returns>
        public IWorkspace CreateWorkspace<T>(string pPath)
            where T : IWorkspaceFactory, new()
        {
            // A null or empty path returns null without touching the factory.
            if (string.IsNullOrEmpty(pPath))
                return null;

            try
            {
                //获取文件夹路径.
                string sFolder = System.IO.Path.GetDirectoryName(pPath);
                //获取文件名.
                string sFileName = System.IO.Path.GetFileName(pPath);

                //创建工作空间名称.
                IWorkspaceName pWorkspaceName = new T().Create(sFolder, sFileName, null, 0);
                // The factory's Create call builds the database from its parent folder and file
                // name, so "C:\\out\\a.gdb" becomes folder "C:\\out" and name "a.gdb". The method
                // does not assign the result to the current workspace.
                if (pWorkspaceName == null)
                    return null;

                // The returned workspace name is opened through IName to get the live workspace.
                IName pName = pWorkspaceName as IName;
                return pName.Open() as IWorkspace;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取工作空间.
        /// </summary>
        /// <typeparam name="T">IWorkspaceFactory类型.</typeparam>
        /// <param name="sFilePath">文件完整路径(gdb,mdb)</param>
        /// <returns>工作空间接口.</returns>
        public IWorkspace GetWorkspace<T>(string sFilePath)
            where T : IWorkspaceFactory, new()
        {
            if (string.IsNullOrEmpty(sFilePath))
                return null;

            try
            {
                // Opens an existing database with a fresh factory of type T. The result is
                // returned only and is not stored as the current workspace.
                IWorkspaceFactory pWorkspaceFactory = (IWorkspaceFactory)new T();
                return pWorkspaceFactory.OpenFromFile(sFilePath, 0);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取工作空间.
        /// </summary>
        /// <param name="sFilePath">文件完整路径(gdb,mdb)</param>
        /// <returns>工作空间接口.</returns>
        public IWorkspace GetWorkspaceByPath(string sFilePath)
        {
            // Picks the factory from the lower-cased extension, as CreateLocalWorkspace does.
            // Other extensions return null.
            string sExt = System.IO.Path.GetExtension(sFilePath).ToLower();
            switch (sExt)
            {
                case ".gdb":
                    return GetWorkspace<FileGDBWorkspaceFactoryClass>(sFilePath);
                case ".mdb":
                    return GetWorkspace<AccessWorkspaceFactoryClass>(sFilePath);
                default:
                    return null;
            }
        }
        /// <summary>
        /// 删除个人或文件地理数据库
        /// </summary>
        /// <param name="pPath">指定路径</param>
        /// <returns>是否删除成功</returns>
        public bool DeleteLocalWorkspace(string pPath)
        {
            try
            {
                IWorkspace ws = null;
                if (_CurrentWorkspace != null)
                    ws = _CurrentWorkspace;
                else
                    ws = GetWorkspaceByPath(pPath);
                // When a current workspace exists it is deleted and pPath is ignored. When no
                // workspace can be found for the path, the method still reports true.
                if (ws == null)
                {
                    return true;
                }
                (ws as IDataset).Delete();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 创建要素集
        /// </summary>
        /// <param name="pFeatureClassName">要素集名称</param>
        /// <param name="pFields">字段集</param>
        /// <param name="pFeatureDataset">所属要素数据集</param>
        /// <param name="pSpatialReference">空间参考</param>
        /// <param name="esriGeoType">要素类型</param>
        /// <returns>要素类</returns>
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, IFeatureDataset pFeatureDataset, ISpatialReference pSpatialReference, esriGeometryType esriGeoType = esriGeometryType.esriGeometryPolygon, IFields pFields = null)
        {
            try
            {
                // Creates the class inside the given feature dataset. It returns null when the
                // name, dataset or spatial reference is missing, and defaults to polygons.
                if (string.IsNullOrEmpty(pFeatureClassName) || pFeatureDataset == null || pSpatialReference == null)
                {
                    return null;
                }
                // With no fields supplied, only the OBJECTID and SHAPE fields from CreateMainField
                // are defined.
                if (pFields == null)
                {
                    pFields = new FieldsClass();
                    CreateMainField(pFields as IFieldsEdit, esriGeoType, pSpatialReference);
                }
                // The class is created as a simple feature class with "Shape" as its geometry
                // field name and no class extension.
                IFeatureClass pfeatClass = pFeatureDataset.CreateFeatureClass(pFeatureClassName, pFields,
                        null, null, esriFeatureType.esriFTSimple, "Shape", "");
                return new FeatureClassAPI(pfeatClass);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 创建要素集
        /// </summary>
        /// <param name="pFeatureClassName">要素集名称</param>
        /// <param name="pSpatialReference">空间参考</param>
        /// <param name="pFields">字段集</param>
        /// <returns>要素类</returns>
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, IFields pFields)
        {
            try
            {
                // Unlike the dataset overload, this one creates the class at the workspace root.
                // Supplied fields are used as given.
                if (string.IsNullOrEmpty(pFeatureClassName) || pSpatialReference == null)
                {
                    return null;
                }
                if (pFields == null)
                {
                    pFields = new FieldsClass();
                    CreateMainField(pFields as IFieldsEdit, esriGeometryType.esriGeometryPolygon, pSpatialReference);
                }

                // A current workspace that is null or not a feature workspace makes the method
                // return null instead of throwing.
                IFeatureWorkspace pWorkspace = CurrentWorkspace as IFeatureWorkspace;
                if (pWorkspace != null)
                {
                    // This overload and the next both pass "SHAPE" as the geometry field name.
                    IFeatureClass pfeatClass = pWorkspace.CreateFeatureClass(pFeatureClassName, pFields,
                            null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                    return new FeatureClassAPI(pfeatClass);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 创建要素集
        /// </summary>
        /// <param name="pFeatureClassName">要素集名称</param>
        /// <param name="pSpatialReference">空间参考</param>
        /// <param name="pGeometryType">要素类型</param>
        /// <returns>要素类</returns>
        public IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, ISpatialReference pSpatialReference, esriGeometryType pGeometryType)
        {
            try
            {
                if (string.IsNullOrEmpty(pFeatureClassName) || pSpatialReference == null)
                {
                    return null;
                }
                // Always builds the default OBJECTID and SHAPE fields for the requested geometry
                // type. No caller-supplied fields are accepted.
                IFields pFields = new FieldsClass();
                CreateMainField(pFields as IFieldsEdit, pGeometryType, pSpatialReference);

                IFeatureWorkspace pWorkspace = CurrentWorkspace as IFeatureWorkspace;
                if (pWorkspace != null)
                {
                    IFeatureClass pfeatClass = pWorkspace.CreateFeatureClass(pFeatureClassName, pFields,
                            null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                    return new FeatureClassAPI(pfeatClass);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 创建表格
        /// </summary>
        /// <param name="pTableName">表名称</param>
        /// <param name="pFields">字段集</param>
        /// <returns>表格</returns>
        public ITableAPI CreateTable(string pTableName, IFields pFields)
        {
            try
            {
                // A blank name returns null. pFields is passed through unchecked to CreateTable at
                // the workspace root.
                if (string.IsNullOrEmpty(pTableName))
                {
                    return null;
                }
                IFeatureWorkspace pWorkspace = CurrentWorkspace as IFeatureWorkspace;
                if (pWorkspace != null)
                {
                    ITable pTable = pWorkspace.CreateTable(pTableName, pFields, null, null, "");
                    return new TableAPI(pTable);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 删除要素类
        /// </summary>
        /// <param name="featureClassName">要素类名称</param>
        /// <returns>是否被删除</returns>
        public bool DeleteFeatureClass(string featureClassName)
        {
            // The method returns false only for a missing workspace or name, or when an exception
            // escapes the enumeration or delete. It returns true even when no dataset matched.
            if (CurrentWorkspace == null || string.IsNullOrEmpty(featureClassName))
            {
                return false;
            }

            try
            {
                IEnumDatasetName pEnumDatasetName_FC;
                IFeatureWorkspace pWorkspace = CurrentWorkspace as IFeatureWorkspace;
                // Walks every dataset name in the workspace and compares each one
                // case-insensitively under the current culture.
                pEnumDatasetName_FC = CurrentWorkspace.get_DatasetNames(esriDatasetType.esriDTAny);
                pEnumDatasetName_FC.Reset();
                IDatasetName pDatasetName_FC = pEnumDatasetName_FC.Next();
                while (pDatasetName_FC != null)
                {
                    // Inside a feature dataset, at most the first matching class is deleted, and
                    // the break ends only the inner loop.
                    if (pDatasetName_FC.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IEnumDatasetName pEnumDatasetName = (pDatasetName_FC as IFeatureDatasetName).FeatureClassNames;
                        IDatasetName pDatasetName = pEnumDatasetName.Next();
                        while (pDatasetName != null)
                        {
                            if (pDatasetName.Name.Equals(featureClassName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                DeleteByName(pWorkspace, pDatasetName);
                                break;
                            }
                            pDatasetName = pEnumDatasetName.Next();
                        }
                    }
                    else
                    {
                        // A top-level dataset of any type whose name matches is deleted, so a
                        // same-named table would also be removed.
                        if (pDatasetName_FC.Name.Equals(featureClassName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            DeleteByName(pWorkspace, pDatasetName_FC);
                        }
                    }
                    pDatasetName_FC = pEnumDatasetName_FC.Next();
                }

                //删除meta表中记录
                try
                {
                    // This cleanup runs after the catalog delete. Single quotes in the name are
                    // doubled so the name stays a valid SQL literal.
                    CurrentWorkspace.ExecuteSQL(string.Format("DELETE FROM GDB_GeomColumns WHERE TableName='{0}'", featureClassName.Replace("'", "''")));
                    // The DROP statements run only when the name is made of letters, digits and
                    // underscores, since the name is concatenated into the SQL unquoted. Both the
                    // spatial index table ("<name>SHAPE_Index") and the table itself are dropped.
                    if (featureClassName.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                    {
                        CurrentWorkspace.ExecuteSQL(@"Drop Table " + featureClassName + "SHAPE_Index");
                        CurrentWorkspace.ExecuteSQL(@"Drop Table " + featureClassName);
                    }
                }
                catch (Exception ex1)
                {
                }
                // Errors from the SQL cleanup are swallowed, so the result depends only on the
                // catalog delete above.
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 判断要素类是否存在
        /// </summary>
        /// <param name="featureClassName">要素类名称</param>
        /// <returns>是否存在</returns>
        public bool ExistFeatureClass(string featureClassName)
        {
            // Uses the same traversal and culture-aware, case-insensitive comparison as
            // DeleteFeatureClass, but stops at the first match.
            if (CurrentWorkspace == null || string.IsNullOrEmpty(featureClassName))
            {
                return false;
            }

            IEnumDatasetName pEnumDatasetName_FC = null;
            IFeatureWorkspace pWorkspace = null;
            IDatasetName pDatasetName_FC = null;
            try
            {
                pWorkspace = CurrentWorkspace as IFeatureWorkspace;
                pEnumDatasetName_FC = CurrentWorkspace.get_DatasetNames(esriDatasetType.esriDTAny);
                // A workspace that returns no name enumeration is treated as holding no feature
                // class.
                if (pEnumDatasetName_FC == null)
                { return false; }
                pEnumDatasetName_FC.Reset();
                while ((pDatasetName_FC = pEnumDatasetName_FC.Next()) != null)
                {
                    if (pDatasetName_FC.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IEnumDatasetName pEnumDatasetName = (pDatasetName_FC as IFeatureDatasetName).FeatureClassNames;
                        // Feature datasets without a class name list are skipped, and the scan
                        // moves on to the next top-level name.
                        if (pEnumDatasetName == null) continue;
                        pEnumDatasetName.Reset();
                        IDatasetName pDatasetName = null;
                        while ((pDatasetName = pEnumDatasetName.Next()) != null)
                        {
                            if (featureClassName.Equals(pDatasetName.Name, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // At the top level the match ignores case too.
                        if (pDatasetName_FC.Name.Equals(featureClassName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception during the scan is reported as "not found" instead of being
                // propagated.
                return false;
            }
        }

        /// <summary>
        /// Deletes through IFeatureWorkspaceManage, which the feature workspace is cast to. The
        /// dataset name carries enough identity to remove a class nested in a feature dataset.
        /// </summary>
        void DeleteByName(IFeatureWorkspace pFeaWorkspace, IDatasetName pDatasetName)
        {
            IFeatureWorkspaceManage pWorkspaceManage = pFeaWorkspace as IFeatureWorkspaceManage;
            pWorkspaceManage.DeleteByName(pDatasetName);
        }

        /// <summary>
        /// 打开要素类
        /// </summary>
        /// <param name="sFeatureClassName"> 要素类名.</param>
        /// <param name="iTheWorkspace">工作空间.</param>
        /// <returns>要素类接口.</returns>
        public IFeatureClassAPI ToOpenFeatureClass(string sFeatureClassName, IWorkspace iTheWorkspace)
        {
            try
            {
                // Opens the class from the workspace passed in, not the current one. A null
                // workspace throws the same exception as OpenFeatureClass.
                if (iTheWorkspace != null)
                {
                    return new FeatureClassAPI((iTheWorkspace as IFeatureWorkspace).OpenFeatureClass(sFeatureClassName));
                }
                throw new Exception("打开要素类前，必须先打开对应的工作空间！");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Appends exactly two fields to the given collection: an OID field named OBJECTID, then a
        /// geometry field named SHAPE.
        /// </summary>
        public static void CreateMainField(IFieldsEdit pFieldsEdit, esriGeometryType pGeometryType, ISpatialReference pSpatialReference)
        {
            IField pfield = new FieldClass();
            IFieldEdit pfieldEdit = pfield as IFieldEdit;
            pfieldEdit.Name_2 = "OBJECTID";
            pfieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
            pFieldsEdit.AddField(pfield);
            pfield = new FieldClass();
            pfieldEdit = pfield as IFieldEdit;
            pfieldEdit.Name_2 = "SHAPE";
            pfieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            // The geometry definition carries the geometry type and spatial reference, and
            // creating a class needs both. That is why the CreateFeatureClass overloads return
            // null when no spatial reference is given.
            IGeometryDef pgeometryDef1 = new GeometryDefClass();
            IGeometryDefEdit pgeometryDefEdit = pgeometryDef1 as IGeometryDefEdit;
            pgeometryDefEdit.GeometryType_2 = pGeometryType;
            pgeometryDefEdit.SpatialReference_2 = pSpatialReference;
            pfieldEdit.GeometryDef_2 = pgeometryDef1;
            pFieldsEdit.AddField(pfield);
        }

    }

}
