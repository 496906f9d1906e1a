// Part of the ArcObjects geoprocessing stand-in (Geoprocessing.cs): the tools the project runs, over the stored
// classes of the geodatabase stand-in, with the geometry stand-in's overlays (NetTopologySuite on the spatial
// reference's grid). Inputs and outputs are catalog paths ("<workspace>\Name", "<workspace>/Dataset/Name", a .shp),
// feature classes, or value tables of them; a bare output name goes into the first input's workspace (the stand-in
// has no workspace environment). Outputs take the first input's spatial reference. Output fields follow the tools:
// Intersect adds FID_<input> and renames a repeated name to NAME_1, NAME_2 ...; Buffer adds BUFF_DIST and ORIG_FID,
// MultipartToSinglepart ORIG_FID; Dissolve keeps the dissolve fields; CheckGeometry writes CLASS, FEATURE_ID and
// PROBLEM; PolygonNeighbors src_/nbr_ pairs, LENGTH (shared boundary) and NODE_COUNT (contacts at single points).
// Buffer takes a distance in the linear unit of a projected system; CalculateField needs an expression language,
// which is not here: it fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using AT = ESRI.ArcGIS.AnalysisTools;
using DM = ESRI.ArcGIS.DataManagementTools;
using CT = ESRI.ArcGIS.ConversionTools;

namespace ESRI.ArcGIS.Geoprocessing
{
    /// <summary>Catalog paths: the workspace they lie in and the dataset names below it.</summary>
    internal static class GpData
    {
        public static (IWorkspace Workspace, List<string> Names) Locate(string path)
        {
            var names = new List<string>();
            string p = path.Replace('\\', '/');
            while (true)
            {
                string t = p.TrimEnd('/');
                if (t.Length == 0 && p.Length > 0) t = "/";
                if (t.Length > 0 && (File.Exists(t) || Directory.Exists(t))) { p = t; break; }
                int i = t.LastIndexOf('/');
                if (i < 0) { if (t.Length > 0) names.Insert(0, t); return (null, names); }
                names.Insert(0, t.Substring(i + 1));
                p = t.Substring(0, i + 1);
            }
            IWorkspaceFactory factory;
            string ext = Path.GetExtension(p).ToLowerInvariant();
            if (File.Exists(p) && ext == ".shp")
            {
                names.Insert(0, Path.GetFileName(p));
                p = Path.GetDirectoryName(p);
                factory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
            }
            else if (File.Exists(p)) factory = ext == ".mdb" || ext == ".accdb" ? new AccessWorkspaceFactoryClass() : (IWorkspaceFactory)new SqlWorkspaceFactoryClass();
            else if (ext == ".gdb") factory = new FileGDBWorkspaceFactoryClass();
            else factory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
            if (factory is ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass)
                names = names.Select(n => n.EndsWith(".shp", StringComparison.OrdinalIgnoreCase) ? n.Substring(0, n.Length - 4) : n).ToList();
            return (factory.OpenFromFile(p, 0), names);
        }

        /// <summary>The dataset a GP value names: a dataset object itself, a result's output, or a catalog path.</summary>
        public static object Open(object value)
        {
            switch (value)
            {
                case IDataset dataset: return dataset;
                case IGeoProcessorResult result: return Open(result.ReturnValue);
                case string path:
                    var (ws, names) = Locate(path);
                    if (ws == null) throw GpTools.Fail("The dataset '" + path + "' does not exist.");
                    return names.Count == 0 ? (object)ws : ((IFeatureWorkspace)ws).OpenTable(names[names.Count - 1]);
                default: throw GpTools.Fail("'" + value + "' is not a dataset.");
            }
        }
    }

    internal static class GpTools
    {
        public static COMException Fail(string message) => Gdb.Error(message);

