/*
 * Describes the SQLite schema for pipe points, pipe lines and check records, and maps rows to
 * entities by name. Each column name equals a property name, so the column arrays drive table
 * creation, INSERT and UPDATE parameters, and reflection-based reading. Callers reach columns
 * through label dictionaries and LabelToColumn, and all commands go through DaoConnection's shared
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Com.Entity.Pipe;
using Com.Kind;
using Microsoft.Data.Sqlite;

namespace DaoFactory.BasicData
{
    /// <summary>
    /// 数据文件的基础数据表：表名、字段（与实体属性同名）、建表语句、字段标签，以及数据行与实体之间的读写
    /// </summary>
    internal static class DaoDataTable
    {
        #region 表名
        /// <summary>
        /// 管点表
        /// </summary>
        internal const string PipePoint = "PipePoint";

        /// <summary>
        /// 管线段表
        /// </summary>
        internal const string PipePline = "PipePline";

        /// <summary>
        /// 测量坐标表
        /// </summary>
        internal const string Coordinate = "Coordinate";

        /// <summary>
        /// 数据检查记录表
        /// </summary>
        internal const string PipeDataCheck = "PipeDataCheck";
        #endregion

        #region 字段
        /// <summary>
        /// 管点表的字段（主键Id之外），与EntPipePoint的属性同名
        /// </summary>
        internal static readonly string[] PipePointColumns =
        {
            "ExpNum", "MapNum", "MeasureNum", "X", "Y", "Z", "Angle",
            "Feature", "Subsid", "Structure", "State", "Offset", "ExpMethod", "Explain", "Remark",
            "WellSize", "WellMaterial", "WellNeck", "WellDepth", "WellWater", "WellMud", "WellCoverShape", "WellCoverMaterial", "WellCoverSize",
            "MapName", "Road", "ProjectNo", "ProjectName", "Division", "Belong", "SurveyDate", "SurveyUnit", "ExpGroup", "SurGroup", "InsGroup",
            "ExpX", "ExpY", "MapX", "MapY", "ExplainX", "ExplainY", "PsCheQiX", "PsCheQiY", "PsCheQiDirection"
        };

        /// <summary>
        /// 管线段表的字段（主键Id之外），与EntPipePline的属性同名；起止点的探查方法和备注取自管点表，不另存
        /// </summary>
        internal static readonly string[] PipePlineColumns =
        {
            "BenExpNum", "EndExpNum", "BenX", "BenY", "BenSurf_H", "BenDepth", "EndX", "EndY", "EndSurf_H", "EndDepth",
            "Material", "D_S", "Buried", "PressureOrVoltage", "TotalHole", "UsedHole", "CabNum", "RowXCol", "HoleDiameter",
            "State", "Belong", "Explain", "Remark",
            "Road", "ProjectNo", "ProjectName", "Division", "SurveyDate", "SurveyUnit",
            "NoteX", "NoteY", "PsCheQiBenX", "PsCheQiBenY", "PsCheQiBenDirection", "PsCheQiEndX", "PsCheQiEndY", "PsCheQiEndDirection"
        };

        /// <summary>
        /// 数据检查记录表的字段（主键Id之外），与EntPipeDataCheck的属性同名
        /// </summary>
        internal static readonly string[] PipeDataCheckColumns =
        {
            "IndexNum", "CheckObject", "CheckType", "MapName", "PipeMaxType", "PipeMinType", "ExpNum", "EndExpNum",
            "Information", "ErrorContent", "Remarks", "X", "Y", "Angle", "PipeId"
        };

        /// <summary>
        /// 读取管线段的语句：起止点的探查方法和备注取自同号的管点
        /// </summary>
        internal const string SelectPipePline = "SELECT l.*, "
            + "(SELECT ExpMethod FROM PipePoint WHERE ExpNum = l.BenExpNum) AS BenExpMethod, "
            + "(SELECT Remark FROM PipePoint WHERE ExpNum = l.BenExpNum) AS BenRemark, "
            + "(SELECT ExpMethod FROM PipePoint WHERE ExpNum = l.EndExpNum) AS EndExpMethod, "
            + "(SELECT Remark FROM PipePoint WHERE ExpNum = l.EndExpNum) AS EndRemark "
            + "FROM PipePline l";
        #endregion

        #region 字段标签
        /// <summary>
        /// 调用方用的管点字段标签 → 管点表字段（字段名本身也是标签，如批量编辑的“Road”）
        /// </summary>
        internal static readonly Dictionary<string, string> PipePointLabels = new Dictionary<string, string>(PipePointColumns.ToDictionary(b => b))
        {
            { "管点状态", "State" },
            { "地面高程", "Z" }
        };

        /// <summary>
        /// 调用方用的管线字段标签 → 管线段表字段（字段名本身也是标签）
        /// </summary>
        internal static readonly Dictionary<string, string> PipePlineLabels = new Dictionary<string, string>(PipePlineColumns.ToDictionary(b => b))
        {
            { "管线状态", "State" }
        };

        /// <summary>
        /// 由字段标签查字段名；没有该标签时抛出异常
        /// </summary>
        internal static string LabelToColumn(Dictionary<string, string> labels, string label)
        {
            string strColumn;
            // The dictionary compares keys case-sensitively, so "road" fails where "Road"
            // succeeds.
            if (!labels.TryGetValue(label, out strColumn))
            {
                // Only names from the fixed column arrays come back, so SQL text built from the
                // result never holds the caller's label itself.
                throw new ArgumentException("数据表中没有字段：" + label);
            }
            return strColumn;
        }
        #endregion

        #region 建表
        /// <summary>
        /// 建立缺少的数据表的语句；点号、测点号字段比较时不区分大小写
        /// </summary>
        internal static string CreateTableSql()
        {
            // Each statement uses IF NOT EXISTS, so an existing table is kept as it is even if its
            // columns differ from the arrays. The Coordinate table has no Id column.
            return CreateTable(PipePoint, typeof(EntPipePoint), PipePointColumns)
                + CreateTable(PipePline, typeof(EntPipePline), PipePlineColumns)
                + CreateTable(PipeDataCheck, typeof(EntPipeDataCheck), PipeDataCheckColumns)
                + "CREATE TABLE IF NOT EXISTS Coordinate (SurNum TEXT COLLATE NOCASE, X REAL, Y REAL, Surf_H REAL);";
        }

        /// <summary>
        /// 一个表的建表语句：主键Id自增，字段类型由实体属性的类型得到
        /// </summary>
        private static string CreateTable(string table, Type entityType, string[] columns)
        {
            // Each column must be a property of the entity type, since GetProperty supplies its
            // type. Columns ending in ExpNum (ExpNum, BenExpNum, EndExpNum) and MeasureNum get
            // NOCASE, which folds only ASCII letters, so "j1" matches "J1", including in the
            // subqueries of SelectPipePline.
            IEnumerable<string> fields = columns.Select(b => b + " " + SqlType(entityType.GetProperty(b).PropertyType)
                + (b.EndsWith("ExpNum") || b == "MeasureNum" ? " COLLATE NOCASE" : ""));
            // Id INTEGER PRIMARY KEY is the SQLite rowid, so last_insert_rowid in Insert returns
            // it.
            return "CREATE TABLE IF NOT EXISTS " + table + " (Id INTEGER PRIMARY KEY AUTOINCREMENT, " + string.Join(", ", fields) + ");";
        }

        /// <summary>
        /// 属性类型对应的字段类型：整数为INTEGER，小数为REAL，文字与日期为TEXT
        /// </summary>
        private static string SqlType(Type type)
        {
            // Nullable types are unwrapped first, so double? maps to REAL like double.
            Type baseType = Nullable.GetUnderlyingType(type) ?? type;
            if (baseType == typeof(int) || baseType == typeof(long))
            {
                return "INTEGER";
            }
            // Anything else, e.g. string, DateTime or bool, falls through to TEXT.
            return baseType == typeof(double) ? "REAL" : "TEXT";
        }
        #endregion

        #region 数据行与实体
        /// <summary>
        /// 插入一个实体，返回新行的Id
        /// </summary>
        internal static long Insert(string table, string[] columns, object entity)
        {
            // Each column becomes a parameter of the same name; for columns {"X", "Y"} the text is
            // INSERT INTO t (X, Y) VALUES (@X, @Y); SELECT last_insert_rowid();
            string strSql = "INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES ("
                + string.Join(", ", columns.Select(b => "@" + b)) + "); SELECT last_insert_rowid();";
            using (SqliteCommand cmd = DaoConnection.Command(strSql))
            {
                AddColumnValues(cmd, columns, entity);
                // ExecuteScalar runs both statements and returns the first value of the SELECT,
                // which SQLite gives as an Int64, hence the cast.
                return (long)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 用实体的属性值修改满足条件的行的这些字段，返回修改的行数；条件中的参数为@p0、@p1……
        /// </summary>
        internal static int Update(string table, string[] columns, object entity, string where, params object[] values)
        {
            // The where text is inserted as written, so its values must come as @p0, @p1
            // parameters; column parameters use @ plus the column name.
            string strSql = "UPDATE " + table + " SET " + string.Join(", ", columns.Select(b => b + " = @" + b)) + " WHERE " + where;
            using (SqliteCommand cmd = DaoConnection.Command(strSql, values))
            {
                AddColumnValues(cmd, columns, entity);
                // Zero means no row met the condition; nothing else signals it.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 读取查询结果为实体列表：字段按同名属性赋值，NULL的文字为空字符串，NULL的可空数值为null
        /// </summary>
        internal static List<T> Read<T>(string sql, params object[] values) where T : new()
        {
            List<T> list = new List<T>();
            using (SqliteCommand cmd = DaoConnection.Command(sql, values))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                // Properties are looked up once per query from the result's column names. Every
                // result column, including Id and the joined columns of SelectPipePline, must name
                // a public property of T.
                PropertyInfo[] properties = Enumerable.Range(0, reader.FieldCount).Select(b => typeof(T).GetProperty(reader.GetName(b))).ToArray();
                while (reader.Read())
                {
                    // T needs a parameterless constructor, so each row starts from the entity's
                    // property initializers before being overwritten column by column.
                    T entity = new T();
                    for (int i = 0; i < properties.Length; i++)
                    {
                        // Columns are matched by position, i, to the property array built above.
                        properties[i].SetValue(entity, ToPropertyValue(reader.GetValue(i), properties[i].PropertyType));
                    }
                    list.Add(entity);
                }
            }
            return list;
        }

        /// <summary>
        /// 把实体的属性值加为同名参数（@字段名）
        /// </summary>
        private static void AddColumnValues(SqliteCommand cmd, string[] columns, object entity)
        {
            foreach (string strColumn in columns)
            {
                // A null property value is sent as DBNull, so the column stores NULL.
                cmd.Parameters.AddWithValue("@" + strColumn, entity.GetType().GetProperty(strColumn).GetValue(entity) ?? DBNull.Value);
            }
        }

        /// <summary>
        /// 字段值转为属性类型
        /// </summary>
        private static object ToPropertyValue(object value, Type type)
        {
            if (type == typeof(string))
            {
                // Strings never come back null: NULL reads as "", and other values use invariant
                // formatting, so REAL 1.5 becomes "1.5".
                return value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            Type baseType = Nullable.GetUnderlyingType(type);
            if (value is DBNull)
            {
                // NULL gives null for a nullable type and the default value, such as 0, for a
                // plain value type.
                return baseType == null ? Activator.CreateInstance(type) : null;
            }
            // SQLite returns integers as Int64, so this narrows them, e.g. 7L becomes int 7 for an
            // int or int? property; a value outside the int range throws OverflowException.
            return Convert.ChangeType(value, baseType ?? type, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
