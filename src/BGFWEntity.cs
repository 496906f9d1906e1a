/*
 * Holds one row of the bgfw table: its bsm key and the geometry ConvertBGFW parses from its WKT
 * text.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Elrozo.RuleCheck.CheckHelper;

namespace Elrozo.RuleCheck
{
    public class BGFWEntity
    {
        /// <summary>
        /// BSM
        /// </summary>
        public string BSM { get; set; }
        /// <summary>
        /// 背景范围图形
        /// </summary>
        public IGeometry Shape { get; set; }


    }
}
