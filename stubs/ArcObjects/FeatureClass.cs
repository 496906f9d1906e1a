// Stand-in for ArcObjects tables, feature classes, rows, features, row/feature buffers and cursors, stored in the
// SQLite workspace (Workspace.cs). Where clauses run in SQLite; a spatial filter then keeps the features whose shape
// (WKB, through NetTopologySuite) stands in the asked relation to the filter geometry (intersects when none is set).
// get_Value gives DBNull for NULL; IFeature.Shape is the live geometry, ShapeCopy a clone; buffers are unstored features.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries.Prepared;
using NetTopologySuite.IO;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>A table of the workspace; the base of feature classes.</summary>
    internal class GdbTable : ITable, IObjectClass, IDataset, ISchemaLock
    {
        internal readonly SqliteWorkspace Ws;
        internal List<FieldClass> Defs;
        private FieldsClass fields;
        protected GdbItem item;

        public GdbTable(SqliteWorkspace workspace, GdbItem item, List<FieldClass> defs)
        {
            Ws = workspace;
            this.item = item;
            Defs = defs;
        }

        internal int OidIndex => Defs.FindIndex(d => d.Type == esriFieldType.esriFieldTypeOID);
        internal int ShapeIndex => Defs.FindIndex(d => d.Type == esriFieldType.esriFieldTypeGeometry);
        internal string Columns => string.Join(", ", Defs.Select(d => Gdb.Q(d.Name)));

        internal virtual GdbRow NewRow() => new GdbRow(this);

        #region IClass, IObjectClass
        /// <summary>Copies of the field definitions (callers may edit what they get without changing the class).</summary>
        public IFields Fields
        {
            get
            {
                if (fields != null) return fields;
                fields = new FieldsClass();
                foreach (var d in Defs) fields.AddField(Gdb.Copy(d));
                return fields;
            }
        }

        public int FindField(string name) => Fields.FindField(name);
        public string OIDFieldName => item.OIDField;
        public bool HasOID => true;
        public int ObjectClassID => item.Id;
        public string AliasName => string.IsNullOrEmpty(item.AliasName) ? item.Name : item.AliasName;

        public void AddField(IField field)
        {
            if (field == null || string.IsNullOrWhiteSpace(field.Name) || FindField(field.Name) >= 0)
                throw Gdb.Error("Cannot add the field '" + field?.Name + "' to '" + Name + "'.");
            if (field.Type == esriFieldType.esriFieldTypeOID || field.Type == esriFieldType.esriFieldTypeGeometry)
                throw Gdb.Error("The class '" + Name + "' already has its " + field.Type + " field.");
            Ws.Exec("ALTER TABLE " + Gdb.Q(Name) + " ADD COLUMN " + Gdb.Q(field.Name) + " " + Gdb.SqlType(field.Type));
            var defs = new List<FieldClass>(Defs) { Gdb.Copy(field) };
            SetDefs(defs);
        }

        public void DeleteField(IField field)
        {
            int i = field == null ? -1 : Defs.FindIndex(d => d.Name.Equals(field.Name, StringComparison.OrdinalIgnoreCase));
            if (i < 0 || Defs[i].Type == esriFieldType.esriFieldTypeOID || Defs[i].Type == esriFieldType.esriFieldTypeGeometry || !Defs[i].Editable)
                throw Gdb.Error("Cannot delete the field '" + field?.Name + "' of '" + Name + "'.");
            Ws.Exec("ALTER TABLE " + Gdb.Q(Name) + " DROP COLUMN " + Gdb.Q(Defs[i].Name));
            var defs = new List<FieldClass>(Defs);
            defs.RemoveAt(i);
            SetDefs(defs);
        }

        private void SetDefs(List<FieldClass> defs)
        {
            Ws.WriteFieldDefs(Name, defs);
            Defs = defs;
            fields = null;
            Ws.Changed(this);
        }
        #endregion

        #region Reading
        /// <summary>Rows matching the filter: the where clause runs in SQLite, a spatial filter is tested with NetTopologySuite.</summary>
        internal List<GdbRow> Select(IQueryFilter filter)
        {
            string where = filter?.WhereClause;
            // Every column is read whatever the filter's SubFields say, while ArcObjects fetches
            // only the listed subfields.
            string sql = "SELECT " + Columns + " FROM " + Gdb.Q(Name) + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE (" + where + ")") + " ORDER BY " + Gdb.Q(OIDFieldName);
            var rows = Ws.Query(sql).Select(Load).ToList();
            var test = SpatialTest(filter as ISpatialFilter);
            return test == null ? rows : rows.Where(r => test(((GdbFeature)r).NtsShape)).ToList();
        }

        internal GdbRow Load(object[] values)
        {
            var row = NewRow();
            row.Load(values);
            return row;
        }

        protected virtual Func<NtsGeometry, bool> SpatialTest(ISpatialFilter filter) => null;

        public IRow GetRow(int oid) => Fetch(oid);

        internal GdbRow Fetch(int oid)
        {
            var rows = Ws.Query("SELECT " + Columns + " FROM " + Gdb.Q(Name) + " WHERE " + Gdb.Q(OIDFieldName) + "=@p0", oid);
            if (rows.Count == 0) throw Gdb.Error("No row with " + OIDFieldName + " " + oid + " in '" + Name + "'.");
            return Load(rows[0]);
        }

        public int RowCount(IQueryFilter filter)
        {
            if (filter is ISpatialFilter sf && sf.Geometry != null) return Select(filter).Count;
            string where = filter?.WhereClause;
            return Convert.ToInt32(Ws.Query("SELECT COUNT(*) FROM " + Gdb.Q(Name) + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE (" + where + ")"))[0][0]);
        }

        /// <summary>
        /// The recycling argument is ignored: NextRow always gives a separate row object. In
        /// ArcObjects, recycling true reuses one row object, so a row kept across NextRow calls
        /// there changes under the caller.
        /// </summary>
        public ICursor Search(IQueryFilter filter, bool recycling) => new GdbCursor(this, Select(filter));
        public ICursor Update(IQueryFilter filter, bool recycling) => new GdbCursor(this, Select(filter));
        public ICursor Insert(bool useBuffering) => new GdbCursor(this, useBuffering);
        #endregion

        #region Writing
        public IRow CreateRow()
        {
            var row = NewRow();
            row.Store();
            return row;
        }

        public IRowBuffer CreateRowBuffer() => NewRow();

        public void DeleteSearchedRows(IQueryFilter filter)
        {
            if (filter is ISpatialFilter sf && sf.Geometry != null)
                foreach (var r in Select(filter)) Ws.Exec("DELETE FROM " + Gdb.Q(Name) + " WHERE " + Gdb.Q(OIDFieldName) + "=@p0", r.OID);
            else
                Ws.Exec("DELETE FROM " + Gdb.Q(Name) + (string.IsNullOrWhiteSpace(filter?.WhereClause) ? "" : " WHERE (" + filter.WhereClause + ")"));
            Ws.Changed(this);
        }

        private static readonly WKBWriter Wkb = new WKBWriter();

        /// <summary>
        /// Inserts (oid &lt; 0, or <paramref name="insert"/> with a given OID) or updates a row from the values
        /// <paramref name="value"/> gives by field index; returns the OID.
        /// </summary>
        internal int Write(SQLiteConnection c, int oid, Func<int, object> value, bool insert = false)
        {
            insert |= oid < 0;
            var names = new List<string>();
            var args = new List<object>();
            NtsGeometry shape = null;
            int shapeIndex = ShapeIndex;
            if (shapeIndex >= 0)
            {
                var g = value(shapeIndex);
                var geometry = g as IGeometry;
                if (g != null && !(g is DBNull) && geometry == null) throw Gdb.Error("The value of " + Defs[shapeIndex].Name + " must be a geometry.");
                shape = geometry == null || geometry.IsEmpty ? null : NtsBridge.ToNts(geometry);
                names.Add(Defs[shapeIndex].Name);
                args.Add(shape == null || shape.IsEmpty ? (object)DBNull.Value : Wkb.Write(shape));
            }
            for (int i = 0; i < Defs.Count; i++)
            {
                var d = Defs[i];
                if (i == shapeIndex || d.Type == esriFieldType.esriFieldTypeOID) continue;
                names.Add(d.Name);
                if (d.Editable) args.Add(Gdb.ToDb(d.Type, value(i)));
                else if (shape == null) args.Add(DBNull.Value);
                else args.Add(d.Name.EndsWith("Area", StringComparison.OrdinalIgnoreCase) ? shape.Area : shape.Length);
            }
            if (insert && oid >= 0) { names.Add(OIDFieldName); args.Add(oid); }
            string sql = insert
                ? "INSERT INTO " + Gdb.Q(Name) + " (" + string.Join(", ", names.Select(Gdb.Q)) + ") VALUES (" + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")"
                : "UPDATE " + Gdb.Q(Name) + " SET " + string.Join(", ", names.Select((n, i) => Gdb.Q(n) + "=@p" + i)) + " WHERE " + Gdb.Q(OIDFieldName) + "=@p" + names.Count;
            if (!insert) args.Add(oid);
            try
            {
                using (var cmd = SqliteWorkspace.Command(c, sql, args)) cmd.ExecuteNonQuery();
            }
            catch (SQLiteException ex) { throw Gdb.Error(ex.Message); }
            return insert ? (int)c.LastInsertRowId : oid;
        }
        #endregion

        #region IDataset, ISchemaLock
        public string Name => item.Name;
        /// <summary>
        /// Setting BrowseName does nothing in this stub; ArcObjects keeps the name that is set.
        /// </summary>
        public string BrowseName { get => Name; set { } }
        public esriDatasetType Type => item.Type;
        public IWorkspace Workspace => Ws;
        public IEnumDataset Subsets => null;
        public IName FullName => new DatasetName(Ws, item);
        public bool CanDelete() => true;
        public void Delete() => Ws.DeleteItem(Name);
        public bool CanRename() => true;

        public void Rename(string name)
        {
            Ws.RenameItem(Name, name);
            item = Ws.Item(name);
            Ws.Changed(this);
        }

        /// <summary>Schema locks: the stand-in's connections hold no locks between calls, so there is nothing to change.</summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { }
        #endregion
    }

    /// <summary>A feature class: a table with a geometry field, a shape type and a spatial reference.</summary>
    internal sealed class GdbFeatureClass : GdbTable, IFeatureClass, IGeoDataset, IGeoDatasetSchemaEdit
    {
        private ISpatialReference sr;
        private bool srMade;

        public GdbFeatureClass(SqliteWorkspace workspace, GdbItem item, List<FieldClass> defs) : base(workspace, item, defs) { }

        internal override GdbRow NewRow() => new GdbFeature(this);

        public string ShapeFieldName => item.ShapeField;
        public esriGeometryType ShapeType => item.ShapeType;
        public esriFeatureType FeatureType => esriFeatureType.esriFTSimple;
        public int FeatureClassID => item.Id;
        public IFeatureDataset FeatureDataset => string.IsNullOrEmpty(item.FeatureDataset) ? null : Ws.OpenFeatureDataset(item.FeatureDataset);

        public IFeature CreateFeature() => (IFeature)CreateRow();
        public IFeatureBuffer CreateFeatureBuffer() => (IFeatureBuffer)NewRow();
        public IFeature GetFeature(int oid) => (IFeature)Fetch(oid);
        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool recycling) => new GdbCursor(this, Select(filter));
        IFeatureCursor IFeatureClass.Update(IQueryFilter filter, bool recycling) => new GdbCursor(this, Select(filter));
        IFeatureCursor IFeatureClass.Insert(bool useBuffering) => new GdbCursor(this, useBuffering);
        public int FeatureCount(IQueryFilter filter) => RowCount(filter);

        public ISpatialReference SpatialReference
        {
            get
            {
                if (!srMade) { sr = Gdb.SpatialReference(item.Srid); srMade = true; }
                return sr;
            }
        }

        internal void SetSpatialReference(ISpatialReference spatialReference)
        {
            sr = spatialReference;
            srMade = true;
            item.Srid = spatialReference?.FactoryCode ?? 0;
        }

        public IEnvelope Extent
        {
            get
            {
                IEnvelope extent = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (GdbFeature f in Select(null))
                {
                    var g = f.NtsShape;
                    if (g != null && !g.IsEmpty) extent = Union(extent, Envelope(g.EnvelopeInternal));
                }
                return extent;
            }
        }

        private IEnvelope Envelope(NetTopologySuite.Geometries.Envelope e) => new EnvelopeClass { XMin = e.MinX, YMin = e.MinY, XMax = e.MaxX, YMax = e.MaxY, SpatialReference = SpatialReference };

        internal static IEnvelope Union(IEnvelope a, IEnvelope b)
        {
            if (a.IsEmpty) return b;
            return new EnvelopeClass
            {
                XMin = Math.Min(a.XMin, b.XMin), YMin = Math.Min(a.YMin, b.YMin), XMax = Math.Max(a.XMax, b.XMax), YMax = Math.Max(a.YMax, b.YMax),
                SpatialReference = a.SpatialReference
            };
        }

        public bool CanAlterSpatialReference => true;
        public void AlterSpatialReference(ISpatialReference spatialReference) => Ws.AlterSpatialReference(Name, spatialReference);

        /// <summary>
        /// The test a spatial filter asks for, with the filter geometry projected into the class's spatial reference
        /// when they differ. The relation reads "filter geometry REL feature" (ArcObjects' query-to-target order).
        /// </summary>
        protected override Func<NtsGeometry, bool> SpatialTest(ISpatialFilter filter)
        {
            if (filter?.Geometry == null) return null;
            var query = filter.Geometry;
            var classSr = SpatialReference;
            if (query.SpatialReference != null && classSr != null && query.SpatialReference.FactoryCode != classSr.FactoryCode)
            {
                query = (IGeometry)((IClone)query).Clone();
                query.Project(classSr);
            }
            var q = NtsBridge.ToNts(query);
            var p = PreparedGeometryFactory.Prepare(q);
            switch (filter.SpatialRel)
            {
                case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects: return g => g != null && q.EnvelopeInternal.Intersects(g.EnvelopeInternal);
                case esriSpatialRelEnum.esriSpatialRelTouches: return g => g != null && !g.IsEmpty && p.Touches(g);
                case esriSpatialRelEnum.esriSpatialRelOverlaps: return g => g != null && !g.IsEmpty && p.Overlaps(g);
                case esriSpatialRelEnum.esriSpatialRelCrosses: return g => g != null && !g.IsEmpty && p.Crosses(g);
                case esriSpatialRelEnum.esriSpatialRelWithin: return g => g != null && !g.IsEmpty && p.Within(g);
                case esriSpatialRelEnum.esriSpatialRelContains: return g => g != null && !g.IsEmpty && p.Contains(g);
                // Every relation not handled above falls back to an intersects test here, while
                // ArcObjects applies the relation the filter names.
                default: return g => g != null && !g.IsEmpty && p.Intersects(g);
            }
        }
    }

    /// <summary>A row, or an unstored row buffer (OID -1).</summary>
    internal class GdbRow : IRow, IObject
    {
        internal readonly GdbTable Owner;
        protected object[] Values;
        private int oid = -1;
        private bool deleted;

        public GdbRow(GdbTable table)
        {
            Owner = table;
            Values = new object[table.Defs.Count];
        }

        internal virtual void Load(object[] values)
        {
            for (int i = 0; i < Values.Length && i < values.Length; i++)
                Values[i] = Owner.Defs[i].Type == esriFieldType.esriFieldTypeGeometry ? values[i] : Gdb.FromDb(Owner.Defs[i].Type, values[i]);
            oid = Convert.ToInt32(values[Owner.OidIndex]);
        }

        public IFields Fields => Owner.Fields;
        public int OID => oid;
        public bool HasOID => true;
        public ITable Table => Owner;
        public IObjectClass Class => Owner;

        public virtual object get_Value(int index)
        {
            if (Owner.Defs[index].Type == esriFieldType.esriFieldTypeOID) return oid;
            return Values[index] ?? DBNull.Value;
        }

        /// <summary>Sets a value; the OID and fields the geodatabase keeps (SHAPE_Length, SHAPE_Area) are not editable and raise.</summary>
        public virtual void set_Value(int index, object value)
        {
            var d = Owner.Defs[index];
            if (!d.Editable) throw Gdb.Error("The field " + d.Name + " is not editable.");
            Gdb.ToDb(d.Type, value);
            Values[index] = value is DBNull ? null : value;
        }

        public void Store()
        {
            if (deleted) throw Gdb.Error("The row has been deleted.");
            oid = Owner.Ws.Run(c => Owner.Write(c, oid, get_Value));
            Owner.Ws.Changed(Owner);
        }

        public void Delete()
        {
            if (oid >= 0 && !deleted)
            {
                Owner.Ws.Exec("DELETE FROM " + Gdb.Q(Owner.Name) + " WHERE " + Gdb.Q(Owner.OIDFieldName) + "=@p0", oid);
                Owner.Ws.Changed(Owner);
            }
            deleted = true;
        }
    }

    /// <summary>A feature, or an unstored feature buffer, which is an IFeature too.</summary>
    internal sealed class GdbFeature : GdbRow, IFeature, IFeatureEdit
    {
        private static readonly WKBReader Reader = new WKBReader();
        private byte[] wkb;
        private NtsGeometry nts;
        private IGeometry shape;

        public GdbFeature(GdbFeatureClass fc) : base(fc) { }

        private GdbFeatureClass FeatureClass => (GdbFeatureClass)Owner;

        internal override void Load(object[] values)
        {
            base.Load(values);
            wkb = values[Owner.ShapeIndex] as byte[];
            Values[Owner.ShapeIndex] = null;
        }

        /// <summary>The stored shape as a NetTopologySuite geometry (null when there is none).</summary>
        internal NtsGeometry NtsShape
        {
            get
            {
                if (shape != null) return NtsBridge.ToNts(shape);
                if (nts == null && wkb != null) nts = Reader.Read(wkb);
                return nts;
            }
        }

        /// <summary>The live shape: the same object on every call, so changes to it change the feature.</summary>
        public IGeometry Shape
        {
            get
            {
                if (shape == null)
                    shape = NtsBridge.FromNts(NtsShape ?? NtsBridge.Factory.CreateGeometryCollection(), FeatureClass.ShapeType, FeatureClass.SpatialReference);
                return shape;
            }
            set { shape = value; nts = null; wkb = null; }
        }

        public IGeometry ShapeCopy
        {
            get
            {
                var copy = (IGeometry)((IClone)Shape).Clone();
                if (copy.SpatialReference == null) copy.SpatialReference = FeatureClass.SpatialReference;
                return copy;
            }
        }

        public IEnvelope Extent => Shape.Envelope;

        public override object get_Value(int index) => index == Owner.ShapeIndex ? Shape : base.get_Value(index);

        public override void set_Value(int index, object value)
        {
            if (index == Owner.ShapeIndex)
            {
                if (value != null && !(value is DBNull) && !(value is IGeometry)) throw Gdb.Error("The value of " + Owner.Defs[index].Name + " must be a geometry.");
                Shape = value as IGeometry;
            }
            else base.set_Value(index, value);
        }

        /// <summary>
        /// This stub copies each editable, non-geometry attribute whose name the target also has.
        /// ArcObjects' SplitAttributes instead follows the split policy of each field's attribute
        /// domain.
        /// </summary>
        public void SplitAttributes(IFeature feature)
        {
            for (int i = 0; i < Owner.Defs.Count; i++)
            {
                var d = Owner.Defs[i];
                int j = feature.Fields.FindField(d.Name);
                if (j >= 0 && d.Editable && d.Type != esriFieldType.esriFieldTypeGeometry) feature.set_Value(j, get_Value(i));
            }
        }
    }

    /// <summary>A search, update or insert cursor. Search and update cursors hold the rows read when they were opened.</summary>
    internal sealed class GdbCursor : ICursor, IFeatureCursor
    {
        private readonly GdbTable table;
        private readonly List<GdbRow> rows;
        private int next;
        private GdbRow current;
        private readonly bool buffering;
        private SQLiteConnection connection;
        private bool owned;
        private SQLiteTransaction transaction;

        public GdbCursor(GdbTable table, List<GdbRow> rows) { this.table = table; this.rows = rows; }
        public GdbCursor(GdbTable table, bool useBuffering) { this.table = table; buffering = useBuffering; }

        public IFields Fields => table.Fields;
        public int FindField(string name) => table.FindField(name);

        public IRow NextRow()
        {
            current = rows != null && next < rows.Count ? rows[next++] : null;
            return current;
        }

        public IFeature NextFeature() => (IFeature)NextRow();

        /// <summary>Writes the buffer's values as a new row and returns its OID; a buffering cursor commits them at Flush.</summary>
        public object InsertRow(IRowBuffer buffer)
        {
            if (rows != null) throw Gdb.Error("Not an insert cursor.");
            if (connection == null)
            {
                connection = table.Ws.Connect(out owned);
                if (owned && buffering) transaction = connection.BeginTransaction();
            }
            int oid = table.Write(connection, -1, buffer.get_Value);
            if (!buffering) Flush();
            return oid;
        }

        public object InsertFeature(IFeatureBuffer buffer) => InsertRow(buffer);

        public void Flush()
        {
            transaction?.Commit();
            transaction = null;
            if (owned) connection?.Dispose();
            connection = null;
            table.Ws.Changed(table);
        }

        public void UpdateRow(IRow row) => row.Store();
        public void UpdateFeature(IFeature feature) => feature.Store();

        public void DeleteRow()
        {
            if (current == null) throw Gdb.Error("No current row to delete.");
            current.Delete();
        }

        public void DeleteFeature() => DeleteRow();
    }
}
