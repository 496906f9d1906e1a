/*
 * Builds a static, in-memory list of DcTable rows, each pairing a Code with a GradeLevel and a
 * DeductNumber. Init fills XZBMDIC in three blocks. The first block gives some codes a single row
 * whose GradeLevel holds all five grades joined by commas. The other two blocks give each code in
 * their list one row per grade, from 1 to 5, copied from that block's own five-row template.
 * XZBMDIC stays empty until Init has run.
 */
using System.Collections.Generic;

namespace Elrozo.RuleCheck
{
    /// <summary>
    /// 调查参数匹配表
    /// </summary>
    public class DCParams
    {
        /// <summary>
        /// Despite the DIC in its name this is a List, not a keyed dictionary, so finding a row
        /// means scanning by Code and GradeLevel. A code outside these lists has no row at all.
        /// </summary>
        public static List<DcTable> XZBMDIC = new List<DcTable>();

        public static void Init()
        {
            // Once the list holds rows, later calls return here without adding duplicates. If the
            // list has been cleared, the next call rebuilds it from scratch.
            if (XZBMDIC != null && XZBMDIC.Count > 0)
                return;
            // These 28 codes get one row each, with every grade packed into one comma-joined
            // GradeLevel and DeductNumber 0. Comparing GradeLevel exactly with "3" does not match
            // such a row, unlike the per-grade rows added below.
            XZBMDIC.Add(new DcTable() { Code = "440103", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440104", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440105", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440106", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440113", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440115", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440402", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440403", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440404", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440507", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440511", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440512", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440515", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440604", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440605", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440606", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440607", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440608", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440703", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440704", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440802", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440803", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440804", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440811", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440883", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "440902", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "441702", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });
            XZBMDIC.Add(new DcTable() { Code = "442000", GradeLevel = "1,2,3,4,5", DeductNumber = 0 });


            List<string> xzbms = new List<string>() { "440111", "440112", "440114", "440203", "440204", "440303", "440304", "440305", "440306", "440307", "440308", "440309", "440310", "440311", "440513", "440514", "440523", "440705", "440781", "440783", "440784", "440785", "440823", "440825", "440881", "440882", "440904", "440982", "441202", "441203", "441284", "441302", "441303", "441402", "441502", "441521", "441581", "441704", "441721", "441802", "441900", "445224" };
            List<DcTable> areaList = new List<DcTable>();
            // Template of per-grade values for the xzbms codes, with Code left null until each
            // copy sets it. For example, code "440111" at grade "3" becomes a row carrying
            // 0.10562, and at grade "1" a row carrying 0.
            areaList.Add(new DcTable() { GradeLevel = "1", DeductNumber = 0 });
            areaList.Add(new DcTable() { GradeLevel = "2", DeductNumber = 0.08067 });
            areaList.Add(new DcTable() { GradeLevel = "3", DeductNumber = 0.10562 });
            areaList.Add(new DcTable() { GradeLevel = "4", DeductNumber = 0.11616 });
            areaList.Add(new DcTable() { GradeLevel = "5", DeductNumber = 0.11248 });
            // The outer loop runs over codes and the inner loop over the template, so rows land
            // grouped by code in grade order 1 to 5.
            foreach (string xzbm in xzbms)
            {
                foreach (DcTable tab in areaList)
                {
                    // Each row is a new DcTable rather than tab itself, so every list entry is its
                    // own object. Changing one row's DeductNumber then leaves the template and
                    // other codes' rows alone.
                    DcTable table = new DcTable();
                    table.Code = xzbm;
                    table.GradeLevel = tab.GradeLevel;
                    table.DeductNumber = tab.DeductNumber;
                    XZBMDIC.Add(table);
                }
            }
            List<string> xzbms1 = new List<string>() { "440117", "440118", "440205", "440222", "440224", "440229", "440232", "440233", "440281", "440282", "440981", "440983", "441204", "441223", "441224", "441225", "441226", "441322", "441323", "441324", "441403", "441422", "441423", "441424", "441426", "441427", "441481", "441523", "441602", "441621", "441622", "441623", "441624", "441625", "441781", "441803", "441821", "441823", "441825", "441826", "441881", "441882", "445102", "445103", "445122", "445202", "445203", "445222", "445281", "445302", "445303", "445321", "445322", "445381", "449991", "449992" };
            // Same shape as areaList but with its own value per grade. For example, code "441602"
            // at grade "4" gets 0.13306, against 0.11616 for a grade-4 row of an xzbms code.
            List<DcTable> areaList1 = new List<DcTable>();
            areaList1.Add(new DcTable() { GradeLevel = "1", DeductNumber = 0 });
            areaList1.Add(new DcTable() { GradeLevel = "2", DeductNumber = 0.06897 });
            areaList1.Add(new DcTable() { GradeLevel = "3", DeductNumber = 0.09371 });
            areaList1.Add(new DcTable() { GradeLevel = "4", DeductNumber = 0.13306 });
            areaList1.Add(new DcTable() { GradeLevel = "5", DeductNumber = 0.13863 });
            foreach (string xzbm in xzbms1)
            {
                foreach (DcTable tab in areaList1)
                {
                    DcTable table = new DcTable();
                    table.Code = xzbm;
                    table.GradeLevel = tab.GradeLevel;
                    table.DeductNumber = tab.DeductNumber;
                    XZBMDIC.Add(table);
                }
            }
        }
    }

    /// <summary>
    /// Plain data row whose parameterless constructor leaves Code and GradeLevel null. Every row
    /// Init adds to XZBMDIC has both set.
    /// </summary>
    public class DcTable
    {
        public DcTable()
        { }

        public string Code { get; set; }

        public string GradeLevel { get; set; }

        /// <summary>
        /// Nullable, but starts at 0 rather than null, so it stays 0 unless null is assigned
        /// explicitly.
        /// </summary>
        public double? DeductNumber { get; set; } = 0;

    }
}
