/*
 * Exercises SQLiteDBOperate on a fresh temp db: OnlySQL writes, ExceDataTable reads rows back as a
 * DataTable, and ExecuteZip must shrink the file without losing rows. Failures in each call must
 * surface as exceptions.
 */
using System;
using System.Data;
using System.IO;
using Elrozo.RuleCheck.CheckHelper;
using Xunit;

namespace Elrozo.RuleCheck.Tests
{
    public class SQLiteDBOperateTests
    {
        [Fact]
        public void OnlySQL_writes_what_ExceDataTable_reads_and_ExecuteZip_shrinks_the_file()
        {
            string dbPath = Path.Combine(Directory.CreateTempSubdirectory("sqliteop").FullName, "pkg.db");
            var op = SQLiteDBOperate.Instance;
            op.OnlySQL("CREATE TABLE wyrw (TBBSM TEXT, MJ REAL)", dbPath);
            op.OnlySQL("INSERT INTO wyrw VALUES ('T1', 12.5), ('T2', 3)", dbPath);
            op.OnlySQL("CREATE TABLE filler (x TEXT)", dbPath);
            // Eight cross joins of wyrw's two rows make 256 rows of 2000 hex characters; dropping
            // the table afterwards leaves a large file for the size check.
            op.OnlySQL("INSERT INTO filler SELECT hex(randomblob(1000)) FROM wyrw, wyrw a, wyrw b, wyrw c, wyrw d, wyrw e, wyrw f, wyrw g", dbPath);
            op.OnlySQL("DROP TABLE filler", dbPath);

            // Only T1 has MJ above 10, so one row comes back.
            DataTable dt = op.ExceDataTable(dbPath, "SELECT TBBSM, MJ FROM wyrw WHERE MJ > 10");
            Assert.Single(dt.Rows);
            Assert.Equal("T1", dt.Rows[0]["TBBSM"]);
            Assert.Equal(12.5, Convert.ToDouble(dt.Rows[0]["MJ"]));

            long before = new FileInfo(dbPath).Length;
            SQLiteDBOperate.ExecuteZip(dbPath);
            Assert.True(new FileInfo(dbPath).Length < before);
            Assert.Equal(2, op.ExceDataTable(dbPath, "SELECT * FROM wyrw").Rows.Count);
        }

        [Fact]
        public void Errors_surface_as_exceptions()
        {
            string dbPath = Path.Combine(Directory.CreateTempSubdirectory("sqliteop").FullName, "pkg.db");
            var op = SQLiteDBOperate.Instance;
            Assert.ThrowsAny<Exception>(() => op.OnlySQL("INSERT INTO missing VALUES (1)", dbPath));
            Assert.ThrowsAny<Exception>(() => op.ExceDataTable(dbPath, "SELECT * FROM missing"));
            // The path lies under the db file itself, so it cannot exist, and the message must
            // carry the helper's own text.
            Assert.Contains("输出成果压缩db异常", Assert.ThrowsAny<Exception>(() => SQLiteDBOperate.ExecuteZip(Path.Combine(dbPath, "no", "such.db"))).Message);
        }
    }
}
