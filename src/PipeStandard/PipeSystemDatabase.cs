/*
 * Reads and writes the pipe database through Microsoft.Data.Sqlite as two tables whose columns are
 * the full Chinese header lists. It supplies PipeDataTables.Export and Import with a writer and a
 * reader that work on one open connection. Export first deletes any existing file, so each export
 * starts a fresh database and CREATE TABLE never meets an existing table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace PipeStandard
{
    /// <summary>
    /// 管线数据库：一个SQLite文件（用数据文件的同一驱动读写），内有管线点、管线段两张表，
    /// 字段为全部字段的中文标题
    /// </summary>
    internal static class PipeSystemDatabase
    {
        #region 导出与导入
        /// <summary>
        /// 把数据文件的管点、管线段写成新的管线数据库（已有的文件被替换）
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string Export(string fileName, string title)
        {
            // File.Delete does nothing when the file does not exist. Opening the connection then
            // creates an empty database file.
            File.Delete(fileName);
            using (SqliteConnection conn = Open(fileName))
            {
                // The connection stays open while both tables are written, and it is disposed
                // after the result text is built.
                return PipeDataTables.Export(title, true, (table, headers, rows) => WriteTable(conn, table, headers, rows)) + "文件：" + fileName;
            }
        }

        /// <summary>
        /// 把管线数据库中的管点、管线段添加到数据文件
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string Import(string fileName, string title)
        {
            using (SqliteConnection conn = Open(fileName))
            {
                // A table name missing from the file makes the SELECT in ReadTable throw.
                return PipeDataTables.Import(title, table => ReadTable(conn, table));
            }
        }
        #endregion

        #region 数据表
        /// <summary>
        /// 打开管线数据库（不使用连接池，关闭后即释放文件）
        /// </summary>
        private static SqliteConnection Open(string fileName)
        {
            // With pooling off, disposing the connection closes the file, so it can be deleted or
            // replaced by a later export.
            SqliteConnection conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName, Pooling = false }.ToString());
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 建表并在一个事务中写入数据行（值为参数@p0、@p1……）
        /// </summary>
        private static void WriteTable(SqliteConnection conn, string table, string[] headers, List<object[]> rows)
        {
            // Each table is written in its own transaction. If an insert throws, the transaction
            // is disposed without Commit and that table's rows are rolled back.
            using (SqliteTransaction transaction = conn.BeginTransaction())
            {
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    // Columns are declared without types, so SQLite keeps each value with its own
                    // storage type. Names are double-quoted because headers such as "压力/电压" are
                    // not plain identifiers.
                    cmd.CommandText = "CREATE TABLE \"" + table + "\" (\"" + string.Join("\", \"", headers) + "\")";
                    cmd.ExecuteNonQuery();
                    // One placeholder per header, @p0 to @pN-1, in header order. This matches the
                    // order of values in each row from PipeDataTables.
                    cmd.CommandText = "INSERT INTO \"" + table + "\" VALUES (" + string.Join(", ", headers.Select((b, i) => "@p" + i)) + ")";
                    foreach (object[] row in rows)
                    {
                        // Parameters are rebuilt for every row on the same command, and a null
                        // value is sent as DBNull so it is stored as NULL.
                        cmd.Parameters.Clear();
                        for (int i = 0; i < row.Length; i++)
                        {
                            cmd.Parameters.AddWithValue("@p" + i, row[i] ?? DBNull.Value);
                        }
                        cmd.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// 读一张表：首行为字段名，以下每行一条数据
        /// </summary>
        private static List<object[]> ReadTable(SqliteConnection conn, string table)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM \"" + table + "\"";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // Column names form the first row, giving the same header-plus-data shape that
                    // ToEntities expects. An empty table yields just this row.
                    List<object[]> rows = new List<object[]> { Enumerable.Range(0, reader.FieldCount).Select(b => (object)reader.GetName(b)).ToArray() };
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        // Values come back by SQLite storage type (integers, reals, text or
                        // DBNull). PipeDataTables.ToValue converts them to the property types.
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    return rows;
                }
            }
        }
        #endregion
    }
}
