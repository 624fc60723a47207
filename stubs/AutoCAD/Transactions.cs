// Stand-in for AutoCAD's .NET API: transactions (Autodesk.AutoCAD.DatabaseServices).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 事务管理器：事务可嵌套，内层提交后归入外层，未提交即释放则撤销
    /// </summary>
    public class TransactionManager
    {
        private readonly List<Transaction> stack = new List<Transaction>();

        internal TransactionManager()
        {
        }

        public Transaction StartTransaction()
        {
            Transaction t = new Transaction(this);
            stack.Add(t);
            return t;
        }

        public Transaction StartOpenCloseTransaction()
        {
            return StartTransaction();
        }

        /// <summary>
        /// 对象被修改前在当前事务中留下快照（每个事务只留第一次的）
        /// </summary>
        internal void Touch(DBObject o)
        {
            if (stack.Count > 0 && !stack[stack.Count - 1].Snapshots.ContainsKey(o))
            {
                stack[stack.Count - 1].Snapshots[o] = o.Snapshot();
            }
        }

        internal void Created(DBObject o)
        {
            if (stack.Count > 0)
            {
                stack[stack.Count - 1].CreatedObjects.Add(o);
            }
        }

        internal void End(Transaction t, bool commit)
        {
            int i = stack.IndexOf(t);
            if (i < 0)
            {
                return;
            }
            while (stack.Count > i + 1)
            {
                End(stack[stack.Count - 1], false);
            }
            stack.RemoveAt(i);
            if (commit)
            {
                if (i > 0)
                {
                    Transaction parent = stack[i - 1];
                    foreach (KeyValuePair<DBObject, DBObject> s in t.Snapshots)
                    {
                        if (!parent.Snapshots.ContainsKey(s.Key))
                        {
                            parent.Snapshots[s.Key] = s.Value;
                        }
                    }
                    parent.CreatedObjects.AddRange(t.CreatedObjects);
                }
                else
                {
                    foreach (DBText text in t.CreatedObjects.Concat(t.Snapshots.Keys).OfType<DBText>())
                    {
                        text.AdjustOnClose();
                    }
                }
                return;
            }
            foreach (KeyValuePair<DBObject, DBObject> s in t.Snapshots)
            {
                s.Key.RestoreFrom(s.Value);
            }
            for (int k = t.CreatedObjects.Count - 1; k >= 0; k--)
            {
                t.CreatedObjects[k].Db?.Remove(t.CreatedObjects[k]);
            }
        }
    }

    /// <summary>
    /// 事务：同一 Id 总是给出同一对象；Null 或已删除的 Id 抛出 AutoCAD 的异常
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        internal readonly Dictionary<DBObject, DBObject> Snapshots = new Dictionary<DBObject, DBObject>();
        internal readonly List<DBObject> CreatedObjects = new List<DBObject>();

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return GetObject(id, mode, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            if (id.IsNull)
            {
                throw new Runtime.Exception("eNullObjectId");
            }
            DBObject o = id.Db.Find(id);
            if (o == null || (o.Erased && !openErased))
            {
                throw new Runtime.Exception("eWasErased");
            }
            // The mode argument is ignored, so an object opened ForRead can still be changed and
            // is snapshotted like any other. AutoCAD throws eNotOpenForWrite on such writes.
            id.Db.TransactionManager.Touch(o);
            return o;
        }

        /// <summary>
        /// 对象在加入块表记录、符号表或字典时已驻留，这里无事可做
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
            manager.End(this, true);
        }

        public void Dispose()
        {
            manager.End(this, false);
        }
    }
}
