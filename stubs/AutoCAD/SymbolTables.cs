// Stand-in for AutoCAD's .NET API: symbol tables and their records (Autodesk.AutoCAD.DatabaseServices).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 符号表：记录名不区分大小写；枚举给出未删除记录的 Id
    /// </summary>
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private List<SymbolTableRecord> records = new List<SymbolTableRecord>();

        public bool Has(string key)
        {
            return Record(key) != null;
        }

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord r = Record(key);
                if (r == null)
                {
                    throw new Runtime.Exception("eKeyNotFound");
                }
                return r.ObjectId;
            }
        }

        /// <summary>
        /// 加入记录并使其驻留；重名抛出 eDuplicateRecordName
        /// </summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            // The table is not checked for being open for write, so adding succeeds even after it
            // was opened ForRead. AutoCAD throws eNotOpenForWrite in that case, and the same holds
            // for AppendEntity below.
            if (Has(value.Name))
            {
                throw new Runtime.Exception("eDuplicateRecordName");
            }
            Db?.TransactionManager.Touch(this);
            records.Add(value);
            return Db == null ? ObjectId.Null : Db.AddObject(value);
        }

        public IEnumerator GetEnumerator()
        {
            return Records().Select(r => r.ObjectId).ToList().GetEnumerator();
        }

        internal IEnumerable<SymbolTableRecord> Records()
        {
            return records.Where(r => !r.IsErased && r.Database != null);
        }

        internal SymbolTableRecord Record(string key)
        {
            return Records().FirstOrDefault(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            records = new List<SymbolTableRecord>(records);
        }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LinetypeTable : SymbolTable
    {
    }

    public class TextStyleTable : SymbolTable
    {
    }

    public class RegAppTable : SymbolTable
    {
    }

    public class ViewTable : SymbolTable
    {
    }

    /// <summary>
    /// 符号表记录
    /// </summary>
    public abstract class SymbolTableRecord : DBObject
    {
        private string _name = "";

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }

    /// <summary>
    /// 块表记录：按加入顺序存放实体；不驻留时加入的实体随记录驻留
    /// </summary>
    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<Entity> entities = new List<Entity>();
        private Point3d _origin;

        public Point3d Origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        public ObjectId AppendEntity(Entity entity)
        {
            Db?.TransactionManager.Touch(this);
            entities.Add(entity);
            return Db == null ? ObjectId.Null : Db.AddObject(entity);
        }

        public IEnumerator GetEnumerator()
        {
            return Entities().Select(e => e.ObjectId).ToList().GetEnumerator();
        }

        internal IEnumerable<Entity> Entities()
        {
            return entities.Where(e => !e.IsErased && e.Database != null);
        }

        internal override void OnResident()
        {
            foreach (Entity e in entities.Where(o => o.Database == null))
            {
                Db.AddObject(e);
            }
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            entities = new List<Entity>(entities);
        }

        internal override DBObject Clone()
        {
            BlockTableRecord copy = (BlockTableRecord)base.Clone();
            copy.entities = new List<Entity>();
            return copy;
        }
    }

    /// <summary>
    /// 图层
    /// </summary>
    public class LayerTableRecord : SymbolTableRecord
    {
        private Color _color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        private bool _isFrozen;
        private bool _isLocked;

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public EntityColor EntityColor
        {
            get { return new EntityColor(_color.ColorIndex); }
        }

        public bool IsFrozen
        {
            get { return _isFrozen; }
            set { _isFrozen = value; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { _isLocked = value; }
        }
    }

    /// <summary>
    /// 线型：保存说明、图案长度和各段长度、文字
    /// </summary>
    public class LinetypeTableRecord : SymbolTableRecord
    {
        private string _asciiDescription = "";
        private double _patternLength;
        private double[] _dashLengths = new double[0];
        private string[] texts = new string[0];

        public string AsciiDescription
        {
            get { return _asciiDescription; }
            set { _asciiDescription = value; }
        }

        public double PatternLength
        {
            get { return _patternLength; }
            set { _patternLength = value; }
        }

        public int NumDashes
        {
            get { return _dashLengths.Length; }
            set
            {
                Array.Resize(ref _dashLengths, value);
                Array.Resize(ref texts, value);
            }
        }

        public void SetDashLengthAt(int index, double value)
        {
            _dashLengths[index] = value;
        }

        public void SetTextAt(int index, string value)
        {
            texts[index] = value;
        }

        /// <summary>
        /// This and the other shape setters below keep nothing in this stub. A dash's shape style,
        /// number, offset, scale, rotation and UCS flag are lost, whereas AutoCAD stores them per
        /// dash.
        /// </summary>
        public void SetShapeStyleAt(int index, ObjectId value)
        {
        }

        public void SetShapeNumberAt(int index, int value)
        {
        }

        public void SetShapeOffsetAt(int index, Vector2d value)
        {
        }

        public void SetShapeScaleAt(int index, double value)
        {
        }

        public void SetShapeRotationAt(int index, double value)
        {
        }

        public void SetShapeIsUcsOrientedAt(int index, bool value)
        {
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            _dashLengths = (double[])_dashLengths.Clone();
            texts = (string[])texts.Clone();
        }
    }

    /// <summary>
    /// 文字样式
    /// </summary>
    public class TextStyleTableRecord : SymbolTableRecord
    {
        private string _fileName = "";
        private string _bigFontFileName = "";
        private double _xScale = 1;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string BigFontFileName
        {
            get { return _bigFontFileName; }
            set { _bigFontFileName = value; }
        }

        public double XScale
        {
            get { return _xScale; }
            set { _xScale = value; }
        }
    }

    /// <summary>
    /// 注册应用名
    /// </summary>
    public class RegAppTableRecord : SymbolTableRecord
    {
    }

    /// <summary>
    /// 视图（编辑器的当前视图也用它）
    /// </summary>
    public class ViewTableRecord : SymbolTableRecord
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Point2d CenterPoint { get; set; }
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }

        internal ViewTableRecord Copy()
        {
            return (ViewTableRecord)Clone();
        }
    }
}