        /// <summary>Runs a tool and returns the catalog path of its output.</summary>
        public static string Run(ESRI.ArcGIS.Geoprocessor.IGPProcess tool, bool overwrite)
        {
            switch (tool)
            {
                case CT.FeatureClassToFeatureClass t: return Copy(t.in_features, Text(t.out_path, "").TrimEnd('/', '\\') + "/" + Text(t.out_name, ""), null, overwrite);
                case AT.Select t: return Copy(t.in_features, t.out_feature_class, Text(t.where_clause, ""), overwrite);
                // cluster_tolerance is never read for Intersect, nor for Erase below, where ArcGIS
                // snaps vertices that lie within it. A value given still runs, at the grid of the
                // spatial reference.
                case AT.Intersect t: return Intersect(Inputs(t.in_features), t.out_feature_class, Text(t.join_attributes, "ALL").ToUpperInvariant(), Text(t.output_type, "INPUT").ToUpperInvariant(), overwrite);
                case AT.Erase t: return Erase(Input(t.in_features), Input(t.erase_features), t.out_feature_class, overwrite);
                case DM.MultipartToSinglepart t: return Singlepart(Input(t.in_features), t.out_feature_class, overwrite);
                case AT.Buffer t: return Buffer(t, overwrite);
                case DM.Dissolve t: return Dissolve(Input(t.in_features), t.out_feature_class, Text(t.dissolve_field, ""), Text(t.multi_part, "true"), overwrite);
                case DM.CheckGeometry t: return CheckGeometry(t.in_features, t.out_table, overwrite);
                case AT.PolygonNeighbors t: return Neighbors(Input(t.in_features), t.out_table, Text(t.in_fields, ""), overwrite);
                case DM.CalculateField _: throw Fail("CalculateField needs an expression language (Python or VBScript), which the stand-in does not have.");
                default: throw Fail("The stand-in has no tool " + tool.ToolName + ".");
            }
        }

        #region Reading
        private static string Text(object value, string empty) => value == null ? empty : Convert.ToString(value, CultureInfo.InvariantCulture);

        private static IFeatureClass Input(object value) =>
            (value == null ? null : GpData.Open(value)) as IFeatureClass ?? throw Fail("Input features: '" + value + "' is not a feature class.");

        private static List<IFeatureClass> Inputs(object value)
        {
            switch (value)
            {
                case GpValueTableObjectClass table: return table.Rows.Select(Input).ToList();
                case string s when s.Contains(';'): return s.Split(';').Where(p => p.Trim().Length > 0).Select(p => Input(p.Trim())).ToList();
                default: return new List<IFeatureClass> { Input(value) };
            }
        }

        private sealed class Feat { public int Oid; public IGeometry Shape; public object[] Values; }

        /// <summary>The features (shape in <paramref name="sr"/> when given, null when empty) with their values.</summary>
        private static List<Feat> Read(IFeatureClass fc, ISpatialReference sr, string where = null)
        {
            var list = new List<Feat>();
            var filter = string.IsNullOrWhiteSpace(where) ? null : new QueryFilter { WhereClause = where };
            var cursor = fc.Search(filter, false);
            int n = fc.Fields.FieldCount;
            for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
            {
                var shape = f.Shape == null || f.Shape.IsEmpty ? null : f.ShapeCopy;
                if (shape != null && sr != null) shape.Project(sr);
                list.Add(new Feat { Oid = f.OID, Shape = shape, Values = Enumerable.Range(0, n).Select(f.get_Value).ToArray() });
            }
            return list;
        }

        private static ISpatialReference Sr(IFeatureClass fc) => ((IGeoDataset)fc).SpatialReference;

        private static bool Near(IGeometry a, IGeometry b)
        {
            IEnvelope x = a.Envelope, y = b.Envelope;
            return x.XMin <= y.XMax && y.XMin <= x.XMax && x.YMin <= y.YMax && y.YMin <= x.YMax;
        }

        private static ITopologicalOperator Topo(IGeometry g) => (ITopologicalOperator)g;

