/*
 * Counts ordinal, non-overlapping occurrences of a substring in a text.
 */
using System;

namespace Com
{
    /// <summary>
    /// 字符串计算
    /// </summary>
    public static class Calculation
    {
        /// <summary>
        /// 统计子字符串在文本中出现的次数（不重叠）
        /// </summary>
        /// <param name="sub">子字符串</param>
        /// <param name="text">文本</param>
        /// <returns>出现次数</returns>
        public static int StringNum(string sub, string text)
        {
            int intNum = 0;
            // IndexOf with an empty string returns the start index, so the loop would never
            // advance; an empty substring counts as zero.
            if (sub.Length == 0)
            {
                return intNum;
            }
            int intIndex = text.IndexOf(sub, StringComparison.Ordinal);
            while (intIndex >= 0)
            {
                intNum++;
                // Example: "aa" in "aaaa" matches at 0, resumes at 2, matches again, resumes at 4
                // and stops, giving 2.
                intIndex = text.IndexOf(sub, intIndex + sub.Length, StringComparison.Ordinal);
            }
            return intNum;
        }
    }
}
