/*
 * Exports the field-survey workbook under one title, and passing false limits it to field-work
 * columns. The dialog overload hands its file-name overload to PipeFileDialog.Save and returns the
 * resulting text.
 */
using PipeStandard.Excel;

namespace PipeStandard.Export
{
    /// <summary>
    /// 导出管调通PDA数据：管线点、管线段两张工作表，只含外业字段
    /// </summary>
    public class ExportGdtPdaData
    {
        /// <summary>
        /// 选择文件并导出；取消时返回空字符串
        /// </summary>
        public string ExportYcPdaData()
        {
            return PipeFileDialog.Save("导出管调通PDA数据", PipeFileDialog.ExcelFilter, ExportYcPdaData);
        }

        /// <summary>
        /// 把数据文件的管点、管线段写成工作簿
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportYcPdaData(string fileName)
        {
            return ExcelSheet.ExportPipeData(fileName, "管调通PDA数据", false);
        }
    }
}
