/*
 * Runs SQL against SQLite database files named by path: it fills a DataTable from a query,
 * executes statements, changes a database's password and compacts a file with VACUUM. A shared
 * instance is created lazily under a lock, but the constructor is public, so other instances can
 * also be made. Each method builds its own connection from "Data Source=" plus the path and
 * disposes it before returning, so no connection or state is shared between calls.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Elrozo.RuleCheck.CheckHelper
{
    public class SQLiteDBOperate
    {
        private static object obj = new object();
        private static SQLiteDBOperate _instance = null;

        public static SQLiteDBOperate Instance
        {
            get
            {
                // The lock makes threads that reach a null _instance at the same time build only
                // one object, and all of them return that object.
                lock (obj)
                {
                    if (_instance == null)
                        _instance = new SQLiteDBOperate();
                }
                return _instance;
            }
        }
        #region 构造函数
        public SQLiteDBOperate()
        {
        }
        #endregion
        #region 执行sql返回Datatable
        /// <summary>
        /// 执行sql返回Datatable
        /// </summary>
        /// <param name="connectionString">数据库链接字符串</param>
        /// <param name="sql">待执行的sql语句</param>
        /// <returns></returns>
        public DataTable ExceDataTable(string connectionString, string sql, string password = "")
        {
            try
            {
                // The connectionString parameter is a file path, not a full connection string;
                // "Data Source=" is prefixed here.
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + connectionString))
                {
                    // The password is set on the still closed connection. The adapter opens the
                    // connection itself during Fill and closes it afterwards.
                    if (!string.IsNullOrWhiteSpace(password))
                    {
                        connection.SetPassword(password);
                    }
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        using (SQLiteDataAdapter da = new SQLiteDataAdapter(command))
                        {
                            DataTable dt = new DataTable();
                            try
                            {
                                // The caller's password, set above, is tried first; without one,
                                // a fixed password is. If the fill fails, the catch retries with
                                // the password cleared, so both encrypted and plain databases can
                                // be read.
                                if (string.IsNullOrWhiteSpace(password))
                                    connection.SetPassword("<sqlite-db-password>");
                                // Fill runs the query and adds one DataRow per result row to dt,
                                // creating its columns from the result.
                                da.Fill(dt);
                            }
                            catch
                            {
                                // If this second Fill also throws, the exception leaves the inner
                                // catch and is thrown again by the outer catch.
                                connection.SetPassword("");
                                da.Fill(dt);
                            }

                            return dt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 执行sql
        /// <summary>
        /// 执行sql
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public bool OnlySQL(string sql, string dbPath)
        {
            // flag is never set to false, so the method returns true on success, and any failure
            // reaches the caller as an exception instead.
            bool flag = true;
            string connectionstr = "Data Source=" + dbPath;
            using (SQLiteConnection cnn = new SQLiteConnection(connectionstr))
            {
                // ExecuteNonQuery needs an open connection, unlike the adapter path above. No
                // password is applied, so the file is opened without one.
                cnn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(cnn))
                {
                    try
                    {
                        cmd.CommandText = sql;
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                cnn.Close();
            }
            return flag;
        }
        #endregion
        #region 修改密码
        public void ChangePassword(string dbpath, string oldPassword, string newPassword)
        {
            using (SQLiteConnection cnn = new SQLiteConnection())
            {
                cnn.ConnectionString = "Data Source=" + dbpath;
                // An empty oldPassword adds no Password key, so the file is opened as unencrypted.
                // A null oldPassword throws NullReferenceException here.
                if (oldPassword.Length > 0)
                {
                    cnn.ConnectionString = cnn.ConnectionString + ";Password=" + oldPassword;
                }
                try
                {
                    cnn.Open();
                }
                catch (System.Exception ex)
                {
                    // Open failures are rethrown with a message prefixed to the original text, and
                    // the inner exception is dropped.
                    throw new System.Exception("无法连接到数据库!" + ex.Message);
                }

                // ChangePassword is called only after Open succeeds, because it works on the open
                // connection with the old password in effect.
                cnn.ChangePassword(newPassword);
            }
        }
        #endregion
        /// <summary>
        /// 输出成果压缩db
        /// </summary>
        /// <param name="dbPath">db路径</param>
        public static void ExecuteZip(string dbPath)
        {
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + dbPath + ";"))
            {
                using (SQLiteCommand cmd = new SQLiteCommand("VACUUM", cnn))
                {
                    try
                    {
                        cnn.Open();
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Errors from both Open and VACUUM are rethrown with a message prefix. The
                        // finally block closes the connection before the using blocks dispose of
                        // it.
                        throw new Exception("输出成果压缩db异常:" + ex.Message);
                    }
                    finally
                    {
                        if (cnn != null)
                        {
                            cnn.Close();
                        }
                    }
                }
            }
        }
    }
}
