// Stand-in for AutoCAD's .NET API: entities (Autodesk.AutoCAD.DatabaseServices).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    /// <summary>
    /// 实体：图层、颜色（默认 256 随层）、线型；几何以 XY 上的折线表示，供选择和范围使用
    /// </summary>
    public abstract class Entity : DBObject
    {
        private ObjectId _layerId;
        private Color _color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        private ObjectId _linetypeId;
        private LineWeight _lineWeight = LineWeight.ByLayer;

        /// <summary>
        /// 由 LayerId 得到的图层名（未设置时为 "0"）
        /// </summary>
        public string Layer
        {
            get { return _layerId.IsNull ? "0" : ((SymbolTableRecord)_layerId.Db.Find(_layerId)).Name; }
        }

        public ObjectId LayerId
        {
            get { return _layerId; }
            set { _layerId = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public int ColorIndex
        {
            get { return _color.ColorIndex; }
            set { _color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        }

        /// <summary>
        /// 线型名；设置的名字须已在线型表中，否则抛出 eKeyNotFound
        /// </summary>
        public string Linetype
        {
            get { return _linetypeId.IsNull ? "ByLayer" : ((SymbolTableRecord)_linetypeId.Db.Find(_linetypeId)).Name; }
            set { _linetypeId = (Db ?? HostApplicationServices.WorkingDatabase).Table((Db ?? HostApplicationServices.WorkingDatabase).LinetypeTableId)[value]; }
        }

        public ObjectId LinetypeId
        {
            get { return _linetypeId; }
            set { _linetypeId = value; }
        }

        public LineWeight LineWeight
        {
            get { return _lineWeight; }
            set { _lineWeight = value; }
        }

        /// <summary>
        /// The box is built only from the Outline points, so an arc's box follows its 32 samples
        /// and can fall short of the curve, and an entity with no outline gives null; AutoCAD's
        /// Bounds gives the geometric extents.
        /// </summary>
        public Extents3d? Bounds
        {
            get
            {
                Extents3d? e = null;
                foreach (Point3d p in Outline().SelectMany(c => c))
                {
                    e = Extents3d.Add(e, p);
                }
                return e;
            }
        }

        /// <summary>
        /// Does nothing in this stub, while AutoCAD's Entity.Highlight shows the entity highlighted
        /// in the drawing window.
        /// </summary>
        public void Highlight()
        {
        }

        /// <summary>
        /// Does nothing here, while AutoCAD uses this call to mark the entity's graphics as changed
        /// so that they are regenerated.
        /// </summary>
        public void RecordGraphicsModified(bool setModified)
        {
        }

        public virtual void TransformBy(Matrix3d transform)
        {
            // Entity types that don't override this throw NotSupportedException in this stub,
            // while AutoCAD's entities apply the matrix themselves.
            throw new NotSupportedException();
        }

        public virtual void Explode(DBObjectCollection entitySet)
        {
            throw new Runtime.Exception("eNotApplicable");
        }

        /// <summary>
        /// 加入数据库时的默认值：当前图层、随层线型
        /// </summary>
        internal virtual void SetDefaults(Database db)
        {
            if (_layerId.IsNull)
            {
                _layerId = db.Clayer;
            }
            if (_linetypeId.IsNull)
            {
                _linetypeId = db.Table(db.LinetypeTableId)["ByLayer"];
            }
        }

        internal virtual string DxfName
        {
            get { return GetType().Name.ToUpperInvariant(); }
        }

        /// <summary>
        /// 选择过滤用的组码值（0 类型名、8 图层、62 颜色号）
        /// </summary>
        internal virtual object DxfValue(int code)
        {
            return code == 0 ? DxfName : code == 8 ? Layer : code == 62 ? (object)ColorIndex : null;
        }

        /// <summary>
        /// 几何的折线近似（世界坐标）
        /// </summary>
        internal virtual IEnumerable<Point3d[]> Outline()
        {
            return new Point3d[0][];
        }

        /// <summary>
        /// 相似变换的比例和旋转角
        /// </summary>
        internal static void ScaleAndAngle(Matrix3d m, out double scale, out double angle)
        {
            Vector3d x = new Vector3d(1, 0, 0).TransformBy(m);
            scale = x.Length;
            angle = Math.Atan2(x.Y, x.X);
        }

        internal static Point3d[] Sample(Point3d center, double radius, double startAngle, double sweep, int count)
        {
            Point3d[] points = new Point3d[count + 1];
            for (int i = 0; i <= count; i++)
            {
                double a = startAngle + sweep * i / count;
                points[i] = new Point3d(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a), center.Z);
            }
            return points;
        }
    }

    /// <summary>
    /// 曲线
    /// </summary>
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint
        {
            get { throw new NotSupportedException(); }
            set { throw new Runtime.Exception("eNotApplicable"); }
        }

        public virtual Point3d EndPoint
        {
            get { throw new NotSupportedException(); }
            set { throw new Runtime.Exception("eNotApplicable"); }
        }

        public virtual double Area
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// 直线
    /// </summary>
    public class Line : Curve
    {
        private Point3d _startPoint;
        private Point3d _endPoint;

        public Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            _startPoint = pointer1;
            _endPoint = pointer2;
        }

        public override Point3d StartPoint
        {
            get { return _startPoint; }
            set { _startPoint = value; }
        }

        public override Point3d EndPoint
        {
            get { return _endPoint; }
            set { _endPoint = value; }
        }

        /// <summary>
        /// XY 方向角，范围 [0, 2π)
        /// </summary>
        public double Angle
        {
            get { return new Vector2d(_endPoint.X - _startPoint.X, _endPoint.Y - _startPoint.Y).Angle; }
        }

        /// <summary>
        /// 三维长度
        /// </summary>
        public double Length
        {
            get { return _startPoint.DistanceTo(_endPoint); }
        }

        public override void TransformBy(Matrix3d transform)
        {
            _startPoint = _startPoint.TransformBy(transform);
            _endPoint = _endPoint.TransformBy(transform);
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            return new[] { new[] { _startPoint, _endPoint } };
        }
    }

    /// <summary>
    /// 轻量多段线（凸度恒为 0，标高 0）
    /// </summary>
    public class Polyline : Curve
    {
        private List<Point2d> _vertices = new List<Point2d>();
        private bool _closed;
        // 各顶点的起点宽度（X）与终点宽度（Y），与 _vertices 一一对应（缺少的按 0 计）
        private List<Point2d> _widths = new List<Point2d>();

        public int NumberOfVertices
        {
            get { return _vertices.Count; }
        }

        public bool Closed
        {
            get { return _closed; }
            set { _closed = value; }
        }

        /// <summary>
        /// 全线宽度：设置时各顶点的起点、终点宽度都取此值；取值时各宽度须相同，否则抛出 eNotApplicable
        /// </summary>
        public double ConstantWidth
        {
            get
            {
                List<double> w = Widths().SelectMany(p => new[] { p.X, p.Y }).Distinct().ToList();
                if (w.Count > 1)
                {
                    throw new Runtime.Exception("eNotApplicable");
                }
                return w.FirstOrDefault();
            }
            set { _widths = _vertices.Select(v => new Point2d(value, value)).ToList(); }
        }

        /// <summary>
        /// 在 index 处插入顶点（带该顶点的起点、终点宽度）
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            _widths = Widths();
            _vertices.Insert(index, pt);
            _widths.Insert(index, new Point2d(startWidth, endWidth));
        }

        private List<Point2d> Widths()
        {
            return _vertices.Select((v, i) => i < _widths.Count ? _widths[i] : new Point2d(0, 0)).ToList();
        }

        public Point2d GetPoint2dAt(int index)
        {
            return _vertices[index];
        }

        public Point3d GetPoint3dAt(int index)
        {
            return new Point3d(_vertices[index].X, _vertices[index].Y, 0);
        }

        public void SetPointAt(int index, Point2d pt)
        {
            _vertices[index] = pt;
        }

        public override Point3d StartPoint
        {
            get { return GetPoint3dAt(0); }
        }

        public override Point3d EndPoint
        {
            get { return GetPoint3dAt(_closed ? 0 : _vertices.Count - 1); }
        }

        /// <summary>
        /// 各段长度之和（闭合时含闭合段）
        /// </summary>
        public double Length
        {
            get
            {
                Point3d[] p = Outline().First();
                double length = 0;
                for (int i = 1; i < p.Length; i++)
                {
                    length += p[i - 1].DistanceTo(p[i]);
                }
                return length;
            }
        }

        /// <summary>
        /// 顶点围成的面积（鞋带公式，开口时按首尾相连计）
        /// </summary>
        public override double Area
        {
            get
            {
                double a = 0;
                for (int i = 0; i < _vertices.Count; i++)
                {
                    Point2d p = _vertices[i], q = _vertices[(i + 1) % _vertices.Count];
                    a += p.X * q.Y - q.X * p.Y;
                }
                return Math.Abs(a) / 2;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            _vertices = _vertices.Select(v => new Point3d(v.X, v.Y, 0).TransformBy(transform)).Select(p => new Point2d(p.X, p.Y)).ToList();
        }

        internal override string DxfName
        {
            get { return "LWPOLYLINE"; }
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            List<Point3d> p = Enumerable.Range(0, _vertices.Count).Select(GetPoint3dAt).ToList();
            if (_closed && p.Count > 0)
            {
                p.Add(p[0]);
            }
            return new[] { p.ToArray() };
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            _vertices = new List<Point2d>(_vertices);
            _widths = new List<Point2d>(_widths);
        }
    }

    /// <summary>
    /// 圆
    /// </summary>
    public class Circle : Curve
    {
        private Point3d _center;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _radius;

        /// <summary>
        /// Private in this stub, unlike AutoCAD's Circle, which has a public parameterless
        /// constructor.
        /// </summary>
        private Circle()
        {
        }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            _center = center;
            _normal = normal;
            _radius = radius;
        }

        public Point3d Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public override Point3d StartPoint
        {
            get { return new Point3d(_center.X + _radius, _center.Y, _center.Z); }
        }

        public override Point3d EndPoint
        {
            get { return StartPoint; }
        }

        public override double Area
        {
            get { return Math.PI * _radius * _radius; }
        }

        /// <summary>
        /// The stored normal is left unchanged here, while AutoCAD's Circle transforms its normal
        /// along with the center and radius.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            double scale, angle;
            ScaleAndAngle(transform, out scale, out angle);
            _center = _center.TransformBy(transform);
            _radius *= scale;
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            return new[] { Sample(_center, _radius, 0, 2 * Math.PI, 64) };
        }
    }

    /// <summary>
    /// 圆弧（逆时针从起始角到终止角）
    /// </summary>
    public class Arc : Curve
    {
        private Point3d _center;
        private Vector3d _normal = Vector3d.ZAxis;
        private double _radius;
        private double _startAngle;
        private double _endAngle;

        public Arc()
        {
        }

        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle)
        {
        }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            _center = center;
            _normal = normal;
            _radius = radius;
            _startAngle = startAngle;
            _endAngle = endAngle;
        }

        public Point3d Center
        {
            get { return _center; }
            set { _center = value; }
        }

        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public double StartAngle
        {
            get { return _startAngle; }
            set { _startAngle = value; }
        }

        public double EndAngle
        {
            get { return _endAngle; }
            set { _endAngle = value; }
        }

        /// <summary>
        /// 圆心角，范围 [0, 2π)
        /// </summary>
        private double Sweep
        {
            get
            {
                double s = (_endAngle - _startAngle) % (2 * Math.PI);
                return s < 0 ? s + 2 * Math.PI : s;
            }
        }

        public override Point3d StartPoint
        {
            get { return Sample(_center, _radius, _startAngle, 0, 1)[0]; }
        }

        public override Point3d EndPoint
        {
            get { return Sample(_center, _radius, _endAngle, 0, 1)[0]; }
        }

        public double Length
        {
            get { return _radius * Sweep; }
        }

        /// <summary>
        /// 弓形面积
        /// </summary>
        public override double Area
        {
            get { return _radius * _radius / 2 * (Sweep - Math.Sin(Sweep)); }
        }

        /// <summary>
        /// As with Circle, the normal is not transformed here, while AutoCAD's Arc transforms its
        /// normal too.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            double scale, angle;
            ScaleAndAngle(transform, out scale, out angle);
            _center = _center.TransformBy(transform);
            _radius *= scale;
            _startAngle += angle;
            _endAngle += angle;
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            return new[] { Sample(_center, _radius, _startAngle, Sweep, 32) };
        }
    }

    /// <summary>
    /// 单行文字：Position 与 AlignmentPoint 按设置保存；非左基线对齐时以对齐点定位
    /// </summary>
    public class DBText : Entity
    {
        private string _textString = "";
        private Point3d _position;
        private Point3d _alignmentPoint;
        private double _height = 2.5;
        private double _widthFactor = 1;
        private double _rotation;
        private double _oblique;
        private ObjectId _textStyleId;
        private TextHorizontalMode _horizontalMode;
        private TextVerticalMode _verticalMode;

        public string TextString
        {
            get { return _textString; }
            set { _textString = value; }
        }

        public Point3d Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Point3d AlignmentPoint
        {
            get { return _alignmentPoint; }
            set { _alignmentPoint = value; }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public double WidthFactor
        {
            get { return _widthFactor; }
            set { _widthFactor = value; }
        }

        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public double Oblique
        {
            get { return _oblique; }
            set { _oblique = value; }
        }

        public ObjectId TextStyleId
        {
            get { return _textStyleId; }
            set { _textStyleId = value; }
        }

        public TextHorizontalMode HorizontalMode
        {
            get { return _horizontalMode; }
            set { _horizontalMode = value; }
        }

        public TextVerticalMode VerticalMode
        {
            get { return _verticalMode; }
            set { _verticalMode = value; }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale, angle;
            ScaleAndAngle(transform, out scale, out angle);
            _position = _position.TransformBy(transform);
            _alignmentPoint = _alignmentPoint.TransformBy(transform);
            _height *= scale;
            _rotation += angle;
        }

        internal override void SetDefaults(Database db)
        {
            base.SetDefaults(db);
            if (_textStyleId.IsNull)
            {
                _textStyleId = db.Table(db.TextStyleTableId)["Standard"];
            }
        }

        internal override string DxfName
        {
            get { return "TEXT"; }
        }

        internal override object DxfValue(int code)
        {
            return code == 1 ? _textString : code == 50 ? _rotation : base.DxfValue(code);
        }

        /// <summary>
        /// 关闭时（最外层事务提交）如AutoCAD重算非左基线对齐文字的插入点：由对齐点得出的文字框左下角
        /// </summary>
        internal void AdjustOnClose()
        {
            if (_horizontalMode != TextHorizontalMode.TextLeft || _verticalMode != TextVerticalMode.TextBase)
            {
                _position = Outline().First()[0];
            }
        }

        /// <summary>
        /// 文字框：宽取自 Utils.GetTextExtents 的宽度模型乘宽度因子，高为字高，按对齐方式和旋转角放置
        /// </summary>
        internal override IEnumerable<Point3d[]> Outline()
        {
            double w = Internal.Utils.GetTextExtents(_textStyleId, _textString, _height).X * _widthFactor;
            bool left = _horizontalMode == TextHorizontalMode.TextLeft && _verticalMode == TextVerticalMode.TextBase;
            Point3d anchor = left ? _position : _alignmentPoint;
            double x0 = _horizontalMode == TextHorizontalMode.TextCenter ? -w / 2 : _horizontalMode == TextHorizontalMode.TextRight ? -w : 0;
            double y0 = _verticalMode == TextVerticalMode.TextVerticalMid ? -_height / 2 : _verticalMode == TextVerticalMode.TextTop ? -_height : 0;
            double c = Math.Cos(_rotation), s = Math.Sin(_rotation);
            double[,] corners = { { x0, y0 }, { x0 + w, y0 }, { x0 + w, y0 + _height }, { x0, y0 + _height }, { x0, y0 } };
            Point3d[] box = new Point3d[5];
            for (int i = 0; i < 5; i++)
            {
                box[i] = new Point3d(anchor.X + corners[i, 0] * c - corners[i, 1] * s, anchor.Y + corners[i, 0] * s + corners[i, 1] * c, anchor.Z);
            }
            return new[] { box };
        }
    }

    /// <summary>
    /// 属性参照
    /// </summary>
    public class AttributeReference : DBText
    {
        private string _tag = "";

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        internal override string DxfName
        {
            get { return "ATTRIB"; }
        }
    }

    /// <summary>
    /// 块参照的属性集合（非泛型枚举，给出各属性的 Id）
    /// </summary>
    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;

        internal AttributeCollection(BlockReference owner)
        {
            this.owner = owner;
        }

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            return owner.AppendAttribute(attributeToAdd);
        }

        public IEnumerator GetEnumerator()
        {
            return owner.Attributes().Select(a => a.ObjectId).ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// 块参照：位置、旋转、比例按设置保存；名称取自所引用的块表记录
    /// </summary>
    public class BlockReference : Entity
    {
        private Point3d _position;
        private ObjectId _blockTableRecord;
        private double _rotation;
        private Scale3d _scaleFactors = new Scale3d(1);
        private List<AttributeReference> attributes = new List<AttributeReference>();

        private BlockReference()
        {
        }

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            _position = position;
            _blockTableRecord = blockTableRecord;
        }

        public Point3d Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public double Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Scale3d ScaleFactors
        {
            get { return _scaleFactors; }
            set { _scaleFactors = value; }
        }

        public string Name
        {
            get { return Definition.Name; }
        }

        public AttributeCollection AttributeCollection
        {
            get { return new AttributeCollection(this); }
        }

        private BlockTableRecord Definition
        {
            get { return (BlockTableRecord)_blockTableRecord.Db.Find(_blockTableRecord); }
        }

        /// <summary>
        /// 块坐标到世界坐标：平移到插入点 × 绕 Z 旋转 × 比例 × 以块基点为原点
        /// </summary>
        private Matrix3d BlockTransform
        {
            get
            {
                return Matrix3d.Displacement(_position - Point3d.Origin)
                    * Matrix3d.Rotation(_rotation, Vector3d.ZAxis, Point3d.Origin)
                    * Matrix3d.Scaling(_scaleFactors)
                    * Matrix3d.Displacement(Point3d.Origin - Definition.Origin);
            }
        }

        /// <summary>
        /// 块定义中各实体的副本，经块变换
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (Entity e in Definition.Entities())
            {
                Entity copy = (Entity)e.Clone();
                copy.TransformBy(BlockTransform);
                entitySet.Add(copy);
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            double scale, angle;
            ScaleAndAngle(transform, out scale, out angle);
            _position = _position.TransformBy(transform);
            _rotation += angle;
            _scaleFactors = new Scale3d(_scaleFactors.X * scale, _scaleFactors.Y * scale, _scaleFactors.Z * scale);
            foreach (AttributeReference a in attributes)
            {
                a.TransformBy(transform);
            }
        }

        internal ObjectId AppendAttribute(AttributeReference a)
        {
            Db?.TransactionManager.Touch(this);
            attributes.Add(a);
            return Db == null ? ObjectId.Null : Db.AddObject(a);
        }

        internal IEnumerable<AttributeReference> Attributes()
        {
            return attributes.Where(a => !a.IsErased);
        }

        internal override string DxfName
        {
            get { return "INSERT"; }
        }

        internal override object DxfValue(int code)
        {
            return code == 50 ? _rotation : base.DxfValue(code);
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            Matrix3d m = BlockTransform;
            List<Point3d[]> chains = Definition.Entities().SelectMany(e => e.Outline()).Select(c => c.Select(p => p.TransformBy(m)).ToArray()).ToList();
            chains.AddRange(Attributes().SelectMany(a => a.Outline()));
            return chains.Count > 0 ? chains : new List<Point3d[]> { new[] { _position } };
        }

        internal override void OnResident()
        {
            foreach (AttributeReference a in attributes.Where(o => o.Database == null))
            {
                Db.AddObject(a);
            }
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            attributes = new List<AttributeReference>(attributes);
        }

        internal override DBObject Clone()
        {
            BlockReference copy = (BlockReference)base.Clone();
            copy.attributes = attributes.Where(a => !a.IsErased).Select(a => (AttributeReference)a.Clone()).ToList();
            return copy;
        }
    }

    /// <summary>
    /// 点
    /// </summary>
    public class DBPoint : Entity
    {
        private Point3d _position;

        /// <summary>
        /// Private in this stub, unlike AutoCAD's DBPoint, which has a public parameterless
        /// constructor.
        /// </summary>
        private DBPoint()
        {
        }

        public DBPoint(Point3d position)
        {
            _position = position;
        }

        public override void TransformBy(Matrix3d transform)
        {
            _position = _position.TransformBy(transform);
        }

        internal override string DxfName
        {
            get { return "POINT"; }
        }

        internal override IEnumerable<Point3d[]> Outline()
        {
            return new[] { new[] { _position } };
        }
    }
}