        /// <summary>The single parts of a geometry: polygons with their holes, paths, points.</summary>
        private static IEnumerable<IGeometry> Parts(IGeometry g, esriGeometryType type)
        {
            var nts = NtsBridge.ToNts(g);
            for (int i = 0; i < nts.NumGeometries; i++)
                if (!nts.GetGeometryN(i).IsEmpty) yield return NtsBridge.FromNts(nts.GetGeometryN(i), type, g.SpatialReference);
        }
        #endregion

        #region Writing
        /// <summary>The attribute fields of an output, with unique names.</summary>
        private sealed class Schema
        {
            public readonly List<IField> Fields = new List<IField>();

            public int Add(string name, esriFieldType type, IField like = null)
            {
                string unique = name;
                for (int k = 1; Fields.Any(f => f.Name.Equals(unique, StringComparison.OrdinalIgnoreCase)) || IsReserved(unique); k++) unique = name + "_" + k;
                var field = new FieldClass { Name_2 = unique, Type_2 = type };
                if (like != null) { field.AliasName_2 = like.AliasName == like.Name ? unique : like.AliasName; field.Length_2 = like.Length; }
                Fields.Add(field);
                return Fields.Count - 1;
            }

            private static bool IsReserved(string name) => new[] { "OBJECTID", "SHAPE", "SHAPE_Length", "SHAPE_Area" }.Contains(name, StringComparer.OrdinalIgnoreCase);

            /// <summary>Adds the attribute fields of a class; returns, per field of the class, its index here (-1 when left out).</summary>
            public int[] AddFrom(IFields fields) => Enumerable.Range(0, fields.FieldCount).Select(i =>
            {
                var f = fields.get_Field(i);
                bool attribute = f.Editable && f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry;
                return attribute ? Add(f.Name, f.Type, f) : -1;
            }).ToArray();

            public object[] Values(object[] into, object[] values, int[] map)
            {
                for (int i = 0; i < map.Length; i++) if (map[i] >= 0) into[map[i]] = values[i];
                return into;
            }

            public object[] New() => new object[Fields.Count];
        }

        /// <summary>Rows written into a new output table or feature class.</summary>
        private sealed class Output
        {
            public string Path;
            private ITable table;
            private ICursor cursor;
            private int shapeIndex = -1;
            private int[] index;
            private ISpatialReference sr;

