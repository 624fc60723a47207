// Stand-in for AutoCAD's .NET API: selection filters, selection sets, crossing geometry and text extents (Autodesk.AutoCAD.EditorInput, Autodesk.AutoCAD.Internal).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// 选择过滤器
    /// </summary>
    public class SelectionFilter
    {
        internal readonly TypedValue[] Values;

        public SelectionFilter(TypedValue[] value)
        {
            Values = value;
        }
    }

    /// <summary>
    /// 选择集
    /// </summary>
    public class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public int Count
        {
            get { return ids.Length; }
        }

        public ObjectId[] GetObjectIds()
        {
            return (ObjectId[])ids.Clone();
        }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; }
    }

    /// <summary>
    /// 选择结果：没有选中对象时 Status 为 Error、Value 为 null
    /// </summary>
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }

        internal static PromptSelectionResult From(IEnumerable<Entity> entities, SelectionFilter filter)
        {
            ObjectId[] ids = entities.Where(e => filter == null || Selector.Match(e, filter.Values)).Select(e => e.ObjectId).Distinct().OrderBy(id => id.Handle).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
    }

    /// <summary>
    /// 过滤与几何选择：类型名和图层名按通配符（* 与逗号分隔的备选，不区分大小写）比较，-4 运算组可嵌套，顶层各条件为“与”；组码 1、50、62、1001 按文本比较
    /// </summary>
    internal static class Selector
    {
        internal static bool Match(Entity e, TypedValue[] filter)
        {
            int i = 0;
            return Group(e, filter, ref i, "and");
        }

        private static bool Group(Entity e, TypedValue[] f, ref int i, string op)
        {
            List<bool> results = new List<bool>();
            while (i < f.Length)
            {
                TypedValue tv = f[i++];
                if (tv.TypeCode == -4)
                {
                    string s = tv.Value.ToString().Trim().ToLowerInvariant();
                    // Any -4 string that does not start with "<" closes the current group in this
                    // stub. AutoCAD also uses -4 for relational operators such as ">=" or "!=",
                    // which test the value that follows, and this stub does not apply them.
                    if (!s.StartsWith("<"))
                    {
                        break;
                    }
                    results.Add(Group(e, f, ref i, s.Substring(1)));
                }
                else
                {
                    results.Add(Condition(e, tv));
                }
            }
            // An "<xor" group falls through to the and-rule here, whereas AutoCAD requires exactly
            // one of its two operands to hold.
            return op == "or" ? results.Any(r => r) : op == "not" ? !results.All(r => r) : results.All(r => r);
        }

        private static bool Condition(Entity e, TypedValue tv)
        {
            if (tv.TypeCode == 0 && tv.Value == null)
            {
                return true;
            }
            string text = Convert.ToString(tv.Value, CultureInfo.InvariantCulture);
            switch (tv.TypeCode)
            {
                case 0:
                case 1:
                case 8:
                    object value = e.DxfValue(tv.TypeCode);
                    return value != null && Wild(value.ToString(), text);
                case 1001:
                    return e.XItems.Any(x => x.TypeCode == 1001 && Wild(Convert.ToString(x.Value, CultureInfo.InvariantCulture), text));
                default:
                    return Convert.ToString(e.DxfValue(tv.TypeCode), CultureInfo.InvariantCulture) == text;
            }
        }

        internal static bool Wild(string value, string pattern)
        {
            // Only * and the comma are special in this pattern. AutoCAD's wildcards also give
            // meaning to characters such as ?, #, @, ~ and brackets, which are matched literally
            // here.
            return pattern.Split(',').Any(p => Regex.IsMatch(value, "^" + Regex.Escape(p).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline));
        }

        /// <summary>
        /// 实体在 XY 上与多边形相交或在其内（crossing），或全部在其内（window）；文字按其文字框整块计
        /// </summary>
        internal static bool Hits(Entity e, IList<Point3d> polygon, bool crossing)
        {
            List<Point3d[]> chains = e.Outline().ToList();
            if (!crossing)
            {
                return chains.Count > 0 && chains.All(c => c.All(p => Inside(p, polygon)));
            }
            foreach (Point3d[] c in chains)
            {
                if (c.Any(p => Inside(p, polygon)) || (e is DBText && polygon.Any(p => Inside(p, c))))
                {
                    return true;
                }
                for (int i = 1; i < c.Length; i++)
                {
                    for (int j = 0; j < polygon.Count; j++)
                    {
                        if (Cross(c[i - 1], c[i], polygon[j], polygon[(j + 1) % polygon.Count]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        internal static Point3d[] Rectangle(Point3d a, Point3d b)
        {
            return new[] { new Point3d(a.X, a.Y, 0), new Point3d(b.X, a.Y, 0), new Point3d(b.X, b.Y, 0), new Point3d(a.X, b.Y, 0) };
        }

        private static bool Inside(Point3d p, IList<Point3d> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if (Cross(p, p, poly[j], poly[i]))
                {
                    return true;
                }
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static double Orient(Point3d a, Point3d b, Point3d c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        private static bool OnSegment(Point3d a, Point3d b, Point3d p)
        {
            return Math.Min(a.X, b.X) <= p.X && p.X <= Math.Max(a.X, b.X) && Math.Min(a.Y, b.Y) <= p.Y && p.Y <= Math.Max(a.Y, b.Y);
        }

        /// <summary>
        /// 两线段在 XY 上是否相交（含端点接触）
        /// </summary>
        private static bool Cross(Point3d a, Point3d b, Point3d c, Point3d d)
        {
            double d1 = Orient(c, d, a), d2 = Orient(c, d, b), d3 = Orient(a, b, c), d4 = Orient(a, b, d);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                return true;
            }
            return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b)) || (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>
    /// 内部工具
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 文字范围的宽度模型：每个字符宽一个字高，东亚宽字符宽两个字高，再乘文字样式的宽度比例；Y 为字高
        /// </summary>
        public static Point3d GetTextExtents(ObjectId textStyleId, string text, double height)
        {
            TextStyleTableRecord style = textStyleId.IsNull ? null : textStyleId.Db.Find(textStyleId) as TextStyleTableRecord;
            double cells = text.Sum(c => (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6) ? 2 : 1);
            // The font files named by the style are ignored, whereas AutoCAD measures the string
            // with the style's actual font, so widths here are only an estimate.
            return new Point3d(height * cells * (style == null ? 1 : style.XScale), height, 0);
        }

        /// <summary>
        /// This is empty in the stub, whereas in AutoCAD it zooms the current view to the selected
        /// objects.
        /// </summary>
        public static void ZoomObjects(bool selected)
        {
        }

        /// <summary>
        /// 焦点交给图形窗口（替身没有窗口，无事可做）
        /// </summary>
        public static void SetFocusToDwgView()
        {
        }
    }
}
