// Stand-in for ArcObjects' ESRI.ArcGIS.Carto, ESRI.ArcGIS.Display and stdole (layers, identify, annotation
// properties, text symbols, colours, fonts): plain holders of their values; no drawing happens here.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace stdole
{
    public interface IFontDisp { string Name { get; set; } decimal Size { get; set; } }
    public class StdFontClass : IFontDisp { public string Name { get; set; } public decimal Size { get; set; } }
}

namespace ESRI.ArcGIS.Display
{
    public enum esriTextVerticalAlignment { esriTVATop, esriTVACenter, esriTVABaseline, esriTVABottom }
    public enum esriTextHorizontalAlignment { esriTHALeft, esriTHACenter, esriTHARight, esriTHAFull }
    public enum esriTextCase { esriTCNormal, esriTCLowercase, esriTCAllCaps }

    public interface IColor { }
    public interface IRgbColor : IColor { int Red { get; set; } int Green { get; set; } int Blue { get; set; } }
    public class RgbColorClass : IRgbColor { public int Red { get; set; } public int Green { get; set; } public int Blue { get; set; } }

    public interface ISymbol { }
    public interface ITextSymbol : ISymbol
    {
        stdole.IFontDisp Font { get; set; }
        IColor Color { get; set; }
        double Angle { get; set; }
        bool RightToLeft { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
        esriTextHorizontalAlignment HorizontalAlignment { get; set; }
    }
    public interface IFormattedTextSymbol : ITextSymbol
    {
        double CharacterSpacing { get; set; }
        esriTextCase Case { get; set; }
    }
    public class TextSymbolClass : IFormattedTextSymbol
    {
        public stdole.IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public double Angle { get; set; }
        public bool RightToLeft { get; set; }
        public esriTextVerticalAlignment VerticalAlignment { get; set; }
        public esriTextHorizontalAlignment HorizontalAlignment { get; set; }
        public double CharacterSpacing { get; set; }
        public esriTextCase Case { get; set; }
    }
}

namespace ESRI.ArcGIS.Carto
{
    using ESRI.ArcGIS.Display;

    public interface ILayer { string Name { get; set; } bool Visible { get; set; } }

    public interface IFeatureLayer : ILayer { IFeatureClass FeatureClass { get; set; } }

    public interface IIdentify { IArray Identify(IGeometry geometry); }

    public interface IRowIdentifyObject { IRow Row { get; } }

    public interface IFeatureIdentifyObj { IFeature Feature { get; } }

    /// <summary>A feature layer over a feature class; Identify returns the features that intersect a shape, or null.</summary>
    public class FeatureLayerClass : IFeatureLayer, IIdentify
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public IFeatureClass FeatureClass { get; set; }
        public IArray Identify(IGeometry geometry)
        {
            var filter = new SpatialFilterClass { Geometry = geometry, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
            var result = new ArrayClass();
            IFeatureCursor cursor = FeatureClass.Search(filter, false);
            IFeature feature;
            while ((feature = cursor.NextFeature()) != null) result.Add(new IdentifyObject(feature));
            return result.Count == 0 ? null : result;
        }

        private sealed class IdentifyObject : IRowIdentifyObject, IFeatureIdentifyObj
        {
            public IdentifyObject(IFeature feature) { Feature = feature; }
            public IFeature Feature { get; }
            public IRow Row => Feature;
        }
    }

    public interface ISymbolCollection { void set_Symbol(int id, ISymbol symbol); }
    public class SymbolCollectionClass : ISymbolCollection
    {
        /// <summary>
        /// This stub keeps symbols by id but offers no way to read them back, whereas ArcObjects'
        /// ISymbolCollection also returns a symbol for an id.
        /// </summary>
        private readonly Dictionary<int, ISymbol> symbols = new Dictionary<int, ISymbol>();
        public void set_Symbol(int id, ISymbol symbol) { symbols[id] = symbol; }
    }

    public interface IGraphicsLayerScale { esriUnits Units { get; set; } double ReferenceScale { get; set; } }
    public class GraphicsLayerScaleClass : IGraphicsLayerScale { public esriUnits Units { get; set; } public double ReferenceScale { get; set; } }

    public interface IAnnotateLayerProperties
    {
        bool FeatureLinked { get; set; }
        bool AddUnplacedToGraphicsContainer { get; set; }
        bool CreateUnplacedElements { get; set; }
        bool DisplayAnnotation { get; set; }
        bool UseOutput { get; set; }
        string Class { get; set; }
    }
    public interface IAnnotationExpressionEngine { }
    public class AnnotationVBScriptEngineClass : IAnnotationExpressionEngine { }
    public interface ILabelEngineLayerProperties
    {
        IAnnotationExpressionEngine ExpressionParser { get; set; }
        string Expression { get; set; }
        bool IsExpressionSimple { get; set; }
        double Offset { get; set; }
        int SymbolID { get; set; }
        ITextSymbol Symbol { get; set; }
    }
    public interface IAnnotateLayerTransformationProperties { double ReferenceScale { get; set; } esriUnits Units { get; set; } double ScaleRatio { get; set; } }
    public class LabelEngineLayerPropertiesClass : IAnnotateLayerProperties, ILabelEngineLayerProperties, IAnnotateLayerTransformationProperties
    {
        public bool FeatureLinked { get; set; }
        public bool AddUnplacedToGraphicsContainer { get; set; }
        public bool CreateUnplacedElements { get; set; }
        public bool DisplayAnnotation { get; set; }
        public bool UseOutput { get; set; }
        public string Class { get; set; }
        public IAnnotationExpressionEngine ExpressionParser { get; set; }
        public string Expression { get; set; }
        public bool IsExpressionSimple { get; set; }
        public double Offset { get; set; }
        public int SymbolID { get; set; }
        public ITextSymbol Symbol { get; set; }
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; }
        public double ScaleRatio { get; set; }
    }
    public interface IAnnotateLayerPropertiesCollection { void Add(IAnnotateLayerProperties item); }
    public class AnnotateLayerPropertiesCollectionClass : IAnnotateLayerPropertiesCollection
    {
        /// <summary>
        /// Here items can only be added and never given back, whereas ArcObjects' collection also
        /// hands them out again, for example through QueryItem.
        /// </summary>
        private readonly List<IAnnotateLayerProperties> items = new List<IAnnotateLayerProperties>();
        public void Add(IAnnotateLayerProperties item) { items.Add(item); }
    }
    /// <summary>
    /// The body is empty, so the required fields are whatever FeatureClassDescriptionClass gives.
    /// ArcObjects' annotation description also supplies the annotation fields, such as ELEMENT.
    /// </summary>
    public class AnnotationFeatureClassDescriptionClass : FeatureClassDescriptionClass { }

    public interface IFeatureWorkspaceAnno
    {
        IFeatureClass CreateAnnotationClass(string name, IFields fields, UID clsid, UID extClsid, string shapeFieldName, string configKeyword,
            IFeatureDataset dstFeatureDataset, IFeatureClass srcFeatureClass, object annoProperties, IGraphicsLayerScale referenceScale, object symbolCollection, bool autoCreate);
    }
}
