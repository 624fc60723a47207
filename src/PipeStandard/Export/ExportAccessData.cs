/*
 * Offers two database exports that differ only in the title passed to PipeSystemDatabase.Export.
 * Each dialog method passes its file-name overload to PipeFileDialog.Save, which calls it with the
 * chosen path.
 */
namespace PipeStandard.Export
{
    /// <summary>
    /// 导出管线数据库：管线点、管线段两张表，全部字段（管调通与助云数据库格式相同）
    /// </summary>
    public class ExportAccessData
    {
        #region 管调通数据库
        /// <summary>
        /// 选择文件并导出管调通数据库；取消时不导出
        /// </summary>
        public void ExportTcPipeSystemData()
        {
            PipeFileDialog.Save("导出管调通数据库", PipeFileDialog.DatabaseFilter, ExportTcPipeSystemData);
        }

        /// <summary>
        /// 把数据文件的管点、管线段写成管调通数据库
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportTcPipeSystemData(string fileName)
        {
            // The text returned by PipeSystemDatabase.Export is passed back unchanged.
            return PipeSystemDatabase.Export(fileName, "管调通数据库");
        }
        #endregion

        #region 助云数据库
        /// <summary>
        /// 选择文件并导出助云数据库；取消时不导出
        /// </summary>
        public void ExportZyPipeSystemData()
        {
            PipeFileDialog.Save("导出助云数据库", PipeFileDialog.DatabaseFilter, ExportZyPipeSystemData);
        }

        /// <summary>
        /// 把数据文件的管点、管线段写成助云数据库
        /// </summary>
        /// <returns>结果文字</returns>
        public string ExportZyPipeSystemData(string fileName)
        {
            return PipeSystemDatabase.Export(fileName, "助云数据库");
        }
        #endregion
    }
}
