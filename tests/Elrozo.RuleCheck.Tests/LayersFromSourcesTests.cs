/*
 * Runs StartXJSHCheck end to end on an SQLite package and two reference layers: one in a file
 * geodatabase and one in an Access .mdb. Each layer is reached through a BasicDataInfo that maps a
 * rule-facing name to a class inside its workspace. The test checks that both sources open without
 * errors and that only B1 is reported by JZ008.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrozo.RuleCheck.AEHelper;
using Elrozo.RuleCheck.XJRuleCheck;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class LayersFromSourcesTests
    {
        [Fact]
        public void StartXJSHCheck_opens_reference_layers_from_a_file_gdb_and_an_access_mdb()
        {
            string dir = TestPackage.NewFolder();
            // B1 and B2 are 0.001 degree parcels of task T1, with geometry in 4490 degrees; the
            // wyrw row gives T1 a range covering both.
            string db = TestPackage.AddTable(Path.Combine(dir, "package.db"), "dtbdltbgx", new[] { "BSM", "TBBSM", "DLBM", "SFGX", "egeometry" },
                new object[] { "B1", "T1", "0101", "部分变更", TestPackage.Rectangle(117.000, 30.000, 117.001, 30.001) },
                new object[] { "B2", "T1", "0101", "部分变更", TestPackage.Rectangle(117.010, 30.010, 117.011, 30.011) });
            TestPackage.AddTable(db, "wyrw", new[] { "TBBSM", "egeometry" }, new object[] { "T1", TestPackage.Rectangle(117.000, 30.000, 117.011, 30.011) });
            // B1 lies in a 0201 base parcel, so JZ008 reports it. B2 lies in a 0101 base parcel and only half in a 0201
            // one: JZ008's where clause (DLBM<>'0101') leaves the 0101 parcel out, so B2's share stays at a half.
            string gdb = Path.Combine(dir, "base.gdb"), mdb = Path.Combine(dir, "cngd.mdb");
            // Base parcels are given in 4490 degrees and projected into zone 39 by Layers.Rect.
            Layers.Create(gdb, "DLTB", ("0201", Layers.Rect(116.999, 29.999, 117.002, 30.002, 4490)),
                ("0101", Layers.Rect(117.009, 30.009, 117.012, 30.012, 4490)), ("0201", Layers.Rect(117.0095, 30.009, 117.0105, 30.012, 4490)))
                .CloseWorkspace(true);
            Layers.Create(mdb, "CNGD", ("0101", Layers.Rect(117.1, 30.1, 117.2, 30.2, 4490))).CloseWorkspace(true);
            // FeatureClassName maps each rule-facing name (JC_DLTB, JC_CNGD) to the class stored
            // in that workspace.
            var sources = new List<BasicDataInfo>
            {
                new BasicDataInfo { WorkspacePath = gdb, WorkspaceType = WorkspaceTypeEnum.GDBFile, FeatureClassName = new Dictionary<string, string> { { "JC_DLTB", "DLTB" } } },
                new BasicDataInfo { WorkspacePath = mdb, WorkspaceType = WorkspaceTypeEnum.MDBFile, FeatureClassName = new Dictionary<string, string> { { "JC_CNGD", "CNGD" } } },
            };

            // Only JC001 and JZ008 run, for task T1.
            var found = RuleCheckOpertion_DTB.StartXJSHCheck("T1", db, sources, "", new List<Tuple<string>> { Tuple.Create("JC001"), Tuple.Create("JZ008") });

            // No tip may mention a failure, an open error or a missing class, so both sources
            // opened.
            Assert.DoesNotContain(found, r => r.ErrorTip.Contains("失败") || r.ErrorTip.Contains("打开") || r.ErrorTip.Contains("未找到"));
            // JC001 finds nothing, and JC003 was not requested.
            Assert.DoesNotContain(found, r => r.RuleCode == "JC001" || r.RuleCode == "JC003");
            Assert.Equal("B1", Assert.Single(found, r => r.RuleCode == "JZ008").ErrorId);
        }
    }
}
