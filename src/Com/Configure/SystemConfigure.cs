/*
 * Holds the current standard's pipe types and point blocks in static lists, loaded on first use
 * and again by Reload. Lookups start from a point number: its type is the configured type whose
 * code begins the number, and the code, colour, group and block name follow from that type. Reload
 * reads ComApplication.CurrentPipeStandardId, so the lists reflect the standard that was current
 * at the last reload.
 */
using System.Collections.Generic;
using System.Linq;

namespace Com.Configure
{
    /// <summary>
    /// 当前管线标准的配置：由点号开头的类型代码得到管线类型、颜色、分组及管点图块
    /// </summary>
    public static class SystemConfigure
    {
        #region 当前标准的配置
        /// <summary>
        /// 当前管线标准的全部管线类型
        /// </summary>
        public static List<ScPipeTypeColour> scPipeTypeColours;

        /// <summary>
        /// 当前管线标准的全部管点图块
        /// </summary>
        internal static List<ScPointBlock> scPointBlocks;

        /// <summary>
        /// 需按管点角度旋转的图块名（全程序共用一个列表）
        /// </summary>
        internal static readonly List<string> blockRotations = new List<string>();

        /// <summary>
        /// 首次使用时读取当前管线标准的配置
        /// </summary>
        static SystemConfigure()
        {
            Reload();
        }

        /// <summary>
        /// 重新读取当前管线标准的配置（切换标准或修改配置后调用）
        /// </summary>
        internal static void Reload()
        {
            scPipeTypeColours = new ScPipeTypeColour().GetPipeTypeColours(ComApplication.CurrentPipeStandardId);
            scPointBlocks = new ScPointBlock().GetPointBlocks(ComApplication.CurrentPipeStandardId);
            // The readonly list is cleared and refilled rather than replaced, so code holding it
            // sees the new names; Distinct keeps each block name once even when several rows share
            // it.
            blockRotations.Clear();
            blockRotations.AddRange(scPointBlocks.Where(b => b.IsRotation).Select(b => b.BlockName).Distinct());
        }
        #endregion

        #region 由点号得到类型
        /// <summary>
        /// 由点号得到管线类型：点号以该类型代码开头（取最长的代码），没有对应类型时返回null
        /// </summary>
        /// <param name="expNum">物探点号</param>
        public static ScPipeTypeColour GetPipeTypeColour(string expNum)
        {
            string strNum = expNum.Trim().ToUpper();
            // Empty codes are skipped because every number starts with an empty string. Example:
            // with codes J and JS, "js3025" becomes JS3025, matches both, and JS wins as the
            // longer code; for equal lengths the earlier row wins, as the ordering is stable.
            return scPipeTypeColours
                .Where(b => b.PipeMinTypeCode != "" && strNum.StartsWith(b.PipeMinTypeCode.ToUpper(), System.StringComparison.Ordinal))
                .OrderByDescending(b => b.PipeMinTypeCode.Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// 由点号得到管线小类名称，没有对应类型时返回空字符串
        /// </summary>
        /// <param name="expNum">物探点号</param>
        public static string GetPipeMinTypeName(string expNum)
        {
            ScPipeTypeColour pipeType = GetPipeTypeColour(expNum);
            return pipeType == null ? "" : pipeType.PipeMinTypeName;
        }

        /// <summary>
        /// 由点号得到作业组号：紧随类型代码的一个字符（如JS3025为第3组），没有时返回空字符串
        /// </summary>
        /// <param name="expNum">物探点号</param>
        public static string GetGroupNum(string expNum)
        {
            string strNum = expNum.Trim();
            int intStart = GetPipeTypeCode(expNum).Length;
            // Example: with code JS configured, JS3025 gives a start of 2 and the result 3; a
            // number that is only the code gives an empty string.
            return strNum.Length > intStart ? strNum.Substring(intStart, 1) : "";
        }

        /// <summary>
        /// 由点号得到类型代码；没有对应类型时取点号开头的字母
        /// </summary>
        /// <param name="expNum">物探点号</param>
        internal static string GetPipeTypeCode(string expNum)
        {
            ScPipeTypeColour pipeType = GetPipeTypeColour(expNum);
            if (pipeType != null)
            {
                return pipeType.PipeMinTypeCode;
            }
            // Fallback: the leading A–Z letters of the upper-cased number, e.g. ab12 gives AB and
            // 12 gives an empty code.
            string strNum = expNum.Trim().ToUpper();
            int intLength = 0;
            while (intLength < strNum.Length && strNum[intLength] >= 'A' && strNum[intLength] <= 'Z')
            {
                intLength++;
            }
            return strNum.Substring(0, intLength);
        }
        #endregion

        #region 由点号得到颜色与图块
        /// <summary>
        /// 图层颜色索引：类型的颜色索引，没有对应类型时为7
        /// </summary>
        /// <param name="expNum">物探点号</param>
        internal static int GetLayerColor(string expNum)
        {
            ScPipeTypeColour pipeType = GetPipeTypeColour(expNum);
            // An unknown type and a type without a colour index both give 7.
            return pipeType != null && pipeType.ColourIndex.HasValue ? pipeType.ColourIndex.Value : 7;
        }

        /// <summary>
        /// 图层真彩色（R、G、B三个字节）：类型的真彩色，没有对应类型时为黑色（按颜色索引绘制）
        /// </summary>
        /// <param name="expNum">物探点号</param>
        internal static byte[] GetLayerRGBColor(string expNum)
        {
            ScPipeTypeColour pipeType = GetPipeTypeColour(expNum);
            if (pipeType == null || pipeType.ColourRGB == "")
            {
                return new byte[] { 0, 0, 0 };
            }
            // Example: "0, 128, 255" is split on commas, each part trimmed and parsed, giving the
            // bytes 0, 128 and 255.
            return pipeType.ColourRGB.Split(',').Select(b => byte.Parse(b.Trim())).ToArray();
        }

        /// <summary>
        /// 管点图块名：先按附属物、再按点特征查找，都没有时取“探测点”的图块；指定类型的行优先于通用的行
        /// </summary>
        /// <param name="expNum">物探点号</param>
        /// <param name="subsid">附属物</param>
        /// <param name="feature">点特征</param>
        internal static string GetBlockName(string expNum, string subsid, string feature)
        {
            string strCode = GetPipeTypeCode(expNum);
            // Each step runs only when the previous one found nothing: an appurtenance without a
            // block row falls through to the feature, then to the "探测点" row; with no match at all
            // the name is empty.
            ScPointBlock pointBlock = FindPointBlock(strCode, subsid) ?? FindPointBlock(strCode, feature) ?? FindPointBlock(strCode, "探测点");
            return pointBlock == null ? "" : pointBlock.BlockName;
        }

        /// <summary>
        /// 查找某个名称的管点图块：先找适用于该类型代码的行，再找通用的行
        /// </summary>
        private static ScPointBlock FindPointBlock(string code, string name)
        {
            IEnumerable<ScPointBlock> rows = scPointBlocks.Where(b => b.Name == name);
            // A row listing other codes only matches those codes; rows with an empty code list
            // serve as the default for every type.
            return rows.FirstOrDefault(b => b.PipeMinTypeCodes.Contains(code)) ?? rows.FirstOrDefault(b => b.PipeMinTypeCodes.Count == 0);
        }
        #endregion
    }
}
