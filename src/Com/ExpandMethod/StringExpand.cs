/*
 * Extension methods that turn text into numbers with TryParse, so bad input gives 0 (or null in
 * the nullable variants) instead of an exception. The nullable forms let a caller tell empty text
 * from a real 0.
 */
namespace Com.ExpandMethod
{
    /// <summary>
    /// 字符串转换的扩展方法：空文本或无法转换的文本得0（...Null方法得null），不抛出异常
    /// </summary>
    public static class StringExpand
    {
        /// <summary>
        /// 文本是否为数值
        /// </summary>
        public static bool IsNumber(this string s)
        {
            double d;
            return double.TryParse(s, out d);
        }

        /// <summary>
        /// 文本转为双精度数，无法转换时为0
        /// </summary>
        public static double ToDouble(this string s)
        {
            double d;
            // A null string also fails TryParse and gives 0, and parsing follows the current
            // culture's number format.
            return double.TryParse(s, out d) ? d : 0;
        }

        /// <summary>
        /// 文本转为可空双精度数，空文本或无法转换时为null
        /// </summary>
        public static double? ToDoubleNull(this string s)
        {
            double d;
            return double.TryParse(s, out d) ? d : (double?)null;
        }

        /// <summary>
        /// 文本转为整数，无法转换时为0
        /// </summary>
        public static int ToInt(this string s)
        {
            int i;
            // int.TryParse rejects a decimal point, so "12.5".ToInt() gives 0, not 12; values
            // outside the int range also give 0.
            return int.TryParse(s, out i) ? i : 0;
        }

        /// <summary>
        /// 文本转为可空整数，空文本或无法转换时为null
        /// </summary>
        public static int? ToIntNull(this string s)
        {
            int i;
            return int.TryParse(s, out i) ? i : (int?)null;
        }

        /// <summary>
        /// 文本转为长整数，无法转换时为0
        /// </summary>
        public static long ToLong(this string s)
        {
            long l;
            return long.TryParse(s, out l) ? l : 0;
        }
    }
}
