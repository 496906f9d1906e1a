/*
 * Thin wrapper over one OleDb connection to an Access database file through the Jet 4.0 provider.
 * Construct it with the file path, call connOpen, run queries through the Execute methods, then
 * call DisConn to dispose the connection. Every method except the constructors rethrows any
 * exception it catches.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Elrozo.RuleCheck.CheckHelper
{
    /// <summary>
    /// MDB数据库操作类
    /// </summary>
    public class MDBHelper
    {

        #region 变量属性

        /// <summary>  
        /// 打开数据库连接
        /// </summary>  
        private OleDbConnection Conn;

        #endregion

        #region 构造函数
        /// <summary>
        /// Leaves the connection null, so connOpen and the query methods cannot run on such an
        /// instance.
        /// </summary>
        public MDBHelper()
        {

        }
        /// <summary>  
        /// 生成连接的字符串  返回一个数据库连接
        /// </summary>  
        public MDBHelper(string connStr)
        {
            // The argument is the database file path, appended after Data Source= without quoting.
            // The connection is only created here, not opened.
            Conn = new OleDbConnection("provider=Microsoft.JET.OLEDB.4.0;Data Source=" + connStr);
        }

        #endregion

        #region 方法

        /// <summary>
        /// 打开数据库
        /// </summary>
        public void connOpen()
        {
            try
            {
                //打开连接
                Conn.Open();
            }
            catch (Exception e)
            {
                //如有异常则抛出异常
                throw e;
            }
        }

        /// <summary>
        /// 返回数据表
        /// </summary>
        public DataTable ExecuteDataTable(string commandText)
        {
            DataTable dt = new DataTable();
            try
            {
                // Fill opens a closed connection itself and closes it again afterwards, so this
                // works even before connOpen. An already open connection stays open.
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(commandText, Conn))
                {
                    adapter.Fill(dt);
                }
                //返回数据表
                return dt;
            }
            catch (Exception ex)
            {
                //如有异常则抛出异常
                throw ex;
            }
        }

        /// <summary>
        /// 返回dataReader
        /// </summary>
        public OleDbDataReader ExecuteDataReader(string commandText)
        {
            try
            {
                // Needs an open connection, so connOpen must come first. The caller owns the
                // returned reader and must close it.
                using (OleDbCommand comd = new OleDbCommand(commandText, Conn))
                {
                    //执行查询返回dataReader
                    return comd.ExecuteReader();
                }
            }
            catch (Exception e)
            {
                //如有异常则抛出异常
                throw e;
            }
        }


        /// <summary>
        /// 返回第一行第一列数据
        /// </summary>
        public object ExecuteScalar(string commandText)
        {
            try
            {
                // Returns null for an empty result set and DBNull when the first cell holds a
                // null. Needs an open connection.
                using (OleDbCommand comd = new OleDbCommand(commandText, Conn))
                {
                    //返回查询的第一行第一列内容
                    return comd.ExecuteScalar();
                }
            }
            catch (Exception e)
            {
                //如有异常则抛出异常
                throw e;
            }
        }

        /// <summary>
        /// 执行Sql语句,返回受影响的行数
        /// </summary>
        public object ExecuteNonQuery(string commandText)
        {
            try
            {
                // Needs an open connection; the affected-row count comes back boxed as an object.
                using (OleDbCommand comd = new OleDbCommand(commandText, Conn))
                {
                    //返回执行sql语句受影响的行数
                    return comd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                //如有异常则抛出异常
                throw e;
            }
        }

        /// <summary>
        /// 关闭对象
        /// </summary>
        public void DisConn()
        {
            // Dispose also closes a connection that is still open.
            try
            {
                //释放对象
                if (Conn != null)
                    Conn.Dispose();
            }
            catch (Exception e)
            {
                //如有异常则抛出异常
                throw e;
            }
        }

        #endregion
    }
}
