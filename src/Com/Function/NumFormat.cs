/*
 * Normalizes point-number text by folding full-width characters to ASCII, and finds where the
 * first digit starts.
 */
using System.Text;

namespace Com.Function
{
    /// <summary>
    /// 编号格式处理
    /// </summary>
    public static class NumFormat
    {
        /// <summary>
        /// 把全角字母、数字和符号转为半角，并去掉首尾空白，使写法不同的同一编号一致
        /// </summary>
        /// <param name="s">编号</param>
        /// <returns>规范后的编号</returns>
        public static string StringToDigitEven(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                // U+3000, the ideographic space, becomes an ordinary space.
                if (c == '\u3000')
                {
                    sb.Append(' ');
                }
                else if (c >= '\uFF01' && c <= '\uFF5E')
                {
                    // The range FF01 to FF5E mirrors ASCII 21 to 7E at a fixed offset, so
                    // subtracting 0xFEE0 maps, for example, full-width A (FF21) to A (41).
                    sb.Append((char)(c - 0xFEE0));
                }
                else
                {
                    sb.Append(c);
                }
            }
            // Trimming after the mapping also removes full-width spaces at either end.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// 返回编号中第一个数字的位置；没有数字时返回编号长度
        /// </summary>
        /// <param name="s">编号</param>
        /// <returns>第一个数字的索引</returns>
        public static int GetFistNumPosition(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] >= '0' && s[i] <= '9')
                {
                    return i;
                }
            }
            // With no ASCII digit, e.g. "ABC", this gives 3, the full length.
            return s.Length;
        }
    }
}
