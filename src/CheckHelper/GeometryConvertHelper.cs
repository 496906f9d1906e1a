/*
 * Converts ArcObjects geometries to and from WKB, WKT and Esri JSON, and builds coordinate systems
 * from well-known IDs. WKT never goes straight to or from ArcObjects: NetTopologySuite parses or
 * writes the WKT and WKB is passed between the two libraries. The static GeometryFactory3 is
 * shared and created on first use by the two WKB methods, so a caller may set its own factory
 * beforehand. The JSON readers check that the result is not empty, then assign or project the
 * spatial reference that the wkid and flag choose.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using NetTopologySuite.IO;
using System;
using System.Text;

namespace Elrozo.RuleCheck.CheckHelper
{
    public static class GeometryConvertHelper
    {
        /// <summary>
        /// 创建图形的几何工具
        /// 可以创建WKB,WKT等格式
        /// </summary>
        public static IGeometryFactory3 GeometryFactory3 { get; set; } = null;

       /// <summary>
       /// 将图形转换为WKT格式
       /// </summary>
       /// <param name="geometry"></param>
       /// <returns></returns>
        public static string ConvertIGeoemtryToWKT(IGeometry geometry)
        {

            // The ArcObjects geometry is encoded as WKB first, and NetTopologySuite then re-reads
            // those bytes and writes them as WKT. This means the input is simplified in place as a
            // side effect.
            return ConvertWKBToWKT(ConvertGeometryToWKB(geometry));
        }

        /// <summary>
        /// 将图形转换为WKB格式
        /// </summary>
        /// <param name="geometry">需要转换的几何图形</param>
        /// <returns></returns>
        public static byte[] ConvertGeometryToWKB(IGeometry geometry)
        {
            //转换之前必须先简化
            ITopologicalOperator TopologicalOperator = geometry as ITopologicalOperator;
            // Simplify changes the caller's geometry object itself, so after this call the passed
            // geometry may have reordered or merged parts.
            TopologicalOperator.Simplify();

            // The factory is created on first use and then kept in the static property, so later
            // calls from either WKB method reuse it.
            if (GeometryFactory3 is null)
            {
                GeometryFactory3 = new GeometryEnvironmentClass() as IGeometryFactory3;
            }
            // The factory returns a COM variant, and the cast unwraps it into the managed byte
            // array.
            byte[] bytes = GeometryFactory3.CreateWkbVariantFromGeometry(geometry) as byte[]; ;
            return bytes;
        }


        /// <summary>
        /// WKT格式转换为图形
        /// </summary>
        /// <param name="wkt"></param>
        /// <returns></returns>
        public static IGeometry ConvertWKTToIGeometry(string wkt)
        {
            // The WKT is parsed by NetTopologySuite and written out as WKB, which ArcObjects then
            // reads. Any text WKTReader rejects fails here, before ArcObjects is reached.
            return ConvertWKBToIGeometry(ConvertWKTToWKB(wkt));
        }

        /// <summary>
        /// WKB格式转换为WKT格式
        /// </summary>
        /// <param name="wkb"></param>
        /// <returns></returns>
        public static string ConvertWKBToWKT(byte[] wkb)
        {
            try
            {
                WKTWriter wKTWriter = new WKTWriter();
                var geo = new WKBReader();
                // Read builds a NetTopologySuite geometry from the bytes, and Write turns that
                // geometry back into text.
                return wKTWriter.Write(geo.Read(wkb));
            }
            catch (Exception ex)
            {
                // Any reader or writer failure is rethrown as a plain Exception whose message is a
                // Chinese prefix followed by the original message.
                throw new Exception($"WKB格式转WKT异常：{ex.Message}");
            }
        }


        /// <summary>
        /// 几何要素转JSON字符串
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static string GeometryToJsonString(IGeometry geometry)
        {
            IJSONWriter jSONWriter = new JSONWriterClass(); //Create a JSON writer.
            // WriteToString points the writer at an in-memory buffer, and this must happen before
            // anything is written to it.
            jSONWriter.WriteToString();

            JSONConverterGeometryClass jSONConverter = new JSONConverterGeometryClass(); //Create a JSONConverter.
            jSONConverter.WriteGeometry(jSONWriter, null, geometry, false);

            // GetStringBuffer returns the buffered JSON as bytes, which are decoded here as UTF-8
            // text.
            return Encoding.UTF8.GetString(jSONWriter.GetStringBuffer());

        }

        /// <summary>
        /// WKT格式转换为WKB格式
        /// </summary>
        /// <param name="wkt"></param>
        /// <returns></returns>
        public static byte[] ConvertWKTToWKB(string wkt)
        {
            try
            {
                WKBWriter wKBWriter = new WKBWriter();
                WKTReader wKTReader = new WKTReader();
                // The WKT is parsed into a NetTopologySuite geometry, which WKBWriter then
                // encodes.
                return wKBWriter.Write(wKTReader.Read(wkt));
            }
            catch (Exception ex)
            {
                throw new Exception($"WKT格式转WKB异常：{ex.Message}");
            }
        }

        /// <summary>
        /// WKB格式转换为Geometry格式
        /// </summary>
        /// <param name="wkb"></param>
        /// <returns></returns>
        public static IGeometry ConvertWKBToIGeometry(byte[] wkb)
        {
            try
            {
                int wkbLength = wkb.GetLength(0);
                IGeometry geometry;

                if (GeometryFactory3 is null)
                {
                    GeometryFactory3 = new GeometryEnvironmentClass() as IGeometryFactory3;
                }
                // The shared factory decodes the byte array into a new ArcObjects geometry, which
                // is handed back through the out parameter.
                GeometryFactory3.CreateGeometryFromWkbVariant(wkb, out geometry, out wkbLength);

                return geometry;
            }
            catch (Exception ex)
            {
                // Failures are rewrapped in the same way as in ConvertWKBToWKT, so a null or
                // malformed array surfaces with this message prefix.
                throw new Exception($"WKB格式转IGeometry异常：{ex.Message}");
            }
        }

        /// <summary>
        /// json转图形
        /// </summary>
        /// <param name="jsonGeometry">要素JSON字符串</param>
        /// <param name="geometryType">图形几何类型</param>
        /// <param name="wkid">wkid参数</param>
        /// <param name="isGeograhicCoordinateSystem">是否地理坐标系统</param>
        /// <returns></returns>
        public static IGeometry ConverJsonToIGeoemtry(string jsonGeometry, esriGeometryType geometryType = esriGeometryType.esriGeometryPolygon, int wkid = 4490, bool isGeograhicCoordinateSystem = true)
        {
            try
            {
                // Disposing the releaser frees the reader and converter COM objects when the block
                // ends. The returned geometry is not registered with it, so it stays alive for the
                // caller.
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    IJSONReader jSONReader = new JSONReaderClass(); //Create a JSONReader.
                    comReleaser.ManageLifetime(jSONReader);
                    jSONReader.ReadFromString(jsonGeometry);

                    JSONConverterGeometryClass jConvert = new JSONConverterGeometryClass();
                    comReleaser.ManageLifetime(jConvert);
                    IGeometry geometry = jConvert.ReadGeometry(jSONReader, geometryType, false, false);
                    // A null or empty result is rejected here, so callers never receive an empty
                    // geometry. The outer catch rethrows this error unchanged.
                    if (geometry == null || geometry.IsEmpty)
                    {
                        throw new Exception("转换后图形为空！");
                    }
                    ITopologicalOperator topologicalOperator = geometry as ITopologicalOperator;
                    // Simplify runs only when the geometry reports it is not simple, which saves
                    // work on input that is already valid.
                    if (!topologicalOperator.IsSimple)
                    {
                        topologicalOperator.Simplify();
                    }
                    ISpatialReference spatialReference = null;
                    // The flag decides which kind of system the wkid is read as; a code of the
                    // wrong kind makes the factory call throw. A zero or negative wkid builds none.
                    if (wkid > 0 && isGeograhicCoordinateSystem)
                    {
                        spatialReference = CreateGeographicCoordinateSystem(wkid);
                    }
                    else if (wkid > 0)
                    {
                        spatialReference = CreateProjectedCoordinateSystem(wkid);
                    }

                    // Only a positive wkid is assigned or projected to.
                    if (wkid > 0)
                    {
                        // For example, with the default wkid 4490: a geometry with no spatial
                        // reference just gets the 4490 system attached and keeps its coordinates.
                        // A geometry already tagged 4326 is projected into 4490. One already
                        // tagged 4490 is left untouched.
                        if (geometry.SpatialReference == null)
                        {
                            geometry.SpatialReference = spatialReference;
                        }
                        else
                        {
                            if (wkid != geometry.SpatialReference.FactoryCode)
                            {
                                geometry.Project(spatialReference);
                            }
                        }
                    }
                    return geometry;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void SimplifyGeometry(IGeometry geometry)
        {
            // Geometry types that do not implement ITopologicalOperator2 are returned unchanged.
            if (geometry is ITopologicalOperator2 topoOp)
            {
                // Clearing IsKnownSimple makes IsSimple re-check the geometry instead of trusting
                // a cached flag that may be stale after edits.
                topoOp.IsKnownSimple = false;
                if (!topoOp.IsSimple)
                {
                    // Each geometry type gets its own simplify call. Polygons use the IPolygon4
                    // variant, and polylines prefer the non-planar simplify when IPolyline6 is
                    // available.
                    switch (geometry.GeometryType)
                    {
                        case esriGeometryType.esriGeometryPoint:
                            topoOp.Simplify();
                            break;

                        case esriGeometryType.esriGeometryPolygon:
                            (geometry as IPolygon4).SimplifyPreserveFromTo();
                            break;

                        case esriGeometryType.esriGeometryPolyline:
                            // SimplifyNetwork is used only when the polyline does not implement
                            // IPolyline6.
                            if (geometry is IPolyline6 polyline6)
                            {
                                polyline6.SimplifyNonPlanar();
                            }
                            else
                            {
                                (geometry as IPolyline5).SimplifyNetwork();
                            }
                            break;
                        // Multipoints, envelopes and any other types are left as they are even
                        // when they are not simple.
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// json转图形：不做simpile操作
        /// </summary>
        /// <param name="jsonGeometry">要素JSON字符串</param>
        /// <param name="geometryType">图形几何类型</param>
        /// <param name="wkid">wkid参数</param>
        /// <param name="isGeograhicCoordinateSystem">是否地理坐标系统</param>
        /// <returns></returns>
        public static IGeometry ConverJsonToIGeoemtryWithoutSimple(string jsonGeometry, esriGeometryType geometryType = esriGeometryType.esriGeometryPolygon, int wkid = 4490, bool isGeograhicCoordinateSystem = true)
        {
            try
            {
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    IJSONReader jSONReader = new JSONReaderClass(); //Create a JSONReader.
                    comReleaser.ManageLifetime(jSONReader);
                    jSONReader.ReadFromString(jsonGeometry);

                    JSONConverterGeometryClass jConvert = new JSONConverterGeometryClass();
                    comReleaser.ManageLifetime(jConvert);
                    // This mirrors ConverJsonToIGeoemtry step for step, except that the geometry
                    // is never simplified, so self-intersecting input is returned as read.
                    IGeometry geometry = jConvert.ReadGeometry(jSONReader, geometryType, false, false);
                    if (geometry == null || geometry.IsEmpty)
                    {
                        throw new Exception("转换后图形为空！");
                    }
                    ISpatialReference spatialReference = null;
                    if (wkid > 0 && isGeograhicCoordinateSystem)
                    {
                        spatialReference = CreateGeographicCoordinateSystem(wkid);
                    }
                    else if (wkid > 0)
                    {
                        spatialReference = CreateProjectedCoordinateSystem(wkid);
                    }

                    // The same rules apply here: only a positive wkid is attached or projected to,
                    // and projection happens only when the existing factory code differs.
                    if (wkid > 0)
                    {
                        if (geometry.SpatialReference == null)
                        {
                            geometry.SpatialReference = spatialReference;
                        }
                        else
                        {
                            if (wkid != geometry.SpatialReference.FactoryCode)
                            {
                                geometry.Project(spatialReference);
                            }
                        }
                    }
                    return geometry;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 地理（图形没有地理信息，如4326）|投影坐标系

        /// <summary>
        /// 创建地理坐标系对象
        /// </summary>
        /// <param name="WKID">WKID参数</param>
        /// <returns>地理坐标系统</returns>
        private static IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int WKID)
        {
            try
            {
                // A new spatial reference environment is created on every call. A wkid that is not
                // a geographic system makes the factory throw, and that exception is rethrown to
                // the caller.
                ISpatialReferenceFactory2 pSRFactory = new SpatialReferenceEnvironmentClass();
                //Create the Geographic Coordinate System.
                return pSRFactory.CreateGeographicCoordinateSystem(WKID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建投影坐标系对象
        /// </summary>
        /// <param name="wkid">wkid参数</param>
        /// <returns></returns>
        public static IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int wkid)
        {
            ISpatialReferenceFactory pSRFactory;
            //Create Spatial Reference Environment.
            pSRFactory = new SpatialReferenceEnvironmentClass();

            // The wkid must name a projected coordinate system, otherwise this call throws. Unlike
            // the geographic helper, this method is public and has no catch block of its own.
            return pSRFactory.CreateProjectedCoordinateSystem(wkid);
        }
        #endregion


    }
}
