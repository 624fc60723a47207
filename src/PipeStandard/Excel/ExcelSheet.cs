/*
 * Provides the worksheet plumbing that the Excel exports and imports here build on. Save creates a
 * new package, lets the caller fill it and writes it out. Write lays down a title row and then the
 * data rows. Read returns a whole sheet as rows of cell values. The pipe-data pair connects these
 * to PipeDataTables, which chooses the sheets and fields and calls back once per sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace PipeStandard.Excel
{
    /// <summary>
    /// 工作簿的读写（EPPlus，.xlsx格式）：一张工作表首行为标题，以下每行一条数据；
    /// 管线数据工作簿为管线点、管线段两张工作表
    /// </summary>
    internal static class ExcelSheet
    {
        #region 工作表
        /// <summary>
        /// 新建工作簿，由write写入后保存（已有的文件被替换）
        /// </summary>
        internal static void Save(string fileName, Action<ExcelPackage> write)
        {
            using (ExcelPackage package = new ExcelPackage())
            {
                write(package);
                // The old file is removed only after write has run, so a failure while filling the
                // package leaves any existing file in place.
                File.Delete(fileName);
                package.SaveAs(new FileInfo(fileName));
            }
        }

        /// <summary>
        /// 新建工作表，写入标题行和数据行：null、DBNull为空单元格，日期按年-月-日显示
        /// </summary>
        internal static ExcelWorksheet Write(ExcelPackage package, string sheetName, IList<string> headers, IEnumerable<object[]> rows)
        {
            ExcelWorksheet ws = package.Workbook.Worksheets.Add(sheetName);
            for (int i = 0; i < headers.Count; i++)
            {
                ws.Cells[1, i + 1].Value = headers[i];
            }
            int intRow = 1;
            foreach (object[] row in rows)
            {
                // Data starts on row 2, below the titles. Rows may differ in length.
                intRow++;
                for (int i = 0; i < row.Length; i++)
                {
                    ws.Cells[intRow, i + 1].Value = row[i] is DBNull ? null : row[i];
                    if (row[i] is DateTime)
                    {
                        ws.Cells[intRow, i + 1].Style.Numberformat.Format = "yyyy-mm-dd";
                    }
                }
            }
            return ws;
        }

        /// <summary>
        /// 读工作簿中名为sheetName的工作表的全部行（首行为标题行），空单元格为null
        /// </summary>
        internal static List<object[]> Read(string fileName, string sheetName)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(fileName)))
            {
                ExcelWorksheet ws = package.Workbook.Worksheets[sheetName];
                // Rows and columns run from 1 to the sheet's used extent, so every returned array
                // has the same length. Empty cells inside that range give null.
                return Enumerable.Range(1, ws.Dimension.End.Row).Select(r => Enumerable.Range(1, ws.Dimension.End.Column).Select(c => ws.Cells[r, c].Value).ToArray()).ToList();
            }
        }
        #endregion

        #region 管线数据工作簿
        /// <summary>
        /// 把数据文件的管点、管线段写成工作簿：isAll为false时只含外业字段（PDA数据）
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string ExportPipeData(string fileName, string title, bool isAll)
        {
            string strResult = "";
            // strResult is assigned inside the callback, which Save runs before it returns, so it
            // holds the export text by the time the file name is appended.
            Save(fileName, package => strResult = PipeDataTables.Export(title, isAll, (sheet, headers, rows) => Write(package, sheet, headers, rows)));
            return strResult + "文件：" + fileName;
        }

        /// <summary>
        /// 把工作簿中的管点、管线段添加到数据文件
        /// </summary>
        /// <returns>结果文字</returns>
        internal static string ImportPipeData(string fileName, string title)
        {
            // Each sheet is read from the file only when PipeDataTables asks for it by name.
            return PipeDataTables.Import(title, sheet => Read(fileName, sheet));
        }
        #endregion
    }
}
