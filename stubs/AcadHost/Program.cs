// Stand-in for the host AutoCAD's part: loads the plug-in, registers its commands, opens a drawing and runs a script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    /// <summary>
    /// 宿主：AcadHost.exe [图形文件] 脚本文件。脚本每行是用户在命令行键入的内容：命令名，或当前提示的回答；
    /// 宿主自带的 SAVE 命令以下一行为文件名保存图形
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 已注册的命令（名字不区分大小写，一个名字一次注册）
        /// </summary>
        private static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 每个文档中命令类的实例（首次使用时创建）
        /// </summary>
        private static readonly Dictionary<Tuple<Document, Type>, object> instances = new Dictionary<Tuple<Document, Type>, object>();

        /// <summary>
        /// 已打印的命令行消息条数
        /// </summary>
        private static int printed;

        /// <summary>
        /// 打开图形或新建，加载插件并注册命令，逐行运行脚本，最后打印图形内容
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.WriteLine("用法：AcadHost.exe [图形文件] 脚本文件");
                return 1;
            }
            StandIn.NewDrawing();
            if (args.Length == 2)
            {
                Application.DocumentManager.Open(args[0], false);
            }
            Register(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TortaFen.dll")));
            // 有图形显示时，插件弹出的对话框也由脚本回答
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                ScriptDialogs.Start();
            }
            foreach (string line in File.ReadAllLines(args[args.Length - 1]))
            {
                StandIn.Input.Enqueue(line.TrimEnd('\r'));
            }
            while (StandIn.Commands.Count > 0 || StandIn.Input.Count > 0)
            {
                if (StandIn.Commands.Count > 0)
                {
                    // A queued string runs only when it is exactly a registered command name.
                    // AutoCAD would also feed any further words in it to that command's prompts.
                    string sent = StandIn.Commands.Dequeue().TrimEnd(' ', '\r');
                    Console.WriteLine("命令: " + sent);
                    if (commands.ContainsKey(sent))
                    {
                        Run(sent);
                    }
                    continue;
                }
                string name = StandIn.Input.Dequeue().Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("命令: " + name);
                if (commands.ContainsKey(name))
                {
                    Run(name);
                }
                else if (name.Equals("SAVE", StringComparison.OrdinalIgnoreCase))
                {
                    if (StandIn.Input.Count > 0)
                    {
                        Application.DocumentManager.MdiActiveDocument.Database.SaveAs(StandIn.Input.Dequeue().Trim(), DwgVersion.MC0To0);
                    }
                }
                else
                {
                    Console.WriteLine("未知命令“" + name.ToUpperInvariant() + "”。");
                }
            }
            PrintDrawing(Application.DocumentManager.MdiActiveDocument.Database);
            return 0;
        }

        /// <summary>
        /// 注册程序集中全部 [CommandMethod] 名字；重名的报告一行，保留先注册的
        /// </summary>
        private static void Register(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            // 按类型全名依次登记，与编译时文件的先后无关
            foreach (Type type in types.OrderBy(t => t.FullName, StringComparer.Ordinal))
            {
                // 派生自此处加载不了的类型（WPF窗体、控件）的类和签名中含这些类型的方法都不会是命令
                MethodInfo[] methods;
                try
                {
                    methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                }
                catch (TypeLoadException)
                {
                    continue;
                }
                foreach (MethodInfo method in methods)
                {
                    object[] attributes;
                    try
                    {
                        attributes = method.GetCustomAttributes(typeof(CommandMethodAttribute), false);
                    }
                    catch (FileNotFoundException)
                    {
                        continue;
                    }
                    foreach (CommandMethodAttribute attribute in attributes)
                    {
                        if (commands.TryGetValue(attribute.GlobalName, out MethodInfo first))
                        {
                            Console.WriteLine("命令 " + attribute.GlobalName + " 重复：" + type.FullName + "." + method.Name + " 未注册，保留 " + first.DeclaringType.FullName + "." + first.Name);
                            continue;
                        }
                        commands.Add(attribute.GlobalName, method);
                    }
                }
            }
        }

        /// <summary>
        /// 运行命令：实例方法用当前文档中该类的实例；抛出的异常显示类型和消息后继续
        /// </summary>
        private static void Run(string name)
        {
            MethodInfo method = commands[name];
            object target = null;
            try
            {
                if (!method.IsStatic)
                {
                    Tuple<Document, Type> key = Tuple.Create(Application.DocumentManager.MdiActiveDocument, method.DeclaringType);
                    if (!instances.TryGetValue(key, out target))
                    {
                        target = Activator.CreateInstance(method.DeclaringType);
                        instances.Add(key, target);
                    }
                }
                method.Invoke(target, null);
            }
            catch (System.Exception ex)
            {
                System.Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
                PrintMessages();
                Console.WriteLine(error.GetType().FullName + ": " + error.Message);
            }
            PrintMessages();
        }

        /// <summary>
        /// 打印命令行上新写出的消息，一条一行
        /// </summary>
        private static void PrintMessages()
        {
            for (; printed < StandIn.Messages.Count; printed++)
            {
                string message = StandIn.Messages[printed].Trim('\r', '\n');
                if (message.Length > 0)
                {
                    Console.WriteLine(message);
                }
            }
        }

        /// <summary>
        /// 打印图形内容：图层，模型空间的每个实体及其类型、图层和主要数据
        /// </summary>
        private static void PrintDrawing(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Console.WriteLine("图形：");
                foreach (ObjectId id in (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))
                {
                    LayerTableRecord layer = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                    Console.WriteLine("  图层 " + layer.Name + " 颜色 " + layer.Color + (layer.IsFrozen ? " 冻结" : "") + (layer.IsLocked ? " 锁定" : ""));
                }
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    string data = ent is Line line ? "起点 " + line.StartPoint + " 终点 " + line.EndPoint
                        : ent is DBText text ? "文字 " + text.TextString + " 位置 " + text.Position
                        : ent is BlockReference br ? "块 " + br.Name + " 位置 " + br.Position
                        : ent is Circle circle ? "圆心 " + circle.Center + " 半径 " + circle.Radius.ToString(CultureInfo.InvariantCulture)
                        : ent is Polyline pline ? "顶点 " + string.Join(" ", Enumerable.Range(0, pline.NumberOfVertices).Select(i => pline.GetPoint2dAt(i)))
                        : "";
                    Console.WriteLine("  " + ent.GetType().Name + " 图层 " + ent.Layer + " " + data);
                }
                tr.Commit();
            }
        }
    }
}
