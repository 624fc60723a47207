// Stand-in for AutoCAD's .NET API: the editor, its prompts and selections (Autodesk.AutoCAD.EditorInput).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        Error = -5001,
        Cancel = -5002,
        Keyword = -5005,
        None = 5000,
        OK = 5100
    }

    /// <summary>
    /// 关键字表
    /// </summary>
    public class KeywordCollection
    {
        private readonly List<string[]> names = new List<string[]>();

        internal KeywordCollection()
        {
        }

        public string Default { get; set; }

        /// <summary>
        /// Only the global and local names are kept; the display name, visible and enabled
        /// arguments are dropped, unlike AutoCAD's Keyword, which keeps them.
        /// </summary>
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
            names.Add(new[] { globalName, localName });
        }

        /// <summary>
        /// 输入与全局名或本地名相同（不区分大小写）时给出全局名
        /// </summary>
        internal string Find(string input)
        {
            return names.FirstOrDefault(n => n.Any(k => string.Equals(k, input, StringComparison.OrdinalIgnoreCase)))?[0];
        }
    }

    public abstract class PromptOptions
    {
        /// <summary>
        /// The message is ignored and no Message property is kept, unlike AutoCAD's PromptOptions,
        /// which exposes it.
        /// </summary>
        protected PromptOptions(string message)
        {
        }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptCornerOptions : PromptOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message)
        {
            BasePoint = basePoint;
        }

        protected PromptCornerOptions(string message) : base(message)
        {
        }

        public Point3d BasePoint { get; set; }
    }

    public class PromptPointOptions : PromptCornerOptions
    {
        public PromptPointOptions(string message) : base(message)
        {
        }

        public bool UseBasePoint { get; set; }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message)
        {
        }

        public bool AllowNegative { get; set; } = true;
        public double DefaultValue { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message)
        {
        }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message)
        {
        }
    }

    public class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message) : base(message)
        {
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult ?? "";
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value) : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string stringResult, double value) : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId) : base(status, null)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }

    /// <summary>
    /// 编辑器：提示由 StandIn.Input 逐行回答（队列空即取消，空行即回车，无效输入再问下一行）；屏幕选择不含冻结图层上的实体
    /// </summary>
    public sealed class Editor
    {
        private const string CancelLine = "*Cancel*";
        private ViewTableRecord view;
        private ObjectId[] implied = new ObjectId[0];

        /// <summary>
        /// 初始视图即图形界限
        /// </summary>
        internal Editor(Document document)
        {
            Document = document;
            Point2d min = document.Database.Limmin, max = document.Database.Limmax;
            view = new ViewTableRecord { CenterPoint = new Point2d((min.X + max.X) / 2, (min.Y + max.Y) / 2), Width = max.X - min.X, Height = max.Y - min.Y };
        }

        public Document Document { get; }

        /// <summary>
        /// Text is collected in StandIn.Messages instead of being shown on AutoCAD's command line.
        /// </summary>
        public void WriteMessage(string message)
        {
            StandIn.Messages.Add(message);
        }

        #region 提示

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return GetCorner(options);
        }

        /// <summary>
        /// 点、关键字；回车时有默认关键字则给出它
        /// </summary>
        public PromptPointResult GetCorner(PromptCornerOptions options)
        {
            while (true)
            {
                string line = Next();
                Point3d p;
                if (line == null || line == CancelLine)
                {
                    return new PromptPointResult(PromptStatus.Cancel, null, new Point3d());
                }
                if (line.Length == 0)
                {
                    string d = options.Keywords.Default;
                    return new PromptPointResult(string.IsNullOrEmpty(d) ? PromptStatus.None : PromptStatus.Keyword, d, new Point3d());
                }
                if (TryPoint(line, out p))
                {
                    return new PromptPointResult(PromptStatus.OK, null, p);
                }
                if (options.Keywords.Find(line) != null)
                {
                    return new PromptPointResult(PromptStatus.Keyword, options.Keywords.Find(line), new Point3d());
                }
            }
        }

        public PromptDoubleResult GetDouble(string message)
        {
            return GetDouble(new PromptDoubleOptions(message));
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                string line = Next();
                double v;
                if (line == null || line == CancelLine)
                {
                    return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                }
                if (line.Length == 0)
                {
                    // DefaultValue is never read: an empty line always gives None with 0, where
                    // AutoCAD gives OK with DefaultValue when the options ask for the default to
                    // be used.
                    return new PromptDoubleResult(PromptStatus.None, null, 0);
                }
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && (options.AllowNegative || v >= 0))
                {
                    return new PromptDoubleResult(PromptStatus.OK, null, v);
                }
                if (options.Keywords.Find(line) != null)
                {
                    return new PromptDoubleResult(PromptStatus.Keyword, options.Keywords.Find(line), 0);
                }
            }
        }

        public PromptResult GetString(PromptStringOptions options)
        {
            string line = Next();
            if (line == null || line == CancelLine)
            {
                return new PromptResult(PromptStatus.Cancel, null);
            }
            return new PromptResult(line.Length == 0 ? PromptStatus.None : PromptStatus.OK, line);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string line = Next();
                if (line == null || line == CancelLine)
                {
                    return new PromptResult(PromptStatus.Cancel, null);
                }
                string k = line.Length == 0 ? options.Keywords.Default : options.Keywords.Find(line);
                if (line.Length == 0 || k != null)
                {
                    return new PromptResult(string.IsNullOrEmpty(k) ? PromptStatus.None : PromptStatus.OK, k);
                }
            }
        }

        public PromptEntityResult GetEntity(string message)
        {
            return GetEntity(new PromptEntityOptions(message));
        }

        /// <summary>
        /// 点（拾取框内最后创建的实体）或 L（最后一个实体）；回车为 Error，未拾取到再问
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Next();
                Point3d p;
                if (line == null || line == CancelLine)
                {
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                }
                if (line.Length == 0)
                {
                    return new PromptEntityResult(PromptStatus.Error, ObjectId.Null);
                }
                double r = view.Height / 200;
                Entity e = line.Trim().ToUpperInvariant() == "L" ? Visible().LastOrDefault()
                    : TryPoint(line, out p) ? Visible().LastOrDefault(o => Selector.Hits(o, Selector.Rectangle(new Point3d(p.X - r, p.Y - r, 0), new Point3d(p.X + r, p.Y + r, 0)), true)) : null;
                if (e != null)
                {
                    return new PromptEntityResult(PromptStatus.OK, e.ObjectId);
                }
            }
        }

        #endregion

        #region 选择

        public PromptSelectionResult GetSelection()
        {
            return GetSelection(null, null);
        }

        public PromptSelectionResult GetSelection(SelectionFilter filter)
        {
            return GetSelection(null, filter);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            return GetSelection(options, null);
        }

        /// <summary>
        /// 逐行读取 ALL、W x1,y1 x2,y2、C x1,y1 x2,y2、L，空行结束
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            // The options argument is never read, so settings such as SingleOnly or custom prompt
            // messages have no effect here, unlike AutoCAD.
            List<Entity> picked = new List<Entity>();
            string line = Next();
            if (line == null)
            {
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            }
            while (!string.IsNullOrEmpty(line))
            {
                string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string key = w.Length == 0 ? "" : w[0].ToUpperInvariant();
                Point3d a, b;
                if (line == CancelLine)
                {
                    return new PromptSelectionResult(PromptStatus.Cancel, null);
                }
                if (key == "ALL")
                {
                    picked.AddRange(Visible());
                }
                else if (key == "L")
                {
                    picked.AddRange(Visible().Reverse().Take(1));
                }
                else if ((key == "W" || key == "C") && w.Length == 3 && TryPoint(w[1], out a) && TryPoint(w[2], out b))
                {
                    picked.AddRange(Visible().Where(e => Selector.Hits(e, Selector.Rectangle(a, b), key == "C")));
                }
                line = Next();
            }
            return PromptSelectionResult.From(picked, filter);
        }

        /// <summary>
        /// 模型空间中符合过滤器的全部实体
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            return PromptSelectionResult.From(Space(), filter);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2)
        {
            return SelectCrossingWindow(pt1, pt2, null);
        }

        /// <summary>
        /// 在 XY 上与矩形相交或在其内的实体（不计 Z，角点次序任意）
        /// </summary>
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            // The current view plays no part here, unlike AutoCAD, which finds only objects
            // visible on screen.
            return PromptSelectionResult.From(Visible().Where(e => Selector.Hits(e, Selector.Rectangle(pt1, pt2), true)), filter);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            return PromptSelectionResult.From(Visible().Where(e => Selector.Hits(e, polygon, true)), filter);
        }

        public PromptSelectionResult SelectImplied()
        {
            return PromptSelectionResult.From(implied.Where(id => !id.IsErased).Select(id => (Entity)id.Db.Find(id)), null);
        }

        /// <summary>
        /// 设置先选择集并引发 Document.ImpliedSelectionChanged
        /// </summary>
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = (ObjectId[])selectedObjects.Clone();
            Document.OnImpliedSelectionChanged();
        }

        #endregion

        #region 视图

        public ViewTableRecord GetCurrentView()
        {
            return view.Copy();
        }

        public void SetCurrentView(ViewTableRecord value)
        {
            view = value.Copy();
        }

        /// <summary>
        /// Does nothing here; AutoCAD redraws the screen.
        /// </summary>
        public void UpdateScreen()
        {
        }

        /// <summary>
        /// Does nothing here; AutoCAD copies the current view into the tiled viewport records of
        /// the database, while here the view kept by SetCurrentView never reaches the database.
        /// </summary>
        public void UpdateTiledViewportsInDatabase()
        {
        }

        #endregion

        private static string Next()
        {
            return StandIn.Input.Count == 0 ? null : StandIn.Input.Dequeue();
        }

        private static bool TryPoint(string text, out Point3d point)
        {
            double[] v = new double[3];
            string[] parts = text.Split(',');
            point = new Point3d();
            if (parts.Length < 2 || parts.Length > 3 || parts.Where((s, i) => !double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])).Any())
            {
                return false;
            }
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        private IEnumerable<Entity> Space()
        {
            return Document.Database.Space(BlockTableRecord.ModelSpace).Entities();
        }

        private IEnumerable<Entity> Visible()
        {
            return Space().Where(e => !(e.LayerId.Db?.Find(e.LayerId) is LayerTableRecord layer && layer.IsFrozen));
        }
    }
}
