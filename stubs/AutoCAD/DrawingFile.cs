// Stand-in for AutoCAD's .NET API: the stand-in's own plain-text drawing file, and copying entities between databases.
//
// File format (UTF-8, one item a line):
//   StandInDrawing 1             first line
//   base x,y,z                   insertion base point
//   object <Type>                an object: a symbol table record or an entity (DatabaseServices type name)
//    <field> <value>             its saved fields, one a line, indented by one space
//    xdata <code> <t> <value>    its XData, in order (t: s string, d double, i int, h short, l long, p point, n null)
//    xrecord <key>               an Xrecord in its extension dictionary,
//    data <code> <t> <value>     followed by the Xrecord's typed values, in order
//   block <name>                 the entities after this line belong to this block (*Model_Space for model space)
// All records come first (layers, linetypes, text styles, reg apps, blocks), then the entities of each block.
// An AttributeReference belongs to the BlockReference before it. Numbers use the invariant culture; points
// are x,y,z; colours an ACI index or r,g,b; a reference to a record is <record type>|<name>; vertex and dash
// lists are separated by ';'. Strings escape \ as \\ and line breaks as \n and \r.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 替身自己的纯文本图形文件（格式见文件头注释）；对象的保存字段是名字以下划线开头的字段
    /// </summary>
    internal static class DrawingFile
    {
        private const string Header = "StandInDrawing 1";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void Write(Database db, string path)
        {
            List<string> lines = new List<string> { Header, "base " + Format(db.Insbase) };
            foreach (ObjectId table in new[] { db.LayerTableId, db.LinetypeTableId, db.TextStyleTableId, db.RegAppTableId, db.BlockTableId })
            {
                foreach (SymbolTableRecord r in db.Table(table).Records())
                {
                    WriteObject(lines, r);
                }
            }
            foreach (BlockTableRecord block in db.Table(db.BlockTableId).Records())
            {
                lines.Add("block " + Escape(block.Name));
                foreach (Entity e in block.Entities())
                {
                    WriteObject(lines, e);
                    foreach (AttributeReference a in (e as BlockReference)?.Attributes() ?? new AttributeReference[0])
                    {
                        WriteObject(lines, a);
                    }
                }
            }
            File.WriteAllText(path, string.Join("\n", lines) + "\n", new UTF8Encoding(false));
        }

        /// <summary>
        /// Unlike AutoCAD's Database.ReadDwgFile, which reads DWG files, this accepts only the text
        /// format written above, so a real DWG file fails the header check and throws
        /// eBadDwgHeader.
        /// </summary>
        internal static void Read(Database db, string path)
        {
            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0 || lines[0] != Header)
            {
                throw new Runtime.Exception("eBadDwgHeader");
            }
            DBObject current = null;
            BlockTableRecord block = null;
            BlockReference insert = null;
            List<KeyValuePair<string, List<TypedValue>>> xrecords = new List<KeyValuePair<string, List<TypedValue>>>();
            foreach (string line in lines.Skip(1).Concat(new[] { "" }))
            {
                if (line.StartsWith(" "))
                {
                    string[] kv = line.Substring(1).Split(new[] { ' ' }, 2);
                    string value = kv.Length > 1 ? kv[1] : "";
                    if (kv[0] == "xdata")
                    {
                        current.XItems.Add(ParseTypedValue(value));
                    }
                    else if (kv[0] == "xrecord")
                    {
                        xrecords.Add(new KeyValuePair<string, List<TypedValue>>(Unescape(value), new List<TypedValue>()));
                    }
                    else if (kv[0] == "data")
                    {
                        xrecords[xrecords.Count - 1].Value.Add(ParseTypedValue(value));
                    }
                    else
                    {
                        FieldInfo f = Saved(current.GetType()).First(x => x.Name == "_" + kv[0]);
                        f.SetValue(current, Parse(f.FieldType, value, db));
                    }
                    continue;
                }
                if (current is SymbolTableRecord record)
                {
                    SymbolTable table = TableFor(db, record.GetType());
                    SymbolTableRecord existing = table.Record(record.Name);
                    if (existing == null)
                    {
                        table.Add(record);
                    }
                    foreach (FieldInfo f in existing == null ? new FieldInfo[0] : Saved(record.GetType()))
                    {
                        f.SetValue(existing, f.GetValue(record));
                    }
                }
                else if (current is AttributeReference attribute)
                {
                    insert.AppendAttribute(attribute);
                }
                else if (current is Entity entity)
                {
                    block.AppendEntity(entity);
                    insert = entity as BlockReference ?? insert;
                }
                if (xrecords.Count > 0)
                {
                    current.CreateExtensionDictionary();
                    foreach (KeyValuePair<string, List<TypedValue>> x in xrecords)
                    {
                        ((DBDictionary)db.Find(current.ExtensionDictionary)).SetAt(x.Key, new Xrecord { Data = new ResultBuffer(x.Value.ToArray()) });
                    }
                    xrecords.Clear();
                }
                current = null;
                string[] w = line.Split(new[] { ' ' }, 2);
                if (w[0] == "base")
                {
                    db.Insbase = (Point3d)Parse(typeof(Point3d), w[1], db);
                }
                else if (w[0] == "block")
                {
                    block = (BlockTableRecord)db.Table(db.BlockTableId).Record(Unescape(w[1]));
                }
                else if (w[0] == "object")
                {
                    current = (DBObject)Activator.CreateInstance(RecordType(w[1]), true);
                }
            }
        }

        /// <summary>
        /// 把实体复制到目标块表记录：所引用的图层、线型、文字样式、块定义按名字对应（目标中没有的一并复制），扩展数据和扩展字典中的 Xrecord 随之复制
        /// </summary>
        internal static Entity CopyEntity(Entity e, BlockTableRecord target)
        {
            Entity copy = (Entity)e.Clone();
            Remap(copy, target.Database);
            foreach (AttributeReference a in (copy as BlockReference)?.Attributes() ?? new AttributeReference[0])
            {
                Remap(a, target.Database);
            }
            target.AppendEntity(copy);
            DBDictionary dict = e.Database.Find(e.ExtensionDictionary) as DBDictionary;
            if (dict != null)
            {
                copy.CreateExtensionDictionary();
                foreach (KeyValuePair<string, ObjectId> entry in dict.Entries())
                {
                    ((DBDictionary)copy.Database.Find(copy.ExtensionDictionary)).SetAt(entry.Key, e.Database.Find(entry.Value).Clone());
                }
            }
            return copy;
        }

        private static void Remap(DBObject o, Database to)
        {
            foreach (FieldInfo f in Saved(o.GetType()).Where(x => x.FieldType == typeof(ObjectId)))
            {
                ObjectId id = (ObjectId)f.GetValue(o);
                SymbolTableRecord r = id.Db == null || id.Db == to ? null : id.Db.Find(id) as SymbolTableRecord;
                if (r != null)
                {
                    SymbolTable table = TableFor(to, r.GetType());
                    f.SetValue(o, table.Has(r.Name) ? table[r.Name] : CopyRecord(r, table, to));
                }
            }
        }

        private static ObjectId CopyRecord(SymbolTableRecord r, SymbolTable table, Database to)
        {
            SymbolTableRecord copy = (SymbolTableRecord)r.Clone();
            Remap(copy, to);
            ObjectId id = table.Add(copy);
            foreach (Entity e in (r as BlockTableRecord)?.Entities() ?? new Entity[0])
            {
                CopyEntity(e, (BlockTableRecord)copy);
            }
            return id;
        }

        private static SymbolTable TableFor(Database db, Type recordType)
        {
            return db.Table(recordType == typeof(LayerTableRecord) ? db.LayerTableId
                : recordType == typeof(LinetypeTableRecord) ? db.LinetypeTableId
                : recordType == typeof(TextStyleTableRecord) ? db.TextStyleTableId
                : recordType == typeof(RegAppTableRecord) ? db.RegAppTableId
                : recordType == typeof(BlockTableRecord) ? db.BlockTableId : db.ViewTableId);
        }

        private static Type RecordType(string name)
        {
            return typeof(DBObject).Assembly.GetType(typeof(DBObject).Namespace + "." + name, true);
        }

        private static IEnumerable<FieldInfo> Saved(Type type)
        {
            return DBObject.Fields(type).Where(f => f.Name.StartsWith("_"));
        }

        private static void WriteObject(List<string> lines, DBObject o)
        {
            lines.Add("object " + o.GetType().Name);
            foreach (FieldInfo f in Saved(o.GetType()))
            {
                string v = Format(f.GetValue(o));
                if (v != null)
                {
                    lines.Add(" " + f.Name.Substring(1) + " " + v);
                }
            }
            lines.AddRange(o.XItems.Select(tv => " xdata " + Format(tv)));
            DBDictionary dict = o.Database.Find(o.ExtensionDictionary) as DBDictionary;
            foreach (KeyValuePair<string, ObjectId> entry in dict == null ? new KeyValuePair<string, ObjectId>[0] : dict.Entries())
            {
                Xrecord x = o.Database.Find(entry.Value) as Xrecord;
                if (x != null)
                {
                    lines.Add(" xrecord " + Escape(entry.Key));
                    lines.AddRange((x.Data?.AsArray() ?? new TypedValue[0]).Select(tv => " data " + Format(tv)));
                }
            }
        }

        private static string Format(object v)
        {
            switch (v)
            {
                case null:
                    return null;
                case string s:
                    return Escape(s);
                case double d:
                    return d.ToString("R", Inv);
                case Point3d p:
                    return Format(p.X) + "," + Format(p.Y) + "," + Format(p.Z);
                case Point2d p:
                    return Format(p.X) + "," + Format(p.Y);
                case Vector3d p:
                    return Format(p.X) + "," + Format(p.Y) + "," + Format(p.Z);
                case Scale3d p:
                    return Format(p.X) + "," + Format(p.Y) + "," + Format(p.Z);
                case ObjectId id:
                    SymbolTableRecord r = id.Db?.Find(id) as SymbolTableRecord;
                    return r == null ? null : r.GetType().Name + "|" + Escape(r.Name);
                case List<Point2d> list:
                    return string.Join(";", list.Select(p => Format(p)));
                case double[] list:
                    return string.Join(";", list.Select(d => Format(d)));
                case TypedValue tv:
                    object x = tv.Value;
                    string t = x == null ? "n" : x is double ? "d" : x is int ? "i" : x is short ? "h" : x is long ? "l" : x is Point3d ? "p" : "s";
                    return tv.TypeCode + " " + t + " " + (t == "s" ? Escape(Convert.ToString(x, Inv)) : Format(x));
                default:
                    return Convert.ToString(v, Inv);
            }
        }

        private static object Parse(Type t, string v, Database db)
        {
            double[] n = t == typeof(string) ? null : v.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, Inv, out double d) ? d : 0).ToArray();
            if (t == typeof(string))
            {
                return Unescape(v);
            }
            if (t == typeof(Point3d))
            {
                return new Point3d(n[0], n[1], n[2]);
            }
            if (t == typeof(Point2d))
            {
                return new Point2d(n[0], n[1]);
            }
            if (t == typeof(Vector3d))
            {
                return new Vector3d(n[0], n[1], n[2]);
            }
            if (t == typeof(Scale3d))
            {
                return new Scale3d(n[0], n[1], n[2]);
            }
            if (t == typeof(ObjectId))
            {
                string[] p = v.Split(new[] { '|' }, 2);
                SymbolTableRecord r = TableFor(db, RecordType(p[0])).Record(Unescape(p[1]));
                return r == null ? ObjectId.Null : r.ObjectId;
            }
            if (t == typeof(Color))
            {
                return Color.Parse(v);
            }
            if (t == typeof(List<Point2d>))
            {
                return v.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (Point2d)Parse(typeof(Point2d), s, db)).ToList();
            }
            if (t == typeof(double[]))
            {
                return v.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, Inv)).ToArray();
            }
            return t.IsEnum ? Enum.Parse(t, v) : Convert.ChangeType(v, t, Inv);
        }

        private static TypedValue ParseTypedValue(string text)
        {
            string[] p = text.Split(new[] { ' ' }, 3);
            string v = p.Length > 2 ? p[2] : "";
            Type t = p[1] == "d" ? typeof(double) : p[1] == "i" ? typeof(int) : p[1] == "h" ? typeof(short) : p[1] == "l" ? typeof(long) : p[1] == "p" ? typeof(Point3d) : typeof(string);
            return new TypedValue(int.Parse(p[0], Inv), p[1] == "n" ? null : Parse(t, v, null));
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                b.Append(c);
            }
            return b.ToString();
        }
    }
}
