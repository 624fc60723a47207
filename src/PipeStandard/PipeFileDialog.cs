/*
 * Shows a Windows Forms open or save dialog with a given title and filter. The selected path goes
 * to a callback, and the callback's text is returned; cancelling returns an empty string without
 * calling it. The filters pair a description with a wildcard, as FileDialog.Filter expects.
 */
using System;
using System.Windows.Forms;

namespace PipeStandard
{
    /// <summary>
    /// 选择文件的对话框（Windows Forms）：用户确定后对所选文件做事并返回结果文字，取消时返回空字符串
    /// </summary>
    internal static class PipeFileDialog
    {
        #region 文件类型
        /// <summary>
        /// Excel工作簿
        /// </summary>
        internal const string ExcelFilter = "Excel文件(*.xlsx)|*.xlsx";

        /// <summary>
        /// 管线数据库
        /// </summary>
        internal const string DatabaseFilter = "管线数据库(*.mdb)|*.mdb";
        #endregion

        #region 对话框
        /// <summary>
        /// 选择要读的文件，确定后调用work
        /// </summary>
        internal static string Open(string title, string filter, Func<string, string> work)
        {
            return Show(new OpenFileDialog(), title, filter, work);
        }

        /// <summary>
        /// 选择要写的文件，确定后调用work
        /// </summary>
        internal static string Save(string title, string filter, Func<string, string> work)
        {
            return Show(new SaveFileDialog(), title, filter, work);
        }

        /// <summary>
        /// 显示对话框，确定后对所选文件调用work
        /// </summary>
        private static string Show(FileDialog dialog, string title, string filter, Func<string, string> work)
        {
            // The using disposes the dialog when Show returns, which is after work has finished
            // with FileName.
            using (dialog)
            {
                dialog.Title = title;
                dialog.Filter = filter;
                // work runs only when the user confirms. Closing or cancelling the dialog skips it
                // entirely.
                return dialog.ShowDialog() == DialogResult.OK ? work(dialog.FileName) : "";
            }
        }
        #endregion
    }
}
