namespace Elrozo.RuleCheck
{
    using System.Collections.Generic;

    /// <summary>
    /// 检查接口
    /// </summary>
    public interface IRuleCheck
    {
        /// <summary>
        /// 开始质检
        /// </summary>
        /// <param name="sourcePath">检查对象的路径，可以是数据路径也可以是文件路径</param>
        /// <returns>质检结果集</returns>
        List<RuleEntity> StartCheck(string sourcePath);
    }

    /// <summary>
    /// Check categories, named in Chinese as they appear in results. Renaming a member changes its
    /// ToString text and anything that stores or matches the name.
    /// </summary>
    public enum RuleType
    {
        /// <summary>
        /// 举证照片规范性检查
        /// </summary>
        举证照片规范性检查,

        /// <summary>
        /// 地类属性与举证照片逻辑性检查
        /// </summary>
        地类属性与举证照片逻辑性检查,

        /// <summary>
        /// 数学基础规范性检查
        /// </summary>
        数学基础规范性检查,

        /// <summary>
        /// 图形属性规范性检查
        /// </summary>
        图形属性规范性检查,

        /// <summary>
        /// 通用类表内逻辑性检查
        /// </summary>
        通用类表内逻辑性检查,

        /// <summary>
        /// 通用类表间逻辑性检查
        /// </summary>
        通用类表间逻辑性检查,

        /// <summary>
        /// 数据库业务类逻辑检查
        /// </summary>
        数据库业务类逻辑检查,

        /// <summary>
        /// 单图斑建库人工检查
        /// </summary>
        单图斑建库人工检查,

        /// <summary>
        /// 数据库成果人工检查
        /// </summary>
        数据库成果人工检查,

        /// <summary>
        /// 内业预审处理检查
        /// </summary>
        内业预审处理检查,

        /// <summary>
        /// 城镇村属性上图检查
        /// MEMO；按照44号文，此检查范围是表内以及表间，因此此处进行补充
        /// </summary>
        城镇村属性上图检查,
    }
}
