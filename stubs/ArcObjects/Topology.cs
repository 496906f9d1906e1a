// Stand-in for ArcObjects geodatabase topology (ITopologyContainer2 on a feature dataset, ITopology,
// ITopologyRuleContainer, IErrorFeatureContainer, topology error features), written from the callers in
// src/CheckHelper/DataCheckTopologyHelper.cs. A topology is an item of its feature dataset in GDB_Items (so name
// checks, Subsets and Delete go through the workspace); its classes, rules, dirty area and error features live in
// the topology object while the workspace lives. Validation tests esriTRTAreaNoOverlap with NetTopologySuite: one
// error feature per pair of features of the origin class whose interiors overlap (origin = lower OID, destination =
// the other, shape = the overlap), overlaps thinner than the cluster tolerance left out. Other rule types are held
// and validate without errors. Adding classes or rules and deleting the topology need the exclusive schema lock on the
// feature dataset, as in ArcObjects.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.Geometries;
using NtsGeometry = NetTopologySuite.Geometries.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    internal sealed partial class GdbFeatureDataset : ITopologyContainer2, ISchemaLock
    {
        /// <summary>
        /// Classes, rules, dirty area and error features are held only in the GdbTopology object
        /// the workspace caches, so they are lost once the workspace forgets it (StopEditing over a
        /// file connection clears that cache), whereas ArcObjects stores them in the geodatabase.
        /// </summary>
        public double DefaultClusterTolerance => (SpatialReference as ISpatialReferenceTolerance)?.XYTolerance ?? 0.001;

        public ITopology get_TopologyByName(string name)
        {
            var item = workspace.Item(name);
            if (item == null || item.Type != esriDatasetType.esriDTTopology || !Name.Equals(item.FeatureDataset, StringComparison.OrdinalIgnoreCase))
                throw Gdb.Error("The topology '" + name + "' was not found in the feature dataset '" + Name + "'.");
            return (ITopology)workspace.OpenItem(item.Name);
        }

        /// <summary>
        /// maxGeneratedErrorCount and configurationKeyword are ignored, so validation here never
        /// stops at an error count, as ArcObjects does when the limit is positive.
        /// </summary>
        public ITopology CreateTopology(string name, double clusterTolerance, int maxGeneratedErrorCount, string configurationKeyword)
        {
            if (string.IsNullOrWhiteSpace(name) || workspace.Item(name) != null)
                throw Gdb.Error("Cannot create the topology '" + name + "': the name is empty or taken.");
            workspace.Exec("INSERT INTO GDB_Items (Name, DatasetType, FeatureDataset, SRID) VALUES (@p0,@p1,@p2,@p3)",
                name, (int)esriDatasetType.esriDTTopology, Name, SpatialReference?.FactoryCode ?? 0);
            var topology = (GdbTopology)workspace.OpenItem(name);
            topology.ClusterTolerance = clusterTolerance > 0 ? clusterTolerance : DefaultClusterTolerance;
            return topology;
        }

        /// <summary>Schema locks: only whether this process holds the exclusive lock is kept (the topology's schema changes need it).</summary>
        public void ChangeSchemaLock(esriSchemaLock schemaLock) { Exclusive = schemaLock == esriSchemaLock.esriExclusiveSchemaLock; }

        internal bool Exclusive;
    }

    internal sealed class GdbTopology : ITopology, ITopologyRuleContainer, IErrorFeatureContainer, IGeoDataset, IDataset
    {
        private readonly SqliteWorkspace ws;
        private readonly string datasetName;
        private readonly List<GdbFeatureClass> classes = new List<GdbFeatureClass>();
        private readonly List<ITopologyRule> rules = new List<ITopologyRule>();
        private readonly List<TopologyErrorFeature> errors = new List<TopologyErrorFeature>();
        private NtsGeometry dirty = NtsBridge.Factory.CreatePolygon();
        private int lastErrorId;

        internal double ClusterTolerance;

        public GdbTopology(SqliteWorkspace workspace, GdbItem item) { ws = workspace; Name = item.Name; datasetName = item.FeatureDataset; }

        public IFeatureDataset FeatureDataset => ws.OpenFeatureDataset(datasetName);
        public ISpatialReference SpatialReference => ((IGeoDataset)FeatureDataset).SpatialReference;

        public IEnvelope Extent
        {
            get
            {
                IEnvelope extent = new EnvelopeClass { SpatialReference = SpatialReference };
                foreach (var e in classes.Select(c => c.Extent).Where(e => !e.IsEmpty)) extent = GdbFeatureClass.Union(extent, e);
                return extent;
            }
        }

        private void NeedExclusiveLock()
        {
            if (!((GdbFeatureDataset)FeatureDataset).Exclusive)
                throw Gdb.Error("The topology '" + Name + "' cannot be changed without an exclusive schema lock on the feature dataset '" + datasetName + "'.");
        }

        private void Dirty(IEnvelope area) { if (!area.IsEmpty) dirty = dirty.Union(NtsBridge.ToNts(area)); }

        /// <summary>Adds a feature class of the topology's dataset; its extent becomes dirty.</summary>
        public void AddClass(IClass classToAdd, double weight, int xyRank, int zRank, bool eventNotificationOnValidate)
        {
            // Weight, XY and Z ranks and event notification are ignored: validation here never
            // moves vertices, unlike ArcObjects, where the ranks decide which features move when
            // validation clusters them.
            NeedExclusiveLock();
            var fc = classToAdd as GdbFeatureClass;
            if (fc == null || !datasetName.Equals(fc.FeatureDataset?.Name, StringComparison.OrdinalIgnoreCase))
                throw Gdb.Error("Only feature classes of the feature dataset '" + datasetName + "' can join its topology.");
            if (classes.Contains(fc)) throw Gdb.Error("The class '" + fc.Name + "' is already in the topology.");
            classes.Add(fc);
            Dirty(fc.Extent);
        }

        private bool Has(int classId) => classes.Any(c => c.FeatureClassID == classId);

        public bool get_CanAddRule(IRule rule) =>
            rule is ITopologyRule r && !rules.Contains(r) && Has(r.OriginClassID) && (r.DestinationClassID == 0 || Has(r.DestinationClassID));

        public void AddRule(IRule rule)
        {
            NeedExclusiveLock();
            if (!get_CanAddRule(rule)) throw Gdb.Error("The rule cannot be added to the topology '" + Name + "'.");
            rules.Add((ITopologyRule)rule);
            Dirty(Extent);
        }

        public IEnumRule Rules => new RuleEnum(rules);

        public IPolygon get_DirtyArea(IPolygon location)
        {
            var area = location == null || location.IsEmpty ? NtsBridge.Factory.CreatePolygon() : dirty.Intersection(NtsBridge.ToNts(location));
            return (IPolygon)NtsBridge.FromNts(area, esriGeometryType.esriGeometryPolygon, SpatialReference);
        }

        /// <summary>Rebuilds the error features inside the area (the whole dirty area when none is given) and cleans it.</summary>
        public IEnvelope ValidateTopology(IEnvelope areaToValidate)
        {
            var area = areaToValidate == null || areaToValidate.IsEmpty ? dirty.Envelope : NtsBridge.ToNts(areaToValidate);
            if (area.IsEmpty) return new EnvelopeClass { SpatialReference = SpatialReference };
            errors.RemoveAll(e => e.Nts.Intersects(area));
            foreach (var rule in rules.Where(r => r.TopologyRuleType == esriTopologyRuleType.esriTRTAreaNoOverlap))
            {
                var features = classes.First(c => c.FeatureClassID == rule.OriginClassID).Select(null).Cast<GdbFeature>()
                    .Select(f => (f.OID, Shape: f.NtsShape)).Where(f => f.Shape != null && f.Shape.Intersects(area)).ToList();
                for (int i = 0; i < features.Count; i++)
                    for (int j = i + 1; j < features.Count; j++)
                    {
                        var (a, b) = (features[i], features[j]);
                        if (!a.Shape.EnvelopeInternal.Intersects(b.Shape.EnvelopeInternal) || !a.Shape.Relate(b.Shape, "2********")) continue;
                        var overlap = Polygonal(a.Shape.Intersection(b.Shape));
                        if (overlap.IsEmpty || overlap.Buffer(-ClusterTolerance / 2).IsEmpty) continue;
                        var (origin, destination) = a.OID < b.OID ? (a.OID, b.OID) : (b.OID, a.OID);
                        errors.Add(new TopologyErrorFeature(++lastErrorId, rule, origin, destination, overlap, SpatialReference));
                    }
            }
            var validated = dirty.Intersection(area);
            dirty = dirty.Difference(area);
            var e = validated.EnvelopeInternal;
            return validated.IsEmpty ? new EnvelopeClass { SpatialReference = SpatialReference }
                : new EnvelopeClass { XMin = e.MinX, YMin = e.MinY, XMax = e.MaxX, YMax = e.MaxY, SpatialReference = SpatialReference };
        }

        private static NtsGeometry Polygonal(NtsGeometry g)
        {
            var parts = new List<Polygon>();
            for (int i = 0; i < g.NumGeometries; i++)
                if (g.GetGeometryN(i) is Polygon p && !p.IsEmpty) parts.Add(p);
                else if (g.GetGeometryN(i) is MultiPolygon mp) parts.AddRange(mp.Geometries.Cast<Polygon>());
            return parts.Count == 1 ? (NtsGeometry)parts[0] : NtsBridge.Factory.CreateMultiPolygon(parts.ToArray());
        }

        /// <summary>The error features of a rule within the extent; exceptions are never marked here, so only errors are returned.</summary>
        public IEnumTopologyErrorFeature get_ErrorFeatures(ISpatialReference spatialReference, ITopologyRule rule, IEnvelope extent, bool errors, bool exceptions)
        {
            var area = extent == null || extent.IsEmpty ? null : NtsBridge.ToNts(extent);
            var found = !errors ? new List<TopologyErrorFeature>()
                : this.errors.Where(e => e.Rule == rule && (area == null || e.Nts.Intersects(area))).ToList();
            return new ErrorEnum(found, spatialReference);
        }

        #region IDataset
        public string Name { get; }
        public string BrowseName { get => Name; set { } }
        public esriDatasetType Type => esriDatasetType.esriDTTopology;
        public IWorkspace Workspace => ws;
        public IEnumDataset Subsets => new DatasetEnum(classes);
        public IName FullName => new DatasetName(ws, ws.Item(Name));
        public bool CanDelete() => true;
        public void Delete() { NeedExclusiveLock(); ws.DeleteItem(Name); }
        public bool CanRename() => false;
        public void Rename(string name) => throw Gdb.Error("A topology cannot be renamed.");
        #endregion

        private sealed class RuleEnum : IEnumRule
        {
            private readonly List<ITopologyRule> items;
            private int next;
            public RuleEnum(List<ITopologyRule> items) { this.items = items.ToList(); }
            public void Reset() { next = 0; }
            public IRule Next() => next < items.Count ? items[next++] : null;
        }

        private sealed class ErrorEnum : IEnumTopologyErrorFeature
        {
            private readonly List<TopologyErrorFeature> items;
            private readonly ISpatialReference sr;
            private int next;
            public ErrorEnum(List<TopologyErrorFeature> items, ISpatialReference sr) { this.items = items; this.sr = sr; }
            public ITopologyErrorFeature Next() => next < items.Count ? items[next++].In(sr) : null;
        }
    }

    /// <summary>A topology error: read-only, as ArcObjects' error features are (values and Store fail).</summary>
    internal sealed class TopologyErrorFeature : ITopologyErrorFeature, IFeature
    {
        internal readonly ITopologyRule Rule;
        internal readonly NtsGeometry Nts;
        private readonly ISpatialReference sr, asked;

        public TopologyErrorFeature(int id, ITopologyRule rule, int originOid, int destinationOid, NtsGeometry shape, ISpatialReference sr, ISpatialReference asked = null)
        {
            OID = id; Rule = rule; OriginOID = originOid; DestinationOID = destinationOid; Nts = shape; this.sr = sr; this.asked = asked;
        }

        /// <summary>The same error with its shape handed out in the asked spatial reference.</summary>
        internal TopologyErrorFeature In(ISpatialReference spatialReference) => new TopologyErrorFeature(OID, Rule, OriginOID, DestinationOID, Nts, sr, spatialReference);

        public int OriginOID { get; }
        public int DestinationOID { get; }
        public esriTopologyRuleType TopologyRuleType => Rule.TopologyRuleType;

        public IGeometry Shape
        {
            get
            {
                var g = NtsBridge.FromNts(Nts, esriGeometryType.esriGeometryPolygon, sr);
                if (asked != null && sr != null && asked.FactoryCode != sr.FactoryCode) g.Project(asked);
                return g;
            }
            set => throw ReadOnly();
        }

        public IGeometry ShapeCopy => Shape;
        public IEnvelope Extent => Shape.Envelope;
        public int OID { get; }
        public bool HasOID => true;
        public ITable Table => null;
        public IObjectClass Class => null;
        public IFields Fields => new FieldsClass();
        public object get_Value(int index) => throw ReadOnly();
        public void set_Value(int index, object value) => throw ReadOnly();
        public void Store() => throw ReadOnly();
        public void Delete() => throw ReadOnly();

        private static Exception ReadOnly() => Gdb.Error("Topology error features cannot be edited.");
    }
}
