/*
 * Imports the full pipe workbook through ExcelSheet.ImportPipeData under its title. The dialog
 * overload hands the chosen file to the file-name overload and returns that text.
 */
using PipeStandard.Excel;

namespace PipeStandard.Import
{
    /// <summary>
    /// 导入HY管线Excel数据（管线点、管线段两张工作表，全部字段，与导出Excel数据库的格式相同）
    /// </summary>
    public class ImportDataBase
    {
        /// <summary>
        /// 选择工作簿并导入；取消时返回空字符串
        /// </summary>
        public string ImportHYExcelToData()
        {
            return PipeFileDialog.Open("导入HY管线Excel数据", "Excel文件(*.xls;*.xlsx)|*.xls;*.xlsx", ImportHYExcelToData);
        }

        /// <summary>
        /// 把工作簿中的管点、管线段添加到数据文件
        /// </summary>
        /// <returns>结果文字</returns>
        public string ImportHYExcelToData(string fileName)
        {
            return ExcelSheet.ImportPipeData(fileName, "HY管线Excel数据");
        }
    }
}
