// Stand-in for AutoCAD's .NET API: colours (Autodesk.AutoCAD.Colors).
namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 0xC0,
        ByBlock = 0xC1,
        ByColor = 0xC2,
        ByAci = 0xC3
    }

    /// <summary>
    /// 颜色：索引色（256 随层、0 随块）或真彩色
    /// </summary>
    public sealed class Color
    {
        private static readonly byte[,] Basic =
        {
            { 255, 0, 0 }, { 255, 255, 0 }, { 0, 255, 0 }, { 0, 255, 255 }, { 0, 0, 255 },
            { 255, 0, 255 }, { 255, 255, 255 }, { 128, 128, 128 }, { 192, 192, 192 }
        };

        private Color(ColorMethod method, short index, byte red, byte green, byte blue)
        {
            ColorMethod = method;
            ColorIndex = index;
            Red = red;
            Green = green;
            Blue = blue;
        }

        internal ColorMethod ColorMethod { get; }

        /// <summary>
        /// 索引色号；真彩色给出 1 至 9 号标准色中最近的一个
        /// </summary>
        public short ColorIndex { get; }

        internal byte Red { get; }
        internal byte Green { get; }
        internal byte Blue { get; }

        /// <summary>
        /// 索引 256 为随层，0 为随块，其余为索引色
        /// </summary>
        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            // The colorMethod argument is ignored here: 256 gives ByLayer, 0 gives ByBlock and any
            // other index gives ByAci. AutoCAD uses the method passed in.
            ColorMethod method = colorIndex == 256 ? ColorMethod.ByLayer : colorIndex == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci;
            return new Color(method, colorIndex, 0, 0, 0);
        }

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            short best = 1;
            int bestDistance = int.MaxValue;
            for (short i = 0; i < 9; i++)
            {
                int dr = red - Basic[i, 0], dg = green - Basic[i, 1], db = blue - Basic[i, 2];
                if (dr * dr + dg * dg + db * db < bestDistance)
                {
                    bestDistance = dr * dr + dg * dg + db * db;
                    best = (short)(i + 1);
                }
            }
            return new Color(ColorMethod.ByColor, best, red, green, blue);
        }

        public override string ToString()
        {
            return ColorMethod == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : ColorIndex.ToString();
        }

        internal static Color Parse(string text)
        {
            string[] p = text.Split(',');
            return p.Length == 3 ? FromRgb(byte.Parse(p[0]), byte.Parse(p[1]), byte.Parse(p[2])) : FromColorIndex(ColorMethod.ByAci, short.Parse(text));
        }
    }

    /// <summary>
    /// 实体颜色
    /// </summary>
    public struct EntityColor
    {
        public EntityColor(short colorIndex)
        {
            ColorIndex = colorIndex;
        }

        public short ColorIndex { get; }
    }
}