            /// <summary>Creates the output (replacing an existing one when overwriting is on); null type makes a table.</summary>
            public Output(object outPath, bool overwrite, IFeatureClass near, Schema schema, esriGeometryType? type, ISpatialReference spatialReference)
            {
                string path = outPath as string;
                if (string.IsNullOrWhiteSpace(path)) throw Fail("The output must be a catalog path.");
                var (ws, names) = GpData.Locate(path);
                if (ws == null && near != null && names.Count == 1) ws = ((IDataset)near).Workspace;
                if (ws == null || names.Count == 0 || names.Count > 2) throw Fail("The output '" + path + "' is not in a workspace.");
                var fws = (IFeatureWorkspace)ws;
                string name = names[names.Count - 1];
                ITable existing = null;
                try { existing = fws.OpenTable(name); } catch (COMException) { }
                if (existing != null)
                {
                    if (!overwrite) throw Fail("ERROR 000725: Output '" + path + "' already exists.");
                    ((IDataset)existing).Delete();
                }
                var fields = new FieldsClass();
                fields.AddField(new FieldClass { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
                if (type != null)
                {
                    var def = new GeometryDefClass { GeometryType_2 = type.Value, SpatialReference_2 = spatialReference };
                    fields.AddField(new FieldClass { Name_2 = "SHAPE", Type_2 = esriFieldType.esriFieldTypeGeometry, GeometryDef_2 = def });
                }
                foreach (var f in schema.Fields) fields.AddField(f);
                if (type == null) table = fws.CreateTable(name, fields, null, null, "");
                else if (names.Count == 2) table = (ITable)fws.OpenFeatureDataset(names[0]).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                else table = (ITable)fws.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                Path = ws.PathName + "/" + string.Join("/", names);
                if (table is IFeatureClass fc) { shapeIndex = fc.FindField(fc.ShapeFieldName); sr = Sr(fc); }
                index = schema.Fields.Select(f => table.FindField(f.Name)).ToArray();
                cursor = table.Insert(true);
            }

            public void Add(IGeometry shape, object[] values)
            {
                var row = table.CreateRowBuffer();
                if (shapeIndex >= 0)
                {
                    if (shape != null && sr != null && shape.SpatialReference != null && shape.SpatialReference.FactoryCode != sr.FactoryCode) shape.Project(sr);
                    row.set_Value(shapeIndex, shape);
                }
                for (int i = 0; i < index.Length; i++) if (index[i] >= 0 && values[i] != null) row.set_Value(index[i], values[i]);
                cursor.InsertRow(row);
            }

            public string Done()
            {
                cursor.Flush();
                return Path;
            }
        }
        #endregion

        #region Tools
        /// <summary>FeatureClassToFeatureClass and Select: the features (where the clause holds) with all their fields.</summary>
        private static string Copy(object input, object output, string where, bool overwrite)
        {
            var fc = Input(input);
            var schema = new Schema();
            var map = schema.AddFrom(fc.Fields);
            var features = Read(fc, null, where);
            var o = new Output(output, overwrite, fc, schema, fc.ShapeType, Sr(fc));
            foreach (var f in features) o.Add(f.Shape, schema.Values(schema.New(), f.Values, map));
            return o.Done();
        }

        private static int Dim(esriGeometryType type) =>
            type == esriGeometryType.esriGeometryPolygon || type == esriGeometryType.esriGeometryEnvelope ? 2 : type == esriGeometryType.esriGeometryPolyline ? 1 : 0;

        /// <summary>The parts that lie in every input, of the lowest input dimension (or the asked one), with the inputs' fields.</summary>
        private static string Intersect(List<IFeatureClass> inputs, object output, string join, string outputType, bool overwrite)
        {
            // ArcGIS Intersect also takes a single input and returns where that input's own
            // features overlap. Here one input fails.
            if (inputs.Count < 2) throw Fail("Intersect: the stand-in intersects two or more inputs.");
            var sr = Sr(inputs[0]);
            int dim = outputType == "LINE" ? 1 : outputType == "POINT" ? 0 : inputs.Min(fc => Dim(fc.ShapeType));
            var dimension = dim == 2 ? esriGeometryDimension.esriGeometry2Dimension : dim == 1 ? esriGeometryDimension.esriGeometry1Dimension : esriGeometryDimension.esriGeometry0Dimension;
            var schema = new Schema();
            var fids = new List<int>();
            var maps = new List<int[]>();
            foreach (var fc in inputs)
            {
                fids.Add(join == "NO_FID" ? -1 : schema.Add("FID_" + ((IDataset)fc).Name, esriFieldType.esriFieldTypeInteger));
                maps.Add(join == "ONLY_FID" ? new int[0] : schema.AddFrom(fc.Fields));
            }
            object[] With(object[] values, Feat f, int k)
            {
                if (fids[k] >= 0) values[fids[k]] = f.Oid;
                return schema.Values(values, f.Values, maps[k]);
            }
            var pieces = Read(inputs[0], sr).Where(f => f.Shape != null).Select(f => (Shape: f.Shape, Values: With(schema.New(), f, 0))).ToList();
            for (int k = 1; k < inputs.Count; k++)
            {
                var others = Read(inputs[k], sr).Where(f => f.Shape != null).ToList();
                var next = new List<(IGeometry Shape, object[] Values)>();
                foreach (var p in pieces)
                    foreach (var f in others.Where(f => Near(p.Shape, f.Shape)))
                    {
                        var g = Topo(p.Shape).Intersect(f.Shape, dimension);
                        if (!g.IsEmpty) next.Add((g, With((object[])p.Values.Clone(), f, k)));
                    }
                pieces = next;
            }
            var type = dim == 2 ? esriGeometryType.esriGeometryPolygon : dim == 1 ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryMultipoint;
            var o = new Output(output, overwrite, inputs[0], schema, type, sr);
            foreach (var p in pieces) o.Add(p.Shape, p.Values);
            return o.Done();
        }

        /// <summary>The input features less every erase feature; features erased entirely are left out.</summary>
        private static string Erase(IFeatureClass input, IFeatureClass erase, object output, bool overwrite)
        {
            var sr = Sr(input);
            var schema = new Schema();
            var map = schema.AddFrom(input.Fields);
            var cutters = Read(erase, sr).Where(f => f.Shape != null).ToList();
            var kept = new List<(IGeometry, object[])>();
            foreach (var f in Read(input, sr).Where(f => f.Shape != null))
            {
                var g = f.Shape;
                foreach (var c in cutters.Where(c => Near(f.Shape, c.Shape))) g = Topo(g).Difference(c.Shape);
                if (!g.IsEmpty) kept.Add((g, schema.Values(schema.New(), f.Values, map)));
            }
            var o = new Output(output, overwrite, input, schema, input.ShapeType, sr);
            foreach (var (g, values) in kept) o.Add(g, values);
            return o.Done();
        }

        private static esriGeometryType SingleType(esriGeometryType type) => type == esriGeometryType.esriGeometryMultipoint ? esriGeometryType.esriGeometryPoint : type;

        /// <summary>One feature per part (polygon with its holes, path, point), with ORIG_FID.</summary>
        private static string Singlepart(IFeatureClass input, object output, bool overwrite)
        {
            var schema = new Schema();
            var map = schema.AddFrom(input.Fields);
            int orig = schema.Add("ORIG_FID", esriFieldType.esriFieldTypeInteger);
            var type = SingleType(input.ShapeType);
            var features = Read(input, null).Where(f => f.Shape != null).ToList();
            var o = new Output(output, overwrite, input, schema, type, Sr(input));
            foreach (var f in features)
                foreach (var part in Parts(f.Shape, type))
                {
                    var values = schema.Values(schema.New(), f.Values, map);
                    values[orig] = f.Oid;
                    o.Add(part, values);
                }
            return o.Done();
        }

        /// <summary>
        /// The factor turns the given unit into metres, and the product goes straight to the
        /// buffer, so Kilometers is right only where the projected system's linear unit is the
        /// metre. ArcGIS converts any unit to the system's own unit. It also accepts Feet, Miles
        /// and the like, and a field name in place of a number, which all fail here. A bare number
        /// (the "" key) is taken in the system's own unit in both.
        /// </summary>
        private static readonly Dictionary<string, double> Metres = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            { "", 1 }, { "Meters", 1 }, { "Kilometers", 1000 }
        };

