/*
 * Exports the full pipe workbook by calling ExcelSheet.ExportPipeData with every field included,
 * using a file name chosen by the caller.
 */
using PipeStandard.Excel;

namespace PipeStandard.Export
{
    /// <summary>
    /// 导出Excel数据库（HY管线Excel数据）：管线点、管线段两张工作表，全部字段
    /// </summary>
    public class ExportDataBase
    {
        /// <summary>
        /// 把数据文件的管点、管线段写成工作簿（文件由调用方选择）
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportHYExcel(string xlsFileName)
        {
            return ExcelSheet.ExportPipeData(xlsFileName, "HY管线Excel数据", true);
        }
    }
}
