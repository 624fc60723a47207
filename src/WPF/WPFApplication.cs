/*
 * Provides shared UI helpers. Messages use the Windows Forms MessageBox with the caption "提示". Two
 * recursive walks clear the text of every TextBox or every ComboBox under a WPF element. A folder
 * is picked with FolderBrowserDialog.
 */
using System.Windows.Forms;
using System.Windows.Media;

namespace WPF
{
    /// <summary>
    /// 界面公用功能：消息框、清空控件、选择文件夹
    /// </summary>
    public static class WPFApplication
    {
        #region 消息框
        /// <summary>
        /// 显示提示消息
        /// </summary>
        /// <param name="strMessage">消息</param>
        public static void ShowMessageBox(string strMessage)
        {
            MessageBox.Show(strMessage, "提示");
        }

        /// <summary>
        /// 显示确认消息
        /// </summary>
        /// <param name="strMessage">消息</param>
        /// <returns>点击确定时返回true</returns>
        public static bool ShowMessageBox_OKCancel(string strMessage)
        {
            // Returns true only for OK. Cancel and closing the box both give false.
            return MessageBox.Show(strMessage, "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
        }
        #endregion

        #region 清空控件
        /// <summary>
        /// 清空元素下全部文本框的文字
        /// </summary>
        /// <param name="myVisual">元素</param>
        public static void EnumVisual_Text(Visual myVisual)
        {
            // Depth-first walk over the visual tree, which only holds elements that have been
            // created and templated. Controls not yet loaded are not reached.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual is System.Windows.Controls.TextBox)
                {
                    ((System.Windows.Controls.TextBox)childVisual).Text = "";
                }
                // Recursion continues below a TextBox too, so nested text boxes are cleared as
                // well.
                EnumVisual_Text(childVisual);
            }
        }

        /// <summary>
        /// 清空元素下全部下拉框的文字
        /// </summary>
        /// <param name="myVisual">元素</param>
        public static void EnumVisual_ComboBox(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual is System.Windows.Controls.ComboBox)
                {
                    ((System.Windows.Controls.ComboBox)childVisual).Text = "";
                }
                // Recursion continues below a ComboBox too, so nested combo boxes are cleared as
                // well.
                EnumVisual_ComboBox(childVisual);
            }
        }
        #endregion

        #region 选择文件夹
        /// <summary>
        /// 选择文件夹
        /// </summary>
        /// <returns>文件夹路径，取消时返回空字符串</returns>
        public static string GetFolderPath()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // Returns an empty string when the user cancels, so callers must check for it.
                return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : "";
            }
        }
        #endregion
    }
}
