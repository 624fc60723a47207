// Stand-in for AutoCAD's .NET API: typed values, result buffers, dictionaries, Xrecords and groups (Autodesk.AutoCAD.DatabaseServices).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 组码与值
    /// </summary>
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString()
        {
            return "(" + TypeCode + "," + Value + ")";
        }
    }

    /// <summary>
    /// 组码值的有序表
    /// </summary>
    public class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> values = new List<TypedValue>();

        public ResultBuffer()
        {
        }

        public ResultBuffer(params TypedValue[] values)
        {
            this.values.AddRange(values);
        }

        public void Add(TypedValue value)
        {
            values.Add(value);
        }

        public TypedValue[] AsArray()
        {
            return values.ToArray();
        }

        public ResultBufferEnumerator GetEnumerator()
        {
            return new ResultBufferEnumerator(values.ToArray());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Does nothing here, whereas in AutoCAD Dispose releases the unmanaged result buffer
        /// behind the object.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// ResultBuffer 的枚举器
    /// </summary>
    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly TypedValue[] values;
        private int index = -1;

        internal ResultBufferEnumerator(TypedValue[] values)
        {
            this.values = values;
        }

        public TypedValue Current
        {
            get { return values[index]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return ++index < values.Length;
        }

        public void Reset()
        {
            index = -1;
        }
    }

    /// <summary>
    /// Xrecord：Data 取值与设置都是副本
    /// </summary>
    public class Xrecord : DBObject
    {
        private List<TypedValue> data;

        public ResultBuffer Data
        {
            get { return data == null ? null : new ResultBuffer(data.ToArray()); }
            set { data = value == null ? null : new List<TypedValue>(value.AsArray()); }
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            data = data == null ? null : new List<TypedValue>(data);
        }
    }

    /// <summary>
    /// 字典：键不区分大小写，按加入顺序
    /// </summary>
    public class DBDictionary : DBObject
    {
        private List<KeyValuePair<string, ObjectId>> entries = new List<KeyValuePair<string, ObjectId>>();

        public bool TreatElementsAsHard { get; set; }

        public bool Contains(string entryName)
        {
            return Index(entryName) >= 0;
        }

        public ObjectId GetAt(string entryName)
        {
            int i = Index(entryName);
            if (i < 0)
            {
                throw new Runtime.Exception("eKeyNotFound");
            }
            return entries[i].Value;
        }

        /// <summary>
        /// 设置条目并使对象驻留；同名条目的旧对象被删除
        /// </summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            Db.TransactionManager.Touch(this);
            ObjectId id = newValue.Database == null ? Db.AddObject(newValue) : newValue.ObjectId;
            int i = Index(searchKey);
            if (i < 0)
            {
                entries.Add(new KeyValuePair<string, ObjectId>(searchKey, id));
            }
            else
            {
                if (entries[i].Value != id)
                {
                    Db.Find(entries[i].Value)?.Erase();
                }
                entries[i] = new KeyValuePair<string, ObjectId>(searchKey, id);
            }
            return id;
        }

        internal IEnumerable<KeyValuePair<string, ObjectId>> Entries()
        {
            return entries.FindAll(e => !e.Value.IsErased);
        }

        private int Index(string key)
        {
            return entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            entries = new List<KeyValuePair<string, ObjectId>>(entries);
        }
    }

    /// <summary>
    /// 组
    /// </summary>
    public class Group : DBObject
    {
        private List<ObjectId> ids = new List<ObjectId>();

        /// <summary>
        /// Both arguments are dropped in this stub, whereas AutoCAD's constructor stores them as
        /// the group's Description and Selectable setting.
        /// </summary>
        public Group(string description, bool selectable)
        {
        }

        public void Append(ObjectId id)
        {
            ids.Add(id);
        }

        internal override void CopyLists()
        {
            base.CopyLists();
            ids = new List<ObjectId>(ids);
        }
    }
}