        /// <summary>A buffer of a fixed distance around each feature (dissolve NONE, full sides, round ends), with BUFF_DIST and ORIG_FID.</summary>
        private static string Buffer(AT.Buffer t, bool overwrite)
        {
            var input = Input(t.in_features);
            if (!(Sr(input) is IProjectedCoordinateSystem)) throw Fail("Buffer: the stand-in buffers features of a projected coordinate system.");
            string[] words = Text(t.buffer_distance_or_field, "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !double.TryParse(words[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double distance)
                && !double.TryParse(words[0], NumberStyles.Float, CultureInfo.CurrentCulture, out distance))
                throw Fail("Buffer: the distance '" + t.buffer_distance_or_field + "' is not a number with a linear unit.");
            if (!Metres.TryGetValue(words.Length > 1 ? words[1].Trim() : "", out double unit)) throw Fail("Buffer: unknown unit '" + words[1] + "'.");
            // line_side and line_end_type are never read, so LEFT, RIGHT, OUTSIDE_ONLY or FLAT
            // still give full buffers with round ends, where ArcGIS honours them. Dissolve ALL or
            // LIST fails here instead of merging the buffers.
            if (!string.Equals(Text(t.dissolve_option, "NONE"), "NONE", StringComparison.OrdinalIgnoreCase)) throw Fail("Buffer: the stand-in does not dissolve buffers.");
            var schema = new Schema();
            var map = schema.AddFrom(input.Fields);
            int dist = schema.Add("BUFF_DIST", esriFieldType.esriFieldTypeDouble), orig = schema.Add("ORIG_FID", esriFieldType.esriFieldTypeInteger);
            var features = Read(input, null).Where(f => f.Shape != null).ToList();
            var o = new Output(t.out_feature_class, overwrite, input, schema, esriGeometryType.esriGeometryPolygon, Sr(input));
            foreach (var f in features)
            {
                var values = schema.Values(schema.New(), f.Values, map);
                values[dist] = distance * unit;
                values[orig] = f.Oid;
                o.Add(Topo(f.Shape).Buffer(distance * unit), values);
            }
            return o.Done();
        }

