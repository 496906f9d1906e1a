/*
 * Holds fixed code data: three static dictionaries that Init fills with code-to-name pairs, and
 * readonly strings that each list a group of codes. DLBMDIC maps the codes under the 地类编码参数
 * summary to Chinese names, while ZZSCDIC and TBXHDMDIC map letter abbreviations to names. The
 * dictionaries are empty until Init runs, but the strings are set by their initializers and can be
 * read without it. Nothing links the strings to the dictionaries, so a code can appear in a string
 * without having a dictionary key.
 */
using System.Collections.Generic;

namespace Elrozo.RuleCheck
{
    /// <summary>
    /// 地类编码参数
    /// </summary>
    public class DLParams
    {
        /// <summary>
        /// Keys are strings, so leading zeros and suffixes such as K, A or H are kept. "0201" and
        /// "0201K" are separate entries, and "09" is a two-character key among four-character ones.
        /// </summary>
        public static Dictionary<string, string> DLBMDIC = new Dictionary<string, string>();
        public static Dictionary<string, string> ZZSCDIC = new Dictionary<string, string>();
        public static Dictionary<string, string> TBXHDMDIC = new Dictionary<string, string>();
        public static void Init()
        {
            // Only DLBMDIC is checked here. Dictionary.Add throws ArgumentException for a key
            // already present, so without this return a second call would throw on the first key.
            // The other two dictionaries are filled only when DLBMDIC was empty.
            if (DLBMDIC != null && DLBMDIC.Count > 0)
                return;
            DLBMDIC.Add("0101", "水田");
            DLBMDIC.Add("0102", "水浇地");
            DLBMDIC.Add("0103", "旱地");
            DLBMDIC.Add("0201", "果园");
            DLBMDIC.Add("0201K", "可调整果园");
            DLBMDIC.Add("0202", "茶园");
            DLBMDIC.Add("0202K", "可调整茶园");
            DLBMDIC.Add("0203", "橡胶园");
            DLBMDIC.Add("0203K", "可调整橡胶园");
            DLBMDIC.Add("0204", "其他园地");
            DLBMDIC.Add("0204K", "可调整其他园地");
            DLBMDIC.Add("0301", "乔木林地");
            DLBMDIC.Add("0301K", "可调整乔木林地");
            DLBMDIC.Add("0302", "竹林地");
            DLBMDIC.Add("0302K", "可调整竹林地");
            DLBMDIC.Add("0303", "红树林地");
            DLBMDIC.Add("0304", "森林沼泽");
            DLBMDIC.Add("0305", "灌木林地");
            DLBMDIC.Add("0306", "灌丛沼泽");
            DLBMDIC.Add("0307", "其他林地");
            DLBMDIC.Add("0307K", "可调整其他林地");
            DLBMDIC.Add("0401", "天然牧草地");
            DLBMDIC.Add("0402", "沼泽草地");
            DLBMDIC.Add("0403", "人工牧草地");
            DLBMDIC.Add("0403K", "可调整人工牧草地");
            DLBMDIC.Add("0404", "其他草地");
            DLBMDIC.Add("0508", "物流仓储用地");
            DLBMDIC.Add("05H1", "商业服务业设施用地");
            DLBMDIC.Add("0601", "工业用地");
            DLBMDIC.Add("0602", "采矿用地");
            DLBMDIC.Add("0603", "盐田");
            DLBMDIC.Add("0701", "城镇住宅用地");
            DLBMDIC.Add("0702", "农村宅基地");
            DLBMDIC.Add("0809", "公用设施用地");
            DLBMDIC.Add("0810", "公园与绿地");
            DLBMDIC.Add("0810A", "广场用地");
            DLBMDIC.Add("08H1", "机关团体新闻出版用地");
            DLBMDIC.Add("08H2", "科教文卫用地");
            DLBMDIC.Add("08H2A", "高教用地");
            DLBMDIC.Add("09", "特殊用地");
            DLBMDIC.Add("1001", "铁路用地");
            DLBMDIC.Add("1002", "轨道交通用地");
            DLBMDIC.Add("1003", "公路用地");
            DLBMDIC.Add("1004", "城镇村道路用地");
            DLBMDIC.Add("1005", "交通服务场站用地");
            DLBMDIC.Add("1006", "农村道路");
            DLBMDIC.Add("1007", "机场用地");
            DLBMDIC.Add("1008", "港口码头用地");
            DLBMDIC.Add("1009", "管道运输用地");
            DLBMDIC.Add("1101", "河流水面");
            DLBMDIC.Add("1102", "湖泊水面");
            DLBMDIC.Add("1103", "水库水面");
            DLBMDIC.Add("1104", "坑塘水面");
            DLBMDIC.Add("1104A", "养殖坑塘");
            DLBMDIC.Add("1104K", "可调整养殖坑塘");
            DLBMDIC.Add("1105", "沿海滩涂");
            DLBMDIC.Add("1106", "内陆滩涂");
            DLBMDIC.Add("1107", "沟渠");
            DLBMDIC.Add("1107A", "干渠");
            DLBMDIC.Add("1108", "沼泽地");
            DLBMDIC.Add("1109", "水工建筑用地");
            DLBMDIC.Add("1110", "冰川及永久积雪");
            DLBMDIC.Add("1201", "空闲地");
            DLBMDIC.Add("1202", "设施农用地");
            DLBMDIC.Add("1203", "田坎");
            DLBMDIC.Add("1204", "盐碱地");
            DLBMDIC.Add("1205", "沙地");
            DLBMDIC.Add("1206", "裸土地");
            DLBMDIC.Add("1207", "裸岩石砾地");
            DLBMDIC.Add("0404A", "绿化草地");
            DLBMDIC.Add("1001A", "铁路护坡或附属设施");
            DLBMDIC.Add("1002A", "轨道交通用地附属设施");
            DLBMDIC.Add("1003A", "公路用地护坡或附属设施");
            DLBMDIC.Add("1004A", "未建成的开发区内部路网");
            DLBMDIC.Add("9901", "推土区可不变更地类");
            DLBMDIC.Add("9902", "界线外图斑");
            DLBMDIC.Add("9903", "申请灭失图斑");
            DLBMDIC.Add("9904", "保持原数据库属性不变");
            DLBMDIC.Add("9905", "仅需提供证明材料整改图斑");
            DLBMDIC.Add("8801", "按基础库地类上图");

            // Lookups with the default string comparer are case-sensitive, so "LS" finds an entry
            // while "ls" does not.
            ZZSCDIC.Add("FLS", "种植非粮食作物");
            ZZSCDIC.Add("GCHF", "工程恢复");
            ZZSCDIC.Add("JKHF", "即可恢复");
            ZZSCDIC.Add("LLJZ", "林粮间作");
            ZZSCDIC.Add("LS", "种植粮食作物");
            ZZSCDIC.Add("LYFL", "粮与非粮轮作");
            ZZSCDIC.Add("WG", "未耕种");
            TBXHDMDIC.Add("BLGY", "玻璃工业用地");
            TBXHDMDIC.Add("DLGY", "电解铝工业用地");
            TBXHDMDIC.Add("FQ", "废弃");
            TBXHDMDIC.Add("GCCD", "灌丛草地");
            TBXHDMDIC.Add("GTGY", "钢铁工业用地");
            TBXHDMDIC.Add("HDGD", "河道耕地");
            TBXHDMDIC.Add("HDGY", "火电工业用地");
            TBXHDMDIC.Add("HQGD", "湖区耕地");
            TBXHDMDIC.Add("LJTM", "垃圾填埋");
            TBXHDMDIC.Add("LQGD", "林区耕地");
            TBXHDMDIC.Add("LQYD", "林区种植园用地");
            TBXHDMDIC.Add("MQGD", "牧区耕地");
            TBXHDMDIC.Add("MTGY", "煤炭工业用地");
            TBXHDMDIC.Add("SHGD", "沙荒耕地");
            TBXHDMDIC.Add("SMGD", "石漠化耕地");
            TBXHDMDIC.Add("SNGY", "水泥工业用地");
            TBXHDMDIC.Add("YJGD", "盐碱化耕地");

        }
        /// <summary>
        /// Each code is single-quoted and the codes are comma-joined, the shape of an SQL IN (...)
        /// list. Because each code carries its own quotes, searching for a quoted '0810' does not
        /// hit '0810A'.
        /// </summary>
        public static readonly string jsyd_dlbms = "'05H1','0508','0601','0602','0603','0701','0702','08H1','08H2','08H2A','0809','0810','0810A','09','1001','1002','1003','1004','1005','1007','1008','1009','1109','1201'";
        public static readonly string nyd_dlbms = "'0101','0102','0103','0201','0201K','0202','0202K','0203','0203K','0204','0204K','0301','0301K','0302','0302K','0303','0304','0305','0306','0307','0307K','0401','0402','0403','0403K','1006','1103','1104','1104A','1104K','1107','1107A','1202','1203'";
        public static readonly string wlyd_dlbms = "'0404','0404A','1101','1102','1105','1106','1108','1110','1204','1205','1206','1207'";
        /// <summary>
        /// The groups overlap. '0603' is in this list, in jsyd_dlbms and in gkccyd_dlbms, and
        /// '1105' is here, in wlyd_dlbms and in sysl_dlbms. '1006' also sits in both nyd_dlbms and
        /// jtys_dlbms.
        /// </summary>
        public static readonly string sd_dlbms = "'0303','0304','0306','0402','0603','1105','1106','1108'";
        /// <summary>
        /// Most lists from here on also carry the two-digit parent code, such as '01', beside its
        /// four-digit children, which the three lists above do not.
        /// </summary>
        public static readonly string gd_dlbms = "'0101','0102','0103','01'";
        public static readonly string yd_dlbms = "'0201','0202','0203','0204','02','0201K','0202K','0203K','0204K'";
        public static readonly string ld_dlbms = "'0301','0302','0303','0304','0305','0306','0307','03','0301K','0302K','0307K'";
        public static readonly string cd_dlbms = "'04','0401','0402','0403','0403K','0404'";
        /// <summary>
        /// A subset of cd_dlbms without the parent '04', so '0402' and '0404' fall in cd_dlbms but
        /// not in this list.
        /// </summary>
        public static readonly string mcd_dlbms = "'0401','0403','0403K'";
        public static readonly string sfyd_dlbms = "'05','05H1','0508'";
        public static readonly string gkccyd_dlbms = "'06','0601','0602','0603'";
        public static readonly string zzyd_dlbms = "'07','0701','0702'";
        public static readonly string gggl_dlbms = "'08','08H1','08H2','0809','0810','08H2A','0810A'";
        /// <summary>
        /// DLBMDIC holds '09' but none of '0901' to '0906', so looking up a name for one of these
        /// codes there finds nothing.
        /// </summary>
        public static readonly string tsyd_dlbms = "'09','0901','0902','0903','0904','0905','0906'";
        public static readonly string jtys_dlbms = "'10','1001','1002','1003','1004','1005','1006','1007','1008','1009'";
        public static readonly string sysl_dlbms = "'11','1101','1102','1103','1104','1105','1106','1107','1108','1109','1110','1104A','1107A'";
        public static readonly string qtyd_dlbms = "'12','1201','1202','1203','1204','1205','1206','1207'";
        /// <summary>
        /// Its codes are three characters with an optional A, and none of them appears in DLBMDIC
        /// or in any other list here.
        /// </summary>
        public static readonly string czjgkyd_dlbms = "'201','201A','202','202A','203','203A','204','205'";

    }
}
