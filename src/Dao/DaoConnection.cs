/*
 * Keeps one static SQLite connection for the whole program. OpenDataConn opens the current data
 * file and creates missing tables, and Command, Execute and Scalar run SQL on that connection.
 * Batch wraps a unit of work in a transaction that Command attaches to each command made
 * meanwhile.
 */
using System;
using Com;
using DaoFactory.BasicData;
using Microsoft.Data.Sqlite;

namespace DaoFactory
{
    /// <summary>
    /// 管线数据文件的连接：全程序共用一个连接，各数据访问类都通过它读写
    /// </summary>
    public class DaoConnection
    {
        #region 共用连接
        /// <summary>
        /// 当前打开的数据文件的连接，没有打开时为null
        /// </summary>
        private static SqliteConnection connection;

        /// <summary>
        /// 成批写入时的事务，没有时为null
        /// </summary>
        private static SqliteTransaction transaction;
        #endregion

        #region 打开与关闭
        /// <summary>
        /// 打开当前数据文件（不存在时新建）并建立它缺少的数据表；没有设置当前数据文件时不打开
        /// </summary>
        public void OpenDataConn()
        {
            // With no current data file, the shared connection stays as it was, so later commands
            // throw if none was open.
            if (ComApplication.GetCurrentDatabase() == "")
            {
                return;
            }
            SqliteConnection conn = new SqliteConnection(ConnectionString());
            conn.Open();
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                // The script holds several CREATE TABLE statements, and ExecuteNonQuery runs all
                // of them.
                cmd.CommandText = DaoDataTable.CreateTableSql();
                cmd.ExecuteNonQuery();
            }
            // The shared field is set only after the tables exist, so a failure above leaves it
            // unchanged.
            connection = conn;
        }

        /// <summary>
        /// 关闭数据文件的连接；没有打开时什么也不做
        /// </summary>
        public void CloseDataConn()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// 当前数据文件的连接字符串（不使用连接池，关闭后即释放文件）
        /// </summary>
        public string ConnectionString()
        {
            return new SqliteConnectionStringBuilder { DataSource = ComApplication.GetCurrentDatabase(), Pooling = false }.ToString();
        }
        #endregion

        #region 执行SQL
        /// <summary>
        /// 共用的连接；没有打开数据文件时抛出异常
        /// </summary>
        private static SqliteConnection Current()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("没有打开管线数据库！");
            }
            return connection;
        }

        /// <summary>
        /// 共用连接上的命令：values依次为参数@p0、@p1……（null存为NULL）
        /// </summary>
        internal static SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand cmd = Current().CreateCommand();
            cmd.CommandText = sql;
            // Microsoft.Data.Sqlite refuses a command on a connection with a pending transaction
            // unless the command names it. Inside Batch this links each command to that
            // transaction; outside, the value is null.
            cmd.Transaction = transaction;
            for (int i = 0; i < values.Length; i++)
            {
                // For example, Command("... WHERE ExpNum = @p0", "J1") binds "J1" to @p0.
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// 执行语句，返回影响的行数
        /// </summary>
        internal static int Execute(string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 执行查询，返回第一行第一列
        /// </summary>
        internal static object Scalar(string sql, params object[] values)
        {
            using (SqliteCommand cmd = Command(sql, values))
            {
                // Returns null when the query yields no row, and DBNull when the value is NULL.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 在一个事务中完成成批写入：全部成功才提交，出错时全部撤销
        /// </summary>
        internal static int Batch(Func<int> work)
        {
            transaction = Current().BeginTransaction();
            try
            {
                // work must create its commands through Command so they join the transaction; its
                // count is passed back.
                int intCount = work();
                // Commit runs only if work returns; an exception skips it.
                transaction.Commit();
                return intCount;
            }
            finally
            {
                // Disposing a transaction that was not committed rolls it back, so an exception
                // from work undoes its writes.
                transaction.Dispose();
                // Cleared so that commands after the batch are no longer tied to the finished
                // transaction.
                transaction = null;
            }
        }
        #endregion
    }
}
