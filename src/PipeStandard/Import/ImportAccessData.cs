/*
 * Imports a pipe database by passing the chosen file to PipeSystemDatabase.Import under one title.
 * The dialog overload hands the file-name overload to PipeFileDialog.Open.
 */
namespace PipeStandard.Import
{
    /// <summary>
    /// 导入天从管线数据库（管线点、管线段两张表，与导出的管线数据库格式相同）
    /// </summary>
    public class ImportAccessData
    {
        /// <summary>
        /// 选择管线数据库并导入；取消时不导入
        /// </summary>
        public void ImportTcPipeSystemData()
        {
            PipeFileDialog.Open("导入天从管线数据库", PipeFileDialog.DatabaseFilter, ImportTcPipeSystemData);
        }

        /// <summary>
        /// 把管线数据库中的管点、管线段添加到数据文件
        /// </summary>
        /// <returns>结果文字</returns>
        public string ImportTcPipeSystemData(string fileName)
        {
            return PipeSystemDatabase.Import(fileName, "天从管线数据库");
        }
    }
}
