// Stand-in for ArcObjects' ESRI.ArcGIS.Geodatabase interfaces and enums: the members this project calls, with
// indexed properties as get_X/set_X methods and COM "_2" setters as write-only properties.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// The members here are numbered 0, 1, 2 and so on in declaration order. ArcObjects numbers
    /// esriDatasetType differently (esriDTAny is 1 there), so integers cast to or from this enum,
    /// or stored elsewhere, do not match the real values.
    /// </summary>
    public enum esriDatasetType { esriDTAny, esriDTFeatureDataset, esriDTFeatureClass, esriDTTable, esriDTTopology, esriDTContainer }
    public enum esriFeatureType { esriFTSimple, esriFTAnnotation }
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger, esriFieldTypeInteger, esriFieldTypeSingle, esriFieldTypeDouble, esriFieldTypeString,
        esriFieldTypeDate, esriFieldTypeOID, esriFieldTypeGeometry, esriFieldTypeBlob, esriFieldTypeRaster,
        esriFieldTypeGUID, esriFieldTypeGlobalID, esriFieldTypeXML
    }
    public enum esriSchemaLock { esriSharedSchemaLock, esriExclusiveSchemaLock }
    /// <summary>
    /// esriSpatialRelIndexIntersects is left out, so from Touches on each value here is one lower
    /// than in ArcObjects: Touches is 3 here and 4 there.
    /// </summary>
    public enum esriSpatialRelEnum { esriSpatialRelUndefined, esriSpatialRelIntersects, esriSpatialRelEnvelopeIntersects, esriSpatialRelTouches, esriSpatialRelOverlaps, esriSpatialRelCrosses, esriSpatialRelWithin, esriSpatialRelContains }
    public enum esriWorkspacePropertyGroupType { esriWorkspacePropertyGroup, esriWorkspaceTablePropertyGroup }
    public enum esriMultiuserEditSessionMode { esriMESMVersioned, esriMESMNonVersioned }
    public enum esriTopologyRuleType { esriTRTAny, esriTRTAreaNoOverlap, esriTRTAreaNoGaps, esriTRTLineNoOverlap, esriTRTLineNoIntersection }

    public interface IWorkspaceName : IName { string PathName { get; } }

    public interface IWorkspaceFactory
    {
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IPropertySet ReadConnectionPropertiesFromFile(string fileName);
    }

    /// <summary>
    /// Adds no members in this stub. In ArcObjects this interface adds members such as
    /// OpenFromString and ContainsWorkspace.
    /// </summary>
    public interface IWorkspaceFactory2 : IWorkspaceFactory { }

    public interface IWorkspace
    {
        string PathName { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        void ExecuteSQL(string sql);
        IWorkspaceFactory WorkspaceFactory { get; }
    }

    public interface IWorkspace2 : IWorkspace { bool get_NameExists(esriDatasetType type, string name); }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
        IFeatureDataset OpenFeatureDataset(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword);
        IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference);
    }

    public interface IFeatureWorkspaceManage { void DeleteByName(IDatasetName name); }

    public interface IWorkspaceEdit
    {
        bool IsBeingEdited();
        void StartEditing(bool withUndoRedo);
        void StartEditOperation();
        void StopEditOperation();
        void AbortEditOperation();
        void StopEditing(bool saveEdits);
    }

    public interface IMultiuserWorkspaceEdit
    {
        bool SupportsMultiuserEditSessionMode(esriMultiuserEditSessionMode mode);
        void StartMultiuserEditing(esriMultiuserEditSessionMode mode);
    }

    public interface IVersionedObject { bool IsRegisteredAsVersioned { get; } }

    public interface IWorkspaceProperty { bool IsSupported { get; } object PropertyValue { get; } }

    public interface IWorkspaceProperties { IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType group, int propertyType); }

    public interface IDatabaseCompact { void Compact(); bool CanCompact(); }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; set; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        IEnumDataset Subsets { get; }
        IName FullName { get; }
        bool CanDelete();
        void Delete();
        bool CanRename();
        void Rename(string name);
    }

    public interface IEnumDataset { void Reset(); IDataset Next(); }

    public interface IDatasetName
    {
        string Name { get; set; }
        esriDatasetType Type { get; }
        IWorkspaceName WorkspaceName { get; }
    }

    public interface IEnumDatasetName { void Reset(); IDatasetName Next(); }

    public interface IFeatureDatasetName : IDatasetName { IEnumDatasetName FeatureClassNames { get; } }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IGeoDatasetSchemaEdit { bool CanAlterSpatialReference { get; } void AlterSpatialReference(ISpatialReference spatialReference); }

    public interface IFeatureDataset : IDataset
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        bool Editable { get; }
        bool IsNullable { get; }
        bool Required { get; }
        object DefaultValue { get; }
        int Precision { get; }
        int Scale { get; }
        IGeometryDef GeometryDef { get; }
    }

    public interface IFieldEdit : IField
    {
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        bool Editable_2 { set; }
        bool IsNullable_2 { set; }
        bool Required_2 { set; }
        object DefaultValue_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public interface IFieldEdit2 : IFieldEdit { }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
        int FindFieldByAliasName(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
        int FieldCount_2 { set; }
        void set_Field(int index, IField field);
    }

    public interface IEnumFieldError { void Reset(); IFieldError Next(); }

    public interface IFieldError { int FieldIndex { get; } }

    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
    }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }

    public interface IFeatureClassDescription : IObjectClassDescription { string ShapeFieldName { get; } }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
        string GeometryField { get; set; }
    }

    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
    }

    public interface IRow : IRowBuffer
    {
        int OID { get; }
        bool HasOID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }

    public interface IObject : IRow { IObjectClass Class { get; } }

    public interface IFeatureBuffer : IRowBuffer { IGeometry Shape { get; set; } }

    public interface IFeature : IObject, IFeatureBuffer
    {
        IGeometry ShapeCopy { get; }
        IEnvelope Extent { get; }
        new IFields Fields { get; }
        new object get_Value(int index);
        new void set_Value(int index, object value);
    }

    public interface IFeatureEdit { void SplitAttributes(IFeature feature); }

    public interface ICursor
    {
        IRow NextRow();
        object InsertRow(IRowBuffer buffer);
        void UpdateRow(IRow row);
        void DeleteRow();
        void Flush();
        IFields Fields { get; }
        int FindField(string name);
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void UpdateFeature(IFeature feature);
        void DeleteFeature();
        void Flush();
        IFields Fields { get; }
        int FindField(string name);
    }

    public interface IClass
    {
        IFields Fields { get; }
        int FindField(string name);
        void AddField(IField field);
        void DeleteField(IField field);
        string OIDFieldName { get; }
        bool HasOID { get; }
    }

    public interface IObjectClass : IClass
    {
        int ObjectClassID { get; }
        string AliasName { get; }
    }

    public interface ITable : IClass
    {
        IRow CreateRow();
        IRowBuffer CreateRowBuffer();
        IRow GetRow(int oid);
        ICursor Insert(bool useBuffering);
        ICursor Search(IQueryFilter filter, bool recycling);
        ICursor Update(IQueryFilter filter, bool recycling);
        int RowCount(IQueryFilter filter);
        void DeleteSearchedRows(IQueryFilter filter);
    }

    public interface IFeatureClass : IObjectClass
    {
        string ShapeFieldName { get; }
        esriGeometryType ShapeType { get; }
        esriFeatureType FeatureType { get; }
        int FeatureClassID { get; }
        IFeatureDataset FeatureDataset { get; }
        IFeature CreateFeature();
        IFeatureBuffer CreateFeatureBuffer();
        IFeature GetFeature(int oid);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        IFeatureCursor Update(IQueryFilter filter, bool recycling);
        IFeatureCursor Insert(bool useBuffering);
        int FeatureCount(IQueryFilter filter);
    }

    public interface ISchemaLock { void ChangeSchemaLock(esriSchemaLock schemaLock); }

    /// <summary>
    /// Has no members in this stub. In ArcObjects, IRule carries the rule's ID, type and help
    /// string.
    /// </summary>
    public interface IRule { }

    public interface IEnumRule { void Reset(); IRule Next(); }

    public interface ITopologyRule : IRule
    {
        esriTopologyRuleType TopologyRuleType { get; set; }
        string Name { get; set; }
        int OriginClassID { get; set; }
        bool AllOriginSubtypes { get; set; }
        int OriginSubtype { get; set; }
        int DestinationClassID { get; set; }
        bool AllDestinationSubtypes { get; set; }
        int DestinationSubtype { get; set; }
    }

    public interface ITopologyRuleContainer
    {
        bool get_CanAddRule(IRule rule);
        void AddRule(IRule rule);
        IEnumRule Rules { get; }
    }

    public interface ITopology
    {
        void AddClass(IClass classToAdd, double weight, int xyRank, int zRank, bool eventNotificationOnValidate);
        IPolygon get_DirtyArea(IPolygon location);
        IEnvelope ValidateTopology(IEnvelope areaToValidate);
        IFeatureDataset FeatureDataset { get; }
    }

    public interface ITopologyContainer
    {
        ITopology get_TopologyByName(string name);
        double DefaultClusterTolerance { get; }
    }

    public interface ITopologyContainer2 : ITopologyContainer
    {
        ITopology CreateTopology(string name, double clusterTolerance, int maxGeneratedErrorCount, string configurationKeyword);
    }

    public interface ITopologyErrorFeature
    {
        int OriginOID { get; }
        int DestinationOID { get; }
        esriTopologyRuleType TopologyRuleType { get; }
    }

    public interface IEnumTopologyErrorFeature { ITopologyErrorFeature Next(); }

    public interface IErrorFeatureContainer
    {
        IEnumTopologyErrorFeature get_ErrorFeatures(ISpatialReference spatialReference, ITopologyRule rule, IEnvelope extent, bool errors, bool exceptions);
    }
}
