namespace Elrozo.RuleCheck
{
    /// <summary>
    /// One rule violation found for a parcel.
    /// </summary>
    public class RuleEntity
    {
        public int XH { get; set; }

        /// <summary>
        /// RULECODE
        /// </summary>
        public string RuleCode { get; set; }

        /// <summary>
        /// 检查对象
        /// </summary>
        public string CheckObject { get; set; }

        /// <summary>
        /// 规则名称
        /// </summary>
        public string RuleName { get; set; }

        /// <summary>
        /// 规则内容
        /// </summary>
        public string RuleContent { get; set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public string ErrorType { get; set; }

        /// <summary>
        /// ERRORID
        /// </summary>
        public string ErrorId { get; set; }

        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorTip { get; set; }

        /// <summary>
        /// 背景范围SMID
        /// </summary>
        public string BGFWBSM { get; set; }

        /// <summary>
        ///图斑标识码
        /// </summary>
        public string TBBSM { get; set; }

        /// <summary>
        /// 几何的类型
        /// </summary>
        public int GeometryType { get; set; }
        /// <summary>
        /// 图形的无法序列化对象
        /// </summary>
        public string Geometry { get; set; }

        /// <summary>
        /// These flags are never set in the code shown.
        /// </summary>
        public bool IsChecked { get; set; }

        public bool IsZdhclw { get; set; }

        public bool IsZdcclw { get; set; }

        public bool IsHcry { get; set; }

        public bool IsCcry { get; set; }
    }
}