        /// <summary>The union of the features sharing the values of the dissolve fields (";"-separated), single parts unless multi_part.</summary>
        private static string Dissolve(IFeatureClass input, object output, string dissolveFields, string multiPart, bool overwrite)
        {
            var names = dissolveFields.Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            var indexes = names.Select(n => input.FindField(n) >= 0 ? input.FindField(n) : throw Fail("Dissolve: no field '" + n + "' in the input.")).ToList();
            var schema = new Schema();
            foreach (int i in indexes) schema.Add(input.Fields.get_Field(i).Name, input.Fields.get_Field(i).Type, input.Fields.get_Field(i));
            var groups = new Dictionary<string, (object[] Values, IGeometry Shape)>();
            var order = new List<string>();
            foreach (var f in Read(input, null).Where(f => f.Shape != null))
            {
                string key = string.Join("\u0001", indexes.Select(i => f.Values[i] is DBNull ? "\u0000" : Convert.ToString(f.Values[i], CultureInfo.InvariantCulture)));
                if (groups.TryGetValue(key, out var g)) groups[key] = (g.Values, Topo(g.Shape).Union(f.Shape));
                else { groups[key] = (indexes.Select(i => f.Values[i]).ToArray(), f.Shape); order.Add(key); }
            }
            bool single = multiPart.Equals("false", StringComparison.OrdinalIgnoreCase) || multiPart.Equals("SINGLE_PART", StringComparison.OrdinalIgnoreCase);
            var type = single ? SingleType(input.ShapeType) : input.ShapeType;
            var o = new Output(output, overwrite, input, schema, type, Sr(input));
            foreach (var key in order)
                foreach (var part in single ? Parts(groups[key].Shape, type) : new[] { groups[key].Shape })
                    o.Add(part, (object[])groups[key].Values.Clone());
            return o.Done();
        }

        private static readonly Dictionary<esriNonSimpleReasonEnum, string> Problems = new Dictionary<esriNonSimpleReasonEnum, string>
        {
            { esriNonSimpleReasonEnum.esriNonSimpleSelfIntersections, "self intersections" },
            { esriNonSimpleReasonEnum.esriNonSimpleShortSegments, "short segment" },
            { esriNonSimpleReasonEnum.esriNonSimpleRingOrientation, "incorrect ring ordering" },
            { esriNonSimpleReasonEnum.esriNonSimpleSegmentOrientation, "incorrect segment orientation" },
            { esriNonSimpleReasonEnum.esriNonSimpleUnclosedRing, "unclosed rings" },
            { esriNonSimpleReasonEnum.esriNonSimpleEmptyPart, "empty parts" },
            { esriNonSimpleReasonEnum.esriNonSimpleDuplicateVertex, "duplicate vertex" },
            { esriNonSimpleReasonEnum.esriNonSimpleMismatchedAttributes, "mismatched attributes" },
            { esriNonSimpleReasonEnum.esriNonSimpleDiscontinuousParts, "discontinuous parts" },
            { esriNonSimpleReasonEnum.esriNonSimpleEmptyZValues, "empty Z values" },
        };

