// Stand-in for AutoCAD's .NET API: the drawing database, object ids and objects (Autodesk.AutoCAD.DatabaseServices).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1
    }

    public enum DwgVersion
    {
        MC0To0,
        AC1800,
        AC1027
    }

    public enum FindFileHint
    {
        Default = 0
    }

    public enum DuplicateRecordCloning
    {
        Replace = 2
    }

    public enum DxfCode
    {
        Operator = -4,
        Start = 0,
        Text = 1,
        LayerName = 8,
        Angle = 50,
        ColorIndex = 62,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataReal = 1040
    }

    public enum LineWeight
    {
        ByLayer = -1,
        LineWeight050 = 50
    }

    /// <summary>
    /// 对象 Id：所属数据库与句柄；默认值即 Null
    /// </summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly Database Db;
        internal readonly long Handle;

        internal ObjectId(Database db, long handle)
        {
            Db = db;
            Handle = handle;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return Handle == 0; }
        }

        /// <summary>
        /// 对象已删除（或已随事务撤销）时为 true
        /// </summary>
        public bool IsErased
        {
            get { return Db != null && (Db.Find(this) == null || Db.Find(this).IsErased); }
        }

        public bool Equals(ObjectId other)
        {
            return Handle == other.Handle && Db == other.Db;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectId && Equals((ObjectId)obj);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }

        public static bool operator ==(ObjectId a, ObjectId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ObjectId a, ObjectId b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + Handle + ")";
        }
    }

    /// <summary>
    /// 对象 Id 集合
    /// </summary>
    public class ObjectIdCollection : List<ObjectId>
    {
    }

    /// <summary>
    /// 数据库对象集合
    /// </summary>
    public class DBObjectCollection : List<DBObject>
    {
    }

    /// <summary>
    /// 三维范围
    /// </summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        /// <summary>
        /// 变换 8 个角点后重新取范围
        /// </summary>
        public void TransformBy(Matrix3d m)
        {
            Extents3d? e = null;
            for (int i = 0; i < 8; i++)
            {
                e = Add(e, new Point3d((i & 1) == 0 ? MinPoint.X : MaxPoint.X, (i & 2) == 0 ? MinPoint.Y : MaxPoint.Y, (i & 4) == 0 ? MinPoint.Z : MaxPoint.Z).TransformBy(m));
            }
            this = e.Value;
        }

        internal static Extents3d? Add(Extents3d? e, Point3d p)
        {
            if (e == null)
            {
                return new Extents3d(p, p);
            }
            Point3d a = e.Value.MinPoint, b = e.Value.MaxPoint;
            return new Extents3d(new Point3d(Math.Min(a.X, p.X), Math.Min(a.Y, p.Y), Math.Min(a.Z, p.Z)), new Point3d(Math.Max(b.X, p.X), Math.Max(b.Y, p.Y), Math.Max(b.Z, p.Z)));
        }
    }

    /// <summary>
    /// 宿主服务：当前工作数据库与查找文件
    /// </summary>
    public class HostApplicationServices
    {
        private static Database working;

        private HostApplicationServices()
        {
        }

        public static Database WorkingDatabase
        {
            get { return working ?? (working = ApplicationServices.DocumentCollection.Instance.MdiActiveDocument.Database); }
            set { working = value; }
        }

        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>
        /// 文件存在时返回其完整路径，否则抛出 eFileNotFound
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            // Only the path as given is checked, relative to the current directory. AutoCAD also
            // searches its support file paths.
            if (!File.Exists(fileName))
            {
                throw new Runtime.Exception("eFileNotFound");
            }
            return Path.GetFullPath(fileName);
        }
    }

    /// <summary>
    /// 图形数据库：对象按句柄存放，句柄按创建顺序递增
    /// </summary>
    public class Database : IDisposable
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle;

        public Database() : this(true, false)
        {
        }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // Both arguments are ignored and the default tables are always built here. In AutoCAD,
            // buildDefaultDrawing false gives an empty database meant to be filled by ReadDwgFile.
            TransactionManager = new TransactionManager();
            Build();
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId ViewTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId GroupDictionaryId { get; private set; }
        public ObjectId Clayer { get; set; }
        public Point3d Ucsorg { get; } = Point3d.Origin;
        /// <summary>
        /// TileMode, Limmin and Limmax are fixed and read-only here, whereas AutoCAD lets them be
        /// set per drawing.
        /// </summary>
        public bool TileMode { get; } = true;
        public Point2d Limmin { get; } = new Point2d(0, 0);
        public Point2d Limmax { get; } = new Point2d(420, 297);

        /// <summary>
        /// 插入基点（写块时给定，插入为块时作块基点）
        /// </summary>
        internal Point3d Insbase;

        public Point3d Extmin
        {
            get { return SpaceExtents(BlockTableRecord.ModelSpace, true); }
        }

        public Point3d Extmax
        {
            get { return SpaceExtents(BlockTableRecord.ModelSpace, false); }
        }

        public Point3d Pextmin
        {
            get { return SpaceExtents(BlockTableRecord.PaperSpace, true); }
        }

        public Point3d Pextmax
        {
            get { return SpaceExtents(BlockTableRecord.PaperSpace, false); }
        }

        public ObjectId Dimstyle
        {
            // Dimstyle, Dimdec and Dimadec throw here instead of returning the drawing's current
            // dimension style and precisions, as AutoCAD does.
            get { throw new NotSupportedException(); }
        }

        public int Dimdec
        {
            get { throw new NotSupportedException(); }
        }

        public int Dimadec
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 建立默认内容：块表（模型/图纸空间）、图层 0、线型、文字样式 Standard、注册应用 ACAD、视图表、组字典
        /// </summary>
        private void Build()
        {
            objects.Clear();
            Insbase = Point3d.Origin;
            BlockTableId = AddObject(new BlockTable());
            LayerTableId = AddObject(new LayerTable());
            LinetypeTableId = AddObject(new LinetypeTable());
            TextStyleTableId = AddObject(new TextStyleTable());
            ViewTableId = AddObject(new ViewTable());
            RegAppTableId = AddObject(new RegAppTable());
            GroupDictionaryId = AddObject(new DBDictionary());
            Table(BlockTableId).Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Table(BlockTableId).Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            Clayer = Table(LayerTableId).Add(new LayerTableRecord { Name = "0" });
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
            {
                Table(LinetypeTableId).Add(new LinetypeTableRecord { Name = name });
            }
            Table(TextStyleTableId).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt.shx" });
            Table(RegAppTableId).Add(new RegAppTableRecord { Name = "ACAD" });
        }

        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            // The mode, allowCPConversion and password arguments are ignored here.
            if (!File.Exists(fileName))
            {
                throw new Runtime.Exception("eFileNotFound");
            }
            Build();
            DrawingFile.Read(this, fileName);
        }

        /// <summary>
        /// Does nothing here. AutoCAD reads in any objects still left in the file, and closes the
        /// file when closeFile is true.
        /// </summary>
        public void CloseInput(bool closeFile)
        {
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            // The version argument is ignored here, while AutoCAD saves in the format it names.
            DrawingFile.Write(this, fileName);
        }

        /// <summary>
        /// 把给定实体复制到一个新数据库的模型空间
        /// </summary>
        public Database Wblock(ObjectIdCollection identifiers, Point3d basePoint)
        {
            Database db = new Database();
            Wblock(db, identifiers, basePoint, DuplicateRecordCloning.Replace);
            db.Insbase = basePoint;
            return db;
        }

        public void Wblock(Database outputDatabase, ObjectIdCollection outObjIds, Point3d basePoint, DuplicateRecordCloning cloning)
        {
            // The basePoint and cloning arguments of this overload are ignored here, unlike
            // AutoCAD, which uses them for the base point and for records that already exist.
            BlockTableRecord space = outputDatabase.Space(BlockTableRecord.ModelSpace);
            foreach (ObjectId id in outObjIds)
            {
                DrawingFile.CopyEntity((Entity)Find(id), space);
            }
        }

        /// <summary>
        /// 以源数据库模型空间的实体建立块定义，返回块表记录 Id
        /// </summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            BlockTable bt = (BlockTable)Find(BlockTableId);
            BlockTableRecord btr = bt.Has(blockName) ? (BlockTableRecord)Find(bt[blockName]) : null;
            if (btr == null)
            {
                btr = new BlockTableRecord { Name = blockName };
                bt.Add(btr);
            }
            btr.Origin = dataBase.Insbase;
            foreach (Entity e in dataBase.Space(BlockTableRecord.ModelSpace).Entities())
            {
                DrawingFile.CopyEntity(e, btr);
            }
            return btr.ObjectId;
        }

        public void Insert(Matrix3d transform, Database fromDatabase, bool preserveSourceDatabase)
        {
            BlockTableRecord space = Space(BlockTableRecord.ModelSpace);
            foreach (Entity e in fromDatabase.Space(BlockTableRecord.ModelSpace).Entities())
            {
                DrawingFile.CopyEntity(e, space).TransformBy(transform);
            }
        }

        public void Dispose()
        {
        }

        internal DBObject Find(ObjectId id)
        {
            DBObject o;
            return id.Db == this && objects.TryGetValue(id.Handle, out o) ? o : null;
        }

        internal SymbolTable Table(ObjectId id)
        {
            return (SymbolTable)Find(id);
        }

        internal BlockTableRecord Space(string name)
        {
            return (BlockTableRecord)Find(Table(BlockTableId)[name]);
        }

        /// <summary>
        /// 使对象驻留：分配句柄，记入当前事务，并使其拥有的对象一并驻留
        /// </summary>
        internal ObjectId AddObject(DBObject o)
        {
            o.Db = this;
            o.Id = new ObjectId(this, ++nextHandle);
            objects[o.Id.Handle] = o;
            TransactionManager.Created(o);
            (o as Entity)?.SetDefaults(this);
            o.OnResident();
            return o.Id;
        }

        internal void Remove(DBObject o)
        {
            objects.Remove(o.Id.Handle);
            o.Db = null;
            o.Id = ObjectId.Null;
        }

        private Point3d SpaceExtents(string space, bool min)
        {
            Extents3d? e = null;
            foreach (Entity ent in Space(space).Entities())
            {
                foreach (Point3d[] chain in ent.Outline())
                {
                    foreach (Point3d p in chain)
                    {
                        e = Extents3d.Add(e, p);
                    }
                }
            }
            if (e == null)
            {
                return min ? new Point3d(1e20, 1e20, 1e20) : new Point3d(-1e20, -1e20, -1e20);
            }
            return min ? e.Value.MinPoint : e.Value.MaxPoint;
        }
    }

    /// <summary>
    /// 数据库对象的基类：Id、删除标记、扩展字典、扩展数据
    /// </summary>
    public abstract class DBObject : IDisposable
    {
        internal Database Db;
        internal ObjectId Id;
        internal bool Erased;
        internal ObjectId XDictId;
        internal List<TypedValue> XItems = new List<TypedValue>();

        public ObjectId ObjectId
        {
            get { return Id; }
        }

        public Database Database
        {
            get { return Db; }
        }

        public bool IsErased
        {
            get { return Erased; }
        }

        public ObjectId ExtensionDictionary
        {
            get { return XDictId; }
        }

        /// <summary>
        /// 扩展数据：取值为按设置顺序的副本（无则为 null）；设置时按注册应用名（1001）分组替换或追加，只有 1001 的组表示删除该应用的数据
        /// </summary>
        public ResultBuffer XData
        {
            get { return XItems.Count == 0 ? null : new ResultBuffer(XItems.ToArray()); }
            set
            {
                List<List<TypedValue>> groups = Groups(XItems);
                foreach (List<TypedValue> g in Groups(value.AsArray()))
                {
                    int i = groups.FindIndex(o => string.Equals(o[0].Value?.ToString(), g[0].Value?.ToString(), StringComparison.OrdinalIgnoreCase));
                    if (i < 0)
                    {
                        groups.Add(g);
                    }
                    else
                    {
                        groups[i] = g;
                    }
                }
                XItems = groups.Where(g => g.Count > 1).SelectMany(g => g).ToList();
            }
        }

        private static List<List<TypedValue>> Groups(IEnumerable<TypedValue> items)
        {
            List<List<TypedValue>> groups = new List<List<TypedValue>>();
            foreach (TypedValue tv in items)
            {
                if (tv.TypeCode == 1001 || groups.Count == 0)
                {
                    groups.Add(new List<TypedValue>());
                }
                groups[groups.Count - 1].Add(tv);
            }
            return groups;
        }

        /// <summary>
        /// 建立扩展字典（对象须已驻留；已有时不变）
        /// </summary>
        public void CreateExtensionDictionary()
        {
            if (Db == null)
            {
                throw new Runtime.Exception("eNoDatabase");
            }
            if (XDictId.IsNull)
            {
                Db.TransactionManager.Touch(this);
                XDictId = Db.AddObject(new DBDictionary());
            }
        }

        public void Erase()
        {
            Db?.TransactionManager.Touch(this);
            Erased = true;
        }

        /// <summary>
        /// Does nothing here, since no open mode is tracked. In AutoCAD it turns a read-open object
        /// into a write-open one, and Erase on a read-open object throws.
        /// </summary>
        public void UpgradeOpen()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 驻留后使所拥有的对象驻留
        /// </summary>
        internal virtual void OnResident()
        {
        }

        /// <summary>
        /// 事务撤销用的快照：字段的浅拷贝，列表另复制一份
        /// </summary>
        internal DBObject Snapshot()
        {
            DBObject copy = (DBObject)MemberwiseClone();
            copy.CopyLists();
            return copy;
        }

        internal virtual void CopyLists()
        {
            XItems = new List<TypedValue>(XItems);
        }

        internal void RestoreFrom(DBObject snapshot)
        {
            foreach (FieldInfo f in Fields(GetType()))
            {
                f.SetValue(this, f.GetValue(snapshot));
            }
        }

        /// <summary>
        /// 不驻留的副本（无 Id、无扩展字典）
        /// </summary>
        internal virtual DBObject Clone()
        {
            DBObject copy = Snapshot();
            copy.Db = null;
            copy.Id = ObjectId.Null;
            copy.Erased = false;
            copy.XDictId = ObjectId.Null;
            return copy;
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            return type == typeof(object) ? new FieldInfo[0] : Fields(type.BaseType).Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
        }
    }
}
