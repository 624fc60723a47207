/*
 * Maps the pipe point and pipe segment entities to tables of Chinese headers and rows, and back
 * again. Export reads every point and segment from the data file and hands each table to a
 * caller-supplied writer. Import takes rows from a caller-supplied reader and builds entities by
 * reflection, matching each column by its header text. ToValue then converts each cell to the
 * property's type. The caller decides where the tables are stored, so the workbook and the SQLite
 * database share this code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.Entity.Pipe;
using DaoFactory.DaoPipe;

namespace PipeStandard
{
    /// <summary>
    /// 管线数据的两张表（管线点、管线段）：各字段的中文标题与实体属性，以及数据文件与“标题行加数据行”之间的导入导出；
    /// 表存放在哪里（工作簿的工作表、管线数据库的数据表）由各文件格式决定。坐标同管点：X坐标为纵坐标，Y坐标为横坐标
    /// </summary>
    internal static class PipeDataTables
    {
        #region 表名与字段
        /// <summary>
        /// 管线点表（工作表）名
        /// </summary>
        internal const string PointTable = "管线点";

        /// <summary>
        /// 管线段表（工作表）名
        /// </summary>
        internal const string PlineTable = "管线段";

        /// <summary>
        /// 管点的外业字段：标题为管点面板上的字段名
        /// </summary>
        private static readonly (string Header, string Property)[] PointFields =
        {
            ("管线点号", "ExpNum"), ("图上点号", "MapNum"), ("测量点号", "MeasureNum"), ("X坐标", "X"), ("Y坐标", "Y"), ("地面高程", "Z"),
            ("点特征", "Feature"), ("附属物", "Subsid"), ("构筑物", "Structure"), ("状态", "State"), ("偏心距", "Offset"),
            ("探查方法", "ExpMethod"), ("说明", "Explain"), ("管点备注", "Remark"),
            ("井尺寸", "WellSize"), ("窨井材质", "WellMaterial"), ("井脖深", "WellNeck"), ("井深", "WellDepth"), ("水深", "WellWater"),
            ("淤泥深", "WellMud"), ("井盖形状", "WellCoverShape"), ("井盖材质", "WellCoverMaterial"), ("井盖尺寸", "WellCoverSize"),
            ("图幅名", "MapName"), ("道路", "Road"), ("工程编号", "ProjectNo"), ("工程名称", "ProjectName"), ("行政区", "Division"),
            ("权属单位", "Belong"), ("探测日期", "SurveyDate"), ("探测单位", "SurveyUnit"), ("探查组", "ExpGroup"), ("测量组", "SurGroup"),
            ("内业组", "InsGroup")
        };

        /// <summary>
        /// 管点由图面得到的字段：旋转角度、注记与扯旗位置
        /// </summary>
        private static readonly (string Header, string Property)[] PointDrawingFields =
        {
            ("旋转角度", "Angle"), ("物探点号文字位置X", "ExpX"), ("物探点号文字位置Y", "ExpY"), ("图上点号文字位置X", "MapX"),
            ("图上点号文字位置Y", "MapY"), ("说明文字位置X", "ExplainX"), ("说明文字位置Y", "ExplainY"),
            ("排水扯旗位置X", "PsCheQiX"), ("排水扯旗位置Y", "PsCheQiY"), ("排水扯旗方向", "PsCheQiDirection")
        };

        /// <summary>
        /// 管线段的外业字段：标题为管线面板上的字段名
        /// </summary>
        private static readonly (string Header, string Property)[] PlineFields =
        {
            ("起点号", "BenExpNum"), ("终点号", "EndExpNum"), ("起点埋深", "BenDepth"), ("终点埋深", "EndDepth"),
            ("材质", "Material"), ("管径", "D_S"), ("埋设方式", "Buried"), ("压力/电压", "PressureOrVoltage"),
            ("总孔数", "TotalHole"), ("已用孔数", "UsedHole"), ("电缆条数", "CabNum"), ("行X列", "RowXCol"), ("孔径", "HoleDiameter"),
            ("状态", "State"), ("权属单位", "Belong"), ("说明", "Explain"), ("备注", "Remark"),
            ("道路", "Road"), ("项目编号", "ProjectNo"), ("项目名称", "ProjectName"), ("行政区", "Division"),
            ("测量日期", "SurveyDate"), ("测量单位", "SurveyUnit")
        };

        /// <summary>
        /// 管线段由管点或图面得到的字段：起止点坐标与地面高程、注记与扯旗位置
        /// </summary>
        private static readonly (string Header, string Property)[] PlineDrawingFields =
        {
            ("起点X坐标", "BenX"), ("起点Y坐标", "BenY"), ("起点地面高程", "BenSurf_H"),
            ("终点X坐标", "EndX"), ("终点Y坐标", "EndY"), ("终点地面高程", "EndSurf_H"),
            ("管线注记位置X", "NoteX"), ("管线注记位置Y", "NoteY"),
            ("起点排水扯旗位置X", "PsCheQiBenX"), ("起点排水扯旗位置Y", "PsCheQiBenY"), ("起点排水扯旗方向", "PsCheQiBenDirection"),
            ("终点排水扯旗位置X", "PsCheQiEndX"), ("终点排水扯旗位置Y", "PsCheQiEndY"), ("终点排水扯旗方向", "PsCheQiEndDirection")
        };
        #endregion

        #region 导出与导入
        /// <summary>
        /// 导出数据文件的全部管点、管线段：每张表交给writeTable（表名、标题、数据行）；
        /// isAll为false时只含外业字段（PDA数据），为true时含全部字段
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string Export(string title, bool isAll, Action<string, string[], List<object[]>> writeTable)
        {
            List<EntPipePoint> points = new DaoPipePoint().GetData();
            List<EntPipePline> plines = new DaoPipePline().GetData();
            // The PDA layout keeps only the 34 point field columns. The full layout adds the 10
            // drawing fields, for 44 columns. Segments get 23 or 37 columns in the same way.
            WriteTable(writeTable, PointTable, points, isAll ? PointFields.Concat(PointDrawingFields).ToArray() : PointFields);
            WriteTable(writeTable, PlineTable, plines, isAll ? PlineFields.Concat(PlineDrawingFields).ToArray() : PlineFields);
            return title + "导出完毕！共导出管线点" + points.Count + "个、管线段" + plines.Count + "条。";
        }

        /// <summary>
        /// 把readTable读出的两张表（首行为标题行）添加到数据文件：按标题找字段，表中没有的字段取默认值
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string Import(string title, Func<string, List<object[]>> readTable)
        {
            // Import always matches against the full field lists, so a PDA-layout table with no
            // drawing columns still imports and its drawing properties keep their defaults. Both
            // tables are converted before any AddData call, so a conversion error in either one
            // adds nothing.
            List<EntPipePoint> points = ToEntities<EntPipePoint>(readTable(PointTable), PointFields.Concat(PointDrawingFields));
            List<EntPipePline> plines = ToEntities<EntPipePline>(readTable(PlineTable), PlineFields.Concat(PlineDrawingFields));
            new DaoPipePoint().AddData(points);
            new DaoPipePline().AddData(plines);
            return title + "导入完毕！共导入管线点" + points.Count + "个、管线段" + plines.Count + "条。";
        }
        #endregion

        #region 实体与数据行
        /// <summary>
        /// 把实体按字段写成一张表：标题行，以及与标题同序的属性值（空的数值、日期为null）
        /// </summary>
        private static void WriteTable<T>(Action<string, string[], List<object[]>> writeTable, string table, List<T> entities, (string Header, string Property)[] fields)
        {
            // Headers and each row's values come from the same fields array, so column i of every
            // row belongs to header i. Each property is looked up by name on T through reflection.
            writeTable(table, fields.Select(b => b.Header).ToArray(), entities.Select(b => fields.Select(f => typeof(T).GetProperty(f.Property).GetValue(b)).ToArray()).ToList());
        }

        /// <summary>
        /// 首行为标题行的数据行转为实体
        /// </summary>
        private static List<T> ToEntities<T>(List<object[]> rows, IEnumerable<(string Header, string Property)> fields) where T : new()
        {
            // The first row must hold the headers. Convert.ToString turns a null header cell into
            // an empty string, which matches no field.
            List<string> headers = rows[0].Select(b => Convert.ToString(b)).ToList();
            // Only fields whose header appears in the table get a column, and its position is the
            // first match. Column order is therefore free and unknown columns are ignored. For
            // example, headers ["X坐标", "管线点号"] set X from index 0 and ExpNum from index 1.
            var columns = fields.Where(b => headers.Contains(b.Header)).Select(b => new { Index = headers.IndexOf(b.Header), Property = typeof(T).GetProperty(b.Property) }).ToList();
            return rows.Skip(1).Select(row =>
            {
                T entity = new T();
                // Properties without a column keep whatever value new T() gave them.
                columns.ForEach(b => b.Property.SetValue(entity, ToValue(row[b.Index], b.Property.PropertyType)));
                return entity;
            }).ToList();
        }

        /// <summary>
        /// 单元格的值转为属性类型：空的文字为空字符串，空的数值、日期为null（不可空的数值为0）；
        /// 日期可为日期、Excel的日期序数或文字
        /// </summary>
        private static object ToValue(object cell, Type type)
        {
            // DBNull becomes an empty string. The invariant culture makes a double such as 12.5
            // read as "12.5" whatever the system locale is.
            string strCell = cell is DBNull ? "" : Convert.ToString(cell, CultureInfo.InvariantCulture);
            if (type == typeof(string) || strCell == "")
            {
                // For an empty cell, Activator.CreateInstance gives null for a nullable type such
                // as double?, and the zero value for a plain value type such as int.
                return type == typeof(string) ? strCell : Activator.CreateInstance(type);
            }
            Type baseType = Nullable.GetUnderlyingType(type) ?? type;
            // A date cell read from Excel can arrive as an OLE Automation serial number (a
            // double), so it is turned into a date with FromOADate rather than ChangeType.
            if (baseType == typeof(DateTime) && cell is double)
            {
                return DateTime.FromOADate((double)cell);
            }
            // Text such as "2.5" is parsed with the invariant culture into the underlying type.
            // Text that cannot be parsed throws here, and the whole Import stops.
            return Convert.ChangeType(cell, baseType, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
