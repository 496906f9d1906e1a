using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Collections.Generic;
using System.Data;
using ESRI.ArcGIS.Carto;

namespace Elrozo.RuleCheck.AEHelper
{
    /// <summary>
    /// 要素工作空间类型枚举
    /// </summary>
    public enum WorkspaceTypeEnum
    {
        /// <summary>
        /// Default is not handled by GetWorkspaceFactory, which returns null for it.
        /// </summary>
        Default = 0, //不进行处理
        SDEConn = 1, // SDE连接 
        SDEFile = 2, // SDE配置文件
        ShapeFile = 3, //文件型ShapeFile
        CADFile = 4, //CAD证
        MDBFile = 5, //文件型MDB
        GDBFile = 6,   //文件型GDB
        /// <summary>
        /// RasterConn, RasterFile and SQLite are listed here, but only SQLite maps to a factory in
        /// GetWorkspaceFactory.
        /// </summary>
        RasterConn = 7, // 影像数据栅格目录连接
        RasterFile = 8, // 影像数据GDB栅格目录
        SQLite = 9   //影像SQLite模型 
    }

    /// <summary>
    /// Only Access and FGDB change how CreateFeatureClass filters and renames fields; the other
    /// formats use the common path.
    /// </summary>
    public enum enumDataOutputFormat
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches no named format.
        /// </summary>
        ShapeFile = 1,
        FGDB = 2,
        Access = 3,
        Coverage = 4,
        Geotiff = 5,
        Image = 6,
        Jpg = 7,
        Bill = 8,
        Grid = 9
    }

    /// <summary>
    /// 要素类接口
    /// </summary>
    public interface IFeatureClassAPI
    {
        /// <summary>
        /// 要素类
        /// </summary>
        IFeatureClass FeatureClass { get; }

        /// <summary>
        /// 关闭当前要素类
        /// </summary>
        /// <returns></returns>
        bool CloseFeatureClass();

        /// <summary>
        /// 要素类查询
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <returns></returns>
        List<IFeature> QueryFeatures(IQueryFilter pQueryFilter);

        /// <summary>
        /// 要素类空间查询
        /// </summary>
        /// <param name="pFilter"></param>
        /// <returns></returns>
        List<IFeature> SpatialFilterQueryFeatures(ISpatialFilter pFilter, bool IsCut = false);

        /// <summary>
        /// 要素类查询,查询结果为DataTable,指定最大查询数
        /// </summary>
        /// <param name="pQueryFilter"></param>
        /// <param name="pQueryCount"></param>
        /// <param name="pResult"></param>
        /// <returns></returns>
        int QueryFeaturesToDataTable(IQueryFilter pQueryFilter, int pQueryCount, out DataTable pResult);

        /// <summary>
        /// 获取单个要素
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        IFeature GetFeature(int OID);

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        bool AddFeature(IFeature pFeature);

        /// <summary>
        /// 添加要素并返回
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        IFeature AddFeatureAndReturn(IFeature pFeature);

        /// <summary>
        /// 添加要素
        /// </summary>
        /// <param name="pDicData"></param>
        /// <returns></returns>
        bool AddFeature(List<K_Field> pDicData);

        /// <summary>
        /// 获取该图层全部字段
        /// </summary>
        /// <returns></returns>
        List<K_Field> GetFields();

        /// <summary>
        /// 更新要素
        /// </summary>
        /// <param name="pFeature"></param>
        /// <returns></returns>
        bool UpdateFeature(IFeature pFeature);

        /// <summary>
        /// 删除要素
        /// </summary>
        /// <param name="OID"></param>
        /// <returns></returns>
        bool DelFeatures(int OID);


        /// <summary>
        /// 要素类添加字段
        /// </summary>
        /// <param name="pField"></param>
        /// <returns></returns>
        bool AddField(IField pField);

        /// <summary>
        /// 要素类添加字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <param name="pFieldType"></param>
        /// <param name="pAliasName"></param>
        /// <returns></returns>
        bool AddField(string pFieldName, esriFieldType pFieldType, string pAliasName);

        /// <summary>
        /// 删除字段
        /// </summary>
        /// <param name="pFieldName"></param>
        /// <returns></returns>
        bool DeleteField(string pFieldName);

        /// <summary>
        /// 重命名要素类
        /// </summary>
        /// <param name="newName"></param>
        bool RenameFeatureClass(string newName);

        /// <summary>
        /// 将GS添加到FC里面
        /// </summary>
        /// <param name="pFc"></param>
        /// <param name="pFilter"></param>
        /// <param name="pIsCut"></param>
        /// <returns></returns>
        bool FcToFc(IFeatureClass pFc, IQueryFilter pFilter, bool pIsCut);
    }

    /// <summary>
    /// 属性表接口
    /// </summary>
    public interface ITableAPI
    {
        /// <summary>
        /// 属性表对象
        /// </summary>
        ITable ITable { get; }

        /// <summary>
        /// 关闭属性表
        /// </summary>
        void CloseTable();

        /// <summary>
        /// 批量添加属性信息
        /// </summary>
        /// <param name="pTable"></param>
        object AddRows(DataTable pTable);

        /// <summary>
        /// 添加属性信息
        /// </summary>
        /// <param name="pKV"></param>
        object AddRow(Dictionary<string, object> pKV);

        /// <summary>
        ///  删除属性行
        /// </summary>
        /// <param name="OID"></param>
        bool DelRow(int OID);
    }

    /// <summary>
    /// 数据空间库工作空间接口
    /// </summary>
    public interface IWorkspaceAPI
    {

        /// <summary>
        /// 当前工作空间
        /// </summary>
        IWorkspace CurrentWorkspace { get; }


        /// <summary>
        /// 根据要素类获得要素类操作接口
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <returns></returns>
        IFeatureClassAPI OpenFeatureClass(string pFeatureClassName);

        /// <summary>
        /// 根据要素类名返回要素类操作接口
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <returns></returns>
        IFeatureClassAPI OpenFeatureClass2(string pFeatureClassName);

        /// <summary>
        /// 根据属性图层获得属性表操作接口
        /// </summary>
        /// <param name="pTableName"></param>
        /// <returns></returns>
        ITableAPI OpenTable(string pTableName);

        /// <summary>
        /// 用于关闭Access工作空间
        /// </summary>
        /// <returns></returns>
        bool CloseWorkspace(bool compactAccess = true);

        /// <summary>
        /// 创建本地库工作空间
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        IWorkspace CreateLocalWorkspace(string pPath);

        /// <summary>
        /// 获取工作空间
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        IWorkspace GetWorkspace<T>(string sFilePath) where T : IWorkspaceFactory, new();

        /// <summary>
        /// 删除本地库
        /// </summary>
        /// <param name="pPath"></param>
        /// <returns></returns>
        bool DeleteLocalWorkspace(string pPath);

        /// <summary>
        /// 创建要素类
        /// </summary>
        /// <param name="pFeatureClassName">要素类名称</param>
        /// <param name="pFeatureDataset">要素数据集</param>
        /// <param name="pSpatialReference">要素集空间参考</param>
        /// <param name="esriGeoType">要素类几何类型</param>
        /// <param name="pFields">要素类字段</param>
        /// <returns></returns>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName, IFeatureDataset pFeatureDataset, ISpatialReference pSpatialReference, esriGeometryType esriGeoType = esriGeometryType.esriGeometryPolygon,
            IFields pFields = null);

        /// <summary>
        /// 创建要素类 创建在默认根目录下
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <param name="pSpatialReference"></param>
        /// <param name="pFields"></param>
        /// <returns></returns>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName,
                                            ISpatialReference pSpatialReference, IFields pFields);

        /// <summary>
        /// 创建要素类 创建在默认根目录下
        /// </summary>
        /// <param name="pFeatureClassName"></param>
        /// <param name="pSpatialReference"></param>
        /// <param name="pGeometryType"></param>
        /// <returns></returns>
        IFeatureClassAPI CreateFeatureClass(string pFeatureClassName,
                                            ISpatialReference pSpatialReference, esriGeometryType pGeometryType);

        /// <summary>
        /// 创建属性表
        /// </summary>
        /// <param name="pTableName"></param>
        /// <param name="pFields"></param>
        /// <returns></returns>
        ITableAPI CreateTable(string pTableName, IFields pFields);

        /// <summary>
        /// 获取所有要素类名称及对象集合 key:名称,Value:全名
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        Dictionary<string, string> GetFeatureClassName(esriDatasetType pDatasetType);

        /// <summary>
        /// 获取所有FeatureDataset及FeatureClass 中的要素集合
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        Dictionary<string, string> GetDataSetAndFeatureClassName(esriDatasetType pDatasetType);

        /// <summary>
        /// 获取所有属性表的名称及对象集合
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        Dictionary<string, string> GetPropertyTable(esriDatasetType pDatasetType);

        /// <summary>
        /// 获取全部要素类集合
        /// </summary>
        /// <param name="pDatasetType"></param>
        /// <returns></returns>
        List<IFeatureClass> GetAllFeatureClass(esriDatasetType pDatasetType);

        /// <summary>
        /// 根据要素类名称删除要素类
        /// </summary>
        /// <param name="featureClassName">要素类名称</param>
        /// <returns>是否成功</returns>
        bool DeleteFeatureClass(string featureClassName);

        /// <summary>
        /// 检查要素类是否存在
        /// </summary>
        /// <param name="featureClassName">要素类名称</param>
        /// <returns></returns>
        bool ExistFeatureClass(string featureClassName);
    }
}
