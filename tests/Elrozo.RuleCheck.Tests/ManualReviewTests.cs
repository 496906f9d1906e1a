/*
 * Builds an SQLite package with DTBDLTBGX parcels, one DTBDLTBGXGC change record and a WYRW task
 * row. It then checks manual-review rule codes in two ways: through RuleCheckOpertion.StartCheck
 * for task T1, and through a WLHRGChecker per parcel. Each case builds its own database in a new
 * temp folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Elrozo.RuleCheck;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class ManualReviewTests
    {
        // One task T1 with six parcels: P1 DDTCBZ 1301 (and DLBM 9903), P2 DLBM 9903, P3 DLBM 0404,
        // P4 farmland with a 0103->0101 change of 40 % (and CZC 201->203), P5 with CZCTBBH, P6 of TBLX BCGD;
        // P5 and P6 are gardens with neither recovery attribute nor TBXHDM. P7 (task T3) is BCGD farmland.
        private static string BuildPackage()
        {
            // A GUID-named folder gives each call its own database, so theory rows never share
            // one.
            string dir = Path.Combine(Path.GetTempPath(), "manual_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "pkg.db");
            using (var cn = new SQLiteConnection("Data Source=" + db))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    // Only T1 has a WYRW row; X1 of task T2 never appears in the StartCheck
                    // output, and P7 of T3 is checked only through WLHRGChecker.
                    cmd.CommandText =
                        "CREATE TABLE DTBDLTBGX(BSM TEXT, TBBSM TEXT, DLBM TEXT, DDTCBZ TEXT, ZZSXDM TEXT, TBXHDM TEXT, TBMJ REAL, TBLX TEXT, CZCTBBH TEXT);" +
                        "CREATE TABLE DTBDLTBGXGC(BGHTBBSM TEXT, BGQDLBM TEXT, BGHDLBM TEXT, TBBGMJ REAL, BGQCZCSXM TEXT, BGHCZCSXM TEXT);" +
                        "CREATE TABLE WYRW(TBBSM TEXT, JCDL TEXT, FWY INTEGER);" +
                        "INSERT INTO WYRW VALUES('T1', NULL, 0);" +
                        "INSERT INTO DTBDLTBGX VALUES" +
                        "('P1','T1','9903','1301',NULL,NULL,1000.0,NULL,NULL)," +
                        "('P2','T1','9903',NULL,NULL,NULL,1000.0,NULL,NULL)," +
                        "('P3','T1','0404',NULL,NULL,NULL,1000.0,NULL,NULL)," +
                        "('P4','T1','0101',NULL,'',NULL,1000.0,NULL,NULL)," +
                        "('P5','T1','0201',NULL,NULL,NULL,1000.0,NULL,'C5')," +
                        "('P6','T1','0201',NULL,NULL,NULL,1000.0,'BCGD',NULL)," +
                        "('X1','T2','9903',NULL,NULL,NULL,1000.0,NULL,NULL)," +
                        "('P7','T3','0101',NULL,NULL,NULL,1000.0,'BCGD',NULL);" +
                        "INSERT INTO DTBDLTBGXGC VALUES('P4','0103','0101',400.0,'201','203');";
                    cmd.ExecuteNonQuery();
                }
            }
            return db;
        }

        [Theory]
        [InlineData(null, "P1:DDTC301 P2:MS001 P3:HCD001 P4:GD301 P5:SX301 P6:SX301")]
        [InlineData("MS001,QT303", "P1:MS001 P2:MS001 P3:QT303 P4:QT303 P5:QT303 P6:QT303")]
        public void StartCheck_manual_review_gives_each_parcel_of_the_task_its_first_hit(string rules, string expected)
        {
            // A null rule list passes null, so every rule runs; otherwise each code is wrapped in
            // a one-item tuple.
            var excute = rules?.Split(',').Select(r => Tuple.Create(r)).ToList();
            // An empty layer dictionary is passed; these checks need no reference layers.
            var errors = RuleCheckOpertion.StartCheck("T1", BuildPackage(), new Dictionary<string, IFeatureClass>(),
                RuleType.单图斑建库人工检查, excute);

            Assert.DoesNotContain(errors, e => (e.ErrorId + e.ErrorTip).Contains("失败"));
            // Each T1 parcel appears exactly once, with the first rule that hit it. With the
            // filter, P1 gets MS001 because DDTC301 is not in the list.
            Assert.Equal(expected, string.Join(" ", errors.OrderBy(e => e.ErrorId).Select(e => e.ErrorId + ":" + e.RuleCode)));
            // QT303 results are reported against BGFW; all others against DTBDLTBGX.
            Assert.All(errors, e => Assert.Equal(e.RuleCode == "QT303" ? "BGFW" : "DTBDLTBGX", e.CheckObject));
        }

        [Theory]
        [InlineData(null, "P1:DDTC301/ P2:MS001/ P3:HCD001/ P4:GD301/CZC302 P5:SX301/CZ001 P6:BCGD003/ P7:BCGD002/")]
        // The run follows the rule list's order, not the filter's; a filter without QT303 can leave a parcel with null.
        [InlineData("QT303,MS001,CZC302", "P1:MS001/ P2:MS001/ P3:QT303/ P4:QT303/CZC302 P5:QT303/ P6:QT303/ P7:QT303/")]
        [InlineData("HCD001,NOSUCH", "P1:/ P2:/ P3:HCD001/ P4:/ P5:/ P6:/ P7:/")]
        public void WLHRGChecker_returns_first_hit_code_per_parcel(string rules, string expected)
        {
            string db = BuildPackage();
            // Unlike StartCheck, the checker takes plain strings.
            var excute = rules?.Split(',').ToList();
            var got = new[] { "P1", "P2", "P3", "P4", "P5", "P6", "P7" }.Select(bsm =>
            {
                var checker = new WLHRGChecker(bsm, db, excute);
                // CheckDL gives the land-class code and CheckCZC the CZC code; a null result
                // prints as nothing before or after the slash.
                return bsm + ":" + checker.CheckDL() + "/" + checker.CheckCZC();
            });
            Assert.Equal(expected, string.Join(" ", got));
        }
    }
}
