using System;
using System.Collections.Generic;
using System.Linq;
using Elrozo.RuleCheck.XJRuleCheck;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    /// <summary>Tests that empty DLParams, as a fresh process has it, run alone.</summary>
    [CollectionDefinition("DLParams", DisableParallelization = true)]
    public class DLParamsCollection { }

    [Collection("DLParams")]
    public class RuleGroupTests
    {
        const string T2 = "340100RW0002", T3 = "340100RW0003";

        // Task T: parcel A passes every rule, each other parcel carries one planted fault. T2 and T3 feed the
        // single-group checks.
        static readonly Lazy<RulePackage> Pkg = new Lazy<RulePackage>(() =>
        {
            var p = new RulePackage();
            p.Parcel("A", Rect(0, 0, 40), "0101", T, ("LJLX", "")).Photos("A")
             .Parcel("B", Rect(100, 0, 40))                                          // 01 without photos: JZ001
             .Parcel("C", Rect(200, 0, 40)).Parcel("C", Rect(300, 0, 40)).Photos("C") // BSM twice: BSM001
             .Parcel("D1", Rect(0, 100, 40)).Photos("D1")
             .Parcel("D2", Rect(20, 120, 40)).Photos("D2")                            // D1 and D2 overlap: TX001
             .Parcel("E", Rect(100, 100, 40), "0201", T, ("ZZSXDM", "JKHF"))          // half in GDHFSX: HFSX001
             .Parcel("F", Rect(200, 100, 40), "0201", T, ("DDTCBZ", "1302"), ("DDTCMC", "光伏板区")) // in NYZXMTB: GFBQ201
             .Parcel("G", Rect(1000, 0, 40)).Photos("G")                              // outside JC_XZQ: XZQ001
             .Parcel("I", Rect(300, 100, 40), "0101", T, ("TBXHDM", "HDGD"), ("ZZSXDM", "WG")).Photos("I") // XH001, HDGD001
             .Task(Rect(-10, -10, 360, 200))                                          // larger than its parcels: TX012
             .Sql("INSERT INTO DTBGFBQGX VALUES ('F')");
            p.Parcel("H1", Rect(0, 1000, 40), "0101", T2).Photos("H1", 3, T2)        // photos, no pre-number: JZ005
             .Sql("UPDATE DTBDLTBGX SET TBYBH = '' WHERE BSM = 'H1'")
             .Parcel("H2", Rect(100, 1000, 40), "0101", T2)                           // JZ001
             .Task(Rect(-10, 990, 200, 60), T2);
            p.Parcel("K1", Rect(0, 2000, 40), "1001", T3, ("CZCSXM", "201"))          // CZC001
             .Parcel("K2", Rect(100, 2000, 40), "8801", T3, ("CZCSXM", "203"))        // CZC002, and CZC203 (was 0701)
             .Parcel("K3", Rect(200, 2000, 40), "0702", T3)                           // CZC201 (0701 -> 0702)
             .Parcel("K4", Rect(300, 2000, 40), "0101", T3, ("CZCSXM", "204"))        // CZC101, and CZC203
             .Task(Rect(-10, 1990, 400, 60), T3, gjdlbm: "0701");
            var xzq = Rect(-50, -50, 500, 300);
            p.Layer("JC_DLTB", "DLBM", Zone, (xzq, "0101"));
            p.Layer("JC_DLTB_GCS", "DLBM", 4490, (xzq, "0101"));
            p.Layer("JC_XZQ", null, Zone, (xzq, null));
            p.Layer("JC_CNGD", null, Zone, (Rect(-5, -5, 50), null));
            p.Layer("LNGDFW", null, Zone, (Rect(-5, -5, 50), null), (Rect(295, 95, 50), null));
            p.Layer("SJXF_PDT", "PDJB", Zone, (Rect(-5, -5, 50), "5"));
            p.Layer("GDHFSX", "ZZSXDM", Zone, (Rect(100, 100, 20, 40), "JKHF"));
            p.Layer("NYZXMTB", null, Zone, (Rect(200, 100, 40), null));
            return p;
        });

        static readonly string[] Planted = { "BSM001:C", "GFBQ201:F", "HDGD001:I", "HFSX001:E", "JZ001:B", "TX001:" + T, "TX012:" + T, "XH001:I", "XZQ001:G" };

        static List<Tuple<string>> Rules(params string[] names) => names.Select(n => new Tuple<string>(n)).ToList();

        [Fact]
        public void StartXJSHCheck_with_layers_finds_exactly_the_planted_faults()
        {
            var p = Pkg.Value;
            Assert.Equal(Planted, Findings(RuleCheckOpertion_DTB.StartXJSHCheck(T, p.Db, p.Open())));
            // A JC_DLTB in geographic CGCS2000 is neither a GK projection nor a 3-degree zone.
            Assert.Equal(new[] { "JC001:-1", "JC003:-1" },
                Findings(RuleCheckOpertion_DTB.StartXJSHCheck(T, p.Db, p.Open(("JC_DLTB", "JC_DLTB_GCS")), Rules("JC001"))));
        }

        [Fact]
        public void StartXJSHCheck_with_data_sources_opens_the_File_GDB_and_finds_the_same()
        {
            var p = Pkg.Value;
            Assert.Equal(Planted, Findings(RuleCheckOpertion_DTB.StartXJSHCheck(T, p.Db, new List<BasicDataInfo> { p.Source() })));
        }

        [Fact]
        public void StartXJSHCheckTypeTwoErrors_runs_only_its_own_rules()
        {
            var p = Pkg.Value;
            Assert.Equal(new[] { "GFBQ201:F", "HFSX001:E" }, Findings(RuleCheckOpertion_DTB.StartXJSHCheckTypeTwoErrors(
                T, p.Db, new List<BasicDataInfo> { p.Source() }, "", Rules("JZ001", "BSM001", "XZQ001"))));
        }

        [Fact]
        public void StartCheck_runs_one_group_with_the_callers_rule_filters()
        {
            var p = Pkg.Value;
            var layers = p.Open();
            Assert.Equal(new[] { "JZ001:H2" }, Findings(RuleCheckOpertion_DTB.StartCheck(T2, p.Db, layers,
                RuleType.地类属性与举证照片逻辑性检查, Rules("JZ001", "JZ005"), new List<string> { "JZ005" })));
            Assert.Equal(new[] { "JZ001:H2", "JZ005:H1" }, Findings(RuleCheckOpertion.StartCheck(T2, p.Db, layers,
                RuleType.地类属性与举证照片逻辑性检查, Rules("JZ001", "JZ005"))));
            Assert.Equal(new[] { "JZ005:H1" }, Findings(RuleCheckOpertion.StartCheck(T2, p.Db, layers,
                RuleType.地类属性与举证照片逻辑性检查, Rules("JZ001", "JZ005"), new List<string> { "JZ001" })));
            // A checker called directly checks the task it is handed.
            Assert.Equal(new[] { "JZ001:H2" }, Findings(new DLSXYJZZPCheck_DTB { ExcuteRules = Rules("JZ001") }.ExcuteCheck(T2, p.Db, layers)));
            Assert.Equal(new[] { "CZC001:K1", "CZC002:K2", "CZC101:K4", "CZC201:K3", "CZC203:K2", "CZC203:K4" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T3, p.Db, layers, RuleType.城镇村属性上图检查)));
            // A first call in a process finds DLParams empty: each entry fills it, so T3's parcels, all of valid codes, pass BN001.
            var entries = new Func<List<RuleEntity>>[] {
                () => RuleCheckOpertion.StartCheck(T3, p.Db, layers, RuleType.通用类表内逻辑性检查, Rules("BN001")),
                () => RuleCheckOpertion_DTB.StartCheck(T3, p.Db, layers, RuleType.通用类表内逻辑性检查, Rules("BN001")) };
            foreach (var entry in entries)
            {
                DLParams.DLBMDIC.Clear(); DLParams.ZZSCDIC.Clear(); DLParams.TBXHDMDIC.Clear();
                Assert.Empty(Findings(entry()));
            }
        }
    }
}
