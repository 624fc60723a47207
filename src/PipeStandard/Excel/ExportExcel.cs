/*
 * Writes the line statistics and workload lists to single-sheet workbooks through ExcelSheet. Each
 * list item becomes one row, with its cells in the same order as the titles.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Entity;
using Com.Entity.Pipe;

namespace PipeStandard.Excel
{
    /// <summary>
    /// 统计结果导出到Excel
    /// </summary>
    public static class ExportExcel
    {
        #region 导出
        /// <summary>
        /// 线段统计：一张“线段统计”工作表，列同统计窗口的表格（图层、颜色、对象类型、数量、长度、面积）
        /// </summary>
        public static void ExportLineStat(List<EntLineStatInfo> rows, string fileName)
        {
            ExcelSheet.Save(fileName, package => ExcelSheet.Write(package, "线段统计", new[] { "图层", "颜色", "对象类型", "数量", "长度", "面积" },
                rows.Select(b => new object[] { b.LayerName, b.ColorIndex, b.ObjectName, b.Number, b.Length, b.Area }))
                .Cells["E:F"].Style.Numberformat.Format = "0.00");
        }

        /// <summary>
        /// 管线工作量统计：一张“管线工作量统计”工作表，列同统计窗口的表格；
        /// savePath没有扩展名时为文件夹（不存在时新建），写入其中的“管线工作量统计.xlsx”
        /// </summary>
        public static void ExportWorkload(List<EntPipeWorkLoad> rows, string savePath)
        {
            // Directory.CreateDirectory returns the folder whether or not it already existed, so
            // the file lands inside it either way.
            string strFile = Path.GetExtension(savePath) == "" ? Path.Combine(Directory.CreateDirectory(savePath).FullName, "管线工作量统计.xlsx") : savePath;
            ExcelSheet.Save(strFile, package => ExcelSheet.Write(package, "管线工作量统计", new[] { "组号", "管线大类", "管线小类", "管线段数", "管线长度", "明显点", "隐蔽点" },
                rows.Select(b => new object[] { b.GroupNum, b.PipyMaxTypeName, b.PipyMinTypeName, b.PlineNum, b.PlineLenght, b.TruePoint, b.FalsePoint }))
                .Cells["E:E"].Style.Numberformat.Format = "0.000");
        }
        #endregion
    }
}
