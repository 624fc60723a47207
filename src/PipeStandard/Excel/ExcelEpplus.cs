/*
 * Wraps ExcelSheet to move a DataTable to and from one worksheet named SheetName. The dialog
 * overloads let PipeFileDialog pick the file and hand it to the file-name overloads, which do the
 * work. Export writes the column names as the title row and applies CloumnWidth. Import returns
 * every row, title included, in untyped columns.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeOpenXml;

namespace PipeStandard.Excel
{
    /// <summary>
    /// 表格导出到Excel、从Excel读入：一张名为SheetName的工作表，首行为标题
    /// </summary>
    public class ExcelEpplus
    {
        #region 属性
        /// <summary>
        /// 工作表名
        /// </summary>
        public string SheetName { get; set; } = "Sheet1";

        /// <summary>
        /// 导出时各列的列宽，依列的顺序
        /// </summary>
        public double[] CloumnWidth { get; set; } = new double[0];
        #endregion

        #region 导出
        /// <summary>
        /// 选择文件并导出表格；取消时不导出
        /// </summary>
        public void ExportExcel(DataTable dt)
        {
            PipeFileDialog.Save("导出Excel文件", PipeFileDialog.ExcelFilter, b => ExportExcel(dt, b));
        }

        /// <summary>
        /// 导出表格：首行为列名，以下每行一条数据（DBNull为空单元格），列宽取CloumnWidth
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportExcel(DataTable dt, string fileName)
        {
            ExcelSheet.Save(fileName, package =>
            {
                ExcelWorksheet ws = ExcelSheet.Write(package, SheetName, dt.Columns.Cast<DataColumn>().Select(b => b.ColumnName).ToList(),
                    dt.Rows.Cast<DataRow>().Select(b => b.ItemArray));
                // Widths are applied by position starting at column 1. With fewer widths than
                // columns, the remaining columns keep their default width.
                for (int i = 0; i < CloumnWidth.Length; i++)
                {
                    ws.Column(i + 1).Width = CloumnWidth[i];
                }
            });
            return "共导出" + dt.Rows.Count + "行，文件：" + fileName;
        }
        #endregion

        #region 读入
        /// <summary>
        /// 选择文件并读入工作表；取消时返回空表
        /// </summary>
        public DataTable ReaderExcel()
        {
            string strFile = PipeFileDialog.Open("打开Excel文件", PipeFileDialog.ExcelFilter, b => b);
            // The dialog callback returns the chosen path unchanged. An empty path yields an empty
            // table instead of an attempt to read.
            return strFile == "" ? new DataTable() : ReaderExcel(strFile);
        }

        /// <summary>
        /// 读入名为SheetName的工作表：返回的表第0行为标题，以下每行一条数据，空单元格为DBNull
        /// </summary>
        public DataTable ReaderExcel(string fileName)
        {
            List<object[]> rows = ExcelSheet.Read(fileName, SheetName);
            DataTable dt = new DataTable();
            // Columns are named Column1, Column2 and so on, one per cell of the first row, because
            // the title row is kept as data rather than used for names.
            for (int i = 0; i < rows[0].Length; i++)
            {
                dt.Columns.Add("Column" + (i + 1), typeof(object));
            }
            // Each array from ExcelSheet.Read has one value per column, so every row fits the
            // columns created above.
            rows.ForEach(b => dt.Rows.Add(b));
            return dt;
        }
        #endregion
    }
}
