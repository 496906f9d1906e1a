/*
 * Runs single rule groups of RuleCheckOpertion_DTB.StartCheck, and TXSXCheck_DTB.TX029 directly,
 * on packages built for the test. Each parcel is placed and given attributes so that it either
 * trips one rule or sits just on the passing side of it. Parcels in a package never touch one
 * another, and the reference layers from p.Open() are placed against them. Each test compares
 * every finding, written as rule code and identifier, with an exact expected list, so a parcel
 * that should pass is checked as closely as one that should fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrozo.RuleCheck.XJRuleCheck;
using ESRI.ArcGIS.Geodatabase;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    public class RuleBranchTests
    {
        /// <summary>
        /// StartCheck takes the rule names as one-item tuples.
        /// </summary>
        static List<Tuple<string>> Rules(params string[] names) => names.Select(n => new Tuple<string>(n)).ToList();

        /// <summary>
        /// Only the even positions move; these are the x values of the flat x, y list.
        /// </summary>
        static double[] Shift(double dx, params double[] ring) => ring.Select((v, i) => i % 2 == 0 ? v + dx : v).ToArray();

        [Fact]
        public void TXSXJC_sub_codes_and_TX012_report_by_their_thresholds()
        {
            // This makes 301 points around a 20 m circle centred at (20, 0). Taking i % 300 makes
            // the last point repeat the first and close the ring. The gap between points is 2 x pi
            // x 20 / 300, about 0.42 m.
            var circle = Enumerable.Range(0, 301).Select(i => i % 300 * Math.PI / 150).SelectMany(a => new[] { 20 - 20 * Math.Cos(a), 20 * Math.Sin(a) }).ToArray();
            var sharp = new double[] { 0, 0, 60, 8, 60, 0, 0, 0 };    // 7.6 degrees at the origin
            var p = new RulePackage();
            p.Parcel("OK", Rect(0, 0, 40))                              // the first row picks the zone
             .Parcel("SPARSE", Rect(100, 0, 100))                       // 100 m between vertices: TX003
             .Parcel("DENSE", Shift(300, circle))                       // 0.42 m between vertices: TX003
             .Parcel("SHARP", Shift(400, sharp))                        // TX010
             .Parcel("NARROW", Shift(500, 0, 0, 60, 15, 60, 0, 0, 0))   // 14 degrees: TX101
             .Parcel("TOWN", Shift(600, sharp), "0101", T, ("CZCTBBH", "C1")) // town parcels skip the angle checks
             .Parcel("SMALL", Rect(700, 0, 5))                          // 25 m2: TX005
             .Parcel("TTQ", Rect(800, 0, 5), "0101", T, ("DDTCBZ", "1303"), ("DDTCMC", "推土区")) // TX105
             .Parcel("TINY", Rect(900, 0, 3))                           // 9 m2, area/length 0.75: TX005, TX005A, TX102
             .Parcel("STRIP", Rect(1000, 0, 120, 0.3))                  // area/length 0.15: TX011
             .Parcel("BAND", Rect(1200, 0, 60, 1.5))                    // area/length 0.73: TX102
             .Parcel("ROAD", Rect(1300, 0, 120, 0.3), "1001")           // roads may be narrow
             .Parcel("NINE", Rect(1500, 0, 3), "9903");                 // 99 codes skip every check
            // OK, TOWN, ROAD and NINE must give no finding at all, while TINY alone gives three.
            Assert.Equal(new[] { "TX003:DENSE", "TX003:SPARSE", "TX005:SMALL", "TX005:TINY", "TX005A:TINY", "TX010:SHARP",
                    "TX011:STRIP", "TX101:NARROW", "TX102:BAND", "TX102:TINY", "TX105:TTQ" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, new Dictionary<string, IFeatureClass>(), RuleType.图形属性规范性检查, Rules("TXSXJC"))));

            // TX012: the parcels of task 0012 make up its TBMJ, but 8 ha of its polygon lie outside them.
            const string T12 = "340100RW0012";
            // The task polygon is 400 by 300 = 120000 m2 and PART is 400 by 100 = 40000 m2, which
            // leaves 80000 m2 outside every parcel.
            p.Parcel("PART", Rect(0, 1000, 400, 100), "0101", T12).Task(Rect(0, 1000, 400, 300), T12);
            Assert.Equal(new[] { "TX012:" + T12 },
                Findings(RuleCheckOpertion_DTB.StartCheck(T12, p.Db, new Dictionary<string, IFeatureClass>(), RuleType.图形属性规范性检查, Rules("TX012"))));
        }

        [Fact]
        public void HFSX_compares_the_share_inside_GDHFSX_with_the_threshold_of_each_restoration_attribute()
        {
            var p = new RulePackage();
            var parts = new List<(double[], string)>();
            // shares are the parts of each 40 by 40 parcel's width that GDHFSX features cover,
            // laid out from left to right.
            var cases = new (string bsm, string dlbm, string zzsxdm, double[] shares)[]
            {
                ("J50", "0201", "JKHF", new[] { 0.5 }),           // < 0.8: HFSX001
                ("J85", "0201", "JKHF", new[] { 0.5, 0.35 }),     // 0.8 - 0.9, two features united: HFSX004
                ("J95", "0201", "JKHF", new[] { 0.95 }),
                ("G30", "0404", "GCHF", new[] { 0.3 }),           // < 0.4: HFSX002
                ("G50", "0404", "GCHF", new[] { 0.5 }),
                ("N60", "0201", "", new[] { 0.6 }),               // unmarked but > 0.5 inside: HFSX003
                ("N40", "0201", "", new[] { 0.4 }),
                ("F00", "0101", "JKHF", new double[0]),           // not a class HFSX looks at
            };
            for (int i = 0; i < cases.Length; i++)
            {
                var (bsm, dlbm, zzsxdm, shares) = cases[i];
                p.Parcel(bsm, Rect(i * 100, 0, 40), dlbm, T, ("ZZSXDM", zzsxdm));
                double x = i * 100;
                // Each share becomes a full-height strip 40 x s wide, starting where the previous
                // one ended. J85's 20 m and 14 m strips therefore touch and together cover 0.85 of
                // the parcel.
                foreach (var s in shares) { parts.Add((Rect(x, 0, 40 * s, 40), zzsxdm)); x += 40 * s; }
            }
            // Each strip carries its parcel's ZZSXDM, including the empty code of N60 and N40.
            p.Layer("GDHFSX", "ZZSXDM", Zone, parts.ToArray());
            // J95 at 0.95, G50 at 0.5 and N40 at 0.4 stay on the passing side, and F00 has no
            // strips at all.
            Assert.Equal(new[] { "HFSX001:J50", "HFSX002:G30", "HFSX003:N60", "HFSX004:J85" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, p.Open(), RuleType.通用类表间逻辑性检查, Rules("HFSX"))));
        }

        [Fact]
        public void Table_rules_read_NULL_as_empty_and_take_the_codes_their_messages_allow()
        {
            var p = new RulePackage();
            p.Parcel("OK", Rect(0, 0, 40))
             .Parcel("ZN", Rect(100, 0, 40), "0101", T, ("ZZSXDM", "WG"))                  // name NULL: BN002
             .Parcel("ZB", Rect(200, 0, 40), "0201", T, ("ZZSXDM", null))                  // code and name NULL
             .Parcel("XN", Rect(300, 0, 40), "0101", T, ("TBXHDM", "HDGD"))                // name NULL: BN003
             .Parcel("GN", Rect(400, 0, 40), "0101", T, ("GDLX", null))                    // DL010
             .Parcel("KN", Rect(500, 0, 40), "0201K", T, ("ZZSXDM", null))                 // DL023
             .Parcel("KJ", Rect(600, 0, 40), "0201K", T, ("ZZSXDM", "JKHF"))
             .Parcel("CN", Rect(700, 0, 40), "0601", T, ("CZCSXM", null))                  // DL042
             .Parcel("C1", Rect(800, 0, 40), "0601", T, ("CZCSXM", "201"))
             .Parcel("L04", Rect(900, 0, 40), "0404", T, ("TBXHDM", "LJTM"))               // 0404 and 0404A may be LJTM
             .Parcel("L04A", Rect(1000, 0, 40), "0404A", T, ("TBXHDM", "LJTM"))
             .Parcel("L01", Rect(1100, 0, 40), "0101", T, ("TBXHDM", "LJTM"))              // DL057
             .Parcel("EE", Rect(1200, 0, 40), "0201", T, ("DDTCBZ", ""), ("DDTCMC", ""))   // BN005
             .Parcel("NN", Rect(1300, 0, 40), "0201", T, ("DDTCBZ", null), ("DDTCMC", null)) // BN005
             .Parcel("LS", Rect(1400, 0, 40), "0201", T, ("DDTCBZ", "1301"), ("DDTCMC", "临时用地"))
             .Parcel("RN", Rect(1500, 0, 40), "1001", T, ("DDTCBZ", null), ("DDTCMC", null)) // DL083 and BN005
             .Parcel("R5", Rect(1600, 0, 40), "1003", T, ("DDTCBZ", "1305"), ("DDTCMC", "路面范围"))
             .Sql("UPDATE DTBDLTBGX SET ZZSXMC = NULL WHERE BSM IN ('ZN', 'ZB')").Sql("UPDATE DTBDLTBGX SET TBXHMC = NULL WHERE BSM = 'XN'");
            // KJ, C1, L04, L04A, LS and R5 carry attributes that their codes allow, and ZB has
            // both code and name NULL. None of them is expected here.
            Assert.Equal(new[] { "BN002:ZN", "BN003:XN", "BN005:EE", "BN005:NN", "BN005:RN", "DL010:GN", "DL023:KN", "DL042:CN",
                    "DL057:L01", "DL083:RN" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, new Dictionary<string, IFeatureClass>(), RuleType.通用类表内逻辑性检查,
                    Rules("BN002", "BN003", "DL010", "DL023", "DL042", "DL057", "BN005", "DL083"))));
        }

        [Fact]
        public void Cross_table_rules_keep_to_the_task_the_slope_and_the_patch_outside_NYZXMTB()
        {
            const string T2 = "340100RW0002";
            var p = new RulePackage();
            // S2 belongs to T2, so it only matters in the second StartCheck run below.
            p.Parcel("S1", Rect(0, 0, 40)).Sql("INSERT INTO DTBLSYDGX VALUES ('S1', 'S1')")  // uncoded patch in DTBLSYDGX: DDTC101
             .Parcel("S2", Rect(0, 100, 40), "0101", T2)                                     // task T2 has no such row
             .Parcel("H0", Rect(100, 0, 40), "0404")                                         // in LNGDFW: LHGD101
             .Parcel("H5", Rect(200, 0, 40), "0404")                                         // in LNGDFW, but all of grade-5 slope
             .Parcel("GI", Rect(320, 20, 40), "0201", T, ("DDTCBZ", "1302"), ("DDTCMC", "光伏板区")) // inside a larger NYZXMTB: GFBQ201
             .Parcel("GO", Rect(400, 20, 40), "0201", T, ("DDTCBZ", "1302"), ("DDTCMC", "光伏板区")); // wholly outside: GFBQ202
            // LNGDFW spans x 90 to 250 and y -10 to 50, covering H0 and H5. The grade-5 SJXF_PDT
            // spans x 195 to 245 and covers all of H5 (200 to 240). NYZXMTB spans x 300 to 380 and
            // y 0 to 80, holding GI (320 to 360, 20 to 60) and missing GO.
            p.Layer("JC_DLTB", "DLBM", Zone, (Rect(-50, -50, 500, 300), "0101"));
            p.Layer("LNGDFW", null, Zone, (Rect(90, -10, 160, 60), null));
            p.Layer("SJXF_PDT", "PDJB", Zone, (Rect(195, -5, 50), "5"));
            p.Layer("NYZXMTB", null, Zone, (Rect(300, 0, 80), null));
            var rules = Rules("DDTC101", "LHGXGCGD", "DDTC20X");
            Assert.Equal(new[] { "DDTC101:S1", "GFBQ201:GI", "GFBQ202:GO", "LHGD101:H0" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, p.Open(), RuleType.通用类表间逻辑性检查, rules)));
            // Run for T2, whose only parcel is S2, the same rules find nothing, so parcels of T
            // are not checked under another task.
            Assert.Empty(Findings(RuleCheckOpertion_DTB.StartCheck(T2, p.Db, p.Open(), RuleType.通用类表间逻辑性检查, rules)));
        }

        [Fact]
        public void DDTC20X_weighs_the_parts_inside_and_outside_NYZXMTB_against_200_m2()
        {
            var p = new RulePackage();
            p.Parcel("IN", Rect(0, 0, 40), "0201", T, ("DDTCBZ", "1302"))          // 800 m2 inside and outside: GFBQ201, GFBQ202
             .Parcel("IN0601", Rect(100, 0, 40), "0601", T, ("DDTCBZ", "1302"))    // industrial land may lie inside
             .Parcel("EDGE", Rect(200, 0, 40), "0201", T, ("DDTCBZ", "1302"))      // 160 m2 inside, 1440 m2 outside: GFBQ202
             .Parcel("OUT", Rect(300, 0, 40), "0201", T, ("DDTCBZ", "1302"))       // 1440 m2 outside: GFBQ202
             .Parcel("OUT0204", Rect(400, 0, 40), "0204", T, ("DDTCBZ", "1302"))   // 0204 is on the list
             .Parcel("TTQ", Rect(500, 0, 40), "0601", T, ("DDTCBZ", "1303"))       // 800 m2 outside: TTQ203
             .Parcel("TTQIN", Rect(600, 0, 40), "0601", T, ("DDTCBZ", "1303"))
             .Parcel("TTQ01", Rect(700, 0, 40), "0101", T, ("DDTCBZ", "1303"));    // not construction land
            // The NYZXMTB strips cover the first 20 m of IN, IN0601 and TTQ. They cover the first
            // 4 m of EDGE, OUT and OUT0204, that is 4 x 40 = 160 m2 each, and all of TTQIN.
            p.Layer("NYZXMTB", null, Zone, (Rect(0, 0, 20, 40), null), (Rect(100, 0, 20, 40), null), (Rect(200, 0, 4, 40), null),
                (Rect(270, 0, 34, 40), null), (Rect(370, 0, 34, 40), null), (Rect(500, 0, 20, 40), null), (Rect(600, 0, 40), null));
            p.Layer("JC_DLTB", "DLBM", Zone, (Rect(-50, -50, 900, 150), "0101"));
            // 160 m2 inside stays below the 200 m2 limit, so EDGE and OUT get only GFBQ202, while
            // IN, with 800 m2 on each side, gets both. OUT0204, IN0601, TTQIN and TTQ01 give
            // nothing.
            Assert.Equal(new[] { "GFBQ201:IN", "GFBQ202:EDGE", "GFBQ202:IN", "GFBQ202:OUT", "TTQ203:TTQ" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, p.Open(), RuleType.通用类表间逻辑性检查, Rules("DDTC20X"))));
        }

        [Fact]
        public void JZ009_JZ013_and_JZ015_judge_the_unchanged_and_the_changed_part_of_a_parcel()
        {
            var p = new RulePackage();
            p.Parcel("SAME", Rect(300, 0, 40), "0404A")                                  // 0404 -> 0404A counts as unchanged: JZ009
             .Sql("UPDATE DTBDLTBGXGC SET BGQDLBM = '0404' WHERE BGHTBBSM = 'SAME'")
             .Parcel("NOWHY", Rect(400, 0, 40), "0101", T, ("SFGX", "未变更"))             // no reason given: JZ013
             .Parcel("J1", Rect(500, 0, 40), "0101", T, ("SFGX", "未变更"), ("WBGYY", "J1"))
             .Parcel("HALF", Rect(0, 0, 40))                                             // half on a 0201 base parcel: JZ015
             .Parcel("KEPT", Rect(100, 0, 40))                                           // all on 0101
             .Parcel("MOVED", Rect(200, 0, 40));                                         // all on 0201
            // The base layer puts HALF over 0101 for x 0 to 20 and over 0201 for 20 to 40. KEPT
            // lies wholly on 0101 and MOVED wholly on 0201.
            p.Layer("JC_DLTB", "DLBM", Zone, (Rect(0, 0, 20, 40), "0101"), (Rect(20, 0, 20, 40), "0201"),
                (Rect(100, 0, 40), "0101"), (Rect(200, 0, 40), "0201"));
            // J1 gives a WBGYY reason and is not expected. Neither are KEPT and MOVED, each of
            // which lies on a single base class.
            Assert.Equal(new[] { "JZ009:SAME", "JZ013:NOWHY", "JZ015:HALF" },
                Findings(RuleCheckOpertion_DTB.StartCheck(T, p.Db, p.Open(), RuleType.地类属性与举证照片逻辑性检查, Rules("JZ009", "JZ013", "JZ015"))));
        }

        [Fact]
        public void TX029_reports_parcels_not_wholly_inside_the_administrative_area()
        {
            var p = new RulePackage();
            p.Parcel("IN", Rect(0, 0, 40)).Parcel("CROSS", Rect(430, 0, 40)).Parcel("OUT", Rect(1000, 0, 40));
            // The area spans x -50 to 450, so CROSS (430 to 470) sticks out by 20 m and OUT lies
            // wholly outside.
            p.Layer("JC_XZQ", null, Zone, (Rect(-50, -50, 500, 300), null));
            Assert.Equal(new[] { "TX029:CROSS", "TX029:OUT" },
                Findings(new TXSXCheck_DTB { TBBSM = T, SourcePath = p.Db, DicFeatureClass = p.Open() }.TX029()));
        }
    }
}
