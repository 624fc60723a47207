/*
 * Writes lines of text to a file, either at a path the caller gives or at one the user picks in a
 * save dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Com.Function
{
    /// <summary>
    /// 文件输出
    /// </summary>
    public static class FileClass
    {
        /// <summary>
        /// 让用户选择保存位置，把各行文字写入该文本文件；取消时不写
        /// </summary>
        /// <param name="lines">文字行</param>
        public static void WriteFile(List<string> lines)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = "保存文件";
                sfd.Filter = "CSV文件(*.csv)|*.csv|文本文件(*.txt)|*.txt";
                // Any result other than OK, such as Cancel, skips writing.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    WriteFile(lines, sfd.FileName);
                }
            }
        }

        /// <summary>
        /// 把各行文字写入指定的文本文件（UTF-8）
        /// </summary>
        /// <param name="lines">文字行</param>
        /// <param name="path">文件路径</param>
        public static void WriteFile(List<string> lines, string path)
        {
            // Replaces any existing file at the path, and Encoding.UTF8 puts a byte-order mark at
            // the start of the file.
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }
}
