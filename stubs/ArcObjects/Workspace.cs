// Stand-in for ArcObjects geodatabase workspaces (Access personal GDB, File GDB, SQLite), kept in one SQLite file:
// each feature class or table is a SQLite table (OBJECTID INTEGER PRIMARY KEY, SHAPE as WKB, the fields), described in
// GDB_Items (name, kind, alias, feature dataset, shape type and field, spatial reference wkid) and GDB_Fields (field
// definitions); GDB_SpatialRefs lists the spatial references used (personal-GDB layout, so its UPDATE statements run).
// Feature datasets, dataset enumerations and names, ExecuteSQL, Compact (VACUUM) and edit sessions (a transaction
// with savepoints per edit operation) work on that file. An annotation class is stored as a polygon feature class;
// its symbols and label properties are taken as plain values and not kept (nothing draws here).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Dataset objects are cached by name and handed out again until they are deleted or until an
    /// edit session over a file connection stops. Every failure is a COMException with E_FAIL,
    /// where ArcObjects raises specific geodatabase error codes.
    /// </summary>
    internal static class Gdb
    {
        public static COMException Error(string message) => new COMException(message, unchecked((int)0x80004005));

        public static string Q(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

        public static ISpatialReference SpatialReference(int wkid) => wkid > 0 ? new SpatialReferenceEnvironmentClass().CreateSpatialReference(wkid) : null;

        public static FieldClass Copy(IField f)
        {
            var c = new FieldClass { Name_2 = f.Name, Type_2 = f.Type };
            c.AliasName_2 = f.AliasName; c.Length_2 = f.Length; c.IsNullable_2 = f.IsNullable; c.Editable_2 = f.Editable;
            c.Required_2 = f.Required; c.DefaultValue_2 = f.DefaultValue; c.Precision_2 = f.Precision; c.Scale_2 = f.Scale;
            if (f.GeometryDef != null)
                c.GeometryDef_2 = new GeometryDefClass { GeometryType_2 = f.GeometryDef.GeometryType, SpatialReference_2 = f.GeometryDef.SpatialReference };
            return c;
        }

        public static string SqlType(esriFieldType type)
        {
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger: return "INTEGER";
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble: return "REAL";
                case esriFieldType.esriFieldTypeDate: return "DATETIME";
                case esriFieldType.esriFieldTypeGeometry:
                case esriFieldType.esriFieldTypeBlob:
                case esriFieldType.esriFieldTypeRaster: return "BLOB";
                default: return "TEXT";
            }
        }

        private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>A value as it is stored for a field of the given type (DBNull for null; empty text is null in numeric and date fields).</summary>
        public static object ToDb(esriFieldType type, object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            bool blank = v is string s && s.Trim().Length == 0;
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID: return blank ? DBNull.Value : (object)Convert.ToInt64(v, Inv);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble: return blank ? DBNull.Value : (object)Convert.ToDouble(v, Inv);
                case esriFieldType.esriFieldTypeDate: return blank ? DBNull.Value : (object)Convert.ToDateTime(v, Inv);
                case esriFieldType.esriFieldTypeBlob:
                case esriFieldType.esriFieldTypeRaster: return v;
                default: return Convert.ToString(v, Inv);
            }
        }

        /// <summary>A stored value as ArcObjects hands it out: int, short, double, float, string, DateTime, byte[] or DBNull.</summary>
        public static object FromDb(esriFieldType type, object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            switch (type)
            {
                case esriFieldType.esriFieldTypeOID:
                case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(v, Inv);
                case esriFieldType.esriFieldTypeSmallInteger: return Convert.ToInt16(v, Inv);
                case esriFieldType.esriFieldTypeDouble: return Convert.ToDouble(v, Inv);
                case esriFieldType.esriFieldTypeSingle: return Convert.ToSingle(v, Inv);
                case esriFieldType.esriFieldTypeDate: return Convert.ToDateTime(v, Inv);
                case esriFieldType.esriFieldTypeBlob:
                case esriFieldType.esriFieldTypeRaster:
                case esriFieldType.esriFieldTypeGeometry: return v;
                default: return Convert.ToString(v, Inv);
            }
        }
    }

    /// <summary>One row of GDB_Items.</summary>
    internal sealed class GdbItem
    {
        public int Id;
        public string Name, AliasName, FeatureDataset, ShapeField, OIDField;
        public esriDatasetType Type;
        public esriGeometryType ShapeType;
        public int Srid;
    }

    internal sealed class DatasetEnum : IEnumDataset, IEnumDatasetName
    {
        private readonly List<object> items;
        private int next;
        public DatasetEnum(IEnumerable<object> items) { this.items = items.ToList(); }
        public void Reset() { next = 0; }
        private object Next() => next < items.Count ? items[next++] : null;
        IDataset IEnumDataset.Next() => (IDataset)Next();
        IDatasetName IEnumDatasetName.Next() => (IDatasetName)Next();
    }

    internal sealed class WorkspaceName : IWorkspaceName
    {
        private readonly IWorkspaceFactory factory;
        public WorkspaceName(IWorkspaceFactory factory, string path) { this.factory = factory; PathName = path; }
        public string PathName { get; }
        public object Open() => factory.OpenFromFile(PathName, 0);
    }

    internal sealed class DatasetName : IFeatureDatasetName, IName
    {
        private readonly SqliteWorkspace workspace;
        public DatasetName(SqliteWorkspace workspace, GdbItem item) { this.workspace = workspace; Name = item.Name; Type = item.Type; }
        public string Name { get; set; }
        public esriDatasetType Type { get; }
        public IWorkspaceName WorkspaceName => (IWorkspaceName)((IDataset)workspace).FullName;
        public IEnumDatasetName FeatureClassNames => new DatasetEnum(workspace.Items(null, Name).Select(i => (object)new DatasetName(workspace, i)));
        public object Open() => workspace.OpenItem(Name);
    }

    /// <summary>A workspace over one SQLite file (Access .mdb, the file inside a File GDB folder, or a SQLite database).</summary>
    internal class SqliteWorkspace : IWorkspace2, IFeatureWorkspace, IFeatureWorkspaceAnno, IFeatureWorkspaceManage, IWorkspaceEdit, IWorkspaceProperties, IDatabaseCompact, IDataset
    {
        private readonly string dbFile;
        private readonly Dictionary<string, IDataset> opened = new Dictionary<string, IDataset>(StringComparer.OrdinalIgnoreCase);
        private SQLiteConnection session;
        private int operations;

        /// <summary>True for Access and File GDB: polygon and polyline classes get SHAPE_Length / SHAPE_Area, kept from the shape.</summary>
        internal bool ShapeMeasures { get; set; }

        public SqliteWorkspace(string dbFile, string pathName, IWorkspaceFactory factory)
        {
            this.dbFile = dbFile;
            PathName = pathName;
            WorkspaceFactory = factory;
        }

        public string PathName { get; }
        public IWorkspaceFactory WorkspaceFactory { get; }

        /// <summary>Creates the SQLite file with the metadata tables.</summary>
        internal static void CreateFile(string file)
        {
            if (File.Exists(file)) throw Gdb.Error("Cannot create workspace: '" + file + "' already exists.");
            SQLiteConnection.CreateFile(file);
            new SqliteWorkspace(file, file, null).EnsureSchema();
        }

        #region SQL
        /// <summary>A connection that stays open (the shapefile workspace's in-memory database), or null.</summary>
        protected virtual SQLiteConnection Persistent => null;

        internal SQLiteConnection Connect(out bool owned)
        {
            var shared = session ?? Persistent;
            owned = shared == null;
            if (shared != null) return shared;
            var c = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = dbFile, FailIfMissing = true }.ToString());
            c.Open();
            return c;
        }

        internal T Run<T>(Func<SQLiteConnection, T> work)
        {
            var c = Connect(out bool owned);
            try { return work(c); }
            catch (SQLiteException ex) { throw Gdb.Error(ex.Message); }
            finally { if (owned) c.Dispose(); }
        }

        internal static SQLiteCommand Command(SQLiteConnection c, string sql, IList<object> args)
        {
            var cmd = new SQLiteCommand(sql, c);
            for (int i = 0; i < args.Count; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        internal int Exec(string sql, params object[] args) => Run(c => { using (var cmd = Command(c, sql, args)) return cmd.ExecuteNonQuery(); });

        internal List<object[]> Query(string sql, params object[] args) => Run(c =>
        {
            var rows = new List<object[]>();
            using (var cmd = Command(c, sql, args))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++) row[i] = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                    rows.Add(row);
                }
            return rows;
        });

        private bool TableExists(string name) => Query("SELECT 1 FROM sqlite_master WHERE type='table' AND name=@p0 COLLATE NOCASE", name).Count > 0;

        internal void EnsureSchema()
        {
            Exec("CREATE TABLE IF NOT EXISTS GDB_Items (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL UNIQUE COLLATE NOCASE, DatasetType INTEGER, " +
                 "AliasName TEXT, FeatureDataset TEXT COLLATE NOCASE, ShapeType INTEGER, ShapeField TEXT, OIDField TEXT, SRID INTEGER)");
            Exec("CREATE TABLE IF NOT EXISTS GDB_Fields (ItemName TEXT COLLATE NOCASE, Position INTEGER, Name TEXT, AliasName TEXT, " +
                 "FieldType INTEGER, Length INTEGER, IsNullable INTEGER, Editable INTEGER)");
            Exec("CREATE TABLE IF NOT EXISTS GDB_SpatialRefs (SRID INTEGER PRIMARY KEY, XYUnits REAL, XYTolerance REAL)");
        }
        #endregion

        #region Items
        internal List<GdbItem> Items(esriDatasetType? type, string featureDataset)
        {
            if (!TableExists("GDB_Items")) return new List<GdbItem>();
            string sql = "SELECT ID, Name, DatasetType, AliasName, FeatureDataset, ShapeType, ShapeField, OIDField, SRID FROM GDB_Items WHERE " +
                         (featureDataset == null ? "IFNULL(FeatureDataset,'')=''" : "FeatureDataset=@p0") + " ORDER BY ID";
            return Query(sql, featureDataset).Select(ToItem).Where(i => type == null || type == esriDatasetType.esriDTAny || i.Type == type).ToList();
        }

        internal GdbItem Item(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || !TableExists("GDB_Items")) return null;
            return Query("SELECT ID, Name, DatasetType, AliasName, FeatureDataset, ShapeType, ShapeField, OIDField, SRID FROM GDB_Items WHERE Name=@p0", name)
                .Select(ToItem).FirstOrDefault();
        }

        private static GdbItem ToItem(object[] r) => new GdbItem
        {
            Id = Convert.ToInt32(r[0]), Name = (string)r[1], Type = (esriDatasetType)Convert.ToInt32(r[2]), AliasName = r[3] as string,
            FeatureDataset = r[4] as string, ShapeType = r[5] is DBNull ? esriGeometryType.esriGeometryNull : (esriGeometryType)Convert.ToInt32(r[5]),
            ShapeField = r[6] as string, OIDField = r[7] as string, Srid = r[8] is DBNull ? 0 : Convert.ToInt32(r[8])
        };

        internal List<FieldClass> FieldDefs(GdbItem item)
        {
            var defs = new List<FieldClass>();
            foreach (var r in Query("SELECT Name, AliasName, FieldType, Length, IsNullable, Editable FROM GDB_Fields WHERE ItemName=@p0 ORDER BY Position", item.Name))
            {
                var f = new FieldClass { Name_2 = (string)r[0], Type_2 = (esriFieldType)Convert.ToInt32(r[2]) };
                f.AliasName_2 = r[1] as string; f.Length_2 = Convert.ToInt32(r[3]);
                f.IsNullable_2 = Convert.ToInt32(r[4]) != 0; f.Editable_2 = Convert.ToInt32(r[5]) != 0;
                if (f.Type == esriFieldType.esriFieldTypeGeometry)
                    f.GeometryDef_2 = new GeometryDefClass { GeometryType_2 = item.ShapeType, SpatialReference_2 = Gdb.SpatialReference(item.Srid) };
                defs.Add(f);
            }
            return defs;
        }

        /// <summary>
        /// Only name, alias, type, length, nullability and editability are written. Precision,
        /// scale, default value and the required flag come back unset after the class is reopened,
        /// unlike a geodatabase, which keeps them.
        /// </summary>
        internal void WriteFieldDefs(string itemName, IList<FieldClass> defs)
        {
            Exec("DELETE FROM GDB_Fields WHERE ItemName=@p0", itemName);
            for (int i = 0; i < defs.Count; i++)
                Exec("INSERT INTO GDB_Fields VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)", itemName, i, defs[i].Name, defs[i].AliasName,
                     (int)defs[i].Type, defs[i].Length, defs[i].IsNullable ? 1 : 0, defs[i].Editable ? 1 : 0);
        }

        /// <summary>The dataset object of an item; the same object for the same name while it lives.</summary>
        internal IDataset OpenItem(string name)
        {
            var item = Item(name);
            if (item == null) return null;
            if (opened.TryGetValue(item.Name, out IDataset ds)) return ds;
            switch (item.Type)
            {
                case esriDatasetType.esriDTFeatureDataset: ds = new GdbFeatureDataset(this, item); break;
                case esriDatasetType.esriDTFeatureClass: ds = new GdbFeatureClass(this, item, FieldDefs(item)); break;
                case esriDatasetType.esriDTTopology: ds = new GdbTopology(this, item); break;
                default: ds = new GdbTable(this, item, FieldDefs(item)); break;
            }
            opened[item.Name] = ds;
            return ds;
        }

        internal void Forget(string name) { opened.Remove(name); }

        private IDataset Open(string name, string what, params esriDatasetType[] types)
        {
            var ds = OpenItem(name);
            if (ds == null || !types.Contains(ds.Type))
                throw Gdb.Error("The " + what + " '" + name + "' was not found in the workspace '" + PathName + "'.");
            return ds;
        }

        /// <summary>Creates a table or feature class (a feature class when the fields hold a geometry field).</summary>
        internal GdbTable CreateClass(string name, IFields fields, string alias, string featureDataset, bool featureClass)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw Gdb.Error("Invalid table or feature class name '" + name + "'.");
            EnsureSchema();
            if (Item(name) != null || TableExists(name)) throw Gdb.Error("The table or feature class '" + name + "' already exists.");
            var defs = new List<FieldClass>();
            for (int i = 0; i < (fields?.FieldCount ?? 0); i++)
            {
                var f = fields.get_Field(i);
                if (f == null || string.IsNullOrWhiteSpace(f.Name)) continue;
                if (defs.Any(d => d.Name.Equals(f.Name, StringComparison.OrdinalIgnoreCase))) throw Gdb.Error("Duplicate field name '" + f.Name + "'.");
                if (f.Type == esriFieldType.esriFieldTypeOID && defs.Any(d => d.Type == f.Type)) continue;
                if (f.Type == esriFieldType.esriFieldTypeGeometry && (!featureClass || defs.Any(d => d.Type == f.Type))) continue;
                defs.Add(Gdb.Copy(f));
            }
            if (!defs.Any(d => d.Type == esriFieldType.esriFieldTypeOID))
                defs.Insert(0, new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
            var shape = defs.FirstOrDefault(d => d.Type == esriFieldType.esriFieldTypeGeometry);
            if (featureClass && shape == null) throw Gdb.Error("The feature class '" + name + "' needs a geometry field.");
            var item = new GdbItem
            {
                Name = name, AliasName = alias, FeatureDataset = featureDataset, OIDField = defs.First(d => d.Type == esriFieldType.esriFieldTypeOID).Name,
                Type = featureClass ? esriDatasetType.esriDTFeatureClass : esriDatasetType.esriDTTable
            };
            if (featureClass)
            {
                var dataset = featureDataset == null ? null : Item(featureDataset);
                item.ShapeField = shape.Name;
                item.ShapeType = shape.GeometryDef?.GeometryType ?? esriGeometryType.esriGeometryPolygon;
                item.Srid = dataset != null ? dataset.Srid : shape.GeometryDef?.SpatialReference?.FactoryCode ?? 0;
                bool line = item.ShapeType == esriGeometryType.esriGeometryPolyline, area = item.ShapeType == esriGeometryType.esriGeometryPolygon;
                if (ShapeMeasures && (line || area))
                    foreach (var measure in area ? new[] { "SHAPE_Length", "SHAPE_Area" } : new[] { "SHAPE_Length" })
                    {
                        var f = defs.FirstOrDefault(d => d.Name.Equals(measure, StringComparison.OrdinalIgnoreCase));
                        if (f == null) defs.Add(f = new FieldClass { Name_2 = measure, Type_2 = esriFieldType.esriFieldTypeDouble });
                        f.Editable_2 = false;
                    }
            }
            string columns = string.Join(", ", defs.Select(d => Gdb.Q(d.Name) + " " + (d.Type == esriFieldType.esriFieldTypeOID ? "INTEGER PRIMARY KEY" : Gdb.SqlType(d.Type))));
            Exec("CREATE TABLE " + Gdb.Q(name) + " (" + columns + ")");
            AddItem(item);
            WriteFieldDefs(name, defs);
            var created = (GdbTable)OpenItem(name);
            Changed(created);
            return created;
        }

        private void AddItem(GdbItem item)
        {
            Exec("INSERT INTO GDB_Items (Name, DatasetType, AliasName, FeatureDataset, ShapeType, ShapeField, OIDField, SRID) VALUES (@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)",
                 item.Name, (int)item.Type, item.AliasName, item.FeatureDataset, item.Type == esriDatasetType.esriDTTable ? null : (object)(int)item.ShapeType,
                 item.ShapeField, item.OIDField, item.Srid);
            AddSpatialRef(item.Srid);
        }

        internal void AddSpatialRef(int srid)
        {
            if (srid > 0) Exec("INSERT OR IGNORE INTO GDB_SpatialRefs (SRID) VALUES (@p0)", srid);
        }

        internal void DeleteItem(string name)
        {
            var item = Item(name);
            if (item == null) throw Gdb.Error("The dataset '" + name + "' was not found.");
            if (item.Type == esriDatasetType.esriDTFeatureDataset)
                foreach (var child in Items(null, item.Name)) DeleteItem(child.Name);
            else Exec("DROP TABLE IF EXISTS " + Gdb.Q(item.Name));
            Exec("DELETE FROM GDB_Fields WHERE ItemName=@p0", item.Name);
            Exec("DELETE FROM GDB_Items WHERE ID=@p0", item.Id);
            Forget(item.Name);
            Removed(item.Name);
        }

        internal void RenameItem(string name, string newName)
        {
            var item = Item(name);
            if (item == null) throw Gdb.Error("The dataset '" + name + "' was not found.");
            if (string.IsNullOrWhiteSpace(newName) || (Item(newName) != null && !newName.Equals(name, StringComparison.OrdinalIgnoreCase)))
                throw Gdb.Error("Cannot rename '" + name + "' to '" + newName + "'.");
            if (item.Type != esriDatasetType.esriDTFeatureDataset) Exec("ALTER TABLE " + Gdb.Q(item.Name) + " RENAME TO " + Gdb.Q(newName));
            Exec("UPDATE GDB_Items SET Name=@p0 WHERE ID=@p1", newName, item.Id);
            Exec("UPDATE GDB_Items SET FeatureDataset=@p0 WHERE FeatureDataset=@p1", newName, item.Name);
            Exec("UPDATE GDB_Fields SET ItemName=@p0 WHERE ItemName=@p1", newName, item.Name);
            if (opened.TryGetValue(item.Name, out IDataset ds)) { opened.Remove(item.Name); opened[newName] = ds; }
            Removed(item.Name);
        }

        /// <summary>Sets the spatial reference of a dataset and of the classes in it.</summary>
        internal void AlterSpatialReference(string name, ISpatialReference sr)
        {
            int srid = sr?.FactoryCode ?? 0;
            AddSpatialRef(srid);
            Exec("UPDATE GDB_Items SET SRID=@p0 WHERE Name=@p1 OR FeatureDataset=@p1", srid, name);
            foreach (var child in Items(null, name).Select(i => i.Name).Append(name))
                if (opened.TryGetValue(child, out IDataset ds) && ds is GdbFeatureClass fc) fc.SetSpatialReference(sr);
        }

        /// <summary>Called after a class's rows or schema changed (the shapefile workspace writes the class back to disk).</summary>
        internal virtual void Changed(GdbTable table) { }

        /// <summary>Called after a class was deleted or renamed away from this name.</summary>
        internal virtual void Removed(string name) { }
        #endregion

        #region IWorkspace, IFeatureWorkspace
        public IEnumDataset get_Datasets(esriDatasetType datasetType) => new DatasetEnum(Items(datasetType, null).Select(i => (object)OpenItem(i.Name)));

        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType) => new DatasetEnum(Items(datasetType, null).Select(i => (object)new DatasetName(this, i)));

        public void ExecuteSQL(string sql) => Exec(sql);

        public bool get_NameExists(esriDatasetType type, string name)
        {
            var item = Item(name);
            return item != null && (type == esriDatasetType.esriDTAny || item.Type == type);
        }

        public IFeatureClass OpenFeatureClass(string name) => (IFeatureClass)Open(name, "feature class", esriDatasetType.esriDTFeatureClass);

        public ITable OpenTable(string name) => (ITable)Open(name, "table", esriDatasetType.esriDTTable, esriDatasetType.esriDTFeatureClass);

        public IFeatureDataset OpenFeatureDataset(string name) => (IFeatureDataset)Open(name, "feature dataset", esriDatasetType.esriDTFeatureDataset);

        /// <summary>
        /// clsid, extClsid, featureType, shapeFieldName and configKeyword are ignored. The geometry
        /// field is found by its type among the fields, not by shapeFieldName.
        /// </summary>
        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => (IFeatureClass)CreateClass(name, fields, null, null, true);

        public ITable CreateTable(string name, IFields fields, UID clsid, UID extClsid, string configKeyword) => CreateClass(name, fields, null, null, false);

        public IFeatureDataset CreateFeatureDataset(string name, ISpatialReference spatialReference)
        {
            if (string.IsNullOrWhiteSpace(name)) throw Gdb.Error("Invalid feature dataset name.");
            EnsureSchema();
            if (Item(name) != null) throw Gdb.Error("The feature dataset '" + name + "' already exists.");
            AddItem(new GdbItem { Name = name, Type = esriDatasetType.esriDTFeatureDataset, Srid = spatialReference?.FactoryCode ?? 0 });
            return (IFeatureDataset)OpenItem(name);
        }

        public void DeleteByName(IDatasetName name) => DeleteItem(name.Name);
        #endregion

        #region IFeatureWorkspaceAnno
        /// <summary>Creates an annotation class: the fields with a polygon shape (keeping the shape field's spatial reference), in the feature dataset when one is given.</summary>
        public IFeatureClass CreateAnnotationClass(string name, IFields fields, UID clsid, UID extClsid, string shapeFieldName, string configKeyword,
            IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, IGraphicsLayerScale referenceScale, object symbolCollection, bool autoCreate)
        {
            if (this is ShapefileWorkspace) throw Gdb.Error("A shapefile workspace cannot hold annotation classes.");
            var annoFields = new FieldsClass();
            IField shape = null;
            for (int i = 0; i < (fields?.FieldCount ?? 0); i++)
            {
                var f = fields.get_Field(i);
                if (f?.Type != esriFieldType.esriFieldTypeGeometry) annoFields.AddField(f);
                else if (shape == null) shape = f;
            }
            var def = new GeometryDefClass { GeometryType_2 = esriGeometryType.esriGeometryPolygon, SpatialReference_2 = shape?.GeometryDef?.SpatialReference };
            annoFields.AddField(new FieldClass { Name_2 = shape?.Name ?? shapeFieldName, Type_2 = esriFieldType.esriFieldTypeGeometry, GeometryDef_2 = def });
            return (IFeatureClass)CreateClass(name, annoFields, null, dstFeatureDataset?.Name, true);
        }
        #endregion

        #region IWorkspaceEdit
        public bool IsBeingEdited() => session != null;

        public void StartEditing(bool withUndoRedo)
        {
            // withUndoRedo is ignored: there is no undo or redo, only savepoints that roll back an
            // aborted edit operation.
            if (session != null) throw Gdb.Error("The workspace is already being edited.");
            session = Persistent != null ? Persistent : Connect(out _);
            // On the persistent connection no BEGIN is issued, so StopEditing(false) there
            // discards nothing, whereas ArcObjects drops the unsaved edits.
            if (session != Persistent) Exec("BEGIN");
        }

        public void StartEditOperation() { Exec("SAVEPOINT op" + ++operations); }
        public void StopEditOperation() { if (operations > 0) Exec("RELEASE op" + operations--); }
        public void AbortEditOperation() { if (operations > 0) { Exec("ROLLBACK TO op" + operations); Exec("RELEASE op" + operations--); } }

        public void StopEditing(bool saveEdits)
        {
            if (session == null) throw Gdb.Error("The workspace is not being edited.");
            operations = 0;
            if (session != Persistent)
            {
                Exec(saveEdits ? "COMMIT" : "ROLLBACK");
                session.Dispose();
                opened.Clear();
            }
            session = null;
        }
        #endregion

        #region IWorkspaceProperties, IDatabaseCompact
        private sealed class WorkspaceProperty : IWorkspaceProperty
        {
            public bool IsSupported => false;
            public object PropertyValue => null;
        }

        /// <summary>
        /// Every group and property type gives a property marked unsupported with a null value,
        /// where ArcObjects answers the supported ones with their values.
        /// </summary>
        public IWorkspaceProperty get_Property(esriWorkspacePropertyGroupType group, int propertyType) => new WorkspaceProperty();

        public bool CanCompact() => session == null && Persistent == null;

        public void Compact()
        {
            if (!CanCompact()) throw Gdb.Error("The workspace cannot be compacted now.");
            Exec("VACUUM");
        }
        #endregion

        #region IDataset (the workspace itself)
        public string Name => Path.GetFileName(PathName);
        /// <summary>
        /// Setting BrowseName is ignored; the name read back is always the file or folder name.
        /// </summary>
        public string BrowseName { get => Name; set { } }
        public esriDatasetType Type => esriDatasetType.esriDTContainer;
        public IWorkspace Workspace => this;
        public IEnumDataset Subsets => get_Datasets(esriDatasetType.esriDTAny);
        public IName FullName => new WorkspaceName(WorkspaceFactory, PathName);
        public bool CanDelete() => session == null;
        public void Delete()
        {
            opened.Clear();
            if (Directory.Exists(PathName)) Directory.Delete(PathName, true);
            else File.Delete(PathName);
        }
        public bool CanRename() => false;
        public void Rename(string name) => throw Gdb.Error("A workspace cannot be renamed.");
        #endregion
    }

    /// <summary>A feature dataset: a named group of feature classes sharing one spatial reference.</summary>
    internal sealed partial class GdbFeatureDataset : IFeatureDataset, IGeoDataset, IGeoDatasetSchemaEdit
    {
        private readonly SqliteWorkspace workspace;
        private ISpatialReference sr;
        private int srid;

        public GdbFeatureDataset(SqliteWorkspace workspace, GdbItem item) { this.workspace = workspace; Name = item.Name; srid = item.Srid; }

        public string Name { get; private set; }
        public string BrowseName { get => Name; set { } }
        public esriDatasetType Type => esriDatasetType.esriDTFeatureDataset;
        public IWorkspace Workspace => workspace;
        public IEnumDataset Subsets => new DatasetEnum(workspace.Items(null, Name).Select(i => (object)workspace.OpenItem(i.Name)));
        public IName FullName => new DatasetName(workspace, workspace.Item(Name));
        public bool CanDelete() => true;
        public void Delete() => workspace.DeleteItem(Name);
        public bool CanRename() => true;
        public void Rename(string name) { workspace.RenameItem(Name, name); Name = name; }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
            => (IFeatureClass)workspace.CreateClass(name, fields, null, Name, true);

        public ISpatialReference SpatialReference => sr ?? (sr = Gdb.SpatialReference(srid));

        public IEnvelope Extent
        {
            get
            {
                IEnvelope extent = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var i in workspace.Items(esriDatasetType.esriDTFeatureClass, Name))
                {
                    var e = ((IGeoDataset)workspace.OpenItem(i.Name)).Extent;
                    if (!e.IsEmpty) extent = GdbFeatureClass.Union(extent, e);
                }
                return extent;
            }
        }

        public bool CanAlterSpatialReference => true;

        public void AlterSpatialReference(ISpatialReference spatialReference)
        {
            workspace.AlterSpatialReference(Name, spatialReference);
            sr = spatialReference;
            srid = spatialReference?.FactoryCode ?? 0;
        }
    }
}