        /// <summary>A table of the features whose shape is empty or not simple: CLASS, FEATURE_ID, PROBLEM.</summary>
        private static string CheckGeometry(object input, object output, bool overwrite)
        {
            var fc = Input(input);
            var schema = new Schema();
            schema.Add("CLASS", esriFieldType.esriFieldTypeString);
            schema.Add("FEATURE_ID", esriFieldType.esriFieldTypeInteger);
            schema.Add("PROBLEM", esriFieldType.esriFieldTypeString);
            string name = input as string ?? ((IDataset)fc).Name;
            var rows = new List<object[]>();
            foreach (var f in Read(fc, null))
            {
                var reason = esriNonSimpleReasonEnum.esriNonSimpleOK;
                if (f.Shape != null) ((ITopologicalOperator3)f.Shape).get_IsSimpleEx(out reason);
                if (f.Shape == null) rows.Add(new object[] { name, f.Oid, "null geometry" });
                else if (reason != esriNonSimpleReasonEnum.esriNonSimpleOK) rows.Add(new object[] { name, f.Oid, Problems.TryGetValue(reason, out var p) ? p : reason.ToString() });
            }
            var o = new Output(output, overwrite, fc, schema, null, null);
            foreach (var r in rows) o.Add(null, r);
            return o.Done();
        }

        /// <summary>
        /// A table of the ordered pairs of polygons whose boundaries meet: src_/nbr_ values of the fields (";"-separated,
        /// OBJECTID when none), LENGTH of the shared boundary and NODE_COUNT of the single points where they touch.
        /// </summary>
        private static string Neighbors(IFeatureClass input, object output, string inFields, bool overwrite)
        {
            var names = inFields.Split(';').Select(n => n.Trim()).Where(n => n.Length > 0).DefaultIfEmpty(input.OIDFieldName).ToList();
            var indexes = names.Select(n => input.FindField(n) >= 0 ? input.FindField(n) : throw Fail("PolygonNeighbors: no field '" + n + "' in the input.")).ToList();
            var schema = new Schema();
            foreach (var prefix in new[] { "src_", "nbr_" })
                foreach (int i in indexes)
                {
                    var f = input.Fields.get_Field(i);
                    schema.Add(prefix + f.Name, f.Type == esriFieldType.esriFieldTypeOID ? esriFieldType.esriFieldTypeInteger : f.Type, f);
                }
            int length = schema.Add("LENGTH", esriFieldType.esriFieldTypeDouble), nodes = schema.Add("NODE_COUNT", esriFieldType.esriFieldTypeInteger);
            var features = Read(input, null).Where(f => f.Shape != null).ToList();
            var rows = new List<object[]>();
            foreach (var a in features)
                foreach (var b in features.Where(b => b != a && Near(a.Shape, b.Shape)))
                {
                    double shared = ((ICurve)Topo(a.Shape).Intersect(b.Shape, esriGeometryDimension.esriGeometry1Dimension)).Length;
                    int points = ((IPointCollection)Topo(a.Shape).Intersect(b.Shape, esriGeometryDimension.esriGeometry0Dimension)).PointCount;
                    if (shared <= 0 && points == 0) continue;
                    var values = schema.New();
                    for (int k = 0; k < indexes.Count; k++)
                    {
                        values[k] = a.Values[indexes[k]];
                        values[indexes.Count + k] = b.Values[indexes[k]];
                    }
                    values[length] = shared;
                    values[nodes] = points;
                    rows.Add(values);
                }
            var o = new Output(output, overwrite, input, schema, null, null);
            foreach (var r in rows) o.Add(null, r);
            return o.Done();
        }
        #endregion
    }
}
