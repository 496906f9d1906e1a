using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Elrozo.PluginServiceInterface;


namespace Elrozo.RuleCheck.XJRuleCheck
{

    /// <summary>
    /// Carries one parcel through a rule check: the raw feature, its attribute values as strings,
    /// and the field index each value was read from. Nothing here reads or validates; values and
    /// indexes are set by the caller.
    /// </summary>
    public class DLTBBGEntity
    {
        /// <summary>
        /// Results found for this parcel; starts null, so callers must create the list before
        /// adding to it.
        /// </summary>
        public List<DataCheckResult> CheckResult { get; set; } //出错返回对象
        /// <summary>
        /// 地类图斑要素
        /// </summary>
        public IFeature feature { get; set; }
        /// <summary>
        /// Default is 0 until set, so an unset entity cannot be told apart from ID 0 by this value
        /// alone.
        /// </summary>
        public int OBJECTID { get; set; }
        /// <summary>
        /// 地类编码
        /// </summary>
        public string DLBM { get; set; }
        /// <summary>
        /// 地类名称
        /// </summary>
        public string DLMC { get; set; }
        /// <summary>
        /// 权属性质
        /// </summary>
        public string QSXZ { get; set; }
        /// <summary>
        /// 权属单位代码
        /// </summary>
        public string QSDWDM { get; set; }
        /// <summary>
        /// 权属单位名称
        /// </summary>
        public string QSDWMC { get; set; }
        /// <summary>
        /// 坐落单位代码
        /// </summary>
        public string ZLDWDM { get; set; }
        /// <summary>
        /// 坐落单位名称
        /// </summary>
        public string ZLDWMC { get; set; }


        /// <summary>
        /// Stored as text like the other attributes, so any numeric comparison needs an explicit
        /// parse.
        /// </summary>
        public string KCDLBM { get; set; }
        public string KCXS { get; set; }
        /// <summary>
        /// 耕地类型
        /// </summary>
        public string GDLX { get; set; }
        /// <summary>
        /// 耕地坡度级别
        /// </summary>
        public string GDPDJB { get; set; }
        /// <summary>
        /// 线状地物宽度
        /// </summary>
        public string XZDWKD { get; set; }
        /// <summary>
        /// 图斑行号代码
        /// </summary>
        public string TBXHDM { get; set; }
        /// <summary>
        /// 图斑行号名称
        /// </summary>
        public string TBXHMC { get; set; }
        /// <summary>
        /// 种植属性代码
        /// </summary>
        public string ZZSXDM { get; set; }
        /// <summary>
        /// 种植属性名称
        /// </summary>
        public string ZZSXMC { get; set; }
        /// <summary>
        /// 耕地等别
        /// </summary>
        public string GDDB { get; set; }
        /// <summary>
        /// 法人代表身份证
        /// </summary>
        public string FRDBS { get; set; }
        /// <summary>
        /// 长时间闲置情况
        /// </summary>
        public string CZCSXM { get; set; }
        /// <summary>
        /// 描述说明
        /// </summary>
        public string MSSM { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string BZ { get; set; }
        /// <summary>
        /// 图斑面积
        /// </summary>
        public string SHAPE_Area { get; set; }
        /// <summary>
        /// 调查机构
        /// </summary>
        public string DDTCBZ { get; set; }
        /// <summary>
        /// 调查机构名称
        /// </summary>
        public string DDTCMC { get; set; }
        /// <summary>
        /// 是否新建
        /// </summary>
        public string SFXML { get; set; }
        /// <summary>
        /// 项目类型
        /// </summary>
        public string XMLX { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string XMMC { get; set; }
        /// <summary>
        /// 项目编号
        /// </summary>
        public string XMBH { get; set; }
        /// <summary>
        /// 地块名称
        /// </summary>
        public string DKMC { get; set; }

        //地类字段索引
        public int iDLBM { get; set; }
        /// <summary>
        /// Each i-prefixed index pairs with the same-named value property and is meant for
        /// IFeature.get_Value or set_Value on this feature. The default is 0 if never assigned,
        /// which would point at the first field rather than fail, so set every index that is used.
        /// </summary>
        public int iDLMC { get; set; }
        public int iQSXZ { get; set; }
        public int iQSDWDM { get; set; }
        public int iQSDWMC { get; set; }
        public int iZLDWDM { get; set; }
        public int iZLDWMC { get; set; }
        public int iKCDLBM { get; set; }
        public int iKCXS { get; set; }
        public int iGDLX { get; set; }
        public int iGDPDJB { get; set; }
        public int iXZDWKD { get; set; }
        public int iTBXHDM { get; set; }
        public int iTBXHMC { get; set; }
        public int iZZSXDM { get; set; }
        public int iZZSXMC { get; set; }
        public int iGDDB { get; set; }
        public int iFRDBS { get; set; }
        public int iCZCSXM { get; set; }
        public int iMSSM { get; set; }
        public int iBZ { get; set; }
        /// <summary>
        /// Index of the area field; the area value itself is held as text in SHAPE_Area.
        /// </summary>
        public int iSHAPE_Area { get; set; }
        public int iDDTCBZ { get; set; }
        public int iDDTCMC { get; set; }
        public int iSFXML { get; set; }
        public int iXMLX { get; set; }
        public int iXMMC { get; set; }
        public int iXMBH { get; set; }
        public int iDKMC { get; set; }


    }
}
