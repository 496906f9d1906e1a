/*
 * Runs StartYCLCheck on small wyrw tables. An empty XZQDM or XZDM must give YCLSX under the task's
 * TBBSM, and overlapping task polygons must give one YCLOverlap, while polygons that only touch
 * give nothing.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class PreCheckTests
    {
        [Fact]
        public void StartYCLCheck_reports_empty_codes_and_real_overlaps_but_not_shared_edges()
        {
            string db = Path.Combine(TestPackage.NewFolder(), "package.db");
            // P2 and P3 overlap in the square 117.11 to 117.12 by 30.01 to 30.02. P3 and P4 only
            // share the line x = 117.13.
            TestPackage.AddTable(db, "wyrw", new[] { "TBBSM", "XZQDM", "XZDM", "CJDM", "egeometry" },
                new object[] { "P1", "", "360102001", "360102001001", TestPackage.Rectangle(117.00, 30.00, 117.01, 30.01) },
                new object[] { "P2", "360102", "360102001", "360102001001", TestPackage.Rectangle(117.10, 30.00, 117.12, 30.02) },
                new object[] { "P3", "360102", "360102001", "360102001001", TestPackage.Rectangle(117.11, 30.01, 117.13, 30.03) },
                new object[] { "P4", "360102", "360102001", "360102001001", TestPackage.Rectangle(117.13, 30.01, 117.15, 30.03) });

            var found = RuleCheckOpertion.StartYCLCheck(db);

            Assert.Equal("P1", Assert.Single(found, r => r.RuleCode == "YCLSX").ErrorId);
            // The overlap is reported once, under P2, and not a second time under P3.
            Assert.Equal("P2", Assert.Single(found, r => r.RuleCode == "YCLOverlap").ErrorId);
            Assert.DoesNotContain(found, r => r.ErrorId == "P4" || r.ErrorId == "P3");
            Assert.Equal(2, found.Count);
        }

        [Fact]
        public void StartYCLCheck_reports_each_task_with_empty_codes_when_TBBSM_is_stored_as_a_number()
        {
            string db = Path.Combine(TestPackage.NewFolder(), "package.db");
            // TBBSM is an INTEGER column here, yet the ids must come back as the strings "101" and
            // "102". 101 lacks XZQDM and 102 lacks XZDM.
            TestPackage.AddTable(db, "wyrw", new[] { "TBBSM INTEGER", "XZQDM", "XZDM", "CJDM", "egeometry" },
                new object[] { 101, "", "360102001", "360102001001", TestPackage.Rectangle(117.00, 30.00, 117.01, 30.01) },
                new object[] { 102, "360102", "", "360102001001", TestPackage.Rectangle(117.10, 30.00, 117.11, 30.01) });

            var found = RuleCheckOpertion.StartYCLCheck(db);

            Assert.Equal(new[] { "101", "102" }, found.Where(r => r.RuleCode == "YCLSX").Select(r => r.ErrorId));
            Assert.Equal(2, found.Count);
        }
    }
}
