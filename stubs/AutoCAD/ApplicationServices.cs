// Stand-in for AutoCAD's .NET API: application, documents and the host-facing StandIn class (Autodesk.AutoCAD.ApplicationServices).
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// 宿主一侧的接口：脚本输入、命令行消息、交给宿主执行的命令、新建图形
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// 逐行回答编辑器提示的脚本（见 Editor）
        /// </summary>
        public static Queue<string> Input { get; } = new Queue<string>();

        /// <summary>
        /// Editor.WriteMessage 与警告框写出的全部文字
        /// </summary>
        public static List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Document.SendStringToExecute 交来的字符串
        /// </summary>
        public static Queue<string> Commands { get; } = new Queue<string>();

        /// <summary>
        /// 新建空白图形作当前文档和工作数据库，并清空 Input、Messages、Commands
        /// </summary>
        public static void NewDrawing()
        {
            Input.Clear();
            Messages.Clear();
            Commands.Clear();
            DocumentCollection.Instance.Documents.Clear();
            DocumentCollection.Instance.Activate(new Document(new Database()));
        }
    }

    /// <summary>
    /// 应用程序（acmgd）
    /// </summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return DocumentCollection.Instance; }
        }

        public static Windows.StatusBar StatusBar { get; } = new Windows.StatusBar();

        public static void ShowModelessWindow(object window)
        {
            Core.Application.ShowModelessWindow(window);
        }
    }

    /// <summary>
    /// 文档集合：一个当前文档，其数据库即工作数据库
    /// </summary>
    public sealed class DocumentCollection
    {
        internal static readonly DocumentCollection Instance = new DocumentCollection();
        internal readonly List<Document> Documents = new List<Document>();

        private DocumentCollection()
        {
            Activate(new Document(new Database()));
        }

        public Document MdiActiveDocument { get; private set; }

        internal Document Activate(Document document)
        {
            if (!Documents.Contains(document))
            {
                Documents.Add(document);
            }
            MdiActiveDocument = document;
            HostApplicationServices.WorkingDatabase = document.Database;
            return document;
        }
    }

    /// <summary>
    /// 文档集合的扩展方法
    /// </summary>
    public static class DocumentCollectionExtension
    {
        /// <summary>
        /// 由样板文件新建文档（文件不存在时为默认空白图形），并设为当前文档
        /// </summary>
        public static Document Add(this DocumentCollection docCol, string templateFileName)
        {
            Database db = new Database();
            if (File.Exists(templateFileName))
            {
                db.ReadDwgFile(templateFileName, FileShare.Read, true, null);
            }
            return docCol.Activate(new Document(db));
        }

        /// <summary>
        /// 打开图形文件为新文档，并设为当前文档
        /// </summary>
        public static Document Open(this DocumentCollection docCol, string fileName, bool forReadOnly)
        {
            Database db = new Database();
            // The forReadOnly argument is ignored here, while AutoCAD opens the drawing read-only
            // when it is true.
            db.ReadDwgFile(fileName, FileShare.Read, true, null);
            return docCol.Activate(new Document(db));
        }
    }

    /// <summary>
    /// 文档
    /// </summary>
    public sealed class Document
    {
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }

        public TransactionManager TransactionManager
        {
            get { return Database.TransactionManager; }
        }

        public event EventHandler ImpliedSelectionChanged;

        /// <summary>
        /// 文档锁（可重入，释放时无事可做）
        /// </summary>
        public DocumentLock LockDocument()
        {
            // The lock returned here does nothing, and its Dispose releases nothing. AutoCAD's
            // LockDocument locks the document until the lock is disposed.
            return new DocumentLock();
        }

        /// <summary>
        /// 把字符串交给宿主作命令执行（放入 StandIn.Commands）
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Only queues the string in StandIn.Commands and ignores the three flags. AutoCAD runs
            // the string on the document's command line.
            StandIn.Commands.Enqueue(command);
        }

        /// <summary>
        /// 保存到文件并关闭文档
        /// </summary>
        public void CloseAndSave(string fileName)
        {
            Database.SaveAs(fileName, DwgVersion.MC0To0);
            DocumentCollection.Instance.Documents.Remove(this);
            if (DocumentCollection.Instance.Documents.Count > 0)
            {
                DocumentCollection.Instance.Activate(DocumentCollection.Instance.Documents[DocumentCollection.Instance.Documents.Count - 1]);
            }
        }

        internal void OnImpliedSelectionChanged()
        {
            ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// 文档锁
    /// </summary>
    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock()
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>
    /// 应用程序（accoremgd）
    /// </summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return DocumentCollection.Instance; }
        }

        /// <summary>
        /// 无模式显示窗口（调用窗口自己的 Show）
        /// </summary>
        public static void ShowModelessWindow(object window)
        {
            window.GetType().GetMethod("Show", Type.EmptyTypes).Invoke(window, null);
        }

        /// <summary>
        /// 系统变量：CVPORT 在模型空间为 2
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            // Only CVPORT is known here and any other name throws, while AutoCAD returns the value
            // of any defined system variable.
            if (string.Equals(name, "CVPORT", StringComparison.OrdinalIgnoreCase))
            {
                return (short)2;
            }
            throw new Runtime.Exception("eInvalidInput");
        }

        public static void ShowAlertDialog(string message)
        {
            // Only records the message, where AutoCAD shows it in a modal alert box.
            StandIn.Messages.Add(message);
        }
    }
}
