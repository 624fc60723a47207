/*
 * Lets the user pick an .xlsx workbook and passes the chosen path, with the title "管线精灵PDA数据", to
 * ExcelSheet.ImportPipeData. Cancelling the dialog gives an empty string and imports nothing.
 */
using PipeStandard.Excel;

namespace PipeStandard.Import
{
    /// <summary>
    /// 导入管线精灵PDA导出的工作簿（管线点、管线段两张工作表，与PDA数据导出的格式相同）
    /// </summary>
    public class ImportSmartPipeData
    {
        /// <summary>
        /// 选择工作簿并导入；取消时返回空字符串
        /// </summary>
        public string ImportSmartPipePdaExcelToData()
        {
            // The method group resolves to the string overload below, because PipeFileDialog.Open
            // takes a Func<string, string>.
            return PipeFileDialog.Open("导入管线精灵PDA数据", PipeFileDialog.ExcelFilter, ImportSmartPipePdaExcelToData);
        }

        /// <summary>
        /// 把工作簿中的管点、管线段添加到数据文件
        /// </summary>
        /// <returns>结果文字</returns>
        public string ImportSmartPipePdaExcelToData(string fileName)
        {
            return ExcelSheet.ImportPipeData(fileName, "管线精灵PDA数据");
        }
    }
}
