// Stand-in for ArcObjects' shapefile workspace: a folder of .shp/.dbf/.prj files, read and written with
// NetTopologySuite.IO.Esri.Shapefile. On opening, each shapefile is loaded into an in-memory SQLite database (so where
// clauses run in SQLite, as in the other workspaces); after every change a class is written back to its files.
// OIDs are FID from 0; a .prj gives the spatial reference by its EPSG authority or else by the name of a system the
// geometry stand-in knows (SpatialReferences.cs); the .prj written is that system's Esri WKT.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Loads every .shp in the folder into an in-memory SQLite database at construction, in ordinal
    /// name order, with the loading flag keeping Changed and Removed from touching files meanwhile.
    /// After that, each change to a feature class deletes its files and writes the whole class
    /// again from the database. Field names are cut to ten characters and text is written as UTF-8.
    /// </summary>
    internal sealed class ShapefileWorkspace : SqliteWorkspace
    {
        private readonly SQLiteConnection memory;
        private readonly bool loading;

        public ShapefileWorkspace(string folder, IWorkspaceFactory factory) : base(":memory:", folder, factory)
        {
            memory = new SQLiteConnection("Data Source=:memory:");
            memory.Open();
            EnsureSchema();
            loading = true;
            foreach (var shp in Directory.GetFiles(folder, "*.shp").OrderBy(f => f, StringComparer.Ordinal)) Import(shp);
            loading = false;
        }

        protected override SQLiteConnection Persistent => memory;

        // Lets .dbf files in the code pages Chinese data uses (e.g. GBK, named by .cpg or the language driver) be read.
        static ShapefileWorkspace() { System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); }

        private static readonly Dictionary<ShapeType, esriGeometryType> Types = new Dictionary<ShapeType, esriGeometryType>
        {
            { ShapeType.Point, esriGeometryType.esriGeometryPoint }, { ShapeType.MultiPoint, esriGeometryType.esriGeometryMultipoint },
            { ShapeType.PolyLine, esriGeometryType.esriGeometryPolyline }, { ShapeType.Polygon, esriGeometryType.esriGeometryPolygon }
        };

        private void Import(string shp)
        {
            using (var reader = Shapefile.OpenRead(shp))
            {
                string type = reader.ShapeType.ToString();
                // The shape type is matched by name prefix, so a PolygonZ or PointM file reads as
                // the plain type with Z and M dropped, and a type with no match, such as
                // MultiPatch, is skipped; ArcObjects opens these with their Z, M and multipatch
                // geometry.
                var shapeType = Types.Where(t => type.StartsWith(t.Key.ToString(), StringComparison.Ordinal)).Select(t => t.Value).LastOrDefault();
                if (shapeType == esriGeometryType.esriGeometryNull) return;
                var sr = Gdb.SpatialReference(Wkid(reader.Projection));
                var fields = new FieldsClass();
                fields.AddField(new FieldClass { Name_2 = "FID", Type_2 = esriFieldType.esriFieldTypeOID });
                fields.AddField(new FieldClass
                {
                    Name_2 = "Shape", Type_2 = esriFieldType.esriFieldTypeGeometry,
                    GeometryDef_2 = new GeometryDefClass { GeometryType_2 = shapeType, SpatialReference_2 = sr }
                });
                foreach (var f in reader.Fields)
                    fields.AddField(new FieldClass { Name_2 = f.Name, Type_2 = FieldType(f), Length_2 = f.Length });
                var table = CreateClass(Path.GetFileNameWithoutExtension(shp), fields, null, null, true);
                int fid = 0;
                while (reader.Read(out bool deleted))
                {
                    if (deleted) continue;
                    var shape = reader.Geometry == null || reader.Geometry.IsEmpty ? null : NtsBridge.FromNts(reader.Geometry, shapeType, sr);
                    var values = new object[] { null, shape }.Concat(reader.Fields.Select(f => f.Value)).ToArray();
                    // Deleted records are skipped without using up a number, so the FIDs given
                    // here count only the records kept.
                    table.Write(memory, fid++, i => values[i], insert: true);
                }
            }
        }

        private static esriFieldType FieldType(DbfField f)
        {
            switch (f.FieldType)
            {
                case DbfType.Numeric: return f.NumericScale == 0 && f.Length <= 9 ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeDouble;
                case DbfType.Float: return esriFieldType.esriFieldTypeDouble;
                case DbfType.Date: return esriFieldType.esriFieldTypeDate;
                case DbfType.Logical: return esriFieldType.esriFieldTypeSmallInteger;
                default: return esriFieldType.esriFieldTypeString;
            }
        }

        internal override void Changed(GdbTable table)
        {
            if (loading || !(table is GdbFeatureClass fc)) return;
            var dbf = new List<DbfField>();
            var columns = new List<int>();
            for (int i = 0; i < fc.Defs.Count; i++)
            {
                var d = fc.Defs[i];
                string name = d.Name.Length > 10 ? d.Name.Substring(0, 10) : d.Name;
                switch (d.Type)
                {
                    case esriFieldType.esriFieldTypeOID:
                    case esriFieldType.esriFieldTypeGeometry:
                    case esriFieldType.esriFieldTypeBlob:
                    case esriFieldType.esriFieldTypeRaster: continue;
                    case esriFieldType.esriFieldTypeSmallInteger:
                    case esriFieldType.esriFieldTypeInteger: dbf.AddNumericInt32Field(name); break;
                    case esriFieldType.esriFieldTypeSingle:
                    case esriFieldType.esriFieldTypeDouble: dbf.AddNumericDoubleField(name); break;
                    case esriFieldType.esriFieldTypeDate: dbf.AddDateField(name); break;
                    default: dbf.AddCharacterField(name, d.Length > 0 && d.Length < 254 ? d.Length : 254); break;
                }
                columns.Add(i);
            }
            var shapeType = Types.First(t => t.Value == fc.ShapeType).Key;
            var options = new ShapefileWriterOptions(shapeType, dbf.ToArray()) { Encoding = System.Text.Encoding.UTF8, Projection = Prj(fc.SpatialReference) };
            Removed(fc.Name);
            var empty = NtsBridge.ToNts(NtsBridge.FromNts(NtsBridge.Factory.CreateGeometryCollection(), fc.ShapeType, null));
            using (var writer = Shapefile.OpenWrite(Path.Combine(PathName, fc.Name + ".shp"), options))
                foreach (GdbFeature f in fc.Select(null))
                {
                    writer.Geometry = f.NtsShape ?? empty;
                    for (int k = 0; k < columns.Count; k++)
                    {
                        var v = f.get_Value(columns[k]);
                        dbf[k].Value = v is DBNull ? null : v is short s ? (int)s : v is float x ? (double)x : v;
                    }
                    writer.Write();
                }
        }

        internal override void Removed(string name)
        {
            if (loading) return;
            foreach (var ext in new[] { ".shp", ".shx", ".dbf", ".prj", ".cpg" })
                File.Delete(Path.Combine(PathName, name + ext));
        }

        /// <summary>The wkid a .prj names: its (outermost) EPSG authority, or the known system of that name; 0 if none.</summary>
        private static int Wkid(string prj)
        {
            if (string.IsNullOrWhiteSpace(prj)) return 0;
            var authority = Regex.Matches(prj, @"AUTHORITY\[\s*""EPSG""\s*,\s*""?(\d+)""?\s*\]", RegexOptions.IgnoreCase);
            if (authority.Count > 0) return int.Parse(authority[authority.Count - 1].Groups[1].Value, CultureInfo.InvariantCulture);
            string name = Regex.Match(prj, @"^\s*(?:PROJCS|GEOGCS)\[\s*""([^""]+)""").Groups[1].Value;
            var codes = new[] { 4490, 4610, 4214, 4326 }.Concat(Enumerable.Range(4513, 42)).Concat(Enumerable.Range(2349, 42)).Concat(Enumerable.Range(2401, 42));
            return codes.FirstOrDefault(c => SpatialReferenceTable.Create(c)?.Name.Equals(name, StringComparison.OrdinalIgnoreCase) == true);
        }

        /// <summary>The .prj text: the system's Esri WKT.</summary>
        private static string Prj(ISpatialReference sr) => (sr as SpatialReferenceBase)?.Wkt;
    }
}
