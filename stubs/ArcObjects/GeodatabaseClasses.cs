// Stand-in for ArcObjects' small geodatabase coclasses: fields, geometry definitions, query and spatial filters,
// class descriptions, field checker and topology rules. Plain value holders.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class FieldClass : IFieldEdit2
    {
        private string aliasName;
        public string Name { get; private set; }
        public string AliasName => string.IsNullOrEmpty(aliasName) ? Name : aliasName;
        public esriFieldType Type { get; private set; } = esriFieldType.esriFieldTypeString;
        public int Length { get; private set; }
        public bool Editable { get; private set; } = true;
        public bool IsNullable { get; private set; } = true;
        public bool Required { get; private set; }
        public object DefaultValue { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public IGeometryDef GeometryDef { get; private set; }
        public string Name_2 { set => Name = value; }
        public string AliasName_2 { set => aliasName = value; }
        public esriFieldType Type_2
        {
            set
            {
                Type = value;
                if (value == esriFieldType.esriFieldTypeOID || value == esriFieldType.esriFieldTypeGeometry) { Editable = value == esriFieldType.esriFieldTypeGeometry; Required = true; IsNullable = false; }
            }
        }
        public int Length_2 { set => Length = value; }
        public bool Editable_2 { set => Editable = value; }
        public bool IsNullable_2 { set => IsNullable = value; }
        public bool Required_2 { set => Required = value; }
        public object DefaultValue_2 { set => DefaultValue = value; }
        public int Precision_2 { set => Precision = value; }
        public int Scale_2 { set => Scale = value; }
        public IGeometryDef GeometryDef_2 { set => GeometryDef = value; }
    }

    public class FieldsClass : IFieldsEdit
    {
        private readonly List<IField> fields = new List<IField>();
        public int FieldCount => fields.Count;
        public IField get_Field(int index) => fields[index];
        public int FindField(string name) => fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public int FindFieldByAliasName(string name) => fields.FindIndex(f => string.Equals(f.AliasName, name, StringComparison.OrdinalIgnoreCase));
        public void AddField(IField field) { fields.Add(field); }
        public int FieldCount_2 { set { while (fields.Count < value) fields.Add(null); } }
        public void set_Field(int index, IField field) { fields[index] = field; }
    }

    public class GeometryDefClass : IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; private set; }
        public ISpatialReference SpatialReference { get; private set; }
        public bool HasZ { get; private set; }
        public bool HasM { get; private set; }
        public esriGeometryType GeometryType_2 { set => GeometryType = value; }
        public ISpatialReference SpatialReference_2 { set => SpatialReference = value; }
        public bool HasZ_2 { set => HasZ = value; }
        public bool HasM_2 { set => HasM = value; }
    }

    public class QueryFilter : IQueryFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "*";
    }

    public class QueryFilterClass : QueryFilter { }

    public class SpatialFilterClass : QueryFilter, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public string GeometryField { get; set; }
    }

    public class SpatialFilter : SpatialFilterClass { }

    public class ObjectClassDescriptionClass : IObjectClassDescription
    {
        public virtual IFields RequiredFields
        {
            get
            {
                var fields = new FieldsClass();
                fields.AddField(new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
                return fields;
            }
        }
        public UID InstanceCLSID => new UID();
        public UID ClassExtensionCLSID => null;
    }

    public class FeatureClassDescriptionClass : ObjectClassDescriptionClass, IFeatureClassDescription
    {
        public string ShapeFieldName => "Shape";
        public override IFields RequiredFields
        {
            get
            {
                var fields = (FieldsClass)base.RequiredFields;
                var def = new GeometryDefClass { GeometryType_2 = esriGeometryType.esriGeometryPolygon };
                fields.AddField(new FieldClass { Name_2 = ShapeFieldName, Type_2 = esriFieldType.esriFieldTypeGeometry, GeometryDef_2 = def });
                return fields;
            }
        }
    }

    /// <summary>Field checker: the stand-in's workspaces take any field name, so the fields come back as they are.</summary>
    public class FieldCheckerClass : IFieldChecker
    {
        public IWorkspace ValidateWorkspace { get; set; }
        public void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields)
        {
            // fixedFields is the same object that was passed in, and error is always null. Any
            // later edit to fixedFields therefore also edits the caller's input. ArcObjects
            // instead returns a separate field collection with invalid names replaced, and lists
            // those fixes through error.
            error = null;
            fixedFields = fields;
        }
    }

    public class TopologyRuleClass : ITopologyRule
    {
        public esriTopologyRuleType TopologyRuleType { get; set; }
        public string Name { get; set; }
        public int OriginClassID { get; set; }
        public bool AllOriginSubtypes { get; set; }
        public int OriginSubtype { get; set; }
        public int DestinationClassID { get; set; }
        public bool AllDestinationSubtypes { get; set; }
        public int DestinationSubtype { get; set; }
    }

    public class TopologyRule : TopologyRuleClass { }
}
