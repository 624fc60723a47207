/*
 * Picks the path of a data file to create or open, using Windows Forms dialogs with the .mdb
 * filter. Both methods return an empty string on cancel.
 */
using System.IO;
using System.Windows.Forms;

namespace WPF
{
    /// <summary>
    /// 选择管线数据文件
    /// </summary>
    public static class WinDataFile
    {
        /// <summary>
        /// 数据文件的文件类型
        /// </summary>
        private const string DataFileFilter = "管线数据库(*.mdb)|*.mdb";

        /// <summary>
        /// 选择新建数据文件的位置（确认替换的同名文件被删除，由新建的数据文件代替）
        /// </summary>
        /// <returns>数据文件路径，取消时返回空字符串</returns>
        public static string NewCreateDataFile()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "新建管线数据文件";
                dialog.Filter = DataFileFilter;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return "";
                }
                // Runs only after the user confirmed the path, including any overwrite prompt. It
                // removes an existing file so the new data file is created from nothing, and it
                // does nothing if the file is absent.
                File.Delete(dialog.FileName);
                return dialog.FileName;
            }
        }

        /// <summary>
        /// 选择要打开的数据文件
        /// </summary>
        /// <returns>数据文件路径，取消时返回空字符串</returns>
        public static string OpenDataFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "打开管线数据文件";
                dialog.Filter = DataFileFilter;
                // Returns the selected path without checking the file's contents.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : "";
            }
        }
    }
}
