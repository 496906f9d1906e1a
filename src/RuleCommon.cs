/*
 * Area and width measures for ArcObjects geometries. GetArea picks a spheroid from the spatial
 * reference name, builds a GaussCalculateLibrary coordinate for it and returns its
 * CalculateTerranArea result rounded to two decimals, or -1 when no listed name matches.
 * GetIntersectArea brings a geometry into a feature class's reference when needed, intersects it
 * with each feature found by a spatial filter plus where clause, and sums the pieces through
 * GetArea, returning -1 as soon as any piece gives -1. GetGeometryWidth estimates a polygon's
 * width from its area and perimeter.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using GaussCalculateLibrary;
using Elrozo.RuleCheck.CheckHelper;
using System;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.InteropServices;

namespace Elrozo.RuleCheck
{
    public class RuleCommon
    {
        /// <summary>
        /// Branches are tried in order and the first match wins, so a geographic name containing
        /// CGCS2000 takes the CGCS2000 spheroid, not the geographic one; a null SpatialReference
        /// throws.
        /// </summary>
        public static double GetArea(IGeometry geo)
        {
            try
            {
                // The name is upper-cased here, so every Contains test that follows must use
                // upper-case text.
                string spatialReferenceName = geo.SpatialReference.Name.ToString().ToUpper();
                // The default made here is replaced in every branch that reaches the area call;
                // the final else returns -1 before it is used.
                ICoordinate coordinate = CoordinateFactory.CreateCoordinate();
                if (spatialReferenceName.Contains("XIAN_1980") || spatialReferenceName.Contains("XIAN1980"))
                {
                    coordinate = CoordinateFactory.CreateCoordinate(Spheroid.Xian80);
                }
                else if (spatialReferenceName.Contains("BEIJING_1954") || spatialReferenceName.Contains("BEIJING1954"))
                {
                    coordinate = CoordinateFactory.CreateCoordinate(Spheroid.Beijing1954);
                }
                else if (spatialReferenceName.Contains("WGS_1984") || spatialReferenceName.Contains("WGS1984"))
                {
                    coordinate = CoordinateFactory.CreateCoordinate(Spheroid.WGS1984);
                }
                else if (spatialReferenceName.Contains("CGCS_2000") || spatialReferenceName.Contains("CGCS2000"))
                {
                    coordinate = CoordinateFactory.CreateCoordinate(Spheroid.CGCS2000);
                }
                else if (geo.SpatialReference is IGeographicCoordinateSystem &&
                        (spatialReferenceName.Equals("GCS_China_Geodetic_Coordinate_System_2000", StringComparison.CurrentCultureIgnoreCase)
                        || spatialReferenceName.Contains("GCS_CHINA") ||
                         spatialReferenceName.Contains("GEODETIC_COORDINATE_SYSTEM_2000")))
                {
                    coordinate = CoordinateFactory.CreateCoordinate(Spheroid.CGCS2000_Geographic);
                }
                else
                {
                    return -1;
                }

                double spatialArea = 0;
                // Rounded to two decimals with halves away from zero, so 0.125 becomes 0.13.
                spatialArea = Math.Round(coordinate.CalculateTerranArea(geo), 2, MidpointRounding.AwayFromZero);

                return spatialArea;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 计算相交的面积
        /// 相交图斑的几何字段的坐标值需与目标地物图层的几何字段本身的投影坐标系一致，且面积单位统一
        /// </summary>
        /// <returns></returns>
        public static double GetIntersectArea(IGeometry geo, IFeatureClass featureClass,string whereClause, int geoWKID)
        {
            IGeoDataset geoDS = featureClass as IGeoDataset;
            ISpatialReference spatialRef = geoDS.SpatialReference;

            // Projection is skipped when the class's factory code equals geoWKID or geo already
            // carries the class's code; when both the class code and geoWKID are X, geo is never
            // projected, whatever its own reference.
            if (spatialRef.FactoryCode != geoWKID && (geo.SpatialReference == null || geo.SpatialReference.FactoryCode != spatialRef.FactoryCode))
            {
                // Project works in place, so the caller's geometry may change reference after this
                // call.
                geo.Project(spatialRef);
            }
            ISpatialFilter spatialFilter = new SpatialFilterClass
            {
                Geometry = geo,
                WhereClause = whereClause
            };
            // A recycling cursor reuses one feature object, so ShapeCopy gives each intersection
            // its own geometry.
            IFeatureCursor featureCursor = featureClass.Search(spatialFilter, true);
            try
            {
                IFeature feature = featureCursor.NextFeature();
                double intersectArea = 0;
                while (feature != null)
                {
                    IGeometry intersectGeometry = CommonHelper.InterSect(geo, feature.ShapeCopy);
                    if (intersectGeometry != null)
                    {
                        // -1 from GetArea means no ellipsoid, so no area can be summed either.
                        double area = GetArea(intersectGeometry);
                        if (area < 0) return -1;
                        intersectArea += area;
                    }
                    feature = featureCursor.NextFeature();
                }
                return intersectArea;
            }
            finally
            {
                // The cursor is released even on the early -1 return or an exception from GetArea.
                Marshal.ReleaseComObject(featureCursor);
            }
        }

        /// <summary>
        /// 求图斑最大宽度
        /// </summary>
        /// <returns></returns>
        public static double GetGeometryWidth(ESRI.ArcGIS.Geometry.IGeometry geo)
        {
            ESRI.ArcGIS.Geometry.IArea areaGeometry = geo as ESRI.ArcGIS.Geometry.IArea;
            if (areaGeometry == null)
            {
                return 0;
            }
            // Math.Abs drops the sign of Area, so ring orientation does not matter.
            double area = Math.Abs(areaGeometry.Area);
            if (area <= 0)
            {
                return 0;
            }

            ESRI.ArcGIS.Geometry.ITopologicalOperator2 top = geo as ESRI.ArcGIS.Geometry.ITopologicalOperator2;
            ESRI.ArcGIS.Geometry.IPolyline boundaryGeometry = top.Boundary as ESRI.ArcGIS.Geometry.IPolyline;
            if (boundaryGeometry == null)
            {
                return 0;
            }
            double length = boundaryGeometry.Length;
            // Double.Equals treats NaN as equal to NaN, so this test does catch a NaN length.
            if (length <= 0 || length.Equals(Double.NaN))
            {
                return 0;
            }

            try
            {
                // The shape is treated as a rectangle with area A and half-perimeter P/2 = w + l,
                // so its width solves w² − (P/2)w + A = 0; A/(P/2) is the starting estimate used
                // to pick a root.
                double width = Math.Round(area / (length / 2), 1, MidpointRounding.AwayFromZero);
                double a = 1;
                double b = -(length / 2);
                double c = area;
                double dw = b * b - 4 * a * c;
                // When the discriminant is zero the double root is the width (a square); when it is
                // negative, no real rectangle fits, so the estimate A/(P/2) is kept.
                if (dw > 0)
                {
                    // For a 10 by 2 rectangle, A = 20 and P/2 = 12, the estimate is 1.7, dw = 64,
                    // the roots are 2 and 10, and 2 is kept as the nearer one.
                    double w1 = (-b - Math.Sqrt(dw)) / 2;
                    double w2 = (-b + Math.Sqrt(dw)) / 2;
                    // If neither root is strictly nearer the estimate, as on a tie, the rounded
                    // estimate stays.
                    if (w1 > 0 && Math.Abs(w1 - width) < Math.Abs(w2 - width))
                    {
                        width = Math.Round(w1, 1, MidpointRounding.AwayFromZero);
                    }
                    else if (w2 > 0 && Math.Abs(w2 - width) < Math.Abs(w1 - width))
                    {
                        width = Math.Round(w2, 1, MidpointRounding.AwayFromZero);
                    }
                }
                else if (dw == 0)
                {
                    // A 3 by 3 square gives 36 − 36 = 0 and a width of 6 / 2 = 3.
                    width = Math.Round(-b / 2, 1, MidpointRounding.AwayFromZero);
                }
                else
                {
                    width = Math.Round(area / (length / 2), 1, MidpointRounding.AwayFromZero);
                }

                return width;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
