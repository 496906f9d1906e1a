/*
 * Collects copies of ArcObjects geometries in a geometry bag and merges them into one geometry.
 * AddGeometry clones each input, so later changes the caller makes to the original do not reach
 * the bag. ConstructUnion picks a multipoint, polyline or polygon target from the type of the
 * first geometry added and unions the whole bag into it. The order of additions matters, because
 * only the first element decides the result type.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
namespace Elrozo.RuleCheck.CheckHelper
{
    public class UnionGeometry
    {
        private IGeometryCollection m_pGeometryCollection = new GeometryBagClass();
        public IGeometryCollection GeometryCollection
        {
            get { return m_pGeometryCollection; }
        }

        public bool AddGeometry(IGeometry pGeometry)
        {
            // Type.Missing for both the before and after arguments appends the geometry at the end
            // of the bag.
            object optional = System.Type.Missing;
            // If pGeometry is null or not IClone, pClone is null and the next line throws.
            IClone pClone = pGeometry as IClone;
            IGeometry pNewGeom = pClone.Clone() as IGeometry;
            m_pGeometryCollection.AddGeometry((IGeometry)pNewGeom, ref optional, ref optional);
            return true;
        }

        /// <summary>
        /// 根据不同类型几何对象，合并几何
        /// </summary>
        /// <returns></returns>
        public IGeometry ConstructUnion()
        {
            // An empty bag yields null. With one geometry, the stored clone itself is returned and
            // no union is run.
            if (m_pGeometryCollection.GeometryCount == 0)
                return null;
            else if (m_pGeometryCollection.GeometryCount == 1)
                return m_pGeometryCollection.get_Geometry(0);

            if (m_pGeometryCollection.get_Geometry(0).GeometryType == esriGeometryType.esriGeometryPoint)
            {
                ITopologicalOperator2 pTarget = new MultipointClass();
                // The geometry bag also implements IEnumGeometry, so the cast passes the whole bag
                // as the input to the union.
                pTarget.ConstructUnion(m_pGeometryCollection as IEnumGeometry);
                return pTarget as IGeometry;
            }
            else if (m_pGeometryCollection.get_Geometry(0).GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                ITopologicalOperator3 pTarget = new PolylineClass();
                pTarget.ConstructUnion(m_pGeometryCollection as IEnumGeometry);
                return pTarget as IGeometry;
            }
            else if (m_pGeometryCollection.get_Geometry(0).GeometryType == esriGeometryType.esriGeometryPolygon)
            {
                ITopologicalOperator4 pTarget = new PolygonClass();
                pTarget.ConstructUnion(m_pGeometryCollection as IEnumGeometry);
                ITopologicalOperator2 pTargetOp = pTarget as ITopologicalOperator2;
                // Clearing IsKnownSimple makes Simplify process the merged polygon instead of
                // treating it as already simple.
                pTargetOp.IsKnownSimple = false;
                pTargetOp.Simplify();
                return pTargetOp as IGeometry;
            }
            else
                return null;
        }
    }
}
