// Stand-in for AutoCAD's .NET API: command attribute, exception and progress meter (Autodesk.AutoCAD.Runtime), and the namespaces the plug-in imports without using a type.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// 命令方法：宿主按 GlobalName 注册（名字不区分大小写）
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    /// <summary>
    /// AutoCAD 的异常，Message 为错误状态名（如 eKeyNotFound）
    /// </summary>
    public class Exception : System.Exception
    {
        internal Exception(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// 进度条（只计数）
    /// </summary>
    public class ProgressMeter
    {
        private int limit;
        private int position;

        public void Start(string displayString)
        {
            position = 0;
        }

        public void SetLimit(int max)
        {
            limit = max;
        }

        public void MeterProgress()
        {
            position = Math.Min(position + 1, limit);
        }

        public void Stop()
        {
        }
    }
}

namespace Autodesk.AutoCAD
{
    /// <summary>
    /// 占位：插件导入此命名空间但不用其中的类型
    /// </summary>
    public static class RootNamespacePlaceholder
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    /// <summary>
    /// 占位：插件导入此命名空间但不用其中的类型
    /// </summary>
    public static class FiltersNamespacePlaceholder
    {
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>
    /// 占位：插件导入此命名空间但不用其中的类型
    /// </summary>
    public static class GraphicsInterfaceNamespacePlaceholder
    {
    }
}

namespace Autodesk.AutoCAD.UI
{
    /// <summary>
    /// 占位：插件导入此命名空间但不用其中的类型
    /// </summary>
    public static class UINamespacePlaceholder
    {
    }
}
